using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// A vendor statement: the vendor (or the vendors checked in the invoice list), its period and
    /// whether it is locked; Save stores one statement for each vendor
    /// </summary>
    public partial class WHStaitmentWindow : Window
    {
        public WHStaitment st = new WHStaitment();
        public List<int> mass_vendors = new List<int>();

        public WHStaitmentWindow()
        {
            InitializeComponent();
            foreach (var v in SubletVendor.Instance.all_vendor_list.OrderBy(i => i.name))
                Vendor.Items.Add(new Label { Content = v.name, Tag = v.vendor_id });
            Status.SelectedIndex = 1;
        }

        public WHStaitmentWindow(WHStaitment _st) : this()
        {
            st = _st;
            Vendor.SelectedItem = Vendor.Items.OfType<Label>().FirstOrDefault(l => (int)l.Tag == st.vendor_id);
            DFrom.SelectedDate = DateHelper.DateTimeGEtDateFromUnix(st.date_from.ToString()).Date;
            Dto.SelectedDate = DateHelper.DateTimeGEtDateFromUnix(st.date_to.ToString()).Date;
            Status.SelectedIndex = st.status == 0 ? 0 : 1;
        }

        /// <summary>
        /// Lists the vendors the statement is made for (instead of the vendor choice)
        /// </summary>
        public void ShowMassVendors()
        {
            MassVendors.Children.Clear();
            foreach (int v in mass_vendors)
                MassVendors.Children.Add(new Label { Content = SubletVendor.Instance.GetVendorName(v) });
            MassVendors.Visibility = Visibility.Visible;
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            List<int> vendors = mass_vendors.Count > 0 ? mass_vendors : new List<int>();
            if (vendors.Count == 0 && Vendor.SelectedItem is Label l)
                vendors.Add((int)l.Tag);
            if (vendors.Count == 0 || !DFrom.SelectedDate.HasValue || !Dto.SelectedDate.HasValue || Dto.SelectedDate < DFrom.SelectedDate)
            {
                WMessageBox.Show("Choose the vendor and the period of the statement", true, false, false);
                return;
            }
            foreach (int v in vendors)
            {
                WHStaitment s = mass_vendors.Count > 0 ? new WHStaitment() : st;
                s.vendor_id = v;
                s.user_id = SessionInfo.Instance.user_id;
                s.date = DateTime.Now.GetUnixTime();
                s.date_from = DFrom.SelectedDate.Value.Date.GetUnixTime();
                s.date_to = Dto.SelectedDate.Value.Date.AddDays(1).AddSeconds(-1).GetUnixTime();
                s.status = ControlHelper.GetIntTag(Status.SelectedItem);
                if (await DataReader.SaveWHStaitment(s, false) == 0)
                {
                    WMessageBox.Show("The statement of " + SubletVendor.Instance.GetVendorName(v) + " was not saved", true, false, false);
                    return;
                }
                st = s;
            }
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
