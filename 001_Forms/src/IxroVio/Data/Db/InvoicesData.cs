/*
 * Models an invoice with its item lines and named string parameters, built empty, from a JSON
 * token, or as a copy of another invoice. The JSON constructor reads fields through JSONHelper,
 * parses Items and Params, then stamps the invoice number onto each item. Parameters are looked up
 * by exact name, the first match winning, and read as text, int, bool or date; InvoiceParamsName
 * holds parameter names. Items convert to DetailItem lines, and SetTotal recomputes total from
 * them.
 */
using System;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;

namespace IxroVio.Data
{
    internal class InvoicesData
    {
    }

    public partial class WHInvoice
    {
        /// <summary>
        /// restock, f_status, type, is_fixed and who_pay keep their default 0; both dates take the
        /// current time.
        /// </summary>
        public WHInvoice()
        {
            id = 0;
            date_invoice = DateTime.Now;
            date_shipped = DateTime.Now;
            parts = 0;
            freight = 0;
            tax = 0;
            total = 0;
            vendor_id = 0;
            envelope_id = 0;
            company_id = 0;
            ro_num = "";
            inv_no = "";
        }

        /// <summary>
        /// SetItemInvNo must run after inv_no and Items are set, since it copies inv_no onto each
        /// parsed item.
        /// </summary>
        public WHInvoice(JToken o)
        {
            id = JSONHelper.GetLong(o["id"]);
            envelope_id = JSONHelper.GetLong(o["envelope_id"]);
            company_id = JSONHelper.GetInt(o["company_id"]);
            vendor_id = JSONHelper.GetInt(o["vendor_id"]);
            inv_no = JSONHelper.GetString(o["inv_no"]);
            ro_num = JSONHelper.GetString(o["ro_num"]);
            date_invoice = JSONHelper.GetDate(o["date_invoice"]);
            date_shipped = JSONHelper.GetDate(o["date_shipped"]);
            parts = JSONHelper.GetDecimal(o["parts"]);
            freight = JSONHelper.GetDecimal(o["freight"]);
            tax = JSONHelper.GetDecimal(o["tax"]);
            restock = JSONHelper.GetDecimal(o["restock"]);
            total = JSONHelper.GetDecimal(o["total"]);
            f_status = JSONHelper.GetInt(o["f_status"]);
            type = JSONHelper.GetInt(o["type"]);
            is_fixed = JSONHelper.GetInt(o["is_fixed"]);
            who_pay = JSONHelper.GetInt(o["who_pay"]);
            Items = GetItems(o["Items"]);
            Params = GetParams(o["Params"]);
            SetItemInvNo();
        }

        /// <summary>
        /// Reads the first parameter with exactly this name; false when it is absent or its value
        /// isn't "true" or "false" in any case.
        /// </summary>
        public bool GetBoolParam(string pPD)
        {
            var item = Params.FirstOrDefault(i => i.param == pPD);
            if (item != null)
            {
                bool.TryParse(item.value, out bool result);
                return result;
            }
            return false;
        }

