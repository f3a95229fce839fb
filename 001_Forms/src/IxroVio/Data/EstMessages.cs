/*
 * Holds messages tied to an envelope, read from JSON through JSONHelper. The stored numeric codes
 * _type and _read_type are exposed as enum values, and any unlisted code maps to UNKNOWN. Extra
 * settings use the same "key=value;" data string as the other record classes. The JSON constructor
 * fills Data at once through GetF1Vals, which splits the string the same way ParseData does.
 * SetValue writes values into data unchanged and rebuilds the string from the dictionary.
 */
using IxroVio.Data.Abstract;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;

namespace IxroVio.Data
{
    class EstMessages
    {
    }



    public class EstMEssage : DataDictionaryClass
    {


        public long id { get; set; }
        public long envelope_id { get; set; }

        /// <summary>
        /// Defaults for a message created in code: inbound, status 1, and stamped with the current
        /// local time.
        /// </summary>
        public bool InBound { get; set; } = true;
        public int sender_id { get; set; }
        public int user_id { get; set; }
    
        public int status { get; set; } = 1;
        public DateTime date { get; set; } = DateTime.Now;
        public int _type { get; set; }
        public int _read_type { get; set; }

        public string message { get; set; } = "";


        /// <summary>
        /// Maps 0 to NOTIFY, 1 to DIALOG and 2 to TASK. Any other stored code gives UNKNOWN.
        /// </summary>
        public EstMessageType type
        {
            get
            {
                switch (_type)
                {
                    case 0:
                        return EstMessageType.NOTIFY;

                    case 1:
                        return EstMessageType.DIALOG;

                    case 2:
                        return EstMessageType.TASK;




                    default: return EstMessageType.UNKNOWN;

                }
            }
        }

        /// <summary>
        /// Maps 0 to AUTO_READ, 1 to MANUAL_READ and 2 to AFTER_TIME_READ. Any other stored code
        /// gives UNKNOWN.
        /// </summary>
        public EstMessageReadType read_type
        {
            get
            {
                switch (_read_type)
                {
                    case 0:
                        return EstMessageReadType.AUTO_READ;

                    case 1:
                        return EstMessageReadType.MANUAL_READ;


                    case 2:
                        return EstMessageReadType.AFTER_TIME_READ;




                    default: return EstMessageReadType.UNKNOWN;

                }
            }
        }



        public EstMEssage()
        {
        }

        /// <summary>
        /// Returns an empty string for a missing key instead of throwing, as the dictionary indexer
        /// would.
        /// </summary>
        public string GetStringVal(string v)
        {

            if (this.Data.ContainsKey(v))
            {
                return this.Data[v];
            }

                return "";
       
        }

        /// <summary>
        /// Parses data into a new dictionary and returns it without assigning Data. A repeated key
        /// throws from Dictionary.Add.
        /// </summary>
        public Dictionary<string, string> GetF1Vals()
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
            return d;
        }


        public EstMEssage(JToken j)
        {
            id = JSONHelper.GetLong(j["id"]);
            date = JSONHelper.GetDate(j["date"]);
            envelope_id = JSONHelper.GetLong(j["envelope_id"]);
            sender_id = JSONHelper.GetInt(j["sender_id"]);
            user_id = JSONHelper.GetInt(j["user_id"]);
            _type = JSONHelper.GetInt(j["_type"]);
            _read_type = JSONHelper.GetInt(j["_read_type"]);
            status = JSONHelper.GetInt(j["status"]);
            message = JSONHelper.GetString(j["message"]);
            data = JSONHelper.GetString(j["data"]);


            // This must come after data is read above, because GetF1Vals parses the current data
            // string.
            this.Data = GetF1Vals();
            

   

        }
        public override void ParseData()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            //EV=1;DV=2;EString=string;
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

        /// <summary>
        /// Unlike the store place and payment versions, the value is stored without removing ';' or
        /// '='.
        /// </summary>
        public override void SetValue(string k, string v)
        {
            if (this.Data.ContainsKey(k))
            {
                this.Data[k] = v;
            }
            else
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
