using IxroVio.Connection;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// The schedule's reads and the case params it keeps on the server (sc_drop_off_date, sc_pick_up_date, sc_duration)
    /// </summary>
    public partial class DataReader
    {
        /// <summary>
        /// Takes one param off a case on the server
        /// </summary>
        public static async Task<bool> DeleteCaseParam(long envelope_id, string param)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "delete_case_param", MultiParamType.Field);
                p.AddParam("envelope_id", envelope_id.ToString(), MultiParamType.Field);
                p.AddParam("param", param, MultiParamType.Field);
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
        /// The schedule items (save_sc_items) of one type (sc_type: 0 in shop, 1 away) whose date is in [from, to)
        /// </summary>
        public static async Task<List<ScheduleItem>> GetScheduleItems(DateTime from, DateTime to, int type)
        {
            List<ScheduleItem> list = new List<ScheduleItem>();
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "get_sc_items", MultiParamType.Field);
                p.AddParam("from", from.GetUnixTime().ToString(), MultiParamType.Field);
                p.AddParam("to", to.GetUnixTime().ToString(), MultiParamType.Field);
                p.AddParam("sc_type", type.ToString(), MultiParamType.Field);
                JObject json = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                foreach (JToken j in json["result"])
                {
                    list.Add(ScheduleItem.ParseItems(j));
                }
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
            }
            return list;
        }
    }
}
