using System;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Data;
using IxroVio.Data.Reports;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxroVio.Tests
{
    // The List and Metrics screens' jobs through the first commit's data layer: the case list's date filter
    // (FilterList's "Date created", FilterHelper), the not-paid list's case marks and payments (NotPaidListWindow,
    // NotPaidCaseRow), the case report of a status and its cost lines (CaseReportFlow, ReportHelper) and the cases
    // of the last days that its "All to Excel" writes.
    [Collection("server")]
    public class ListMetricsTests
    {
        private readonly ServerFixture server;

        public ListMetricsTests(ServerFixture server)
        {
            this.server = server;
        }

        // the case list: a case read from the server passes the date-created filter of a period around its creation only
        [Fact]
        public async Task DateCreatedFilterKeepsCasesOfThePeriod()
        {
            long env = server.NewCase("Toyota", "Camry");
            var item = Assert.Single(await DataReader.ReadOneItem(env));
            DateTime created = item.create_date;

            Assert.True(FilterHelper.CheckDateCreated(item, created.AddDays(-1), created.AddDays(1)));
            Assert.False(FilterHelper.CheckDateCreated(item, created.AddDays(1), created.AddDays(2)));
            Assert.False(FilterHelper.CheckDateCreated(item, created.AddDays(-2), created.AddDays(-1)));
        }

        // one end of the period limits on its side only; with no end at all the filter keeps nothing
        [Fact]
        public void DateCreatedFilterWithOneEndOrNone()
        {
            var item = new WFItem { create_date = new DateTime(2026, 5, 10) };

            Assert.True(FilterHelper.CheckDateCreated(item, new DateTime(2026, 5, 1), null));
            Assert.False(FilterHelper.CheckDateCreated(item, new DateTime(2026, 5, 11), null));
            Assert.True(FilterHelper.CheckDateCreated(item, null, new DateTime(2026, 5, 11)));
            Assert.False(FilterHelper.CheckDateCreated(item, null, new DateTime(2026, 5, 9)));
            Assert.False(FilterHelper.CheckDateCreated(item, null, null));
        }

        // the not-paid list: the marks that choose its lists (estimate paid, invoice not returned, same vehicle allowed)
        // and the payments that its row shows come back from the server as the case's params
        [Fact]
        public async Task NotPaidMarksAndPaymentsOfCaseComeBack()
        {
            long env = server.NewCase("Honda", "Pilot");
            var item = Assert.Single(await DataReader.ReadOneItem(env));
            Assert.True(await DataReader.SetCaseParam(env, "total_payment_amnt", "250.5"));
            Assert.True(await DataReader.SetCaseParam(env, "not_returned_inv", "true"));
            Assert.True(await DataReader.SetCaseParam(env, "allow_same", "true"));
            Assert.True(await DataReader.SetCaseParam(env, "estimate_paid", "false"));

            Assert.True(await DataReader.ReadAllCaseParam());

            Assert.True(item.GetDoubleParam("total_payment_amnt", out double paid));
            Assert.Equal(250.5, paid);
            Assert.True(item.GetBoolParam("not_returned_inv", out bool notReturned) && notReturned);
            Assert.True(item.GetBoolParam("allow_same", out bool allowed) && allowed);
            Assert.True(item.GetBoolParam("estimate_paid", out bool estPaid));
            Assert.False(estPaid);
        }

        // the case report of a status: the cases of the status created in the period, their estimate lines summed
        // into the report's lines (a line with a price and no part goes to "Other")
        [Fact]
        public async Task CaseReportSumsTheLinesOfTheStatusCases()
        {
            long env = server.NewCase("Volvo", "XC90");
            var edit = new EditData();
            edit.SetField("claim", "CL-7700");
            Assert.True(await DataReader.SaveEditData(env, edit));
            Assert.True(await DataReader.AddCCCEstNewLine(env, "CL-7700", "Bumper clips", 0, 2, 15, 0, 0) > 0);
            int status = Assert.Single(await DataReader.ReadOneItem(env)).Status;

            var items = await DataReader.GetReportItems(status, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1));
            var report = Assert.Single(items, i => i.envlope_id == env);
            Assert.DoesNotContain(await DataReader.GetReportItems(status + 1000, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1)), i => i.envlope_id == env);

            var other = ReportHelper.GetReportLines(new[] { report }.ToList()).SelectMany(d => d.Values).Single(l => l.Description == "Other" && l.Sales > 0);
            Assert.Equal(30, other.Sales);
        }

        // a part line's markup counts once in the parts' sales, and a paint material invoice without items is passed over
        [Fact]
        public void CaseReportCountsAPartMarkupOnceAndPassesOverAnEmptyPaintInvoice()
        {
            var report = new CaseReportItem(JObject.Parse("{\"est_system\":\"M\",\"estimate_lines\":[],\"labor_payrolls\":[],\"vendor_invoices\":[]}"));
            report.estimate_lines.Add(new DetailItem { line_description = "Hood", part_type = "PAN", labor_type = "", act_price = 10, qty = 1, part_dmsk_m = 5, unique_sequence = 1 });
            report.vendor_invoices.Add(new CaseReportInvoice { is_pm = true });

            var parts = ReportHelper.GetReportLines(new[] { report }.ToList())[0]["Other"];
            Assert.Equal(15, parts.Sales);
        }

        // the case report's "All to Excel": the cases of the last days come back with their vehicle and number
        [Fact]
        public async Task CasesOfTheLastDaysAreReadForTheExport()
        {
            long env = server.NewCase("Jeep", "Wrangler");
            Assert.True(await DataReader.ReadItemsWork(1900));
            var item = Assert.Single(DefaultData.Instance.workItems, i => i.Envelope_id == env);
            Assert.Equal("Jeep", item.Make);
        }
    }
}
