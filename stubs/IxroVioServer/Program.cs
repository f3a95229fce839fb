// Stand-in for IxroVio's back-end server, which cannot be had. A console program that listens on
// 127.0.0.1 and answers the multipart `action` posts that the client's DataReader sends (to URI + "/"
// and to SURI: every path is served alike), from the store it keeps in the data folder.
//   dotnet run --project stubs/IxroVioServer -- --port 18080 --data /tmp/ixdata [--login admin --password admin]
//     [--socket-port 13087 --aster-port 5038] (the event socket and the Asterisk manager stand-ins, Actions.Messages.cs)
// GET /dl/{type}/{envelope}/{reference}/{file} and /audio/{envelope}/{file} serve the uploaded files.
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 18080, socketPort = 13087, asterPort = 5038;
            string data = Path.Combine(Directory.GetCurrentDirectory(), "ixdata");
            var over = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--data": data = args[i + 1]; break;
                    case "--login": over["login"] = args[i + 1]; break;
                    case "--password": over["password"] = args[i + 1]; break;
                    case "--socket-port": socketPort = int.Parse(args[i + 1]); break;
                    case "--aster-port": asterPort = int.Parse(args[i + 1]); break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            Directory.CreateDirectory(data);
            var server = new Server(data, port, over);
            server.StartSockets(socketPort, asterPort);
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"IxroVioServer listening on http://127.0.0.1:{port}/ data {data}");
            while (listener.IsListening)
            {
                var ctx = listener.GetContext();
                Task.Run(() => server.Serve(ctx));
            }
            return 0;
        }
    }

    // one request's posted fields and files
    public class Req
    {
        public Dictionary<string, string> F = new();
        public Dictionary<string, (string name, byte[] data)> Files = new();
        public string this[string k] => F.TryGetValue(k, out var v) ? v ?? "" : "";
        public bool Has(string k) => F.ContainsKey(k);
        public long L(string k) => Json.Long(this[k]);
        public int I(string k) => (int)L(k);
        public double D(string k) => Json.Num(this[k]);
        public bool B(string k) => Json.Bool(this[k]);
        public JValue N(string k) => Json.NumVal(this[k]);

        // the posted fields (all but `action` and files) as a record
        public JObject Fields(params string[] except)
        {
            var o = new JObject();
            foreach (var kv in F)
                if (kv.Key != "action" && !except.Contains(kv.Key)) o[kv.Key] = kv.Value;
            return o;
        }
    }

    public partial class Server
    {
        readonly string dataDir;
        readonly int port;
        readonly Store db;
        readonly JObject settings;
        readonly Dictionary<string, string> over;
        readonly object gate = new();
        readonly Dictionary<string, Func<Req, JObject>> actions = new();

        public Server(string dataDir, int port, Dictionary<string, string> over)
        {
            this.dataDir = dataDir;
            this.port = port;
            db = new Store(dataDir);
            settings = LoadSettings(over);
            this.over = over;
            RegisterAll();
            lock (gate) { Seed(); db.Save(); }
        }

        void Map(string action, Func<Req, JObject> h) => actions[action] = h;

        public static JObject Ok(JToken result) => new JObject { ["status"] = "ok", ["result"] = result };
        public static JObject Err(string msg) => new JObject { ["status"] = "error", ["error"] = msg };

        public void Serve(HttpListenerContext ctx)
        {
            try
            {
                var path = ctx.Request.Url.AbsolutePath;
                if (ctx.Request.HttpMethod == "GET" && (path.StartsWith("/dl/") || path.StartsWith("/audio/")))
                {
                    ServeFile(ctx, path);
                    return;
                }
                if (ctx.Request.HttpMethod == "GET" && path.StartsWith("/invoice_pic/")) { ServeInvoicePic(ctx, path); return; }
                var req = ReadRequest(ctx.Request);
                string action = req["action"];
                JObject answer;
                lock (gate)
                {
                    if (!actions.TryGetValue(action, out var h)) answer = Err("unknown action: " + action);
                    else
                    {
                        try { answer = h(req); }
                        catch (Exception e) { answer = Err(e.Message); }
                    }
                    db.Save();
                }
                Console.WriteLine($"{ctx.Request.HttpMethod} {path} action={action} -> {answer["status"]}");
                byte[] body = Encoding.UTF8.GetBytes(answer.ToString(Newtonsoft.Json.Formatting.None));
                // callers that ask for a file-like answer (like_file/zip_resp, zip) get it gzipped,
                // as does get_est_case_messages, whose caller always unzips
                if (req["zip_resp"] == "true" || req["zip"] == "true" || action == "get_est_case_messages")
                {
                    body = Gzip(body);
                    ctx.Response.ContentType = "application/octet-stream";
                }
                else ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("request failed: " + e.Message);
                try { ctx.Response.StatusCode = 500; } catch { }
            }
            finally
            {
                try { ctx.Response.Close(); } catch { }
            }
        }

        static byte[] Gzip(byte[] data)
        {
            using var ms = new MemoryStream();
            using (var gz = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress)) gz.Write(data, 0, data.Length);
            return ms.ToArray();
        }

        void ServeFile(HttpListenerContext ctx, string path)
        {
            string rel = Uri.UnescapeDataString(path.TrimStart('/'));
            string full = Path.GetFullPath(Path.Combine(dataDir, "files", rel));
            // the thumbnail name (".jpg" replaced by "_m") falls back to the picture itself
            if (!File.Exists(full) && full.EndsWith("_m")) full = full[..^2] + ".jpg";
            if (!full.StartsWith(Path.GetFullPath(Path.Combine(dataDir, "files"))) || !File.Exists(full))
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            var bytes = File.ReadAllBytes(full);
            ctx.Response.ContentType = "application/octet-stream";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        // file path of an uploaded picture/file, as the client's /dl/ URLs name it
        public string DlPath(object type, object env, object reference, string file) =>
            Path.Combine(dataDir, "files", "dl", type.ToString(), env.ToString(), reference.ToString(), Path.GetFileName(file));

        static Req ReadRequest(HttpListenerRequest r)
        {
            var req = new Req();
            foreach (string k in r.QueryString.AllKeys) if (k != null) req.F[k] = r.QueryString[k];
            if (!r.HasEntityBody) return req;
            byte[] body;
            using (var ms = new MemoryStream()) { r.InputStream.CopyTo(ms); body = ms.ToArray(); }
            string ct = r.ContentType ?? "";
            if (ct.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
                ParseMultipart(body, Param(ct, "boundary"), req);
            else if (ct.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                foreach (var pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    var kv = pair.Split('=', 2);
                    req.F[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
                }
            return req;
        }

        // a parameter of a header value: boundary=..., name="...", filename="..."
        static string Param(string header, string name)
        {
            foreach (var part in header.Split(';'))
            {
                var p = part.Trim();
                if (p.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
                    return p.Substring(name.Length + 1).Trim().Trim('"').Trim('\\', '"');
            }
            return null;
        }

        static void ParseMultipart(byte[] body, string boundary, Req req)
        {
            if (string.IsNullOrEmpty(boundary)) return;
            byte[] delim = Encoding.ASCII.GetBytes("--" + boundary);
            int pos = IndexOf(body, delim, 0);
            while (pos >= 0)
            {
                int start = pos + delim.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
                start += 2; // CRLF after the delimiter
                int next = IndexOf(body, delim, start);
                if (next < 0) break;
                int end = next - 2; // CRLF before the next delimiter
                int hdrEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (hdrEnd < 0 || hdrEnd > end) { pos = next; continue; }
                string headers = Encoding.UTF8.GetString(body, start, hdrEnd - start);
                int dataStart = hdrEnd + 4;
                var data = new byte[Math.Max(0, end - dataStart)];
                Array.Copy(body, dataStart, data, 0, data.Length);
                string name = null, filename = null;
                foreach (var line in headers.Split("\r\n"))
                    if (line.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase))
                    {
                        name = Param(line, "name");
                        filename = Param(line, "filename");
                    }
                if (name != null)
                {
                    if (filename != null) { req.Files[name] = (filename, data); req.F[name] = filename; }
                    else req.F[name] = Encoding.UTF8.GetString(data);
                }
                pos = next;
            }
        }

        static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = from; i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }

        JObject LoadSettings(Dictionary<string, string> over)
        {
            string f = Path.Combine(dataDir, "settings.json");
            JObject s = File.Exists(f) ? (JObject)Json.Parse(File.ReadAllText(f)) : null;
            if (s == null)
            {
                // role ids as the client names them: 2 admin, 8 estimator, 23 owner, 30 bookkeeper
                JArray roles(params int[] ids) => new JArray(ids.Select(i => new JObject { ["role_id"] = i }));
                s = new JObject
                {
                    ["login"] = "admin",
                    ["password"] = "admin",
                    ["user_name"] = "Administrator",
                    ["company"] = "Body Shop",
                    ["company_type"] = 0,
                    // the company's address, e-mail, phone, licence and abbreviation (its info, get_company_params)
                    ["company_addr"] = "", ["company_email"] = "", ["company_phone"] = "", ["company_lic"] = "", ["company_abbr"] = "",
                    ["roles"] = new JArray(2, 8),
                    // role actions (1 case tabs, 2 all buckets, 3 customer messages, 4 add/delete payments)
                    ["role_acts"] = new JArray(1, 2, 3, 4),
                    // the staff lists the user is on (1 estimators, 2 body techs, 3 painters, 4 auditors)
                    ["staff"] = new JArray(1),
                    // first-start seed of the company's case statuses (buckets), the roles that see and move
                    // them, and which count as complete; edit the store to change them
                    ["statuses"] = new JArray(
                        new JObject { ["status_id"] = 1, ["index"] = 1, ["Name"] = "New", ["group"] = 0, ["view_list"] = roles(2, 8), ["move_list"] = roles(2, 8) },
                        new JObject { ["status_id"] = 2, ["index"] = 2, ["Name"] = "Estimate", ["group"] = 0, ["view_list"] = roles(2, 8), ["move_list"] = roles(2, 8) },
                        new JObject { ["status_id"] = 3, ["index"] = 3, ["Name"] = "In Repair", ["group"] = 1, ["view_list"] = roles(2, 8), ["move_list"] = roles(2, 8) },
                        new JObject { ["status_id"] = 4, ["index"] = 4, ["Name"] = "Ready", ["group"] = 2, ["view_list"] = roles(2, 8), ["move_list"] = roles(2, 8), ["complete"] = true })
                };
                File.WriteAllText(f, s.ToString());
            }
            foreach (var kv in over) s[kv.Key] = kv.Value;
            return s;
        }

        // first start: the users (settings "users", else one from login/password/user_name/roles) and one company
        void Seed()
        {
            if (!db.All("users").Any())
            {
                var users = settings["users"] as JArray ?? new JArray(new JObject
                {
                    ["name"] = settings["user_name"], ["login"] = settings["login"], ["password"] = settings["password"],
                    ["roles"] = settings["roles"], ["role_acts"] = settings["role_acts"], ["staff"] = settings["staff"],
                });
                foreach (var u in users.OfType<JObject>())
                {
                    var rec = (JObject)u.DeepClone();
                    rec["user_id"] = Json.Long(u["user_id"]) > 0 ? Json.Long(u["user_id"]) : db.NextId("users");
                    rec["company_id"] = Json.Long(u["company_id"]) > 0 ? Json.Long(u["company_id"]) : 1;
                    foreach (var k in new[] { "roles", "role_acts", "staff" }) if (rec[k] is not JArray) rec[k] = new JArray();
                    db.Add("users", rec);
                }
            }
            // --login / --password set the first user's
            var first = db.All("users").OfType<JObject>().First();
            foreach (var k in new[] { "login", "password" }) if (over.ContainsKey(k)) { first[k] = over[k]; db.Dirty = true; }
            if (!db.All("companies").Any())
                db.Add("companies", new JObject
                {
                    ["company_id"] = 1,
                    ["company"] = Json.Str(settings["company"]),
                    ["company_type"] = Json.Long(settings["company_type"]),
                    ["addr"] = Json.Str(settings["company_addr"]), ["email"] = Json.Str(settings["company_email"]), ["phone"] = Json.Str(settings["company_phone"]),
                    ["lic"] = Json.Str(settings["company_lic"]), ["abbr"] = Json.Str(settings["company_abbr"]),
                });
            // company configuration seeded from settings.json where it has it (company_params: e.g. ems_folders, name=folder lines)
            foreach (var coll in new[] { "company_params", "statuses", "status_params", "note_types", "staitments", "prec_list", "sms_templates", "insurances", "operation_types", "labor_types", "zero_labor" })
                if (!db.All(coll).Any() && settings[coll] is JArray seed)
                    foreach (var s in seed.OfType<JObject>()) db.Add(coll, (JObject)s.DeepClone());
        }
    }
}
