using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Connection;
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using Xunit;

namespace IxroVio.Tests
{
    // The invoice search area's jobs through the data layer: invoices searched by number, RO and vendor, shown
    // by vendor (SrchInvoiceWindow); an invoice's pictures uploaded (AddPartInvoice), listed
    // (InvoicePicsWindow), served at /invoice_pic/ (OCRInvoiceWindow, FileItemPic) and read into the
    // invoice's lines through GetOCRData (AddPartInvoice); the invoice flow's invoices (WFINVFlow); the
    // close issues of an RO (CloseRODateWindow).
    [Collection("server")]
    public class InvoiceSearchTests
    {
        private readonly ServerFixture server;

        public InvoiceSearchTests(ServerFixture server)
        {
            this.server = server;
        }

        private static async Task<WHInvoice> SavedInvoice(int vendor, string no, string ro, long env = 0, int status = 0, params (string oem, string desc, decimal net)[] lines)
        {
            var inv = new WHInvoice { vendor_id = vendor, inv_no = no, ro_num = ro, envelope_id = env, f_status = status };
            foreach (var (oem, desc, net) in lines)
                inv.Items.Add(new WHInvoiceItem { oem_number = oem, description = desc, net = net, list = net * 2, qty = 1 });
            inv.id = (await DataReader.SaveInvoice(inv, 0, false)).inv_id;
            Assert.True(inv.id > 0);
            return inv;
        }

        private static async Task<InvoicePic> UploadedPicture(long env, string name, byte[] data)
        {
            Assert.True(await DataReader.SendInvPicToDC(env, name, data, "RO-" + env));
            return Assert.Single((await DataReader.GetInvoicePic(-1)).Where(p => p.envelope_id == env && p.image.EndsWith(name)));
        }

        [Fact]
        public async Task InvoicesAreFoundByNumberRoAndVendorAndShownByVendor()
        {
            int keystone = await DataReader.SaveNewVendor(new SubletVendorItem { name = "Keystone Srch Parts" });
            var k = await SavedInvoice(keystone, "K-1", "RO-9");
            Assert.Equal(new[] { k.id }, (await DataReader.SearchInvoices("keystone srch")).Select(i => i.id));
            var a = await SavedInvoice(9301, "SRCH-7781", "RO-4410");
            var b = await SavedInvoice(9302, "SRCH-7782", "RO-4410");
            await SavedInvoice(9301, "OTHER-1", "RO-1");

            var byNumber = await DataReader.SearchInvoices("srch-7781");
            Assert.Equal(new[] { a.id }, byNumber.Select(i => i.id));

            var byRo = await DataReader.SearchInvoices("RO-4410");
            var byVendor = byRo.GroupBy(i => i.vendor_id).ToDictionary(g => g.Key, g => g.Select(i => i.inv_no).ToList());
            Assert.Equal(new[] { "SRCH-7781" }, byVendor[9301]);
            Assert.Equal(new[] { "SRCH-7782" }, byVendor[9302]);

            Assert.Empty(await DataReader.SearchInvoices(""));
        }

        [Fact]
        public async Task InvoicePictureIsServedAndReadIntoTheInvoicesLines()
        {
            long env = server.NewCase("Ford", "Focus");
            byte[] data = Enumerable.Range(0, 500).Select(i => (byte)(i * 3)).ToArray();
            var pic = await UploadedPicture(env, "inv_ocr.jpg", data);
            Assert.Equal(("RO-" + env, 0), (pic.ro_num, pic.status));
            Assert.Equal(data, await DataReader.ReadInvoiceFileFM(pic.image));

            var inv = await SavedInvoice(9303, "OCR-555", "RO-" + env, env, 0, ("FD-1200", "BUMPER COVER", 120.5m), ("FD-88", "BRACKET", 9m));
            Assert.True(await DataReader.SetInvoiceParam(new WHInvoiceParam { invoice_id = inv.id, param = "image_0", value = pic.image }, env));

            string file = Path.Combine(Path.GetTempPath(), pic.image);
            File.WriteAllBytes(file, data);
            var read = await DataReader.GetOCRData(new FileInfo(file));
            var parts = read.GetParts();
            Assert.Equal(new[] { "FD-1200", "FD-88" }, parts.Select(p => p.OEM));
            Assert.Equal(new[] { 120.5, 9.0 }, parts.Select(p => p.Net));
            Assert.Equal("BUMPER", parts[0].Desc);
            Assert.Contains(read.List, w => w.Text == "OCR-555");
        }

