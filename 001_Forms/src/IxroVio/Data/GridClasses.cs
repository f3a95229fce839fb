/*
 * Turns an object into a string-keyed dictionary for a result table. A JToken is deserialized from
 * its own JSON text, and any other object is first serialized with Newtonsoft and then read back.
 * If either step throws, the empty dictionary is kept. Nested objects and arrays come back as
 * Newtonsoft token values rather than typed objects.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxroVio.Data
{
    public class GridClasses
    {
        public static Dictionary<string, object> GetFields(object obj)
        {
            Dictionary<string, object> li = new Dictionary<string, object>();
            try {
                if (obj is JToken)
                {
                    // A token that is not a JSON object, such as an array, fails to deserialize
                    // and leaves the result empty.
                    li = JsonConvert.DeserializeObject<Dictionary<string, object>>(obj.ToString());
                }
                else
                {
                    li = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(obj));
                }
            }
            catch (Exception)
            {

            }

     
            Dictionary<string, object> vals = new Dictionary<string, object>();

            foreach (var o in li)
            {
                var v = o.Value as JToken;
            }

            li = AddKeys(li, vals);


            return li;
        }

        // add to list keys for result table
        public static Dictionary<string, object> AddKeys(Dictionary<string, object> list, Dictionary<string, object> vals)
        {
            // Adds only the keys the list lacks, so existing entries keep their values. The same
            // dictionary is changed in place and returned.
            foreach (var l in vals)
            {


                if (!list.ContainsKey(l.Key))
                {
                    list.Add(l.Key, l.Value);
                }

            }
            return list;
        }
    }
}
