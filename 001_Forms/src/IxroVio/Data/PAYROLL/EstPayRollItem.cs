using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;

namespace IxroVio.Data.PAYROLL
{
    /// <summary>
    /// The balance of a user's payroll lines of one labor type on a case (get_user_payrolls): hours and amount
    /// of the lines together, the date of the last one
    /// </summary>
    public class EstPayRollItem
    {
        public int user_id { get; set; }
        public long envelope_id { get; set; }
        public string labor_type { get; set; } = "";
        public double hours { get; set; }
        public double amnt { get; set; }
        public double rate { get; set; }
        public DateTime date { get; set; }
        public string env_no { get; set; } = "";
        public string vehicle { get; set; } = "";

        public EstPayRollItem(JToken j)
        {
            user_id = JSONHelper.GetInt(j["user_id"]);
            envelope_id = JSONHelper.GetLong(j["envelope_id"]);
            labor_type = JSONHelper.GetString(j["labor_type"]);
            hours = JSONHelper.GetDouble(j["hours"]);
            amnt = JSONHelper.GetDouble(j["amnt"]);
            rate = JSONHelper.GetDouble(j["rate"]);
            date = JSONHelper.GetDate(j["date"]);
            env_no = JSONHelper.GetString(j["env_no"]);
            vehicle = JSONHelper.GetString(j["vehicle"]);
        }
    }
}
