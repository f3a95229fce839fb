// Stand-in handlers for the windows that the case window opens: the estimate messages (MessageFromCNF,
// EstMessageItem) and the lines a rule adds to a case's estimate (AddLinesToSystemWindow). The estimating
// system (CCC) that the back-end adds such lines to is not here: the stand-in adds them to the case's
// estimate lines that it keeps, found by the case's claim as the estimating system finds its estimate.
// Each is written from the DataReader method that posts its action (named beside it).
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        partial void RegisterCaseExtras()
        {
            // SaveEstMessage: an estimate message saved (id 0: new, dated now) or, with del, deleted;
            // ["result"] the message as stored (del: its id). InBound is the reader's view: get_est_messages gives it
            // (to the user_id), so it is not stored
            Map("save_est_message", r =>
            {
                long id = r.L("id");
                if (r.B("del"))
                {
                    // the clients on the event socket hear est_msg_deleted with the message
                    var gone = db.Find("est_messages", "id", id);
                    if (gone == null) return Ok(0);
                    db.Remove("est_messages", m => Json.Long(m["id"]) == id);
                    Push("est_msg_deleted", gone);
                    return Ok(id);
                }
                if (id > 0 && db.Find("est_messages", "id", id) == null) return Err("message not found");
                var fields = new JObject
                {
                    ["id"] = id, ["envelope_id"] = r.L("envelope_id"), ["sender_id"] = r.L("sender_id"),
                    ["user_id"] = r.L("user_id"), ["status"] = r.L("status"), ["_type"] = r.L("_type"), ["_read_type"] = r.L("_read_type"),
                    ["message"] = r["message"], ["data"] = r["data"],
                };
                if (id <= 0) fields["date"] = Json.Now();
                return Ok(db.Upsert("est_messages", fields));
            });
            // SetReadedEstMessage: the open messages of a type from sender_id to user_id become read (status 0);
            // ["result"] how many
            Map("set_readed_est_messages", r =>
            {
                var open = db.Where("est_messages", m => Json.Long(m["sender_id"]) == r.L("sender_id") && Json.Long(m["user_id"]) == r.L("user_id")
                    && Json.Long(m["_type"]) == r.L("type") && Json.Long(m["status"]) != 0).ToList();
                foreach (var m in open) m["status"] = 0;
                if (open.Count > 0) db.Dirty = true;
                return Ok(open.Count);
            });
            // AddCCCEstNewLine: a line added to the estimate of the case with that claim: its description, CCC
            // operation code, quantity, price and hours (body hours as LAB, else refinish hours as LAR;
            // refinish hours kept beside);
            // ["result"]{line_number, db_reference} of the new line
            Map("add_ccc_est_line", r =>
            {
                long env = r.L("envelope_id");
                var c = Case(env);
                if (c == null) return Err("case not found");
                string claim = Json.Str(c["claim_number"]).Trim();
                if (claim == "" || !string.Equals(claim, r["claim"].Trim(), StringComparison.OrdinalIgnoreCase)) return Err("no estimate for the claim");
                var lines = db.Where("details", d => Json.Long(d["envelope_id"]) == env).ToList();
                long next(string f) => lines.Select(d => Json.Long(d[f])).DefaultIfEmpty(0).Max() + 1;
                double hours = Json.Num(r["hours"]), refinish = Json.Num(r["refinish"]);
                var line = new JObject
                {
                    ["id"] = db.NextId("details"), ["envelope_id"] = env, ["est_type"] = 0, ["line_number"] = next("line_number"),
                    ["line_indicator"] = "", ["line_ref"] = 0, ["db_reference"] = next("db_reference"), ["unique_sequence"] = next("unique_sequence"),
                    ["line_description"] = r["line_description"], ["part_type"] = "", ["glass_flag"] = 0, ["oem_part_number"] = "", ["alt_part_number"] = "",
                    ["who_pays"] = "", ["parts_qty"] = r.L("qty"), ["parts_notify"] = 0, ["labor_type"] = hours > 0 ? "LAB" : refinish > 0 ? "LAR" : "",
                    ["labor_operation"] = r.L("operation").ToString(), ["db_price"] = r.N("price"), ["act_price"] = r.N("price"),
                    ["db_hours"] = hours > 0 ? hours : refinish, ["mod_lb_hours"] = hours > 0 ? hours : refinish, ["refinish_hours"] = refinish,
                    ["labor_amount"] = 0, ["misc_amount"] = 0,
                    ["part_tax"] = true, ["labor_tax"] = true,
                };
                db.Add("details", line);
                return Ok(new JObject { ["line_number"] = line["line_number"], ["db_reference"] = line["db_reference"] });
            });
        }
    }
}
