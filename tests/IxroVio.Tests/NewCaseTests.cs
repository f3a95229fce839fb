using System;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Data;
using Xunit;

namespace IxroVio.Tests
{
    // Creating a case (NewCaseCreateWindow.Save_Click) through the first commit's data layer: the case saved with
    // DataReader.AddNewCase, the cases read again (DataReader.UpdateCases) so that it is in DefaultData.items for the
    // board (and for the window's schedule date); the make, model and year found by VIN.
    [Collection("server")]
    public class NewCaseTests
    {
        private readonly ServerFixture server;

        public NewCaseTests(ServerFixture server)
        {
            this.server = server;
        }

        private static WFItem NewCase(string make, string model, string vin) => new WFItem
        {
            Year = 2019, Vin = vin, company_id = SessionInfo.Instance.company_id, Make = make, Model = model,
            plate = "7ABC123", OwnerName = "Mary", LNAme = "Stone", OwnerPhone = "5551234", Email = "mary@example.com",
            Zip = "90210", Addr = "1 Main St", claim = "CL-77", State = "CA", insurance_id = 3, global_found = true,
        };

        [Fact]
        public async Task CreatedCaseIsReadBackForTheBoardAndScheduled()
        {
            long env_id = await DataReader.AddNewCase(NewCase("Toyota", "Camry", "4T1BF1FK5CU000001"), false, 0);
            Assert.True(env_id > 0);

            Assert.True(await DataReader.UpdateCases());
            Assert.True(DefaultData.Instance.GetItem(env_id, out WFItem env));
            Assert.Equal(("Toyota", "Camry", 2019, "4T1BF1FK5CU000001"), (env.Make, env.Model, env.Year, env.Vin));
            Assert.Equal(("CL-77", 3, "Mary Stone", "5551234"), (env.claim, env.insurance_id, env.OwnerName, env.OwnerPhone));
            Assert.Equal(SessionInfo.Instance.user_id, env.owner_user);

        }

        [Fact]
        public async Task VehicleIsFoundByVinOfAKnownCase()
        {
            Assert.True(await DataReader.AddNewCase(NewCase("Mazda", "CX-5", "JM3KFBCM1L0000003"), false, 0) > 0);

            var veh = await DataReader.GetMitchellVehicle("jm3kfbcm1l0000003");
            Assert.Equal(("Mazda", "CX-5", 2019), (veh.Make, veh.Model, veh.Year));
            Assert.Equal("", (await DataReader.GetMitchellVehicle("00000000000000000")).Make);
        }

        // The second case window (CaseDetailWindowNEW) reads the case as the first does and shows it in CaseNewFlow,
        // whose comments are the case_comment param, read at the start: an old plain text is one comment, a new one is added to the list.
        [Fact]
        public async Task CaseCommentsAreSavedAndReadBackWhenTheCaseIsOpened()
        {
            long env_id = server.NewCase("Ford", "Focus");
            var comments = new CaseCommentItem("Old note");
            comments.AddItem("Hood ordered");
            Assert.True(await DataReader.SetCaseParam(env_id, "case_comment", comments.ToString()));
            Assert.True(await DataReader.ReadAllCaseParam());

            Assert.True(Assert.Single(await DataReader.ReadOneItem(env_id)).GetParam("case_comment", out string saved));
            Assert.Equal(new[] { "Old note", "Hood ordered" }, new CaseCommentItem(saved).Items.Select(i => i.text));
        }
    }
}
