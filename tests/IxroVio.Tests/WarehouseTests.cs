using System;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Data;
using IxroVio.Helpers;
using Xunit;

namespace IxroVio.Tests
{
    // The warehouse screens' jobs through the data layer: vendor statements (WHStaitmentWindow saves,
    // InvStatmentFlow and WHInvoiceFlow read them), and the invoice list by dates grouped by vendor
    // (WHInvoiceFlow.LoadByDate).
    [Collection("server")]
    public class WarehouseTests
    {
        private readonly ServerFixture server;

        public WarehouseTests(ServerFixture server)
        {
            this.server = server;
        }

        private static WHStaitment Statement(int vendor, DateTime from, DateTime to) => new WHStaitment
        {
            vendor_id = vendor,
            user_id = SessionInfo.Instance.user_id,
            date = DateTime.Now.GetUnixTime(),
            date_from = from.GetUnixTime(),
            date_to = to.AddDays(1).AddSeconds(-1).GetUnixTime(),
            status = 0
        };

        private static async Task<long> SaveInvoice(int vendor, string no, DateTime date, decimal total)
        {
            var inv = new WHInvoice { vendor_id = vendor, inv_no = no, ro_num = "R-" + no, date_invoice = date, date_shipped = date, total = total };
            var resp = await DataReader.SaveInvoice(inv, 0, false);
            Assert.True(resp.inv_id > 0);
            return resp.inv_id;
        }

        [Fact]
        public async Task SavedStatementIsReadBackAndCoversTheVendorsInvoices()
        {
            var st = Statement(7101, new DateTime(2024, 3, 1), new DateTime(2024, 3, 31));
            int id = await DataReader.SaveWHStaitment(st, false);
            Assert.True(id > 0);
            Assert.Equal(id, st.id);

            var read = await DataReader.GetWHStaitment(7101, new DateTime(2024, 3, 10).GetUnixTime(), new DateTime(2024, 3, 12).GetUnixTime());
            var back = Assert.Single(read);
            Assert.Equal((7101, st.date_from, st.date_to, 0), (back.vendor_id, back.date_from, back.date_to, back.status));
            Assert.Contains(await DataReader.GetWHStaitment(0, new DateTime(2024, 1, 1).GetUnixTime(), new DateTime(2024, 12, 31).GetUnixTime()), s => s.id == id);
            Assert.Empty(await DataReader.GetWHStaitment(7101, new DateTime(2024, 4, 1).GetUnixTime(), new DateTime(2024, 4, 30).GetUnixTime()));

            // an invoice of that vendor dated in the period falls in the statement
            var resp = await DataReader.SaveInvoice(new WHInvoice { vendor_id = 7101, inv_no = "S-1", date_invoice = new DateTime(2024, 3, 31), date_shipped = new DateTime(2024, 3, 31) }, 0, false);
            Assert.Contains(resp.staitments, s => s.id == id);
        }

        [Fact]
        public async Task EditedStatementKeepsItsIdAndDeletedOneIsGone()
        {
            var st = Statement(7102, new DateTime(2024, 5, 1), new DateTime(2024, 5, 31));
            int id = await DataReader.SaveWHStaitment(st, false);
            st.status = 1;
            st.date_to = new DateTime(2024, 6, 30).GetUnixTime();
            Assert.Equal(id, await DataReader.SaveWHStaitment(st, false));

            var back = Assert.Single(await DataReader.GetWHStaitment(7102, new DateTime(2024, 6, 15).GetUnixTime(), new DateTime(2024, 6, 16).GetUnixTime()));
            Assert.Equal((id, 1), (back.id, back.status));

            Assert.Equal(id, await DataReader.SaveWHStaitment(st, true));
            Assert.Empty(await DataReader.GetWHStaitment(7102, 0, new DateTime(2030, 1, 1).GetUnixTime()));
            Assert.Equal(0, await DataReader.SaveWHStaitment(st, true));
        }

        [Fact]
        public async Task StatementWhosePeriodEndsBeforeItStartsIsNotSaved()
        {
            var st = Statement(7103, new DateTime(2024, 8, 31), new DateTime(2024, 8, 1));
            Assert.Equal(0, await DataReader.SaveWHStaitment(st, false));
            Assert.Equal(0, st.id);
            Assert.Empty(await DataReader.GetWHStaitment(7103, 0, new DateTime(2030, 1, 1).GetUnixTime()));
        }

        [Fact]
        public async Task InvoicesOfThePeriodAreListedByVendor()
        {
            long a1 = await SaveInvoice(7201, "A1", new DateTime(2023, 2, 3), 100m);
            long a2 = await SaveInvoice(7201, "A2", new DateTime(2023, 2, 20), 50.5m);
            long b1 = await SaveInvoice(7202, "B1", new DateTime(2023, 2, 28), 10m);
            long late = await SaveInvoice(7201, "A3", new DateTime(2023, 3, 2), 1m);

            var list = await DataReader.ReadAllInvoices(new DateTime(2023, 2, 1), DateHelper.GetEndOfMunth(new DateTime(2023, 2, 1)));
            var byVendor = Helpers.Helpers.GetInvoiceDictionary(list);

            Assert.Equal(new[] { a1, a2 }, byVendor[7201].Select(i => i.id).OrderBy(i => i));
            Assert.Equal(new[] { b1 }, byVendor[7202].Select(i => i.id));
            Assert.DoesNotContain(list, i => i.id == late);
            Assert.Equal(150.5m, byVendor[7201].Sum(i => i.total));
        }

        private static async Task<WHPart> SavedPart(long env, string oem)
        {
            var part = new WHPart { envelope_id = env, oem_number = oem, line_description = "Part " + oem, inv_no = "", comment = "" };
            part.id = await DataReader.SavePart(part);
            Assert.True(part.id > 0);
            return part;
        }

        [Fact]
        public async Task ReceiveDateSetOnPartsIsKeptAfterReload()
        {
            // SetEstRecievePartDate: the parts get the date, the cache and the server are updated
            var a = await SavedPart(88001, "RD-1");
            var b = await SavedPart(88001, "RD-2");
            Assert.True(await DataReader.ReadPartsWH());
            var when = new DateTime(2024, 9, 12);
            var picked = new System.Collections.Generic.List<WHPart>
            {
                DefaultData.Instance.parts_list.Single(p => p.id == a.id),
                DefaultData.Instance.parts_list.Single(p => p.id == b.id)
            };
            foreach (var p in picked) p.date_use = when;
            DefaultData.Instance.UpdateUseDateWhParts(picked);
            Assert.True(await DataReader.SaveWHPartList(picked));

            Assert.True(await DataReader.ReadPartsWH());
            Assert.All(DefaultData.Instance.parts_list.Where(p => p.id == a.id || p.id == b.id), p => Assert.Equal(when, p.date_use.Date));
        }

        [Fact]
        public async Task DeletedPartLeavesServerAndCache()
        {
            // ListPartItems / CasePartItem delete: DataReader.DelWHPart, then DefaultData.DelWHPart
            var keep = await SavedPart(88002, "DP-1");
            var gone = await SavedPart(88002, "DP-2");
            Assert.True(await DataReader.ReadPartsWH());

            Assert.True(await DataReader.DelWHPart(gone));
            DefaultData.Instance.DelWHPart(gone);
            Assert.DoesNotContain(DefaultData.Instance.parts_list, p => p.id == gone.id);

            Assert.True(await DataReader.ReadPartsWH());
            Assert.DoesNotContain(DefaultData.Instance.parts_list, p => p.id == gone.id);
            Assert.Contains(DefaultData.Instance.parts_list, p => p.id == keep.id);
        }
    }
}
