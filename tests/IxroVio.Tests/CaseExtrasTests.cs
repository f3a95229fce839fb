using System;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Data;
using IxroVio.Data.EstimateRules;
using Xunit;

namespace IxroVio.Tests
{
    // The windows that the case window opens, through their data layer: a custom payment (AddCustomPayment),
    // the case's notes (NotesWindow, AddNoteWindow), the estimate messages (MessageFromCNF, EstMessageItem)
    // and the lines a rule adds to the estimate (AddLinesToSystemWindow), against the back-end stand-in.
    [Collection("server")]
    public class CaseExtrasTests
    {
        private readonly ServerFixture server;

        public CaseExtrasTests(ServerFixture server)
        {
            this.server = server;
        }

        private async Task<long> CaseWithClaim(string claim)
        {
            long env = server.NewCase("Nissan", "Altima");
            var edit = new EditData();
            edit.SetField("claim", claim);
            Assert.True(await DataReader.SaveEditData(env, edit));
            return env;
        }

        // AddCustomPayment's Save: the payment with the deductible it pays is kept on the case (read back as the
        // case's payment rows get it), and its method is offered for the next payment
        [Fact]
        public async Task CustomPaymentIsAddedToCase()
        {
            long env = server.NewCase("Kia", "Rio");
            var cp = new EstCasePayment { amnt = 500, fee_amnt = 12.5, envelope_id = env, name = "CHK 1001", comment = "first", type = "Check", target = 1 };
            cp.SetValue("not_qb", "true");
            cp.SetValue("ded", "true");
            cp.SetValue("ded_val", "500.00");

            Assert.True(await DataReader.SavePaymentItem(cp, false) > 0);

            var p = Assert.Single((await DataReader.ReadAddItems(env)).payments);
            Assert.Equal((cp.id, 500d, 12.5, "Check", "CHK 1001", 1), (p.id, p.amnt, p.fee_amnt, p.type, p.name, p.target));
            p.ParseData(); // as EstCasePaymentRow does before it opens AddCustomPayment on the payment
            Assert.True(p.GetBoolData("ded", out bool ded) && ded);
            Assert.True(p.GetDoubleData("ded_val", out double v) && v == 500);
            Assert.Contains("Check", DefaultData.Instance.PayMethods);
        }

        // AddNoteWindow saves the note; NotesWindow lists the case's notes with their type's name
        [Fact]
        public async Task CaseNotesAreAddedAndListed()
        {
            long env = server.NewCase("Audi", "A4");
            var note = new CaseNotes { envelope_id = env, type = 7, status = 0, text = "Check the PIS", date = DateTime.Now, f1 = "" };
            note.id = await DataReader.SetCaseNote(note);
            Assert.True(note.id > 0);
            Assert.True(await DataReader.SetCaseNote(new CaseNotes { envelope_id = env, type = 2, status = 2, text = "Customer called", f1 = "" }) > 0);

            var notes = await DataReader.ReadCaseNotes(env);
            Assert.Equal(new[] { "Check the PIS", "Customer called" }, notes.OrderBy(n => n.id).Select(n => n.text));
            Assert.Equal(SessionInfo.Instance.user_id, notes[0].user_id);

            Data.DataInfo.CaseNotesTypes.SetList(new() { new Data.DataInfo.CaseNoteTypeItem { id = 7, name = "PIS" } });
            Assert.Equal("PIS", Data.DataInfo.CaseNotesTypes.GetName(7));
            Assert.Equal("2", Data.DataInfo.CaseNotesTypes.GetName(2));
        }

        // EstMessageItem/MessageFromCNF: a chat message to the user is open until the chat is shown, which marks
        // it read on the server and in the cache
        [Fact]
        public async Task EstimateMessageIsSavedAndMarkedRead()
        {
            int me = SessionInfo.Instance.user_id;
            var sent = await DataReader.SaveEstMessage(new EstMEssage { _type = 1, sender_id = 4242, user_id = me, message = "Parts arrived", data = "env_no=77;" });
            Assert.True(sent.id > 0);
            Assert.Equal("77", sent.GetStringVal("env_no"));
            Assert.Contains(await DataReader.ReadMessages(false, false, -1, -1, 1, 200), m => m.id == sent.id);
            await DefaultData.Instance.AddEstMessages(new() { sent });

            Assert.Equal(1, await DataReader.SetReadedEstMessage(4242, me, 1));
            Assert.Equal(1, DefaultData.Instance.UpdateStatusEstMessage(4242, me));
            Assert.DoesNotContain(await DataReader.ReadMessages(false, false, -1, -1, 1, 200), m => m.id == sent.id);
            Assert.Equal(0, DefaultData.Instance.est_messages.Single(m => m.id == sent.id).status);
            Assert.Equal(0, await DataReader.SetReadedEstMessage(4242, me, 1));
        }

        // EstMessageItem's Delete: the message is gone from the server
        [Fact]
        public async Task DeletedEstimateMessageIsGone()
        {
            int me = SessionInfo.Instance.user_id;
            var m = await DataReader.SaveEstMessage(new EstMEssage { _type = 1, sender_id = 4343, user_id = me, message = "wrong chat" });
            await DataReader.SaveEstMessage(m, true);
            Assert.DoesNotContain(await DataReader.ReadMessages(true, false, -1, -1, 0, -1), i => i.id == m.id);
        }

        // the case window's AddToCCC: a rule's line (a refinish line) goes to the case's estimate as AddLinesToSystemWindow sends it
        [Fact]
        public async Task RuleLineIsAddedToEstimate()
        {
            long env = await CaseWithClaim("CL-4100");
            var line = new AddLineByRule(new EstLineRuleTpl { desc = "Clear coat", operation = "9", labor_type = "LAR", qty = 1, hours = 1.2, price = 35 });

            int no = await DataReader.AddCCCEstNewLine(env, "CL-4100", line.description, line.operation, line.qty, line.price, line.hours, line.refinish);
            Assert.True(no > 0);

            Assert.True(await DataReader.ReadAllDetail());
            var d = Assert.Single(DefaultData.Instance.all_details, i => i.envelope_id == env);
            Assert.Equal((no, "Clear coat", "9", "LAR", 1.2m, 35m), (d.line_number, d.line_description, d.operation_type, d.labor_type, d.mod_db_hours, d.act_price));
        }

        // the estimating system finds the estimate by the case's claim: another claim adds nothing
        [Fact]
        public async Task LineForOtherClaimIsRefused()
        {
            long env = await CaseWithClaim("CL-4200");
            Assert.Equal(0, await DataReader.AddCCCEstNewLine(env, "CL-9999", "Spcl PAINT MATERIALS", 0, 1, 20, 0, 0));
            Assert.True(await DataReader.ReadAllDetail());
            Assert.DoesNotContain(DefaultData.Instance.all_details, i => i.envelope_id == env);
        }
    }
}
