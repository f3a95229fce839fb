using IxroVio.QBooksConnect;
using System.Linq;

namespace IxroVio.Data.QBData
{
    /// <summary>
    /// An invoice read from QuickBooks (Desktop or Online)
    /// </summary>
    public class QBInvoice : QBInvoiceInfo
    {
        public override QBInvoiceInfo QBNew() => new QBInvoice();

        /// <summary>
        /// The amount of the taxable lines, as the invoice windows sum their own taxable lines to compare with it
        /// </summary>
        public double SummDouble()
        {
            return Rows.Where(r => r.STax != null && r.STax.ToUpper().Contains("TAX")).Sum(r => (double)r.DAmount);
        }
    }

    public class QBInvoiceRow : InvoiceRows
    {
        public override InvoiceRows QBNew() => new QBInvoiceRow();
    }
}
