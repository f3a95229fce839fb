using IxroVio.Data.DataInfo;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// The filters of the case window's invoice list (CaseNewFlow: its text, vendor and status filters)
    /// </summary>
    public partial class WHInvoiceRow
    {
        /// <summary>
        /// The invoice holds the text (number, RO, a line's part number or description); its lines holding it are marked
        /// </summary>
        public bool CheckFilter(string no)
        {
            return inv == null || SearchInv(no, false);
        }

        /// <summary>
        /// The invoice's vendor has that name ("No Vendor": an invoice with none)
        /// </summary>
        public bool CheckFilter1(string vendor_name)
        {
            string name = vendor > 0 ? SubletVendor.Instance.GetVendorName(vendor) : "No Vendor";
            return name == vendor_name;
        }

        public bool CheckFilterAll(string vendor_name, string no)
        {
            return CheckFilter1(vendor_name) && CheckFilter(no);
        }

        /// <summary>
        /// The invoice is of that vendor (-1: any vendor)
        /// </summary>
        public bool CheckFilterVen(int vendor_id)
        {
            return vendor_id < 0 || vendor == vendor_id;
        }

        /// <summary>
        /// The invoice's status has that name (GetStatusName)
        /// </summary>
        public bool CheckFilterStatus(string status_name)
        {
            return inv != null && GetStatusName(inv.GetStatus()) == status_name;
        }
    }
}
