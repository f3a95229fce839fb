/*
 * Collects edited field values by key. SetField overwrites an existing key instead of failing on a
 * duplicate, so Count reports how many distinct keys are set.
 */
using System.Collections.Generic;

namespace IxroVio.Data
{
    public class EditData
    {
        public Dictionary<string, string> ListFields = new Dictionary<string, string>();
        public void SetField(string key, string val)
        {
            if (ListFields.ContainsKey(key))
            {
                ListFields[key] = val;
            }
            else
            {
                ListFields.Add(key, val);
            }
        }
        public int Count { get { return ListFields.Count; } }
    }
}
