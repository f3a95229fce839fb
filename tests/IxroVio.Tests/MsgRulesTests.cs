using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Connection;
using IxroVio.Data;
using IxroVio.Data.EstimateRules;
using IxroVio.EvenManager;
using IxroVio.Helpers;
using Xunit;

namespace IxroVio.Tests
{
    // The main window's message place and events, and the estimate line rules, through the first commit's data layer:
    // a new estimate message shown at the start, answered, read and its case opened (EstMessageItem, MessagesWindow);
    // the data layer's error reaching the user (ShowError); the calls list fed by a ring (AsterNewCall, ShowCalls);
    // line rules and templates whose AND/OR rules add lines to a case's estimate (EstRuleTriggers, AddEstLineRule,
    // EstLineRuleTpls, AddEstLineRuleTpl, CaseNewFlow's rule lines).
    [Collection("server")]
    public class MsgRulesTests
    {
        private readonly ServerFixture server;

        public MsgRulesTests(ServerFixture server)
        {
            this.server = server;
        }

        private static async Task<object> WaitEvent(Events ev, Func<Task> act, int ms = 5000)
        {
            var got = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            WFEventManager.EventAction h = (s, e, d) => { if (e == ev) got.TrySetResult(d ?? e); };
            WFEventManager.Instance.RiseAction += h;
            try
            {
                await act();
                return await Task.WhenAny(got.Task, Task.Delay(ms)) == got.Task ? got.Task.Result : null;
            }
            finally
            {
                WFEventManager.Instance.RiseAction -= h;
            }
        }

        // an async void reader of the start (GetEstLineRules, GetEstLineRuleTpls): waits until the cache holds what it reads
        private static async Task Until(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
                await Task.Delay(50);
            Assert.True(done());
        }

        // the start reads the user's messages (MainWindow.StartMsgRules): a chat message to the user about a case is new
        // (start panel, count of the message place); its answer (EstMessageItem's Send) carries the message answered
        // and its case; marked read (status 0) it is no longer new; its case opens by its envelope_id
        [Fact]
        public async Task NewMessageShowsIsAnsweredReadAndOpensItsCase()
        {
            int me = SessionInfo.Instance.user_id;
            long env = server.NewCase("Mazda", "CX-5");
            var sent = await DataReader.SaveEstMessage(new EstMEssage { _type = 1, sender_id = 5151, user_id = me, envelope_id = env, message = "Is the bumper in?", data = "env_no=512;env_id=" + env + ";" });
            await DefaultData.Instance.AddEstMessages(await DataReader.ReadMessages(true));
            var m = Assert.Single(DefaultData.Instance.NewEstMessages(me), x => x.id == sent.id);

            var answer = EstMessageHelper.GetNewChatMessage("Yes, today", m.sender_id, me);
            answer.SetValue("ReId", m.id.ToString());
            answer.SetValue("data_env_id", m.Data["env_id"]);
            answer = await DataReader.SaveEstMessage(answer);
            Assert.True(answer.id > 0);
            Assert.True(answer.GetLongData("ReId", out long reId) && reId == m.id);
            Assert.True(answer.GetLongData("data_env_id", out long caseId) && caseId == env);

            m.status = 0;
            await DataReader.SaveEstMessage(m);
            DefaultData.Instance.UpdateStatusEstMessage(m);
            Assert.DoesNotContain(DefaultData.Instance.NewEstMessages(me), x => x.id == m.id);
            Assert.DoesNotContain(await DataReader.ReadMessages(false, false, -1, -1, 1, 200), x => x.id == m.id);
            Assert.Equal(env, Assert.Single(await DataReader.ReadOneItem(m.envelope_id)).Envelope_id);
        }

        // a task to the user stays new until done or read; the user's own messages and notifications are never new
        [Fact]
        public async Task OnlyOpenChatsAndTasksToTheUserAreNew()
        {
            int me = SessionInfo.Instance.user_id;
            var task = await DataReader.SaveEstMessage(EstMessageHelper.GetNewTaskMessage(0, "Call the owner", me, 6161));
            var mine = await DataReader.SaveEstMessage(EstMessageHelper.GetNewChatMessage("to Bob", 6161, me));
            var note = await DataReader.SaveEstMessage(new EstMEssage { _type = 0, sender_id = 6161, user_id = me, message = "fyi" });
            await DefaultData.Instance.AddEstMessages(await DataReader.ReadMessages(true));

            var ids = DefaultData.Instance.NewEstMessages(me).Select(x => x.id).ToList();
            Assert.Contains(task.id, ids);
            Assert.DoesNotContain(mine.id, ids);
            Assert.DoesNotContain(note.id, ids);

            task.status = 2;
            DefaultData.Instance.UpdateStatusEstMessage(task);
            Assert.DoesNotContain(DefaultData.Instance.NewEstMessages(me), x => x.id == task.id);
        }

        // the server stopped: reading the cases raises ShowError, which the main window shows to the user
        [Fact]
        public async Task StoppedServerErrorReachesTheUser()
        {
            string uri = DefaultData.Instance.URI;
            DefaultData.Instance.URI = "http://127.0.0.1:" + ServerFixtureClosedPort();
            try
            {
                Assert.Equal("RenvaRa Server not available!", await WaitEvent(Events.ShowError, () => DataReader.OldReadItems()));
            }
            finally
            {
                DefaultData.Instance.URI = uri;
            }
        }

