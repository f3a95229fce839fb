using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Data.Reports;
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxroVio.Tests
{
    // The statistics area's jobs through the first commit's data layer: the work time marks (WorkTime,
    // AddWorkTimeItemWindow, PrintClass.GetHours), the buckets report (BucketStats), the staff report
    // (PersStats) and the Excel reports' rows (ExcelReports).
    [Collection("server")]
    public class StatisticsTests
    {
        private readonly ServerFixture server;

        public StatisticsTests(ServerFixture server)
        {
            this.server = server;
        }

        private static WorkTimeItem Mark(int user, DateTime at, int status) => new WorkTimeItem { user_id = user, date = at, status = status };

        [Fact]
        public async Task WorkTimeMarksComeBackByUserAndDay()
        {
            DateTime d1 = DateTime.Today.AddDays(-3), d2 = DateTime.Today.AddDays(-2);
            foreach (var m in new[] { Mark(601, d1.AddHours(8), 1), Mark(601, d1.AddHours(12), 2), Mark(601, d1.AddHours(12.5), 3), Mark(601, d1.AddHours(17), 4), Mark(601, d2.AddHours(9), 1), Mark(602, d2.AddHours(7), 1) })
                Assert.True(await DataReader.SaveWorkTime(m, 0, false));

            var marks = (await DataReader.GetStufTime(d1)).Where(i => i.user_id == 601).ToList();
            var days = PrintClass.GetHours(marks);

            Assert.Equal(2, days.Count);
            var first = days.Single(d => d[0].date.Date == d1);
            Assert.Equal(new[] { 1, 2, 3, 4 }, first.OrderBy(i => i.date).Select(i => i.status));
            Assert.Equal(d1.AddHours(12.5), first.Single(i => i.status == 3).date);
            Assert.Equal(9, Assert.Single(days.Single(d => d[0].date.Date == d2)).date.Hour);
        }

        [Fact]
        public async Task DeletedWorkTimeMarkIsGone()
        {
            DateTime day = DateTime.Today.AddDays(-5);
            Assert.True(await DataReader.SaveWorkTime(Mark(611, day.AddHours(8), 1), 0, false));
            var saved = Assert.Single(await DataReader.GetStufTime(day), i => i.user_id == 611);

            Assert.True(await DataReader.SaveWorkTime(saved, 0, true));
            Assert.DoesNotContain(await DataReader.GetStufTime(day), i => i.user_id == 611);
        }

        [Fact]
        public async Task BucketsReportHoldsTheCaseWithItsMoves()
        {
            long env = server.NewCase("Mazda", "CX-5");
            var item = Assert.Single(await DataReader.ReadOneItem(env));
            DefaultData.Instance.items.Add(item);
            Assert.True(await DefaultData.Instance.SetStatus(15, env, -1, ""));
            Assert.True(await DefaultData.Instance.SetStatus(17, env, -1, ""));

            var res = await DataReader.GetBSTats(15, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1));

            var byIns = res.Values.SelectMany(d => d).Single(kv => kv.Key.Envelope_id == env);
            Assert.Equal(17, byIns.Value.status);
            var moves = byIns.Value.List.OrderBy(h => h.start_datetime).Select(h => h.to_status_id).ToList();
            Assert.Equal(new[] { 15, 17 }, moves.Skip(moves.Count - 2));
            // a case never in the asked status is not in the report
            Assert.DoesNotContain((await DataReader.GetBSTats(16, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1))).Values.SelectMany(d => d.Keys), w => w.Envelope_id == env);
        }

        [Fact]
        public async Task StaffReportHasThePersonOnTheCase()
        {
            long env = server.NewCase("Subaru", "Outback");
            var item = Assert.Single(await DataReader.ReadOneItem(env));
            DefaultData.Instance.items.Add(item);
            var dan = new Persons { user_id = 621, name = "Dan Orr", type = 1 };
            DefaultData.Instance.estim.Add(dan);
            Assert.True(await DefaultData.Instance.SetPerson(dan, env));
            Assert.True(await DefaultData.Instance.SetStatus(3, env, -1, ""));

            var list = await DataReader.GetPersStat(7);

            var mine = Assert.Single(list, p => p.env_id == env && p.user_id == 621);
            Assert.Contains(mine.ListStatDuration, d => d.status_id == 3 && d.env_id == env);
        }

        [Fact]
        public async Task NotesReportHasOnlyCccUpdatesOfTheDates()
        {
            long env = server.NewCase("Toyota", "Camry");
            await DataReader.SetCaseNote(new CaseNotes { envelope_id = env, text = "ccc", f1 = "ccc_updated_lines_h=2.5;ccc_clines=Bumper#R&I@@", date = DateTime.Now });
            await DataReader.SetCaseNote(new CaseNotes { envelope_id = env, text = "plain", f1 = "", date = DateTime.Now });
            await DataReader.SetCaseNote(new CaseNotes { envelope_id = env, text = "old", f1 = "ccc_updated_lines_h=1", date = DateTime.Now.AddDays(-40) });

            var rows = (await DataReader.GetExclRep(2, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1))).Select(o => JObject.Parse(o.ToString()))
                .Where(j => (long)j["note"]["envelope_id"] == env).ToList();

            var row = Assert.Single(rows);
            Assert.Equal("ccc", (string)row["note"]["text"]);
            Assert.Equal("Toyota", (string)row["env"]["vehicle_make_desc"]);
        }

        [Fact]
        public async Task MessagesReportCountsTheCaseMessages()
        {
            long env = server.NewCase("Nissan", "Leaf");
            await DataReader.SendDialogMsg(env, "your car is ready", false);
            await DataReader.SendDialogMsg(env, "please pick it up", false);

            var rows = await DataReader.GetExclRep(5, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1));

            // each row as ExcelReports' messages report reads it
            var item = Assert.Single(rows.Select(o => JsonConvert.DeserializeObject<DMessagesReportItem>(o.ToString())), i => i.env_id == env);
            Assert.Equal("Nissan Leaf", item.vehicle);
            Assert.Equal((2, 0, 0), (item.sent_messages, item.auto_messages, item.customer_messages));
            Assert.Equal(DateTime.Today, item.date.Date);
        }

        [Fact]
        public async Task UnknownReportTypeGivesNoRows()
        {
            Assert.Empty(await DataReader.GetExclRep(9, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1)));
        }
    }
}
