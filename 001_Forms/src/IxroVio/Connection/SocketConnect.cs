/*
 * Keeps a TCP JSON connection to a server at the session's active IP, logs in, and turns each
 * incoming message into an application event. Start connects, sends the login object, then blocks
 * reading a stream of back-to-back JSON objects and passes each one through ParseMsg to MsgAction.
 * Any failure or end of stream raises Disconected and arms a 30-second timer that calls Start
 * again on a worker task. A 10-second check timer sends pings and counts them; a pong resets the
 * count, and more than ten unanswered pings lead into the same reconnect path.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;

namespace IxroVio.Connection
{
    public class SocketConnect
    {
        public Socket socket;
        /// <summary>
        /// Static, so it is shared by every instance; the constructor combines it with the active
        /// session IP.
        /// </summary>
        public static int port = 13087;
        public IPEndPoint ipPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), port);
        public string guid = "";
        /// <summary>
        /// Reconnect timer: it starts disabled and is enabled only by the failure paths.
        /// </summary>
        System.Timers.Timer timer = new System.Timers.Timer();
        /// <summary>
        /// Runs from construction onward, but each tick returns early while there is no socket.
        /// </summary>
        System.Timers.Timer check_timer = new System.Timers.Timer();
        /// <summary>
        /// Pings sent since the last connect or pong.
        /// </summary>
        int Ping;
        /// <summary>
        /// Any exception from Disconnect is swallowed, so teardown can be called on a socket that
        /// is already broken.
        /// </summary>
        public void SocketDestroy()
        {
            try
            {
                if (socket != null)
                    socket.Disconnect(false);
                if (socket != null)
                    socket = null;
            }
            catch { }
        }
        public SocketConnect()
        {
            timer.Interval = 30000;
            timer.Enabled = false;
            timer.Elapsed += TimerCallBack;

            check_timer.Interval = 10000;
            check_timer.Enabled = true;
            check_timer.Elapsed += CheckTimerCallBack;

            // SessionInfo must already hold an active IP entry; IPAddress.Parse throws on a
            // malformed string, and that exception escapes the constructor.
            DCListItem ip = SessionInfo.Instance.GetActiveIp();
            ipPoint = new IPEndPoint(IPAddress.Parse(ip.ip), port);
        }

        private void CheckTimerCallBack(object sender, ElapsedEventArgs e)
        {
            if (socket == null)
                return;

            try
            {
                var obj = new { action = "ping", data = new { ok = true } };
                var json = JsonConvert.SerializeObject(obj);
                socket.Send(Encoding.UTF8.GetBytes(json), json.Length, SocketFlags.None);
                Ping++;
                // Counting from a reset with no pongs, the count reaches 11 on the eleventh tick,
                // about 110 seconds later, and the teardown runs.
                if (Ping > 10)
                {
                    WFEventManager.Event(this, Events.Disconected, null);
                    Logger.SaveText("Socket ckeck failed");
                    // This is the same recovery as Start's catch block, so a retry fires 30
                    // seconds later.
                    timer.Enabled = true;
                    SocketDestroy();
                    timer.Start();
                }
            }
            catch { }
        }
        private void TimerCallBack(object sender, ElapsedEventArgs e)
        {
            // The timer is disabled first so it does not fire again and start more connections
            // while Start blocks in its read loop.
            timer.Enabled = false;
            Task.Run(() =>
            {
                Start();
            });
        }
        public void Start()
        {
            // Credentials are read from the session on each call, so a reconnect uses the current
            // login.
            var obj = new { action = "login", data = new { login = SessionInfo.Instance.login, password = SessionInfo.Instance.pass } };


            try
            {
                var json = JsonConvert.SerializeObject(obj);
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socket.SendBufferSize = 655360;
                socket.Connect(ipPoint);
                // Each new connection gets a fresh budget of ten unanswered pings.
                Ping = 0;
                WFEventManager.Event(this, Events.Connected, null);
                socket.Send(Encoding.UTF8.GetBytes(json), SocketFlags.None);

                int bytes = 0; // кол-во полученных байт
                var reader = new JsonTextReader(new System.IO.StreamReader(new NetworkStream(socket), Encoding.UTF8));
                // Allows several JSON objects to follow each other on one stream with no delimiter
                // between them.
                reader.SupportMultipleContent = true;
                // Read blocks until data arrives and returns false only when the stream ends; that
                // case falls through to the throw, so a server-side close reconnects like any
                // other error.
                while (reader.Read())
                {
                    // Loads the object the reader is positioned on; its text is then parsed again
                    // inside ParseMsg.
                    var jsonMsg = JObject.Load(reader).ToString();
                    ParseMsg(jsonMsg);
                    Console.WriteLine(jsonMsg);
                }
                throw new SocketException((int)SocketError.ConnectionReset);
            }
            catch (Exception ex)
            {
                socket = null;
                WFEventManager.Event(this, Events.Disconected, null);
                Logger.LightSave(ex);
                timer.Enabled = true;
                SocketDestroy();
                timer.Start();
            }
        }
        /// <summary>
        /// When disconnected, this blocks the caller for five seconds, then sends only if the new
        /// connection is up by then; otherwise the message is not sent.
        /// </summary>
        public void SendData(String msg)
        {
            try
            {

                if (socket != null && socket.Connected)
                    socket.Send(Encoding.UTF8.GetBytes(msg));
                else
                {
                    // Start runs its blocking read loop on a pool thread, so this caller only
                    // waits for the connection to come up.
                    Task.Run(() => Start());
                    Thread.Sleep(5000);
                    if (socket != null && socket.Connected)
                        socket.Send(Encoding.UTF8.GetBytes(msg));
                }
            }
            catch (SocketException ex)
            {
                Logger.LightSave(ex);
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
        }
        /// <summary>
        /// Expects an object with an "action" string, an optional "data" token and an optional
        /// "errors" token. Parse failures and exceptions from MsgAction are logged with a SOCKET
        /// FAIL prefix, and that message is skipped.
        /// </summary>
        public bool ParseMsg(String msg)
        {
            bool isAnswer = false;
            try
            {

                try
                {
                    MessageErrors errors = new MessageErrors();

                    JObject payload = JObject.Parse(msg);
                    string act = payload["action"].Value<string>();
                    JToken data = payload["data"];
                    if (payload["errors"] != null)
                        errors = MessageErrors.ParseErrors(payload["errors"]);

                    MsgAction(act, data, errors);
                }
                catch (Exception ex)
                {
                    Logger.SaveText("SOCKET FAIL: " + ex.Message);
                }
            }
            catch
            {
            }
            return isAnswer;

        }
        /// <summary>
        /// Most actions forward the data token unchanged as the event argument. "message" extracts
        /// its text, "show_ring" builds a Ring, "pong" only resets the ping count, and
        /// "new_est_message" and unknown actions raise nothing.
        /// </summary>
        public void MsgAction(string act, object data, MessageErrors errors = null)
        {
            switch (act)
            {
                case "message":
                    // A data token that is not an object makes this cast throw out to ParseMsg,
                    // while a missing "message" field only leaves info empty.
                    JObject dtObj = (JObject)data;
                    string info = "";
                    try
                    {
                        info = dtObj["message"].Value<string>();
                    }
                    catch { }
                    WFEventManager.Event(this, Events.Message, info);
                    break;

                case "status_changed":
                    WFEventManager.Event(this, Events.StatusChanged, data);
                    break;
                case "set_btest":
                    WFEventManager.Event(this, Events.BtEstSetted, data);
                    break;
                case "case_updated":
                    WFEventManager.Event(this, Events.UpdateCases, data);
                    break;
                case "case_owner_updated":
                    WFEventManager.Event(this, Events.CaseOwnerUpdate, data);
                    break;
                case "del_btest":
                    WFEventManager.Event(this, Events.DelBTEst, data);
                    break;
                case "sms_message":
                    WFEventManager.Event(this, Events.SMSMessage, data);
                    break;
                case "case_priority_set":
                    WFEventManager.Event(this, Events.CasePrioritySet, data);
                    break;
                case "new_task":
                    WFEventManager.Event(this, Events.NewTask, data);
                    break;
                case "part_added":
                    WFEventManager.Event(this, Events.PartsAdded, data);
                    break;
                case "case_deleted":
                    WFEventManager.Event(this, Events.CaseDeleted, data);
                    break;
                case "cut_in_set":
                    WFEventManager.Event(this, Events.CamOff, data);
                    break;
                case "cam_on":
                    WFEventManager.Event(this, Events.CamOn, data);
                    break;
                case "cam_off":
                    WFEventManager.Event(this, Events.CamOff, data);
                    break;
                case "new_est_message":
                    break;
                case "case_added":
                    WFEventManager.Event(this, Events.NewCaseAdded, data);
                    break;
                case "estimate_uploaded":
                    WFEventManager.Event(this, Events.EstimateUploaded, data);
                    break;
                case "est_msg_deleted":
                    WFEventManager.Event(this, Events.EstMessageDeleted, data);
                    break;
                case "image_uploaded":
                    WFEventManager.Event(null, Events.Image_uploaded, data);
                    break;
                case "show_ring":
                    Ring ring = new Ring();
                    var ringData = (JObject)data;
                    ring.CallerID1 = JSONHelper.GetLong(ringData["CallerID1"]);
                    ring.Uniqueid1 = JSONHelper.GetString(ringData["Uniqueid1"]);
                    WFEventManager.Event(null, Events.AsterNewCall, ring);
                    break;
                case "pong":
                    // A single pong clears the whole count, however many pings were outstanding.
                    Ping = 0;
                    break;
                default:
                    break;

            }
        }
    }

    /// <summary>
    /// Error texts keyed by integer; GetErrors returns the same dictionary instance that Count
    /// reads, so changes through it affect this object.
    /// </summary>
    public class MessageErrors
    {
        public int Count
        {
            get { return list.Count; }
        }
        public Dictionary<int, string> list = new Dictionary<int, string>();

        public Dictionary<int, string> GetErrors()
        {
            return list;
        }

        public static MessageErrors ParseErrors(JToken json)
        {
            MessageErrors errors = new MessageErrors();
            return errors;
        }
    }

}
