using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Connection;
using IxroVio.Data;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using Xunit;
using PartStatus = IxroVio.Forms.WHouse.miniForms.unscheduledForm.PartStatus;

namespace IxroVio.Tests
{
    // The warehouse screen's jobs (WHFlow's tabs, ToolsPage's WHAddWindow) through the data layer: parts of the
    // shop's cases by state (WPartFlow, NewCasePartRow), parts added by number (AddParts) and their cases
    // (GetItemsByIds), the store places (AddEditStorePlace, read with the conf), store materials (MaterialFlow,
    // WHMaterialWindow, WHMaterialRow) and the RO list (ROListFlow).
    [Collection("server")]
    public class WHScreenTests
    {
        private readonly ServerFixture server;

        public WHScreenTests(ServerFixture server)
        {
            this.server = server;
        }

        private static async Task<WHPart> SavedPart(long env, string oem, int type)
        {
            var part = new WHPart { envelope_id = env, oem_number = oem, line_description = "Part " + oem, inv_no = "", comment = "", type = type };
            part.id = await DataReader.SavePart(part);
            Assert.True(part.id > 0);
            return part;
        }

        // the store places of the company's conf (mob_readconf) as ReadConf parses them (ReadConf itself also reads
        // the users, whose class names WPF types and cannot load here)
        private static async Task<List<EstStorePlace>> ConfStorePlaces()
        {
            var p = new MultiPostSend();
            p.AddParam("action", "mob_readconf");
            var res = JObject.Parse(await p.GetResp(DefaultData.Instance.URI + "/"));
            return res["result"]["store_places"].Select(j => new EstStorePlace(j)).ToList();
        }

        [Fact]
        public async Task PartsTabPutsEachStoredPartInTheColumnOfItsState()
        {
            // WPartFlow: a column per PartColumns state, holding the parts whose GetStatus is that state
            var free = await SavedPart(0, "PT-FREE", (int)WHPartType.AVAIL);
            var reserved = await SavedPart(0, "PT-RES", (int)WHPartType.AVAIL_USED);
            var bound = await SavedPart(89001, "PT-BOUND", (int)WHPartType.AVAIL);
            Assert.True(await DataReader.ReadPartsWH());

            string Column(WHPart p) => PartColumns.INS.List.Single(c => c.status_id == DefaultData.Instance.parts_list.Single(i => i.id == p.id).GetStatus()).Name;
            Assert.Equal("RECEIVED", Column(free));
            Assert.Equal("SCHEDULED", Column(reserved));
            // an available part bound to a case counts as received for that case
            Assert.Equal("RECEIVED(BINDED)", Column(bound));
        }

        [Fact]
        public async Task CasePartGetsItsNoteAndIsInstalled()
        {
            // NewCasePartRow: ParNoteWindow saves the part's note; INSTLBtns saves it as installed (type 3)
            var part = await SavedPart(89002, "NP-1", (int)WHPartType.AVAIL);
            part.comment = "left door, check paint code";
            part.type = 3;
            Assert.Equal(part.id, await DataReader.SavePart(part));
            DefaultData.Instance.SavePart(part);
            Assert.Same(part, DefaultData.Instance.parts_list.Single(i => i.id == part.id));

            Assert.True(await DataReader.ReadPartsWH());
            var read = DefaultData.Instance.parts_list.Single(i => i.id == part.id);
            Assert.Equal("left door, check paint code", read.comment);
            Assert.Equal(PartStatus.installed, read.GetStatus());
        }

        [Fact]
        public async Task PartAddedByNumberIsStoredBoundToItsCase()
        {
            // AddParts (WHAddWindow, AddPartsWindow): the number's case is read (GetItemsByIds), AddPart stores the part
            long env = server.NewCase("Mazda", "CX-5");
            var cases = await DataReader.GetItemsByIds(new List<long> { env, env, 0 });
            Assert.Equal(env, Assert.Single(cases).Envelope_id);

            Assert.True(await DataReader.AddPart("AP-77", "Bumper cover", env, 1));
            Assert.True(await DataReader.ReadPartsWH());
            var part = Assert.Single(DefaultData.Instance.parts_list, p => p.oem_number == "AP-77");
            Assert.Equal((env, "Bumper cover"), (part.envelope_id, part.line_description));
            Assert.Equal(PartStatus.hold, part.GetStatus());
        }

