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
    }
}
