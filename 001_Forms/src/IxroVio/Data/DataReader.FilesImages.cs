using IxroVio.Connection;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// Reads of the files and pictures screens
    /// </summary>
    public partial class DataReader
    {
        /// <summary>
        /// The content of a file manager's file, read from the server (empty when it cannot be read)
        /// </summary>
        public static async Task<byte[]> ReadRFileFM(FolderItem item)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                return await p.GetFile(DefaultData._instance.URI + item.Url, true, 180);
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return new byte[0];
            }
        }

        /// <summary>
        /// A case's folder for the file manager: its folders and files, each file with the address ReadRFileFM reads
        /// </summary>
        public static async Task<FolderItem> ReadCaseFolder(long env_id)
        {
            FolderItem root = new FolderItem { type = FolderItemType.Folder };
            try
            {
                MultiPostSend ms = new MultiPostSend();
                ms.AddParam("action", "get_case_folder", MultiParamType.Field);
                ms.AddParam("envelope_id", env_id.ToString(), MultiParamType.Field);
                JObject json = JObject.Parse(await ms.GetResp(DefaultData._instance.URI + "/"));
                root.List = FolderList(json["result"]);
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return root;
        }

        // an entry with a "list" is a folder, any other a file
        private static List<FolderItem> FolderList(JToken list)
        {
            return list.Select(j => j["list"] != null
                ? new FolderItem { Name = JSONHelper.GetString(j["name"]), type = FolderItemType.Folder, List = FolderList(j["list"]) }
                : new FolderItem { Name = JSONHelper.GetString(j["name"]), Ext = Path.GetExtension(JSONHelper.GetString(j["name"])).TrimStart('.'), type = FolderItemType.File, Url = JSONHelper.GetString(j["url"]) }).ToList();
        }
    }
}
