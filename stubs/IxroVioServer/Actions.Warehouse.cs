// Stand-in for IxroVio's back-end server: warehouse parts, vendor invoices and their pictures,
// materials, sublets and vendors, statements, estimate lines and their params.
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        static readonly string[] PartNumbers = { "id", "envelope_id", "company_id", "vendor_id", "price", "net", "list", "db_ref", "unique_seq", "type", "core_charge", "_used", "qty", "m_qty", "item_type" };

        void RegisterWarehouse()
        {
            // SavePart: ["result"] the part id; AddPart; SaveWHPartList (list of WHPart); DelWHPart
            Map("save_whpart", r =>
            {
                var f = Numbers(r.Fields("used"), PartNumbers);
                f["_used"] = r.N("used");
                return Ok(Json.Str(db.Upsert("whparts", PartDefaults(f))["id"]));
            });
            Map("add_whpart", r =>
            {
                var f = Numbers(r.Fields("used"), PartNumbers);
                f["_used"] = r.N("used");
                f["id"] = 0;
                return Ok(Json.Str(db.Upsert("whparts", PartDefaults(f))["id"]));
            });
            Map("save_whpart_list", r =>
            {
                var list = Json.TryParse(r["list"]) as JArray ?? new JArray();
                var ids = new JArray();
                foreach (var p in list.OfType<JObject>())
                {
                    var f = (JObject)p.DeepClone();
                    f.Remove("Param");
                    ids.Add(db.Upsert("whparts", PartDefaults(f))["id"]);
                }
                return Ok(ids);
            });
            Map("del_whpart", r =>
            {
                db.Remove("whpart_params", p => Json.Long(p["part_id"]) == r.L("id"));
                return Ok(db.Remove("whparts", p => Json.Long(p["id"]) == r.L("id")) > 0);
            });
            // SetPartParam: ["result"] the param id; DelPartParam: ["result"] bool
            Map("set_whpart_param", r =>
            {
                var f = new JObject { ["id"] = r.L("id"), ["part_id"] = r.L("part_id"), ["param"] = r["param"], ["value"] = r["value"] };
                if (r.L("id") <= 0)
                {
                    var same = db.Where("whpart_params", p => Json.Long(p["part_id"]) == r.L("part_id") && Json.Str(p["param"]) == r["param"]).FirstOrDefault();
                    if (same != null) f["id"] = same["id"];
                }
                return Ok(db.Upsert("whpart_params", f)["id"]);
            });
            Map("del_whpart_param", r => Ok(db.Remove("whpart_params", p => r.L("id") > 0 ? Json.Long(p["id"]) == r.L("id")
                : Json.Long(p["part_id"]) == r.L("part_id") && Json.Str(p["param"]) == r["param"]) > 0));

            // GetParts: ["result"] estimate lines with that part number {envelope_id, db_reference, description,
            // oem_part_number, alt_part_number}; ["res_plist"] part params; ["result_invoices"] invoices holding it
            Map("get_parts", r =>
            {
                string n = r["number"].Trim().ToLowerInvariant();
                bool hit(JToken t) => n.Length > 0 && Json.Str(t).ToLowerInvariant().Contains(n);
                var o = Ok(new JArray(db.Where("details", d => hit(d["oem_part_number"]) || hit(d["alt_part_number"])).Select(d => new JObject
                {
                    ["envelope_id"] = d["envelope_id"], ["db_reference"] = d["db_reference"], ["description"] = d["line_description"],
                    ["oem_part_number"] = d["oem_part_number"], ["alt_part_number"] = Json.Str(d["alt_part_number"]),
                })));
                o["res_plist"] = new JArray(db.All("whpart_params"));
                if (r.B("include_invoices"))
                    o["result_invoices"] = new JArray(db.Where("invoices", i => (i["Items"] as JArray ?? new JArray()).Any(it => hit(it["oem_number"]))).Select(InvoiceOut));
                return o;
            });
            // SearchPart: top-level ["data"]["items"] of {title, subtitle, price, ...}: the stored parts that match
            Map("search_part", r =>
            {
                string q = r["query"].Trim().ToLowerInvariant();
                var items = db.Where("whparts", p => q.Length > 0 && (Json.Str(p["oem_number"]).ToLowerInvariant().Contains(q) || Json.Str(p["line_description"]).ToLowerInvariant().Contains(q)))
                    .Select(p => new JObject { ["title"] = p["line_description"], ["subtitle"] = p["oem_number"], ["price"] = Json.Str(p["price"]), ["postal_code"] = "", ["img_url"] = "", ["item_url"] = "" });
                return new JObject { ["status"] = "ok", ["data"] = new JObject { ["items"] = new JArray(items) } };
            });
            // Keystone, the parts system, posting an invoice (its JSON in "invoice": inv_no, order_no, ro_no, date, Status,
            // Items[desc, oem, price, qty, list, net]); stands for that outside sender (no client action sends it), kept in
            // place of the one of the same number
            Map("keystone_invoice", r =>
            {
                if (Json.TryParse(r["invoice"]) is not JObject inv || string.IsNullOrEmpty(Json.Str(inv["inv_no"])))
                    return Err("invoice needed");
                db.Remove("keystone_invoices", i => Json.Str(i["inv_no"]) == Json.Str(inv["inv_no"]));
                return Ok(db.Add("keystone_invoices", inv)["inv_no"]);
            });
            // GetKeystone: ["result"]["data"] supplier invoices as the store holds them
            Map("get_keystone_inv", r => Ok(new JObject { ["data"] = new JArray(db.All("keystone_invoices")) }));

            // SaveInvoice (both): ["result"]["data"] the id (0 when locked), ["result"]["st"] / ["staitments"] the vendor statements it falls in
            Map("save_invoice", r =>
            {
                var f = Numbers(r.Fields("items"), "id", "envelope_id", "company_id", "vendor_id", "parts", "freight", "tax", "restock", "total", "f_status", "type", "is_fixed", "who_pay", "pay_user", "user_id");
                f["date_invoice"] = Json.Date(Json.ParseDate(r["date_invoice"]));
                f["date_shipped"] = Json.Date(Json.ParseDate(r["date_shipped"]));
                // a date inside a vendor statement is locked: nothing is saved, the statements are named (AddPartInvoice says so)
                var locked = StatementsOf(f, new JObject { ["data"] = 0 });
                if (Json.Bool(locked["st"])) return Ok(locked);
                var inv = db.Upsert("invoices", f);
                var items = new JArray();
                foreach (var it in (Json.TryParse(r["items"]) as JArray ?? new JArray()).OfType<JObject>())
                {
                    var i = (JObject)it.DeepClone();
                    if (Json.Long(i["id"]) <= 0) i["id"] = db.NextId("invoice_items");
                    i["invoice_id"] = inv["id"];
                    items.Add(i);
                }
                inv["Items"] = items;
                AddObjHistory(3, Json.Long(inv["id"]), r.L("act_user"), r);
                Queue(1, Json.Long(inv["envelope_id"]), $"id={inv["id"]};");
                return Ok(StatementsOf(inv, new JObject { ["data"] = inv["id"] }));
            });
            // DeleteInvoice: ["result"]["data"] bool, ["st"], ["staitments"]
            Map("del_invoices", r =>
            {
                var inv = db.Find("invoices", "id", r.L("id"));
                if (inv == null) return Ok(new JObject { ["data"] = false, ["st"] = false });
                // an invoice inside a vendor statement is locked: not deleted, the statements are named
                var locked = StatementsOf(inv, new JObject { ["data"] = false });
                if (Json.Bool(locked["st"])) return Ok(locked);
                db.Remove("invoices", i => i == inv);
                db.Remove("invoice_params", p => Json.Long(p["invoice_id"]) == r.L("id"));
                AddObjHistory(3, r.L("id"), r.L("user_id"), r);
                Queue(5, Json.Long(inv["envelope_id"]), $"id={inv["id"]};");
                return Ok(StatementsOf(inv, new JObject { ["data"] = true }));
            });
            // ReadAllInvoices (all / by_dates sdate..edate): ["result"]["data"]; ReadOneInvoice: ["result"]["data"] [one] or []
            Map("get_all_invoices", r =>
            {
                var list = db.All("invoices").OfType<JObject>();
                if (r.B("by_dates"))
                {
                    DateTime s = Json.ParseDate(r["sdate"]), e = Json.ParseDate(r["edate"]);
                    list = list.Where(i => Json.ParseDate(i["date_invoice"]) >= s.Date && Json.ParseDate(i["date_invoice"]) <= e);
                }
                return Ok(new JObject { ["data"] = new JArray(list.Select(InvoiceOut)) });
            });
            Map("get_invoice", r => Ok(new JObject { ["data"] = new JArray(db.Where("invoices", i => Json.Long(i["id"]) == r.L("id")).Select(InvoiceOut)) }));
            // CheckInvoiceNum (both): ["result"]["data"] invoices with that number (of that vendor)
            Map("search_inv_no", r =>
            {
                string n = r["invoice_no"].Trim().ToLowerInvariant();
                bool eq = r.B("equals");
                var list = db.Where("invoices", i => n.Length > 0 && (r.L("vendor_id") <= 0 || Json.Long(i["vendor_id"]) == r.L("vendor_id"))
                    && (eq ? Json.Str(i["inv_no"]).Trim().ToLowerInvariant() == n : Json.Str(i["inv_no"]).ToLowerInvariant().Contains(n)));
                return Ok(new JObject { ["data"] = new JArray(list.Select(InvoiceOut)) });
            });
            // SearchInvoices: ["result"]["data"] invoices whose number, RO or items match
            Map("search_invoice", r =>
            {
                string q = r["query"].Trim().ToLowerInvariant();
                bool hit(JToken t) => q.Length > 0 && Json.Str(t).ToLowerInvariant().Contains(q);
                var list = db.Where("invoices", i => hit(i["inv_no"]) || hit(i["ro_num"]) || hit(db.Find("sublet_vendors", "vendor_id", Json.Long(i["vendor_id"]))?["name"]) || (i["Items"] as JArray ?? new JArray()).Any(it => hit(it["oem_number"]) || hit(it["description"])));
                return Ok(new JObject { ["data"] = new JArray(list.Select(InvoiceOut)) });
            });
            // SetInvoiceParam / SetInvoiceParamList / DelInvoiceParam: ["result"]["res"]
            Map("set_invoice_param", r => { SetInvParam(r.L("invoice_id"), r["param"], r["value"]); return Ok(new JObject { ["res"] = true }); });
            Map("set_invoice_param_list", r =>
            {
                foreach (var p in (Json.TryParse(r["list"]) as JArray ?? new JArray()).OfType<JObject>())
                    SetInvParam(r.L("invoice_id") > 0 ? r.L("invoice_id") : Json.Long(p["invoice_id"]), Json.Str(p["param"]), Json.Str(p["value"]));
                return Ok(new JObject { ["res"] = true });
            });
            Map("del_invoice_param", r => Ok(new JObject { ["res"] = db.Remove("invoice_params", p => Json.Long(p["invoice_id"]) == r.L("invoice_id") && Json.Str(p["param"]) == r["param"]) > 0 }));

            // invoice pictures: made by upload_image_info (type 4); GetInvoicePic (status / dates): ["result"] list,
            // GetInvoicePic(id): ["result"] one or error; SaveInvoicePic; CopyInvPicFromCase
            Map("get_invoice_pics", r =>
            {
                var list = db.All("invoice_pics").OfType<JObject>();
                if (r.Has("status") && r.L("status") >= 0) list = list.Where(p => Json.Long(p["status"]) == r.L("status"));
                if (r.Has("sdate")) { DateTime s = Json.ParseDate(r["sdate"]), e = Json.ParseDate(r["edate"]); list = list.Where(p => Json.ParseDate(p["date"]) >= s && Json.ParseDate(p["date"]) <= e); }
                return Ok(new JArray(list));
            });
            Map("get_invoice_pic", r => db.Find("invoice_pics", "id", r.L("pic_id")) is JObject p ? Ok(p) : Err("picture not found"));
            Map("update_invoice_pics", r =>
            {
                var p = db.Find("invoice_pics", "id", r.L("id"));
                if (p == null) return Err("picture not found");
                p["envelope_id"] = r.L("envelope_id"); p["ro_num"] = r["ro_num"]; p["status"] = r.L("status");
                db.Dirty = true;
                return Ok(true);
            });
            Map("copy_inv_pic", r =>
            {
                var info = db.Where("add_info", a => Json.Long(a["envelope_id"]) == r.L("envelope_id") && Json.Str(a["file_name"]) == r["filename"]).FirstOrDefault();
                if (info == null) return Err("file not found");
                return Ok(AddInvoicePic(r.L("envelope_id"), r["filename"], Json.Long(info["user_id"]), Json.Str(Case(r.L("envelope_id"))?["env_no"]))["id"]);
            });

            // GetWHMaterials: ["result"] materials of the store (or not); SaveWHMaterials: ["result"]["id"]
            Map("get_materials", r => Ok(new JArray(db.Where("materials", m => Json.Bool(m["store"]) == r.B("store")))));
            Map("save_materials", r =>
            {
                if (r.B("del")) { db.Remove("materials", m => Json.Long(m["id"]) == r.L("id")); return Ok(new JObject { ["id"] = r.L("id") }); }
                var f = Numbers(r.Fields("del"), "id", "measure_type", "qty", "reference");
                f["store"] = r.B("store");
                f["date"] = Json.Date(Json.ParseDate(r["date"]) == DateTime.MinValue ? DateTime.Now : Json.ParseDate(r["date"]));
                return Ok(new JObject { ["id"] = db.Upsert("materials", f)["id"] });
            });
            // SaveMaterialTransaction
            Map("save_wh_transaction", r =>
            {
                var f = Numbers(r.Fields(), "user_id", "type", "material_id", "qty", "invoice_id");
                f["date"] = Json.Now();
                return Ok(new JObject { ["id"] = db.Upsert("wh_transactions", f)["id"] });
            });

            // GetSubletVendors -> SubletVendor.ParseJson(answer): ["result"]["vendors"] (with their params),
            // ["result"]["sublets"] (each with its "vendors" ids), ["result"]["params"]
            Map("get_sublet_vendors", r =>
            {
                var links = db.All("sublet_vendor_links").OfType<JObject>().ToList();
                return Ok(new JObject
                {
                    ["vendors"] = new JArray(db.All("sublet_vendors").OfType<JObject>().Select(v =>
                    {
                        var o = (JObject)v.DeepClone();
                        o["params"] = new JArray(db.Where("vendor_params", p => Json.Long(p["vendor_id"]) == Json.Long(v["vendor_id"])));
                        return o;
                    })),
                    ["sublets"] = new JArray(db.All("sublets").OfType<JObject>().Select(s =>
                    {
                        var o = (JObject)s.DeepClone();
                        var ids = links.Where(l => Json.Long(l["sublet_id"]) == Json.Long(s["sublet_id"])).Select(l => Json.Long(l["vendor_id"])).ToList();
                        o["vendors"] = new JArray(ids);
                        return o;
                    })),
                    ["params"] = new JArray(db.All("vendor_params")),
                });
            });
            // SaveNewVendor: ["result"]["vendor_id"]; SetVendorParam: ["result"]["res"]
            Map("save_sublet_vendors", r =>
            {
                var f = Numbers(r.Fields(), "vendor_id", "zip");
                f["company_id"] = 1;
                return Ok(new JObject { ["vendor_id"] = db.Upsert("sublet_vendors", f)["vendor_id"] });
            });
            Map("set_vendor_param", r =>
            {
                SetPair("vendor_params", new JObject { ["vendor_id"] = r.L("vendor_id"), ["param"] = r["param"] }, "value", r["value"]);
                return Ok(new JObject { ["res"] = true });
            });
            // SaveNewSublet: ["result"]["sublet_id"]; DeleteSublet, SetVendorToSublet, DeleteVendorToSublet: ["result"]["id"]
            Map("save_sublet_item", r =>
            {
                var f = Numbers(r.Fields(), "db_reference", "send_type");
                f["is_sublet"] = r.B("is_sublet");
                f["company_id"] = 1;
                return Ok(new JObject { ["sublet_id"] = db.Upsert("sublets", f)["sublet_id"] });
            });
            Map("delete_sublet", r =>
            {
                db.Remove("sublet_vendor_links", l => Json.Long(l["sublet_id"]) == r.L("sublet_id"));
                return Ok(new JObject { ["id"] = db.Remove("sublets", s => Json.Long(s["sublet_id"]) == r.L("sublet_id")) > 0 ? r.L("sublet_id") : 0 });
            });
            Map("set_vendot_to_sublet", r =>
            {
                var link = db.Where("sublet_vendor_links", l => Json.Long(l["sublet_id"]) == r.L("sublet_id") && Json.Long(l["vendor_id"]) == r.L("vendor_id")).FirstOrDefault()
                        ?? db.Upsert("sublet_vendor_links", new JObject { ["sublet_id"] = r.L("sublet_id"), ["vendor_id"] = r.L("vendor_id") });
                return Ok(new JObject { ["id"] = link["id"] });
            });
            Map("delete_vendot_to_sublet", r =>
            {
                var link = db.Where("sublet_vendor_links", l => Json.Long(l["sublet_id"]) == r.L("sublet_id") && Json.Long(l["vendor_id"]) == r.L("vendor_id")).FirstOrDefault();
                if (link != null) db.Remove("sublet_vendor_links", l => l == link);
                return Ok(new JObject { ["id"] = link?["id"] ?? 0 });
            });

            // ReadAllStaitments: ["result"]["staitments"] the statements, ["result"]["list"] the ones set on cases;
            // SaveStaitments: ["result"] the new id; DeleteStaitments: ["result"] bool
            Map("get_staitments", r =>
            {
                var defs = db.All("staitments").OfType<JObject>().ToList();
                return Ok(new JObject
                {
                    ["staitments"] = new JArray(defs),
                    ["list"] = new JArray(db.All("staitment_links").OfType<JObject>().Select(l =>
                    {
                        var d = defs.FirstOrDefault(s => Json.Long(s["id"]) == Json.Long(l["statement_id"]));
                        return new JObject
                        {
                            ["id"] = l["id"], ["statement_id"] = l["statement_id"], ["envelope_id"] = l["envelope_id"],
                            ["index"] = d?["index"] ?? 0, ["Name"] = d?["Name"] ?? "", ["Group"] = d?["Group"] ?? 0,
                        };
                    })),
                });
            });
            Map("save_staitments", r => Ok(db.Upsert("staitment_links", new JObject { ["envelope_id"] = r.L("envelope_id"), ["statement_id"] = r.L("statement_id") })["id"]));
            Map("delete_staitments", r => Ok(db.Remove("staitment_links", l => Json.Long(l["id"]) == r.L("sid")) > 0));

            // estimate lines (custom lines): SaveCustomDetail: ["result"]["data"] the line's db_reference;
            // DeleteCustomDetail: ["result"]["data"] lines removed; EditCustomDetail (the lines library, add_to_db)
            Map("save_custom_line", r =>
            {
                long env = r.L("envelope_id");
                var line = DetailFrom(r);
                if (Json.Long(line["db_reference"]) <= 0)
                    line["db_reference"] = db.Where("details", d => Json.Long(d["envelope_id"]) == env).Select(d => Json.Long(d["db_reference"])).DefaultIfEmpty(0).Max() + 1;
                long dbref = Json.Long(line["db_reference"]);
                var old = db.Where("details", d => Json.Long(d["envelope_id"]) == env && Json.Long(d["db_reference"]) == dbref).FirstOrDefault();
                if (old != null) { line["id"] = old["id"]; db.Remove("details", d => d == old); } else line["id"] = db.NextId("details");
                db.Add("details", line);
                if (r.B("add_to_db")) db.Upsert("custom_lines_db", (JObject)new JObject(line.Properties().Where(p => p.Name != "id")).DeepClone());
                return Ok(new JObject { ["data"] = dbref.ToString() });
            });
            Map("delete_custom_line", r => Ok(new JObject
            {
                ["data"] = db.Remove("details", d => Json.Long(d["envelope_id"]) == r.L("envelope_id") && Json.Long(d["db_reference"]) == r.L("db_reference")
                    && (!r.Has("est_type") || Json.Long(d["est_type"]) == r.L("est_type"))).ToString(),
            }));
            Map("edit_custom_line_db", r =>
            {
                var line = DetailFrom(r);
                var old = LibLine(r);
                if (old != null) line["id"] = old["id"];
                return Ok(new JObject { ["data"] = db.Upsert("custom_lines_db", line)["id"] });
            });
            Map("del_custom_line_db", r => { var line = LibLine(r); return Ok(new JObject { ["data"] = line == null ? 0 : db.Remove("custom_lines_db", x => x == line) }); });
            // line params: SetDetParam, DeleteDetParam, SetCutInParam (["result"] "True"), SetDetailsParamsByList
            Map("set_det_param", r => { SetDetParam(r.L("envelope_id"), r.L("db_reference"), r["param"], r["value"]); return Ok(true); });
            Map("delete_detail_param", r => Ok(db.Remove("det_params", p => Json.Long(p["envelope_id"]) == r.L("envelope_id") && Json.Long(p["db_reference"]) == r.L("db_reference") && Json.Str(p["param"]) == r["param"]) > 0));
            Map("set_det_cat_in", r => { SetDetParam(r.L("envelope_id"), r.L("db_reference"), "cut_in", r["value"]); return Ok("True"); });
            Map("set_det_param_by_list", r =>
            {
                foreach (var id in Json.Csv(r["details_id"])) SetDetParam(r.L("envelope_id"), Json.Long(id), r["param_name"], r["param_value"]);
                return Ok(true);
            });
            // SendSaveLabor (all forms): assigns (force True) or unassigns a user to lines (db_ref or details_id list,
            // db_ref 0 = a whole labor type); kept as the line param "assigned_users"
            Map("set_assign_user", r =>
            {
                long env = r.L("envelope_id");
                var refs = r.Has("details_id") ? Json.Csv(r["details_id"]) : new List<string> { r["db_ref"] };
                if (refs.Count == 1 && refs[0] == "0" && r["labor"] != "")
                    refs = db.Where("details", d => Json.Long(d["envelope_id"]) == env && Json.Str(d["labor_type"]) == r["labor"]).Select(d => Json.Str(d["db_reference"])).ToList();
                foreach (var dref in refs)
                {
                    var cur = db.Where("det_params", p => Json.Long(p["envelope_id"]) == env && Json.Str(p["db_reference"]) == dref && Json.Str(p["param"]) == "assigned_users").FirstOrDefault();
                    var users = Json.Csv(Json.Str(cur?["value"]));
                    users.Remove(r["user_id"]);
                    if (r.B("force")) users.Add(r["user_id"]);
                    SetDetParam(env, Json.Long(dref), "assigned_users", string.Join(",", users));
                }
                return Ok(true);
            });
            // SetLineHour: ["result"] bool, ["LockedBy"] who holds the estimate (nobody here)
            Map("set_ccc_line_hour", r =>
            {
                var line = db.Where("details", d => Json.Long(d["envelope_id"]) == r.L("envelope_id") && Json.Long(d["line_number"]) == r.L("line_number")).FirstOrDefault();
                if (line != null) { line["mod_lb_hours"] = r.N("hour"); if (r.B("isRefinish")) line["labor_type"] = "LAR"; db.Dirty = true; }
                var o = Ok(line != null); o["LockedBy"] = ""; return o;
            });
        }

        // numbers posted as text stored as numbers, the way the readers' Value<int>/Value<decimal> take them
        static JObject Numbers(JObject f, params string[] names)
        {
            foreach (var n in names) if (f[n] != null) f[n] = Json.NumVal(Json.Str(f[n]));
            return f;
        }

        static JObject PartDefaults(JObject f)
        {
            Numbers(f, PartNumbers);
            foreach (var (k, v) in new (string, JToken)[] { ("envelope_id", 0), ("company_id", 1), ("line_description", ""), ("oem_number", ""), ("vendor_id", 0),
                ("price", 0), ("db_ref", 0), ("type", 0), ("comment", ""), ("date_add", Json.Now()), ("date_use", Json.Date(DateTime.MinValue)) })
                if (f[k] == null || f[k].Type == JTokenType.Null) f[k] = v;
            return f;
        }

        JObject InvoiceOut(JObject inv)
        {
            var o = (JObject)inv.DeepClone();
            if (o["Items"] is not JArray) o["Items"] = new JArray();
            o["Params"] = new JArray(db.Where("invoice_params", p => Json.Long(p["invoice_id"]) == Json.Long(inv["id"])));
            return o;
        }

        // the vendor statements (wh_statements: vendor_id, date_from..date_to as unix times) an invoice falls in
        JObject StatementsOf(JObject inv, JObject result)
        {
            long when = new DateTimeOffset(Json.ParseDate(inv["date_invoice"])).ToUnixTimeSeconds();
            var sts = db.Where("wh_statements", s => Json.Long(s["vendor_id"]) == Json.Long(inv["vendor_id"]) && Json.Long(s["date_from"]) <= when && when <= Json.Long(s["date_to"])).ToList();
            result["st"] = sts.Count > 0;
            result["staitments"] = new JArray(sts);
            return result;
        }

        void SetInvParam(long inv, string param, string value) =>
            SetPair("invoice_params", new JObject { ["invoice_id"] = inv, ["param"] = param }, "value", value);

        JObject AddInvoicePic(long env, string image, long user, string ro) =>
            db.Upsert("invoice_pics", new JObject { ["company_id"] = 1, ["image"] = image, ["envelope_id"] = env, ["ro_num"] = ro ?? "", ["status"] = 0, ["user_id"] = user, ["date"] = Json.Now() });

        void SetDetParam(long env, long dbref, string param, string value) =>
            SetPair("det_params", new JObject { ["envelope_id"] = env, ["db_reference"] = dbref, ["param"] = param }, "value", value);

        // an estimate line from the posted CustomDetail fields, named as ReadAddItems reads detail_list
        static JObject DetailFrom(Req r) => new JObject
        {
            ["envelope_id"] = r.L("envelope_id"),
            ["est_type"] = r.L("est_type"),
            ["line_number"] = r.L("line_number"),
            ["line_indicator"] = r["line_indicator"],
            ["line_ref"] = r.L("line_reference"),
            ["db_reference"] = r.L("db_reference"),
            ["unique_sequence"] = r.L("unique_sequence"),
            ["line_description"] = r["line_description"],
            ["part_type"] = r["part_type"],
            ["glass_flag"] = r.L("glass_flag"),
            ["oem_part_number"] = r["oem_part_number"],
            ["alt_part_number"] = "",
            ["who_pays"] = r["who_pays"],
            ["parts_qty"] = r.Has("part_quantity") ? r.L("part_quantity") : 1,
            ["parts_notify"] = 0,
            ["labor_type"] = r["mod_labor_ty"],
            ["labor_operation"] = r["labor_operation"],
            ["db_price"] = r.N("db_price"),
            ["act_price"] = r.N("act_price"),
            ["db_hours"] = r.N("db_hours"),
            ["mod_lb_hours"] = r.N("mod_lb_hours"),
            ["labor_amount"] = r.N("labor_amount"),
            ["misc_amount"] = r.N("misc_amount"),
            ["part_tax"] = !r.Has("tax") || r.B("tax"),
            ["labor_tax"] = !r.Has("tax") || r.B("tax"),
        };

        // a line of the custom lines library: same case and db_reference
        JObject LibLine(Req r) => db.Where("custom_lines_db", x => Json.Long(x["envelope_id"]) == r.L("envelope_id") && Json.Long(x["db_reference"]) == r.L("db_reference")).FirstOrDefault();
    }
}
