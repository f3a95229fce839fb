using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace IxroVio.Data
{
    /// <summary>
    /// What changed in a case's estimate since it was frozen (DataReader.SetCaseDifferenceFreeze): the case param
    /// "freeze_difference", a JSON list of changed lines, as CaseDiffWindow shows it (one DiffLine each)
    /// </summary>
    public class CaseFreezeDifference
    {
        public List<CaseFreezeDifferenceItem> List { get; } = new List<CaseFreezeDifferenceItem>();

        public CaseFreezeDifference(string param)
        {
            JArray arr;
            try { arr = JArray.Parse(param ?? ""); }
            catch (Newtonsoft.Json.JsonReaderException) { return; }
            foreach (var j in arr)
                List.Add(new CaseFreezeDifferenceItem(j));
        }
    }

    /// <summary>
    /// One changed estimate line: its number and text, what of it changed (name), the value at the freeze and now
    /// </summary>
    public class CaseFreezeDifferenceItem
    {
        public int line_number { get; set; }
        public string line_desc { get; set; } = "";
        public string name { get; set; } = "";
        public string old_value { get; set; } = "";
        public string new_value { get; set; } = "";

        public CaseFreezeDifferenceItem() { }

        public CaseFreezeDifferenceItem(JToken j)
        {
            line_number = JSONHelper.GetInt(j["line_number"]);
            line_desc = JSONHelper.GetString(j["line_desc"]);
            name = JSONHelper.GetString(j["name"]);
            old_value = JSONHelper.GetString(j["old_value"]);
            new_value = JSONHelper.GetString(j["new_value"]);
        }
    }
}
