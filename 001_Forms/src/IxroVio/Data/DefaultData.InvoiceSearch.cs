using System.Collections.Generic;

namespace IxroVio.Data
{
    /// <summary>
    /// What the invoice flow reads from the cache
    /// </summary>
    public partial class DefaultData
    {
        /// <summary>
        /// The status (bucket) name of each cached case, by envelope id: the invoice flow's cards show it
        /// </summary>
        public Dictionary<long, string> GetCasesSatats()
        {
            var res = new Dictionary<long, string>();
            foreach (var env in items.ToArray())
            {
                StatusConfig.Instance.GetNameStatus(env.Status, out string name);
                res[env.Envelope_id] = name ?? "";
            }
            return res;
        }
    }
}
