using IxroVio.Data;
using IxroVio.Forms.WHouse.Items;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// A part line of the case's open invoices (CaseNewFlow's invoice part list); a click on its invoice number opens the invoice
    /// </summary>
    public partial class CaseFlowPrtRow : UserControl
    {
        public WHInvoiceItem item;
        private readonly CaseNewFlow flow;

        public CaseFlowPrtRow(WHInvoiceItem p, CaseNewFlow _flow)
        {
            InitializeComponent();
            item = p;
            flow = _flow;
            InvNo.Text = p.inv_no;
            OEM.Text = p.oem_number;
            Desc.Text = p.description;
            Qty.Text = p.qty.ToString();
            Price.Text = p.price.ToString("F2");
        }

        private void InvNo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (item.invoice_id > 0)
            {
                var inv = new AddPartInvoice(item.invoice_id);
                inv.Show();
            }
        }
    }
}
