using System;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Data;
using IxroVio.Data.EventData;
using IxroVio.EvenManager;
using Xunit;

namespace IxroVio.Tests
{
    // The schedule's jobs through the data layer: a case scheduled in the shop (case params), taken off the
    // schedule, an away appointment read back for the map, and the delayed status move of an appointment.
    [Collection("server")]
    public class ScheduleTests
    {
        private readonly ServerFixture server;

        public ScheduleTests(ServerFixture server)
        {
            this.server = server;
        }

        // InShopSchFlow / Scheduling save: SetScheduleDur and SetScheduleDate, read back as the start loads case params
        [Fact]
        public async Task ScheduledCaseIsReadBack()
        {
            long env = server.NewCase("Honda", "Civic");
            var date = new DateTime(2031, 3, 14, 9, 30, 0);
            Assert.True(await DefaultData.SetScheduleDur(env, 45));
            Assert.True(await DefaultData.SetScheduleDate(env, date, 1));

            DefaultData.Instance.items_params.Clear();
            Assert.True(await DataReader.ReadAllCaseParam());
            Assert.True(DefaultData.Instance.GetIntParam(env, "sc_duration", out int minutes));
            Assert.Equal(45, minutes);
            Assert.True(DefaultData.Instance.GetCaseParam(env, "sc_pick_up_date", out string v));
            Assert.Equal(date, DateTime.Parse(v));
            Assert.False(DefaultData.Instance.GetCaseParam(env, "sc_drop_off_date", out _));
        }

        [Fact]
        public async Task UnscheduledCaseHasNoScheduleLeft()
        {
            long env = server.NewCase("Mazda", "3");
            await DefaultData.SetScheduleDur(env, 30);
            await DefaultData.SetScheduleDate(env, DateTime.Today.AddHours(10), 0);
            Assert.True(await DefaultData.UnscheduleCase(env));
            Assert.False(DefaultData.Instance.GetCaseParam(env, "sc_drop_off_date", out _));

            DefaultData.Instance.items_params.Clear();
            Assert.True(await DataReader.ReadAllCaseParam());
            Assert.False(DefaultData.Instance.GetCaseParam(env, "sc_drop_off_date", out _));
            Assert.False(DefaultData.Instance.GetIntParam(env, "sc_duration", out _));
        }

        // a param of a case the server does not have is refused
        [Fact]
        public async Task ParamOfUnknownCaseIsRefused()
        {
            Assert.False(await DataReader.SetCaseParam(987654, "sc_duration", "15"));
        }

        // AwaySchFlow saves an away appointment; the map (SMapFLow) reads the day's away appointments
        [Fact]
        public async Task AwayAppointmentIsOnItsDayOnly()
        {
            long env = server.NewCase("Kia", "Rio");
            var day = new DateTime(2032, 5, 20);
            Assert.True(await DataReader.SaveSchItemNew(new ScheduleItem
            {
                envelope_id = env, env_no = "RO-9", vehicle = "2019 Kia Rio", date = day.AddHours(11), duration = 60,
                lat = 28.54, lon = -81.38, address = "12 Main St, Orlando", sc_type = 1, assignees = "3,4",
            }));
            Assert.True(await DataReader.SaveSchItemNew(new ScheduleItem { envelope_id = env, date = day.AddHours(12), sc_type = 0 }));
            Assert.True(await DataReader.SaveSchItemNew(new ScheduleItem { envelope_id = env, date = day.AddDays(1).AddHours(8), sc_type = 1 }));

            var list = await DataReader.GetScheduleItems(day, day.AddHours(24), 1);
            var it = Assert.Single(list);
            Assert.Equal(env, it.envelope_id);
            Assert.Equal(day.AddHours(11), it.date);
            Assert.Equal(60, it.duration);
            Assert.Equal("12 Main St, Orlando", it.address);
            Assert.Equal(28.54, it.lat, 6);
            Assert.Equal(-81.38, it.lon, 6);
            Assert.Equal("3,4", it.assignees);

            var addr = await DataReader.GetLatLonAddr("12 Main St, Orlando");
            Assert.True(addr.Parsed);
            Assert.Equal(28.54, addr.lat, 6);
        }

        // confirming the appointment bucket moves the case through DelayManager, after WFSettings.ChangeDelay
        [Fact]
        public async Task DelayedStatusMoveReachesHistory()
        {
            long env = server.NewCase("Audi", "A4");
            DelayManager.Instance.AddEvent(new DelayChangeInfo { env_id = env, Status = 2, FStatus = 1 });
            DelayManager.Instance.AddEvent(new DelayChangeInfo { env_id = env, Status = 3, FStatus = 2 });

            var until = DateTime.Now.AddSeconds(20);
            var moves = Enumerable.Empty<StatUSHistory>().ToList();
            while (moves.Count < 3 && DateTime.Now < until)
            {
                await Task.Delay(300);
                await DataReader.ReadStatusHistory(30);
                moves = DefaultData.Instance.h_stat.Where(h => h.envelope_id == env).OrderBy(h => h.start_datetime).ToList();
            }
            Assert.Equal(3, moves.Count);
            Assert.Equal(new[] { 1, 2, 3 }, moves.Select(m => m.to_status_id));
        }

        // the role filter of the scheduling forms names roles as the status config does, else by UserRole
        [Fact]
        public void RoleNameComesFromStatusConfig()
        {
            var status = new StatusItem { status_id = 77 };
            status.view_list.Add(new StatRoleItem { role_id = 41, role_name = "Detailer" });
            StatusConfig.Instance.List.Add(status);
            try
            {
                Assert.Equal("Detailer", DefaultData.GetRoleName(41));
                Assert.Equal("ESTIMATOR", DefaultData.GetRoleName(8));
                Assert.Equal("99", DefaultData.GetRoleName(99));
            }
            finally
            {
                StatusConfig.Instance.List.Remove(status);
            }
        }
    }
}
