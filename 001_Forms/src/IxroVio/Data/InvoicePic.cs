/*
 * Holds one invoice picture record. It is either blank, with the current local time as its date,
 * or filled from a JSON token whose keys match the property names, each key read through
 * Helpers.JSONHelper.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Text;

namespace IxroVio.Data
{
    public class InvoicePic
    {
        public long id { get; set; }
        public int company_id { get; set; }
        public string image { get; set; } = "";
        public long envelope_id { get; set; }
        public string ro_num { get; set; }
        public int status { get; set; }
        public DateTime date { get; set; }
        public int user_id { get; set; }
        
        /// <summary>
        /// Gives every field a neutral value, so no string is null on a blank record.
        /// </summary>
        public InvoicePic()
        {
            id = 0;
            user_id = 0;
            company_id = 0;
            image = "";
            envelope_id = 0;
            ro_num = "";
            status = 0;
            // DateTime.Now is local machine time, not UTC.
            date = DateTime.Now;
        }
        public InvoicePic(JToken j)
        {
            id = Helpers.JSONHelper.GetLong(j["id"]);
            company_id = Helpers.JSONHelper.GetInt(j["company_id"]);
            image = Helpers.JSONHelper.GetString(j["image"]);
            envelope_id = Helpers.JSONHelper.GetLong(j["envelope_id"]);
            ro_num = Helpers.JSONHelper.GetString(j["ro_num"]);
            status = Helpers.JSONHelper.GetInt(j["status"]);
            user_id = Helpers.JSONHelper.GetInt(j["user_id"]);
            date = Helpers.JSONHelper.GetDate(j["date"]);
        }
    }
}
