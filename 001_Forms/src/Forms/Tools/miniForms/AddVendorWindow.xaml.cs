/*
 * Lists the vendors from SubletVendor.Instance.all_vendor_list as alternately shaded rows and
 * returns the clicked one through the public vendor field, with DialogResult true. When isPart is
 * set, the list is rebuilt after DataReader.GetSubletVendors has refreshed the shared list. A new
 * vendor can be created through AddNewVendor, saved, added to the shared list and appended as a
 * row. The search box hides rows whose name doesn't contain the typed text.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Forms.Controls;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Tools.miniForms
{
    /// <summary>
    /// Логика взаимодействия для AddVendorWindow.xaml
    /// </summary>
    public partial class AddVendorWindow : Window
    {
        /// <summary>
        /// Set only by clicking a row, so callers check it for null after the dialog closes.
        /// </summary>
        public SubletVendorItem vendor;
        private bool isPart = false;
        public AddVendorWindow(bool _isPart = false)
        {
            InitializeComponent();
            int i = 1;
            isPart = _isPart;
            foreach (SubletVendorItem ven in SubletVendor.Instance.all_vendor_list)
            {
                // Odd-numbered rows get the lighter color and even rows the darker one, because i
                // starts at 1: rows 1, 2 and 3 get #979797, #7F7F7F and #979797.
                string rowcolor = "#979797";
                if (i % 2 == 0)
                {
                    rowcolor = "#7F7F7F";
                }
                VendorAddRow vRow = new VendorAddRow(ven);
                vRow.Row.Background = rowcolor.ToBrush();
                vRow.clickRow += MouseClickAtRow;
                insList.Children.Add(vRow);
                i++;
            }
            if (isPart)
            {
                GenData();
            }
        }
        public async void GenData()
        {
            // Clears the rows built by the constructor before the refreshed list is drawn, so
            // vendors are not listed twice.
            insList.Children.Clear();
            await DataReader.GetSubletVendors();
            int i = 1;
            foreach (SubletVendorItem ven in SubletVendor.Instance.all_vendor_list)
            {
                string rowcolor = "#979797";
                if (i % 2 == 0)
                {
                    rowcolor = "#7F7F7F";
                }
                VendorAddRow vRow = new VendorAddRow(ven);
                vRow.Row.Background = rowcolor.ToBrush();
                vRow.clickRow += MouseClickAtRow;
                insList.Children.Add(vRow);
                i++;
            }
        }
        #region Logic
        private void MouseClickAtRow(SubletVendorItem item)
        {
            vendor = item;
            // Setting DialogResult on a window opened with ShowDialog ends the modal call, after
            // which the caller reads vendor.
            DialogResult = true;
            Close();
        }
        #endregion

        #region Click Region

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void BtOk_Click(object sender, RoutedEventArgs e)
        {
            // Leaves the vendor field unchanged, so OK returns true without a choice being made
            // here.
            DialogResult = true;
            Close();
        }

        private void AddVendorBtn_Click(object sender, RoutedEventArgs e)
        {
            AddNewVendor nv = new AddNewVendor(false);
            var d = nv.ShowDialog();
            // This local hides the field, so the newly created vendor is only returned if its row
            // is later clicked.
            SubletVendorItem vendor = nv.vendor;
            if (d.Value)
            {
                AddVendor(vendor);
            }
        }
        public async void AddVendor(SubletVendorItem vendor)
        {
            int a = await DataReader.SaveNewVendor(vendor);
            // A positive result is the new id; it is stored on the item before the item goes into
            // the shared list.
            if (a > 0)
            {
                vendor.vendor_id = a;
                // Shading comes from the current row count: with 3 rows present the count is odd,
                // giving #979797, and with 2 rows it gives #7F7F7F.
                int count = insList.Children.Count;
                string rowcolor = "#979797";
                if (count % 2 == 0)
                {
                    rowcolor = "#7F7F7F";
                }
                VendorAddRow vRow = new VendorAddRow(vendor);
                SubletVendor.Instance.AddVendor(vendor);
                vRow.Row.Background = rowcolor.ToBrush();
                vRow.clickRow += MouseClickAtRow;
                insList.Children.Add(vRow);
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            foreach (var i in insList.Children)
            {
                if (i is VendorAddRow)
                {
                    var item = (VendorAddRow)i;
                    // An empty or all-space query shows every row.
                    if (Srch.Text.Trim().Length == 0)
                    {
                        item.Visibility = Visibility.Visible;
                        continue;
                    }
                    // Matching ignores case because both sides are upper-cased, so typing "ra"
                    // shows a vendor named "Tracks".
                    if (item.vendor.name.ToUpper().Contains(Srch.Text.ToUpper().Trim()))
                    {
                        item.Visibility = Visibility.Visible;
                        continue;
                    }
                    item.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion
    }
}
