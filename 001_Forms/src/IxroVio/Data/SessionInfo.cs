using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace IxroVio.Data
{
    /// <summary>
    /// The signed-in user: who they are, their roles, the companies they may work in (with each company's
    /// server and server token) and the active company's params. Filled after sign-in and kept in sFile.
    /// </summary>
    public partial class SessionInfo
    {
        public static SessionInfo _instance;
        public static SessionInfo Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SessionInfo();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// The file (in DefaultData.cFolder) that keeps the session between starts
        /// </summary>
        public static string sFile = "session.dat";

        public int user_id { get; set; }
        public int company_id { get; set; }
        public int company_type { get; set; }
        public List<int> roles = new List<int>();
        public List<int> role_acts = new List<int>();
        public string Name { get; set; } = "";
        public string login { get; set; } = "";
        public string pass { get; set; } = "";
        public string Session { get; set; } = "";
        public string XUSERToken { get; set; } = "";
        public int def_ins { get; set; }
        public bool IsReferal { get; set; }
        public bool IsEstimatorSeeAll { get; set; }
        public List<UserCompanyData> companies = new List<UserCompanyData>();
        public Dictionary<string, string> company_params = new Dictionary<string, string>();

        /// <summary>
        /// Reads the session that sign-in saved: base64 of the SessionInfo as JSON
        /// </summary>
        public static void UnhashInfo(string hashed)
        {
            string json = Encoding.UTF8.GetString(Convert.FromBase64String(hashed.Trim()));
            Instance = JsonConvert.DeserializeObject<SessionInfo>(json);
        }

        public UserCompanyData GetCompany(int cid)
        {
            return companies.FirstOrDefault(i => i.company_id == cid);
        }

        /// <summary>
        /// The server token of the company the requests go to: dfc when set, else the active company
        /// </summary>
        public string GetServerToken(int dfc)
        {
            var c = GetCompany(dfc > 0 ? dfc : company_id);
            if (c == null)
            {
                return "";
            }
            var ip = c.ipList.FirstOrDefault(i => i.isChecked) ?? c.ipList.FirstOrDefault();
            if (ip != null && !string.IsNullOrEmpty(ip.stoken))
            {
                return ip.stoken;
            }
            return c.XSERVERToken ?? "";
        }

        /// <summary>
        /// The server of the active company: the chosen one, else its first
        /// </summary>
        public DCListItem GetActiveIp()
        {
            var c = GetCompany(company_id);
            if (c == null)
            {
                return null;
            }
            return c.ipList.FirstOrDefault(i => i.isChecked) ?? c.ipList.FirstOrDefault();
        }

        public bool CheckRoleAct(RoleActionsTypes act)
        {
            return role_acts.Contains((int)act);
        }

        public bool IsManagerOrEstim()
        {
            return roles.Contains((int)UserRole.ADMIN) || roles.Contains((int)UserRole.OWNER) || roles.Contains((int)UserRole.ESTIMATOR);
        }

        public bool GetCompanyParams(string name, out string value)
        {
            return company_params.TryGetValue(name, out value);
        }

        public void AddCompanyParam(string name, string value)
        {
            company_params[name] = value;
        }

        /// <summary>
        /// Sales tax on an amount, at WFSettings.TaxAmnt percent
        /// </summary>
        public double GetCompanyTax(double amount)
        {
            return Math.Round(amount * WFSettings.Instance.TaxAmnt / 100, 2);
        }

        public double GetCompanyTax(string amount)
        {
            double.TryParse(amount, NumberStyles.Any, CultureInfo.InvariantCulture, out double a);
            return GetCompanyTax(a);
        }

        /// <summary>
        /// The QuickBooks Online tax code chosen for each invoice line description (company param qb_tax_items)
        /// </summary>
        public Dictionary<string, string> GetCompanyTaxQBItems()
        {
            GetCompanyParams("qb_tax_items", out string json);
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(json ?? "") ?? new Dictionary<string, string>();
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// The labor rates of each insurance, in the company params
        /// </summary>
        [JsonIgnore]
        public LaborRateSetting laborRateSetting = new LaborRateSetting();

        // payroll: company params read as a flag ("true"/"1") and as a number
        public bool GetBoolCompanyParams(string name)
        {
            if (!GetCompanyParams(name, out string value))
                return false;
            value = (value ?? "").Trim().ToLower();
            return value == "true" || value == "1";
        }

        public bool GetDoubleCompanyParams(string name, out double value)
        {
            value = 0;
            return GetCompanyParams(name, out string s) && double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
        }
    }
}
