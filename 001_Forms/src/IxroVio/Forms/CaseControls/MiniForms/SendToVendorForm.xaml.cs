using IxroVio.Data;
using IxroVio.Data.DataInfo;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Sends the case's chosen part lines to the vendors checked here (DataReader.SendToVendorPart)
    /// </summary>
    public partial class SendToVendorForm : Window
    {
        private readonly List<DetailItem> parts;
        private readonly long env_id;

        public SendToVendorForm(List<DetailItem> _parts, long _env_id, string env_no)
        {
            InitializeComponent();
            parts = _parts;
            env_id = _env_id;
            HeaderText.Text = "RO " + env_no + ": " + parts.Count + " part(s)";
            foreach (var d in parts)
                PartsList.Items.Add(d.oem_number + "  " + d.line_description + "  x" + d.qty);
            foreach (var v in SubletVendor.Instance.all_vendor_list)
                VendorsList.Items.Add(new CheckBox { Content = v.name + (string.IsNullOrEmpty(v.email) ? "" : " <" + v.email + ">"), Tag = v });
        }

        private async void Send_Click(object sender, RoutedEventArgs e)
        {
            var vendors = VendorsList.Items.OfType<CheckBox>().Where(c => c.IsChecked == true).Select(c => (SubletVendorItem)c.Tag).ToList();
            if (parts.Count == 0 || vendors.Count == 0)
            {
                Result.Text = parts.Count == 0 ? "No parts selected" : "Check a vendor";
                return;
            }
            if (!DefaultData.Instance.GetItem(env_id, out WFItem env, true, false))
            {
                Result.Text = "Case not loaded";
                return;
            }
            SendBtn.IsEnabled = false;
            if (await DataReader.SendToVendorPart(parts, vendors, env))
                Close();
            else
            {
                Result.Text = "Sending failed";
                SendBtn.IsEnabled = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
