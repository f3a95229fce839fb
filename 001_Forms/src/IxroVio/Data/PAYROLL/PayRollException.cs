using IxroVio.Data.Abstract;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;

namespace IxroVio.Data.PAYROLL
{
    /// <summary>
    /// A payroll rule for estimate lines: lines that match it are not assigned, assigned to a user,
    /// decreased or set to a value (type, see PEXTypes; settings in data as k=v;, read with GetIntData/GetDoubleData)
    /// </summary>
    public class PayRollException : DataDictionaryClass
    {
        public int id { get; set; }
        public int company_id { get; set; }
        public int type { get; set; }
        public int db_ref { get; set; }
        public string name { get; set; } = "";
        public string description { get; set; } = "";
        public string labor { get; set; } = "";
        public string operation { get; set; } = "";

        public PEXTypes Type => (PEXTypes)type;

        public PayRollException()
        {
        }

        public PayRollException(JToken j)
        {
            id = JSONHelper.GetInt(j["id"]);
            company_id = JSONHelper.GetInt(j["company_id"]);
            type = JSONHelper.GetInt(j["type"]);
            db_ref = JSONHelper.GetInt(j["db_ref"]);
            name = JSONHelper.GetString(j["name"]);
            description = JSONHelper.GetString(j["description"]);
            labor = JSONHelper.GetString(j["labor"]);
            operation = JSONHelper.GetString(j["operation"]);
            data = JSONHelper.GetString(j["data"]);
            ParseData();
        }

        public bool Check(string desc)
        {
            return !string.IsNullOrEmpty(description) && desc.Trim().ToUpper() == description.Trim().ToUpper();
        }

        public bool Check(DetailItem d)
        {
            if (!string.IsNullOrEmpty(description) && !Check(d.line_description ?? ""))
                return false;
            if (!string.IsNullOrEmpty(labor) && (d.labor_type ?? "").Trim().ToUpper() != labor.Trim().ToUpper())
                return false;
            if (!string.IsNullOrEmpty(operation) && (d.operation_type ?? "").Trim() != operation.Trim())
                return false;
            if (db_ref > 0 && d.db_reference != db_ref)
                return false;
            return !string.IsNullOrEmpty(description) || !string.IsNullOrEmpty(labor) || !string.IsNullOrEmpty(operation) || db_ref > 0;
        }
    }
}
