/*
 * Holds one case note and reads named values packed into its f1 string as semicolon-separated
 * key=value pairs. GetSuppsList and GetPicId each parse f1 afresh through GetF1Vals and then pick
 * out one key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Data
{
    public class CaseNotes
    {
        public CaseNotes()
        {
            id = 0;
        }
        public int id { get; set; }
        public long envelope_id { get; set; }
        public int type { get; set; }
        public string text { get; set; }
        public int user_id { get; set; }
        public DateTime date { get; set; }
        public int status { get; set; }
        public DateTime date_close { get; set; }
        public string f1 { get; set; }
        public bool togle_true { get; set; }
        public List<string> GetSuppsList()
        {
            List<string> sups = new List<string>();
            var d = GetF1Vals();
            if (d.ContainsKey("sup_ids"))
            {
                // No trimming is done, so sup_ids=3, 4 yields "3" and " 4".
                sups = d["sup_ids"].Split(',').ToList();
            }
            return sups;
        }
        public long GetPicId()
        {
            long pic_id = -1;
            var d = GetF1Vals();
            if (d.ContainsKey("pic_id"))
            {
                long l = 0;
                // A missing key and an unparsable value both give -1, e.g. pic_id=abc.
                pic_id = long.TryParse(d["pic_id"], out l) ? l : -1;
            }

            return pic_id;
        }
        public Dictionary<string, string> GetF1Vals()
        {
            Dictionary<string, string> vals = new Dictionary<string, string>();
            // f1 must be non-null. A segment without '=' is skipped, a=b=c stores only b, and a
            // repeated key throws from Dictionary.Add.
            var f1vals = f1.Split(';');
            foreach (var v in f1vals)
            {
                var dat = v.Split('=');
                if (dat.Length > 1)
                {
                    vals.Add(dat[0], dat[1]);
                }
            }
            return vals;
        }
    }
}
