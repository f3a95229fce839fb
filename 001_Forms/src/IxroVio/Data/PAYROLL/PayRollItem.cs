using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace IxroVio.Data.PAYROLL
{
    /// <summary>
    /// One payroll line: hours of a labor type paid to a user on a case
    /// </summary>
    public class PayRollItem
    {
        public int id { get; set; }
        public long envelope_id { get; set; }
        public int user_id { get; set; }
        public string employee { get; set; } = "";
        public DateTime date { get; set; } = DateTime.Now;
        public int status { get; set; }
        public string comment { get; set; } = "";
        public long db_reference { get; set; }
        public double amnt { get; set; }
        public double rate { get; set; }
        public double hours { get; set; }
        public int type { get; set; }
        public int is_fixed { get; set; }
        public string labor_type { get; set; } = "";
        public int company_id { get; set; }
        /// <summary>
        /// The case's RO number and vehicle, as the server names the case of the line
        /// </summary>
        public string env_no { get; set; } = "";
        public string vehicle { get; set; } = "";
        public List<PayRollDetail> Details = new List<PayRollDetail>();

        public PayRollItem()
        {
        }

        public PayRollItem(JToken j)
        {
            id = JSONHelper.GetInt(j["id"]);
            envelope_id = JSONHelper.GetLong(j["envelope_id"]);
            user_id = JSONHelper.GetInt(j["user_id"]);
            employee = JSONHelper.GetString(j["employee"]);
            date = JSONHelper.GetDate(j["date"]);
            status = JSONHelper.GetInt(j["status"]);
            comment = JSONHelper.GetString(j["comment"]);
            db_reference = JSONHelper.GetLong(j["db_reference"]);
            amnt = JSONHelper.GetDouble(j["amnt"]);
            rate = JSONHelper.GetDouble(j["rate"]);
            hours = JSONHelper.GetDouble(j["hours"]);
            type = JSONHelper.GetInt(j["type"]);
            is_fixed = JSONHelper.GetInt(j["is_fixed"]);
            labor_type = JSONHelper.GetString(j["labor_type"]);
            company_id = JSONHelper.GetInt(j["company_id"]);
            env_no = JSONHelper.GetString(j["env_no"]);
            vehicle = JSONHelper.GetString(j["vehicle"]);
        }

        /// <summary>
        /// A new line for the given percent of the item's hours
        /// </summary>
        public PayRollItem(PayRollItem item, double prec)
        {
            envelope_id = item.envelope_id;
            user_id = item.user_id;
            employee = item.employee;
            date = item.date;
            status = item.status;
            db_reference = item.db_reference;
            rate = item.rate;
            type = item.type;
            is_fixed = item.is_fixed;
            labor_type = item.labor_type;
            hours = Math.Round(item.hours / ((100 - prec) / 100) * (prec / 100), 2);
            amnt = hours * rate;
            comment = " (" + prec.ToString() + " %)";
        }
    }
}
