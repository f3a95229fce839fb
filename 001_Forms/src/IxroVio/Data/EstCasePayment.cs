/*
 * A payment record for an envelope, read from JSON through JSONHelper. Extra settings are kept in
 * the inherited data string as "key=value;key=value;". ParseData turns that string into the Data
 * dictionary. SetValue updates one entry and rewrites data from the whole dictionary. The JSON
 * constructor fills data but does not call ParseData, so Data reflects it only once ParseData has
 * run.
 */
using IxroVio.Data.Abstract;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;



namespace IxroVio.Data
{
    public class EstCasePayment : DataDictionaryClass
    {
        public int id { get; set; }
        public int user_id { get; set; }
        public long envelope_id { get; set; }
        public string type { get; set; } = "";
        public double amnt { get; set; }
        public double fee_amnt { get; set; }
        public string name { get; set; } = "";

        public DateTime date { get; set; } = DateTime.Today;


        public string comment { get; set; } = "";

        public int target { get; set; }



        public EstCasePayment()
        {
        }
        public EstCasePayment(JToken j)
        {
            id = JSONHelper.GetInt(j["id"]);
            user_id = JSONHelper.GetInt(j["user_id"]);
            envelope_id = JSONHelper.GetLong(j["envelope_id"]);
            type = JSONHelper.GetString(j["type"]);
            amnt = JSONHelper.GetDouble(j["amnt"]);
            fee_amnt = JSONHelper.GetDouble(j["fee_amnt"]);
            name = JSONHelper.GetString(j["name"]);
            date = JSONHelper.GetDate(j["date"]);
            data = JSONHelper.GetString(j["data"]);
            comment = JSONHelper.GetString(j["comment"]);
            target = JSONHelper.GetInt(j["target"]);
        }




        /// <summary>
        /// Pieces without '=' are skipped, and only the first two split parts are used. For
        /// example, "EV=1;a=b=c;" gives {EV:1, a:b}. A repeated key makes Dictionary.Add throw.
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
            // Semicolons and equals signs are removed from the value so the rebuilt string still
            // splits back into the same pairs. Keys are not cleaned.
            v = v.Replace(";", "").Replace("=", "");

            if (this.Data.ContainsKey(k))
            {
                this.Data[k] = v;
            } else
            {
                this.Data.Add(k, v);
            }
        



            // The string is rebuilt in the dictionary's enumeration order, and each pair ends with
            // ';'.
            string s = "";
            foreach (var d in this.Data)
            {
                s += d.Key + "=" + d.Value + ";";

            }
            this.data = s;
        }

    }
}
