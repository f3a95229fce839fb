// Stand-in handlers for the invoice search, invoice pictures, invoice flow and RO close screens. Each is
// written from the DataReader method that posts its action (named beside it).
// GetOCRData (get_ocr_data): reading an invoice picture is the back-end's own text recognition service,
// which no served package does here; the stand-in answers from the invoice the store holds for that
// picture (the invoice whose image params name it), laid out as the recognition service's words
// (textAnnotations with their boxes) in the columns the client looks for.
// GET /invoice_pic/{image} (ReadInvoiceFileFM, and FileItemPic's thumbnail "_m" through ImageCacheHelper)
// serves an invoice picture uploaded with upload_image_info type 4.
using System.Globalization;
using System.Net;
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        partial void RegisterInvoiceSearch()
        {
            // GetWFRInvoices: ["result"]["data"] the invoices waiting for return (status 5)
            Map("get_wfr_invoices", r => Ok(new JObject { ["data"] = new JArray(db.All("invoices").OfType<JObject>().Where(i => InvStatus(i) == 5).Select(InvoiceOut)) }));

            // GetCloseIssues: ["result"] what keeps the case's RO from closing, each {envelope_id, type, data "k=v;"}:
            // 0 its parts not received, 2 its invoices waiting for return, 3 invoice parts not on its estimate,
            // 4 payroll lines of a user and labor that went negative, 1000 payroll lines not paid yet
            Map("get_close_issues", r =>
            {
                long env = r.L("envelope_id");
                if (Case(env) == null) return Err("case not found");
                var issues = new JArray();
                void add(int type, params (string k, object v)[] data) => issues.Add(new JObject
                {
                    ["envelope_id"] = env, ["type"] = type,
                    ["data"] = string.Concat(data.Select(d => d.k + "=" + Convert.ToString(d.v, CultureInfo.InvariantCulture).Replace(";", "").Replace("=", "") + ";")),
                });
                foreach (var p in db.Where("whparts", p => Json.Long(p["envelope_id"]) == env && Json.ParseDate(p["date_use"]).Year < 2000))
                    add(0, ("part_desc", Json.Str(p["line_description"])), ("db_ref", Json.Long(p["db_ref"])));
                var invoices = db.Where("invoices", i => Json.Long(i["envelope_id"]) == env).ToList();
                foreach (var i in invoices.Where(i => InvStatus(i) == 5))
                    add(2, ("invoice_no", Json.Str(i["inv_no"])), ("invoice_id", Json.Long(i["id"])));
                var onEstimate = db.Where("details", d => Json.Long(d["envelope_id"]) == env)
                    .SelectMany(d => new[] { Key(d["oem_part_number"]), Key(d["alt_part_number"]) }).Where(k => k.Length > 0).ToHashSet();
                foreach (var i in invoices.Where(i => InvStatus(i) < 5))
                    foreach (var it in (i["Items"] as JArray ?? new JArray()).OfType<JObject>().Where(it => Key(it["oem_number"]).Length > 0 && !onEstimate.Contains(Key(it["oem_number"]))))
                        add(3, ("part_desc", Json.Str(it["description"]) + " " + Json.Str(it["oem_number"])), ("invoice_no", Json.Str(i["inv_no"])), ("invoice_id", Json.Long(i["id"])));
                var lines = db.Where("payroll_items", p => Json.Long(p["envelope_id"]) == env && Json.Long(p["status"]) != 99).ToList();
                foreach (var g in lines.GroupBy(p => (user: Json.Long(p["user_id"]), labor: Json.Str(p["labor_type"]))))
                {
                    if (g.Sum(p => Json.Dbl(p["hours"])) < 0)
                        add(4, ("user_id", g.Key.user), ("labor_type", g.Key.labor), ("payroll_id", Json.Long(g.First()["id"])), ("payroll_left", g.Sum(p => Json.Dbl(p["amnt"]))));
                    var notPaid = g.Where(p => Json.Long(p["status"]) < 2).ToList();
                    if (notPaid.Count > 0 && notPaid.Sum(p => Json.Dbl(p["amnt"])) > 0)
                        add(1000, ("user_id", g.Key.user), ("labor_type", g.Key.labor), ("payroll_id", Json.Long(notPaid[0]["id"])), ("payroll_left", notPaid.Sum(p => Json.Dbl(p["amnt"]))));
                }
                return Ok(issues);
            });

            // GetOCRData (both): top-level ["data"]["responses"][0]["textAnnotations"]: the whole text first, then
            // each word with its boundingPoly; a picture no invoice holds yet answers no words
            Map("get_ocr_data", r =>
            {
                string image = Path.GetFileName(r["img"]);
                if (!db.Where("invoice_pics", p => Json.Str(p["image"]) == image).Any()) return Err("picture not known");
                var held = db.Where("invoice_params", p => Json.Str(p["param"]).StartsWith("image") && Json.Str(p["value"]) == image).FirstOrDefault();
                var inv = held == null ? null : db.Find("invoices", "id", Json.Long(held["invoice_id"]));
                var response = new JObject();
                if (inv != null) response["textAnnotations"] = OcrWords(inv);
                return new JObject { ["status"] = "ok", ["data"] = new JObject { ["responses"] = new JArray(response) } };
            });
        }

        // an invoice's status: its f_status param, else its own field
        long InvStatus(JObject inv)
        {
            var p = db.Where("invoice_params", x => Json.Long(x["invoice_id"]) == Json.Long(inv["id"]) && Json.Str(x["param"]) == "f_status").FirstOrDefault();
            return p != null ? Json.Long(p["value"]) : Json.Long(inv["f_status"]);
        }

        static string Key(JToken t) => Json.Str(t).Replace("-", "").Replace(" ", "").ToUpperInvariant();

        // the invoice as recognized words: number and RO on top, then a PART NUMBER / DESCRIPTION / LIST / NET /
        // AMOUNT table of its lines (10 px a letter, 40 px a line), as PartInvoicePars and OCRInvoiceWindow read them
        static JArray OcrWords(JObject inv)
        {
            var words = new JArray();
            var text = new List<string>();
            int y = 20;
            void word(string s, int x)
            {
                if (string.IsNullOrWhiteSpace(s)) return;
                int w = s.Length * 10;
                words.Add(new JObject
                {
                    ["description"] = s,
                    ["boundingPoly"] = new JObject { ["vertices"] = new JArray(Pt(x, y), Pt(x + w, y), Pt(x + w, y + 20), Pt(x, y + 20)) },
                });
            }
            void line(params (string s, int x)[] cells)
            {
                foreach (var (s, x) in cells)
                {
                    int at = x;
                    foreach (var part in (s ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
                    {
                        word(part, at);
                        at += part.Length * 10 + 10;
                    }
                }
                text.Add(string.Join(" ", cells.Select(c => c.s)));
                y += 40;
            }
            string money(double d) => d.ToString("0.00", CultureInfo.InvariantCulture);
            line(("INVOICE", 20), (Json.Str(inv["inv_no"]), 120));
            line(("RO", 20), (Json.Str(inv["ro_num"]), 120));
            line(("PART NUMBER", 20), ("DESCRIPTION", 250), ("LIST", 600), ("NET", 700), ("AMOUNT", 800));
            foreach (var it in (inv["Items"] as JArray ?? new JArray()).OfType<JObject>())
                line((Json.Str(it["oem_number"]), 20), (Json.Str(it["description"]), 250), (money(Json.Dbl(it["list"])), 600),
                    (money(Json.Dbl(it["net"])), 700), (money(Json.Dbl(it["net"]) * Math.Max(1, Json.Dbl(it["qty"]))), 800));
            words.AddFirst(new JObject
            {
                ["locale"] = "en",
                ["description"] = string.Join("\n", text),
                ["boundingPoly"] = new JObject { ["vertices"] = new JArray(Pt(0, 0), Pt(1000, 0), Pt(1000, y), Pt(0, y)) },
            });
            return words;
        }

        static JObject Pt(int x, int y) => new JObject { ["x"] = x, ["y"] = y };

        // GET /invoice_pic/{image}: the uploaded invoice picture (its thumbnail name "_m" gives the picture itself)
        void ServeInvoicePic(HttpListenerContext ctx, string path)
        {
            string name = Path.GetFileName(Uri.UnescapeDataString(path.Substring("/invoice_pic/".Length)));
            if (name.EndsWith("_m")) name = name[..^2] + ".jpg";
            JObject info;
            lock (gate) info = db.Where("add_info", a => Json.Long(a["type"]) == 4 && Json.Str(a["file_name"]) == name).LastOrDefault();
            string full = info == null ? null : DlPath(4, info["envelope_id"], info["reference"], name);
            if (full == null || !File.Exists(full))
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            var bytes = File.ReadAllBytes(full);
            ctx.Response.ContentType = "image/jpeg";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
