/*
 * Extends a status history entry with a Data dictionary parsed from its data string of
 * semicolon-separated key=value pairs, plus typed getters over that dictionary. The copy
 * constructor parses at once, but the parameterized one does not. SetValue parses lazily before
 * writing and then rebuilds data from the dictionary. The getters read Data only, so after the
 * parameterized constructor they find nothing until ParseData or SetValue has run.
 */
using System;
using System.Collections.Generic;

namespace IxroVio.Data
{
    public class WFStatHistoryWData : StatUSHistory
    {
        public Dictionary<string, string> Data = new Dictionary<string, string>();
        public WFStatHistoryWData():base()
        {

        }
        /// <summary>
        /// Copies the history fields one by one, then parses. data must be non-null, or Split
        /// throws.
        /// </summary>
        public WFStatHistoryWData(StatUSHistory h):base()
        {
            status_id = h.status_id;
            envelope_id = h.envelope_id;
            user_id = h.user_id;
            from_status_id = h.from_status_id;
            comment = h.comment;
            to_status_id = h.to_status_id;
            start_datetime = h.start_datetime;
            type = h.type;
            pid = h.pid;
            data = h.data;
            ParseData();
        }
        public WFStatHistoryWData(int status_id, long envelope_id, DateTime start_datetime, int user_id, int from_status_id, int to_status_id, string comment, int type, int pid = 0)
            : base(status_id, envelope_id, start_datetime, user_id, from_status_id, to_status_id, comment, type, pid)
        {
        }
        public void ParseData()
        {
            var dict = new Dictionary<string, string>();
            var _d = data.Split(';');
            foreach (var it in _d)
            {
                var _p = it.Split('=');
                if (_p.Length > 1)
                {
                    // a=b=c keeps only b, segments without '=' are skipped, and a repeated key
                    // throws.
                    dict.Add(_p[0], _p[1]);
                }
            }
            Data = dict;
        }
        public void SetValue(string k,string v)
        {
            if (!string.IsNullOrEmpty(data) && Data.Count == 0)
            {
                //нужно распарсить поле,так как мало ли не успели до записи этой строки
                ParseData();
            }
            // Stripping ; and = keeps values from breaking the pair format, so "5;6" is stored as
            // 56. Keys are written unchanged, and entries follow the dictionary's enumeration
            // order, each ending in ;.
            v = v.Replace(";", "").Replace("=", "");
            if (Data.ContainsKey(k))
            {
                Data[k] = v;
            }
            else
            {
                Data.Add(k, v);
            }

            string s = "";
            foreach(var d in Data)
            {
                s += d.Key + "=" + d.Value + ";";
            }
            data = s;
        }
        /// <summary>
        /// Every typed getter below builds on this one. It returns true whenever the key exists,
        /// even if the stored text later fails to convert.
        /// </summary>
        public bool GetStringData(string k, out string v)
        {
            v = "";
            if (Data.ContainsKey(k))
            {
                v = Data[k];
                return true;
            }
            else
            {
                return false;
            }
        }
        public bool GetIntData(string k, out int v)
        {
            v = 0;
            string s;
            if (GetStringData(k, out s))
            {
                int n;
                // A present but malformed value returns true with the default, so n=abc gives true
                // and 0. The return value signals presence, not validity.
                v = int.TryParse(s, out n) ? n : 0;
                return true;
            }
            else
            {
                return false;
            }
        }
        public bool GetLongData(string k, out long v)
        {
            v = 0;
            string s;
            if (GetStringData(k, out s))
            {
                long n;
                v = long.TryParse(s, out n) ? n : 0;
                return true;
            }
            else
            {
                return false;
            }
        }
        public bool GetDoubleData(string k, out double v)
        {
            v = 0.0;
            string s;
            if (GetStringData(k, out s))
            {
                double n;
                // Double, decimal and date parsing use the current culture, so the same text can
                // read differently on another machine.
                v = double.TryParse(s, out n) ? n : 0.0;
                return true;
            }
            else
            {
                return false;
            }
        }
        public bool GetDecimalData(string k, out decimal v)
        {
            v = decimal.Zero;
            string s;
            if (GetStringData(k, out s))
            {
                decimal n;
                v = decimal.TryParse(s, out n) ? n : decimal.Zero;
                return true;
            }
            else
            {
                return false;
            }
        }
        public bool GetBoolData(string k, out bool v)
        {
            v = false;
            string s;
            if (GetStringData(k, out s))
            {
                bool n;
                // bool.TryParse accepts only true or false, in any letter case, so flag=1 returns
                // true with v set to false.
                v = bool.TryParse(s, out n) ? n : false;
                return true;
            }
            else
            {
                return false;
            }
        }
        public bool GetDateData(string k, out DateTime v)
        {
            v = DateTime.MinValue;
            string s;
            if (GetStringData(k,out s))
            {
                DateTime n;
                // An unparsable date yields DateTime.MinValue.
                v = DateTime.TryParse(s, out n) ? n : DateTime.MinValue;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
