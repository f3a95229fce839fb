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
            foreach (var arg in new[] { dll, "--port", Port.ToString(), "--data", DataDir })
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

        // sign-in as the start will do it: post `login`, keep the answer in SessionInfo, use the company's server
        private void SignIn(string login, string pass)
        {
            var p = new MultiPostSend();
            p.AddParam("action", "login");
            p.AddParam("login", login);
            p.AddParam("password", pass);
            var res = JObject.Parse(p.GetClearResp(DefaultData.Instance.URI + "/").GetAwaiter().GetResult());
            if ((string)res["status"] != "ok") throw new InvalidOperationException("sign-in failed: " + res);
            var r = res["result"];
            var s = SessionInfo.Instance;
            s.user_id = (int)r["user_id"];
            s.Name = (string)r["name"];
            s.login = login;
            s.pass = pass;
            s.company_id = (int)r["company_id"];
            s.company_type = (int)r["company_type"];
            s.roles = r["roles"].ToObject<System.Collections.Generic.List<int>>();
            s.role_acts = r["role_acts"].ToObject<System.Collections.Generic.List<int>>();
            s.def_ins = (int)r["def_ins"];
            s.Session = (string)r["session"];
            s.XUSERToken = (string)r["token"];
            s.companies = r["companies"].ToObject<System.Collections.Generic.List<UserCompanyData>>();
            DefaultData.Instance.URI = s.GetActiveIp().URL;
            DefaultData.Instance.SURI = s.GetActiveIp().URL + "/";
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
