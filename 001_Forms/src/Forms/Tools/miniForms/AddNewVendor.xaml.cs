/*
 * Edits a new or an existing SubletVendorItem in a dialog. While it is open, words delivered by
 * ClickOnWord events are appended to the last focused text box. OK copies the fields into the
 * vendor, asks before adding a name that matches an existing vendor, raises AddNewVendor, and
 * saves the vendor only if it already has an id. It can also add the vendor to the phone book,
 * then unsubscribes from the event manager and closes. New vendors are saved by the caller once
 * the dialog returns true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Tools.miniForms
{
    /// <summary>
    /// Interaction logic for AddNewVendor.xaml
    /// </summary>
    public partial class AddNewVendor : Window
    {
        
        /// <summary>
        /// Holds the control that last raised Name_GotFocus; SetWord appends text to it only when
        /// it is a TextBox.
        /// </summary>
        private UIElement UControl;
        
        /// <summary>
        /// When true, DialogResult is never set, because WPF throws if DialogResult is set on a
        /// window not opened with ShowDialog.
        /// </summary>
        private bool noDialog;
        /// <summary>
        /// A vendor_id of 0 sends OK down the new-vendor path with its duplicate check; a positive
        /// id sends it down the update path.
        /// </summary>
        public Data.DataInfo.SubletVendorItem vendor = new Data.DataInfo.SubletVendorItem();

        public EvenManager.WFEventManager _event = EvenManager.WFEventManager.Instance;
        public AddNewVendor(bool noDialog=false)
        {
            InitializeComponent();
            // The manager is shared, so both the OK and Cancel paths remove this handler before
            // the window closes.
            _event.RiseAction += _event_RiseAction;
            this.noDialog = noDialog;
        }




        private void _event_RiseAction(object sender, EvenManager.Events ev, object data)
        {
            if (ev == EvenManager.Events.ClickOnWord)
            {
                SetWord(data.ToString());
            }
        }

        private void SetWord(string v)
        {
            if (UControl != null)
            {
                if (UControl is TextBox)
                {
                    ((TextBox)UControl).Text += v;
                }
            }
        }

        /// <summary>
        /// Loads an existing vendor into the fields; noDialog keeps its default of false here. A
        /// zip of 0 shows as "0".
        /// </summary>
        public AddNewVendor(Data.DataInfo.SubletVendorItem v)
        {
            InitializeComponent();
            _event.RiseAction+= _event_RiseAction;
            this.vendor = v;
            this.Name.Text = v.name;
            this.Labors.Text = v.type_labor;
            this.Email.Text = v.email;
            this.Phone.Text = v.phone;
            this.Zip.Text = v.zip.ToString();
            this.Aliases.Text = v.alias;
        }


        private async void BtOk_Click(object sender, RoutedEventArgs e)
        {
            // Hiding both buttons stops a second click while the awaits below are still running.
            btOk.Visibility = Visibility.Hidden;
            Cancel.Visibility = Visibility.Hidden;
            // Quotes are stripped from the name, so O'Neil becomes ONeil; the vendor's name is
            // assigned only after the duplicate check passes.
            string nname = this.Name.Text.Trim().Replace("'", "").Replace("\"", "");
            this.vendor.type_labor = this.Labors.Text.Trim();
            this.vendor.email = this.Email.Text.Trim();
            this.vendor.phone = this.Phone.Text.Trim();
            int dZip = 0;
            // A zip that is empty or not a number is stored as 0.
            int.TryParse(this.Zip.Text.Trim(), out dZip);

            this.vendor.zip = dZip;
            this.vendor.alias = (string.IsNullOrEmpty(this.Aliases.Text) ? "" : this.Aliases.Text);

            // The vendor list is loaded first if it is empty, so the duplicate check has data to
            // compare against.
            if (Data.DataInfo.SubletVendor.Instance.all_vendor_list.Count == 0)
            {
                await Data.DataReader.GetSubletVendors();
            }

            string eVend;

            if (vendor.vendor_id == 0)
            {
                // The helper reports the matching vendor name through eVend, which is then shown
                // in the question.
                if (Helpers.CaseHelper.CheckExistVendor(nname, Data.DataInfo.SubletVendor.Instance.all_vendor_list, out eVend))
                {
                    Data.DialogResult bres = Controls.WMessageBox.Show("Vendor like this already exist: " + eVend + " do you want to add new", false, true, false);
                    // Choosing Cancel abandons the add; setting DialogResult to false closes a
                    // modal window, and the caller adds nothing.
                    if (bres == Data.DialogResult.Cancel)
                    {
                        _event.RiseAction -= _event_RiseAction;
                        if (!this.noDialog) DialogResult = false;
                        btOk.Visibility = Visibility.Hidden;
                        Cancel.Visibility = Visibility.Hidden;
                        return;
                    }
                }

            }
            this.vendor.name = nname;
            // The event is raised before any save, so listeners see a new vendor while its id is
            // still 0.
            EvenManager.WFEventManager.Event(null, EvenManager.Events.AddNewVendor, this.vendor);

            // An existing vendor is re-saved through SaveNewVendor, and the returned id replaces
            // vendor_id; only a positive id is passed on to DefaultData.SaveVendor.
            if (this.vendor.vendor_id > 0)
            {
                /*Update*/
                this.vendor.vendor_id = await Data.DataReader.SaveNewVendor(this.vendor);

                if (this.vendor.vendor_id > 0)
                {
                    Data.DefaultData.Instance.SaveVendor(this.vendor);
                }
            }

            if (this.chk_AddPhone.IsChecked==true)
            {
                Data.PhoneBook ph = new Data.PhoneBook();
                ph = VendorRow.GenNewItem(this.vendor);
                // A vendor is treated as already in the phone book when any entry has exactly the
                // same phone string.
                if (Data.DefaultData.Phones.FirstOrDefault(x => x.phone == this.vendor.phone) == null)
                {

                    await Data.DataReader.SaveUpdatePhoneBook(ph);
                }
                else
                {
                    Controls.WMessageBox.Show("This vendor is already in the phone book", true, false, false);
                }


            }



            _event.RiseAction -= _event_RiseAction;
            if (!this.noDialog) DialogResult = true;

            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            _event.RiseAction -= _event_RiseAction;
            if (!this.noDialog) DialogResult = false;

            Close();
        }

        private void Name_GotFocus(object sender, RoutedEventArgs e)
        {
            // Any control wired to this handler becomes the target for clicked words.
            UControl = (UIElement)sender;
        }
    }
}
