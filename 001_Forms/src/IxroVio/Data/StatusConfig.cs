using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Data
{
    /// <summary>
    /// The company's statuses (buckets) with the roles that see and move them, their actions and params
    /// </summary>
    public class StatusConfig
    {
        private static StatusConfig _instance;
        public static StatusConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new StatusConfig();
                }
                return _instance;
            }
        }

        public List<StatusItem> List = new List<StatusItem>();
        public List<StatusParams> Params = new List<StatusParams>();

        /// <summary>
        /// get_status_config answer: ["result"]["data"] the statuses, ["result"]["params"] their params
        /// </summary>
        public void ParseJson(JObject json)
        {
            var list = new List<StatusItem>();
            foreach (var s in json["result"]["data"])
            {
                list.Add(JsonConvert.DeserializeObject<StatusItem>(s.ToString()));
            }
            var pars = new List<StatusParams>();
            if (json["result"]["params"] is JArray)
            {
                foreach (var p in json["result"]["params"])
                {
                    pars.Add(JsonConvert.DeserializeObject<StatusParams>(p.ToString()));
                }
            }
            List = list.OrderBy(i => i.index).ToList();
            Params = pars;
        }

        public List<int> GetActionsId(int status_id)
        {
            var st = List.FirstOrDefault(i => i.status_id == status_id);
            if (st == null) return new List<int>();
            return st.actions.Select(i => i.action_id).ToList();
        }

        public bool CheckStatusAction(int status_id, int action_id)
        {
            return GetActionsId(status_id).Contains(action_id);
        }
            /// <summary>
        /// The name of the status; false (and "") when the company has no such status
        /// </summary>
        public bool GetNameStatus(int status_id, out string name)
        {
            var st = List.FirstOrDefault(i => i.status_id == status_id);
            name = st == null ? "" : st.Name;
            return st != null;
        }
}
}
