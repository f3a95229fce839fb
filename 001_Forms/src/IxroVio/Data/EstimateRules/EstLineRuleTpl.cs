using System.Collections.Generic;
using System.Linq;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;

namespace IxroVio.Data.EstimateRules
{
    /// <summary>
    /// A template of an estimate line that a rule adds (or_list / and_list: the ids of the line rules (EstLineRule)
    /// that trigger it, one of or_list or all of and_list)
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
        public int tax { get; set; }
        public double hours { get; set; }
        public double price { get; set; }
        public string data { get; set; } = "";
        /// <summary>the rules of and_list / or_list, as ParseORAndList finds them</summary>
        public List<EstLineRule> AND_Rules = new List<EstLineRule>();
        public List<EstLineRule> OR_Rules = new List<EstLineRule>();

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
            tax = JSONHelper.GetInt(j["tax"]);
            hours = JSONHelper.GetDouble(j["hours"]);
            price = JSONHelper.GetDouble(j["price"]);
            data = JSONHelper.GetString(j["data"]);
        }

        /// <summary>
        /// Finds the rules of and_list and or_list (ids split by ',') among the rules given, in the lists' order;
        /// ids of rules that are gone are left out
        /// </summary>
        public void ParseORAndList(List<EstLineRule> rules)
        {
            List<EstLineRule> find(string list) => (list ?? "").Split(',')
                .Select(t => long.TryParse(t.Trim(), out long id) ? rules.FirstOrDefault(r => r.id == id) : null)
                .Where(r => r != null).ToList();
            AND_Rules = find(and_list);
            OR_Rules = find(or_list);
        }
    }
}
