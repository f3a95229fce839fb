using IxroVio.Helpers;
using Newtonsoft.Json.Linq;

namespace IxroVio.Data.PAYROLL
{
    /// <summary>
    /// An estimate line that a payroll line pays for
    /// </summary>
    public class PayRollDetail
    {
        public int id { get; set; }
        public int roll_id { get; set; }
        public long envelope_id { get; set; }
        public int db_reference { get; set; }
        public string line_description { get; set; } = "";
        public string labor_type { get; set; } = "";
        public decimal hours { get; set; }
        public string operation { get; set; } = "";

        public PayRollDetail()
        {
        }

        public PayRollDetail(JToken j)
        {
            id = JSONHelper.GetInt(j["id"]);
            roll_id = JSONHelper.GetInt(j["roll_id"]);
            envelope_id = JSONHelper.GetLong(j["envelope_id"]);
            db_reference = JSONHelper.GetInt(j["db_reference"]);
            line_description = JSONHelper.GetString(j["line_description"]);
            labor_type = JSONHelper.GetString(j["labor_type"]);
            hours = JSONHelper.GetDecimal(j["hours"]);
            operation = JSONHelper.GetString(j["operation"]);
        }

        /// <summary>
        /// A line of the given payroll line (its case and labor type)
        /// </summary>
        public PayRollDetail(PayRollItem item)
        {
            roll_id = item.id;
            envelope_id = item.envelope_id;
            labor_type = item.labor_type;
        }

        public PayRollDetail(DetailItem d)
        {
            envelope_id = d.envelope_id;
            db_reference = d.db_reference;
            line_description = d.line_description;
            labor_type = (d.labor_type ?? "").Trim().ToUpper();
            hours = d.mod_db_hours > 0 ? d.mod_db_hours : d.db_hours;
            operation = d.operation_type;
        }
    }
}
