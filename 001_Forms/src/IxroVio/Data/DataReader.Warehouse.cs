using IxroVio.Connection;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// Warehouse reads and saves that the warehouse screens call: the vendor statements (WHStaitment)
    /// </summary>
    public partial class DataReader
    {
        /// <summary>
        /// The vendor statements whose period meets date_from..date_to (unix seconds); vendor_id 0: of all vendors
        /// </summary>
        public static async Task<List<WHStaitment>> GetWHStaitment(int vendor_id, long date_from, long date_to)
        {
            var list = new List<WHStaitment>();
            try
            {
                MultiPostSend ms = new MultiPostSend();
                ms.AddParam("action", "get_wh_staitments", MultiParamType.Field);
                ms.AddParam("vendor_id", vendor_id.ToString(), MultiParamType.Field);
                ms.AddParam("date_from", date_from.ToString(), MultiParamType.Field);
                ms.AddParam("date_to", date_to.ToString(), MultiParamType.Field);
                string answer = await ms.GetResp(DefaultData._instance.URI + "/");
                JObject json = JObject.Parse(answer);
                foreach (var j in json["result"]["data"])
                {
                    list.Add(new WHStaitment(j));
                }
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return list;
        }

        /// <summary>
        /// Saves a vendor statement (a new one gets its id) or, with delete, deletes it. Returns its id, 0 when it failed
        /// </summary>
        public static async Task<int> SaveWHStaitment(WHStaitment st, bool delete)
        {
            try
            {
                MultiPostSend ms = new MultiPostSend();
                ms.AddParam("action", delete ? "del_wh_staitment" : "save_wh_staitment", MultiParamType.Field);
                ms.AddParam("id", st.id.ToString(), MultiParamType.Field);
                ms.AddParam("user_id", st.user_id.ToString(), MultiParamType.Field);
                ms.AddParam("vendor_id", st.vendor_id.ToString(), MultiParamType.Field);
                ms.AddParam("date", st.date.ToString(), MultiParamType.Field);
                ms.AddParam("date_from", st.date_from.ToString(), MultiParamType.Field);
                ms.AddParam("date_to", st.date_to.ToString(), MultiParamType.Field);
                ms.AddParam("status", st.status.ToString(), MultiParamType.Field);
                ms.AddParam("data", st.data, MultiParamType.Field);
                string answer = await ms.GetResp(DefaultData._instance.URI + "/");
                JObject json = JObject.Parse(answer);
                if (JSONHelper.GetString(json["status"]) != "ok")
                    return 0;
                if (!delete)
                    st.id = JSONHelper.GetInt(json["result"]["id"]);
                return st.id;
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return 0;
            }
        }
    }
}
