using IxroVio.Helpers;
using Newtonsoft.Json.Linq;

namespace IxroVio.Data.EstimateRules
{
    /// <summary>
    /// A template of an estimate line that a rule adds (or_list / and_list: the lines that trigger it)
    /// </summary>
    public class EstLineRuleTpl
    {
        public long id { get; set; }
        public string operation { get; set; } = "";
        public string desc { get; set; } = "";
        public string part_type { get; set; } = "";
        public string labor_type { get; set; } = "";
        public string or_list { get; set; } = "";
        public string and_list { get; set; } = "";
        public int qty { get; set; }
        public bool tax { get; set; }
        public double hours { get; set; }
        public double price { get; set; }
        public string data { get; set; } = "";

        public EstLineRuleTpl()
        {
        }

        public EstLineRuleTpl(JToken j)
        {
            id = JSONHelper.GetLong(j["id"]);
            operation = JSONHelper.GetString(j["operation"]);
            desc = JSONHelper.GetString(j["desc"]);
            part_type = JSONHelper.GetString(j["part_type"]);
            labor_type = JSONHelper.GetString(j["labor_type"]);
            or_list = JSONHelper.GetString(j["or_list"]);
            and_list = JSONHelper.GetString(j["and_list"]);
            qty = JSONHelper.GetInt(j["qty"]);
            tax = JSONHelper.GetBool(j["tax"]);
            hours = JSONHelper.GetDouble(j["hours"]);
            price = JSONHelper.GetDouble(j["price"]);
            data = JSONHelper.GetString(j["data"]);
        }
    }
}
