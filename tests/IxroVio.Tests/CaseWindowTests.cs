using System;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Data;
using IxroVio.Helpers;
using Xunit;

namespace IxroVio.Tests
{
    // The case window's jobs through the first commit's data layer: opening a case (CaseDetailWindow reads it and puts it
    // in the cache, renewing the server's copy on a reload; CaseNewFlow.LoadImData reads its records) and the case menu's server actions (close/reopen, priority,
    // customer messages, CSI request, transmit date, delete).
    [Collection("server")]
    public class CaseWindowTests
    {
        private readonly ServerFixture server;

        public CaseWindowTests(ServerFixture server)
        {
            this.server = server;
        }

        private static async Task<string> CaseParam(long env, string param)
        {
            Assert.True(await DataReader.ReadAllCaseParam());
            return DefaultData.Instance.GetCaseParam(env, param, out string v) ? v : null;
        }

        [Fact]
        public async Task OpeningCaseReadsItIntoCacheAndReadsItsRecords()
        {
            long env = server.NewCase("Honda", "Civic");
            Assert.True(await DataReader.SetCaseParam(env, "prev_pay", "80"));

            var item = Assert.Single(await DataReader.ReadOneItem(env));
            DefaultData.Instance.SetOneItem(item);
            var edit = new EditData();
            edit.SetField("model", "Accord");
            Assert.True(await DataReader.SaveEditData(env, edit));
            Assert.True(await DataReader.UpdateCaseCache(env));
            DefaultData.Instance.SetOneItem(Assert.Single(await DataReader.ReadOneItem(env)));
            Assert.Same(item, Assert.Single(DefaultData.Instance.items, i => i.Envelope_id == env));
            Assert.Equal("Accord", item.Model);

            var data = await DataReader.ReadAddItems(env);
            Assert.Equal(env, data.env_id);
            Assert.Contains(data.case_params, p => p.param == "prev_pay" && p.value == "80");
        }

        [Fact]
        public async Task CaseIsClosedAndReopened()
        {
            long env = server.NewCase("Ford", "Focus");
            var closeDate = new DateTime(2026, 3, 4, 10, 0, 0);
            var cached = Assert.Single(await DataReader.ReadOneItem(env));
            DefaultData.Instance.SetOneItem(cached);

            Assert.True(await DataReader.SetCaseClosed(env, DateHelper.GetUnixTime(closeDate).ToString(), "true"));
            Assert.True(Assert.Single(await DataReader.ReadOneItem(env)).case_closed);
            Assert.Equal(closeDate, DateTime.Parse(await CaseParam(env, "case_closed_date")));
            Assert.True(cached.IsClosed());

            Assert.True(await DataReader.SetCaseClosed(env, DateHelper.GetUnixTime(DateTime.Now).ToString(), "false"));
            Assert.False(Assert.Single(await DataReader.ReadOneItem(env)).case_closed);
            Assert.Equal("false", await CaseParam(env, "case_closed"));
            Assert.False(cached.IsClosed());
            Assert.Null(await CaseParam(env, "case_closed_date"));
        }

        [Fact]
        public async Task PriorityIsSetInCacheAndOnServer()
        {
            long env = server.NewCase("Kia", "Rio");
            Assert.True(await DefaultData.Instance.SetPriority(env, 2));
            Assert.Equal(2, Assert.Single(await DataReader.ReadOneItem(env)).case_priority);
            Assert.Equal("2", await CaseParam(env, "case_priority"));
        }

        [Fact]
        public async Task CustomerGetsDefaultMessageAndInviteOnlyWhenReviewsEnabled()
        {
            long env = server.NewCase("Audi", "A4");
            Assert.True(await DataReader.SendTemplateMsg(new SmsSendTempalte { type = 3, name = "Parts in", text = "Your parts arrived", data = "" }, false));
            Assert.True(await DataReader.SendTemplateMsg(new SmsSendTempalte { type = 20, name = "Review", text = "Please review us", data = "" }, false));

            Assert.True(await DataReader.SendCustomerDfltMsg(env, 3));
            Assert.False(await DataReader.SendCustomerDfltMsg(env, 4));

            Assert.True(await DataReader.SetReviewAbility(env, 0));
            Assert.False(await DataReader.SendInviteMsg(env));
            Assert.True(await DataReader.SetReviewAbility(env, 1));
            Assert.True(await DataReader.SendInviteMsg(env));

            var sent = (await DataReader.ReadMessges(env)).Select(m => m.text).ToList();
            Assert.Equal(new[] { "Your parts arrived", "Please review us" }, sent);
        }

        [Fact]
        public async Task CsiRequestAndTransmitDateReachServer()
        {
            long env = server.NewCase("Jeep", "Wrangler");
            Assert.True(await DataReader.CSIRequest(env));
            Assert.NotNull(await CaseParam(env, "csi_request_date"));

            var old = DateTime.Today.AddDays(-45);
            Assert.True(await DataReader.Updatetransmitt(env, old));
            Assert.Equal(old, Assert.Single(await DataReader.ReadOneItem(env)).transmit_date);
        }

        [Fact]
        public async Task DeletedCaseIsGoneFromCacheAndServer()
        {
            long env = server.NewCase("Subaru", "Outback");
            DefaultData.Instance.SetOneItem(Assert.Single(await DataReader.ReadOneItem(env)));

            Assert.True(await DefaultData.Instance.DeleteCase(env));
            Assert.DoesNotContain(DefaultData.Instance.items, i => i.Envelope_id == env);
            Assert.Empty(await DataReader.ReadOneItem(env));
        }

        // the part rows' transmit (QR code for the mobile app): the chosen parts are kept under a guid; none are refused
        [Fact]
        public async Task PartsHandedToMobileAppGetGuid()
        {
            long env = server.NewCase("Mini", "Cooper");
            var parts = new System.Collections.Generic.List<TMPart> { new TMPart { db_ref = "12", oem = "A-1", description = "Bumper", qty = "1", source = "0" } };
            string guid = await DataReader.SetTransferPartsToCache(SessionInfo.Instance.user_id, env, "RO-7", parts);
            Assert.True(Guid.TryParse(guid, out _));
            Assert.Equal("", await DataReader.SetTransferPartsToCache(SessionInfo.Instance.user_id, env, "RO-7", new System.Collections.Generic.List<TMPart>()));
        }

        [Fact]
        public async Task ActionsOnUnknownCaseAreRefused()
        {
            Assert.False(await DataReader.SetCaseClosed(987654321, "0", "true"));
            Assert.False(await DataReader.DeleteCase(987654321));
            Assert.False(await DataReader.UpdateCaseCache(987654321));
        }
    }
}
