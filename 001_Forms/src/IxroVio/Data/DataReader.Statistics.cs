using IxroVio.Connection;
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
        /// The rows of an Excel report (ExcelReports) of the given type for the dates: 2 notes of CCC updated lines,
        /// 3 posted invoices, 4 invoices with their tax, 5 customer messages of the cases; each row as the report reads it
        /// </summary>
        public static async Task<List<object>> GetExclRep(int type, DateTime from, DateTime to)
        {
            var res = new List<object>();
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "get_excel_report", MultiParamType.Field);
                p.AddParam("type", type.ToString(), MultiParamType.Field);
                p.AddParam("from", DateHelper.GetUnixTime(from).ToString(), MultiParamType.Field);
                p.AddParam("to", DateHelper.GetUnixTime(to).ToString(), MultiParamType.Field);
                JObject json = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                foreach (var item in json["result"]["data"])
                {
                    res.Add(item);
                }
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
            }
            return res;
        }

        /// <summary>
        /// The DFR of this week (DateHelper.GetDFRCycleDates(1, 6)): by DFR part (1 green, 2 orange, 3 rest) the
        /// cases with their hours and the employees assigned to them
        /// </summary>
        public static async Task<Dictionary<int, List<DFRreportUserCaseItam>>> GetDFRReportForUsers()
        {
            var res = new Dictionary<int, List<DFRreportUserCaseItam>>();
            try
            {
                DateHelper.GetDFRCycleDates(1, 6, out DateTime start, out DateTime end, out int days);
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "get_dfr_users", MultiParamType.Field);
                p.AddParam("from", DateHelper.GetUnixTime(start).ToString(), MultiParamType.Field);
                p.AddParam("to", DateHelper.GetUnixTime(end).ToString(), MultiParamType.Field);
                JObject json = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                foreach (JProperty part in json["result"].Children<JProperty>())
                {
                    var list = new List<DFRreportUserCaseItam>();
                    foreach (var item in part.Value)
                    {
                        list.Add(new DFRreportUserCaseItam(JSONHelper.GetLong(item["envelope_id"]), JSONHelper.GetDouble(item["hours"]), JSONHelper.GetString(item["users"])));
                    }
                    res[int.Parse(part.Name)] = list;
                }
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
            }
            return res;
        }
    }
}
