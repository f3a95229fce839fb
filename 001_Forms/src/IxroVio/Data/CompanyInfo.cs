/*
 * Holds a company's contact and identity fields and fills them from a Json.NET token, either at
 * construction or later through Parse, which reads the same keys. Export folders come separately,
 * from a list of "key=value" strings handled by ParseEmsFolders. Neither JSON path sets
 * company_type, which keeps its initializer value of 1 unless assigned directly.
 */
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;

namespace IxroVio.Data
{
    public class CompanyInfo
    {
        public string Name { get; set; }
        public string Addr { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Lic { get; set; }
        public string Abbr { get; set; }

        public string logo { get; set; }
        public Dictionary<string, string> EmsExportFolders { get; set; } = new Dictionary<string, string>();
        public int company_id { get; set; }
        public int company_type { get; set; } = 1;


        /// <summary>
        /// Gives every string property an empty value rather than null; company_type is not set
        /// here and stays 1.
        /// </summary>
        public CompanyInfo()
        {
            Name = "";
            Addr = "";
            Email = "";
            Phone = "";
            Lic = "";
            Abbr = "";
            logo = "";
            company_id = 0;
        }
        /// <summary>
        /// Unlike Parse, this has no null check, so a null token fails on the first indexer access.
        /// </summary>
        public CompanyInfo(JToken j)
        {
            Name = JSONHelper.GetString(j["Name"]);
            Addr = JSONHelper.GetString(j["Addr"]);
            Email = JSONHelper.GetString(j["Email"]);
            Phone = JSONHelper.GetString(j["Phone"]);
            Lic = JSONHelper.GetString(j["Lic"]);
            Abbr = JSONHelper.GetString(j["Abbr"]);
            logo = JSONHelper.GetString(j["logo"]);
            company_id = JSONHelper.GetInt(j["company_id"]);
        }

        public void Parse(JToken j)
        {
            // A null token leaves every current value as it was.
            if (j == null)
            {
                return;
            }
            Name = JSONHelper.GetString(j["Name"]);
            Addr = JSONHelper.GetString(j["Addr"]);
            Email = JSONHelper.GetString(j["Email"]);
            Phone = JSONHelper.GetString(j["Phone"]);
            Lic = JSONHelper.GetString(j["Lic"]);
            Abbr = JSONHelper.GetString(j["Abbr"]);

            logo = JSONHelper.GetString(j["logo"]);
            company_id = JSONHelper.GetInt(j["company_id"]);
        }


        public void ParseEmsFolders(JToken jToken)
        {
            try
            {
                EmsExportFolders = new Dictionary<string, string>();

                foreach (JToken j in jToken)
                {
                    // Splits on every '=', so "a=b" maps a to b, "a=b=c" keeps only b, and an
                    // entry with no '=' is skipped.
                    string[] d = JSONHelper.GetString(j).Split('=');
                    if (d.Length > 1)
                    {
                        // A repeated key makes Add throw, and the catch ends the loop with only
                        // the earlier entries kept; a null token also lands there, leaving the
                        // freshly reset map empty.
                        EmsExportFolders.Add(d[0], d[1]);
                    }
                }
            }
            catch
            {

            }

        }
    }
}
