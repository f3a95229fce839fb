using System.Globalization;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;

namespace IxroVio.Data.EstimateRules
{
    /// <summary>
    /// A rule on estimate lines: an operation/description that exists, or whose hours or price are
    /// more or less than Val (Type)
    /// </summary>
    public class EstLineRule
    {
        public long id { get; set; }
        public string operation { get; set; } = "";
        public string description { get; set; } = "";
        public string Val { get; set; } = "";
        public EstLineRuleType Type { get; set; } = EstLineRuleType.EXIST;
        public string data { get; set; } = "";

        public EstLineRule()
        {
        }

        public EstLineRule(JToken j)
        {
            id = JSONHelper.GetLong(j["id"]);
            operation = JSONHelper.GetString(j["operation"]);
            description = JSONHelper.GetString(j["description"]);
            Val = JSONHelper.GetString(j["val"]);
            Type = (EstLineRuleType)JSONHelper.GetInt(j["type"]);
            data = JSONHelper.GetString(j["data"]);
        }

        /// <summary>
        /// Whether an estimate line meets the rule: its operation (when the rule names one) and its description
        /// (the same, or for CONTAIN holding it; any line when the rule has none), and for the hours/price types
        /// its hours (modified) or price more/less than Val
        /// </summary>
        public bool Matches(DetailItem d)
        {
            if (!string.IsNullOrEmpty(operation) && (d.operation_type ?? "") != operation)
                return false;
            string desc = (description ?? "").Trim().ToUpperInvariant(), ld = (d.line_description ?? "").Trim().ToUpperInvariant();
            if (desc != "" && (Type == EstLineRuleType.CONTAIN ? !ld.Contains(desc) : ld != desc))
                return false;
            decimal.TryParse(Val, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal v);
            switch (Type)
            {
                case EstLineRuleType.HOURSMORE: return d.mod_db_hours > v;
                case EstLineRuleType.HOURSELESS: return d.mod_db_hours < v;
                case EstLineRuleType.PRICEMORE: return d.act_price > v;
                case EstLineRuleType.PRICELESS: return d.act_price < v;
                default: return true;
            }
        }
    }
}