        private static int ServerFixtureClosedPort()
        {
            var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int p = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        // a ring of the event socket (AsterNewCall) goes first in the calls list that the board's calls button shows
        [Fact]
        public async Task RingGoesFirstInCallsList()
        {
            var ring = await WaitEvent(Events.AsterNewCall, () =>
            {
                new SocketConnect().ParseMsg("{\"action\":\"show_ring\",\"data\":{\"CallerID1\":\"4155550142\",\"Uniqueid1\":\"9.1\"}}");
                return Task.CompletedTask;
            }) as Ring;
            DefaultData.Instance.AddCall(ring.CallerID1.ToString());
            Assert.Equal("4155550142", DefaultData.Instance.wfCalls[0].CallId);
        }

        // rules saved (AddEstLineRule) and a template on them (AddEstLineRuleTpl, AND) read back at the start; an estimate
        // whose lines meet all its rules wants the template's line, which goes to the estimating system by AddLineByRule
        [Fact]
        public async Task TemplateOnAndRulesAddsItsLine()
        {
            var bumper = new EstLineRule { description = "bumper", Type = EstLineRuleType.CONTAIN };
            var hours = new EstLineRule { description = "", Type = EstLineRuleType.HOURSMORE, Val = "2" };
            bumper.id = await DataReader.SaveEstLineRule(bumper);
            hours.id = await DataReader.SaveEstLineRule(hours);
            var tpl = new EstLineRuleTpl { desc = "Flex additive", operation = "", labor_type = "LAR", qty = 1, price = 12.5, hours = 0.3, tax = 1, part_type = "", data = "" };
            tpl.and_list = tpl.or_list = bumper.id + "," + hours.id;
            tpl.id = await DataReader.SaveEstLineRuleTpl(tpl);

            DefaultData.Instance.EstLineRules = new List<EstLineRule>();
            DefaultData.Instance.EstLineRuleTpls = new List<EstLineRuleTpl>();
            DataReader.GetEstLineRules();
            DataReader.GetEstLineRuleTpls();
            await Until(() => DefaultData.Instance.EstLineRules.Any(r => r.id == hours.id) && DefaultData.Instance.EstLineRuleTpls.Any(t => t.id == tpl.id));
            var read = DefaultData.Instance.EstLineRuleTpls.Single(t => t.id == tpl.id);
            Assert.Equal(1, read.tax);

            var lines = new List<DetailItem> { new DetailItem { line_description = "Front Bumper Cover", mod_db_hours = 2.5m } };
            var wanted = Assert.Single(CaseEstimate.RuleLinesToAdd(lines, DefaultData.Instance.EstLineRuleTpls, DefaultData.Instance.EstLineRules), t => t.id == tpl.id);
            Assert.Equal(new[] { bumper.id, hours.id }, wanted.AND_Rules.Select(r => r.id));
            var add = new AddLineByRule(wanted);
            Assert.Equal(("Flex additive", 0.3), (add.description, add.refinish));

            lines[0].mod_db_hours = 1.5m;
            Assert.DoesNotContain(CaseEstimate.RuleLinesToAdd(lines, DefaultData.Instance.EstLineRuleTpls, DefaultData.Instance.EstLineRules), t => t.id == tpl.id);
        }

        // a rule deleted (EstRuleLine's delete) is gone from the server and the cache; a template that named it no longer
        // finds it, and an OR template is wanted by any one of its rules
        [Fact]
        public async Task DeletedRuleNoLongerTriggersAndOrNeedsOne()
        {
            var hood = new EstLineRule { description = "Hood Panel", Type = EstLineRuleType.EXIST };
            var cheap = new EstLineRule { operation = "OP2", Type = EstLineRuleType.PRICELESS, Val = "50" };
            hood.id = await DataReader.SaveEstLineRule(hood);
            cheap.id = await DataReader.SaveEstLineRule(cheap);
            DefaultData.Instance.AddEstLineRule(hood, false);
            DefaultData.Instance.AddEstLineRule(cheap, false);
            var tpl = new EstLineRuleTpl { id = 9001, desc = "Seam sealer", or_list = hood.id + "," + cheap.id };
            var lines = new List<DetailItem> { new DetailItem { line_description = "hood panel ", operation_type = "OP1", act_price = 20 } };

            Assert.Single(CaseEstimate.RuleLinesToAdd(lines, new List<EstLineRuleTpl> { tpl }, DefaultData.Instance.EstLineRules));

            await DataReader.SaveEstLineRule(hood, true);
            DefaultData.Instance.AddEstLineRule(hood, true);
            Assert.Empty(CaseEstimate.RuleLinesToAdd(lines, new List<EstLineRuleTpl> { tpl }, DefaultData.Instance.EstLineRules));
            Assert.Equal(new[] { cheap.id }, tpl.OR_Rules.Select(r => r.id));

            lines[0].operation_type = "OP2";
            Assert.Single(CaseEstimate.RuleLinesToAdd(lines, new List<EstLineRuleTpl> { tpl }, DefaultData.Instance.EstLineRules));
            DefaultData.Instance.EstLineRules = new List<EstLineRule>();
            DataReader.GetEstLineRules();
            await Until(() => DefaultData.Instance.EstLineRules.Any(r => r.id == cheap.id));
            Assert.DoesNotContain(DefaultData.Instance.EstLineRules, r => r.id == hood.id);
        }
    }
}
