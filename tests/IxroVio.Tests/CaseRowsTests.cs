using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Connection;
using IxroVio.Data;
using IxroVio.Data.EstimateRules;
using IxroVio.Data.PAYROLL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxroVio.Tests
{
    // The case window's part rows through the data layer: a case's estimate lines and supplements as CaseNewFlow
    // reads them (ReadAddItems), the labor totals of its payroll tab and the lines its rules add, its invoice
    // lines with their status (WHInvoice.materials), the parts notices of its lines (PartsNotifyPlat) and its
    // PartsTrader documents (CaseNewFlow.SetPTLines).
    [Collection("server")]
    public class CaseRowsTests
    {
        private readonly ServerFixture server;

        public CaseRowsTests(ServerFixture server)
        {
            this.server = server;
        }

        private static async Task<int> Line(long env, int no, string ind, string desc, string part_type = "", string oem = "")
        {
            int dbref = await DataReader.SaveCustomDetail(new CustomDetail
            {
                envelope_id = env, line_number = no, line_indicator = ind, line_description = desc, part_type = part_type,
                oem_part_number = oem, part_quantity = 1, mod_labor_ty = "LAB", labor_operation = "OP1", alt_part_number = "", who_pays = "I",
            }, false);
            Assert.True(dbref > 0);
            return dbref;
        }

        [Fact]
        public async Task EstimateAndSupplementLinesAreReadApart()
        {
            long env = server.NewCase("Honda", "Civic");
            await Line(env, 2, "E01", "FRONT BUMPER COVER", "PAN", "71101-TBA");
            await Line(env, 1, "E01", "REFINISH BUMPER");
            await Line(env, 3, "S01", "GRILLE", "PAN", "71121-TBA");

            var data = await DataReader.ReadAddItems(env);

            Assert.Equal(new[] { "REFINISH BUMPER", "FRONT BUMPER COVER" }, data.estimate.lines.Select(l => l.line_desc));
            Assert.Null(data.estimate.lines[0].est_part);
            Assert.Equal("71101-TBA", data.estimate.lines[1].est_part.oem_number);
            var sup = Assert.Single(data.supplements);
            Assert.Equal("S01", sup.line_indicator);
            Assert.Equal("GRILLE", Assert.Single(sup.EstimateWListlines).line_desc);
        }

        [Fact]
        public void LaborTotalsSplitHoursByTypeAndAssignedUserWithLeftovers()
        {
            DetailItem L(int dbref, string lt, decimal hours, params (string p, string v)[] ps) => new DetailItem
            {
                db_reference = dbref, labor_type = lt, mod_db_hours = hours, labor_amount = 1,
                param = ps.Select(x => new DetailItemParam { db_reference = dbref, param = x.p, value = x.v }).ToList(),
            };
            var lines = new List<DetailItem>
            {
                L(1, "LAB", 3m, ("assigned_user", "7"), ("assign_leftovers", "9:1")),
                L(2, "LAB", 2m, ("assigned_user", "7")),
                L(3, "LAR", 4m, ("custom_hours", "1.5")),
                L(4, "", 5m, ("assigned_user", "7")),
            };
            var byltype = new Dictionary<int, Dictionary<string, Dictionary<int, double>>>();

            var all = EstimateTotals.GetTotalLines(lines, new Dictionary<int, Dictionary<int, double>>(), out var ltype, ref byltype);
            EstimateTotals.SetNegativeByUser(byltype, new List<PayRollItem> { new PayRollItem { user_id = 7, labor_type = "LAB", hours = -0.5 }, new PayRollItem { user_id = 7, labor_type = "LAB", hours = 2 } });

            Assert.Equal(5, ltype["LAB"][0]);
            Assert.Equal(1.5, ltype["LAR"][0]);
            Assert.Equal(4, all[7][0]);
            Assert.Equal(1, all[9][0]);
            Assert.Equal(4, byltype[7]["LAB"][0]);
            Assert.Equal(-0.5, byltype[7]["LAB"][5]);
            Assert.False(all.ContainsKey(0));
        }

        // the line row's leftover user (AssignPerson in CaseFlowDetRow): its Remove takes assign_leftovers off the line
        // on the server; the line's assigned user stays
        [Fact]
        public async Task LeftoverUserIsTakenOffLine()
        {
            long env = server.NewCase("Mazda", "CX-5");
            int dbref = await Line(env, 1, "E01", "QUARTER PANEL");
            async Task<DetailItem> Read(bool leftover)
            {
                var d = new DetailItem();
                for (int i = 0; i < 50 && (d.GetLeftOverUser(out _, out _) != leftover || !d.GetIntParam("assigned_user", out _)); i++)
                {
                    await Task.Delay(100);
                    await DataReader.ReadAllDetail();
                    d.param = DefaultData.Instance.GetDetParam(env, dbref);
                }
                return d;
            }
            DataReader.SetDetParam(env, dbref, "assigned_user", "7");
            DataReader.SetDetParam(env, dbref, "assign_leftovers", "9:1.5");
            Assert.True((await Read(true)).GetLeftOverUser(out int luid, out decimal lh));
            Assert.Equal((9, 1.5m), (luid, lh));

            DataReader.DeleteDetParam(env, dbref, "assign_leftovers");
            var line = await Read(false);
            Assert.False(line.GetLeftOverUser(out _, out _));
            Assert.True(line.GetIntParam("assigned_user", out int uid) && uid == 7);
        }

        [Fact]
        public void RuleLinesAreWantedOnlyWhenTriggeredAndMissing()
        {
            var lines = new List<DetailItem> { new DetailItem { line_description = "Front Bumper Cover" }, new DetailItem { line_description = "Refinish Bumper" } };
            var rules = new List<EstLineRule>
            {
                new EstLineRule { id = 11, description = "bumper", Type = EstLineRuleType.CONTAIN },
                new EstLineRule { id = 12, description = "refinish", Type = EstLineRuleType.CONTAIN },
                new EstLineRule { id = 13, description = "hood", Type = EstLineRuleType.CONTAIN },
                new EstLineRule { id = 14, description = "fender", Type = EstLineRuleType.CONTAIN },
            };
            var tpls = new List<EstLineRuleTpl>
            {
                new EstLineRuleTpl { id = 1, desc = "Flex additive", and_list = "11,12" },
                new EstLineRuleTpl { id = 2, desc = "Adhesion promoter", or_list = "13,14" },
                new EstLineRuleTpl { id = 3, desc = "Refinish Bumper", or_list = "11" },
                new EstLineRuleTpl { id = 4, desc = "No trigger" },
            };

            Assert.Equal(new long[] { 1 }, CaseEstimate.RuleLinesToAdd(lines, tpls, rules).Select(t => t.id));
        }

        [Fact]
        public async Task InvoiceLinesOfTheCaseCountAsBoughtAndReceivedByStatus()
        {
            long env = server.NewCase("Ford", "Focus");
            async Task<long> Inv(string no, params WHInvoiceItem[] items)
            {
                var inv = new WHInvoice { envelope_id = env, vendor_id = 31, inv_no = no, type = 1, Items = items.ToList() };
                var resp = await DataReader.SaveInvoice(inv, 0, false);
                Assert.True(resp.inv_id > 0);
                return resp.inv_id;
            }
            WHInvoiceItem It(string desc, int qty, int item_type = 0) => new WHInvoiceItem { description = desc, oem_number = "OEM-" + desc, alt_num = "", comm = "", db_ref = 4, qty = qty, item_type = item_type };
            await Inv("F-1", It("MIRROR", 2), It("BRACKET", 1, (int)WHInvItemType.BackOrder));
            long ret = await Inv("F-2", It("LAMP", 1));
            Assert.True(await DataReader.SetInvoiceParam(new WHInvoiceParam { invoice_id = ret, param = InvoiceParamsName.STATUS, value = ((int)WHStatus.Returned).ToString() }, env));

            var data = await DataReader.ReadAddItems(env);
            var m = data.invoices.SelectMany(i => i.materials).ToDictionary(x => x.description);

            Assert.Equal((2.0, 2.0, 1), (m["MIRROR"].purchase, m["MIRROR"].recieved, m["MIRROR"].type));
            Assert.Equal((1.0, 0.0), (m["BRACKET"].purchase, m["BRACKET"].recieved));
            Assert.Equal((0.0, 0.0), (m["LAMP"].purchase, m["LAMP"].recieved));
            Assert.Equal("4", m["MIRROR"].db_reference);
            WHInvoiceItem back = m["MIRROR"];
            Assert.Equal("OEM-MIRROR", Assert.Single(back.oem_numbers).oem_num);
        }

        [Fact]
        public async Task PartsNoticeOfALineIsSavedAndReadBack()
        {
            long env = server.NewCase("Kia", "Rio");
            int dbref = await Line(env, 1, "E01", "HOOD", "PAN", "66400-H9");

            Assert.True(await DataReader.SetAddInfoParam(env, dbref, 0b1010));
            Assert.False(await DataReader.SetAddInfoParam(env, dbref + 50, 1));

            var data = await DataReader.ReadAddItems(env);
            Assert.Equal(0b1010, Assert.Single(data.dlist).parts_notyfy);
        }

        [Fact]
        public async Task PartsTraderDocumentsOfTheCaseFolderAreListed()
        {
            string folder = "PT-" + Guid.NewGuid().ToString("N");
            var p = new MultiPostSend();
            p.AddParam("action", "pt_procurement");
            p.AddParam("pt_folder_id", folder);
            p.AddParam("document", new JObject
            {
                ["ProcurementDocId"] = "Q1", ["ResponseDateTime"] = "2024-05-02T10:30:00", ["ProcurementDocType"] = "Quote",
                ["ProcurementStatusCode"] = "Answered", ["Supplier"] = new JObject { ["CompanyName"] = "City Auto Parts" },
                ["Parts"] = new JArray(new JObject { ["PartNumber"] = "52119-02", ["Description"] = "Bumper", ["Quantity"] = 1, ["Price"] = 210.5 }),
            }.ToString());
            Assert.Equal("ok", (string)JObject.Parse(await p.GetResp(DefaultData.Instance.URI + "/"))["status"]);

            var info = Assert.Single(await DataReader.GetPartsTraderInfoItems(folder));
            Assert.Equal(("Quote", "Answered", "City Auto Parts"), (info.ProcurementDocType, info.ProcurementStatusCode, info.Suplier.CompanyName));
            Assert.Equal(new DateTime(2024, 5, 2, 10, 30, 0), info.ResponseDateTime);
            Assert.Equal(("52119-02", 210.5m), (info.Parts[0].PartNumber, info.Parts[0].Price));
            Assert.Empty(await DataReader.GetPartsTraderInfoItems(""));
            Assert.Empty(await DataReader.GetPartsTraderInfoItems("PT-none"));
        }
    }
}
