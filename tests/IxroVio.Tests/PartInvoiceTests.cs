using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Connection;
using IxroVio.Connection.PartSystems;
using IxroVio.Data;
using IxroVio.Data.PAYROLL;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxroVio.Tests
{
    // The part invoice window's jobs through the data layer (AddPartInvoice.Save / DelBtn_Click and the case's
    // part lines it shows through GetPartsInvoiceByEnvelope) and the payroll exceptions (PEXWindow, PEXListWindow).
    [Collection("server")]
    public class PartInvoiceTests
    {
        private readonly ServerFixture server;

        public PartInvoiceTests(ServerFixture server)
        {
            this.server = server;
        }

        private static WHInvoice Invoice(long env, int vendor, string no, DateTime date, params WHInvoiceItem[] items)
        {
            var inv = new WHInvoice { envelope_id = env, vendor_id = vendor, inv_no = no, ro_num = "RO-" + env, date_invoice = date, date_shipped = date };
            inv.Items.AddRange(items);
            inv.parts = items.Sum(i => i.net * i.qty);
            return inv;
        }

        // AddPartInvoice.Save: DataReader.SaveInvoice, then the cache (DefaultData.SaveInvoice)
        private static async Task<WHInvoice> Save(WHInvoice inv)
        {
            var resp = await DataReader.SaveInvoice(inv, 0, true);
            Assert.Empty(resp.staitments);
            Assert.True(resp.inv_id > 0);
            inv.id = resp.inv_id;
            DefaultData.Instance.SaveInvoice(inv);
            return inv;
        }

        // the invoice's Case button: ChooseCaseWindow's global search (GlobalSearch) finds a case off the board, and the
        // picked card's envelope id (ChooseCase) is read back as the invoice's case (AddPartInvoice.SearchCase)
        [Fact]
        public async Task CaseFoundByGlobalSearchIsReadByItsId()
        {
            long env = server.NewCase("Saab", "Viggen");
            server.NewCase("Saab", "Sonett");

            var found = Assert.Single(await DataReader.GlobalSearch("viggen"));
            Assert.Equal(env, found.Envelope_id);
            Assert.Equal("Viggen", Assert.Single(await DataReader.ReadOneItem(found.Envelope_id)).Model);
        }

        [Fact]
        public async Task InvoiceAddedToCaseIsReadBackOnTheCasesPartsWithCoreReturnsMarked()
        {
            long env = server.NewCase("Honda", "Civic");
            var inv = Invoice(env, 8801, "PI-100", new DateTime(2025, 1, 15),
                new WHInvoiceItem { oem_number = "OEM-1", description = "Bumper", qty = 1, list = 120m, net = 100m, price = 100m, db_ref = 3, unique_seq = 30 },
                new WHInvoiceItem { oem_number = "OEM-2", description = "Clip", qty = 5, list = 12m, net = 10m, price = 10m, db_ref = 4 });
            inv.tax = 12m;
            inv.freight = 5m;
            inv.total = inv.parts + inv.tax + inv.freight;
            await Save(inv);
            var core = await Save(Invoice(env, 8801, "PI-100C", new DateTime(2025, 1, 16), new WHInvoiceItem { oem_number = "OEM-1", qty = 1, net = 30m, is_core = 1 }));
            Assert.True(await DataReader.SetInvoiceParam(new WHInvoiceParam { invoice_id = core.id, param = InvoiceParamsName.STATUS, value = "5" }, 0));

            var cached = DefaultData.Instance.GetPartsInvoiceByEnvelope(env, out var invs, out _);
            Assert.Equal(2, invs.Count);
            Assert.Equal(new[] { (inv.id, "PI-100", "OEM-1"), (inv.id, "PI-100", "OEM-2"), (core.id, "PI-100C", "OEM-1") },
                cached.Select(l => (l.invoice_id, l.inv_no, l.oem_number)));

            // read back from the server with the case's data
            DefaultData.Instance.whInvoices.RemoveAll(i => i.envelope_id == env);
            await DataReader.ReadAddItems(env);
            var lines = DefaultData.Instance.GetPartsInvoiceByEnvelope(env, out invs, out _);
            var back = Assert.Single(invs, i => i.id == inv.id);
            Assert.Equal((8801, "PI-100", 150m, 12m, 5m, 167m), (back.vendor_id, back.inv_no, back.parts, back.tax, back.freight, back.total));
            Assert.Equal(new[] { ("OEM-1", 1, 100m, 3, 30, 0), ("OEM-2", 5, 10m, 4, 0, 0), ("OEM-1", 1, 30m, 0, 0, 5) },
                lines.Select(l => (l.oem_number, l.qty, l.net, l.db_ref, l.unique_seq, l.tmp_stat)));
        }

        [Fact]
        public async Task DeletedInvoiceLeavesServerAndCase()
        {
            long env = server.NewCase("Kia", "Rio");
            var inv = await Save(Invoice(env, 8803, "PI-DEL", new DateTime(2025, 2, 3), new WHInvoiceItem { oem_number = "D-1", qty = 2, net = 7m }));

            var res = await DataReader.DeleteInvoice(inv.id);
            Assert.True(res.del_res);
            DefaultData.Instance.DeleteInvoice(inv);

            Assert.Empty(DefaultData.Instance.GetPartsInvoiceByEnvelope(env, out var invs, out _));
            Assert.Empty(invs);
            Assert.Equal(0, (await DataReader.ReadOneInvoice(inv.id)).id);
            Assert.False((await DataReader.DeleteInvoice(inv.id)).del_res);
        }

        [Fact]
        public async Task InvoiceDatedInAVendorStatementIsNeitherSavedNorDeleted()
        {
            long env = server.NewCase("Ford", "Focus");
            var before = await Save(Invoice(env, 8802, "PI-L1", new DateTime(2025, 3, 10), new WHInvoiceItem { oem_number = "L-1", qty = 1, net = 40m }));
            int st = await DataReader.SaveWHStaitment(new WHStaitment
            {
                vendor_id = 8802, user_id = SessionInfo.Instance.user_id, date = DateTime.Now.GetUnixTime(),
                date_from = new DateTime(2025, 3, 1).GetUnixTime(), date_to = new DateTime(2025, 3, 31, 23, 59, 59).GetUnixTime()
            }, false);

            var resp = await DataReader.SaveInvoice(Invoice(env, 8802, "PI-L2", new DateTime(2025, 3, 20)), 0, true);
            Assert.Equal(0, resp.inv_id);
            Assert.Contains(resp.staitments, s => s.id == st);

            var del = await DataReader.DeleteInvoice(before.id);
            Assert.False(del.del_res);
            Assert.Contains(del.staitments, s => s.id == st);
            Assert.Equal(before.id, (await DataReader.ReadOneInvoice(before.id)).id);
        }

        [Fact]
        public async Task PayrollExceptionSavedIsListedWithItsDataAndDeletedIsGone()
        {
            var pex = new PayRollException { name = "Bonus line", description = "R&I BUMPER", labor = "LAB", type = (int)PEXTypes.KPI_LINE_BONUS, data = "user_id=7;" };
            var saved = await DataReader.SavePayRollException(pex);
            Assert.True(saved.id > 0);
            DefaultData.Instance.SavePEXItem(saved);
            Assert.True(Assert.Single(DefaultData.Instance.pex_items, p => p.id == saved.id).GetIntData("user_id", out int uid));
            Assert.Equal(7, uid);

            var listed = Assert.Single(await DataReader.GetPayRollExceptions(), p => p.id == saved.id);
            Assert.Equal((PEXTypes.ASSIGN_TO, "R&I BUMPER", "LAB"), (listed.Type, listed.description, listed.labor));
            Assert.True(listed.GetIntData("user_id", out uid));
            Assert.Equal(7, uid);
            Assert.False(listed.GetDoubleData("value", out _));

            await DataReader.SavePayRollException(listed, true);
            Assert.DoesNotContain(await DataReader.GetPayRollExceptions(), p => p.id == saved.id);
        }

        [Fact]
        public async Task CustomLineRateFallsBackToTheInsurancesSavedRates()
        {
            // AssignCustomDetail.GetRate: without the case's payment_rate the rate is the insurance's saved one
            var item = new LaborRateSettingItem { ins_id = 9977 };
            item.List.Add(new LaborRateSettingItemRate { LaborType = "LAB", LaborRate = 55.5 });
            await SessionInfo.Instance.laborRateSetting.SaveItem(item);

            Assert.Equal(55.5, CaseHelper.ParseEMSRate("lab", SessionInfo.Instance.laborRateSetting.GetJsonRates(9977)));
            Assert.Equal(0, CaseHelper.ParseEMSRate("PAI", SessionInfo.Instance.laborRateSetting.GetJsonRates(9977)));
            Assert.Equal("", SessionInfo.Instance.laborRateSetting.GetJsonRates(9978));
        }

        [Fact]
        public void NewInvoicePicturesAreNumberedAfterTheHighestImageParam()
        {
            var pars = new List<WHInvoiceParam> { new WHInvoiceParam { param = "image_1" }, new WHInvoiceParam { param = "image_4" } };
            Assert.Equal(4, InvoiceHelper.GetNumInv(pars));
            Assert.Equal(2, InvoiceHelper.GetNumInv(new List<WHInvoiceParam> { new WHInvoiceParam { param = "image" }, new WHInvoiceParam { param = "image_x" } }));
            Assert.Equal(0, InvoiceHelper.GetNumInv(new List<WHInvoiceParam>()));
        }

        // LOAD FROM: the parts system's invoices that LoadPartSysInv lists for KEYSTONE (PartSysInvRow hands the chosen one on)
        [Fact]
        public async Task KeystoneInvoicesAreListedWithTheirParts()
        {
            var p = new MultiPostSend();
            p.AddParam("action", "keystone_invoice");
            p.AddParam("invoice", new JObject
            {
                ["inv_no"] = "K-77", ["order_no"] = "O-5", ["ro_no"] = "RO-12", ["date"] = "2026-02-03T00:00:00", ["Status"] = 3,
                ["Items"] = new JArray(new JObject { ["desc"] = "Grille", ["oem"] = "71121", ["price"] = 80.5, ["qty"] = 2, ["list"] = 95, ["net"] = 80.5 }),
            }.ToString());
            Assert.Equal("ok", (string)JObject.Parse(await p.GetResp(DefaultData.Instance.URI + "/"))["status"]);

            var inv = Assert.Single(await DataReader.GetKeystone(), i => i.inv_no == "K-77");
            Assert.Equal(("O-5", "RO-12", PartSysInvoiceStatus.Paid), (inv.order_no, inv.ro_no, inv.Status));
            Assert.Equal(("71121", 2, 80.5m), (inv.Items[0].oem, inv.Items[0].qty, inv.Items[0].net));
        }
    }
}
