// Stand-in for IxroVio's back-end server: notes, messages, uploaded pictures, translations, estimate
// rules, schedule, history, rentals, QuickBooks items, addresses, and the hand-offs to outside systems.
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        void RegisterMisc()
        {
            // case notes: ReadCaseNotes (all / one case): ["result"] list of CaseNotes; SetCaseNote, DeleteCaseNote: ["result"] the id
            Map("get_notes", r => Ok(new JArray(db.Where("notes", n => !r.Has("envelope_id") || Json.Long(n["envelope_id"]) == r.L("envelope_id")))));
            Map("set_notes", r =>
            {
                if (Json.TryParse(r["note"]) is not JObject n) return Err("no note");
                if (Json.ParseDate(n["date"]) <= new DateTime(1900, 1, 1)) n["date"] = Json.Now();
                if (Json.Long(n["user_id"]) == 0) n["user_id"] = r.L("act_user");
                var note = db.Upsert("notes", n);
                Queue(7, Json.Long(note["envelope_id"]), $"id={note["id"]};");
                return Ok(note["id"]);
            });
            Map("del_notes", r =>
            {
                long id = Json.Long((Json.TryParse(r["note"]) as JObject)?["id"]);
                var note = db.Find("notes", "id", id);
                if (note == null) return Ok(0);
                db.Remove("notes", n => n == note);
                Queue(8, Json.Long(note["envelope_id"]), $"id={id};");
                return Ok(id);
            });

            // customer messages: ReadMessges (zipped): ["result"] list; SendDialogMsg: ["result"] bool, ["mid"], ["err"]
            Map("get_dialog_msgs", r =>
            {
                var since = r.L("days") > 0 ? DateTime.Now.AddDays(-r.L("days")) : DateTime.MinValue;
                return Ok(new JArray(db.Where("dialog_msgs", m => (r.L("envelope_id") <= 0 || Json.Long(m["envelope_id"]) == r.L("envelope_id")) && Json.ParseDate(m["date"]) >= since)));
            });
            Map("send_dialog_msg", r =>
            {
                var c = Case(r.L("envelope_id"));
                if (c == null) { var e = Ok(false); e["err"] = "case not found"; return e; }
                var m = db.Upsert("dialog_msgs", new JObject
                {
                    ["envelope_id"] = r.L("envelope_id"), ["date"] = Json.Now(), ["text"] = r["text"], ["from"] = "0", ["to_num"] = c["owner_pone"],
                    ["user_id"] = r.L("user_id"), ["not_sended"] = 0, ["last_error"] = "",
                });
                if (r.B("as_note"))
                    db.Upsert("notes", new JObject { ["envelope_id"] = r.L("envelope_id"), ["type"] = 0, ["text"] = r["text"], ["user_id"] = r.L("user_id"), ["date"] = Json.Now(), ["status"] = 0, ["f1"] = "" });
                var o = Ok(true); o["mid"] = m["id"]; o["err"] = ""; return o;
            });
            // ReadCaseMessages (always zipped): ["result"] the case's EstMEssage list
            Map("get_est_case_messages", r => Ok(new JArray(db.Where("est_messages", m => Json.Long(m["envelope_id"]) == r.L("envelope_id")))));
            // GetTemplates: ["result"] list
            Map("get_sms_templates", r => Ok(new JArray(db.All("sms_templates"))));

            // uploaded files: SendPicToDC / SendInvPicToDC (upload_image_info), SendRotateImage (save_image_content),
            // SetImageNote (update_addinfo_note), DeleteAddInfo (mob_del_common_addinfo); served back under /dl/
            Map("upload_image_info", r =>
            {
                var c = Case(r.L("envelope_id"));
                if (c == null) return Err("case not found");
                if (!r.Files.TryGetValue("file", out var file)) return Err("no file");
                var info = Json.TryParse(r["common_info"]) as JObject ?? new JObject();
                long type = r.L("upload_type");
                string name = Path.GetFileName(file.name);
                string path = DlPath(type, r.L("envelope_id"), r.L("reference"), name);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, file.data);
                var rec = db.Upsert("add_info", new JObject
                {
                    ["file_name"] = name, ["prec_id"] = Json.Long(info["source"]), ["reference"] = r.L("reference"), ["note"] = Json.Str(info["note"]),
                    ["type"] = type, ["envelope_id"] = r.L("envelope_id"), ["user_id"] = Json.Long(info["user_id"]), ["updated"] = Json.Now(),
                });
                if (r.Has("set_env_no")) c["env_no"] = r["set_env_no"];
                if (type == 4 && !r.B("not_save_inv")) AddInvoicePic(r.L("envelope_id"), name, Json.Long(info["user_id"]), Json.Str(c["env_no"]));
                return Ok(new JObject { ["id"] = rec["id"] });
            });
            Map("save_image_content", r =>
            {
                if (!r.Files.TryGetValue("file", out var file)) return Err("no file");
                var rec = db.Where("add_info", a => Json.Long(a["envelope_id"]) == r.L("envelope_id") && Json.Long(a["reference"]) == r.L("reference") && Json.Str(a["file_name"]) == Path.GetFileName(file.name)).FirstOrDefault();
                if (rec == null) return Err("file not found");
                File.WriteAllBytes(DlPath(rec["type"], rec["envelope_id"], rec["reference"], Json.Str(rec["file_name"])), file.data);
                rec["updated"] = Json.Now();
                db.Dirty = true;
                return Ok(true);
            });
            Map("update_addinfo_note", r =>
            {
                var rec = db.Where("add_info", a => Json.Long(a["id"]) == r.L("add_info_id") && Json.Long(a["envelope_id"]) == r.L("envelope_id")).FirstOrDefault();
                if (rec == null) return Err("file not found");
                rec["note"] = r["note"];
                db.Dirty = true;
                return Ok(true);
            });
            Map("mob_del_common_addinfo", r =>
            {
                var gone = db.Where("add_info", a => Json.Long(a["envelope_id"]) == r.L("envelope_id") && (r.L("id") > 0 ? Json.Long(a["id"]) == r.L("id") : Json.Str(a["file_name"]) == r["file_name"])).ToList();
                foreach (var a in gone)
                {
                    string p = DlPath(a["type"], a["envelope_id"], a["reference"], Json.Str(a["file_name"]));
                    if (File.Exists(p)) File.Delete(p);
                    db.Remove("add_info", x => x == a);
                }
                return Ok(gone.Count > 0);
            });
            // ReadCaseFolder (the file manager): ["result"] the case's folder, a folder ("name", "list") for each kind of its
            // uploaded files, named as the picture viewer names the kinds, holding its files ("name", "url": the /dl/ address)
            Map("get_case_folder", r =>
            {
                var kinds = new Dictionary<long, string> { [0] = "Pre-condition", [1] = "Estimate", [2] = "Supplement", [4] = "Invoice", [5] = "Complete", [6] = "Parts", [10] = "Customer files" };
                return Ok(new JArray(db.Where("add_info", a => Json.Long(a["envelope_id"]) == r.L("envelope_id")).GroupBy(a => Json.Long(a["type"])).OrderBy(g => g.Key)
                    .Select(g => new JObject
                    {
                        ["name"] = kinds.TryGetValue(g.Key, out var n) ? n : g.Key.ToString(),
                        ["list"] = new JArray(g.Select(a => new JObject { ["name"] = a["file_name"], ["url"] = $"/dl/{a["type"]}/{a["envelope_id"]}/{a["reference"]}/{a["file_name"]}" })),
                    })));
            });

            // translations: SaveTranslation; GetTranslation: ["result"] {english text: translation} for the asked lines
            Map("save_lang_item", r => Ok(SetPair("lang_items", new JObject { ["eng"] = r["eng"], ["lang"] = r["lang"] }, "text", r["text"])["id"]));
            Map("get_langs", r =>
            {
                var lines = (Json.TryParse(r["list"]) as JArray ?? new JArray()).Select(Json.Str).ToHashSet();
                var res = new JObject();
                foreach (var x in db.Where("lang_items", x => Json.Str(x["lang"]) == r["lang"] && lines.Contains(Json.Str(x["eng"]))))
                    res[Json.Str(x["eng"])] = x["text"];
                return Ok(res);
            });

            // estimate line rules: GetEstLineRules (zipped): ["result"] list; SaveEstLineRule, SaveEstLineRuleTpl: ["result"]["id"]
            Map("get_line_rules", r => Ok(new JArray(db.All("line_rules"))));
            Map("save_line_rules", r => { Queue(13, 0, ""); return SaveOrDelete("line_rules", r, Numbers(r.Fields("del"), "id", "val", "type")); });
            Map("save_line_rule_tpl", r => { Queue(13, 0, ""); return SaveOrDelete("line_rule_tpls", r, Numbers(r.Fields("del"), "id", "qty", "hours", "price")); });

            // ReadObjHisory: ["result"]["data"] the changes of one object (grp 3: invoices)
            Map("get_obj_history", r => Ok(new JObject { ["data"] = new JArray(db.Where("obj_history", h => Json.Long(h["type"]) == r.L("grp") && Json.Str(h["obj_id"]) == r["id"])) }));

            // schedule: SaveSchItemNew (save_sc_items / delete_sc_items)
            Map("save_sc_items", r =>
            {
                var f = Numbers(r.Fields(), "id", "envelope_id", "sc_type", "lat", "lon", "duration", "bucket");
                f["date"] = Json.Date(Json.ParseDate(r["date"]));
                return Ok(new JObject { ["id"] = db.Upsert("schedule", f)["id"] });
            });
            Map("delete_sc_items", r => Ok(db.Remove("schedule", s => Json.Long(s["id"]) == r.L("id")) > 0));
            // GetLatLonAddr / GetAddrLatLonAddr: top-level ["data"]["json"]["results"][0] {formatted_address,
            // geometry.location.lat/lng}, looked up among the addresses the schedule holds; unknown => error
            Map("get_latlon", r =>
            {
                string a = r["address"].Trim().ToLowerInvariant();
                var s = db.Where("schedule", x => a.Length > 0 && Json.Str(x["address"]).Trim().ToLowerInvariant() == a && (Json.Dbl(x["lat"]) != 0 || Json.Dbl(x["lon"]) != 0)).LastOrDefault();
                return s == null ? Err("address not known") : Geo(s);
            });
            Map("get_addr_latlon", r =>
            {
                double lat = r.D("lat"), lon = r.D("lon");
                var s = db.Where("schedule", x => Json.Str(x["address"]) != "" && Math.Abs(Json.Dbl(x["lat"]) - lat) < 0.001 && Math.Abs(Json.Dbl(x["lon"]) - lon) < 0.001)
                    .OrderBy(x => Math.Abs(Json.Dbl(x["lat"]) - lat) + Math.Abs(Json.Dbl(x["lon"]) - lon)).FirstOrDefault();
                return s == null ? Err("place not known") : Geo(s);
            });

            // estimate history: UploadSavedEstimates keeps the case's current estimate; ReadSavedEstimates: ["result"] list
            Map("get_estimate_history", r => Ok(new JArray(db.Where("estimate_history", h => Json.Long(h["envelope_id"]) == r.L("envelope_id")))));
            Map("upload_estimate_history", r =>
            {
                var c = Case(r.L("envelope_id"));
                if (c == null) return Err("case not found");
                var det = db.Where("details", d => Json.Long(d["envelope_id"]) == r.L("envelope_id")).ToList();
                double total = det.Sum(LineTotal);
                db.Upsert("estimate_history", new JObject
                {
                    ["envelope_id"] = c["envelope_id"], ["file_name"] = r["fname"], ["date"] = Json.Now(), ["user_id"] = c["owner_user"],
                    ["data"] = new JObject
                    {
                        ["EstimateFileId"] = c["est_file_id"],
                        ["Vehicle"] = new JObject { ["ProductionYear"] = c["vehicle_production_year"], ["MakeDesc"] = c["vehicle_make_desc"], ["Model"] = c["vehicle_model"] },
                        ["CarOwner"] = new JObject { ["FirstName"] = c["first_name"], ["LastName"] = c["last_name"], ["Phone1"] = c["owner_pone"], ["Email"] = c["owner_email"], ["ClaimNumber"] = c["claim_number"] },
                        ["totalInfo"] = new JObject { ["TOTAL_AMNT"] = total, ["DED_AMNT"] = Json.Dbl(c["deductible"]), ["BETT_AMNT"] = Json.Dbl(c["bett_amnt"]), ["TAX_AMNT"] = 0 },
                        ["Details"] = new JObject { ["List"] = new JArray(det.Select(CapitalLine)) },
                    },
                });
                return Ok(new JArray(db.Where("estimate_history", h => Json.Long(h["envelope_id"]) == r.L("envelope_id"))));
            });

            // rentals: UpdateRentalCars keeps the rental days of a case; GetRentalCars: ["result"] list of RentalCar
            Map("update_rentals", r =>
            {
                var c = Case(r.L("envelope_id"));
                if (c == null) return Err("case not found");
                var rec = db.Find("rentals", "envelope_id", r.L("envelope_id"));
                var f = new JObject { ["envelope_id"] = r.L("envelope_id"), ["date"] = Json.Date(Json.ParseDate(r["date"])), ["hours"] = r.N("hours") };
                if (rec != null) f["id"] = rec["id"];
                db.Upsert("rentals", f);
                return Ok(true);
            });
            Map("get_rentals", r => Ok(new JArray(db.All("rentals").OfType<JObject>().Select(x =>
            {
                var c = Case(Json.Long(x["envelope_id"])) ?? new JObject();
                var since = Json.ParseDate(x["date"]);
                return new JObject
                {
                    ["System"] = "", ["Status"] = Json.Bool(c["case_closed"]) ? "Closed" : "Open", ["_url"] = "",
                    ["OwnerName"] = (Json.Str(c["first_name"]) + " " + Json.Str(c["last_name"])).Trim(),
                    ["Vehicle"] = $"{c["vehicle_production_year"]} {c["vehicle_make_desc"]} {c["vehicle_model"]}".Trim(),
                    ["Insurance"] = Json.Str(c["ins_grp_id"]), ["Claim"] = c["claim_number"] ?? "", ["Phone"] = c["owner_pone"] ?? "",
                    ["RentalDays"] = since == DateTime.MinValue ? 0 : Math.Max(0, (int)(DateTime.Today - since.Date).TotalDays),
                    ["envelope_id"] = x["envelope_id"], ["date"] = x["date"], ["hours"] = x["hours"],
                };
            }))));

            // QuickBooks items: SaveQBItemss (comma list) / ReadQBItemss: ["result"]["data"] {"1": item, ...}
            Map("save_qb_items", r => { SetPair("company_params", new JObject { ["param_name"] = "qb_items_list" }, "param_value", r["qb_items"]); return Ok(QbItems()); });
            Map("get_qb_items", r => Ok(QbItems()));
            // QuickBooks Online is an outside service with no connection here: GetQBOnlineCheck reads
            // ["result"] {connected.Result, need_relogin, token_expire, refresh_code_expire}; GetQBOnlineAuth ["result"] bool
            Map("qb_online_ping", r => Ok(new JObject { ["connected"] = new JObject { ["Result"] = false }, ["need_relogin"] = true, ["token_expire"] = 0, ["refresh_code_expire"] = 0 }));
            Map("get_qb_online_token", r => Ok(false));
            // GetPayPalPayments: ["result"] PayPalData list of the period, as the store holds them
            Map("get_paypal_payments", r =>
            {
                DateTime s = Json.ParseDate(r["fdate"]), e = Json.ParseDate(r["tdate"]);
                return Ok(new JArray(db.Where("paypal_payments", p => !r.B("is_range") || (Json.ParseDate(p["Date"]) >= s && Json.ParseDate(p["Date"]) <= e.AddDays(1)))));
            });
            // GetMitchellVehicle: ["result"] {MakeValue, ModelValue, Vin, YearValue}, from the cases with that VIN
            Map("get_mitchell_veh_info", r =>
            {
                var c = db.Where("cases", x => r["vin"] != "" && Json.Str(x["vehicle_vin"]).Equals(r["vin"], StringComparison.OrdinalIgnoreCase)).LastOrDefault();
                return c == null ? Err("VIN not known") : Ok(new JObject { ["MakeValue"] = c["vehicle_make_desc"], ["ModelValue"] = c["vehicle_model"], ["Vin"] = c["vehicle_vin"], ["YearValue"] = c["vehicle_production_year"] });
            });
            // GetCryptoHash: ["result"] a hash of the posted values
            Map("crypto_encode", r =>
            {
                var text = string.Join("&", r.F.Where(kv => kv.Key != "action").Select(kv => kv.Key + "=" + kv.Value));
                return Ok(Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant());
            });
            // EMS files: GetEmsFilescases: ["result"]["EMSList"] [{file: {owner, vehicle, details}}] as the store holds
            // them; LoadEms asks to load a file from a path, kept as a request (the server does not read EMS files)
            Map("check_ems_files", r => Ok(new JObject { ["EMSList"] = new JArray(db.All("ems_files")) }));
            Map("force_ems_files", r => Ok(Outbox("ems_load_requests", r, new JObject { ["path"] = Encoding.UTF8.GetString(Convert.FromBase64String(r["filep"])) })["id"]));
            // ExportEMSToApp: the case's EMS files (its stored files of an EMS extension) copied into the folder that the
            // company's ems_folders names for app (split as CompanyInfo.ParseEmsFolders does); ["result"] how many
            Map("copy_ems_files_to_app", r =>
            {
                string folder = EmsFolders().Select(l => l.Split('=')).FirstOrDefault(d => d.Length > 1 && d[0] == r["app"])?[1];
                if (folder == null) return Err("no EMS folder for " + r["app"]);
                Directory.CreateDirectory(folder);
                var files = db.Where("add_info", a => Json.Long(a["envelope_id"]) == r.L("envelope_id") && EmsExt.Contains(Path.GetExtension(Json.Str(a["file_name"])).ToLowerInvariant())).ToList();
                foreach (var a in files) File.Copy(DlPath(a["type"], a["envelope_id"], a["reference"], Json.Str(a["file_name"])), Path.Combine(folder, Json.Str(a["file_name"])), true);
                return Ok(files.Count);
            });

            // hand-offs to outside systems (Mitchell, CCC, EMS apps, vendors, the event socket): what is sent is
            // kept in a collection named after the action; the callers read only that it went
            foreach (var a in new[] { "upload_one_mitchell", "send_mitchell_est", "send_mitchell_msg", "send_mitchell_status", "push_case_to_ccc", "export_ccc_pics",
                "export_color_app", "copy_ems_entegral", "send_sublet", "socket_send", "export_ppd", "set_line_pdd" })
                Map(a, r => Ok(Outbox(r["action"], r)["id"]));
            // ReexportResult: ["result"] "True"; SendToVendorPart: ["result"]["data"] bool
            Map("reexport_result", r => { Outbox("reexport_result", r); return Ok(Case(r.L("envelope_id")) != null ? "True" : "False"); });
            Map("send_to_vendor_parts", r => { Outbox("send_to_vendor_parts", r); return Ok(new JObject { ["data"] = true }); });
        }

        // the files of an EMS estimate (CIECA EMS) and the company's EMS export folders, one name=folder line each
        static readonly string[] EmsExt = { ".env", ".ad1", ".ad2", ".veh", ".lin", ".ttl", ".pfh", ".pfl", ".pft", ".pfm", ".pfp", ".pfo", ".stl" };
        string[] EmsFolders() => Json.Str(db.Find("company_params", "param_name", "ems_folders")?["param_value"]).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        JObject Outbox(string coll, Req r, JObject extra = null)
        {
            var rec = r.Fields();
            rec["id"] = 0;
            rec["date"] = Json.Now();
            if (extra != null) foreach (var p in extra.Properties()) rec[p.Name] = p.Value;
            foreach (var f in r.Files) rec[f.Key] = f.Value.name;
            return db.Upsert(coll, rec);
        }

        void AddObjHistory(int grp, long id, long user, Req r) =>
            db.Upsert("obj_history", new JObject { ["obj_id"] = id, ["type"] = grp, ["act_user"] = user, ["date"] = Json.Now(), ["req"] = r.Fields().ToString(Newtonsoft.Json.Formatting.None) });

        JObject QbItems()
        {
            var list = Json.Csv(Json.Str(db.Find("company_params", "param_name", "qb_items_list")?["param_value"]));
            var data = new JObject();
            for (int i = 0; i < list.Count; i++) data[(i + 1).ToString()] = list[i];
            return new JObject { ["data"] = data };
        }

        static JObject Geo(JObject s) => new JObject
        {
            ["status"] = "ok",
            ["data"] = new JObject
            {
                ["json"] = new JObject
                {
                    ["results"] = new JArray(new JObject
                    {
                        ["formatted_address"] = s["address"],
                        ["geometry"] = new JObject { ["location"] = new JObject { ["lat"] = Json.Str(s["lat"]), ["lng"] = Json.Str(s["lon"]) } },
                    }),
                },
            },
        };
    }
}
