/*
 * Pairs a user and role with per-status durations for one envelope. It is built from a JSON token
 * whose ListStatDuration array is deserialized one element at a time.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace IxroVio.Data
{
    public class ListStatDuration
    {
        public int status_id { get; set; }
        public long env_id { get; set; }
        public double duration { get; set; }
    }
    public class PersStatItem
    {
        public int user_id { get; set; }
        public int role { get; set; }
        public long env_id { get; set; }
        public List<ListStatDuration> ListStatDuration = new List<ListStatDuration>();

        public PersStatItem(long _env,JToken j)
        {
            // Only the outer env_id comes from the argument. Each ListStatDuration keeps the
            // env_id found in its own JSON.
            env_id = _env;
            role = j["role"].Value<int>();
            user_id = j["user_id"].Value<int>();
            foreach (var d in j[("ListStatDuration")])
            {
                var p = JsonConvert.DeserializeObject<ListStatDuration>(d.ToString());
                ListStatDuration.Add(p);
            }
        }
        public PersStatItem()
        {
        }
    }
}