        /// <summary>
        /// True, with dt set, only when the parameter exists and parses as a date; otherwise false
        /// with dt at DateTime.MinValue.
        /// </summary>
        public bool GetDateTimeParam(string pPD, out DateTime dt)
        {
            dt = DateTime.MinValue;
            var item = Params.FirstOrDefault(i => i.param == pPD);
            if (item != null)
            {
                if (DateTime.TryParse(item.value, out var result))
                {
                    dt = result;
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// A new copy with id 0 and both dates today at midnight, while amounts and codes carry
        /// over. Params is not copied and stays empty, and is_fixed stays 0.
        /// </summary>
        public WHInvoice(WHInvoice inv)
        {
            id = 0;
            envelope_id = inv.envelope_id;
            company_id = inv.company_id;
            vendor_id = inv.vendor_id;
            inv_no = inv.inv_no;
            ro_num = inv.ro_num;
            date_invoice = DateTime.Today;
            date_shipped = DateTime.Today;
            parts = inv.parts;
            freight = inv.freight;
            tax = inv.tax;
            restock = inv.restock;
            type = inv.type;
            f_status = inv.f_status;
            who_pay = inv.who_pay;
            total = inv.total;
            Items = NewItems(inv.Items);
        }

        /// <summary>
        /// Copies each line into a new object, keeping its id and invoice_id; m_qty and item_type
        /// are not copied and stay 0.
        /// </summary>
        private List<WHInvoiceItem> NewItems(List<WHInvoiceItem> items)
        {
            var l = new List<WHInvoiceItem>();
            foreach (var it in items)
            {
                var n = new WHInvoiceItem();
                n.alt_num = it.alt_num;
                n.comm = it.comm;
                n.db_ref = it.db_ref;
                n.description = it.description;
                n.id = it.id;
                n.invoice_id = it.invoice_id;
                n.inv_no = it.inv_no;
                n.is_core = it.is_core;
                n.list = it.list;
                n.net = it.net;
                n.oem_number = it.oem_number;
                n.price = it.price;
                n.qty = it.qty;
                n.tmp_stat = it.tmp_stat;
                n.unique_seq = it.unique_seq;
                l.Add(n);
            }
            return l;
        }

        /// <summary>
        /// Empty string when no parameter has this name.
        /// </summary>
        public string GetStringPar(string sTATUS)
        {
            string res = "";
            var item = Params.FirstOrDefault(i => i.param == sTATUS);
            if (item != null)
            {
                res = item.value;
            }
            return res;
        }

        /// <summary>
        /// 0 when the parameter is absent or its value isn't an integer.
        /// </summary>
        public int GetIntPar(string sTATUS)
        {
            int res = 0;
            var item = Params.FirstOrDefault(i => i.param == sTATUS);
            if (item != null)
            {
                int.TryParse(item.value, out int s);
                res = s;
            }
            return res;
        }

        /// <summary>
        /// Reads the "f_status" parameter, not the f_status property, so the two can differ: after
        /// SetStatus(3) the property keeps its old value.
        /// </summary>
        public int GetStatus()
        {
            return GetIntPar("f_status");
        }

        public void SetItemInvNo()
        {
            foreach (var item in Items)
            {
                item.inv_no = inv_no;
            }
        }

        /// <summary>
        /// A null token gives an empty list; otherwise parsing stops at the first item that throws,
        /// keeping the items before it.
        /// </summary>
        private List<WHInvoiceItem> GetItems(JToken jToken)
        {
            var l = new List<WHInvoiceItem>();
            if (jToken == null)
                return l;
            try
            {
                foreach (var o in jToken)
                {
                    var i = new WHInvoiceItem(o);
                    l.Add(i);
                }
            }
            catch { }

            return l;
        }

        /// <summary>
        /// Sum of net × qty over Items: lines (net 12.50, qty 2) and (net 3, qty 1) give 28.00;
        /// parts, freight, tax and restock are not added.
        /// </summary>
        internal void SetTotal()
        {
            total = 0;
            foreach (var i in Items)
            {
                total += i.net * i.qty;
            }
        }

        /// <summary>
        /// Entries whose param came out null are dropped, as when the WHInvoiceParam constructor
        /// caught an error before setting it.
        /// </summary>
        private List<WHInvoiceParam> GetParams(JToken jToken)
        {
            var l = new List<WHInvoiceParam>();
            if (jToken == null)
                return l;
            try
            {
                foreach (var o in jToken)
                {
                    var i = new WHInvoiceParam(o);
                    if (i.param != null)
                        l.Add(i);
                }
            }
            catch { }
            return l;
        }

        public long id { get; set; }
        public long envelope_id { get; set; }
        public int company_id { get; set; }
        public string inv_no { get; set; }
        public string ro_num { get; set; }
        public DateTime date_shipped { get; set; }
        public DateTime date_invoice { get; set; }
        public decimal parts { get; set; }
        public decimal freight { get; set; }
        public decimal tax { get; set; }
        public decimal total { get; set; }
        public int vendor_id { get; set; }
        public int f_status { get; set; }
        public int type { get; set; }
        public int is_fixed { get; set; }
        public int who_pay { get; set; }
        public decimal restock { get; set; }
        public List<WHInvoiceItem> Items = new List<WHInvoiceItem>();

        public List<WHInvoiceParam> Params = new List<WHInvoiceParam>();

        internal string case_status { get; set; } = "";

        /// <summary>
        /// js must be a JSON object whose property values are items; the keys are ignored, so
        /// {"a":{...},"b":{...}} appends two items. Bad JSON leaves Items as they were. Appended
        /// items keep inv_no "", since SetItemInvNo is not called here.
        /// </summary>
        public void AddListFromOas(string js)
        {
            try
            {
                var o = JObject.Parse(js);
                var s = GetItems(new JArray(o.Properties().Select(p => p.Value)));
                Items.AddRange(s);
            }
            catch { }
        }

        /// <summary>
        /// Case-sensitive substring match on the name, so "image" selects "image", "image_1" and
        /// "front_image"; values come in Params order.
        /// </summary>
        public List<string> GetStringParS(string iMAGE)
        {
            var l = new List<string>();
            foreach (var p in Params.Where(i => i.param.Contains(iMAGE)).ToList())
            {
                l.Add(p.value);
            }
            return l;
        }

        /// <summary>
        /// Changes or adds only the "f_status" parameter; the f_status property is left as it is.
        /// </summary>
        public void SetStatus(int v)
        {
            var param = Params.FirstOrDefault(i => i.param == "f_status");
            if (param != null)
            {
                param.value = v.ToString();
            }
            else
                Params.Add(new WHInvoiceParam { param = "f_status", value = v.ToString() });
        }
    }

    public partial class WHInvoiceItem
    {
        public WHInvoiceItem()
        {
            db_ref = 0;
        }

        /// <summary>
        /// inv_no isn't read from the JSON and stays "" until the owning invoice calls
        /// SetItemInvNo.
        /// </summary>
        public WHInvoiceItem(JToken o)
        {
            id = JSONHelper.GetInt(o["id"]);
            db_ref = JSONHelper.GetInt(o["db_ref"]);
            unique_seq = JSONHelper.GetInt(o["unique_seq"]);
            invoice_id = JSONHelper.GetLong(o["invoice_id"]);
            oem_number = JSONHelper.GetString(o["oem_number"]);
            alt_num = JSONHelper.GetString(o["alt_num"]);
            comm = JSONHelper.GetString(o["comm"]);
            description = JSONHelper.GetString(o["description"]);
            price = JSONHelper.GetDecimal(o["price"]);
            net = JSONHelper.GetDecimal(o["net"]);
            list = JSONHelper.GetDecimal(o["list"]);
            qty = JSONHelper.GetInt(o["qty"]);
            m_qty = JSONHelper.GetDouble(o["m_qty"]);
            is_core = JSONHelper.GetInt(o["is_core"]);
            item_type = JSONHelper.GetInt(o["item_type"]);
        }

        public long id { get; set; }
        public long invoice_id { get; set; }
        public string oem_number { get; set; }
        public string description { get; set; }
        public decimal price { get; set; }
        public decimal net { get; set; }
        public decimal list { get; set; }
        public int qty { get; set; }
        public double m_qty { get; set; }
        public int db_ref;
        public string alt_num;
        public int unique_seq { get; set; }
        public string comm;
        public string inv_no { get; set; } = "";
        public int is_core { get; set; }
        /// <summary>
        /// Stays -1 unless set; NewItems copies it over.
        /// </summary>
        public int tmp_stat = -1;

        /// <summary>
        /// Clears net, list and both ids; price, qty and the text fields stay.
        /// </summary>
        public void SetRepairs()
        {
            net = 0;
            list = 0;
            invoice_id = 0;
            id = 0;
        }

        /// <summary>
        /// act_price takes net, not price, and envelope_id is 0.
        /// </summary>
        public DetailItem ToDetail()
        {
            var d = new DetailItem();
            d.oem_number = this.oem_number;
            d.line_description = this.description;
            d.alt_num = this.alt_num;
            d.unique_sequence = this.unique_seq;
            d.db_reference = this.db_ref;
            d.act_price = this.net;
            d.qty = qty;
            d.envelope_id = 0;
            return d;
        }

        public int item_type { get; set; }
    }

    public class WHInvoiceParam
    {
        public WHInvoiceParam()
        {
        }

        /// <summary>
        /// An exception part way leaves the later fields unset; a null param makes GetParams drop
        /// the entry.
        /// </summary>
        public WHInvoiceParam(JToken o)
        {
            try
            {
                id = JSONHelper.GetInt(o["id"]);
                param = JSONHelper.GetString(o["param"]);
                value = JSONHelper.GetString(o["value"]);
                invoice_id = JSONHelper.GetLong(o["invoice_id"]);
            }
            catch { }
        }

        public int id { get; set; }
        public string param { get; set; }
        public string value { get; set; }
        public long invoice_id { get; set; }
    }

    /// <summary>
    /// STATUS is the name GetStatus and SetStatus use. The first six names are const; the rest are
    /// static fields, which can be reassigned and can't serve as case labels.
    /// </summary>
    public static class InvoiceParamsName
    {
        public const string STATUS = "f_status";
        public const string WHO_PAY = "who_pay";
        public const string USER_PAY = "user_pay";
        public const string RETURN = "returned";
        public const string IMAGE = "image";
        public const string PPD = "part_price_difference";
        public static string NOTES = "notes";
        public static string WHPARITEM = "whpart_item";
        public static string INV_CUR_DATE = "current_inv_date";
        public static string INV_TAX = "inv_tax";
        public static string REASON = "return_reason";
    }
}
