using System.Collections.Generic;
using IxroVio.Data;
using IxroVio.Forms;

namespace IxroVio.Helpers
{
    // the invoice flow's columns (WFINVFlow): beside WFINVFlow's WHRVendorItem, so in the build with it
    public static partial class InvoiceHelper
    {
        /// <summary>
        /// The invoices and the parts of the loaded cases (each part given its case's status) by vendor
        /// </summary>
        public static Dictionary<int, WHRVendorItem> ParseInvVendors(List<WHInvoice> invoices, List<WHPart> parts, Dictionary<long, string> case_statuses)
        {
            var res = new Dictionary<int, WHRVendorItem>();
            WHRVendorItem Of(int vendor_id)
            {
                if (!res.TryGetValue(vendor_id, out var v))
                    res[vendor_id] = v = new WHRVendorItem { vendor_id = vendor_id };
                return v;
            }
            foreach (var inv in invoices)
            {
                inv.case_status = case_statuses.TryGetValue(inv.envelope_id, out string s) ? s : "";
                Of(inv.vendor_id).inv.Add(inv);
            }
            foreach (var part in parts)
            {
                if (!case_statuses.TryGetValue(part.envelope_id, out string status))
                    continue;
                part.case_status = status;
                Of(part.vendor_id).parts.Add(part);
            }
            return res;
        }
    }
}
