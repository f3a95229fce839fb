using System.Linq;
using System.Threading.Tasks;
using IxroVio.Data;
using Xunit;

namespace IxroVio.Tests
{
    // The case mini forms' jobs through the first commit's data layer: a case's params (EditParamsWindow,
    // FrozenLaborAssign, CaseEditWindow's previous payment), the case edit (CaseEditWindow) and the line
    // params and hours (AssignPerson, AssignLaborItem, CustomHoursWindow, SetPaidLineWindow).
    [Collection("server")]
    public class CaseTests
    {
        private readonly ServerFixture server;

        public CaseTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task CaseParamIsSavedReadBackAndDeleted()
        {
            long env = server.NewCase("Mazda", "3");

            Assert.True(await DataReader.SetCaseParam(env, "prev_pay", "150"));
            Assert.True(await DataReader.SetCaseParam(env, "prev_pay", "175"));
            Assert.True(await DataReader.ReadAllCaseParam());
            Assert.True(DefaultData.Instance.GetCaseParam(env, "prev_pay", out string v));
            Assert.Equal("175", v);
            Assert.Single(DefaultData.Instance.GetWFitemParam(env), p => p.param == "prev_pay");

            Assert.True(await DataReader.DeleteCaseParam(env, "prev_pay"));
            DefaultData.Instance.DeleteCaseParam(env, "prev_pay");
            Assert.False(DefaultData.Instance.GetCaseParam(env, "prev_pay", out _));
            Assert.True(await DataReader.ReadAllCaseParam());
            Assert.False(DefaultData.Instance.GetCaseParam(env, "prev_pay", out _));
        }

        [Fact]
        public async Task ParamOfUnknownCaseIsRefused()
        {
            Assert.False(await DataReader.SetCaseParam(987654321, "labor_frozen_assign", "1:LAB"));
            Assert.False(await DataReader.DeleteCaseParam(987654321, "labor_frozen_assign"));
        }

        [Fact]
        public async Task CaseEditReachesServerAndCache()
        {
            long env = server.NewCase("Toyota", "Corolla");
            var item = Assert.Single(await DataReader.ReadOneItem(env));
            item.OwnerName = "John Smith";
            DefaultData.Instance.items.Add(item);
            var edit = new EditData();
            edit.SetField("make", "Lexus");
            edit.SetField("year", "2019");
            edit.SetField("lname", "Doe");

            Assert.True(await DataReader.SaveEditData(env, edit));
            DefaultData.Instance.SaveEditData(env, edit);

            Assert.Equal(("Lexus", 2019, "John Doe"), (item.Make, item.Year, item.OwnerName));
            Assert.Equal("Lexus", Assert.Single(await DataReader.ReadOneItem(env)).Make);

            var first = new EditData();
            first.SetField("fname", "Jim");
            first.SetField("year", "20x9");
            DefaultData.Instance.SaveEditData(env, first);
            Assert.Equal(("Jim Doe", 2019), (item.OwnerName, item.Year));
        }

        [Fact]
        public void LineParamIsReplacedAndDeletedOnlyForItsLine()
        {
            var data = DefaultData.Instance;
            data.SetDetParam(4242, 7, "custom_hours", "1.50");
            data.SetDetParam(4242, 7, "custom_hours", "2.00");
            data.SetDetParam(4242, 8, "custom_hours", "3.00");
            data.SetDetParam(4242, 7, "line_paid", "10.00");

            Assert.Equal("2.00", Assert.Single(data.details_params, p => p.envelope_id == 4242 && p.db_reference == 7 && p.param == "custom_hours").value);

            data.DeleteDetParam(4242, 7, "custom_hours");
            Assert.Equal(new[] { (7, "line_paid"), (8, "custom_hours") },
                data.details_params.Where(p => p.envelope_id == 4242).Select(p => (p.db_reference, p.param)).OrderBy(p => p.db_reference));
        }

        [Fact]
        public async Task HoursOfMissingLineAreNotSet()
        {
            long env = server.NewCase("Nissan", "Leaf");
            var res = await DataReader.SetLineHour(env, 99, 2.5, false);
            Assert.False(res.Key);
            Assert.Equal("", res.Value);
        }
    }
}
