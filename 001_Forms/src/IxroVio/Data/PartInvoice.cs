/*
 * Holds a parts invoice header with its list of part lines. The constructors set zero ids and the
 * current local time as ship date. Lines start with a count of 1 and empty text. invoice_num,
 * ro_num and item_type keep their type defaults.
 */
using System;
using System.Collections.Generic;

namespace IxroVio.Data
{
    public class PartInvoice
    {
        public List<PartInvoiceItem> PartList = new List<PartInvoiceItem>();
        public int vendor_id { get; set; }
        public string invoice_num { get; set; }
        public DateTime ship_date { get; set; }
        public string ro_num { get; set; }
        public long env_id { get; set; }
        public double ffee { get; set; }
        public PartInvoice()
        {
            vendor_id = 0;
            ship_date = DateTime.Now;
            env_id = 0;
            ffee = 0;
        }
    }
    public class PartInvoiceItem
    {
            public int count { get; set; }
        public string oem_number { get; set; }
        public double list { get; set; }
        public double net { get; set; }
        public double amnt { get; set; }
        public string Desc { get; set; }
        public int item_type { get; set; }
        public PartInvoiceItem()
        {
            count = 1;
            list = 0;
            net = 0;
            amnt = 0;
            Desc = "";
            oem_number = "";
        }
    }
}
