// Stand-in for IxroVio's back-end server: payroll, payments, report exceptions, staff time, statistics
// and reports, computed from the store.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        static readonly string[] PayNumbers = { "id", "envelope_id", "company_id", "act_user", "status", "db_reference", "amnt", "rate", "hours", "user_id", "type", "is_fixed" };

        void RegisterPayroll()
        {
            // SavePayRollItem: top-level ["data"]["id"]
            Map("save_pay_roll_item", r =>
            {
                var item = SavePayItem(Numbers(r.Fields("Details"), PayNumbers), Json.TryParse(r["Details"]) as JArray);
                return new JObject { ["status"] = "ok", ["data"] = new JObject { ["id"] = Json.Str(item["id"]) } };
            });
            // SavePaymentItemList: a list of PayRollItem
            Map("save_pay_roll_item_list", r =>
            {
                var ids = new JArray();
                foreach (var it in (Json.TryParse(r["items"]) as JArray ?? new JArray()).OfType<JObject>())
                {
                    var f = (JObject)it.DeepClone();
                    f.Remove("Details");
                    ids.Add(SavePayItem(f, it["Details"] as JArray)["id"]);
                }
                return Ok(ids);
            });
            // GetPayRollItems / GetAllPayRollItems (zipped): top-level ["data"]["items"], each with its "Details"
            Map("get_payroll_items", r =>
            {
                DateTime s = Json.ParseDate(r["sdate"]), e = Json.ParseDate(r["edate"]).Date.AddDays(1);
                var items = db.Where("payroll_items", p => (!r.Has("sdate") || Json.ParseDate(p["date"]) >= s) && (!r.Has("edate") || Json.ParseDate(p["date"]) < e));
                return new JObject { ["status"] = "ok", ["data"] = new JObject { ["items"] = new JArray(items.Select(PayrollItemOut)) } };
            });
            // GetPayRoll: top-level ["data"]["items"] and ["data"]["payrolls"] of the period (yyyy-MM-dd)
            Map("get_payrolls", r =>
            {
                DateTime s = Json.ParseDate(r["sdate"]), e = Json.ParseDate(r["edate"]).AddDays(1);
                return new JObject
                {
                    ["status"] = "ok",
                    ["data"] = new JObject
                    {
                        ["items"] = new JArray(db.Where("payroll_items", p => Json.ParseDate(p["date"]) >= s && Json.ParseDate(p["date"]) < e).Select(PayrollItemOut)),
                        ["payrolls"] = new JArray(db.All("payrolls")),
                    },
                };
            });
            // SavePayRoll: ["result"] the roll id
            Map("save_payroll", r =>
            {
                var f = Numbers(r.Fields("items"), "roll_id", "envelope_id", "company_id", "status", "date_create");
                f["items"] = Json.TryParse(r["items"]) ?? new JArray();
                return Ok(Json.Str(db.Upsert("payrolls", f)["roll_id"]));
            });
            // UpdateUserPayrollList: the server's own payroll recount rules are not known here; it answers the
            // case's stored payroll items
            Map("update_user_payroll", r => Ok(new JArray(db.Where("payroll_items", p => Json.Long(p["envelope_id"]) == r.L("envelope_id")).Select(PayrollItemOut))));
            // SendPayReports: {user_id: [PayRollItem]} kept as sent reports; GetSentReport (zipped): ["result"] list of
            // {user_id, date, data (the items as JSON text)}
            Map("send_payroll_reports", r =>
            {
                var sent = new JArray();
                if (Json.TryParse(r["data"]) is JObject byUser)
                    foreach (var p in byUser.Properties())
                        sent.Add(db.Upsert("sent_reports", new JObject { ["user_id"] = Json.Long(p.Name), ["date"] = Json.Now(), ["data"] = p.Value.ToString(Newtonsoft.Json.Formatting.None) })["id"]);
                return Ok(sent);
            });
            Map("get_report_sended", r =>
            {
                DateTime s = Json.ParseDate(r["date_from"]), e = Json.ParseDate(r["date_to"]).AddDays(1);
                return Ok(new JArray(db.Where("sent_reports", x => (r.L("user_id") <= 0 || Json.Long(x["user_id"]) == r.L("user_id"))
                    && Json.ParseDate(x["date"]) >= s && Json.ParseDate(x["date"]) < e)));
            });
            // GetPayRollExceptions: ["result"] list; SavePayRollException: ["result"]["id"]
            Map("get_payroll_exception", r => Ok(new JArray(db.All("payroll_exceptions"))));
            Map("save_payroll_exception", r => SaveOrDelete("payroll_exceptions", r, Numbers(r.Fields("del"), "id", "db_ref", "type")));
            // GetReportExceptions: ["result"]["data"]; SaveReportException: ["result"]["id"]
            Map("get_report_exception", r => Ok(new JObject { ["data"] = new JArray(db.Where("report_exceptions", x => !r.Has("company_id") || Json.Long(x["company_id"]) == r.L("company_id"))) }));
            Map("save_report_exception", r => SaveOrDelete("report_exceptions", r, Numbers(r.Fields("del"), "id", "company_id", "db_ref", "type")));
            // SaveClosedExceptions: the report exceptions in force when the case was closed
            Map("save_closed_report_exception", r =>
            {
                if (Case(r.L("envelope_id")) == null) return Err("case not found");
                return Ok(db.Upsert("closed_report_exceptions", new JObject { ["envelope_id"] = r.L("envelope_id"), ["date"] = Json.Now(), ["exceptions"] = new JArray(db.All("report_exceptions")) })["id"]);
            });
            // SavePaymentItem: ["result"]["id"]; the payments come back in mob_readcase's "payments"
            Map("save_case_payments", r =>
            {
                var f = Numbers(r.Fields("del", "act_user"), "id", "amnt", "fee_amnt", "envelope_id", "target");
                f["user_id"] = r.L("act_user");
                f["date"] = Json.Date(Json.ParseDate(r["date"]) == DateTime.MinValue ? DateTime.Now : Json.ParseDate(r["date"]));
                return SaveOrDelete("payments", r, f);
            });
            // GetLaborPayment: ["result"] a LaborPayment {List:[...], LaborTaxPre, ...} kept for the case; none => error
            Map("get_payment", r => db.Find("labor_payments", "envelope_id", r.L("envelope_id")) is JObject p ? Ok(p["payment"]) : Err("no labor payment for the case"));

            // SaveWorkTime: ["result"]["res"]; GetStufTime: ["result"]["data"] the records from that date on
            Map("staff_time", r =>
            {
                if (r.B("del")) return Ok(new JObject { ["res"] = db.Remove("staff_time", x => Json.Long(x["id"]) == r.L("id")) > 0 });
                var f = new JObject { ["id"] = r.L("id"), ["user_id"] = r.L("user_id"), ["status"] = r.L("status"), ["state"] = r.L("status"), ["lat"] = r["lat"], ["lon"] = r["lon"], ["date"] = Json.Date(Json.ParseDate(r["date"])), ["xdate"] = r["xdate"] };
                db.Upsert("staff_time", f);
                return Ok(new JObject { ["res"] = true });
            });
            Map("get_staff_time", r =>
            {
                var from = Json.ParseDate(r["from"]).Date;
                return Ok(new JObject { ["data"] = new JArray(db.Where("staff_time", x => Json.ParseDate(x["date"]) >= from)) });
            });

            // GetPersStat: ["result"]["data"] {envelope_id: [{user_id, role, ListStatDuration:[{status_id, env_id, duration (h)}]}]}
            Map("get_pers_stat", r =>
            {
                var since = DateTime.Now.AddDays(-Math.Max(1, r.L("days")));
                var data = new JObject();
                foreach (var c in db.All("cases").OfType<JObject>())
                {
                    long env = Json.Long(c["envelope_id"]);
                    var durs = Durations(env).Where(d => d.end >= since).GroupBy(d => d.status)
                        .Select(g => new JObject { ["status_id"] = g.Key, ["env_id"] = env, ["duration"] = Math.Round(g.Sum(d => (d.end - d.start).TotalHours), 2) }).ToList();
                    if (durs.Count == 0) continue;
                    var staff = new JArray();
                    for (int k = 0; k < CaseLists.Length; k++)
                        foreach (var u in Json.Csv(Json.Str(c[CaseLists[k]])))
                            staff.Add(new JObject { ["user_id"] = Json.Long(u), ["role"] = k + 1, ["ListStatDuration"] = new JArray(durs.Select(d => d.DeepClone())) });
                    if (staff.Count > 0) data[env.ToString()] = staff;
                }
                return Ok(new JObject { ["data"] = data });
            });
            // GetBSTats / GetESTats: ["result"]["data"] the cases that were in status `stat` within the dates
            Map("bucket_stat", r => Ok(new JObject { ["data"] = new JArray(StatCases(r).Select(c => StatOut(c, false))) }));
            Map("estimate_stat", r => Ok(new JObject { ["data"] = new JArray(StatCases(r).Select(c => StatOut(c, true))) }));
            // GetReportItems (zipped): ["result"] CaseReportItem list: the cases created within the dates in the status, or
            // closed (closed), or closed in a status that is not a complete one (closed and not_complete: the RO list's NOT COMPLETE)
            Map("case_report", r =>
            {
                DateTime s = Json.ParseDate(r["from"]), e = Json.ParseDate(r["to"]);
                IEnumerable<JObject> list = db.All("cases").OfType<JObject>();
                if (r.L("envelope_id") > 0) list = list.Where(c => Json.Long(c["envelope_id"]) == r.L("envelope_id"));
                else
                {
                    list = list.Where(c => Json.ParseDate(c["create_date"]) >= s && Json.ParseDate(c["create_date"]) <= e);
                    if (r.B("closed")) list = list.Where(c => Json.Bool(c["case_closed"]));
                    else if (r.L("status") >= 0) list = list.Where(c => Json.Long(c["wf_status"]) == r.L("status"));
                    if (r.B("not_complete")) list = list.Where(c => !db.Where("statuses", st => Json.Bool(st["complete"])).Any(st => Json.Long(st["status_id"]) == Json.Long(c["wf_status"])));
                }
                return Ok(new JArray(list.Select(CaseReportOut)));
            });
        }

        JObject SaveOrDelete(string coll, Req r, JObject f)
        {
            if (r.B("del")) { db.Remove(coll, x => Json.Long(x["id"]) == r.L("id")); return Ok(new JObject { ["id"] = 0 }); }
            return Ok(new JObject { ["id"] = db.Upsert(coll, f)["id"] });
        }

        JObject SavePayItem(JObject f, JArray details)
        {
            Numbers(f, PayNumbers);
            if (f["date"] != null) f["date"] = Json.Date(Json.ParseDate(f["date"]));
            var item = db.Upsert("payroll_items", f);
            var ds = new JArray();
            foreach (var d in (details ?? new JArray()).OfType<JObject>())
            {
                var x = (JObject)d.DeepClone();
                x["roll_id"] = item["id"];
                ds.Add(x);
            }
            item["Details"] = ds;
            Queue(2, Json.Long(item["envelope_id"]), $"id={item["id"]};");
            return item;
        }

        static JObject PayrollItemOut(JObject p)
        {
            var o = (JObject)p.DeepClone();
            if (o["Details"] is not JArray) o["Details"] = new JArray();
            return o;
        }

        // the spans a case spent in each status, from its status history
        List<(long status, DateTime start, DateTime end)> Durations(long env)
        {
            var h = db.Where("status_history", x => Json.Long(x["envelope_id"]) == env).OrderBy(x => Json.ParseDate(x["start_datetime"])).ToList();
            var spans = new List<(long, DateTime, DateTime)>();
            for (int i = 0; i < h.Count; i++)
                spans.Add((Json.Long(h[i]["status_id"]), Json.ParseDate(h[i]["start_datetime"]), i + 1 < h.Count ? Json.ParseDate(h[i + 1]["start_datetime"]) : DateTime.Now));
            return spans;
        }

        IEnumerable<JObject> StatCases(Req r)
        {
            DateTime s = Json.ParseDate(r["start_date"]), e = Json.ParseDate(r["end_date"]);
            long stat = r.L("stat");
            return db.All("cases").OfType<JObject>().Where(c => Durations(Json.Long(c["envelope_id"])).Any(d => d.status == stat && d.start <= e && d.end >= s)).ToList();
        }

        JObject StatOut(JObject c, bool details)
        {
            long env = Json.Long(c["envelope_id"]);
            var det = db.Where("details", d => Json.Long(d["envelope_id"]) == env).ToList();
            var o = new JObject
            {
                ["envelope_id"] = env,
                ["ins_id"] = Json.Long(c["ins_grp_id"]),
                ["hrs"] = det.Sum(d => Json.Dbl(d["db_hours"])),
                ["mod_hrs"] = det.Sum(d => Json.Dbl(d["mod_lb_hours"])),
                ["total"] = det.Sum(LineTotal),
                ["status"] = Json.Long(c["wf_status"]),
                ["list"] = new JArray(db.Where("status_history", x => Json.Long(x["envelope_id"]) == env)),
            };
            if (details) o["details"] = new JArray(det);
            return o;
        }

        static double LineTotal(JObject d) => Json.Dbl(d["act_price"]) * Math.Max(1, Json.Dbl(d["parts_qty"])) + Json.Dbl(d["labor_amount"]) + Json.Dbl(d["misc_amount"]);

        // an estimate line in the capitalised names of the EMS-based readers (ParseDetailsCapitalLineNames)
        static JObject CapitalLine(JObject d) => new JObject
        {
            ["EnvelopeId"] = Json.Long(d["envelope_id"]), ["LineNumber"] = Json.Long(d["line_number"]), ["LineIndicator"] = Json.Str(d["line_indicator"]),
            ["LineReference"] = Json.Str(d["line_ref"]), ["Reference"] = Json.Long(d["db_reference"]), ["EstType"] = Json.Long(d["est_type"]),
            ["Description"] = Json.Str(d["line_description"]), ["OemPartNumber"] = Json.Str(d["oem_part_number"]), ["PartType"] = Json.Str(d["part_type"]),
            ["PartQuantity"] = Json.Long(d["parts_qty"]), ["ModLaborTy"] = Json.Str(d["labor_type"]), ["LaborOperation"] = Json.Str(d["labor_operation"]),
            ["LaborAmount"] = Json.Dbl(d["labor_amount"]), ["DbHours"] = Json.Dbl(d["db_hours"]), ["DbPrice"] = Json.Dbl(d["db_price"]),
            ["MiscAmount"] = Json.Dbl(d["misc_amount"]), ["MiscSublt"] = Json.Long(d["misc_sublet"]), ["UniqueSequence"] = Json.Long(d["unique_sequence"]),
            ["AltPartNumber"] = Json.Str(d["alt_part_number"]), ["WhoPays"] = Json.Str(d["who_pays"]), ["ModLbHours"] = Json.Dbl(d["mod_lb_hours"]).ToString(CultureInfo.InvariantCulture),
            ["LaborTax"] = d["labor_tax"] == null || Json.Bool(d["labor_tax"]), ["TaxPart"] = d["part_tax"] == null || Json.Bool(d["part_tax"]), ["ActPrice"] = Json.Dbl(d["act_price"]),
        };

        JObject CaseReportOut(JObject c)
        {
            long env = Json.Long(c["envelope_id"]);
            Func<JObject, bool> of = x => Json.Long(x["envelope_id"]) == env;
            var closed = db.Where("status_history", x => of(x) && Json.Str(x["comment"]) == "closed").LastOrDefault();
            return new JObject
            {
                ["envlope_id"] = env,
                ["ins_id"] = Json.Long(c["ins_grp_id"]),
                ["est_system"] = c["est_system"],
                ["owner"] = (Json.Str(c["first_name"]) + " " + Json.Str(c["last_name"])).Trim(),
                ["stat_date"] = c["create_date"],
                ["close_date"] = closed?["start_datetime"] ?? "",
                ["vehicle"] = $"{c["vehicle_production_year"]} {c["vehicle_make_desc"]} {c["vehicle_model"]}",
                ["estimate_lines"] = new JArray(db.Where("details", of).Select(CapitalLine)),
                ["details_params"] = new JArray(db.Where("det_params", of)),
                ["case_params"] = new JArray(db.Where("case_params", of)),
                ["labor_payrolls"] = new JArray(db.Where("payroll_items", of).Select(p => new JObject
                {
                    ["payroll_id"] = p["id"], ["labor_type"] = p["labor_type"], ["type"] = p["type"], ["hours"] = p["hours"], ["amnt"] = p["amnt"],
                    ["rate"] = p["rate"], ["status"] = p["status"], ["date"] = p["date"], ["user_id"] = p["user_id"],
                })),
                ["vendor_invoices"] = new JArray(db.Where("invoices", of).Select(i => new JObject
                {
                    ["invoice_id"] = i["id"], ["vendor_id"] = i["vendor_id"], ["status"] = i["f_status"], ["amnt"] = i["total"], ["date"] = i["date_invoice"],
                    ["inv_no"] = i["inv_no"], ["is_pm"] = false,
                    ["items"] = new JArray((i["Items"] as JArray ?? new JArray()).Select(it => new JObject
                    {
                        ["db_ref"] = it["db_ref"], ["unique_seq"] = it["unique_seq"], ["desc"] = it["description"], ["net"] = it["net"], ["qty"] = it["qty"],
                    })),
                })),
            };
        }
    }
}
