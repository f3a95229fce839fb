using IxroVio.Connection;
using IxroVio.Data.PAYROLL;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    public partial class DataReader
    {
        /// <summary>
        /// The amount each user's payroll lines of the given type hold together (1: the employee insurance kept
        /// back), users with none left out
        /// </summary>
        public static async Task<Dictionary<int, double>> GetUsersInsurance(int type)
        {
            var res = new Dictionary<int, double>();
            try
            {
                MultiPostSend msx = new MultiPostSend();
                msx.AddParam("action", "get_users_insurance", MultiParamType.Field);
                msx.AddParam("company_id", SessionInfo.Instance.company_id.ToString(), MultiParamType.Field);
                msx.AddParam("type", type.ToString(), MultiParamType.Field);
                JObject j = JObject.Parse(await msx.GetResp(DefaultData._instance.URI + "/"));
                foreach (JToken u in j["result"])
                {
                    res[JSONHelper.GetInt(u["user_id"])] = JSONHelper.GetDouble(u["amnt"]);
                }
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return res;
        }

        /// <summary>
        /// Each user's balance of the payroll lines of a labor type on a case; only_negative keeps the ones
        /// the user was paid past
        /// </summary>
        public static async Task<List<EstPayRollItem>> GetUserPayrolls(bool only_negative)
        {
            var res = new List<EstPayRollItem>();
            try
            {
                MultiPostSend msx = new MultiPostSend();
                msx.AddParam("action", "get_user_payrolls", MultiParamType.Field);
                msx.AddParam("company_id", SessionInfo.Instance.company_id.ToString(), MultiParamType.Field);
                msx.AddParam("only_negative", only_negative.ToString(), MultiParamType.Field);
                JObject j = JObject.Parse(await msx.GetResp(DefaultData._instance.URI + "/"));
                foreach (JToken item in j["result"])
                {
                    res.Add(new EstPayRollItem(item));
                }
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return res;
        }
    }
}
