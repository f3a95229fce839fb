/*
 * Keeps a flat "key=value;" string in data and a dictionary in Data, and moves values between the
 * two forms. ParseData rebuilds the dictionary from the string, and SetValue changes one entry and
 * writes the whole string back. Both forms start empty, and after a change to data they disagree
 * until ParseData runs. The typed getters all read through GetStringData. Their return value says
 * whether the key exists, not whether the text parsed.
 */
using System;
using System.Collections.Generic;

namespace IxroVio.Data.Abstract
{
    public abstract class DataDictionaryClass
    {
        public virtual string data { get; set; } = "";

        public Dictionary<string, string> Data = new Dictionary<string, string>();

        protected DataDictionaryClass() { }

        public virtual void ParseData()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            // Each ';' piece is split on '='. Pieces without '=' are skipped, and text after a
            // second '=' is dropped, so "a=1=2" gives a→"1". An empty data gives an empty
            // dictionary, and a repeated key makes Add throw.
            foreach (string data_el in data.Split(';'))
            {
                string[] data_s = data_el.Split('=');
                if (data_s.Length > 1)
                {
                    d.Add(data_s[0], data_s[1]);
                }

            }
            // The dictionary is replaced as a whole, so keys that are no longer in data disappear.
            Data = d;
        }
        public virtual void SetValue(string k, string v)
        {
            // Separators are removed from the value so that the rebuilt string parses back to the
            // same value.
            v = v.Replace(";", "");
            v = v.Replace("=", "");
            if (Data.ContainsKey(k))
            {
                Data[k] = v;
            }
            else
            {
                Data.Add(k, v);
            }
            // The string is rebuilt in dictionary order, so {a:1, b:2} becomes "a=1;b=2;".
            // ParseData skips the empty piece after the trailing ';'.
            string d = "";
            foreach (var item in Data)
            {
                d += item.Key + "=" + item.Value + ";";
            }
            data = d;
        }

        public bool GetStringData(string k, out string v)
        {
            v = "";
            if (Data.ContainsKey(k))
            {
                v = Data[k];
                return true;
            }
            return false;
        }
        public bool GetIntData(string k, out int v)
        {
            v = 0;
            if (GetStringData(k, out string val))
            {
                // This returns true for any key that exists, even if its text does not parse. For
                // "x" the result is true with v = 0. The long, double, decimal, bool and date
                // getters follow the same pattern.
                v = int.TryParse(val, out int res) ? res : 0;
                return true;
            }
            return false;
        }
        public bool GetLongData(string k, out long v)
        {
            v = 0;
            if (GetStringData(k, out string val))
            {
                v = long.TryParse(val, out long res) ? res : 0;
                return true;
            }
            return false;
        }
        public bool GetDoubleData(string k, out double v)
        {
            v = 0;
            if (GetStringData(k, out string val))
            {
                v = double.TryParse(val, out double res) ? res : 0;
                return true;
            }
            return false;
        }
        public bool GetDecimalData(string k, out decimal v)
        {
            v = 0;
            if (GetStringData(k, out string val))
            {
                v = decimal.TryParse(val, out decimal res) ? res : 0;
                return true;
            }
            return false;
        }
        public bool GetBoolData(string k, out bool v)
        {
            v = false;
            if (GetStringData(k, out string val))
            {
                v = bool.TryParse(val, out bool res) ? res : false;
                return true;
            }
            return false;
        }
        public bool GetDateData(string k, out DateTime v)
        {
            v = DateTime.MinValue;
            if (GetStringData(k, out string val))
            {
                v = DateTime.TryParse(val, out DateTime res) ? res : DateTime.MinValue;
                return true;
            }
            return false;
        }
    }
}
