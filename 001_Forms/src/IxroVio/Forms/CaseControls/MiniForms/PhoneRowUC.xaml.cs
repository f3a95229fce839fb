/*
 * Row control for one phone book entry. The parameterless constructor builds a header variant
 * instead, which hides the action buttons and shows header text. The entry constructor parses the
 * entry's Data dictionary to show an insurer or vendor name, a comment and an email. The row's
 * buttons start a call through WFEventManager, open AddPhone for editing, or, after confirmation,
 * delete the entry on the server and remove it from the enclosing PhoneBookUserControl and from
 * DefaultData.Phones. Comment edits are recorded by entry id in the shared
 * PhoneBookWindow.ChangeComments dictionary.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Data.DataInfo;
using IxroVio.Helpers;
using IxroVio.Forms.Controls;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Interaction logic for PhoneRowUC.xaml
    /// </summary>
    public partial class PhoneRowUC : UserControl
    {
        /// <summary>
        /// The entry this row displays; the edit and delete actions work on this same object.
        /// </summary>
        public PhoneBook _phoneBook = null;
        /// <summary>
        /// Vendor id taken from the entry's 'Vend' data when it is positive, otherwise -1.
        /// </summary>
        public int vendor = -1;
        public PhoneRowUC(PhoneBook phb)
        {
            InitializeComponent();
            _phoneBook = phb;
            tbx_number.Text = phb.phone;
            tbx_name.Text = phb.name;
            tbx_type.Text = phb.Type.ToString();

            // Runs before the Data lookups below, which read the entry's key/value pairs.
            phb.ParseData();

            if (phb.Data.ContainsKey("Ins"))
            {
                int idins = 0;
                int.TryParse(phb.Data["Ins"], out idins);
                tbx_InsName.Text = DefaultData.Instance.GetInsName(idins);
                tbx_InsName.Visibility = Visibility.Visible;
            }
            
            // When both 'Ins' and 'Vend' are present, the vendor name overwrites the insurer name
            // in the same text block. A vendor id that is not numeric parses as 0 and leaves
            // vendor at -1.
            if (phb.Data.ContainsKey("Vend"))
            {
                int idvend = 0;
                int.TryParse(phb.Data["Vend"], out idvend);
                if (idvend > 0) vendor = idvend;
                tbx_InsName.Text = SubletVendor.Instance.GetVendorName(idvend);
                tbx_InsName.Visibility = Visibility.Visible;
            }
            if (phb.Data.ContainsKey("Comment"))
            {
                tbx_Comment.Text = phb.Data["Comment"];
            }
            // Entries whose type is 3 get no edit button.
            if (phb.type == 3)
            {
                EditBtn.Visibility = Visibility.Hidden;
            }

            if (phb.Data.ContainsKey("email"))
            {
                tbx_email.Text = phb.Data["email"];
            }
            else
            {
                tbx_email.Text = "";
            }
        }

        /// <summary>
        /// Header-row variant with no entry attached. The call, edit and delete controls and the
        /// comment fields are hidden, the header texts are shown, and setting Style to null removes
        /// any style the control would otherwise pick up.
        /// </summary>
        public PhoneRowUC()
        {
            InitializeComponent();
            tbx_HeaderCall.Visibility = Visibility.Visible;
            PhoneBtn.Visibility = Visibility.Collapsed;
            br_main.Background = "#FF252424".ToBrush();
            EditBtn.Visibility = Visibility.Collapsed;
            btn_del.Visibility = Visibility.Collapsed;
            gr_Comms.Visibility = Visibility.Collapsed;
            tbx_CommHeader.Visibility = Visibility.Visible;

            this.Style = null;
        }

        /// <summary>
        /// Starts a call to the displayed number through the event manager.
        /// </summary>
        private void PhoneBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (tbx_number.Text != null)
            {
                WFEventManager.Event(this, Events.AsterStartCall, tbx_number.Text);
            }
        }

        private void EditBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AddPhone addp = new AddPhone(_phoneBook);
            addp.Show();
        }

        /// <summary>
        /// Looks up the enclosing PhoneBookUserControl first, and does nothing if the row is not
        /// inside one. After the user answers Yes, the del flag is saved to the server; only after
        /// that save is the row removed from the panel and the entry removed from
        /// DefaultData.Phones. Exceptions are swallowed.
        /// </summary>
        private async void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                var parent = ControlHelper.GetParrentObj(this, "PhoneBookUserControl");
                if (parent is PhoneBookUserControl)
                {
                    _phoneBook.del = true;
                    PhoneBookUserControl phuc = (PhoneBookUserControl)parent;
                    if (WMessageBox.Show("Do you want to delete this entry?", true, true, "Yes", "No") == DialogResult.OK)
                    {
                        _phoneBook.del = true;
                        await DataReader.SaveUpdatePhoneBook(_phoneBook);
                        phuc.stp_data.Children.Remove(this);
                        DefaultData.Phones.Remove(_phoneBook);
                    }

                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The hint text shows only while the comment box is empty.
        /// </summary>
        private void tbx_Comment_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tbx_Comment.Text == "")
            {
                tbx_CommentHint.Visibility = Visibility.Visible;
            }
            else
            {
                tbx_CommentHint.Visibility = Visibility.Collapsed;
            }
            
        }

        /// <summary>
        /// Records the current text under the entry's id, overwriting any earlier value for the
        /// same id.
        /// </summary>
        private void ChangeCom()
        {
            if (PhoneBookWindow.ChangeComments.ContainsKey(_phoneBook.id))
            {
                PhoneBookWindow.ChangeComments[_phoneBook.id] = tbx_Comment.Text;
            }
            else
            {
                PhoneBookWindow.ChangeComments.Add(_phoneBook.id, tbx_Comment.Text);
            }
        }

        /// <summary>
        /// Records the comment on each text input. Keys such as Backspace and Delete raise no text
        /// input, so the key-down handler below records those.
        /// </summary>
        private void tbx_Comment_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            ChangeCom();
        }

        private void tbx_Comment_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ChangeCom();
        }
    }

    
}
