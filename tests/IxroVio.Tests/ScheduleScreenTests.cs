using System;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Data;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxroVio.Tests
{
    // The SCHEDULE screen's jobs through the data layer: the week and month view (SWFlow) show the loaded cases'
    // in-shop appointments by day, a case scheduled or unscheduled moves in or out of its day, a new case started
    // from a time lands on it, the grid (GridViewFlow) chooses the cases in repair, and the map's address search.
    [Collection("server")]
    public class ScheduleScreenTests
    {
        private readonly ServerFixture server;

        public ScheduleScreenTests(ServerFixture server)
        {
            this.server = server;
        }

        // the case as the board has it (ReadOneItem into the cache) with its params as the start reads them
        private static async Task<WFItem> Load(long env)
        {
            var item = Assert.Single(await DataReader.ReadOneItem(env));
            DefaultData.Instance.SetOneItem(item);
            DefaultData.Instance.items_params.Clear();
            Assert.True(await DataReader.ReadAllCaseParam());
            return item;
        }

        // SWFlow's week (a column a day) and month: a day's appointments, drop-off and pick-up, with their duration
        [Fact]
        public async Task WeekShowsEachDaysAppointments()
        {
            long a = server.NewCase("Toyota", "Camry"), b = server.NewCase("Nissan", "Altima");
            var day = new DateTime(2033, 4, 12);
            Assert.True(await DefaultData.SetScheduleDur(a, 60));
            Assert.True(await DefaultData.SetScheduleDate(a, day.AddHours(15), 0));
            Assert.True(await DefaultData.SetScheduleDate(b, day.AddHours(9), 1));
            Assert.True(await DefaultData.SetScheduleDate(b, day.AddDays(1), 0));
            await Load(a);
            await Load(b);

            var today = DefaultData.Instance.GetInShopSchedule(day, day.AddDays(1));
            Assert.Equal(new[] { b, a }, today.Select(i => i.envelope_id));
            Assert.Equal(new[] { 1, 0 }, today.Select(i => i.type));
            Assert.Equal(60, today[1].duration);
            Assert.Equal("Camry", today[1].vehicle.Split(' ').Last());

            var month = DefaultData.Instance.GetInShopSchedule(new DateTime(2033, 4, 1), new DateTime(2033, 5, 1));
            Assert.Equal(3, month.Count(i => i.envelope_id == a || i.envelope_id == b));
        }

        // SItem's Unschedule and a TimeItem drop (SetScheduleDate): the case leaves its day and comes to the new one
        [Fact]
        public async Task UnscheduledCaseLeavesItsDayAndMovedCaseComesToTheNewOne()
        {
            long env = server.NewCase("Mazda", "CX-5");
            var day = new DateTime(2033, 6, 7);
            Assert.True(await DefaultData.SetScheduleDate(env, day.AddHours(10), 0));
            await Load(env);
            Assert.Contains(DefaultData.Instance.GetInShopSchedule(day, day.AddDays(1)), i => i.envelope_id == env);

            Assert.True(await DefaultData.UnscheduleCase(env));
            await Load(env);
            Assert.DoesNotContain(DefaultData.Instance.GetInShopSchedule(day, day.AddDays(1)), i => i.envelope_id == env);

            Assert.True(await DefaultData.SetScheduleDate(env, day.AddDays(2).AddHours(8), 0));
            await Load(env);
            var moved = Assert.Single(DefaultData.Instance.GetInShopSchedule(day, day.AddDays(7)), i => i.envelope_id == env);
            Assert.Equal(day.AddDays(2).AddHours(8), moved.date);
        }

        // NewCaseCreateWindow from a SColumn day or a TimeItem time: the new case, read in by UpdateCases, is scheduled there
        [Fact]
        public async Task NewCaseFromATimeIsOnThatTime()
        {
            long env = server.NewCase("Subaru", "Outback");
            var time = new DateTime(2033, 8, 3, 13, 30, 0);
            await DataReader.UpdateCases();
            Assert.True(DefaultData.Instance.GetItem(env, out _, false, false));
            Assert.True(await DefaultData.SetScheduleDur(env, 90));
            Assert.True(await DefaultData.SetScheduleDate(env, time, 0));

            var it = Assert.Single(DefaultData.Instance.GetInShopSchedule(time.Date, time.Date.AddDays(1)), i => i.envelope_id == env);
            Assert.Equal(time, it.date);
            Assert.Equal(90, it.duration);
        }

        // GridViewFlow's default filters (SetDfltFilter) on a case's fields (GridClasses.GetFields): a case in repair is
        // chosen and a registered one is not; its time block is red once its ECD is past, green while 2+ days off
        [Fact]
        public void GridChoosesCasesInRepairAndColorsTheirECD()
        {
            var choose = new ChooseFilter();
            foreach (int status in new[] { 15, 17, 18, 0 })
                choose.AndList.Add(new NumFIlter("Status", status, GridFilterType.NOT_EQUALLY, null));
            var late = new ColorFilter("#FFE02525");
            late.AddFilter(new DateFilter("item_ecd_date", DateTime.Today, GridFilterType.LESS, null), FilterState.OR);
            var ahead = new ColorFilter("#FF63F51F");
            ahead.AddFilter(new DateFilter("item_ecd_date", DateTime.Today, GridFilterType.MORE_THEN, 2), FilterState.OR);

            var inRepair = GridClasses.GetFields(new JObject { ["Status"] = (int)WFStatus.Body, ["item_ecd_date"] = DateTime.Today.AddDays(-1) });
            Assert.True(choose.CheckFilters(inRepair));
            Assert.True(late.CheckFilters(inRepair));
            Assert.False(ahead.CheckFilters(inRepair));

            var registered = GridClasses.GetFields(new JObject { ["Status"] = 0, ["item_ecd_date"] = DateTime.Today.AddDays(5) });
            Assert.False(choose.CheckFilters(registered));
            Assert.True(ahead.CheckFilters(registered));
            Assert.False(late.CheckFilters(registered));
        }

        // the grid's text filters (AddFilterSet): "contains" chooses a case whose field holds the text, "not contains" the others
        [Fact]
        public void GridTextFilterChoosesCasesWhoseFieldHoldsTheText()
        {
            var toyota = GridClasses.GetFields(new JObject { ["Make"] = "Toyota" });
            var contains = new ChooseFilter();
            contains.AndList.Add(new StrFIlter("Make", "toy", GridFilterType.CONTAIN));
            var notContains = new ChooseFilter();
            notContains.AndList.Add(new StrFIlter("Make", "toy", GridFilterType.NOT_CONTAIN));

            Assert.True(contains.CheckFilters(toyota));
            Assert.False(notContains.CheckFilters(toyota));
        }

        // SMapFLow's address search: an address the server cannot place is not parsed (the map keeps its place)
        [Fact]
        public async Task UnknownAddressIsNotPlaced()
        {
            var go = await DataReader.GetLatLonAddr("nowhere street 0");
            Assert.False(go.Parsed);
        }
    }
}
