using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Helpers;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// One invoice line in an estimate line's link menu (InvoiceDetailRowContext): a click links that invoice
    /// line to the estimate line (db_ref, uniq), marks it linked and closes the menu
    /// </summary>
    public partial class InvoiceDetRowContextItem : UserControl
    {
        public AddPartInvoiceRow invRow;
        public int db_ref = 0;
        public int uniq = 0;

        public InvoiceDetRowContextItem(AddPartInvoiceRow row)
        {
            InitializeComponent();
            invRow = row;
            RowText.Content = (row.OEM.Text + "  " + row.Desc.Text).Trim();
        }

        private void RowText_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            invRow.db_ref = db_ref;
            invRow.unique_seq = uniq;
            invRow.SetExst(true);
            if (ControlHelper.GetParrentObj(this, nameof(ContextMenu)) is ContextMenu menu)
                menu.IsOpen = false;
        }
    }
}
