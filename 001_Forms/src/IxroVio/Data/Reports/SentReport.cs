/*
 * Holds a payroll report sent by one user on a date. It is read from a JSON token whose data field
 * is itself a JSON array string of payroll items. GetHours and GetTotal sum hours and amnt over
 * those items. Any parse failure is swallowed, leaving whatever was set before it. For example, a
 * bad data string keeps date and user_id with an empty or partial list.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;

namespace IxroVio.Data.Reports
{
    public class SentReport
    {
        public int user_id { get; set; } = 0;
        public string employee { get; set; } = "";
        public DateTime date { get; set; } = DateTime.MinValue;
        public List<PAYROLL.PayRollItem> payrols = new List<PAYROLL.PayRollItem>();

        public double GetHours()
        {
            double hours = 0;
            foreach (var p in payrols)
                hours += p.hours;

            return hours;
        }
        public double GetTotal()
        {
            double amnt = 0;
            foreach (var a in payrols)
                amnt += a.amnt;

            return amnt;
        }

        public SentReport(JToken j)
        {
           
                try
                {
                    date = Helpers.JSONHelper.GetDate(j["date"]);
                    user_id = Helpers.JSONHelper.GetInt(j["user_id"]);

                    foreach (var d in JArray.Parse(Helpers.JSONHelper.GetString(j["data"])))
                    {
                        PAYROLL.PayRollItem item = new PAYROLL.PayRollItem(d);
                        payrols.Add(item);
                    }
                }
                catch
                {
                }
            
        }
    }
}
