using IxroVio.Forms.QBooks;
using System.Windows;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    public partial class PayPallShowWindow
    {
        /// <summary>
        /// The payments received that are not in QuickBooks yet, to sync them there (QBPayPalPayments)
        /// </summary>
        private void NotQB_Click(object sender, RoutedEventArgs e)
        {
            new QBPayPalPayments().Show();
        }
    }
}
