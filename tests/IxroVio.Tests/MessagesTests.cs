using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using IxroVio.Connection;
using IxroVio.Data;
using IxroVio.Data.MessageHelper;
using IxroVio.EvenManager;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxroVio.Tests
{
    // The messages area: tasks, customer message resends, templates, the local message store, the
    // event socket and the Asterisk manager connection, against the back-end stand-in (ServerFixture).
    [Collection("server")]
    public class MessagesTests
    {
        private readonly ServerFixture server;

        public MessagesTests(ServerFixture server)
        {
            this.server = server;
        }

        // waits for the first event of a kind that the program's event hub hands on: its data (the event when it has none), null when none came
        private static async Task<object> WaitEvent(Events ev, Func<object, bool> match, Func<Task> act, int ms = 10000)
        {
            var got = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            WFEventManager.EventAction h = (s, e, d) => { if (e == ev && match(d)) got.TrySetResult(d ?? e); };
            WFEventManager.Instance.RiseAction += h;
            try
            {
                if (act != null) await act();
                return await Task.WhenAny(got.Task, Task.Delay(ms)) == got.Task ? got.Task.Result : null;
            }
            finally
            {
                WFEventManager.Instance.RiseAction -= h;
            }
        }

        // TaskWindow's Send: the task is a feed event (type 5 with the comment, read by the feed through
        // ReadStatusHistory) and a TASK message to the user, read by hand
        [Fact]
        public async Task TaskReachesFeedAndMessages()
        {
            long env = server.NewCase("Ford", "Focus");
            int user = SessionInfo.Instance.user_id;
            Assert.True(await DataReader.SendTask(env, 8, "Call the customer", user));

            Assert.True(await DataReader.ReadStatusHistory(30));
            Assert.Contains(DefaultData.Instance.h_stat, h => h.envelope_id == env && h.type == 5 && h.comment == "Call the customer");

            var tasks = await DataReader.ReadMessages(false, false, -1, -1, 2, 200);
            var m = tasks.Single(i => i.envelope_id == env);
            Assert.Equal(EstMessageType.TASK, m.type);
            Assert.Equal(EstMessageReadType.MANUAL_READ, m.read_type);
            Assert.Equal("Call the customer", m.message);
        }

        [Fact]
        public async Task TaskOnUnknownCaseIsRefused()
        {
            Assert.False(await DataReader.SendTask(987654321, 8, "x", SessionInfo.Instance.user_id));
        }

        // DialogMsg's Resend: a stored customer message is sent again; an unknown one gives the server's error
        [Fact]
        public async Task CustomerMessageIsResent()
        {
            long env = server.NewCase("Kia", "Rio");
            var sent = await DataReader.SendDialogMsg(env, "Your car is ready");
            Assert.True(sent.res);

            var again = await DataReader.ReSendDialogMsg(env, sent.mid);
            Assert.True(again.res);
            Assert.Equal(sent.mid, again.mid);

            var unknown = await DataReader.ReSendDialogMsg(env, 987654321);
            Assert.False(unknown.res);
            Assert.Equal("message not found", unknown.err);
        }

        // TemplateNotes: a template is added, changed under its id, and deleted
        [Fact]
        public async Task TemplateIsSavedChangedAndDeleted()
        {
            Assert.True(await DataReader.SendTemplateMsg(new SmsSendTempalte { id = 0, type = 0, name = "Ready", text = "{Owner Name}, your car is ready", data = "" }, false));
            var t = (await DataReader.GetTemplates()).Single(i => i.name == "Ready");

            Assert.True(await DataReader.SendTemplateMsg(new SmsSendTempalte { id = t.id, type = 0, name = "Ready", text = "Ready {+2d}", data = "" }, false));
            Assert.Equal("Ready {+2d}", (await DataReader.GetTemplates()).Single(i => i.name == "Ready").text);

            Assert.True(await DataReader.SendTemplateMsg(new SmsSendTempalte { id = t.id, name = "Ready", text = "" }, true));
            Assert.DoesNotContain(await DataReader.GetTemplates(), i => i.id == t.id);
        }

        // the local message store (Settings.UseDB) made at sign-in holds the user's messages of the server
        [Fact]
        public async Task LocalStoreIsFilledFromServer()
        {
            long env = server.NewCase("Mazda", "3");
            Assert.True(await DataReader.SendTask(env, 8, "Order parts", SessionInfo.Instance.user_id));

            var store = new MessageStrategy();
            Assert.True(store.InitDB(Path.Combine(server.DataDir, "db", "DBMessage_store.sqlite")));
            long count = await store.CreatedDBforMessages(0);

            Assert.Equal((await DataReader.ReadMessages(true, false, -1, -1, 0, -1)).Count, count);
            var local = await store.ReadMessages(SessionInfo.Instance.user_id, false, false, -1, -1, 2, 200);
            Assert.Contains(local, m => m.envelope_id == env && m.message == "Order parts" && m.type == EstMessageType.TASK);
            Assert.Single(await store.ReadCaseMessages(env));
        }

        // a chat reads back newest first in pages (older than the last page's first id); reading marks only
        // what the other user sent; open-only reads leave the read ones out; a deleted message is gone
        [Fact]
        public async Task LocalChatPagesAndReadMarks()
        {
            var store = new MessageStrategy();
            Assert.True(store.InitDB(Path.Combine(server.DataDir, "db", "chat.sqlite"), true));
            for (int i = 1; i <= 5; i++)
            {
                store.SaveUpdateEstMessage(new EstMEssage { id = i, _type = 1, sender_id = i % 2 == 0 ? 1 : 2, user_id = i % 2 == 0 ? 2 : 1, message = "m" + i, data = "env_id=7;" });
            }
            await store.SaveEstMessage(new EstMEssage { id = 6, _type = 1, sender_id = 3, user_id = 1, message = "other" });

            var page1 = await store.ReadChatMessages(false, 1, 2, -1, 3);
            Assert.Equal(new long[] { 5, 4, 3 }, page1.Select(m => m.id));
            Assert.Equal("7", page1[0].Data["env_id"]);
            var page2 = await store.ReadChatMessages(false, 1, 2, (int)page1.Min(m => m.id), 3);
            Assert.Equal(new long[] { 2, 1 }, page2.Select(m => m.id));

            Assert.Equal(3, store.UpdateStatusEstMessage(2, 1));
            var open = await store.ReadMessages(1, false, false, -1, -1, 1, 0);
            Assert.Equal(new long[] { 6, 4, 2 }, open.Select(m => m.id));

            store.SaveUpdateEstMessage(new EstMEssage { id = 6 }, true);
            Assert.DoesNotContain(await store.ReadMessages(1, true), m => m.id == 6);
        }

        // EstMessageHelper.UseDataBase makes the store again when it can't be read (ReadMessages(sql) null)
        [Fact]
        public void UnreadableStoreGivesNull()
        {
            string f = Path.Combine(server.DataDir, "broken.sqlite");
            File.WriteAllText(f, "not a database, not at all: " + new string('x', 200));
            var store = new MessageStrategy();
            store.CreateDB(f);
            Assert.Null(store.ReadMessages("SELECT * FROM est_messages ORDER BY id DESC LIMIT 1;"));
        }

        // the event socket started after sign-in signs in with the session's login and hears the server's
        // events: a task given to the user comes as NewTask with its case
        [Fact]
        public async Task EventSocketHearsNewTask()
        {
            long env = server.NewCase("Subaru", "Outback");
            SocketConnect.port = server.SocketPort;
            var socket = new SocketConnect();
            Assert.NotNull(await WaitEvent(Events.Connected, d => true, () => { _ = Task.Run(socket.Start); return Task.CompletedTask; }));
            try
            {
                object heard = null;
                for (int i = 0; i < 10 && heard == null; i++)
                {
                    heard = await WaitEvent(Events.NewTask, d => d is JObject o && (long)o["envelope_id"] == env,
                        () => DataReader.SendTask(env, 8, "Check the frame", SessionInfo.Instance.user_id), 1000);
                }
                Assert.Equal("Check the frame", (string)((JObject)heard)["comment"]);
            }
            finally
            {
                socket.SocketDestroy();
            }
        }

        // a message deleted by another user is heard over the event socket as EstMessageDeleted with the message, which the
        // message place takes out of the kept messages (the strategy without SQL keeps them in DefaultData)
        [Fact]
        public async Task DeletedMessageIsHeardAndLeavesTheKeptMessages()
        {
            SocketConnect.port = server.SocketPort;
            var socket = new SocketConnect();
            Assert.NotNull(await WaitEvent(Events.Connected, d => true, () => { _ = Task.Run(socket.Start); return Task.CompletedTask; }));
            try
            {
                JObject heard = null;
                EstMEssage sent = null;
                for (int i = 0; i < 10 && heard == null; i++)
                {
                    sent = await DataReader.SaveEstMessage(new EstMEssage { _type = 1, sender_id = 4545, user_id = SessionInfo.Instance.user_id, message = "Bumper in" });
                    await DefaultData.Instance.AddEstMessages(new List<EstMEssage> { sent });
                    heard = await WaitEvent(Events.EstMessageDeleted, d => d is JObject o && (long)o["id"] == sent.id, () => DataReader.SaveEstMessage(sent, true), 1000) as JObject;
                }
                new StratWithOutSql().SaveUpdateEstMessage(new EstMEssage(heard), true);
                Assert.DoesNotContain(DefaultData.Instance.est_messages, m => m.id == sent.id);
            }
            finally
            {
                socket.SocketDestroy();
            }
        }

        // the socket's show_ring event is a new call with the caller's number
        [Fact]
        public async Task ShowRingIsNewCall()
        {
            var socket = new SocketConnect();
            var ring = await WaitEvent(Events.AsterNewCall, d => d is Ring, () =>
            {
                socket.ParseMsg("{\"action\":\"show_ring\",\"data\":{\"CallerID1\":\"3055551234\",\"Uniqueid1\":\"171.5\"}}");
                return Task.CompletedTask;
            }, 2000) as Ring;
            Assert.Equal(3055551234, ring.CallerID1);
            Assert.Equal("171.5", ring.Uniqueid1);
        }

        // events that the server writes one after another reach the socket in one read at times: each of them is heard
        [Fact]
        public async Task EventsThatComeInOneReadAreAllHeard()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            SocketConnect.port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var socket = new SocketConnect();
            _ = Task.Run(socket.Start);
            try
            {
                using var peer = await listener.AcceptTcpClientAsync();
                byte[] twoRings = Encoding.UTF8.GetBytes("{\"action\":\"show_ring\",\"data\":{\"CallerID1\":\"3055550001\",\"Uniqueid1\":\"1.1\"}}"
                    + "{\"action\":\"show_ring\",\"data\":{\"CallerID1\":\"3055550002\",\"Uniqueid1\":\"1.2\"}}");
                var second = await WaitEvent(Events.AsterNewCall, d => d is Ring r && r.CallerID1 == 3055550002,
                    () => peer.GetStream().WriteAsync(twoRings, 0, twoRings.Length), 5000);
                Assert.NotNull(second);
            }
            finally
            {
                socket.SocketDestroy();
                listener.Stop();
            }
        }

        // Asterisk: a new channel from the trunk is an incoming call; one of the office's own is not
        [Fact]
        public async Task OnlyTrunkChannelIsNewCall()
        {
            var aster = new AsterClass();
            string[] Lines(string context) => ("Event: Newchannel\r\nChannel: SIP/trunk-0001\r\nCallerIDNum: 7865550000\r\nContext: " + context + "\r\nUniqueid: 1.1\r\n\r\n").Split('\n');

            Assert.Null(await WaitEvent(Events.AsterNewCall, d => true, () => { aster.ParseLines(Lines("from-internal")); return Task.CompletedTask; }, 500));
            var ring = await WaitEvent(Events.AsterNewCall, d => true, () => { aster.ParseLines(Lines("from-trunk")); return Task.CompletedTask; }, 2000) as Ring;
            Assert.Equal(7865550000, ring.CallerID1);
            Assert.Equal("from-trunk", ring.Context);
        }

        // the manager's events share a read at times, and one may end in the next read: each of them is heard
        [Fact]
        public async Task AsteriskEventsThatShareOrSplitAReadAreAllHeard()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var aster = new AsterClass();
            _ = Task.Run(() => aster.APP("127.0.0.1", "asterisk", "asterisk", ((IPEndPoint)listener.LocalEndpoint).Port));
            try
            {
                using var peer = await listener.AcceptTcpClientAsync();
                var stream = peer.GetStream();
                Task Write(string s) => stream.WriteAsync(Encoding.ASCII.GetBytes(s), 0, s.Length);

                Assert.NotNull(await WaitEvent(Events.AsterNewCall, d => d is Ring r && r.CallerID1 == 3055550003,
                    () => Write("Event: Newchannel\r\nCallerIDNum: 101\r\nContext: from-internal\r\n\r\n"
                        + "Event: Newchannel\r\nCallerIDNum: 3055550003\r\nContext: from-trunk\r\n\r\n"), 5000));
                Assert.NotNull(await WaitEvent(Events.AsterNewCall, d => d is Ring r && r.CallerID1 == 3055550004, async () =>
                {
                    await Write("Event: Newchannel\r\nCallerIDNum: 3055550004\r\nCon");
                    await Task.Delay(300);
                    await Write("text: from-trunk\r\n\r\n");
                }, 5000));
            }
            finally
            {
                aster.StopSocket();
                listener.Stop();
            }
        }

        // the manager connection signs in, and its read loop ends when the connection is stopped (a Receive that
        // throws once the socket is shut used to leave the loop spinning: it hung here now and then)
        [Fact]
        public async Task AsteriskLoopEndsWhenClosed()
        {
            var aster = new AsterClass();
            Task loop = null;
            Assert.NotNull(await WaitEvent(Events.AsterSocketStart, d => true, () =>
            {
                loop = Task.Run(() => aster.APP("127.0.0.1", "asterisk", "asterisk", server.AsterPort));
                return Task.CompletedTask;
            }));
            aster.GetStatCalls();
            aster.StopSocket();
            Assert.Same(loop, await Task.WhenAny(loop, Task.Delay(5000)));
        }
    }
}
