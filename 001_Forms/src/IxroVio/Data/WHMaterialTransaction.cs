/*
 * Plain data holders for warehouse records: material transactions, material items, parts with
 * their parameters, statements and zero-labor entries. WHMaterialItem and WHStaitment keep extra
 * values twice, as a flat "key=value;" string in data and as the dictionary Data. ParseData
 * rebuilds the dictionary from the string, and SetValue changes the dictionary and then rewrites
 * the string, so the two stay matched. WHPart works out its status and flags from its Param list
 * and its envelope link.
 */
using IxroVio.Data.Abstract;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxroVio.Data {
    /// <summary>
    /// класс передачи транзакции по складу материалов
    /// </summary>
    public class WHMaterialTransaction {
        public int user_id { get; set; }
        public int type { get; set; }
        public long material_id { get; set; }
        public long invoice_id { get; set; }
        public double qty { get; set; }
        /// <summary>
        /// comment and data start as empty strings rather than null.
        /// </summary>
        public string comment { get; set; } = "";
        public string data { get; set; } = "";
    }

    /// <summary>
    /// item param in warehouse
    /// </summary>
    public partial class WHMaterialItem : DataDictionaryClass {

        public WHMaterialItem(){}
        /// <summary>
        /// Reads each field through JSONHelper; data must be filled before GetF1Vals runs, because
        /// the dictionary is built from that string.
        /// </summary>
        public WHMaterialItem(Newtonsoft.Json.Linq.JToken j) {
            this.id = Helpers.JSONHelper.GetLong(j["id"]);
            this.description = Helpers.JSONHelper.GetString(j["description"]);
            this.ref_num = Helpers.JSONHelper.GetString(j["ref_num"]);
            this.measure_type = (WHItemMeasureType)Helpers.JSONHelper.GetInt(j["measure_type"]);
            this.reference = Helpers.JSONHelper.GetInt(j["reference"]);
            this.data = Helpers.JSONHelper.GetString(j["data"]);
            this.qty = Helpers.JSONHelper.GetDouble(j["qty"]);
            this.date = Helpers.JSONHelper.GetDate(j["date"]);

            // Without this step Data would not reflect the data string just read from JSON.
            this.Data = GetF1Vals();
        }
        /// <summary>
        /// Copies the scalar fields, then parses data again, so the copy gets its own new
        /// dictionary and does not share one with the source item.
        /// </summary>
        public WHMaterialItem(WHMaterialItem wHMaterialItem) {
            this.id = wHMaterialItem.id;
            this.description = wHMaterialItem.description;
            this.ref_num = wHMaterialItem.ref_num;
            this.measure_type = wHMaterialItem.measure_type;
            this.reference = wHMaterialItem.reference;
            this.data = wHMaterialItem.data;
            this.qty = wHMaterialItem.qty;
            this.date = wHMaterialItem.date;

            this.Data = GetF1Vals();
        }
        public long id { get; set; }
        public string description { get; set; } = "";
        public string ref_num;
        public WHItemMeasureType measure_type { get; set; }
        public int reference { get; set; }
        /// <summary>
        /// DateTime.MinValue marks a date that has not been set.
        /// </summary>
        public DateTime date { get; set; } = DateTime.MinValue;
        public double qty { get; set; }

        /// <summary>
        /// Splits data on ';' and then each piece on '='. Pieces with no '=' are skipped, such as
        /// the empty piece after the final ';'. Only the first two parts are used, so "a=b=c" gives
        /// a→b. For example, "x=1;y=2;" gives {x:1, y:2}. A repeated key makes Dictionary.Add throw
        /// an ArgumentException.
        /// </summary>
        public Dictionary<string, string> GetF1Vals() {
            Dictionary<string, string> _outval = new Dictionary<string, string>();
            foreach (string item in this.data.Split(';')) {
                string[] itemval = item.Split('=');
                if (itemval.Length > 1) {
                    _outval.Add(itemval[0], itemval[1]);
                }
            }
            return _outval;
        }

        /// <summary>
        /// Uses the same parsing as GetF1Vals but stores the result in Data instead of returning
        /// it.
        /// </summary>
        public override void ParseData() {
            Dictionary<string, string> _outval = new Dictionary<string, string>();
            foreach (string item in this.data.Split(';')) {
                string[] itemval = item.Split('=');
                if (itemval.Length > 1) {
                    _outval.Add(itemval[0], itemval[1]);
                }
            }
            this.Data = _outval;
        }

        public override void SetValue(string k, string v) {
            // Takes ';' and '=' out of the value so it cannot break the format; for example,
            // "a;b=c" is stored as "abc". The key is not cleaned.
            v = v.Replace(";", "").Replace("=","");
            if (this.Data.ContainsKey(k)) {
                this.Data[k] = v;
            } else {
                this.Data.Add(k, v);
            }
            // Rebuilds the whole string from the dictionary in its enumeration order, and every
            // pair ends with ';'. For example, {x:1, y:2} becomes "x=1;y=2;".
            string _data = "";
            foreach (KeyValuePair<string, string> item in this.Data) {
                _data += $"{item.Key}={item.Value};";
            }
            this.data = _data;
        }
    }

    public static class WHMaterialItemVars {
        /// <summary>
        /// Static string fields holding key names; they are not readonly.
        /// </summary>
        public static string INVOICE_ID = "invoice_id";
        public static string OEM_NUM = "oem_number";
        public static string ALT_NUM = "alt_number";
        public static string PART_DESC = "description";
        public static string IS_PART = "is_part";
        public static string INVOICE_NUM = "inv_no";
        public static string PART_NET = "part_net";
        public static string VENDOR = "vendor";
        public static string CRG_NET = "charge_net";
        public static string USER_ADD = "user_add";
        public static string STORE_IN = "stored_in";
        public static string STORE_IN_TXT = "stored_in_txt";
    }

    public class WHPartParam {
        /// <summary>
        /// A named string value attached to a part, with id starting at 0.
        /// </summary>
        public WHPartParam() {
            this.id = 0;
        }
        public long id { get; set; }
        public long part_id { get; set; }
        public string param { get; set; }
        public string value { get; set; }
    }

    public partial class WHPart {
        /// <summary>
        /// Defaults: type AVAIL, quantity 1, all money fields 0, date_add set to now, and date_use
        /// set to MinValue, which GetRecDate shows as blank.
        /// </summary>
        public WHPart() {
            this.date_add = DateTime.Now;
            this.date_use = DateTime.MinValue;
            this.id = 0;
            this.type = (int)WHPartType.AVAIL;
            this.envelope_id = 0;
            this.core_charge = 0;
            this.company_id = 0;
            this.price = 0;
            this.qty = 1;
            this.list = 0;
            this.inv_no = "";
            this.net = 0;
            this.vendor_id = 0;
            this.comment = "";
            this._used = 0;
        }

        public WHPart(IxroVio.Data.DetailItem det) {
            this.date_add = DateTime.Now;
            this.date_use = DateTime.MinValue;
            this.id = 0;
            this.type = (int)WHPartType.AVAIL;
            this.oem_number = det.oem_number;
            this.alt_num = det.alt_num;
            this.line_description = det.line_description;
            this.db_ref = det.db_reference;
            this.envelope_id = det.envelope_id;
            this.core_charge = 0;
            this.company_id = 0;

            double _pr;
            // Uses act_price if it is positive and db_price otherwise. The value goes through
            // ToString and double.TryParse, and _pr is 0 if parsing fails. For example, act_price
            // 0 and db_price 12.5 give price 12.5, and list and net copy it.
            double.TryParse(((det.act_price > 0 ? det.act_price : det.db_price)).ToString(), out _pr);
            this.price = _pr;
            this.qty = det.qty;
            this.list = this.price;
            this.inv_no = "";
            this.net = this.price;
            this.vendor_id = 0;
            this.comment = "";
            this._used = 0;
        }


        public int id { get; set; }
        public int company_id { get; set; }
        public long envelope_id { get; set; }
        public int _used { get; set; }
        internal string case_status { get; set; } = "";
        public int core_charge { get; set; }
        public int db_ref { get; set; }
        public double price { get; set; }
        public double list { get; set; }
        public double net { get; set; }
        public int vendor_id { get; set; }
        public string comment { get; set; }
        public int type { get; set; }
        public DateTime date_add { get; set; }
        public DateTime date_use { get; set; }
        /// <summary>
        /// Returns an empty string while date_use is still MinValue. Otherwise it uses the MM/dd/yy
        /// pattern, where '/' becomes the current culture's date separator.
        /// </summary>
        public string GetRecDate() {
            string _out = "";
            if (this.date_use > DateTime.MinValue) {
                _out = this.date_use.ToString("MM/dd/yy");
            }
            return _out;
        }
        public string inv_no { get; set; }
        /// <summary>
        /// A "part_status" parameter, if there is one, overrides everything else. Otherwise the
        /// stored type is used, except that an AVAIL part with a positive envelope_id is reported
        /// as RETIRED.
        /// </summary>
        public int GetStatus() {
            int _type = (int)IxroVio.Data.WHPartType.AVAIL_USED;
            int _local_type_param = 0;
            if (GetIntParam("part_status", out _local_type_param)) {
                return _local_type_param;
            } else {
                _type = this.type;
                // деталь из старых заявок, привязанная к конверту, считается списанной
                if (_type == (int)IxroVio.Data.WHPartType.AVAIL && this.envelope_id > 0) {
                    _type = (int)IxroVio.Data.WHPartType.RETIRED;
                }

                return _type;
            }
        }
        /// <summary>
        /// Looks only at the first parameter with a matching name. It returns true whenever that
        /// parameter exists, even if its value is not an integer; for example, "abc" gives true
        /// with val 0.
        /// </summary>
        public bool GetIntParam(string param, out int val) {
            val = 0;
            bool _res = false;

            WHPartParam _part_param = this.Param.FirstOrDefault(i => i.param == param);
            if (_part_param != null) {
                int _val;
                int.TryParse(_part_param.value, out _val);
                val = _val;
                _res = true;
            }
            return _res;
        }
        /// <summary>
        /// Stops at the first parameter with a matching name. bool.TryParse ignores case, so "True"
        /// and "true" both give true; any value that will not parse gives false, as does a missing
        /// parameter.
        /// </summary>
        public bool GetBoolParam(string param) {
            bool _out = false;
            foreach (WHPartParam item in this.Param) {
                if (item.param == param) {
                    bool _v;
                    _out = bool.TryParse(item.value, out _v) ? _v : false;
                    break;
                }
            }
            return _out;
        }

        public int qty;
        /// <summary>
        /// Only a stored value of 1 reads as true, and any other number reads as false. The setter
        /// writes only 1 or 0.
        /// </summary>
        public bool Used {
            get {
                if (this._used == 1) {
                    return true;
                }
                return false;
            }
            set {
                if (value) {
                    this._used = 1;
                } else {
                    this._used = 0;
                }
            }
        }
        public int item_type { get; set; }
        public int unique_seq { get; set; }
        public string oem_number { get; set; } = "";
        public string line_description { get; set; } = "";
        /// <summary>
        /// Starts as an empty list, so GetStatus, GetIntParam and GetBoolParam can loop over it on
        /// a new instance.
        /// </summary>
        public List<WHPartParam> Param = new List<WHPartParam>();
        public string alt_num = "";
        public double m_qty { get; set; }
        public string env_no = "";
    }



    /// <summary>
    /// класс записи Statement в WH
    /// </summary>
    public class WHStaitmentResp {
        public WHStaitmentResp() { }
        public int inv_id { get; set; } = 0;
        public bool del_res { get; set; } = false;
        /// <summary>
        /// Starts as an empty list.
        /// </summary>
        public List<WHStaitment> staitments = new List<WHStaitment>();
    }
    /// <summary>
    /// класс записи Statement в WH
    /// </summary>
    public class WHStaitment : DataDictionaryClass {
        public int id { get; set; }
        public int user_id { get; set; }
        public int vendor_id { get; set; }
        /// <summary>
        /// These dates are held as long numbers read with GetLong, not as DateTime like
        /// WHMaterialItem.date.
        /// </summary>
        public long date { get; set; }
        public long date_from { get; set; }
        public long date_to { get; set; }
        public int status { get; set; }

        /// <summary>
        /// Parses data with the same "key=value;" rules as WHMaterialItem; a repeated key throws.
        /// </summary>
        public override void ParseData() {
            Dictionary<string, string> _outval = new Dictionary<string, string>();
            foreach (string item in this.data.Split(';')) {
                string[] itemval = item.Split('=');
                if (itemval.Length > 1) {
                    _outval.Add(itemval[0], itemval[1]);
                }
            }
            this.Data = _outval;
        }

        /// <summary>
        /// Removes ';' and '=' from the value, updates Data, then writes the whole data string
        /// again in the dictionary's order.
        /// </summary>
        public override void SetValue(string k, string v) {
            v = v.Replace(";", "").Replace("=","");
            if (this.Data.ContainsKey(k)) {
                this.Data[k] = v;
            } else {
                this.Data.Add(k, v);
            }
            string _data = "";
            foreach (KeyValuePair<string, string> item in this.Data) {
                _data += $"{item.Key}={item.Value};";
            }
            this.data = _data;
        }

        public WHStaitment() { }
        /// <summary>
        /// ParseData is called last, after data has been read, so Data matches the JSON "data"
        /// field.
        /// </summary>
        public WHStaitment(JToken j) {
            this.id = Helpers.JSONHelper.GetInt(j["id"]);
            this.user_id = Helpers.JSONHelper.GetInt(j["user_id"]);
            this.vendor_id = Helpers.JSONHelper.GetInt(j["vendor_id"]);
            this.status = Helpers.JSONHelper.GetInt(j["status"]);
            this.data = Helpers.JSONHelper.GetString(j["data"]);
            this.date = Helpers.JSONHelper.GetLong(j["date"]);
            this.date_from = Helpers.JSONHelper.GetLong(j["date_from"]);
            this.date_to = Helpers.JSONHelper.GetLong(j["date_to"]);
            this.ParseData();
        }


    }
    
    /// <summary>
    /// A plain holder of id, name, operation and ins_id; it does not derive from Exception, so it
    /// cannot be thrown.
    /// </summary>
    public class ZeroLaborException {
        
        public long id { get; set; }
        public string name { get; set; } = "";
        public string operation { get; set; } = "";
        /// <summary>
        /// -1 is what the parameterless constructor leaves in place.
        /// </summary>
        public int ins_id { get; set; } = -1;

        public ZeroLaborException(long _id, string _name, string op, int _ins) {
            this.id = _id;
            this.name = _name;
            this.operation = op;
            this.ins_id = _ins;
        }
        public ZeroLaborException() { }
    }

}
