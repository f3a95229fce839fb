using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using IxroVio.Data;
using IxroVio.Data.QBData;
using IxroVio.QBooksConnect;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxroVio.Tests
{
    // QuickBooks Desktop: IxroVio's QBConnect -> QBProxyConnect/QBProxyWatcher (files in DefaultData.cFolder) ->
    // the built QBProxyApp.exe, started under `xvfb-run -a mono` with that folder, as QBProxyWatcher.StartProxy passes it.
    public sealed class QBProxyAppFixture : IDisposable
    {
        private readonly Process app;
        public readonly StringBuilder Output = new StringBuilder();
        public string Dir { get; } = Directory.CreateTempSubdirectory("ixqb").FullName;

        public QBProxyAppFixture()
        {
            string exe = typeof(QBProxyAppFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "QBProxyAppExe").Value;
            if (!File.Exists(exe)) throw new InvalidOperationException("not built: " + exe);
            var psi = new ProcessStartInfo("xvfb-run") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var arg in new[] { "-a", "mono", exe, Dir })
                psi.ArgumentList.Add(arg);
            app = Process.Start(psi);
            app.OutputDataReceived += (s, e) => { lock (Output) Output.AppendLine(e.Data); };
            app.ErrorDataReceived += (s, e) => { lock (Output) Output.AppendLine(e.Data); };
            app.BeginOutputReadLine();
            app.BeginErrorReadLine();
        }

        public void Dispose()
        {
            if (!app.HasExited)
                app.Kill(true);
            app.WaitForExit();
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    [Collection("server")]
    public class QuickBooksDesktopTests : IClassFixture<QBProxyAppFixture>
    {
        private readonly QBProxyAppFixture proxy;

        public QuickBooksDesktopTests(QBProxyAppFixture proxy)
        {
            this.proxy = proxy;
            DefaultData.Instance.cFolder = proxy.Dir;
        }

        private static QBADdInvoice Invoice()
        {
            var inv = new QBADdInvoice() { CustomerFullName = "Lee Ann", InvNo = "RO-1001", BillTo = "2012 Toyota Camry\r\n4T1BF1FK5CU123456", REP = "", VIA = "", Memo = "admin", Other1 = "4T1BF1FK5CU123456", Other2 = "CL-77" };
            inv.SetDate(new DateTime(2024, 3, 5));
            inv.Rows.Add(new QBInvoiceRow() { ItemRef = "Labor", Desc = "(RenvaRa) Labor Body", Quantity = "2.5", Rate = "60.00", STax = "Tax" });
            inv.Rows.Add(new QBInvoiceRow() { ItemRef = "Parts", Desc = "(RenvaRa) Parts", Quantity = "1", Rate = "120.00", STax = "Tax" });
            return inv;
        }

        [Fact]
        public async Task InvoiceIsAddedThroughQBProxyApp()
        {
            var qb = new QBConnect("", "RenvaRaTest1265", "RenvaRaTest");
            QBConnect.ClearFiles();
            var rs = await qb.AddInvoice(Invoice());
            Assert.True(rs.statusCode == 0, rs.statusMessage + "\nQBProxyApp printed:\n" + proxy.Output);
            Assert.Equal("RO-1001", rs.RefNumber);
            Assert.Empty(qb.ErrorList.ErrorList);
        }

        [Fact]
        public async Task InvoiceChangeKeepsItsTxnIdAndNewLines()
        {
            var qb = new QBConnect("");
            var inv = Invoice();
            inv.TxnID = "1A2B-1700000000";
            inv.EditSequence = "1700000001";
            inv.Rows[0].TxnID = "3C-1700000000";
            inv.Rows[1].TxnID = "-1";
            var rs = await qb.ModInvoice(inv);
            Assert.True(rs.statusCode == 0, rs.statusMessage + "\nQBProxyApp printed:\n" + proxy.Output);
            Assert.Equal("1A2B-1700000000", rs.TxnID);
        }

        [Fact]
        public async Task PaymentIsReceivedThroughQBProxyApp()
        {
            var qb = new QBConnect("");
            var qrp = new QBReceivePayment() { CustomerRefFullName = "Lee Ann", RefNumber = "CHK 204", TotalAmount = "150.00", InvAmnt = "150.00", InvoicesIds = new List<string>() { "1A2B-1700000000" } };
            qrp.SetDate(new DateTime(2024, 3, 6));
            var rs = await qb.AddReceivePayment(qrp);
            Assert.True(rs.statusCode == 0, rs.statusMessage + "\nQBProxyApp printed:\n" + proxy.Output);
        }

        // SrchInvById: QuickBooks' invoices of a number (an InvoiceQuery by RefNumber); the window shows the RO each names
        // (PONumber), which the QuickBooks stand-in, answering from the request alone, leaves empty
        [Fact]
        public async Task InvoicesAreQueriedByNumber()
        {
            var invs = (await new QBConnect("").loadInvoicesById("RO-1001")).Cast<QBInvoiceTmp>().ToList();
            Assert.True(invs.Count == 1, "QBProxyApp printed:\n" + proxy.Output);
            Assert.Equal("RO-1001", invs[0].RefNumber);
        }

        // QBProxyConnect.CloseConnection sends message type 3; QBProxyApp must answer it, or the sender waits
        // 50 s for an answer and then takes the answer of the next request.
        [Fact]
        public async Task CloseConnectionIsAnswered()
        {
            var watch = Stopwatch.StartNew();
            var res = await new QBProxyWatcher().ProcessMessage(new QBMessage(3, "RenvaRaTest", "RenvaRaTest1265", "", ""));
            Assert.True(watch.Elapsed.TotalSeconds < 20, "no answer to type 3 for " + watch.Elapsed + "\nQBProxyApp printed:\n" + proxy.Output);
            Assert.Equal(3, res.type);
        }
    }

    // QuickBooks Online (QBOnlineConnect through DataReader.SendQBOnlineRequest to the server's stand-in),
    // case params and the PayPal payment link, against the back-end stand-in.
    [Collection("server")]
    public class QuickBooksOnlineTests
    {
        private readonly ServerFixture server;

        public QuickBooksOnlineTests(ServerFixture server)
        {
            this.server = server;
        }

        private static QBADdInvoice Invoice(string customer, string invNo)
        {
            var inv = new QBADdInvoice() { CustomerFullName = customer, InvNo = invNo, BillTo = "12 Oak St", Memo = "admin", Other1 = "VIN1", Other2 = "CL-9", Other3 = invNo };
            inv.SetDate(new DateTime(2024, 3, 5));
            inv.Rows.Add(new QBInvoiceRow() { ItemRef = "Labor", Desc = "(RenvaRa) Labor Body", Quantity = "2", Rate = "60.00", STax = "Tax" });
            inv.Rows.Add(new QBInvoiceRow() { ItemRef = "Parts", Desc = "(RenvaRa) Parts", Quantity = "1", Rate = "80.00", STax = "Non" });
            inv.Rows.Add(new QBInvoiceRow() { ItemRef = "", Desc = "note line" });
            return inv;
        }

        // as QBooksOnlineAdd.Save_Click: the customer is added, found by "Last, First" and invoiced
        private static async Task<(QBOnlineConnect qb, string id)> AddInvoice(string name, string invNo)
        {
            var qb = new QBOnlineConnect();
            var cust = new QBCustomers() { Name = name, FirstName = name.Split(' ')[0], LastName = "", Phone = "", BiilAddr = "12 Oak St" };
            await qb.AddCustomer(cust);
            var ci = await qb.loadCustomersByName(cust.Name.Trim().Replace(" ", ", "));
            var rs = await qb.AddInvoice(Invoice(name, invNo), ci.Id);
            Assert.True(rs.statusCode == 0, rs.statusMessage);
            return (qb, rs.TxnID);
        }

        [Fact]
        public async Task OnlineInvoiceIsAddedAndReadBack()
        {
            var (qb, id) = await AddInvoice("Lee Ann", "RO-2001");
            var inv = (await qb.loadInvoices(id)).Cast<QBInvoice>().Single();
            Assert.Equal("Lee, Ann", inv.CustomerName);
            Assert.Equal("RO-2001", inv.RefNumber);
            Assert.Equal("2024-03-05", inv.TxnDate);
            Assert.Equal(new[] { "Labor", "Parts" }, inv.Rows.Select(r => r.ItemRef));
            Assert.Equal(new[] { "TAX", "NON" }, inv.Rows.Select(r => r.STax));
            Assert.Equal("200.00", inv.BalanceRemaining);
            Assert.Equal(120, inv.SummDouble());
        }

        [Fact]
        public async Task OnlinePaymentLowersTheInvoiceBalance()
        {
            var (qb, id) = await AddInvoice("Cole Max", "RO-2002");
            // as QBReceivePaymentWindow: the invoice read, the payment applied to it
            var read = QBInvoiceTmp.Parse((QBInvoice)(await qb.loadInvoices(id))[0]);
            var qrp = new QBReceivePayment() { CustomerRefFullName = read.CustomerName, RefNumber = "CHK 9", TotalAmount = "75.00", InvAmnt = "75.00", InvoicesIds = new List<string>() { id } };
            qrp.SetDate(new DateTime(2024, 3, 6));
            var rs = await qb.AddReceivePayment(qrp);
            Assert.True(rs.statusCode == 0, rs.statusMessage);
            Assert.Equal("125.00", ((QBInvoice)(await qb.loadInvoices(id))[0]).BalanceRemaining);
        }

        [Fact]
        public async Task OnlineInvoiceForUnknownCustomerFails()
        {
            var qb = new QBOnlineConnect();
            var rs = await qb.AddInvoice(Invoice("Nobody Here", "RO-2003"));
            Assert.NotEqual(0, rs.statusCode);
            Assert.Contains("Invalid Reference", rs.statusMessage);
            Assert.NotEmpty(qb.ErrorList.ErrorList);
        }

        [Fact]
        public async Task OnlineInvoiceChangeWithAnOldEditSequenceIsRefused()
        {
            var (qb, id) = await AddInvoice("Park Jo", "RO-2004");
            var inv = Invoice("Park, Jo", "RO-2004");
            inv.TxnID = id;
            inv.EditSequence = "0";
            Assert.Equal(0, (await qb.ModInvoice(inv)).statusCode);
            // the same change again still carries SyncToken 0, which the first change made stale
            var again = await qb.ModInvoice(inv);
            Assert.NotEqual(0, again.statusCode);
            Assert.Contains("Stale", again.statusMessage);
        }

        [Fact]
        public async Task SecondAddOfTheSameCustomerIsRefusedAndTheFirstIsFound()
        {
            var qb = new QBOnlineConnect();
            var first = await qb.AddCustomer(new QBCustomers() { Name = "Gray Eve" });
            var second = await qb.AddCustomer(new QBCustomers() { Name = "Gray Eve" });
            Assert.Equal(0, first.statusCode);
            Assert.NotEqual(0, second.statusCode);
            Assert.Equal(first.TxnID, (await qb.loadCustomersByName("Gray, Eve")).Id);
        }

        [Fact]
        public async Task InvoiceNumberIsKeptWithTheCase()
        {
            long env = server.NewCase("Honda", "Civic");
            Assert.True(await DataReader.SetCaseParam(env, "qb_ref_inv_no", "1005"));
            Assert.True(await DataReader.ReadAllCaseParam());
            Assert.Contains(DefaultData.Instance.items_params, p => p.envelope_id == env && p.param == "qb_ref_inv_no" && p.value == "1005");
        }

        [Fact]
        public async Task PayPalPaymentLinkIsShortened()
        {
            long env = server.NewCase("Ford", "Focus");
            // as SendPayPalPaymentLink.Send_Click
            var hash = await DataReader.GetCryptoHash(new Dictionary<string, string>() { { "env_id", env.ToString() }, { "desc", "Deductible" }, { "amnt", "500" } });
            var link = await DataReader.GetShortLink(env, 2, $"https://customer.payments.example/paypalpay/{hash}", "");
            Assert.False(string.IsNullOrEmpty(hash));
            Assert.StartsWith("http://127.0.0.1:", link);
        }
    }
}
