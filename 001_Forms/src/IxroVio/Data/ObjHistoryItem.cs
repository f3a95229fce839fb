/*
 * Holds one history entry for an object, read from a JSON token through JSONHelper. The
 * parameterless constructor leaves date at DateTime.MinValue and req empty.
 */
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text;

namespace IxroVio.Data
{
    public class ObjHistoryItem
    {
        public long id { get; set; }
        public long obj_id { get; set; }
        public int type { get; set; }
        public int user_id { get; set; }
        public DateTime date { get; set; } = DateTime.MinValue;
        public string req { get; set; } = "";

        public ObjHistoryItem(JToken j)
        {
            id = JSONHelper.GetLong(j["id"]);
            obj_id = JSONHelper.GetLong(j["obj_id"]);
            date = JSONHelper.GetDate(j["date"]);
            type = JSONHelper.GetInt(j["type"]);
            // The acting user's id comes from the act_user key, not from user_id.
            user_id = JSONHelper.GetInt(j["act_user"]);
            req = JSONHelper.GetString(j["req"]);
        }

        public ObjHistoryItem() { }
    }
}
