/*
 * Keeps invoices as one JSON file each in a cache folder under the app's data folder, named by
 * each item's filename. SaveItem writes an item stamped with the current time, GetItems reads
 * every file back, and DeleteCacheItem removes one. All of them swallow file and JSON errors.
 */
using IxroVio.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace IxroVio.Data
{
    public class InvoiceCacheBroker
    {
        /// <summary>
        /// Builds and creates the base folder, then the cache subfolder; if either step throws, the
        /// path built so far is returned.
        /// </summary>
        private static string GetFolder()
        {
            var res = "";
            try
            {
                res = Path.Combine(DefaultData.Instance.cFolder);
                if (!Directory.Exists(res))
                    Directory.CreateDirectory(res);
                res = Path.Combine(res, WFSettings.Instance.InvoiceCacheFolder);
                if (!Directory.Exists(res))
                    Directory.CreateDirectory(res);
            }
            catch { }
            return res;
        }

        /// <summary>
        /// The raw text of every file in the folder; if a read throws, the files read before it are
        /// returned.
        /// </summary>
        private static List<string> GetFiles()
        {
            var res = new List<string>();
            try
            {
                foreach (var f in Directory.GetFiles(GetFolder()))
                {
                    res.Add(File.ReadAllText(f));
                }
            }
            catch
            {
            }
            return res;
        }

        public static void DeleteCacheItem(WHCacheInvoice item)
        {
            try
            {
                if (item == null)
                    return;
                var file = Path.Combine(GetFolder(), item.filename);
                if (File.Exists(file))
                    File.Delete(file);
            }
            catch { }
        }

        /// <summary>
        /// Stamps date before serializing, so the stored time is the save time; an existing file of
        /// that name is replaced.
        /// </summary>
        public static void SaveItem(WHCacheInvoice item)
        {
            try
            {
                var file = Path.Combine(GetFolder(), item.filename);
                item.date = DateTime.Now;
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
                File.WriteAllText(file, JsonConvert.SerializeObject(item));
            }
            catch { }
        }

        /// <summary>
        /// Stops at the first file that fails to deserialize, keeping the items before it.
        /// </summary>
        public static List<WHCacheInvoice> GetItems()
        {
            var l = new List<WHCacheInvoice>();
            var res = GetFiles();
            try
            {
                foreach (var r in res)
                {
                    l.Add(JsonConvert.DeserializeObject<WHCacheInvoice>(r));
                }
            }
            catch
            { }
            return l;
        }
    }
}
