/*
 * Describes a scheduled job entry built from JSON by ParseItems, which reads each property from
 * the key of the same name through JSONHelper. IsPic is not stored: it is computed on each read
 * from customer_status and the first count entry.
 */
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;

namespace IxroVio.Data
{
    public class ScheduleItem
    {
        public long id { get; set; }
        public long envelope_id { get; set; }
        public DateTime date { get; set; } = DateTime.MinValue;
        public int duration { get; set; }
        public int type { get; set; }
        public string vehicle { get; set; } = "";
        public int ins_id { get; set; }
        public int customer_status { get; set; }
        public bool IsPic
        {
            get
            {
                return GetPicts();
            }
        }
        public string env_no { get; set; } = "";
        public int scheduled { get; set; }
        public int received { get; set; }
        public int repair_mark { get; set; }
        public double labor_hours { get; set; }
        /// <summary>
        /// Defaults to six zeros. ParseItems replaces it with the array read from JSON, whose
        /// length this class does not fix.
        /// </summary>
        public int[] count { get; set; } = new int[6];
        public double lat { get; set; }
        public double lon { get; set; }
        public string address { get; set; } = "";
        public string assignees { get; set; } = "";
        public int sc_type { get; set; }
        public int bucket { get; set; }
        public string data { get; set; } = "";

        /// <summary>
        /// Returns true when customer_status exceeds 10 or the first count entry is positive. The
        /// length check keeps an empty array from throwing. Example: customer_status 5 with count
        /// [2, 0, 0, 0, 0, 0] gives true, while status 10 with count[0] equal to 0 gives false.
        /// </summary>
        private bool GetPicts()
        {
            if (customer_status > 10)
                return true;

            if (count.Length > 0 && count[0] > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Every property here takes whatever JSONHelper returns for its key. Absent keys therefore
        /// get that helper's fallback values, not the defaults set by the property initialisers.
        /// </summary>
        public static ScheduleItem ParseItems(JToken j)
        {
            return new ScheduleItem()
            {
                count = JSONHelper.GetIntArray(j["count"]),
                env_no = JSONHelper.GetString(j["env_no"]),
                customer_status = JSONHelper.GetInt(j["customer_status"]),
                scheduled = JSONHelper.GetInt(j["scheduled"]),
                received = JSONHelper.GetInt(j["received"]),
                repair_mark = JSONHelper.GetInt(j["repair_mark"]),
                labor_hours = JSONHelper.GetDouble(j["labor_hours"]),
                id = JSONHelper.GetLong(j["id"]),
                lat = JSONHelper.GetDouble(j["lat"]),
                lon = JSONHelper.GetDouble(j["lon"]),
                sc_type = JSONHelper.GetInt(j["sc_type"]),
                bucket = JSONHelper.GetInt(j["bucket"]),
                address = JSONHelper.GetString(j["address"]),
                envelope_id = JSONHelper.GetLong(j["envelope_id"]),
                date = JSONHelper.GetDate(j["date"]),
                duration = JSONHelper.GetInt(j["duration"]),
                type = JSONHelper.GetInt(j["type"]),
                vehicle = JSONHelper.GetString(j["vehicle"]),
                ins_id = JSONHelper.GetInt(j["ins_id"]),
                assignees = JSONHelper.GetString(j["assignees"]),
                data = JSONHelper.GetString(j["data"])
            };
        }
    }
}
