/*
 * A storage place in a tree of places linked by the parrent id, with a top-level place having
 * parrent 0. The JSON constructor parses the "key=value;" data string straight away, so Data is
 * ready after construction. SetValue cleans the value, updates Data and rewrites data from it.
 */
using IxroVio.Data.Abstract;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;



namespace IxroVio.Data
{
    public class EstStorePlace : DataDictionaryClass
    {
        public int id { get; set; }
        public int parrent { get; set; }
        public bool IsMain {
            get
            {
                // A place counts as main only when its parent id is exactly zero.
                return (parrent == 0);
            }
        }
        public string description { get; set; } = "";


        public EstStorePlace()
        {
        }
        public EstStorePlace(JToken j)
        {
            id = JSONHelper.GetInt(j["id"]);
            parrent = JSONHelper.GetInt(j["parrent"]);
            description = JSONHelper.GetString(j["description"]);
            data = JSONHelper.GetString(j["data"]);
            // Parsed here so that Data matches data as soon as the object is loaded and SetValue
            // can be used at once.
            ParseData();
        }
        /// <summary>
        /// Pieces without '=' are skipped and only the first two split parts are kept. A repeated
        /// key makes Dictionary.Add throw.
        /// </summary>
        public override void ParseData()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            //EV=1;EString=string;
            string[] a = this.data.Split(';');
            foreach (string s in a)
            {
                string[] ss = s.Split('=');
                if (ss.Length > 1)
                {
                    d.Add(ss[0], ss[1]);
                }
            }
            this.Data = d;
        }

        public override void SetValue(string k, string v)
        {

            // ';' and '=' are removed from the value so the rebuilt string can be parsed back into
            // the same pairs.
            v = v.Replace(";", "").Replace("=", "");

            if (this.Data.ContainsKey(k))
            {
                this.Data[k] = v;
            } else
            {
                this.Data.Add(k, v);
            }
            string s = "";
            foreach (var d in this.Data)
            {
                s += d.Key + "=" + d.Value + ";";

            }
            this.data = s;
        }

    }
}
