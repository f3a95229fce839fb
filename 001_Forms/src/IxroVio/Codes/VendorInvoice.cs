namespace IxroVio.Codes
{
    public static class VendorInvoice
    {
        /// <summary>
        /// A vendor (part) invoice's status, as the invoice reports read f_status / inv_status
        /// </summary>
        public enum InvoiceStatus
        {
            Posted = 0,
            WaitForPickUp = 5,
            Returned = 6,
            RepairCredit = 7,
        }
    }
}
