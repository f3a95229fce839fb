using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using IxroVio.Connection;
using IxroVio.Data;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxroVio.Tests
{
    // Starts the built back-end stand-in on a free loopback port with a fresh data folder, points
    // DefaultData's URI/SURI at it, signs in and fills SessionInfo from the `login` answer; stops it after.
    public sealed class ServerFixture : IDisposable
    {
        private readonly Process server;
        private readonly StringBuilder output = new StringBuilder();
        public string DataDir { get; } = Directory.CreateTempSubdirectory("ixroviosrv").FullName;
        public int Port { get; }
        // the event socket and Asterisk manager stand-ins of the same program
        public int SocketPort { get; } = FreePort();
        public int AsterPort { get; } = FreePort();

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        public ServerFixture()
        {
            string dll = typeof(ServerFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .First(a => a.Key == "IxroVioServerDll").Value;
            if (!File.Exists(dll)) throw new InvalidOperationException("not built: " + dll);
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var arg in new[] { dll, "--port", Port.ToString(), "--data", DataDir, "--socket-port", SocketPort.ToString(), "--aster-port", AsterPort.ToString() })
                psi.ArgumentList.Add(arg);
            server = Process.Start(psi);
            server.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            server.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();

            string url = $"http://127.0.0.1:{Port}";
            DefaultData.Instance.URI = url;
            DefaultData.Instance.SURI = url + "/";
            var until = DateTime.Now.AddSeconds(30);
            while (!Listening())
            {
                if (server.HasExited || DateTime.Now > until)
                    throw new InvalidOperationException("IxroVioServer did not start:\n" + output);
                Thread.Sleep(200);
            }
            SignIn("admin", "admin");
        }

        private bool Listening()
        {
            try
            {
                using var c = new TcpClient();
                c.Connect(IPAddress.Loopback, Port);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        // sign-in as the start does it: DataReader.SignIn fills SessionInfo, SetCompany points URI at the company's server
        private void SignIn(string login, string pass)
        {
            string error = DataReader.SignIn(login, pass).GetAwaiter().GetResult();
            if (error != null) throw new InvalidOperationException("sign-in failed: " + error);
            DataReader.SetCompany(SessionInfo.Instance.companies[0].company_id);
            DefaultData.Instance.SURI = DefaultData.Instance.URI + "/";
        }

        // a case on the server for a test to work on (the client's AddNewCase needs the WPF-bound WFItem)
        public long NewCase(string make, string model)
        {
            var p = new MultiPostSend();
            p.AddParam("action", "mob_save_new_case");
            p.AddParam("make", make);
            p.AddParam("model", model);
            p.AddParam("case_owner_id", SessionInfo.Instance.user_id.ToString());
            p.AddParam("company_id", SessionInfo.Instance.company_id.ToString());
            var res = JObject.Parse(p.GetResp(DefaultData.Instance.URI + "/").GetAwaiter().GetResult());
            return (long)res["result"]["envelope_id"];
        }

        public void Dispose()
        {
            try
            {
                if (!server.HasExited)
                {
                    server.Kill();
                    server.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException)
            {
            }
            server.Dispose();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
