using IxroVio.Connection;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// The warehouse screen's reads and saves: the cases of found parts (AddParts) and the store places
    /// (AddEditStorePlace)
    /// </summary>
    public partial class DataReader
    {
        /// <summary>
        /// The cases of these envelope ids: the cached ones, the others read from the server one by one
        /// </summary>
        public static async Task<List<WFItem>> GetItemsByIds(List<long> ids)
        {
            var list = new List<WFItem>();
            foreach (long id in ids.Where(i => i > 0).Distinct())
            {
                if (DefaultData.Instance.GetItem(id, out WFItem item, true, false))
                {
                    list.Add(item);
                    continue;
                }
                var read = await ReadOneItem(id);
                list.AddRange(read.Where(i => i.Envelope_id == id));
            }
            return list;
        }

        /// <summary>
        /// Saves a store place (id 0: a new one); returns its id, 0 when the server refused it
        /// </summary>
        public static async Task<int> SaveStorePlace(EstStorePlace place)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "save_store_place");
                p.AddParam("id", place.id.ToString());
                p.AddParam("parrent", place.parrent.ToString());
                p.AddParam("description", place.description ?? "");
                p.AddParam("data", place.data ?? "");
                JObject json = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                return JSONHelper.GetInt(json["result"]?["id"]);
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
                return 0;
            }
        }
    }
}
