using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;

namespace IxroVio.Data
{
    /// <summary>
    /// One comment of a case (CaseComLine shows it): its text, who wrote it and when, and whether it was sent to Mitchell
    /// </summary>
    public class CaseCommentTextItem
    {
        public string text { get; set; } = "";
        public DateTime date { get; set; } = DateTime.MinValue;
        public int user_id { get; set; }
        public bool isMitchSent { get; set; }

        public CaseCommentTextItem() { }

        public CaseCommentTextItem(JToken j)
        {
            text = JSONHelper.GetString(j["text"]);
            date = JSONHelper.GetDate(j["date"]);
            user_id = JSONHelper.GetInt(j["user_id"]);
            isMitchSent = JSONHelper.GetBool(j["isMitchSent"]);
        }
    }
}
