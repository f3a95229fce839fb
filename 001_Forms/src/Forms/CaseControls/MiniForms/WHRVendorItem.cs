/*
 * Groups one vendor's invoices and parts, as produced by InvoiceHelper.ParseInvVendors.
 */
using IxroVio.Data;
using System.Collections.Generic;

namespace IxroVio.Forms
{
    public  class WHRVendorItem
    {
        public int vendor_id { get; set; }
        public List<WHInvoice> inv = new List<WHInvoice>();
        public List<WHPart> parts = new List<WHPart>();
    }
}
