using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Data;
using IxroVio.Data.PAYROLL;
using Xunit;

namespace IxroVio.Tests
{
    // The payroll screens' jobs through the data layer: the employee insurance kept per user
    // (ProcessUserPayrollsWindow, UserPayStatFlow), the reports sent (SendReportWindow, PayRollReportsSentWindow),
    // the negative balances (PayRollFlow's "old negative"), the payroll still to make from the estimate lines
    // assigned on the board, the overpaid check before paying a line, and a status's payment percent.
    [Collection("server")]
    public class PayrollTests
    {
        private readonly ServerFixture server;

        public PayrollTests(ServerFixture server)
        {
            this.server = server;
        }

        private static async Task<PayRollItem> Save(int user, int type, int status, double hours, double rate, string labor = "LAB", long env = 0, DateTime? date = null)
        {
            var item = new PayRollItem { user_id = user, type = type, status = status, hours = hours, rate = rate, amnt = hours * rate, labor_type = labor, envelope_id = env, date = date ?? DateTime.Now };
            Assert.True(await DataReader.SavePayRollItem(item) > 0);
            return item;
        }

        [Fact]
        public async Task InsuranceKeptIsAddedUpPerUserLeavingOutDeletedLinesAndOtherTypes()
        {
            await Save(9301, 1, 2, 1.5, 20);
            await Save(9301, 1, 2, 1, 20);
            await Save(9302, 1, 2, 1, 15);
            await Save(9301, 0, 2, 5, 20);
            var deleted = await Save(9301, 1, 2, 4, 20);
            deleted.status = (int)PayRollType.DELETED;
            await DataReader.SavePayRollItem(deleted);

            var ins = await DataReader.GetUsersInsurance(1);
            Assert.Equal(50, ins[9301]);
            Assert.Equal(15, ins[9302]);
            Assert.Equal(100, (await DataReader.GetUsersInsurance(0))[9301]);
        }

        [Fact]
        public async Task SentReportsAreListedForTheirUserAndDays()
        {
            var lines = new List<PayRollItem> { new PayRollItem { id = 1, user_id = 9311, hours = 3, amnt = 60, rate = 20 }, new PayRollItem { id = 2, user_id = 9311, hours = 1, amnt = 20, rate = 20 } };
            Assert.True(await DataReader.SendPayReports(new Dictionary<int, List<PayRollItem>> { [9311] = lines }));

            var rep = Assert.Single(await DataReader.GetSentReport(9311, DateTime.Today, DateTime.Today));
            Assert.Equal(9311, rep.user_id);
            Assert.Equal((4, 80), (rep.GetHours(), rep.GetTotal()));
            Assert.Empty(await DataReader.GetSentReport(9312, DateTime.Today, DateTime.Today));
            Assert.Empty(await DataReader.GetSentReport(9311, DateTime.Today.AddDays(-3), DateTime.Today.AddDays(-1)));
        }

        [Fact]
        public async Task OnlyNegativeBalancesComeBackAsNegativeLinesOfToday()
        {
            long env = server.NewCase("Kia", "Rio");
            await Save(9321, 0, 2, 2, 20, "LAB", env);
            await Save(9321, 0, 0, -5, 20, "LAB", env, new DateTime(2023, 5, 2));
            await Save(9321, 0, 2, 3, 20, "LAR", env);
            await Save(9321, 1, 2, -9, 20, "LAB", env);

            var all = (await DataReader.GetUserPayrolls(false)).Where(i => i.user_id == 9321).ToList();
            Assert.Equal(2, all.Count);
            var neg = Assert.Single((await DataReader.GetUserPayrolls(true)).Where(i => i.user_id == 9321));
            Assert.Equal((env, "LAB", -3.0, -60.0), (neg.envelope_id, neg.labor_type, neg.hours, neg.amnt));

            var line = Assert.Single(DefaultData.Instance.GetOldNegativePayrolls(all));
            Assert.Equal((3, 9321, env, -3.0, DateTime.Today), (line.status, line.user_id, line.envelope_id, line.hours, line.date));
        }

        [Fact]
        public async Task PayrollToMakeIsTheAssignedHoursLessTheSavedLinesAndPayingPastThemIsOverpaid()
        {
            long env = server.NewCase("Mazda", "3");
            var item = Assert.Single(await DataReader.ReadOneItem(env));
            var data = DefaultData.Instance;
            data.items.Add(item);
            void Line(int dbref, decimal hours, decimal labor_amount, int user)
            {
                data.all_details.Add(new DetailItem { envelope_id = env, db_reference = dbref, labor_type = "LAB", db_hours = hours, labor_amount = labor_amount, line_description = "line " + dbref });
                data.details_params.Add(new DetailItemParam { envelope_id = env, db_reference = dbref, param = "assigned_user", value = user.ToString() });
            }
            Line(1, 4, 100, 9331);
            Line(2, 2, 50, 9331);
            Line(3, 3, 0, 9332);
            data.SetUserParams(new UsersParam { user_id = 9331, param = "rate", value = "20" });
            await Save(9331, 0, (int)PayRollType.WORKED_PAID, 1.5, 20, "LAB", env);

            var made = Assert.Single(data.GetEstimatePayRollItems().Where(i => i.envelope_id == env));
            Assert.Equal((9331, 4.5, 20.0, 90.0, (int)PayRollType.NEW), (made.user_id, made.hours, made.rate, made.amnt, made.status));
            Assert.Equal(2, made.Details.Count);

            Assert.False(data.CheckOverPaid(env, 9331, "lab", 4.5, out double amount, out double rest));
            Assert.Equal((6.0, 6.0), (amount, rest));
            Assert.True(data.CheckOverPaid(env, 9331, "LAB", 5, out amount, out rest));
            Assert.Equal(6.5, rest);
        }

        [Fact]
        public async Task PayrollsOfTheDaysTakeTheWholeLastDayAndLeaveDeletedOut()
        {
            var inside = await Save(9341, 0, 0, 1, 10, date: new DateTime(2023, 2, 14, 15, 0, 0));
            var after = await Save(9341, 0, 0, 1, 10, date: new DateTime(2023, 2, 15, 8, 0, 0));
            var deleted = await Save(9341, 0, (int)PayRollType.DELETED, 1, 10, date: new DateTime(2023, 2, 13));

            var list = DefaultData.Instance.GetPayrolls(new DateTime(2023, 2, 10), new DateTime(2023, 2, 14)).Where(i => i.user_id == 9341).ToList();
            Assert.Equal(new[] { inside.id }, list.Select(i => i.id));
        }

        [Fact]
        public void PaymentPercentOfAStatusIsFoundOnlyWhenItIsANumber()
        {
            var config = StatusConfig.Instance;
            config.Params.Add(new StatusParams { status_id = 9351, param = "payment", value = "60" });
            config.Params.Add(new StatusParams { status_id = 9352, param = "payment", value = "sixty" });

            Assert.Equal(60.0, (double)config.GetParam(9351, "payment", ParamType.DOUBLE, out bool found));
            Assert.True(found);
            config.GetParam(9352, "payment", ParamType.DOUBLE, out found);
            Assert.False(found);
            config.GetParam(9353, "payment", ParamType.DOUBLE, out found);
            Assert.False(found);
        }
    }
}
