using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using QBProxyApp.QuickBooks;
using Xunit;

namespace QBProxyApp.Tests
{
    // Each test starts QBProxyApp.exe under `xvfb-run -a mono` with a fresh folder as its argument
    // and writes requests into that folder's files as IxroVio's QBProxyWatcher does.
    public class QBProxyAppTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("qbproxy").FullName;
        private readonly StringBuilder output = new StringBuilder();
        private Process app;

        private string ReqFile => Path.Combine(dir, "QBReqMemoryFile");
        private string ResFile => Path.Combine(dir, "QBResMemoryFile");
        private string OnlineFile => Path.Combine(dir, "QBOnlineFile");

        private void Start()
        {
            string exe = typeof(QBProxyAppTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .First(a => a.Key == "QBProxyAppExe").Value;
            Assert.True(File.Exists(exe), "not built: " + exe);
            var psi = new ProcessStartInfo("xvfb-run") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var arg in new[] { "-a", "mono", exe, dir })
                psi.ArgumentList.Add(arg);
            app = Process.Start(psi);
            app.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            app.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            app.BeginOutputReadLine();
            app.BeginErrorReadLine();
        }

        // Writes a request and reads the answer as QBProxyWatcher.WriteAsync/ResponseAsync do.
        private QBMessage Exchange(QBMessage request)
        {
            File.WriteAllText(ReqFile, request.ToHashString());
            var until = DateTime.Now.AddSeconds(30);
            while (DateTime.Now < until && !app.HasExited)
            {
                if (File.Exists(ResFile) && new FileInfo(ResFile).Length > 5)
                {
                    var response = new QBMessage(File.ReadAllText(ResFile));
                    File.WriteAllText(ResFile, "1");
                    return response;
                }
                Thread.Sleep(200);
            }
            throw new Xunit.Sdk.XunitException("no response; QBProxyApp printed:\n" + output);
        }

        [Fact]
        public void AnswersConnectAndQbXmlRequest()
        {
            Start();
            var connect = Exchange(new QBMessage(1, "RenvaRaTest", "RenvaRaTest1265", "", ""));
            Assert.Equal(1, connect.type);
            Assert.Equal("True", connect.XML);
            Assert.Equal("1", File.ReadAllText(ReqFile));

            string rq = "<?xml version=\"1.0\"?><?qbxml version=\"qb_max_vers\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\">" +
                "<CustomerAddRq requestID=\"7\"><CustomerAdd><Name>Ann Lee</Name><Phone>555-0100</Phone></CustomerAdd></CustomerAddRq>" +
                "</QBXMLMsgsRq></QBXML>";
            var answer = Exchange(new QBMessage(2, "RenvaRaTest", "RenvaRaTest1265", rq, "1700000000"));
            Assert.Equal("1700000000", answer.guid);
            var rs = XDocument.Parse(answer.XML).Root.Element("QBXMLMsgsRs").Element("CustomerAddRs");
            Assert.Equal("0", (string)rs.Attribute("statusCode"));
            Assert.Equal("7", (string)rs.Attribute("requestID"));
            Assert.Equal("Ann Lee", (string)rs.Element("CustomerRet").Element("Name"));
            Assert.Equal("555-0100", (string)rs.Element("CustomerRet").Element("Phone"));
        }

        [Fact]
        public void EndsByItselfWhenNoRequestComes()
        {
            var started = Stopwatch.StartNew();
            Start();
            // MemoryWhacher exits after more than 50 ticks of 2 s with no request.
            Assert.True(app.WaitForExit(TimeSpan.FromSeconds(150)), "still running; printed:\n" + output);
            Assert.InRange(started.Elapsed.TotalSeconds, 95, 150);
            Assert.Equal(0, app.ExitCode);
            Assert.Equal("", File.ReadAllText(OnlineFile));
        }

        public void Dispose()
        {
            if (app != null && !app.HasExited)
                app.Kill(true);
            app?.WaitForExit();
            Directory.Delete(dir, true);
        }
    }
}
