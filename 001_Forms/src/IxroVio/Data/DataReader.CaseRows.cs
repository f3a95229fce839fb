using IxroVio.Connection;
using IxroVio.Data.PartsTrader;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// Reads and saves of the case window's part rows: the PartsTrader documents of a case, the parts notices of its lines
    /// </summary>
    public partial class DataReader
    {
        /// <summary>
        /// The PartsTrader procurement documents of a case's PartsTrader folder (case param pt_folder_id); none without a folder
        /// </summary>
        public static async Task<List<ProcurementInfo>> GetPartsTraderInfoItems(string pt_folder_id)
        {
            var list = new List<ProcurementInfo>();
            if (string.IsNullOrEmpty(pt_folder_id))
                return list;
            try
            {
                MultiPostSend ms = new MultiPostSend();
                ms.AddParam("action", "get_pt_procurements", MultiParamType.Field);
                ms.AddParam("pt_folder_id", pt_folder_id, MultiParamType.Field);
                JObject json = JObject.Parse(await ms.GetResp(DefaultData._instance.URI + "/"));
                if (JSONHelper.GetString(json["status"]) != "ok")
                    return list;
                foreach (var j in json["result"])
                    list.Add(new ProcurementInfo(j));
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return list;
        }

        /// <summary>
        /// Sets who is told about a line's part (parts_notify: the bits Bodytech, Estimator, Painter, Manager
        /// from the highest), on the server and in the cache
        /// </summary>
        public static async Task<bool> SetAddInfoParam(long env_id, int db_reference, int parts_notify)
        {
            try
            {
                MultiPostSend ms = new MultiPostSend();
                ms.AddParam("action", "set_parts_notify", MultiParamType.Field);
                ms.AddParam("envelope_id", env_id.ToString(), MultiParamType.Field);
                ms.AddParam("db_reference", db_reference.ToString(), MultiParamType.Field);
                ms.AddParam("parts_notify", parts_notify.ToString(), MultiParamType.Field);
                JObject json = JObject.Parse(await ms.GetResp(DefaultData._instance.URI + "/"));
                if (JSONHelper.GetString(json["status"]) != "ok")
                    return false;
                foreach (var d in DefaultData.Instance.all_details.Where(i => i.envelope_id == env_id && i.db_reference == db_reference))
                    d.parts_notyfy = parts_notify;
                return true;
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return false;
            }
        }
    }
}