        [Fact]
        public async Task PictureNoInvoiceHoldsGivesNoWordsAndMissingPictureNoContent()
        {
            long env = server.NewCase("Kia", "Rio");
            byte[] data = { 1, 2, 3, 4 };
            var pic = await UploadedPicture(env, "inv_new.jpg", data);

            var answer = await DataReader.GetOCRData(pic.image, data);
            Assert.Equal("ok", (string)answer["status"]);
            Assert.Null(answer["data"]["responses"][0]["textAnnotations"]);

            Assert.Empty(await DataReader.ReadInvoiceFileFM("no_such_picture.jpg"));
        }

        [Fact]
        public async Task InvoiceFlowListsTheInvoicesWaitingForReturn()
        {
            var waiting = await SavedInvoice(9304, "WFR-1", "RO-9", 0, 5, ("WF-1", "DOOR", 40m));
            var byParam = await SavedInvoice(9305, "WFR-2", "RO-9");
            var open = await SavedInvoice(9304, "WFR-3", "RO-9");
            Assert.True(await DataReader.SetInvoiceParam(new WHInvoiceParam { invoice_id = byParam.id, param = "f_status", value = "5" }));

            var flow = await DataReader.GetWFRInvoices();
            Assert.Contains(flow, i => i.id == waiting.id && i.Items.Single().oem_number == "WF-1");
            Assert.Contains(flow, i => i.id == byParam.id && i.GetStatus() == 5);
            Assert.DoesNotContain(flow, i => i.id == open.id);

            Assert.True(await DataReader.SetInvoiceParam(new WHInvoiceParam { invoice_id = waiting.id, param = "f_status", value = "6" }));
            Assert.DoesNotContain(await DataReader.GetWFRInvoices(), i => i.id == waiting.id);
        }

        [Fact]
        public async Task CloseIssuesNameWhatKeepsTheRoOpen()
        {
            long env = server.NewCase("Audi", "A4");
            var line = new MultiPostSend();
            line.AddParam("action", "save_custom_line");
            line.AddParam("envelope_id", env.ToString());
            line.AddParam("line_description", "HOOD");
            line.AddParam("oem_part_number", "AU-100");
            await line.GetResp(DefaultData.Instance.URI + "/");
            var part = new WHPart { envelope_id = env, oem_number = "AU-100", line_description = "HOOD", inv_no = "", comment = "" };
            part.id = await DataReader.SavePart(part);
            await SavedInvoice(9306, "CL-1", "RO-" + env, env, 0, ("AU-100", "HOOD", 300m), ("AU-999", "CLIP", 2m));
            await SavedInvoice(9306, "CL-2", "RO-" + env, env, 5);

            var issues = await DataReader.GetCloseIssues(env);
            string Data(CaseCloseIssueType t, string k) { issues.Single(i => i.type == t).GetStringData(k, out string v); return v; }
            Assert.Equal(3, issues.Count);
            Assert.Equal("HOOD", Data(CaseCloseIssueType.PART_NOT_RECEIVED, CaseCloseIssueParams.PART_DESC));
            Assert.Equal("CL-2", Data(CaseCloseIssueType.INVOICE_NOT_RETURNED, CaseCloseIssueParams.INVOICE_NO));
            Assert.Equal("CLIP AU-999", Data(CaseCloseIssueType.PART_NOT_IN_ESTIMATE, CaseCloseIssueParams.PART_DESC));

            part.date_use = new System.DateTime(2024, 5, 1);
            Assert.True(await DataReader.SaveWHPartList(new System.Collections.Generic.List<WHPart> { part }));
            Assert.DoesNotContain(await DataReader.GetCloseIssues(env), i => i.type == CaseCloseIssueType.PART_NOT_RECEIVED);
            Assert.Empty(await DataReader.GetCloseIssues(987654321));
        }
    }
}
