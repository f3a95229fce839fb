/*
 * Shapes an invoice history record and its line items. ReqInvoiceHistory holds header fields such
 * as inv_no, ro_num, invoice and shipping dates, freight, tax text, total and status codes. Its
 * items list holds ReqItems rows, each with part numbers, description, quantities, and price, net
 * and list amounts.
 */
using System;
using System.Collections.Generic;

namespace IxroVio.Data.DataInfo
{
    public class ReqInvoiceHistory
    {
        public ReqInvoiceHistory() { }
        public string action { get; set; }
        public string client { get; set; }
        public int id { get; set; }
        public int company_id { get; set; }
        public int envelope_id { get; set; }
        public string inv_no { get; set; }
        public string ro_num { get; set; }
        public DateTime date_invoice { get; set; }
        public DateTime date_shipped { get; set; }
        public string parts { get; set; }
        public decimal freight { get; set; }
        public string tax { get; set; }
        public decimal total { get; set; }
        public int vendor_id { get; set; }
        public int f_status { get; set; }
        public string is_fixed { get; set; }
        public int who_pay { get; set; }
        public int act_user { get; set; }
        /// <summary>
        /// Starts as an empty list, so items can be added without a null check; the setter can
        /// still replace it, including with null.
        /// </summary>
        public List<ReqItems> items { get; set; } = new List<ReqItems>();
    }
    /// <summary>
    /// Amounts use decimal, as in the header, while m_qty is a double and qty an int, so the two
    /// quantities can hold different kinds of values.
    /// </summary>
    public class ReqItems
    {
        public int db_ref { get; set; } 
        public int unique_seq { get; set; } 
        public string alt_num { get; set;}
        public string comm { get; set;}
        public int is_core { get; set; }
        public int item_type { get; set; }
        public int id { get; set; }
        public double m_qty { get; set; }
        public int invoice_id { get; set; }
        public string oem_number { get; set; }
        public string description { get; set; }
        public decimal price { get; set; }
        public decimal net { get; set; }
        public decimal list { get; set; }
        public int qty { get; set; }
        public ReqItems() { }
    }
}
