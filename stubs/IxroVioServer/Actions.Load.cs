// Stand-in for IxroVio's back-end server: the loads the client runs at start (DataReader.Load.cs) and the
// queue of changes it reads after them. Each handler answers the JSON paths its reader parses.
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        void RegisterLoad()
        {
            // ReadConf: ["result"] users, estim, bodytech, painters, auditors (Persons), insurances, operation_types,
            // complete_statuses (ids), zero_labor, statuses (with view_list / move_list of {role_id})
            Map("mob_readconf", r =>
            {
                var users = db.Where("users", u => r.L("company_id") <= 0 || Json.Long(u["company_id"]) == r.L("company_id")).ToList();
                JArray staff(int type, int role) => new JArray(users.Where(u => type == 0 || (u["staff"] as JArray ?? new JArray()).Any(t => Json.Long(t) == type))
                    .Select(u => PersonOut(u, type, role)));
                return Ok(new JObject
                {
                    ["users"] = staff(0, 0),
                    ["estim"] = staff(1, 8),
                    ["bodytech"] = staff(2, 0),
                    ["painters"] = staff(3, 0),
                    ["auditors"] = staff(4, 0),
                    ["insurances"] = new JArray(db.All("insurances")),
                    ["operation_types"] = new JArray(db.All("operation_types")),
                    ["labor_types"] = new JArray(db.All("labor_types")),
                    ["check_lists"] = new JArray(db.All("check_lists")),
                    ["complete_statuses"] = new JArray(db.Where("statuses", s => Json.Bool(s["complete"])).Select(s => Json.Long(s["status_id"]))),
                    ["zero_labor"] = new JArray(db.All("zero_labor")),
                    ["store_places"] = new JArray(db.All("store_places")),
                    // the users' params (set_user_param) as UsersParam reads them
                    ["users_params"] = new JArray(db.All("user_params").Select(u => new JObject { ["user_id"] = u["user_id"], ["param_name"] = u["param"], ["param_value"] = u["value"] })),
                    ["statuses"] = new JArray(db.All("statuses").OfType<JObject>().OrderBy(s => Json.Long(s["index"])).Select(s =>
                    {
                        var o = (JObject)s.DeepClone();
                        foreach (var k in new[] { "view_list", "move_list" }) if (o[k] is not JArray) o[k] = new JArray();
                        return o;
                    })),
                });
            });
            // ReadStatusHistory: ["result"] the moves of the last days (type < 1000 history, the rest known events)
            Map("get_status_history", r =>
            {
                var since = r.L("days") > 0 ? DateTime.Now.AddDays(-r.L("days")) : DateTime.MinValue;
                return Ok(new JArray(db.Where("status_history", h => Json.ParseDate(h["start_datetime"]) >= since)));
            });
            // ReadAllDetail (zipped): ["result"]["list"] the estimate lines of the cases read, ["result"]["param"] their params
            Map("get_all_details", r =>
            {
                var envs = CasesInDays(r.L("days")).Select(c => Json.Long(c["envelope_id"])).ToHashSet();
                return Ok(new JObject
                {
                    ["list"] = new JArray(db.Where("details", d => envs.Contains(Json.Long(d["envelope_id"])))),
                    ["param"] = new JArray(db.Where("det_params", p => envs.Contains(Json.Long(p["envelope_id"])))),
                });
            });
            // ReadAllCaseParam: ["result"] {envelope_id, param, value} of the cases read
            Map("get_all_case_params", r =>
            {
                var envs = CasesInDays(r.L("days")).Select(c => Json.Long(c["envelope_id"])).ToHashSet();
                return Ok(new JArray(db.Where("case_params", p => envs.Contains(Json.Long(p["envelope_id"])))));
            });
            // ReadPartsWH: ["result"] the warehouse parts
            Map("get_whparts", r => Ok(new JArray(db.All("whparts").OfType<JObject>().Select(p => PartDefaults((JObject)p.DeepClone())))));
            // ReadAllCustomDetailOld: ["result"] the custom lines library (edit_custom_line_db) as CustomDetail
            Map("get_custom_details", r => Ok(new JArray(db.All("custom_lines_db").OfType<JObject>().Select(CustomDetailOut))));
            // GetEstLineRuleTpls: ["result"] the line templates (save_line_rule_tpl)
            Map("get_line_rule_tpls", r => Ok(new JArray(db.All("line_rule_tpls"))));
            // GetQueueUpdate: ["result"] the last `limit` queued changes {id, envelope_id, date, data (k=v;), type}
            Map("get_queue_update", r =>
            {
                var all = db.All("queue_updates").OfType<JObject>().OrderBy(q => Json.Long(q["id"])).ToList();
                int limit = r.I("limit");
                return Ok(new JArray(limit > 0 && all.Count > limit ? all.Skip(all.Count - limit) : all));
            });
            // ReadMessages: ["result"] EstMEssage list of the user (sent to or by them), newest first; `all` gives every
            // type and status, else only messages of `type` that are open (status > 0, or any status with `statuses`);
            // from_id / less_id (when >= 0) bound the ids; limit <= 0 => no limit
            Map("get_est_messages", r =>
            {
                long user = r.L("user_id"), from = r.L("from_id"), less = r.L("less_id");
                bool all = r.B("all");
                var list = db.Where("est_messages", m => (Json.Long(m["user_id"]) == user || Json.Long(m["sender_id"]) == user)
                        && (all || (Json.Long(m["_type"]) == r.L("type") && (r.B("statuses") || Json.Long(m["status"]) > 0)))
                        && (from < 0 || Json.Long(m["id"]) > from) && (less < 0 || Json.Long(m["id"]) < less))
                    .OrderByDescending(m => Json.Long(m["id"])).Select(m => { var o = (JObject)m.DeepClone(); o["InBound"] = Json.Long(m["user_id"]) == user; return o; });
                return Ok(new JArray(r.I("limit") > 0 ? list.Take(r.I("limit")) : list));
            });
        }

        // the cases a days-bound read covers: open ones and those transmitted within the days (days <= 0: all)
        IEnumerable<JObject> CasesInDays(long days)
        {
            var since = DateTime.Now.AddDays(-days);
            return db.Where("cases", c => days <= 0 || !Json.Bool(c["case_closed"]) || Json.ParseDate(c["transmit_date"]) >= since);
        }

        // a user as Persons: type the staff list (0 users), role the list's role (8 estimators) else the user's first
        static JObject PersonOut(JObject u, int type, int role)
        {
            var roles = u["roles"] as JArray ?? new JArray();
            return new JObject
            {
                ["user_id"] = Json.Long(u["user_id"]), ["name"] = Json.Str(u["name"]), ["lname"] = Json.Str(u["lname"]), ["phone"] = Json.Str(u["phone"]),
                ["type"] = type, ["role"] = role > 0 ? role : roles.Select(Json.Long).FirstOrDefault(), ["roles"] = roles.DeepClone(),
                ["not_employee"] = Json.Bool(u["not_employee"]), ["disabled"] = Json.Bool(u["disabled"]),
            };
        }

        // a stored estimate line (DetailFrom names) under CustomDetail's names
        static JObject CustomDetailOut(JObject d) => new JObject
        {
            ["id"] = Json.Long(d["id"]), ["envelope_id"] = Json.Long(d["envelope_id"]), ["est_type"] = Json.Long(d["est_type"]), ["line_number"] = Json.Long(d["line_number"]),
            ["line_indicator"] = Json.Str(d["line_indicator"]), ["line_reference"] = Json.Long(d["line_ref"]), ["db_reference"] = Json.Long(d["db_reference"]),
            ["unique_sequence"] = Json.Long(d["unique_sequence"]), ["line_description"] = Json.Str(d["line_description"]), ["part_type"] = Json.Str(d["part_type"]),
            ["glass_flag"] = Json.Long(d["glass_flag"]), ["oem_part_number"] = Json.Str(d["oem_part_number"]), ["part_quantity"] = Json.Long(d["parts_qty"]),
            ["tax"] = d["part_tax"] == null || Json.Bool(d["part_tax"]), ["db_price"] = Json.Dbl(d["db_price"]), ["act_price"] = Json.Dbl(d["act_price"]),
            ["alt_part_number"] = Json.Str(d["alt_part_number"]), ["mod_labor_ty"] = Json.Str(d["labor_type"]), ["db_hours"] = Json.Dbl(d["db_hours"]),
            ["mod_lb_hours"] = Json.Dbl(d["mod_lb_hours"]), ["labor_operation"] = Json.Str(d["labor_operation"]), ["labor_amount"] = Json.Dbl(d["labor_amount"]),
            ["misc_amount"] = Json.Dbl(d["misc_amount"]), ["who_pays"] = Json.Str(d["who_pays"]),
        };

        // a change put on the queue that get_queue_update reads (type: the client's QueueUpdateType)
        void Queue(int type, long env, string data) =>
            db.Add("queue_updates", new JObject { ["id"] = db.NextId("queue_updates"), ["envelope_id"] = env, ["date"] = Json.Now(), ["data"] = data, ["type"] = type });
    }
}
