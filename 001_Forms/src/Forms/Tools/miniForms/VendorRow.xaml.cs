/*
 * Shows one vendor's details as a row that can be toggled as selected when isChoosen is set,
 * edited through AddNewVendor, and added to the phone book. If an edit changes the name or phone,
 * the matching entry in DefaultData.Phones, found by the old phone, is replaced and saved.
 * Add_Click saves a new entry built by GenNewItem only when no entry already has the vendor's
 * phone.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Forms.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Tools.miniForms
{
    /// <summary>
    /// Логика взаимодействия для VendorRow.xaml
    /// </summary>
    public partial class VendorRow : ContentControl
    {
        public SubletVendorItem vendor;
        /// <summary>
        /// The base background restored when a selected row is clicked again.
        /// </summary>
        public string color = "#979797";
        /// <summary>
        /// Only rows built with isChs true react to clicks, and isChecked tracks whether such a row
        /// is selected.
        /// </summary>
        public bool isChoosen;
        public bool isChecked;
        public VendorRow()
        {
            InitializeComponent();
        }
        public VendorRow(SubletVendorItem _vendor, bool isChs = false)
        {
            InitializeComponent();
            isChoosen = isChs;
            vendor = _vendor;
            VendorName.Text = vendor.name;
            VendorLabor.Text = vendor.type_labor;
            VendorEmail.Text = vendor.email;
            VendorPhone.Text = vendor.phone;
            VendorZip.Text = vendor.zip.ToString();
            btnAdd.Visibility = Visibility.Visible;
        }

        private void Row_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isChoosen)
            {
                if (isChecked)
                {
                    Row.Background = color.ToBrush();
                    isChecked = false;
                }
                else
                {
                    Row.Background = "#FF375EA0".ToBrush();
                    isChecked = true;
                }
                
            }
        }

        private async void EditBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Keeps the old name and phone so that changes can be detected and the old phone-book
            // entry found after vendor is replaced.
            SubletVendorItem sbOld = new SubletVendorItem { phone = vendor.phone, name = vendor.name };
            AddNewVendor anv = new AddNewVendor(vendor);
            var d = anv.ShowDialog();
            if (d.HasValue && d.Value)
            {
                vendor = anv.vendor;
                VendorName.Text = vendor.name;
                VendorLabor.Text = vendor.type_labor;
                VendorEmail.Text = vendor.email;
                VendorPhone.Text = vendor.phone;
                VendorZip.Text = vendor.zip.ToString();
                // The phone book is touched only when the name or phone changed; other field edits
                // update the row alone.
                if (sbOld.name != vendor.name || sbOld.phone != vendor.phone)
                {
                    PhoneBook pb = GenNewItem(vendor);
                    PhoneBook phone = DefaultData.Phones.FirstOrDefault(x => x.phone == sbOld.phone);
                    if (phone != null)
                    {
                        // The new entry takes the old entry's id in place of the 0 set by
                        // GenNewItem, and the list entry is swapped before saving.
                        pb.id = phone.id;
                        DefaultData.Phones.Remove(phone);
                        DefaultData.Phones.Add(pb);
                        await DataReader.SaveUpdatePhoneBook(pb);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a phone-book entry of type 1 for the current session user, with id 0 and the
        /// vendor id stored under "Vend" through SetValue.
        /// </summary>
        public static PhoneBook GenNewItem(SubletVendorItem vendor)
        {
            PhoneBook pb = new PhoneBook();
            pb.SetValue("Vend", vendor.vendor_id.ToString());
            pb.id = 0;
            pb.phone = vendor.phone;
            pb.name = vendor.name;
            pb.user_id = SessionInfo.Instance.user_id;
            pb.del = false;
            pb.type = 1;
            return pb;
        }
        private async void Add_Click(object sender, RoutedEventArgs e)
        {
            PhoneBook pb = new PhoneBook();
            pb = GenNewItem(vendor);
            // The duplicate check compares phone strings exactly; on a match nothing is saved and
            // a message is shown instead.
            PhoneBook phone = DefaultData.Phones.FirstOrDefault(x => x.phone == vendor.phone);
            if (phone == null)
            {
                await DataReader.SaveUpdatePhoneBook(pb);
                // The button is hidden after saving, so the same row can't add the vendor a second
                // time.
                btnAdd.Visibility = Visibility.Hidden;
                return;
            }
            WMessageBox.Show("This vendor is already in the phone book", true, false, false);
        }
    }
}
