using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Data;
using IxroVio.Data.EMS;
using IxroVio.Data.PAYROLL;
using Xunit;

namespace IxroVio.Tests
{
    // The payroll screen's jobs through the data layer: the users' payrolls of a period with the lines' details that
    // the rows and the comparison show (PayRollFlow.Load, RollFlowRow, ComparePayRoll), a roll added (PayRollWindow),
    // the vehicle column of the Excel export, the payments received and not yet in QuickBooks (QBPayPalPayments), and
    // the labor rates of a BMS estimate (BMSdata).
    [Collection("server")]
    public class PayrollScreenTests
    {
        private readonly ServerFixture server;

        public PayrollScreenTests(ServerFixture server)
        {
            this.server = server;
        }

        private static async Task<PayRollItem> Save(int user, DateTime date, double hours, params int[] dbrefs)
        {
            var item = new PayRollItem { user_id = user, date = date, hours = hours, rate = 20, amnt = hours * 20, labor_type = "LAB" };
            item.Details.AddRange(dbrefs.Select(d => new PayRollDetail { db_reference = d, hours = (decimal)hours / dbrefs.Length, line_description = "line " + d, labor_type = "LAB" }));
            Assert.True(await DataReader.SavePayRollItem(item) > 0);
            return item;
        }

        [Fact]
        public async Task PayrollsOfThePeriodComeWithTheirLinesDetailsAndTakeTheWholeLastDay()
        {
            var inside = await Save(9401, DateTime.Today.AddDays(-3).AddHours(9), 3, 11, 12);
            var lastDay = await Save(9401, DateTime.Today.AddHours(17), 1, 13);
            var before = await Save(9401, DateTime.Today.AddDays(-20), 2, 14);

            // PayRollFlow's default period: the last seven days up to today's date
            var list = (await DataReader.GetPayRollItems(DateTime.Today.AddDays(-6), DateTime.Today)).Where(i => i.user_id == 9401).ToList();
            Assert.Equal(new[] { inside.id, lastDay.id }, list.Select(i => i.id).OrderBy(i => i));
            var read = list.Single(i => i.id == inside.id);
            Assert.Equal((3.0, 60.0, "LAB"), (read.hours, read.amnt, read.labor_type));
            Assert.Equal(new[] { 11, 12 }, read.Details.Select(d => d.db_reference).OrderBy(d => d));
            Assert.All(read.Details, d => Assert.Equal(1.5m, d.hours));
        }

        [Fact]
        public async Task RollIsSavedAndSavedAgainUnderItsId()
        {
            var roll = new PayRoll { ro_num = "RO-77", comment = "Weekend work", date_create = DateTime.Today };
            roll.List.Add(new PayRollItem { user_id = 9411, hours = 2, rate = 25, amnt = 50, labor_type = "LAB" });
            int id = await DataReader.SavePayRoll(roll);
            Assert.True(id > 0);

            roll.roll_id = id;
            roll.comment = "Weekend work, checked";
            Assert.Equal(id, await DataReader.SavePayRoll(roll));
            Assert.True(await DataReader.SavePayRoll(new PayRoll()) > id);
        }

        [Fact]
        public async Task ExcelVehicleColumnIsTheLoadedCasesCarAndEmptyForOthers()
        {
            long env = server.NewCase("Subaru", "Outback");
            DefaultData.Instance.SetOneItem(Assert.Single(await DataReader.ReadOneItem(env)));
            Assert.Contains("Outback", DefaultData.Instance.GetCar(env));
            Assert.Equal("", DefaultData.Instance.GetCar(987654321));
        }

        [Fact]
        public async Task PaymentsNotInQuickBooksAreListedUntilMarkedSynced()
        {
            long env = server.NewCase("Toyota", "Prius");
            var paid = new EstCasePayment { envelope_id = env, amnt = 120.5, name = "PayPal 5X1", type = "paypal", date = DateTime.Today };
            paid.SetValue("not_qb", "true");
            Assert.True(await DataReader.SavePaymentItem(paid) > 0);
            var inQb = new EstCasePayment { envelope_id = env, amnt = 80, name = "Check 1001", type = "check", date = DateTime.Today };
            inQb.SetValue("not_qb", "false");
            Assert.True(await DataReader.SavePaymentItem(inQb) > 0);

            var list = (await DataReader.GetNotQBEstPayments()).Where(p => p.envelope_id == env).ToList();
            var read = Assert.Single(list);
            Assert.Equal((paid.id, 120.5, "PayPal 5X1"), (read.id, read.amnt, read.name));
            Assert.True(read.GetBoolData("not_qb", out bool notQb) && notQb);

            // QBPayPalPayments.Sync_Click after QuickBooks took the payment
            read.SetValue("not_qb", "false");
            await DataReader.SavePaymentItem(read);
            Assert.DoesNotContain(await DataReader.GetNotQBEstPayments(), p => p.id == paid.id);
        }

        [Fact]
        public void BmsLaborRatesAreAmountPerHourAndZeroWithoutHours()
        {
            var bms = new BMSdata();
            bms.LaborTotalsInfo.Add(new TotalInfo { TotalType = "LAB", TotalTypeDesc = "Body", TotalAmt = 520m, TotalHours = 8m });
            bms.LaborTotalsInfo.Add(new TotalInfo { TotalType = "LAR", TotalTypeDesc = "Refinish", TotalAmt = 100m, TotalHours = 3m });
            bms.LaborTotalsInfo.Add(new TotalInfo { TotalType = "LAM", TotalTypeDesc = "Mechanical", TotalAmt = 50m, TotalHours = 0m });

            var lp = bms.GetLabPayment();
            Assert.Equal(11, lp.List.Count);
            Assert.Equal(("LAB", "Body", 65.0), (lp.List[0].LaborType, lp.List[0].LaborDesc, lp.List[0].LaborRate));
            Assert.Equal(33.33, lp.List[1].LaborRate);
            Assert.Equal(("LAM", 0.0), (lp.List[2].LaborType, lp.List[2].LaborRate));
            Assert.Equal(("", 0.0), (lp.List[3].LaborType, lp.List[3].LaborRate));
        }
    }
}