        [Fact]
        public async Task StorePlacesAreSavedEditedAndReadWithTheConf()
        {
            // AddEditStorePlace: a main place and a place in it; an edit keeps the id
            var shelf = new EstStorePlace { description = "Shelf A" };
            shelf.id = await DataReader.SaveStorePlace(shelf);
            Assert.True(shelf.id > 0);
            var box = new EstStorePlace { description = "Box 1", parrent = shelf.id };
            box.id = await DataReader.SaveStorePlace(box);
            box.description = "Box 1 (top)";
            Assert.Equal(box.id, await DataReader.SaveStorePlace(box));

            DefaultData.Instance.StorePlaces = await ConfStorePlaces();
            Assert.True(DefaultData.Instance.StorePlaces.Single(p => p.id == shelf.id).IsMain);
            Assert.Equal(shelf.id, DefaultData.Instance.StorePlaces.Single(p => p.id == box.id).parrent);
            Assert.Equal("Box 1 (top)", DefaultData.GetStorePlaceName(box.id));
        }

        [Fact]
        public async Task StorePlaceWithoutDescriptionOrInUnknownPlaceIsRefused()
        {
            Assert.Equal(0, await DataReader.SaveStorePlace(new EstStorePlace { description = "  " }));
            Assert.Equal(0, await DataReader.SaveStorePlace(new EstStorePlace { description = "Bin", parrent = 987654 }));
        }

        [Fact]
        public async Task StoreMaterialIsListedWithItsPlaceAndDeleted()
        {
            // MaterialFlow(false) lists the store's parts (IS_PART) with their places; WHMaterialRow deletes one
            var item = new WHMaterialItem { description = "Clip kit", ref_num = "CK-9", qty = 12, measure_type = (WHItemMeasureType)0 };
            item.SetValue(WHMaterialItemVars.IS_PART, "true");
            item.SetValue(WHMaterialItemVars.STORE_IN, "3,5");
            item.id = await DataReader.SaveWHMaterials(item, true);
            Assert.True(item.id > 0);

            var read = Assert.Single(await DataReader.GetWHMaterials(true), m => m.id == item.id);
            Assert.True(read.GetBoolData(WHMaterialItemVars.IS_PART, out bool is_part) && is_part);
            Assert.True(read.GetStringData(WHMaterialItemVars.STORE_IN, out string store));
            Assert.Contains("5", store.Split(','));
            Assert.Contains(DefaultData.Instance.wh_materials, m => m.id == item.id);
            Assert.DoesNotContain(await DataReader.GetWHMaterials(false), m => m.id == item.id);

            await DataReader.SaveWHMaterials(item, true, true);
            DefaultData.Instance.DelWhParts(item);
            Assert.DoesNotContain(DefaultData.Instance.wh_materials, m => m.id == item.id);
            Assert.DoesNotContain(await DataReader.GetWHMaterials(true), m => m.id == item.id);
        }

        [Fact]
        public async Task ROListGroupsTheStatusROsByEstimatorWithTheirRONumber()
        {
            // ROListFlow.Load_Click: the ROs of the status within the dates, grouped by estimator (ReportHelper)
            long env = server.NewCase("Kia", "Soul");
            DefaultData.Instance.users.Add(new Persons { user_id = 731, name = "Eve Moss" });
            Assert.True(await DataReader.SetCaseParam(env, "est_list", "731"));
            Assert.True(await DataReader.SetCaseParam(env, "env_no", "RO-731"));
            int status = Assert.Single(await DataReader.ReadOneItem(env)).Status;

            var list = await DataReader.GetReportItems(status, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1));
            var groups = ReportHelper.GetEstReports(list);
            var ro = Assert.Single(groups["Eve Moss"]);
            Assert.Equal(("RO-731", env), (ro.GetCaseRo(), ro.envlope_id));
        }

        [Fact]
        public async Task ROListClosedAndNotCompleteChoices()
        {
            // ROListFlow's CLOSED (-10) and NOT COMPLETE (-20: closed in a status that is not a complete one)
            long open = server.NewCase("Fiat", "500");
            long closed = server.NewCase("Fiat", "Panda");
            long done = server.NewCase("Fiat", "Tipo");
            foreach (long env in new[] { closed, done })
                Assert.True(await DataReader.SetCaseClosed(env, DateTime.Now.GetUnixTime().ToString(), "true"));
            var edit = new EditData();
            edit.SetField("wf_status", "4");
            Assert.True(await DataReader.SaveEditData(done, edit));
            DateTime from = DateTime.Today.AddDays(-1), to = DateTime.Today.AddDays(1);

            var all_closed = (await DataReader.GetReportItems(-10, from, to)).Select(r => r.envlope_id).ToList();
            Assert.Contains(closed, all_closed);
            Assert.Contains(done, all_closed);
            Assert.DoesNotContain(open, all_closed);

            var not_complete = (await DataReader.GetReportItems(-20, from, to)).Select(r => r.envlope_id).ToList();
            Assert.Contains(closed, not_complete);
            Assert.DoesNotContain(done, not_complete);
        }
    }
}
