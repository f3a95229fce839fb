using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IxroVio.Connection;
using IxroVio.Data;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxroVio.Tests
{
    // The case's mini forms through the data layer: staff on a case (AddStaffForCase) and its labor (AssigneLaborWindow),
    // a comment sent to Mitchell (CaseComLine), a total loss's lines (TotallLossAddLines), the phone book's add (AddPhone),
    // the case history (HistoryGrid) and an object's history (ObjHistoryWindow), the estimate differences since the freeze
    // (CaseDiffWindow), a picture's audio notes and moving it (ImageFlow), and the calls list (ChatFlow's calls).
    [Collection("server")]
    public class CaseFormsTests
    {
        private readonly ServerFixture server;

        public CaseFormsTests(ServerFixture server)
        {
            this.server = server;
        }

        private static async Task<WFItem> CachedCase(ServerFixture server, string make, string model)
        {
            long env = server.NewCase(make, model);
            var item = Assert.Single(await DataReader.ReadOneItem(env));
            DefaultData.Instance.items.Add(item);
            return item;
        }

        // AddStaffForCase: a person not on the case is added and its lines assigned; one already on it (same staff
        // list) only gets the labor window; the labor assignment reaches the line's assigned users
        [Fact]
        public async Task StaffAndLaborAreAssignedToCase()
        {
            var env = await CachedCase(server, "Kia", "Rio");
            var tech = new Persons { user_id = SessionInfo.Instance.user_id, type = 2, role = (int)PersonRole.LaborBrSpr };
            Assert.True(DefaultData.Instance.CheckPersonExist(env.Envelope_id, tech));
            env.BtEstList.Add(tech);
            Assert.False(DefaultData.Instance.CheckPersonExist(env.Envelope_id, tech));
            Assert.True(DefaultData.Instance.CheckPersonExist(env.Envelope_id, new Persons { user_id = tech.user_id, type = 3 }));

            int dbref = await DataReader.SaveCustomDetail(new CustomDetail { envelope_id = env.Envelope_id, line_description = "Door shell", mod_labor_ty = "LAB", db_hours = 3 }, false);
            DataReader.SendSaveLabor(env.Envelope_id, tech.user_id, dbref, true);
            string users = "";
            for (int i = 0; i < 50 && users == ""; i++)
            {
                await Task.Delay(100);
                await DataReader.ReadAllDetail();
                users = DefaultData.Instance.details_params.FirstOrDefault(p => p.envelope_id == env.Envelope_id && p.db_reference == dbref && p.param == "assigned_users")?.value ?? "";
            }
            Assert.Equal(tech.user_id.ToString(), users);
        }

        // CaseComLine's check: the comment goes to Mitchell; the comment as the case keeps it
        [Fact]
        public async Task CommentIsSentToMitchellAndParsed()
        {
            long env = server.NewCase("Audi", "A4");
            Assert.True(await DataReader.SetMitchellMSG(env, "Waiting for the hood"));

            var c = new CaseCommentTextItem(JObject.Parse("{\"text\":\"Waiting for the hood\",\"date\":\"2024-05-02 10:30:00\",\"user_id\":7,\"isMitchSent\":true}"));
            Assert.Equal(("Waiting for the hood", 7, true), (c.text, c.user_id, c.isMitchSent));
            Assert.Equal(new DateTime(2024, 5, 2, 10, 30, 0), c.date);
        }

        // AddPhone's save: an insurance contact with its comment; the separators of the entry's data are taken
        // out of the values so that the comment comes back whole
        [Fact]
        public async Task PhoneBookEntryIsAddedAndListed()
        {
            var ph = new PhoneBook { name = "Geico claims", phone = "800-555-0101", user_id = SessionInfo.Instance.user_id, type = PhoneBook.GetIntType(PhoneBookType.Insurance) };
            ph.SetValue("Ins", "4");
            ph.SetValue("Comment", "ask for Ann; ext=12");
            ph.ParseData();
            Assert.True(await DataReader.SaveUpdatePhoneBook(ph));

            var read = (await DataReader.GetPhones()).Single(p => p.id == ph.id);
            Assert.Equal(PhoneBookType.Insurance, read.Type);
            Assert.True(read.GetStringData("Comment", out string comment));
            Assert.Equal("ask for Ann ext12", comment);
            Assert.True(read.GetStringData("Ins", out string ins) && ins == "4");
        }

        // TotallLossAddLines: the lines of the company's line library (read at the start) that its param total_loss_lines
        // names, each added to the case as a line of its own (TTlLossAddLineRow's copy)
        [Fact]
        public async Task TotalLossLinesOfTheLibraryAreAddedToCase()
        {
            long donor = server.NewCase("Ford", "Escape"), env = server.NewCase("Ford", "Fiesta");
            int dbref = await DataReader.SaveCustomDetail(new CustomDetail { envelope_id = donor, line_description = "Total loss storage", mod_labor_ty = "LAB", mod_lb_hours = 1.5, act_price = 40 }, true);
            await DataReader.SetCompanyParam("total_loss_lines", dbref.ToString());
            DataReader.ReadAllCustomDetailOld();
            CustomDetail lib = null;
            for (int i = 0; i < 50 && lib == null; i++)
            {
                await Task.Delay(100);
                SessionInfo.Instance.GetCompanyParams("total_loss_lines", out string list);
                lib = DefaultData.Instance.CustomDetails.FirstOrDefault(c => list.Split(',').Contains(c.db_reference.ToString()) && c.line_description == "Total loss storage");
            }
            Assert.NotNull(lib);

            Assert.Equal(dbref, await DataReader.SaveCustomDetail(new CustomDetail(lib) { envelope_id = env }, false));
            Assert.True(await DataReader.ReadAllDetail());
            var d = Assert.Single(DefaultData.Instance.all_details, i => i.envelope_id == env);
            Assert.Equal(("Total loss storage", "LAB", 1.5m, 40m), (d.line_description, d.labor_type, d.mod_db_hours, d.act_price));
        }

        // HistoryGrid: the case's records read with the status history are of the named kinds (status moves, tasks)
        [Fact]
        public async Task CaseHistoryIsReadAndNamed()
        {
            long env = server.NewCase("Ford", "Ranger");
            var edit = new EditData();
            edit.SetField("wf_status", "2");
            Assert.True(await DataReader.SaveEditData(env, edit));
            Assert.True(await DataReader.SendTask(env, 8, "Order the grille", SessionInfo.Instance.user_id));

            Assert.True(await DataReader.ReadStatusHistory(30));
            var h = DefaultData.Instance.h_stat.Where(i => i.envelope_id == env).OrderBy(i => i.start_datetime).ToList();
            Assert.Equal(new[] { ActionTypes.STATUS1, ActionTypes.STATUS1, ActionTypes.TASK }, h.Select(i => (ActionTypes)i.type));
            Assert.Equal(2, h[1].to_status_id);
        }

        // ObjHistoryWindow (AddPartInvoice's history): each save of an invoice is a change of it, named
        [Fact]
        public async Task InvoiceHistoryIsReadAndNamed()
        {
            var inv = new WHInvoice { vendor_id = 7301, inv_no = "H-1", date_invoice = DateTime.Today, date_shipped = DateTime.Today, total = 80 };
            inv.id = (await DataReader.SaveInvoice(inv, 0, false)).inv_id;
            Assert.True(inv.id > 0);
            inv.total = 95;
            await DataReader.SaveInvoice(inv, 0, false);

            var changes = await DataReader.ReadObjHisory(3, inv.id);
            Assert.Equal(2, changes.Count);
            Assert.All(changes, c => Assert.Equal("Invoice", HistoryHelper.GetActObjHistory(c.type)));
            Assert.Empty(await DataReader.ReadObjHisory(9, inv.id));
        }

        // CaseDiffWindow: the case's freeze_difference param, read with the case params, is the list of changed lines;
        // a param that is no list shows nothing
        [Fact]
        public async Task CaseDifferencesAreReadFromTheCase()
        {
            long env = server.NewCase("Nissan", "Leaf");
            var diff = new JArray(new JObject { ["line_number"] = 4, ["line_desc"] = "Hood", ["name"] = "hours", ["old_value"] = "1.5", ["new_value"] = "2.0" });
            Assert.True(await DataReader.SetCaseParam(env, "freeze_difference", diff.ToString()));
            Assert.True(await DataReader.ReadAllCaseParam());
            Assert.True(DefaultData.Instance.GetCaseParam(env, "freeze_difference", out string param));

            var line = Assert.Single(new CaseFreezeDifference(param).List);
            Assert.Equal((4, "Hood", "hours", "1.5", "2.0"), (line.line_number, line.line_desc, line.name, line.old_value, line.new_value));
            Assert.Empty(new CaseFreezeDifference("frozen 2024-05-02").List);
            Assert.Empty(new CaseFreezeDifference(null).List);
        }

        // ImageFlow: the audio notes of one picture (not of the case's others), and the picture moved to the estimate
        // line's part of the case, file and all
        [Fact]
        public async Task PictureAudioIsReadAndPictureIsMoved()
        {
            long env = server.NewCase("Mazda", "CX-5");
            byte[] pic = Enumerable.Range(0, 200).Select(i => (byte)i).ToArray();
            Assert.True(await DataReader.SendPicToDC(new AddInfoItem { env_id = env, type = 0, prec_id = 1, note = "" }, "left.jpg", pic));
            Assert.True(await DataReader.SendPicToDC(new AddInfoItem { env_id = env, type = 0, prec_id = 1, note = "" }, "right.jpg", pic));
            var pics = (await DataReader.ReadAddItems(env)).addList;
            var left = pics.Single(p => p.file == "left.jpg");
            var right = pics.Single(p => p.file == "right.jpg");

            var up = new MultiPostSend();
            up.AddParam("action", "mob_upload_audio");
            up.AddParam("envelope_id", env.ToString());
            up.AddParam("addinfo_id", left.id.ToString());
            up.AddParam("file", "note1.m4a", MultiParamType.File, new byte[] { 1, 2, 3 });
            Assert.Equal("ok", (string)JObject.Parse(await up.GetResp(DefaultData.Instance.URI + "/"))["status"]);

            var audio = Assert.Single(await DataReader.ReadAudioItems(left.id));
            Assert.Equal(("note1.m4a", env), (audio.filename, audio.envelope_id));
            Assert.Empty(await DataReader.ReadAudioItems(right.id));

            left.type = 1;
            left.reference = 12;
            Assert.True(await DataReader.MoveAttachTo(left));
            var moved = (await DataReader.ReadAddItems(env)).addList.Single(p => p.id == left.id);
            Assert.Equal((1, 12), (moved.type, moved.reference));
            using var http = new HttpClient();
            Assert.Equal(pic, await http.GetByteArrayAsync(DefaultData.Instance.URI + "/dl/1/" + env + "/12/left.jpg"));
            Assert.False(await DataReader.MoveAttachTo(new AddInfoItem { env_id = env, id = 987654 }));
        }

        // the calls list: a call from a case owner's number (any form of it) is shown with that case; another number alone
        [Fact]
        public async Task CallIsListedWithTheCaseOfTheNumber()
        {
            var env = await CachedCase(server, "Subaru", "Outback");
            env.OwnerPhone = "(702) 555-0199";
            env.OwnerName = "Mia Lane";

            var call = DefaultData.Instance.AddCall("17025550199");
            Assert.Equal((env.Envelope_id, "Mia Lane"), (call.env_id, call.Name));
            var other = DefaultData.Instance.AddCall("7025550000");
            Assert.Equal(0, other.env_id);
            Assert.Same(other, DefaultData.Instance.wfCalls[0]);
            Assert.Same(call, DefaultData.Instance.wfCalls[1]);
        }
    }
}
