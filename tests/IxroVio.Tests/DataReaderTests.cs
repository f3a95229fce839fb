using System.Linq;
using System.Threading.Tasks;
using IxroVio.Data;
using Xunit;

namespace IxroVio.Tests
{
    // The first commit's DataReader calls against the back-end stand-in (ServerFixture).
    [Collection("server")]
    public class DataReaderTests
    {
        private readonly ServerFixture server;

        public DataReaderTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task PingAnswersTrue()
        {
            Assert.True(await DataReader.Ping());
        }

        [Fact]
        public async Task EditedCaseIsReadBack()
        {
            long env = server.NewCase("Toyota", "Camry");
            var edit = new EditData();
            edit.SetField("vin", "4T1BF1FK5CU123456");
            edit.SetField("year", "2012");
            edit.SetField("fname", "Ann");
            edit.SetField("lname", "Lee");
            edit.SetField("claim", "CL-77");
            Assert.True(await DataReader.SaveEditData(env, edit));

            var read = await DataReader.GetOwnCaseData(env);
            Assert.Equal("4T1BF1FK5CU123456", read.ListFields["vin"]);
            Assert.Equal("2012", read.ListFields["year"]);
            Assert.Equal("Toyota", read.ListFields["make"]);
            Assert.Equal("Camry", read.ListFields["model"]);
            Assert.Equal("Ann", read.ListFields["fname"]);
            Assert.Equal("Lee", read.ListFields["lname"]);
            Assert.Equal("CL-77", read.ListFields["claim"]);
        }

        // CaseEditWindow fills its fields only when GetOwnCaseData gives some (Count > 0)
        [Fact]
        public async Task UnknownCaseGivesNoData()
        {
            Assert.Equal(0, (await DataReader.GetOwnCaseData(987654321)).Count);
        }

        // the start's zipped load of all estimate lines (get_all_details) parses a line saved on a case
        [Fact]
        public async Task SavedLineComesWithAllDetails()
        {
            long env = server.NewCase("Honda", "Civic");
            var line = new CustomDetail { envelope_id = env, line_description = "Bumper cover", part_type = "PAN", oem_part_number = "71101-TBA",
                mod_labor_ty = "LAB", labor_operation = "OP1", db_hours = 1.5, mod_lb_hours = 2, act_price = 120 };
            int dbref = await DataReader.SaveCustomDetail(line, false);
            Assert.True(dbref > 0);

            Assert.True(await DataReader.ReadAllDetail());
            var d = Assert.Single(DefaultData.Instance.all_details, i => i.envelope_id == env);
            Assert.Equal(dbref, d.db_reference);
            Assert.Equal("Bumper cover", d.line_description);
            Assert.Equal("71101-TBA", d.oem_number);
            Assert.Equal("LAB", d.labor_type);
            Assert.Equal(1.5m, d.db_hours);
            Assert.Equal(2m, d.mod_db_hours);
            Assert.Equal(120m, d.act_price);
        }

        // a status set through the case edit is a move in the status history the start loads
        [Fact]
        public async Task StatusMoveIsInHistory()
        {
            long env = server.NewCase("Ford", "Focus");
            var edit = new EditData();
            edit.SetField("wf_status", "3");
            edit.SetField("act_user", SessionInfo.Instance.user_id.ToString());
            Assert.True(await DataReader.SaveEditData(env, edit));

            Assert.True(await DataReader.ReadStatusHistory(30));
            var moves = DefaultData.Instance.h_stat.Where(h => h.envelope_id == env).OrderBy(h => h.start_datetime).ToList();
            Assert.Equal(2, moves.Count);
            Assert.Equal(1, moves[0].to_status_id);
            Assert.Equal(1, moves[1].from_status_id);
            Assert.Equal(3, moves[1].to_status_id);
            Assert.Equal(SessionInfo.Instance.user_id, moves[1].user_id);
        }
    }
}
