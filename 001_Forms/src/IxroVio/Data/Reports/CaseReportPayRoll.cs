/*
 * Holds one labor payroll entry of a case report. It is filled either from a JSON token through
 * the JSONHelper getters or from the seven-value constructor. CaseReportItem builds these from its
 * labor_payrolls array. Its GetCosts counts only entries with status 2 and adds hours times rate
 * rather than amnt.
 */
using Newtonsoft.Json.Linq;
using System.Text;

namespace IxroVio.Data.Reports
{
    public class CaseReportPayRoll
    {
        public int payroll_id { get; set; }
        public string labor_type { get; set; } = "";
        public double hours { get; set; }
        public double amnt { get; set; }
        public int type { get; set; }
        public double rate { get; set; }
        public int status { get; set; }
        public string date { get; set; } = "";

        public CaseReportPayRoll()
        {
        }

        public CaseReportPayRoll(JToken o)
        {
            payroll_id = Helpers.JSONHelper.GetInt(o["payroll_id"]);
            labor_type = Helpers.JSONHelper.GetString(o["labor_type"]);
            type = Helpers.JSONHelper.GetInt(o["type"]);
            hours = Helpers.JSONHelper.GetDouble(o["hours"]);
            amnt = Helpers.JSONHelper.GetDouble(o["amnt"]);
            rate = Helpers.JSONHelper.GetDouble(o["rate"]);
            status = Helpers.JSONHelper.GetInt(o["status"]);
            date = Helpers.JSONHelper.GetString(o["date"]);
        }

        /// <summary>
        /// Leaves date empty, since only the JToken constructor sets it.
        /// </summary>
        public CaseReportPayRoll(int payroll_id, string labor_type, double hours, double amnt, int type, double rate, int status)
        {
            this.payroll_id = payroll_id;
            this.labor_type = labor_type;
            this.hours = hours;
            this.amnt = amnt;
            this.type = type;
            this.rate = rate;
            this.status = status;
        }
    }
}
