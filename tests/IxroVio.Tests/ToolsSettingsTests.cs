using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Connection;
using IxroVio.Data;
using IxroVio.Data.CheckList;
using IxroVio.Data.DataInfo;
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxroVio.Tests
{
    // The tools' and settings' jobs through the first commit's data layer: sublets and their vendors
    // (VendorsTool, SubletRow, AddSubletWindow), vendors (VendorFlow, AddNewVendor) and the phone book
    // (VendorRow), case check lists (CaseCheckListWindow, CheckListWindow) and a case's answer
    // (CCHeckListWindow), labor rates (LaborRatesParam) and the buckets shown (BucketsSettings).
    [Collection("server")]
    public class ToolsSettingsTests
    {
        private readonly ServerFixture server;

        public ToolsSettingsTests(ServerFixture server)
        {
            this.server = server;
        }

        private static JObject Store(ServerFixture server) =>
            JObject.Parse(File.ReadAllText(Path.Combine(server.DataDir, "store.json")));

        [Fact]
        public async Task SubletWithVendorIsReadBackAndDeleted()
        {
            var vendor = new SubletVendorItem { name = "Glass Pro", email = "g@x.com", phone = "555-0101", type_labor = "LAG", zip = 10001 };
            vendor.vendor_id = await DataReader.SaveNewVendor(vendor);
            var sublet = new SubletItem { sublet = "Windshield", is_sublet = true, operation = "Repl", send_type = 1 };
            sublet.sublet_id = await DataReader.SaveNewSublet(sublet);
            Assert.True(vendor.vendor_id > 0 && sublet.sublet_id > 0);
            Assert.True(await DataReader.SetVendorToSublet(vendor.vendor_id, sublet.sublet_id) > 0);

            Assert.True(await DataReader.GetSubletVendors());
            var read = SubletVendor.Instance.all_sublet.Single(s => s.sublet_id == sublet.sublet_id);
            Assert.Equal(("Windshield", true, 1), (read.sublet, read.is_sublet, read.send_type));
            Assert.Equal("Glass Pro", Assert.Single(read.vendors).name);
            // AddSubletWindow refuses a second sublet of that name
            Assert.True(SubletVendor.Instance.CheckSubletExist(" windshield "));

            Assert.True(await DataReader.DeleteVendorToSublet(vendor.vendor_id, sublet.sublet_id) > 0);
            Assert.True(await DataReader.GetSubletVendors());
            Assert.Empty(SubletVendor.Instance.all_sublet.Single(s => s.sublet_id == sublet.sublet_id).vendors);
            Assert.Equal(sublet.sublet_id, await DataReader.DeleteSublet(sublet.sublet_id));
            Assert.True(await DataReader.GetSubletVendors());
            Assert.False(SubletVendor.Instance.CheckSubletExist("Windshield"));
        }

        // AddNewVendor on an existing vendor: saved under its id and put into the cached one
        [Fact]
        public async Task EditedVendorReplacesTheCachedOne()
        {
            var vendor = new SubletVendorItem { name = "Paint Shop", email = "", phone = "555-0202", type_labor = "LAR", zip = 7 };
            vendor.vendor_id = await DataReader.SaveNewVendor(vendor);
            Assert.True(await DataReader.GetSubletVendors());
            Assert.True(CaseHelper.CheckExistVendor("PaintShop", SubletVendor.Instance.all_vendor_list, out string like));
            Assert.Equal("Paint Shop", like);

            var edit = new SubletVendorItem { vendor_id = vendor.vendor_id, name = "Paint Shop 2", email = "p@x.com", phone = "555-0203", type_labor = "LAR", zip = 8 };
            Assert.Equal(vendor.vendor_id, await DataReader.SaveNewVendor(edit));
            DefaultData.Instance.SaveVendor(edit);
            var cached = SubletVendor.Instance.all_vendor_list.Single(v => v.vendor_id == vendor.vendor_id);
            Assert.Equal(("Paint Shop 2", "555-0203", 8), (cached.name, cached.phone, cached.zip));

            Assert.True(await DataReader.GetSubletVendors());
            var read = SubletVendor.Instance.all_vendor_list.Single(v => v.vendor_id == vendor.vendor_id);
            Assert.Equal(("Paint Shop 2", "p@x.com"), (read.name, read.email));
        }

        // VendorRow's "Add to phone book" and its edit: the vendor's entry (Vend=id in its data) is saved once and updated
        [Fact]
        public async Task VendorPhoneEntryIsSavedUpdatedAndDeleted()
        {
            var pb = new PhoneBook { name = "Body Parts Inc", phone = "555-0303", type = 1, user_id = SessionInfo.Instance.user_id };
            pb.SetValue("Vend", "42");
            Assert.True(await DataReader.SaveUpdatePhoneBook(pb));
            Assert.True(pb.id > 0);

            var phones = await DataReader.GetPhones();
            Assert.Same(phones, DefaultData.Phones);
            var read = phones.Single(p => p.id == pb.id);
            Assert.Equal(("Body Parts Inc", "555-0303", PhoneBookType.Vendor), (read.name, read.phone, read.Type));
            Assert.True(read.GetStringData("Vend", out string vend) && vend == "42");

            pb.name = "Body Parts LLC";
            Assert.True(await DataReader.SaveUpdatePhoneBook(pb));
            Assert.Equal("Body Parts LLC", (await DataReader.GetPhones()).Single(p => p.id == pb.id).name);

            pb.del = true;
            Assert.True(await DataReader.SaveUpdatePhoneBook(pb));
            Assert.DoesNotContain(await DataReader.GetPhones(), p => p.id == pb.id);
        }

        // the check lists of the company's configuration (mob_readconf) as ReadConf parses them (ReadConf itself
        // also reads the users, whose class names WPF types and cannot load here)
        private static async Task<List<CaseCheckList>> ConfCheckLists()
        {
            var p = new MultiPostSend();
            p.AddParam("action", "mob_readconf");
            var res = JObject.Parse(await p.GetResp(DefaultData.Instance.URI + "/"));
            return res["result"]["check_lists"].Select(j => new CaseCheckList(j)).ToList();
        }

        [Fact]
        public async Task CheckListIsSavedLoadedWithTheConfigAndDeleted()
        {
            var clist = new CaseCheckList { CaseCheckListName = "Before paint", CaseCheckObjectId = 3, Type = CaseCheckListType.ToBucket, _roles = "2,8" };
            clist.Fields.Add(new CaseCheckListField { CaseCheckListFieldTitle = "Masked", Type = CaseCheckListFieldType.Check, CaseCheckListFieldRequired = 1 });
            clist.Fields.Add(new CaseCheckListField { CaseCheckListFieldTitle = "Photo", Type = CaseCheckListFieldType.ImagePath, CaseCheckListFieldIndex = 1 });
            Assert.True(await DataReader.SetCheckList(clist));
            Assert.True(clist.CaseCheckListId > 0);
            Assert.Contains(clist, DefaultData.Instance.CaseCheckList);

            var read = (await ConfCheckLists()).Single(c => c.CaseCheckListId == clist.CaseCheckListId);
            Assert.Equal(("Before paint", 3, CaseCheckListType.ToBucket), (read.CaseCheckListName, read.CaseCheckObjectId, read.Type));
            Assert.Equal(new List<int> { 2, 8 }, read.Roles);
            Assert.Equal(new[] { ("Masked", CaseCheckListFieldType.Check, 1), ("Photo", CaseCheckListFieldType.ImagePath, 0) },
                read.Fields.Select(f => (f.CaseCheckListFieldTitle, f.Type, f.CaseCheckListFieldRequired)));
            Assert.All(read.Fields, f => Assert.True(f.CaseCheckListFieldId > 0));

            // CheckListRow's DELETE
            Assert.True(await DataReader.SetCheckList(read, true));
            Assert.DoesNotContain(DefaultData.Instance.CaseCheckList, c => c.CaseCheckListId == clist.CaseCheckListId);
            Assert.DoesNotContain(await ConfCheckLists(), c => c.CaseCheckListId == clist.CaseCheckListId);
        }

        // CCHeckListWindow's save: the values and the picture reach the server, in the form CaseCheckList(envelope_id, JToken) reads
        [Fact]
        public async Task CheckListAnswerIsStoredWithItsPicture()
        {
            long env = server.NewCase("Mazda", "3");
            var clist = new CaseCheckList { CaseCheckListId = 77, CaseCheckListName = "Delivery", Type = CaseCheckListType.FromBucket };
            clist.Fields.Add(new CaseCheckListField { CaseCheckListFieldId = 1, Type = CaseCheckListFieldType.Check, CaseCheckListFieldValue = true });
            clist.Fields.Add(new CaseCheckListField { CaseCheckListFieldId = 2, Type = CaseCheckListFieldType.Double, CaseCheckListFieldValue = 12.5 });
            clist.Fields.Add(new CaseCheckListField { CaseCheckListFieldId = 3, Type = CaseCheckListFieldType.ImagePath, CaseCheckListFieldValue = "car.jpg" });
            string pic = Path.Combine(Directory.CreateTempSubdirectory("ixcl").FullName, "car.jpg");
            File.WriteAllBytes(pic, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });

            Assert.True(await DataReader.SetCheckListAnswer(env, clist, new List<string> { pic }));

            var stored = Store(server)["collections"]["check_list_answers"].Single(a => (long)a["envelope_id"] == env);
            var read = new CaseCheckList(env, stored["answer"]);
            Assert.Equal((77, env, "Delivery"), (read.CaseCheckListId, read.CaseCheckListEnvelope, read.CaseCheckListName));
            Assert.Equal(new object[] { true, 12.5, "car.jpg" }, read.Fields.Select(f => f.CaseCheckListFieldValue));
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 },
                File.ReadAllBytes(Path.Combine(server.DataDir, "files", "dl", "check_list", env.ToString(), "77", "car.jpg")));
        }

        // LaborRatesParam: each insurance's rates, saved in the company params and read back after the start's ReadCompanyParams
        [Fact]
        public async Task LaborRatesAreKeptPerInsurance()
        {
            var lrs = SessionInfo.Instance.laborRateSetting;
            var ins5 = new LaborRateSettingItem { ins_id = 5 };
            ins5.List.Add(new LaborRateSettingItemRate { LaborType = "LAB", LaborRate = 52.5 });
            ins5.List.Add(new LaborRateSettingItemRate { LaborType = "LAR", LaborRate = 60 });
            var ins6 = new LaborRateSettingItem { ins_id = 6 };
            ins6.List.Add(new LaborRateSettingItemRate { LaborType = "LAB", LaborRate = 48 });
            Assert.True(await lrs.SaveItem(ins5));
            Assert.True(await lrs.SaveItem(ins6));
            var ins5b = new LaborRateSettingItem { ins_id = 5 };
            ins5b.List.Add(new LaborRateSettingItemRate { LaborType = "LAB", LaborRate = 55 });
            Assert.True(await lrs.SaveItem(ins5b));

            SessionInfo.Instance.company_params.Clear();
            Assert.True(await DataReader.ReadCompanyParams());
            Assert.True(lrs.GetLaborRateItem(5, out LaborRateSettingItem r5));
            Assert.Equal((55.0, 0.0), (r5.GetRate("LAB"), r5.GetRate("LAR")));
            Assert.True(lrs.GetLaborRateItem(6, out LaborRateSettingItem r6));
            Assert.Equal(48m, r6.GetRateDecimal("LAB"));
            Assert.False(lrs.GetLaborRateItem(7, out _));
        }

        // the start's ReadCompanyParams fills SessionInfo.CompanyInfo: the company's name and the EMS export folders that
        // the case view's action menu lists; its entry (ExportEMSToApp) copies the case's EMS files into that app's folder
        [Fact]
        public async Task EmsExportCopiesTheCaseEmsFilesIntoTheCompanysFolder()
        {
            string folder = Path.Combine(server.DataDir, "ccc_in");
            Assert.True(await DataReader.SetCompanyParam("ems_folders", "CCC=" + folder));
            Assert.True(await DataReader.ReadCompanyParams());
            var info = SessionInfo.Instance.CompanyInfo;
            Assert.Equal(("Body Shop", folder), (info.Name, info.EmsExportFolders["CCC"]));

            long env = server.NewCase("Ford", "Focus");
            Assert.True(await DataReader.SendPicToDC(new AddInfoItem { env_id = env, type = 1 }, "est1.env", new byte[] { 3, 1 }));
            Assert.True(await DataReader.SendPicToDC(new AddInfoItem { env_id = env, type = 1 }, "front.jpg", new byte[] { 9 }));
            Assert.True(await DataReader.ExportEMSToApp(env, "CCC"));
            Assert.Equal(new byte[] { 3, 1 }, File.ReadAllBytes(Path.Combine(folder, "est1.env")));
            Assert.Single(Directory.GetFiles(folder));
        }

        // BucketsSettings: the buckets not shown are kept in the data folder and come back at the next start
        [Fact]
        public void HiddenBucketsAreReadFromTheSavedFile()
        {
            string keep = DefaultData.Instance.cFolder;
            DefaultData.Instance.cFolder = Directory.CreateTempSubdirectory("ixbs").FullName;
            try
            {
                string file = Path.Combine(DefaultData.Instance.cFolder, "BucketsSettings.bs");
                File.WriteAllText(file, JsonConvert.SerializeObject(new WFBucketsSettings { NotShowingList = { 7 } }));
                Assert.Equal(new List<int> { 7 }, WFBucketsSettings.INS.NotShowingList);

                WFBucketsSettings.INS.AddNotShowingBucket(9);
                WFBucketsSettings.INS.RemoveNotShowingBucket(7);
                var saved = new WFBucketsSettings();
                saved.ReadFile();
                Assert.Equal(new List<int> { 9 }, saved.NotShowingList);
            }
            finally
            {
                DefaultData.Instance.cFolder = keep;
            }
        }
    }
}
