/*
 * Writes text files into the data folder and restores session data from one of them, alongside
 * plain data shapes for a user's company and its server entries. SaveData and ReadSession swallow
 * their own failures, so callers get no sign that a write or read did not happen. DCListItem.URL
 * builds an http address from ip and port, with one fixed ip mapped to a named host.
 */
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace IxroVio.Data
{
    public class WFConfig
    {
        public List<Persons> BodyEst = new List<Persons>();
        public string Logininfo { get; set; }
        public string DCUrl { get; set; }
        public WFConfig()
        {

        }
        public static void SaveData(string data, string pfile)
        {
            // Runs outside the try, so a failure to create the folder reaches the caller, unlike
            // the write errors below.
            if (!Directory.Exists(DefaultData.Instance.cFolder))
            {
                Directory.CreateDirectory(DefaultData.Instance.cFolder);
            }
            try
            {
                // Stored as UTF-8 bytes; GetBytes adds no byte-order mark.
                byte[] data0 = Encoding.UTF8.GetBytes(data);
                string p_Save = Path.Combine(DefaultData.Instance.cFolder, pfile);
                if (File.Exists(p_Save))
                {
                    // The old file is removed first because FileMode.CreateNew throws when the
                    // file already exists.
                    File.Delete(p_Save);
                }
                using (var fs = File.Open(p_Save, FileMode.CreateNew))
                {
                    fs.Write(data0, 0, data0.Length);
                }
            }
            catch
            {

            }
        }
        public static void ReadSession()
        {
            try
            {
                string p_Save = Path.Combine(DefaultData.Instance.cFolder, SessionInfo.sFile);
                string hashed = File.ReadAllText(p_Save);
                // The raw file text is handed to SessionInfo.UnhashInfo unchanged; a missing file
                // or any failure there is ignored.
                SessionInfo.UnhashInfo(hashed);
            }
            catch
            {

            }
        }

    }

    public class UserCompanyData
    {
        public int company_id { get; set; }
        public int company_type = 0;
        public List<DCListItem> ipList = new List<DCListItem>();
        public List<int> userRoles = new List<int>();
        public string XSERVERToken = "";
    }
    public class DCListItem
    {
        public DCListItem()
        {
            isChecked = false;
        }
        public string url { get; set; }
        public string company { get; set; }
        public int company_id { get; set; }

        public string stoken { get; set; }
        public string ip { get; set; }
        public int port { get; set; }
        public bool isChecked { get; set; }
        public string URL
        {
            get
            {
                if (ip == "10.10.10.10")
                {
                    return $"http://{ip.Replace("10.10.10.10", "socket.service.example")}";
                }
                else
                {
                    return $"http://{ip}:{port}";
                }

            }
        }
    }
}
