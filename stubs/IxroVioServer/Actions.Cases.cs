// Stand-in for IxroVio's back-end server: sign-in, company settings, statuses, note types and the
// cases (envelopes) with what hangs on them. Each handler is written from the DataReader method that
// posts its action (named beside it) and answers the JSON paths that method reads.
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        static readonly string[] CaseLists = { "est_list", "bt_list", "pnt_list", "au_list", "oth_list" };

        void RegisterAll()
        {
            Store.SetIdField("cases", "envelope_id");
            Store.SetIdField("users", "user_id");
            Store.SetIdField("companies", "company_id");
            Store.SetIdField("sublet_vendors", "vendor_id");
            Store.SetIdField("sublets", "sublet_id");
            Store.SetIdField("payrolls", "roll_id");
            RegisterCases();
            RegisterWarehouse();
            RegisterPayroll();
            RegisterMisc();
            RegisterLoad();
            RegisterQuickBooks();
            RegisterMessages();
            RegisterSchedule();
            RegisterCase();
            RegisterToolsSettings();
            RegisterStatistics();
            RegisterWHouse();
            RegisterPayrollArea();
            RegisterCaseWindow();
            RegisterCaseRows();
            RegisterPartInvoice();
            RegisterInvoiceSearch();
            RegisterCaseForms();
            RegisterCaseExtras();
            RegisterWHScreen();
            RegisterPayrollScreen();
            RegisterNewCase();
            RegisterListMetrics();
            RegisterScheduleScreen();
            RegisterMsgRules();
        }

        // the case window's areas and the screens after it, each in its own Actions.<area>.cs
        partial void RegisterCaseWindow();
        partial void RegisterCaseRows();
        partial void RegisterPartInvoice();
        partial void RegisterInvoiceSearch();
        partial void RegisterCaseForms();
        partial void RegisterCaseExtras();
        partial void RegisterWHScreen();
        partial void RegisterPayrollScreen();
        partial void RegisterNewCase();
        partial void RegisterListMetrics();
        partial void RegisterScheduleScreen();
        partial void RegisterMsgRules();

        void RegisterCases()
        {
            // sign-in stand-in: a user of the store (the ones mob_readconf lists) with that login and password;
            // the answer carries what SessionInfo holds: the user, roles, role actions, tokens and the companies
            // with their servers (ipList, this server) and server tokens
            Map("login", r =>
            {
                var user = db.Where("users", u => r["login"] != "" && Json.Str(u["login"]) == r["login"] && Json.Str(u["password"]) == r["password"]).FirstOrDefault();
                if (user == null || Json.Bool(user["disabled"])) return Err("Wrong login or password");
                var companies = new JArray(db.All("companies").OfType<JObject>().Select(c =>
                {
                    string stoken = Token();
                    return new JObject
                    {
                        ["company_id"] = c["company_id"],
                        ["company_type"] = c["company_type"],
                        ["userRoles"] = user["roles"].DeepClone(),
                        ["XSERVERToken"] = stoken,
                        ["ipList"] = new JArray(new JObject
                        {
                            ["url"] = $"http://127.0.0.1:{port}", ["company"] = c["company"], ["company_id"] = c["company_id"],
                            ["stoken"] = stoken, ["ip"] = "127.0.0.1", ["port"] = port, ["isChecked"] = true,
                        }),
                    };
                }));
                var own = db.Find("companies", "company_id", Json.Long(user["company_id"])) ?? db.All("companies").OfType<JObject>().First();
                return Ok(new JObject
                {
                    ["user_id"] = user["user_id"],
                    ["name"] = user["name"],
                    ["login"] = user["login"],
                    ["company_id"] = own["company_id"],
                    ["company_type"] = own["company_type"],
                    ["roles"] = user["roles"].DeepClone(),
                    ["role_acts"] = user["role_acts"].DeepClone(),
                    ["def_ins"] = Json.Long(user["def_ins"]),
                    ["session"] = Token(),
                    ["token"] = Token(),
                    ["companies"] = companies,
                });
            });
            // DataReader.Ping: ["result"] == "ok"
            Map("ping", r => Ok("ok"));

            // ReadCompanyParams: ["result"] list of {param_name, param_value}, ["company"] the company's info
            // (CompanyInfo.Parse), ["ems_folders"] the name=folder lines of its param ems_folders (ParseEmsFolders); SetCompanyParam
            Map("get_company_params", r =>
            {
                var o = Ok(new JArray(db.All("company_params")));
                var c = db.All("companies").OfType<JObject>().First();
                o["company"] = new JObject { ["company_id"] = c["company_id"], ["Name"] = c["company"], ["Addr"] = c["addr"], ["Email"] = c["email"], ["Phone"] = c["phone"], ["Lic"] = c["lic"], ["Abbr"] = c["abbr"] };
                o["ems_folders"] = new JArray(EmsFolders());
                return o;
            });
            Map("set_company_param", r => Ok(SetPair("company_params", new JObject { ["param_name"] = r["param_name"] }, "param_value", r["param_value"])));
            // SetUserParam
            Map("set_user_param", r => Ok(SetPair("user_params", new JObject { ["user_id"] = r.N("user_id"), ["param"] = r["param"] }, "value", r["value"])));

            // ReadStatusConfig -> StatusConfig.ParseJson(answer): ["result"]["data"] statuses (StatusItem with
            // view_list/move_list/actions arrays), ["result"]["params"] StatusParams
            Map("get_status_config", r => Ok(new JObject
            {
                ["data"] = new JArray(db.All("statuses").OfType<JObject>().OrderBy(s => Json.Long(s["index"])).Select(s =>
                {
                    var o = (JObject)s.DeepClone();
                    foreach (var k in new[] { "view_list", "move_list", "actions" }) if (o[k] is not JArray) o[k] = new JArray();
                    return o;
                })),
                ["params"] = new JArray(db.All("status_params")),
            }));
            // ReadCaseNotesTypes: top-level ["data"] array of {name,id,grp,tpl,ntype}
            Map("get_note_types", r => new JObject { ["status"] = "ok", ["data"] = new JArray(db.All("note_types")) });

            // case list: OldReadItems (days), OldReadItemsEdit / ReadOneItem (one_item), ReadOneWFItem (ids),
            // ReadItemsWork (days): ["result"]["data"] array of cases; an unknown id gives an empty array
            Map("mob_readcases", r =>
            {
                IEnumerable<JObject> list = db.All("cases").OfType<JObject>();
                if (r.L("one_item") > 0) list = list.Where(c => Json.Long(c["envelope_id"]) == r.L("one_item"));
                else if (r.Has("ids")) { var ids = Json.Csv(r["ids"]); list = list.Where(c => ids.Contains(Json.Str(c["envelope_id"]))); }
                else if (r.L("days") > 0) list = CasesInDays(r.L("days"));
                return Ok(new JObject { ["data"] = new JArray(list.Select(CaseOut)) });
            });
            // AddNewCase: ["result"]["envelope_id"]
            Map("mob_save_new_case", r => Ok(new JObject { ["envelope_id"] = NewCase(r)["envelope_id"] }));
            // SetDemoCases: the server makes a demo case for the company
            Map("test_cases", r =>
            {
                var demo = new Req();
                foreach (var kv in new Dictionary<string, string> { ["make"] = "Demo", ["model"] = "Car", ["build"] = DateTime.Now.Year.ToString(), ["first_name"] = "Demo", ["last_name"] = "Customer", ["company_id"] = "1" })
                    demo.F[kv.Key] = kv.Value;
                return Ok(new JObject { ["envelope_id"] = NewCase(demo)["envelope_id"] });
            });
            // SaveEditData / SetOwnerUser / SetInsurance: fields named as EditData and the callers name them
            Map("edit_case", r =>
            {
                var c = Case(r.L("envelope_id"));
                if (c == null) return Err("case not found");
                EditCase(c, r);
                if (r.Has("owner_user")) Push("case_owner_updated", new JObject { ["envelope_id"] = c["envelope_id"], ["owner_user"] = c["owner_user"] });
                Queue(0, r.L("envelope_id"), "");
                return Ok(true);
            });
            // GetOwnCaseData: top-level vehicle{...}, contact{...}, est_id; a missing case => error (empty EditData)
            Map("mob_read_pdf_case", r =>
            {
                var c = Case(r.L("envelope_id"));
                if (c == null) return Err("case not found");
                var o = Ok(true);
                o["vehicle"] = new JObject { ["Vin"] = c["vehicle_vin"], ["ProductionYear"] = Json.Str(c["vehicle_production_year"]), ["MakeDesc"] = c["vehicle_make_desc"], ["Model"] = c["vehicle_model"], ["PlateNumber"] = c["plate_number"] };
                o["contact"] = new JObject { ["f_phone"] = c["owner_pone"], ["f_mail"] = c["owner_email"], ["f_name"] = c["first_name"], ["f_last_name"] = c["last_name"], ["f_zip"] = c["owner_zip"], ["f_address"] = c["owner_addr"], ["f_claim"] = c["claim_number"] };
                o["est_id"] = c["est_file_id"];
                return o;
            });
            // SearchCases: ["result"]["data"] array of short cases matching the query
            Map("search_case", r =>
            {
                string q = r["query"].Trim().ToLowerInvariant();
                var keys = new[] { "envelope_id", "claim_number", "vehicle_vin", "vehicle_make_desc", "vehicle_model", "plate_number", "env_no", "owner_pone", "owner_email", "first_name", "last_name", "invoice_no" };
                var found = db.All("cases").OfType<JObject>().Where(c => q.Length > 0 && keys.Any(k => Json.Str(c[k]).ToLowerInvariant().Contains(q)));
                return Ok(new JObject { ["data"] = new JArray(found.Select(CaseOut)) });
            });
            // CheckRONum: ["result"]["data"] list of envelope ids having that RO number
            Map("search_env_no", r => Ok(new JObject { ["data"] = new JArray(db.Where("cases", c => r["env_no"] != "" && Json.Str(c["env_no"]) == r["env_no"]).Select(c => c["envelope_id"])) }));
            // SetEstSystem
            Map("set_est_system", r => CaseSet(r, c => c["est_system"] = r["est_system"]));
            // SetCCCJobID, SetCaseDifferenceFreeze, SetEcdToMitchell keep what they set as case params
            Map("set_ccc_job_id", r => CaseSet(r, c => SetCaseParam(c, "ccc_job_id", r["job_id"])));
            Map("set_case_diff_freeze", r => CaseSet(r, c => SetCaseParam(c, "diff_freeze", Json.Now() + ";" + r["act_user"] + ";" + r["comment"])));
            Map("set_ecd_mitchell", r =>
            {
                var c = Case(r.L("envelope_id"));
                if (c == null) return Err("case not found");
                SetCaseParam(c, "ecd_date", r["date"]);
                var o = Ok(true); o["msg"] = ""; return o;
            });
            // SetBtEst: the staff list of one kind (1 estimators, 2 body techs, 3 painters, 4 auditors, else others)
            Map("set_btest_user", r => CaseSet(r, c =>
            {
                string field = r.I("type") switch { 1 => "est_list", 2 => "bt_list", 3 => "pnt_list", 4 => "au_list", _ => "oth_list" };
                var ids = Json.Csv(r["list"]);
                if (r.L("user") > 0)
                {
                    ids.Remove(r["user"]);
                    if (r.B("set_user")) ids.Add(r["user"]);
                    // the clients on the event socket hear set_btest / del_btest
                    Push(r.B("set_user") ? "set_btest" : "del_btest", new JObject { ["envelope_id"] = c["envelope_id"], ["type"] = r.I("type"), ["user_id"] = r.L("user") });
                }
                c[field] = string.Join(",", ids);
            }));
            // SendMerge: the out case's records move into the in case, the out case is gone
            Map("mob_merge", r =>
            {
                long to = r.L("in_envelope_id"), from = r.L("out_envelope_id");
                if (Case(to) == null || Case(from) == null || to == from) return Ok(false);
                foreach (var coll in CaseColls) foreach (var rec in db.Where(coll, x => Json.Long(x["envelope_id"]) == from)) rec["envelope_id"] = to;
                db.Remove("cases", c => Json.Long(c["envelope_id"]) == from);
                Queue(3, from, "");
                Queue(0, to, "");
                return Ok(true);
            });
            // CopyCaseData: copy (or, with *_move, move) a case's records of each kind to another case
            Map("copy_case_data", r =>
            {
                long from = r.L("from"), to = r.L("to");
                if (Case(from) == null || Case(to) == null) return Err("case not found");
                var kinds = new (string flag, string[] colls)[]
                {
                    ("details", new[] { "details", "det_params" }), ("invoices", new[] { "invoices" }), ("payrolls", new[] { "payroll_items" }),
                    ("pics", new[] { "add_info" }), ("msgs", new[] { "dialog_msgs" }), ("inv_pics", new[] { "invoice_pics" }),
                };
                foreach (var (flag, colls) in kinds)
                {
                    bool move = r.B(flag + "_move");
                    if (!r.B(flag) && !move) continue;
                    foreach (var coll in colls)
                        foreach (var rec in db.Where(coll, x => Json.Long(x["envelope_id"]) == from))
                        {
                            if (move) { rec["envelope_id"] = to; continue; }
                            var copy = (JObject)rec.DeepClone();
                            copy["envelope_id"] = to;
                            if (copy[Store.IdField(coll)] != null) copy[Store.IdField(coll)] = db.NextId(coll);
                            db.Add(coll, copy);
                        }
                    if (flag == "pics") CopyFiles(from, to, move);
                }
                db.Dirty = true;
                return Ok(true);
            });

            // ReadAddItems: one case's records, zipped; ["result"] add_info, audio_info, customer_files, detail_list,
            // det_params, case_params, prec_list, payments, history, parts, payrolls, invoices (arrays)
            Map("mob_readcase", r =>
            {
                long env = r.L("envelope_id");
                if (Case(env) == null) return Err("case not found");
                Func<JObject, bool> of = x => Json.Long(x["envelope_id"]) == env;
                return Ok(new JObject
                {
                    ["add_info"] = new JArray(db.Where("add_info", x => of(x) && Json.Long(x["type"]) != 10)),
                    ["audio_info"] = new JArray(db.Where("audio_info", of)),
                    ["customer_files"] = new JArray(db.Where("add_info", x => of(x) && Json.Long(x["type"]) == 10).Select(x => x["file_name"])),
                    ["detail_list"] = new JArray(db.Where("details", of)),
                    ["det_params"] = new JArray(db.Where("det_params", of)),
                    ["case_params"] = new JArray(db.Where("case_params", of)),
                    ["prec_list"] = new JArray(db.All("prec_list")),
                    ["payments"] = new JArray(db.Where("payments", of)),
                    ["history"] = new JArray(db.Where("status_history", of)),
                    ["parts"] = new JArray(db.Where("whparts", of)),
                    ["payrolls"] = new JArray(db.Where("payroll_items", of).Select(PayrollItemOut)),
                    ["invoices"] = new JArray(db.Where("invoices", of).Select(InvoiceOut)),
                });
            });
        }

        // the collections whose records belong to one case (by envelope_id)
        static readonly string[] CaseColls = { "add_info", "audio_info", "details", "det_params", "case_params", "payments", "status_history", "whparts",
            "payroll_items", "payrolls", "invoices", "invoice_pics", "dialog_msgs", "notes", "staitment_links", "schedule", "estimate_history", "rentals", "est_messages" };

        static string Token() => Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

        JObject Case(long env) => env > 0 ? db.Find("cases", "envelope_id", env) : null;

        JObject CaseSet(Req r, Action<JObject> change)
        {
            var c = Case(r.L("envelope_id"));
            if (c == null) return Err("case not found");
            change(c);
            Queue(0, r.L("envelope_id"), "");
            return Ok(true);
        }

        // key/value records (company params, user params, ...): one record per key, value replaced
        JObject SetPair(string coll, JObject key, string valueField, string value)
        {
            var rec = db.Where(coll, x => key.Properties().All(p => Json.Str(x[p.Name]) == Json.Str(p.Value))).FirstOrDefault();
            if (rec == null) { rec = (JObject)key.DeepClone(); rec["id"] = db.NextId(coll); db.Add(coll, rec); }
            rec[valueField] = value;
            db.Dirty = true;
            return rec;
        }

        void SetCaseParam(JObject c, string param, string value) =>
            SetPair("case_params", new JObject { ["envelope_id"] = c["envelope_id"], ["param"] = param }, "value", value);

        JObject NewCase(Req r)
        {
            long env = db.NextId("cases");
            string now = Json.Now();
            var first = db.All("statuses").OfType<JObject>().OrderBy(s => Json.Long(s["index"])).FirstOrDefault();
            var c = new JObject
            {
                ["envelope_id"] = env,
                ["company_id"] = r.Has("company_id") ? r.L("company_id") : 1,
                ["claim_number"] = r["claim"],
                ["ins_grp_id"] = r.L("ins_grp_id"),
                ["vehicle_production_year"] = r.L("build"),
                ["vehicle_make_desc"] = r["make"],
                ["vehicle_model"] = r["model"],
                ["vehicle_vin"] = r["vin"],
                ["plate_number"] = r["plate"],
                ["milage"] = r["milage"],
                ["first_name"] = r["first_name"],
                ["last_name"] = r["last_name"],
                ["owner_pone"] = r["cell"],
                ["owner_email"] = r["email"],
                ["owner_addr"] = r["address"],
                ["owner_zip"] = r["zip"],
                ["owner_state"] = r["state"],
                ["owner_city"] = r["city"],
                ["contacts"] = new JArray(new JObject { ["name"] = (r["first_name"] + " " + r["last_name"]).Trim(), ["cid"] = 0, ["own_role"] = "Owner" }),
                ["transmit_date"] = now,
                ["create_date"] = now,
                ["database_date"] = now,
                ["drop_date"] = "",
                ["case_priority"] = 0,
                ["wf_status"] = first != null ? Json.Long(first["status_id"]) : 0,
                ["case_closed"] = false,
                ["is_review_invite_enabled"] = r["create_customer"] == "1",
                ["owner_user"] = r.L("case_owner_id"),
                ["invoice_no"] = "",
                ["color_coast"] = 0,
                ["deductible"] = "0",
                ["bett_amnt"] = "0",
                ["env_no"] = "",
                ["est_system"] = "",
                ["est_file_id"] = "",
                ["est_name"] = "",
                ["unique_id"] = Guid.NewGuid().ToString(),
                ["customer_status"] = "0",
                ["is_scan_files"] = "false",
                ["note"] = r["note"],
            };
            foreach (var l in CaseLists) c[l] = "";
            db.Add("cases", c);
            AddStatusHistory(c, 0, Json.Long(c["wf_status"]), r.L("case_owner_id"), "case created");
            Queue(4, env, "");
            return c;
        }

        // edit_case fields: the EditData names (GetOwnCaseData) and owner_user / ins_id; other names are
        // case fields of the same name when the case has them, else case params
        void EditCase(JObject c, Req r)
        {
            var map = new Dictionary<string, string>
            {
                ["vin"] = "vehicle_vin", ["year"] = "vehicle_production_year", ["make"] = "vehicle_make_desc", ["model"] = "vehicle_model",
                ["plate"] = "plate_number", ["phone"] = "owner_pone", ["email"] = "owner_email", ["fname"] = "first_name", ["lname"] = "last_name",
                ["zip"] = "owner_zip", ["address"] = "owner_addr", ["claim"] = "claim_number", ["est_id"] = "est_file_id", ["ins_id"] = "ins_grp_id",
            };
            foreach (var kv in r.F)
            {
                if (kv.Key == "action" || kv.Key == "envelope_id") continue;
                string field = map.TryGetValue(kv.Key, out var f) ? f : kv.Key;
                if (field == "wf_status" && Json.Long(c["wf_status"]) != Json.Num(kv.Value))
                    AddStatusHistory(c, Json.Long(c["wf_status"]), (long)Json.Num(kv.Value), r.L("act_user"), "");
                if (c[field] == null) { SetCaseParam(c, kv.Key, kv.Value); continue; }
                c[field] = c[field].Type == JTokenType.Integer || c[field].Type == JTokenType.Float ? Json.NumVal(kv.Value)
                         : c[field].Type == JTokenType.Boolean ? new JValue(Json.Bool(kv.Value)) : new JValue(kv.Value);
            }
            if (r.Has("fname") || r.Has("lname"))
                ((JArray)c["contacts"])[0]["name"] = (Json.Str(c["first_name"]) + " " + Json.Str(c["last_name"])).Trim();
            db.Dirty = true;
        }

        void AddStatusHistory(JObject c, long from, long to, long user, string comment) =>
            db.Add("status_history", new JObject
            {
                ["id"] = db.NextId("status_history"),
                ["envelope_id"] = c["envelope_id"],
                ["status_id"] = to,
                ["from_status_id"] = from,
                ["to_status_id"] = to,
                ["start_datetime"] = Json.Now(),
                ["user_id"] = user,
                ["comment"] = comment,
                ["type"] = 1,
                ["pid"] = 0,
                ["data"] = "",
            });

        // a case as the case-list readers parse it, with the fields computed from its records
        JObject CaseOut(JObject c)
        {
            var o = (JObject)c.DeepClone();
            long env = Json.Long(c["envelope_id"]);
            var infos = db.Where("add_info", x => Json.Long(x["envelope_id"]) == env).ToList();
            // PESIC counts: preconditions (type 0), estimate (1), supplements (2), invoices (4), complete repair (3)
            o["count"] = new JArray(new[] { 0, 1, 2, 4, 3 }.Select(t => infos.Count(x => Json.Long(x["type"]) == t)));
            var pic = infos.FirstOrDefault(x => Json.Long(x["type"]) != 10);
            o["image"] = pic == null ? "" : $"/dl/{pic["type"]}/{env}/{pic["reference"]}/{pic["file_name"]}";
            var det = db.Where("details", x => Json.Long(x["envelope_id"]) == env).ToList();
            o["hrs"] = det.Sum(d => Json.Dbl(d["db_hours"])).ToString(System.Globalization.CultureInfo.InvariantCulture);
            o["mod_hrs"] = det.Sum(d => Json.Dbl(d["mod_lb_hours"])).ToString(System.Globalization.CultureInfo.InvariantCulture);
            o["sublets"] = det.Any(d => Json.Long(d["misc_sublet"]) > 0);
            o["core_chrg"] = db.Where("whparts", x => Json.Long(x["envelope_id"]) == env && Json.Dbl(x["core_charge"]) > 0).Any();
            var parts = db.Where("whparts", x => Json.Long(x["envelope_id"]) == env).ToList();
            o["parts_received"] = parts.Count == 0 ? "" : $"{parts.Count(p => Json.Long(p["type"]) != 0)}/{parts.Count}";
            foreach (var p in db.Where("case_params", x => Json.Long(x["envelope_id"]) == env))
                if (o[Json.Str(p["param"])] == null) o[Json.Str(p["param"])] = p["value"];
            return o;
        }

        void CopyFiles(long from, long to, bool move)
        {
            foreach (var t in Directory.Exists(Path.Combine(dataDir, "files", "dl")) ? Directory.GetDirectories(Path.Combine(dataDir, "files", "dl")) : Array.Empty<string>())
            {
                string src = Path.Combine(t, from.ToString());
                if (!Directory.Exists(src)) continue;
                foreach (var f in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
                {
                    string dst = Path.Combine(t, to.ToString(), Path.GetRelativePath(src, f));
                    Directory.CreateDirectory(Path.GetDirectoryName(dst));
                    if (move) File.Move(f, dst, true); else File.Copy(f, dst, true);
                }
            }
        }
    }
}
