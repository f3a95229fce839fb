/*
 * Holds one vendor invoice of a case report and its line items. It is built either from a JSON
 * token through the JSONHelper getters or directly from the four-value constructor. The JToken
 * constructor reads the scalar fields first and then hands the items array to ParseItems, which
 * appends one CaseReportInvoiceItem per element. CaseReportItem.GetCosts later sums net times qty
 * over the items and uses status to decide whether that total adds to the cost, subtracts from it
 * or is ignored.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Text;

namespace IxroVio.Data.Reports
{
    public class CaseReportInvoice
    {
        public List<CaseReportInvoiceItem> items = new List<CaseReportInvoiceItem>();
        public bool is_pm { get; set; }
        public long invoice_id { get; set; }
        public int vendor_id { get; set; }
        public int status { get; set; }
        public double amnt { get; set; }
        public string date { get; set; } = "";
        public string inv_no { get; set; } = "";
        public CaseReportInvoice()
        {

        }
        public CaseReportInvoice(JToken o)
        {
            invoice_id = Helpers.JSONHelper.GetInt(o["invoice_id"]);
            vendor_id = Helpers.JSONHelper.GetInt(o["vendor_id"]);
            status = Helpers.JSONHelper.GetInt(o["status"]);
            amnt = Helpers.JSONHelper.GetDouble(o["amnt"]);
            date = Helpers.JSONHelper.GetString(o["date"]);
            inv_no = Helpers.JSONHelper.GetString(o["inv_no"]);
            is_pm = Helpers.JSONHelper.GetBool(o["is_pm"]);
            ParseItems(o["items"]);
        }

        private void ParseItems(JToken jTokens)
        {
            try
            {
                foreach (var item in jTokens)
                {
                    // The JSON key unique_seq maps to uniq. GetCosts uses uniq to stop an estimate
                    // line from being costed again once an invoice item has covered it.
                    var obj = new CaseReportInvoiceItem()
                    {
                        db_ref = Helpers.JSONHelper.GetInt(item["db_ref"]),
                        uniq = Helpers.JSONHelper.GetInt(item["unique_seq"]),
                        desc = Helpers.JSONHelper.GetString(item["desc"]),
                        net = Helpers.JSONHelper.GetDouble(item["net"]),
                        qty = Helpers.JSONHelper.GetDouble(item["qty"]),
                    };
                    items.Add(obj);
                }
            }
            catch { throw; }
        }
        /// <summary>
        /// Leaves date and inv_no empty, is_pm false and items empty.
        /// </summary>
        public CaseReportInvoice(long invoice_id, int vendor_id, int status, double amnt)
        {
            this.invoice_id = invoice_id;
            this.vendor_id = vendor_id;
            this.status = status;
            this.amnt = amnt;
        }
    }
    public class CaseReportInvoiceItem
    {
        public int db_ref { get; set; }
        public int uniq { get; set; }
        public double net { get; set; }
        public double qty { get; set; }
        public string desc { get; set; } = "";
        public CaseReportInvoiceItem()
        {

        }
    }



}
