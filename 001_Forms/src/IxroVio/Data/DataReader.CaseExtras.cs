using IxroVio.Connection;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// The posts of the windows that the case window opens: the estimate messages (MessageFromCNF,
    /// EstMessageItem) and the lines a rule adds to the case's estimate in the estimating system
    /// (AddLinesToSystemWindow)
    /// </summary>
    public partial class DataReader
    {
        /// <summary>
        /// Saves an estimate message (a new one gets its id and date) or, with del, deletes it. Returns the
        /// message as the server keeps it; the message given when the server did not take it
        /// </summary>
        public static async Task<EstMEssage> SaveEstMessage(EstMEssage msg, bool del = false)
        {
            try
            {
                MultiPostSend ms = new MultiPostSend();
                ms.AddParam("action", "save_est_message", MultiParamType.Field);
                ms.AddParam("id", msg.id.ToString(), MultiParamType.Field);
                ms.AddParam("envelope_id", msg.envelope_id.ToString(), MultiParamType.Field);
                ms.AddParam("InBound", msg.InBound.ToString(), MultiParamType.Field);
                ms.AddParam("sender_id", msg.sender_id.ToString(), MultiParamType.Field);
                ms.AddParam("user_id", msg.user_id.ToString(), MultiParamType.Field);
                ms.AddParam("status", msg.status.ToString(), MultiParamType.Field);
                ms.AddParam("_type", msg._type.ToString(), MultiParamType.Field);
                ms.AddParam("_read_type", msg._read_type.ToString(), MultiParamType.Field);
                ms.AddParam("message", msg.message ?? "", MultiParamType.Field);
                ms.AddParam("data", msg.data ?? "", MultiParamType.Field);
                ms.AddParam("del", del.ToString(), MultiParamType.Field);
                JObject json = JObject.Parse(await ms.GetResp(DefaultData._instance.URI + "/"));
                if (JSONHelper.GetString(json["status"]) == "ok" && !del)
                {
                    var saved = new EstMEssage(json["result"]);
                    saved.InBound = msg.InBound;
                    return saved;
                }
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return msg;
        }

        /// <summary>
        /// Marks as read the open messages of a type that the user from sent to the user to. Returns how many
        /// </summary>
        public static async Task<int> SetReadedEstMessage(int from, int to, int type)
        {
            try
            {
                MultiPostSend ms = new MultiPostSend();
                ms.AddParam("action", "set_readed_est_messages", MultiParamType.Field);
                ms.AddParam("sender_id", from.ToString(), MultiParamType.Field);
                ms.AddParam("user_id", to.ToString(), MultiParamType.Field);
                ms.AddParam("type", type.ToString(), MultiParamType.Field);
                JObject json = JObject.Parse(await ms.GetResp(DefaultData._instance.URI + "/"));
                return JSONHelper.GetInt(json["result"]);
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return 0;
        }

        /// <summary>
        /// Adds a line to the case's estimate in the estimating system (found by the claim): its description,
        /// CCC operation code, quantity, price, body hours and refinish hours. Returns the new line's number, 0 when
        /// it was not added
        /// </summary>
        public static async Task<int> AddCCCEstNewLine(long envelope_id, string claim, string description, int operation, int qty, double price, double hours, double refinish)
        {
            try
            {
                MultiPostSend ms = new MultiPostSend();
                ms.AddParam("action", "add_ccc_est_line", MultiParamType.Field);
                ms.AddParam("envelope_id", envelope_id.ToString(), MultiParamType.Field);
                ms.AddParam("claim", claim, MultiParamType.Field);
                ms.AddParam("line_description", description ?? "", MultiParamType.Field);
                ms.AddParam("operation", operation.ToString(), MultiParamType.Field);
                ms.AddParam("qty", qty.ToString(), MultiParamType.Field);
                ms.AddParam("price", price.ToString(System.Globalization.CultureInfo.InvariantCulture), MultiParamType.Field);
                ms.AddParam("hours", hours.ToString(System.Globalization.CultureInfo.InvariantCulture), MultiParamType.Field);
                ms.AddParam("refinish", refinish.ToString(System.Globalization.CultureInfo.InvariantCulture), MultiParamType.Field);
                ms.AddParam("act_user", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);
                JObject json = JObject.Parse(await ms.GetResp(DefaultData._instance.URI + "/"));
                if (JSONHelper.GetString(json["status"]) == "ok")
                {
                    return JSONHelper.GetInt(json["result"]["line_number"]);
                }
                Logger.LightSave(new Exception("add_ccc_est_line: " + JSONHelper.GetString(json["error"])));
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return 0;
        }
    }
}
