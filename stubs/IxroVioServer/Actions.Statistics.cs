// Stand-in for IxroVio's back-end server: the statistics area's Excel reports and the employees' DFR,
// computed from the store.
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        void RegisterStatistics()
        {
            // GetExclRep: ["result"]["data"] the rows of report `type` for the dates `from`..`to` (unix times)
            Map("get_excel_report", r =>
            {
                DateTime s = Json.ParseDate(r["from"]), e = Json.ParseDate(r["to"]);
                Func<JToken, bool> within = d => Json.ParseDate(d) >= s && Json.ParseDate(d) <= e;
                var rows = new JArray();
                switch (r.L("type"))
                {
                    case 2: // notes of CCC updated lines: {note, env, labor_delta}
                        foreach (var n in db.Where("notes", n => within(n["date"]) && Json.Str(n["f1"]).Contains("ccc_updated_lines_h=")))
                        {
                            var c = Case(Json.Long(n["envelope_id"]));
                            if (c == null) continue;
                            var row = new JObject { ["note"] = n, ["env"] = c };
                            if (c["labor_delta"] != null) row["labor_delta"] = c["labor_delta"];
                            rows.Add(row);
                        }
                        break;
                    case 3: // invoices as posted: who posted them, when, and the dates of their pictures
                        foreach (var inv in db.Where("invoices", i => within(i["date_invoice"])))
                        {
                            long user = Json.Long(inv["user_id"]);
                            rows.Add(new JObject
                            {
                                ["invoice_date"] = inv["date_invoice"], ["inv_no"] = inv["inv_no"], ["inv_status"] = Json.Long(inv["f_status"]),
                                ["vendor_name"] = Json.Str(db.Find("sublet_vendors", "vendor_id", Json.Long(inv["vendor_id"]))?["name"]),
                                ["post_user"] = user, ["post_user_name"] = Json.Str(db.Find("users", "user_id", user)?["name"]),
                                ["post_date"] = inv["date_invoice"],
                                ["invoice_pics_dates"] = string.Join(", ", db.Where("invoice_pics", p => Json.Long(p["invoice_id"]) == Json.Long(inv["id"])).Select(p => Json.Str(p["date"]))),
                            });
                        }
                        break;
                    case 4: // invoices with their tax, as WHInvoice reads them
                        foreach (var inv in db.Where("invoices", i => within(i["date_invoice"])))
                            rows.Add(InvoiceOut(inv));
                        break;
                    case 5: // the cases' customer messages: sent by the program (no user), by the staff, by the customer
                        foreach (var g in db.Where("dialog_msgs", m => within(m["date"])).GroupBy(m => Json.Long(m["envelope_id"])))
                        {
                            var c = Case(g.Key);
                            if (c == null) continue;
                            var ours = g.Where(m => Json.Str(m["from"]) == "0").ToList();
                            rows.Add(new JObject
                            {
                                ["env_id"] = g.Key, ["ro"] = Json.Str(c["env_no"]),
                                ["vehicle"] = $"{(Json.Long(c["vehicle_production_year"]) > 0 ? Json.Str(c["vehicle_production_year"]) : "")} {c["vehicle_make_desc"]} {c["vehicle_model"]}".Trim(),
                                ["customer"] = (Json.Str(c["first_name"]) + " " + Json.Str(c["last_name"])).Trim(), ["phone"] = Json.Str(c["owner_pone"]),
                                ["date"] = g.Min(m => Json.ParseDate(m["date"])),
                                ["auto_messages"] = ours.Count(m => Json.Long(m["user_id"]) == 0),
                                ["sent_messages"] = ours.Count(m => Json.Long(m["user_id"]) != 0),
                                ["customer_messages"] = g.Count() - ours.Count,
                                ["customer_files"] = db.Where("add_info", x => Json.Long(x["envelope_id"]) == g.Key && Json.Long(x["type"]) == 10).Count(),
                            });
                        }
                        break;
                    default:
                        return Err("unknown report type: " + r["type"]);
                }
                return Ok(new JObject { ["data"] = rows });
            });

            // GetDFRReportForUsers: ["result"] {"1": green, "2": orange, "3": rest} each a list of
            // {envelope_id, hours, users}: the hours of a case's lines and the employees assigned to them.
            // Green: the case was closed within the week; orange: it moved within the week; rest: the other open cases.
            Map("get_dfr_users", r =>
            {
                DateTime s = Json.ParseDate(r["from"]), e = Json.ParseDate(r["to"]);
                var parts = new JObject { ["1"] = new JArray(), ["2"] = new JArray(), ["3"] = new JArray() };
                foreach (var c in db.All("cases").OfType<JObject>())
                {
                    long env = Json.Long(c["envelope_id"]);
                    var moves = db.Where("status_history", x => Json.Long(x["envelope_id"]) == env).Select(x => Json.ParseDate(x["start_datetime"])).ToList();
                    bool moved = moves.Any(d => d >= s && d <= e);
                    bool closed = Json.Bool(c["case_closed"]);
                    if (closed && !moved) continue;
                    string part = closed ? "1" : moved ? "2" : "3";
                    foreach (var p in db.Where("det_params", p => Json.Long(p["envelope_id"]) == env && Json.Str(p["param"]) == "assigned_users" && Json.Str(p["value"]) != ""))
                    {
                        var d = db.Where("details", x => Json.Long(x["envelope_id"]) == env && Json.Str(x["db_reference"]) == Json.Str(p["db_reference"])).FirstOrDefault();
                        if (d == null) continue;
                        double hours = Json.Dbl(d["mod_lb_hours"]) != 0 ? Json.Dbl(d["mod_lb_hours"]) : Json.Dbl(d["db_hours"]);
                        ((JArray)parts[part]).Add(new JObject { ["envelope_id"] = env, ["hours"] = hours, ["users"] = Json.Str(p["value"]) });
                    }
                }
                return Ok(parts);
            });
        }
    }
}
