// Stand-in for IxroVio's back-end server: customer message resends, tasks and message templates, and
// plain stand-ins of the event socket (SocketConnect: JSON {action, data} over TCP) and of the Asterisk
// manager interface (AsterClass: "Key: Value" blocks over TCP) on the ports given on the command line.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        void RegisterMessages()
        {
            // ReSendDialogMsg: the stored customer message is sent again: ["result"] bool, ["mid"], ["err"]
            Map("resend_dialog_msg", r =>
            {
                var m = db.Find("dialog_msgs", "id", r.L("mid"));
                if (m == null || Json.Long(m["envelope_id"]) != r.L("envelope_id") || Case(r.L("envelope_id")) == null)
                {
                    var e = Ok(false); e["mid"] = r.L("mid"); e["err"] = "message not found"; return e;
                }
                m["not_sended"] = 0;
                m["last_error"] = "";
                db.Dirty = true;
                var o = Ok(true); o["mid"] = m["id"]; o["err"] = ""; return o;
            });
            // SendTask: a task for a user on a case: a feed event (status history type 5, comment) and a
            // TASK message (_type 2, read by hand) to the user; the users on the event socket hear new_task
            Map("send_task", r =>
            {
                var c = Case(r.L("envelope_id"));
                if (c == null) return Err("case not found");
                if (db.Find("users", "user_id", r.L("user_id")) == null) return Err("user not found");
                db.Add("status_history", new JObject
                {
                    ["id"] = db.NextId("status_history"), ["envelope_id"] = c["envelope_id"], ["status_id"] = Json.Long(c["wf_status"]),
                    ["from_status_id"] = 0, ["to_status_id"] = 0, ["start_datetime"] = Json.Now(), ["user_id"] = r.L("user_id"),
                    ["comment"] = r["comment"], ["type"] = 5, ["pid"] = r.L("role"), ["data"] = "from=" + r.L("act_user") + ";",
                });
                var m = db.Upsert("est_messages", new JObject
                {
                    ["envelope_id"] = c["envelope_id"], ["user_id"] = r.L("user_id"), ["sender_id"] = r.L("act_user"), ["status"] = 1,
                    ["date"] = Json.Now(), ["_type"] = 2, ["_read_type"] = 1, ["message"] = r["comment"], ["data"] = "",
                });
                Push("new_task", new JObject { ["envelope_id"] = c["envelope_id"], ["user_id"] = r.L("user_id"), ["comment"] = r["comment"], ["mid"] = m["id"] });
                return Ok(m["id"]);
            });
            // SendTemplateMsg: a customer message template saved (id 0: new) or deleted; ["result"] its id
            Map("save_sms_template", r =>
            {
                if (r.B("del")) return Ok(db.Remove("sms_templates", t => Json.Long(t["id"]) == r.L("id")) > 0 ? r.L("id") : 0);
                if (r["name"] == "") return Err("no template name");
                var t = db.Upsert("sms_templates", new JObject { ["id"] = r.L("id"), ["type"] = r.L("type"), ["name"] = r["name"], ["text"] = r["text"], ["data"] = r["data"] });
                return Ok(t["id"]);
            });
        }

        // the signed-in clients of the event socket
        readonly List<Socket> eventClients = new();

        // sends an event {action, data} to every signed-in client of the event socket
        void Push(string action, JObject data)
        {
            var bytes = Encoding.UTF8.GetBytes(new JObject { ["action"] = action, ["data"] = data }.ToString(Formatting.None));
            lock (eventClients)
                foreach (var s in eventClients.ToList())
                    try { s.Send(bytes); } catch (SocketException) { eventClients.Remove(s); }
        }

        public void StartSockets(int socketPort, int asterPort)
        {
            Listen(socketPort, ServeEvents);
            Listen(asterPort, ServeAster);
        }

        static void Listen(int port, Action<Socket> serve)
        {
            var l = new TcpListener(IPAddress.Loopback, port);
            l.Start();
            Console.WriteLine($"listening on 127.0.0.1:{port}");
            new Thread(() => { while (true) { var s = l.AcceptSocket(); new Thread(() => serve(s)) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
        }

        // the event socket: {"action":"login","data":{login,password}} signs the client in (a wrong one is
        // disconnected), "ping" is answered with "pong"; the client then hears the events the actions push
        void ServeEvents(Socket s)
        {
            var buf = new byte[65536];
            try
            {
                int n;
                while ((n = s.Receive(buf)) > 0)
                {
                    using var reader = new JsonTextReader(new StringReader(Encoding.UTF8.GetString(buf, 0, n))) { SupportMultipleContent = true };
                    while (reader.Read())
                    {
                        if (JToken.ReadFrom(reader) is not JObject msg) continue;
                        switch (Json.Str(msg["action"]))
                        {
                            case "login":
                                bool ok;
                                lock (gate) ok = db.Where("users", u => Json.Str(u["login"]) == Json.Str(msg["data"]?["login"]) && Json.Str(u["password"]) == Json.Str(msg["data"]?["password"]) && !Json.Bool(u["disabled"])).Any();
                                if (!ok) { s.Close(); return; }
                                lock (eventClients) eventClients.Add(s);
                                break;
                            case "ping":
                                s.Send(Encoding.UTF8.GetBytes(new JObject { ["action"] = "pong", ["data"] = new JObject() }.ToString(Formatting.None)));
                                break;
                        }
                    }
                }
            }
            catch (Exception e) when (e is SocketException || e is JsonException || e is ObjectDisposedException) { }
            lock (eventClients) eventClients.Remove(s);
            try { s.Close(); } catch (SocketException) { }
        }

        // the Asterisk manager interface: Login (settings aster_login / aster_secret, asterisk/asterisk when
        // not set), Originate (the call is kept in the store's aster_calls), Command (lists the calls), Logoff
        void ServeAster(Socket s)
        {
            void Send(string text) => s.Send(Encoding.ASCII.GetBytes(text));
            var pending = new StringBuilder();
            var buf = new byte[4096];
            bool signedIn = false;
            try
            {
                Send("Asterisk Call Manager/1.1\r\n");
                int n;
                while ((n = s.Receive(buf)) > 0)
                {
                    pending.Append(Encoding.ASCII.GetString(buf, 0, n));
                    int end;
                    while ((end = pending.ToString().IndexOf("\r\n\r\n")) >= 0)
                    {
                        var block = pending.ToString(0, end);
                        pending.Remove(0, end + 4);
                        var f = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        foreach (var line in block.Split("\r\n"))
                        {
                            int c = line.IndexOf(':');
                            if (c > 0) f[line[..c].Trim()] = line[(c + 1)..].Trim();
                        }
                        string id = f.TryGetValue("ActionID", out var a) ? "ActionID: " + a + "\r\n" : "";
                        string action = f.TryGetValue("Action", out var act) ? act.ToLowerInvariant() : "";
                        if (action == "login")
                        {
                            string login = Json.Str(settings["aster_login"]), secret = Json.Str(settings["aster_secret"]);
                            signedIn = f.GetValueOrDefault("Username") == (login == "" ? "asterisk" : login) && f.GetValueOrDefault("Secret") == (secret == "" ? "asterisk" : secret);
                            Send(signedIn ? "Response: Success\r\n" + id + "Message: Authentication accepted\r\n\r\n" : "Response: Error\r\n" + id + "Message: Authentication failed\r\n\r\n");
                            if (!signedIn) { s.Close(); return; }
                        }
                        else if (!signedIn) Send("Response: Error\r\n" + id + "Message: Permission denied\r\n\r\n");
                        else if (action == "originate")
                        {
                            lock (gate)
                            {
                                db.Upsert("aster_calls", new JObject
                                {
                                    ["channel"] = f.GetValueOrDefault("Channel", ""), ["exten"] = f.GetValueOrDefault("Exten", ""), ["context"] = f.GetValueOrDefault("Context", ""),
                                    ["caller_id"] = f.GetValueOrDefault("CallerId", ""), ["date"] = Json.Now(),
                                });
                                db.Save();
                            }
                            Send("Response: Success\r\n" + id + "Message: Originate successfully queued\r\n\r\n");
                        }
                        else if (action == "command")
                        {
                            string list;
                            lock (gate) list = string.Join("\r\n", db.All("aster_calls").OfType<JObject>().Select(c => $"{c["channel"]} {c["context"]} {c["exten"]} {c["caller_id"]}"));
                            Send("Response: Follows\r\n" + id + "Privilege: Command\r\n" + (list == "" ? "" : list + "\r\n") + "--END COMMAND--\r\n\r\n");
                        }
                        else if (action == "logoff") { Send("Response: Goodbye\r\n" + id + "\r\n"); s.Close(); return; }
                        else Send("Response: Error\r\n" + id + "Message: Invalid/unknown command\r\n\r\n");
                    }
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { }
            try { s.Close(); } catch (SocketException) { }
        }
    }
}
