using IxroVio.Connection;
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// The case window's server actions (CaseDetailWindow, CaseNewFlow's menu): the case's cache, its messages to
    /// the customer, closing/reopening, the transmit date, the review invite ability, the parts handed to the mobile app
    /// </summary>
    public partial class DataReader
    {
        /// <summary>
        /// Posts an action with the case's envelope_id and the given fields; true when the server answered ok
        /// </summary>
        private static async Task<bool> PostCaseAction(string action, long envelope_id, params (string name, string value)[] fields)
        {
            try
            {
                MultiPostSend ms = new MultiPostSend();
                ms.AddParam("action", action, MultiParamType.Field);
                ms.AddParam("envelope_id", envelope_id.ToString(), MultiParamType.Field);
                ms.AddParam("user_id", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);
                foreach (var f in fields)
                    ms.AddParam(f.name, f.value ?? "", MultiParamType.Field);
                JObject json = JObject.Parse(await ms.GetResp(DefaultData._instance.URI + "/"));
                return JSONHelper.GetString(json["status"]) == "ok";
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return false;
            }
        }

        /// <summary>
        /// Has the server renew its cached record of the case (the case window reads it again after)
        /// </summary>
        public static Task<bool> UpdateCaseCache(long envelope_id) => PostCaseAction("update_case_cache", envelope_id);

        /// <summary>
        /// Sends the customer of the case the invitation to review the shop
        /// </summary>
        public static Task<bool> SendInviteMsg(long envelope_id) => PostCaseAction("send_invite_msg", envelope_id);

        /// <summary>
        /// Sends the customer of the case the shop's default message msg_id (the menu item's tag)
        /// </summary>
        public static Task<bool> SendCustomerDfltMsg(long envelope_id, int msg_id) =>
            PostCaseAction("send_customer_dflt_msg", envelope_id, ("msg_id", msg_id.ToString()));

        /// <summary>
        /// Requests the customer satisfaction index survey of the case
        /// </summary>
        public static Task<bool> CSIRequest(long envelope_id) => PostCaseAction("csi_request", envelope_id);

        /// <summary>
        /// Closes ("true") or reopens ("false") the case's RO; date: unix seconds of the close
        /// </summary>
        public static Task<bool> SetCaseClosed(long envelope_id, string date, string closed) =>
            PostCaseAction("set_case_closed", envelope_id, ("date", date), ("closed", closed));

        /// <summary>
        /// Sets the case's transmit (last update) date: now, or the date given (an old date archives the case)
        /// </summary>
        public static Task<bool> Updatetransmitt(long envelope_id, DateTime? date = null) =>
            PostCaseAction("update_transmitt", envelope_id, ("date", DateHelper.GetUnixTime(date ?? DateTime.Now).ToString()));

        /// <summary>
        /// Enables (1) or disables (0) the review invitations to the case's customer
        /// </summary>
        public static Task<bool> SetReviewAbility(long envelope_id, int enabled) =>
            PostCaseAction("set_review_ability", envelope_id, ("enabled", enabled.ToString()));

        /// <summary>
        /// Sets the case's priority on the server (the other clients hear case_priority_set)
        /// </summary>
        public static Task<bool> SetCasePriority(long envelope_id, int priority) =>
            PostCaseAction("set_case_priority", envelope_id, ("priority", priority.ToString()));

        /// <summary>
        /// Deletes the case on the server
        /// </summary>
        public static Task<bool> DeleteCase(long envelope_id) => PostCaseAction("delete_case", envelope_id);

        /// <summary>
        /// Hands the parts chosen for transfer to the server, where the mobile app picks them up by the returned
        /// guid (shown as a QR code); "" when it failed
        /// </summary>
        public static async Task<string> SetTransferPartsToCache(int user_id, long envelope_id, string env_no, List<TMPart> parts)
        {
            try
            {
                MultiPostSend ms = new MultiPostSend();
                ms.AddParam("action", "set_transfer_parts_cache", MultiParamType.Field);
                ms.AddParam("user_id", user_id.ToString(), MultiParamType.Field);
                ms.AddParam("envelope_id", envelope_id.ToString(), MultiParamType.Field);
                ms.AddParam("env_no", env_no ?? "", MultiParamType.Field);
                ms.AddParam("parts", JsonConvert.SerializeObject(parts), MultiParamType.Field);
                JObject json = JObject.Parse(await ms.GetResp(DefaultData._instance.URI + "/"));
                if (JSONHelper.GetString(json["status"]) != "ok")
                    return "";
                return JSONHelper.GetString(json["result"]);
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return "";
            }
        }
    }
}
