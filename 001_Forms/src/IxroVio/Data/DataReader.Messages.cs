using IxroVio.Connection;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// The posts of the messages, tasks and message templates that the area's screens call
    /// </summary>
    public partial class DataReader
    {
        /// <summary>
        /// Sends a customer message again that the server could not send: its answer as SendDialogMsg's
        /// </summary>
        public static async Task<SmsSendResp> ReSendDialogMsg(long env_id, long mid)
        {
            SmsSendResp res = new SmsSendResp();
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "resend_dialog_msg");
                p.AddParam("envelope_id", env_id.ToString());
                p.AddParam("mid", mid.ToString());
                p.AddParam("user_id", SessionInfo.Instance.user_id.ToString());
                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                res.mid = JSONHelper.GetLong(jres["mid"]);
                res.err = JSONHelper.GetString(jres["err"]);
                res.res = jres["result"].Value<bool>();
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
            }
            return res;
        }

        /// <summary>
        /// Gives a user (in a role) a task on a case, with the comment
        /// </summary>
        public static async Task<bool> SendTask(long env_id, int role, string comment, int user_id)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "send_task");
                p.AddParam("envelope_id", env_id.ToString());
                p.AddParam("role", role.ToString());
                p.AddParam("comment", comment);
                p.AddParam("user_id", user_id.ToString());
                p.AddParam("act_user", SessionInfo.Instance.user_id.ToString());
                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                return jres["status"].Value<string>() == "ok";
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
                return false;
            }
        }

        /// <summary>
        /// Saves a customer message template (id 0: a new one), or deletes it
        /// </summary>
        public static async Task<bool> SendTemplateMsg(SmsSendTempalte tpl, bool del)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "save_sms_template");
                p.AddParam("id", tpl.id.ToString());
                p.AddParam("type", tpl.type.ToString());
                p.AddParam("name", tpl.name ?? "");
                p.AddParam("text", tpl.text ?? "");
                p.AddParam("data", tpl.data ?? "");
                p.AddParam("del", del.ToString());
                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                return jres["status"].Value<string>() == "ok";
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
                return false;
            }
        }
    }
}
