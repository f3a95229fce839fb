using IxroVio.Connection;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    public partial class DataReader
    {
        /// <summary>
        /// Saves one param of a case on the server (the caller keeps it in DefaultData with SetCaseParam)
        /// </summary>
        public static async Task<bool> SetCaseParam(long envelope_id, string param, string value)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "set_case_param", MultiParamType.Field);
                p.AddParam("envelope_id", envelope_id.ToString(), MultiParamType.Field);
                p.AddParam("param", param, MultiParamType.Field);
                p.AddParam("value", value ?? "", MultiParamType.Field);
                JObject json = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                return JSONHelper.GetBool(json["result"]);
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
                return false;
            }
        }

        /// <summary>
        /// A short link to a long one (a payment page) sent to the case's customer; "" when it could not be made
        /// </summary>
        public static async Task<string> GetShortLink(long env_id, int type, string link, string name)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "get_short_link", MultiParamType.Field);
                p.AddParam("envelope_id", env_id.ToString(), MultiParamType.Field);
                p.AddParam("type", type.ToString(), MultiParamType.Field);
                p.AddParam("link", link, MultiParamType.Field);
                p.AddParam("name", name ?? "", MultiParamType.Field);
                JObject json = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                return JSONHelper.GetString(json["result"]);
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
                return "";
            }
        }
    }
}
