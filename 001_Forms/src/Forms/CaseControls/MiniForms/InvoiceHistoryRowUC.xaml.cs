/*
 * Displays one ReqItems record as a row. The data constructor copies each field into its own text
 * box, formats price, net and list as currency and keeps db_ref and unique_seq in collapsed boxes.
 * The parameterless constructor builds a dark-gray, 25-high row that shows the is_core text block
 * instead of the checkbox.
 */
using IxroVio.Data;
using DataInfo = IxroVio.Data.DataInfo;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Interaction logic for InvoiceHistoryRowUC.xaml
    /// </summary>
    public partial class InvoiceHistoryRowUC : UserControl
    {
        public InvoiceHistoryRowUC(DataInfo.ReqItems req)
        {
            InitializeComponent();

            tbx_db_ref.Text = req.db_ref.ToString();
            tbx_unique_seq.Text = req.unique_seq.ToString();
            // These two values stay in the controls though they are not shown.
            tbx_db_ref.Visibility = Visibility.Collapsed;
            tbx_unique_seq.Visibility = Visibility.Collapsed;
            tbx_alt_num.Text = req.alt_num.ToString();
            tbx_comm.Text = req.comm;
            // Only is_core equal to 1 checks the box; any other value leaves it unchecked.
            if (req.is_core == 1)
            {
                cbx_is_core.IsChecked = true;
            }
            else
            {
                cbx_is_core.IsChecked = false;
            }

            tbx_item_type.Text = req.item_type.ToString();
            tbx_m_qty.Text = req.m_qty.ToString();
            tbx_oem_number.Text = req.oem_number.ToString();
            tbx_description.Text = req.description;
            // The "c" format renders the value using the current culture's currency symbol and
            // decimals.
            tbx_price.Text = req.price.ToString("c");
            tbx_net.Text = req.net.ToString("c");
            tbx_list.Text = req.list.ToString("c");
            tbx_qty.Text = req.qty.ToString();
        }
        public InvoiceHistoryRowUC()
        {
            InitializeComponent();

            Background = Brushes.DarkGray;
            Height = 25;
            cbx_is_core.Visibility=Visibility.Collapsed;
            tbx_is_core.Visibility= Visibility.Visible;
        }
    }
}
