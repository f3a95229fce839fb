// Stand-in handlers for the case window (CaseDetailWindow, CaseNewFlow's menu): the case's cache, messages to its
// customer, closing/reopening, the transmit date, review invitations, deletion and the parts handed to the mobile app.
// Each is written from the DataReader method that posts its action (named beside it).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        partial void RegisterCaseWindow()
        {
            // UpdateCaseCache: the case's record is renewed; the clients hear of it through the update queue
            Map("update_case_cache", r => CaseSet(r, c => c["update_date"] = Json.Now()));

            // SendInviteMsg: the review invitation (the sms template of type 20) sent to the case's customer as a
            // dialog message; refused when the case's review invitations are disabled; ["result"] the message id
            Map("send_invite_msg", r =>
            {
                var c = Case(r.L("envelope_id"));
                if (c == null) return Err("case not found");
                if (c["is_review_invite_enabled"] != null && !Json.Bool(c["is_review_invite_enabled"])) return Err("review invitations are disabled for this case");
                return TemplateMsg(c, r, 20);
            });
            // SendCustomerDfltMsg: the shop's default message msg_id (the sms template of that type) sent to the
            // case's customer as a dialog message; ["result"] the message id
            Map("send_customer_dflt_msg", r =>
            {
                var c = Case(r.L("envelope_id"));
                return c == null ? Err("case not found") : TemplateMsg(c, r, r.I("msg_id"));
            });
            // CSIRequest: the customer satisfaction survey is requested: the date of the request is a case param
            Map("csi_request", r => CaseSet(r, c => SetCaseParam(c, "csi_request_date", Json.Now())));

            // SetCaseClosed: closed "true" closes the RO at date (unix seconds): the case and its params case_closed
            // and case_closed_date; "false" reopens it (case_closed false, no close date)
            Map("set_case_closed", r => CaseSet(r, c =>
            {
                bool closed = r.B("closed");
                c["case_closed"] = closed;
                SetCaseParam(c, "case_closed", closed ? "true" : "false");
                if (closed)
                    SetCaseParam(c, "case_closed_date", Json.Date(Json.ParseDate(r["date"])));
                else
                    db.Remove("case_params", p => Json.Long(p["envelope_id"]) == r.L("envelope_id") && Json.Str(p["param"]) == "case_closed_date");
            }));

            // SetCasePriority: the case's priority (its field and param); the clients hear case_priority_set
            Map("set_case_priority", r => CaseSet(r, c =>
            {
                c["case_priority"] = r.I("priority");
                SetCaseParam(c, "case_priority", r.I("priority").ToString());
                Push("case_priority_set", new JObject { ["envelope_id"] = c["envelope_id"], ["priority"] = r.I("priority") });
            }));

            // Updatetransmitt: the case's transmit date (unix seconds; an old one archives the case)
            Map("update_transmitt", r => CaseSet(r, c => c["transmit_date"] = Json.Date(Json.ParseDate(r["date"]))));

            // SetReviewAbility: enabled 1/0 turns the review invitations to the case's customer on/off
            Map("set_review_ability", r => CaseSet(r, c => c["is_review_invite_enabled"] = r.I("enabled") == 1));

            // DeleteCase: the case and all its records are deleted; the clients hear case_deleted
            Map("delete_case", r =>
            {
                long env = r.L("envelope_id");
                if (Case(env) == null) return Err("case not found");
                foreach (var coll in CaseColls)
                    db.Remove(coll, x => Json.Long(x["envelope_id"]) == env);
                db.Remove("cases", x => Json.Long(x["envelope_id"]) == env);
                Push("case_deleted", new JObject { ["Item"] = env });
                return Ok(true);
            });

            // SetTransferPartsToCache: the chosen parts kept under a new guid, which the mobile app reads from the
            // QR code; ["result"] the guid
            Map("set_transfer_parts_cache", r =>
            {
                if (Case(r.L("envelope_id")) == null) return Err("case not found");
                if (Json.TryParse(r["parts"]) is not JArray parts || parts.Count == 0) return Err("no parts");
                string guid = Guid.NewGuid().ToString();
                db.Add("transfer_parts", new JObject
                {
                    ["id"] = db.NextId("transfer_parts"), ["guid"] = guid, ["user_id"] = r.L("user_id"), ["envelope_id"] = r.L("envelope_id"),
                    ["env_no"] = r["env_no"], ["parts"] = parts, ["date"] = Json.Now(),
                });
                return Ok(guid);
            });
        }

        // a dialog message to the case's customer with the text of the sms template of that type
        JObject TemplateMsg(JObject c, Req r, int type)
        {
            var t = db.Where("sms_templates", x => Json.Long(x["type"]) == type).FirstOrDefault();
            if (t == null) return Err("no message template of type " + type);
            var m = db.Upsert("dialog_msgs", new JObject
            {
                ["envelope_id"] = c["envelope_id"], ["date"] = Json.Now(), ["text"] = t["text"], ["from"] = "0", ["to_num"] = c["owner_pone"],
                ["user_id"] = r.L("user_id"), ["not_sended"] = 0, ["last_error"] = "",
            });
            return Ok(m["id"]);
        }
    }
}
