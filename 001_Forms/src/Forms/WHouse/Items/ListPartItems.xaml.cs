/*
 * Displays one warehouse part row, filled either from a WHPart or from a WHInvoiceItem, and lets
 * the user delete a WHPart. Each constructor sets only its own field, so part stays null for
 * invoice items and the delete handler then does nothing.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DataInfo = IxroVio.Data.DataInfo;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for ListPartItems.xaml
    /// </summary>
    public partial class ListPartItems : ContentControl
    {
        /// <summary>
        /// Set only by the WHPart constructor, and delete acts only when it is non-null.
        /// </summary>
        private WHPart part;
        private WHInvoiceItem whpart;
        public ListPartItems()
        {
            InitializeComponent();
        }
        public ListPartItems(WHPart _part)
        {
            InitializeComponent();
            part = _part;
            DescPart.Text = part.line_description;
            // Type 1 appends " (SCHEDULED)" to the description.
            DescPart.Text += part.type == 1 ? " (SCHEDULED)" : "";
            // The OEM line is made visible only when the number is non-empty.
            if (part.oem_number.Length > 0)
            {
                OEMPart.Text = part.oem_number;
                OEMPart.Visibility = Visibility.Visible;
            }
            Case.Text = DefaultData.Instance.GetCaseName(part.envelope_id);
            // Price is shown with a trailing dollar sign, e.g. 12.5 becomes "12.5$".
            Price.Content = part.price + "$";
            CommentPart.Text = part.comment;
            DataInfo.SubletVendorItem vendor = DataInfo.SubletVendor.Instance.GetVendor(part.vendor_id);
            // An unknown vendor yields null, and the label then reads "NO VENDOR".
            VendorPart.Content = vendor != null ? vendor.name : "NO VENDOR";

        }
        public ListPartItems(WHInvoiceItem _part)
        {
            InitializeComponent();
            whpart = _part;
            DescPart.Text = whpart.description;     
            // For invoice items the Case field shows the invoice number, and the vendor below is
            // found through the invoice id rather than through a vendor id.
            Case.Text = whpart.inv_no;
            if (whpart.oem_number.Length > 0)
            {
                OEMPart.Text = whpart.oem_number;
                OEMPart.Visibility = Visibility.Visible;
            }
            Price.Content = whpart.price + "$";
            CommentPart.Text = whpart.comm;
            DataInfo.SubletVendorItem vendor = DataInfo.SubletVendor.Instance.GetVendor(DefaultData.Instance.GEtVendorOfInv(whpart.invoice_id));
            VendorPart.Content = vendor != null ? vendor.name : "NO VENDOR";

        }
        private void PScedule_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private async  void PDelete_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (WMessageBox.Show("Are you sure want to delete this part from storage", true, true, false) == DialogResult.OK)
            {
                if (part != null)
                {
                    // The row is removed from the local cache and from the panel only after the
                    // server delete reports success, and if the parent is not a StackPanel the
                    // cast fails and the row stays.
                    if (await DataReader.DelWHPart(part))
                    {
                        DefaultData.Instance.DelWHPart(part);
                        try
                        {
                            ((StackPanel)this.Parent).Children.Remove(this);
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }
    }
}
