using IxroVio.Data;
using System.Windows.Controls;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// A part that the case's invoices brought but no estimate line asks for (CaseNewFlow's part list shows it under the lines)
    /// </summary>
    public partial class CoreModalWindow : UserControl
    {
        public WHInvoiceItem item;

        public CoreModalWindow(WHInvoiceItem p)
        {
            InitializeComponent();
            item = p;
            InvNo.Text = p.inv_no;
            OEM.Text = p.oem_number;
            Desc.Text = p.description;
            Qty.Text = p.qty.ToString();
            Price.Text = p.price.ToString("F2");
        }
    }
}
