/*
 * Queue entry for an envelope. Its data string carries semicolon-separated key=value pairs that
 * are mirrored in the Data dictionary. ParseData reads the string into the dictionary, and
 * SetValue writes the dictionary back into the string.
 */
using System;
using System.Collections.Generic;

namespace IxroVio.Data.UpdateQueue
{
    public class QueueUpdateItem: Abstract.DataDictionaryClass
    {
        public long id { get; set; }
        public long envelope_id { get; set; }
        public string date { get; set; } = "";
        public QueueUpdateType Type { get; set; } = QueueUpdateType.Unknown;
        public QueueUpdateItem() : base()
        {
        }

        public QueueUpdateItem(long id, long envelope_id, string date, string data,int _t):base()
        {
            this.id = id;
            this.envelope_id = envelope_id;
            this.date = date;
            this.data = data;
            // The int cast is not checked, so a value outside QueueUpdateType is kept as is.
            Type = (QueueUpdateType)_t;
            ParseData();
        }

        public override void ParseData()
        {
            var dict = new Dictionary<string, string>();
            var _d = data.Split(';');
            foreach (var it in _d)
            {
                var _p = it.Split('=');
                if (_p.Length > 1)
                {
                    // Segments without '=' are skipped, a=b=c keeps only b, and a repeated key
                    // throws.
                    dict.Add(_p[0], _p[1]);
                }
            }
            Data = dict;
        }
        public override void SetValue(string k, string v)
        {
            // Removing ; and = from the value keeps the rebuilt string parseable: SetValue("n",
            // "x=1;") stores x1.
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
            foreach (var d in Data)
            {
                s += d.Key + "=" + d.Value + ";";
            }
            data = s;
        }
    }
}
