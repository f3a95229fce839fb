using IxroVio.Data.Abstract;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;

namespace IxroVio.Data
{
    /// <summary>
    /// One thing that keeps a case's RO from closing (CloseRODateWindow lists them): its type and,
    /// in data ("k=v;"), what it is about (CaseCloseIssueParams)
    /// </summary>
    public class CaseCloseIssues : DataDictionaryClass
    {
        public long envelope_id { get; set; }
        public CaseCloseIssueType type { get; set; } = CaseCloseIssueType.UNKNOWN;

        public CaseCloseIssues(JToken j)
        {
            envelope_id = JSONHelper.GetLong(j["envelope_id"]);
            int t = JSONHelper.GetInt(j["type"]);
            type = Enum.IsDefined(typeof(CaseCloseIssueType), t) ? (CaseCloseIssueType)t : CaseCloseIssueType.UNKNOWN;
            data = JSONHelper.GetString(j["data"]);
            ParseData();
        }
    }
}
