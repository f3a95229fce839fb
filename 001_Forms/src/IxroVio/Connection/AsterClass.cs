using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;

namespace IxroVio.Connection
{
    public class Ring
    {
        public long CallerID1 {get; set;} = 0;
        public long CallerID2 { get; set; } = 0;
        public Dictionary<string, string> param { get; set; } = new Dictionary<string, string>();

        public string Uniqueid1 { get; set; } = "";
        public string Uniqueid2 { get; set; } = "";

        public string Event { get; set; } = "";
        public string Channel1 { get; set; } = "";
        public string Channel2 { get; set; } = "";
        public string Context { get; set; } = "";
        public string AMEvent { get; set; } = "";

    }
    public class AsterClass
    {
        public Socket clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        public List<Ring> calls = new List<Ring>();

        public void APP(string ip, string login, string pass, int port)
        {

            Console.WriteLine("Quick and Dirty Asterisk Manager Daemon Test:\n");

            int bytesRead = 0;
            try
            {
                clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                IPEndPoint serverEndPoint = new IPEndPoint(IPAddress.Parse(ip), port);
                clientSocket.Connect(serverEndPoint);

                WFEventManager.Event(this, Events.AsterSocketStart, null);
                clientSocket.Send(Encoding.ASCII.GetBytes("Action: Login\r\nUsername: " + login + "\r\nSecret: " + pass + "\r\nActionID: 1\r\n\r\n"));
            }
            catch (Exception e)
            {
                Data.Logger.LightSave(e);
            }

            
            string rest = "";
            do
            {
                var Buffer = new byte[400];
                try
                {
                    bytesRead = clientSocket.Receive(Buffer);

                }
                catch (Exception e)
                { bytesRead = 0; }

                // a read may hold several events and end inside one: each whole event is parsed, the rest waits for the next read
                var read = rest + Encoding.ASCII.GetString(Buffer, 0, bytesRead);
                int end = read.LastIndexOf("\r\n\r\n");
                rest = read.Substring(end < 0 ? 0 : end + 4);
                foreach (var response in read.Substring(0, end < 0 ? 0 : end + 4).Split(new[] { "\r\n\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Match AddCall = Regex.Match(response, @"Event: Newchannel", RegexOptions.IgnoreCase);
                    if (AddCall.Success)
                    {
                        string[] lines = response.Split("\n".ToCharArray());
                        ParseLines(lines);
                    }

                    Match bridges = Regex.Match(response, @"Event: Bridge", RegexOptions.IgnoreCase);
                    Match unlink = Regex.Match(response, @"Event: Unlink", RegexOptions.IgnoreCase);
                    if (bridges.Success || unlink.Success)
                    {
                        string[] lines = response.Split("\n".ToCharArray());
                        ParseLines(lines);
                    }

                    Match newchAM = Regex.Match(response, @"AM:Event: Newchannel", RegexOptions.IgnoreCase);
                    Match unlinkAM = Regex.Match(response, @"Event: Unlink", RegexOptions.IgnoreCase);
                    if (newchAM.Success || unlinkAM.Success)
                    {
                        string[] lines = response.Split("\n".ToCharArray());
                        ParseLines(lines);
                    }
                }

            }
            while (bytesRead != 0);

            Restart();
            Console.WriteLine("Connection to aster server lost.");


        }

        public void Restart()
        {
            if (WFSettings.Instance.AsteriskInfo.Connecting)
            {
                Thread.Sleep(5000);
                var retry = new Thread(() => APP(WFSettings.Instance.AsteriskInfo.ip, WFSettings.Instance.AsteriskInfo.login,
                    WFSettings.Instance.AsteriskInfo.pass, WFSettings.Instance.AsteriskInfo.port));
                retry.IsBackground = Thread.CurrentThread.IsBackground;
                retry.Start();
            }
        }

        public void ParseLines(string[] lines)
        {
            Dictionary<string, string> dr = new Dictionary<string, string>();
            foreach (string line in lines)
            {
                if (line.IndexOf("\r") == 0)
                    break;


                string[] words = line.Split(":".ToCharArray());
                try
                {
                    dr.Add(words[0].Trim(), words[1].Replace("\r", "").Trim());
                }
                catch (Exception ec)
                {
                    Logger.SaveText("CaNT PARSE: " + ec.Message);
                }
            }
            try
            {
                Ring r = new Ring();
                r.param = dr;
                long.TryParse(dr["CallerIDNum"], out long callerId1);
                r.CallerID1 = callerId1;
                r.CallerID2 = dr.Keys.Contains("AM:Event") ? Convert.ToInt64(dr["CallerID2"] ): 0;
                r.Event = dr["Event"];
                r.AMEvent = dr.Keys.Contains("AM:Event") ? dr["AM:Event"] : "";
                r.Context = dr["Context"];

                if (r.Event.IndexOf("Newchannel") > -1 || r.AMEvent.IndexOf("Newchannel") > -1)
                {
                    if (r.Context.IndexOf("from-trunk") > -1)
                    {
                        WFEventManager.Event(this, Events.AsterNewCall, r);
                    }
                }

            }
            catch (Exception ex)
            { Logger.LightSave(ex); }

        }

        public void StopSocket()
        {
            clientSocket.Disconnect(true);
            clientSocket.Close();
        }


        public void GetStatCalls()
        {
            clientSocket.Send(Encoding.ASCII.GetBytes("Action: COMMAND\r\n"));

            clientSocket.Send(Encoding.ASCII.GetBytes("command: core show channels verbose\r\n\r\n"));

        }

        public void SendCallFromExt(object num)
        {
            if (num == null)
                return;
            if (WFSettings.Instance.AsteriskInfo.extend != "")
            {
                try
                {
                    string number = (num.ToString() ?? "").Replace("\r", "").Replace("\n", "");

                    string asteriskCall = "Action: originate\r\n" +
                    "Channel: " + WFSettings.Instance.AsteriskInfo.tech + "/" + WFSettings.Instance.AsteriskInfo.extend + "\r\n"
                    + "WaitTime: 30\r\n"
                    + "CallerId: PhoneBook <" + number + ">\r\n"

                    + "Exten: " + number + "\r\n"
                    + "Variable: _SIPADDHEADER55=Call-Info: answer-after=0\r\n"
                    + "Context: " + WFSettings.Instance.AsteriskInfo.OutContext + "\r\n"
                    + "Priority: 1\r\n\r\n";

                    clientSocket.Send(Encoding.ASCII.GetBytes(asteriskCall));
                }
                catch (Exception ex)
                {
                    WMessageBox.Show("Asterisk connection error!\r\n" + ex.Message + "\r\n", true);
                }
            }
        }

        public void ParseResp(string s)
        {
            List<object> result = new List<object>();

            string[] lines = s.Split("\n".ToCharArray());

        }

        public List<string> SplitSpace(string[] s)
        {
            List<string> result = new List<string>();

            foreach(var st in s)
            {
                if (st != "")
                    result.Add(st);    
            }


            return result;
        }
    }
}
