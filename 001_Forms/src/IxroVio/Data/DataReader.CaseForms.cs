using IxroVio.Connection;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// Reads and saves of the case's mini forms: a picture's audio notes and moving a picture to another
    /// part of the case (ImageFlow), the case list read again after a new case (NewCaseCreateWindow)
    /// </summary>
    public partial class DataReader
    {
        /// <summary>
        /// The audio notes recorded on one picture/file of a case (AddInfoItem.id)
        /// </summary>
        public static async Task<List<AudioItem>> ReadAudioItems(int addinfo_id)
        {
            var list = new List<AudioItem>();
            try
            {
                MultiPostSend ms = new MultiPostSend();
                ms.AddParam("action", "get_audio_items", MultiParamType.Field);
                ms.AddParam("addinfo_id", addinfo_id.ToString(), MultiParamType.Field);
                JObject json = JObject.Parse(await ms.GetResp(DefaultData._instance.URI + "/"));
                foreach (var j in json["result"])
                {
                    list.Add(new AudioItem
                    {
                        audio_id = JSONHelper.GetLong(j["audio_id"]),
                        envelope_id = JSONHelper.GetLong(j["envelope_id"]),
                        addinfo_id = JSONHelper.GetLong(j["addinfo_id"]),
                        filename = JSONHelper.GetString(j["filename"]),
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return list;
        }

        /// <summary>
        /// Moves a picture/file of a case to what it.type (0 precondition, 1 estimate, 2 supplement, 4 invoice, 5 common),
        /// it.reference and it.prec_id now say. True when the server moved it
        /// </summary>
        public static async Task<bool> MoveAttachTo(AddInfoItem it)
        {
            try
            {
                MultiPostSend ms = new MultiPostSend();
                ms.AddParam("action", "move_attach_to", MultiParamType.Field);
                ms.AddParam("envelope_id", it.env_id.ToString(), MultiParamType.Field);
                ms.AddParam("id", it.id.ToString(), MultiParamType.Field);
                ms.AddParam("type", it.type.ToString(), MultiParamType.Field);
                ms.AddParam("reference", it.reference.ToString(), MultiParamType.Field);
                ms.AddParam("prec_id", it.prec_id.ToString(), MultiParamType.Field);
                ms.AddParam("act_user", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);
                JObject json = JObject.Parse(await ms.GetResp(DefaultData._instance.URI + "/"));
                return json["status"]?.ToString() == "ok";
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return false;
            }
        }

        /// <summary>
        /// Reads the cases again (a new case gets into DefaultData.items)
        /// </summary>
        public static Task<bool> UpdateCases() => OldReadItems();
    }
}
