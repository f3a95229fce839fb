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
        /// The name of a status; false (and "") when the company has no such status
        /// </summary>
        public bool GetNameStatus(int status_id, out string name)
        {
            var st = List.FirstOrDefault(i => i.status_id == status_id);
            name = st == null ? "" : st.Name ?? "";
            return st != null;
        }

        /// <summary>
        /// A param of a status read as the given type (a double, int, decimal, bool, date or the text);
        /// found is false when the status has no such param or its value is not of that type
        /// </summary>
        public object GetParam(int status_id, string param, ParamType type, out bool found)
        {
            var p = Params.FirstOrDefault(i => i.status_id == status_id && i.param == param);
            string v = p == null ? "" : (p.value ?? "").Trim();
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            var num = System.Globalization.NumberStyles.Any;
            found = p != null;
            switch (type)
            {
                case ParamType.DOUBLE: found &= double.TryParse(v, num, inv, out double d); return d;
                case ParamType.INT: found &= int.TryParse(v, num, inv, out int n); return n;
                case ParamType.DECIMAL: found &= decimal.TryParse(v, num, inv, out decimal m); return m;
                case ParamType.BOOL: found &= bool.TryParse(v, out bool b); return b;
                case ParamType.DATE: found &= System.DateTime.TryParse(v, inv, System.Globalization.DateTimeStyles.None, out System.DateTime t); return t;
                default: return v;
            }
        }
}
}
