/*
 * Shows a small window for creating or editing a phone book entry and saving it. The int
 * constructor fills the type, vendor and insurance combo boxes for a new entry and can preselect a
 * vendor. The PhoneBook constructor fills the same lists through GenerateAdd and loads the entry's
 * fields, marking the form as an edit. The selected type decides whether the vendor box, the
 * insurance box or neither is visible, and Save reads only a visible box. Save builds a fresh
 * PhoneBook, stores it through DataReader, updates the shared DefaultData.Phones list, raises the
 * AddPhone event and closes the window.
 */
using IxroVio.Data;
using DataInfo = IxroVio.Data.DataInfo;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Interaction logic for AddPhone.xaml
    /// </summary>
    public partial class AddPhone : Window
    {
        /// <summary>
        /// Opens the form for a new entry; c_vendor is a vendor id to preselect, and the default of
        /// -1 means no preselection.
        /// </summary>
        public AddPhone(int c_vendor = -1)
        {
            InitializeComponent();
            this.DataContext = ViewModels.LanguageVM.INS;
            var phones = DefaultData.Instance.listVendors;

            List<string> type = new List<string>();

            foreach (var item in Enum.GetValues(typeof(PhoneBookType)))
            {
                type.Add(item.ToString());
            }

            // The "User" name is left out of the choices. Save casts the selected position
            // straight to PhoneBookType, so each remaining name's position has to equal its enum
            // value.
            type.Remove("User");
            cmb_Type.ItemsSource = type;

            var list_1 = DataInfo.SubletVendor.Instance.all_vendor_list.OrderBy(i => i.name).ToList();

            int selectedIndex = 0;

            List<Label> Vendors = new List<Label>();

            // "No Vendor" sits at index 0 with tag 0, so real vendors start at index 1.
            Vendors.Add(new Label() { Background = Brushes.Transparent, Foreground = Brushes.White, Content = "No Vendor", Tag = 0 });

            foreach (var item in list_1)
            {
                Label label = new Label() { Content = item.name, Tag = item.vendor_id, Foreground = Brushes.White, Background = Brushes.Transparent };

                // The count is read before the label is added, so it equals the index the label
                // will get. For example, with vendors A, B and C sorted by name and c_vendor equal
                // to B's id, selectedIndex becomes 2. With no match it stays 0, which selects "No
                // Vendor".
                if (item.vendor_id == c_vendor)
                    selectedIndex = Vendors.Count;
                Vendors.Add(label);
            }


            cmb_Vendor.ItemsSource = Vendors;

            var list_2 = DefaultData.Instance.Insurances.Select(x => new Label() { Content = x.name, Tag = x.id, Foreground = Brushes.White, Background = Brushes.Transparent }).ToList();
            cmb_Ins.ItemsSource = list_2;

            // Only a positive id preselects anything. Type index 1 is the vendor type, and setting
            // it fires cmb_Type_SelectionChanged, which shows the vendor box.
            if (c_vendor > 0)
            {
                cmb_Type.SelectedIndex = 1;
                if (selectedIndex < cmb_Vendor.Items.Count)
                {
                    cmb_Vendor.SelectedIndex = selectedIndex;
                }
            }
        }

        /// <summary>
        /// Opens the form to edit an existing entry. Any exception from GenerateAdd is caught and
        /// ignored, so the window can open only partly filled.
        /// </summary>
        public AddPhone(PhoneBook phb)
        {
            InitializeComponent();

            this.DataContext = ViewModels.LanguageVM.INS;

            try
            {
                GenerateAdd(phb);
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Stays true for a new entry; only GenerateAdd sets it to false, and Save then reuses the
        /// id of _phoneBook.
        /// </summary>
        bool isNew = true;
        private void GenerateAdd(PhoneBook phb)
        {
            isNew = false;
            _phoneBook = phb;          
            var phones = DefaultData.Instance.listVendors;
            // Unlike the new-entry constructor, the edit form lists every enum value, including
            // "User".
            cmb_Type.ItemsSource = Enum.GetValues(typeof(PhoneBookType));

            
            var list_1 = DataInfo.SubletVendor.Instance.all_vendor_list.OrderBy(i => i.name).ToList();

            List<Label> Vendors = new List<Label>();

            Vendors.Add(new Label() { Background = Brushes.Transparent, Foreground = Brushes.White, Content = "No Vendor", Tag = 0 });

            foreach (var item in list_1)
            {
                Label label = new Label() { Content = item.name, Tag = item.vendor_id, Foreground = Brushes.White, Background = Brushes.Transparent };
                Vendors.Add(label);
            }
            isNew = false;
            cmb_Vendor.ItemsSource = Vendors;

            List<Label> Ins = new List<Label>();

            foreach (var item in DefaultData.Instance.Insurances)
            {
                Label label = new Label() { Content = item.name, Tag = item.id, Foreground = Brushes.White, Background = Brushes.Transparent };
                Ins.Add(label);
            }

            cmb_Ins.ItemsSource = Ins;

            // Type codes 0, 1 and 2 map to the same combo index. Setting the index fires
            // cmb_Type_SelectionChanged, and the matching code below sets the same visibility
            // again.
            if (phb.type == 0)
                cmb_Type.SelectedIndex = 0;
            else
            if (phb.type == 1)
            {
                cmb_Type.SelectedIndex = 1;
                if (phb.Data.ContainsKey("Vend"))
                {
                    for (int i = 0; i < Vendors.Count; i++)
                    {
                        if (Vendors[i] is Label label)
                        {
                            if (label.Tag != null)
                            {
                                // Values in Data are strings, so each tag is compared in its
                                // string form; a tag of 12 matches "12". If nothing matches, the
                                // box keeps no selection.
                                if (label.Tag.ToString() == phb.Data["Vend"])
                                {
                                    cmb_Vendor.SelectedIndex = i;
                                    cmb_Vendor.Visibility = Visibility.Visible;
                                    cmb_Ins.Visibility = Visibility.Hidden;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            if (phb.type == 2)
            {
                cmb_Type.SelectedIndex = 2;

                if (phb.Data.ContainsKey("Ins"))
                {
                    for (int i = 0; i < Ins.Count; i++)
                    {
                        if (Ins[i] is Label label)
                        {
                            if (label.Tag != null)
                            {
                                if (label.Tag.ToString() == phb.Data["Ins"])
                                {
                                    cmb_Ins.SelectedIndex = i;
                                    cmb_Ins.Visibility = Visibility.Visible;
                                    cmb_Vendor.Visibility = Visibility.Hidden;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            tbx_name.Text = phb.name;
            tbx_phone.Text = phb.phone;

            // Comment and email are optional keys in Data; a missing key leaves its box empty.
            if (phb.Data.ContainsKey("Comment"))
            {
                tbx_Comment.Text = phb.Data["Comment"];
            }
            if (phb.Data.ContainsKey("email"))
            {
                tbx_email.Text = phb.Data["email"];
            }

        }

       

      

        private async Task Save()
        {
            PhoneBook ph = new PhoneBook();

            ph.user_id = SessionInfo.Instance.user_id;
            // An id of 0 marks a new record for SaveUpdatePhoneBook.
            if (isNew)
                ph.id = 0;
            else
                ph.id = _phoneBook.id;

            ph.name = tbx_name.Text;
            ph.phone = tbx_phone.Text;
            ph.SetValue("email", tbx_email.Text);            

            ph.del = false;
            // The position in the type list is cast to the enum, so the list order decides the
            // stored type.
            var type = (PhoneBookType)cmb_Type.SelectedIndex;
            ph.type = PhoneBook.GetIntType(type);


            // Only a visible box adds its key. When both are hidden, as for type 0, neither "Ins"
            // nor "Vend" is set.
            if (cmb_Ins.Visibility == Visibility.Visible)
            {
                var o = cmb_Ins.SelectedItem;

                if (o is Label)
                {
                    var tag = ((Label)o).Tag.ToString();
                    ph.SetValue("Ins", tag.ToString());
                }
            }

            if (cmb_Vendor.Visibility == Visibility.Visible)
            {
                var o = cmb_Vendor.SelectedItem;

                if (o is Label)
                {
                    var tag = ((Label)o).Tag.ToString();
                    ph.SetValue("Vend", tag.ToString());
                }
            }


            // The comment is trimmed before it is stored, while the email is stored exactly as
            // typed.
            ph.SetValue("Comment", tbx_Comment.Text.Trim());

            ph.ParseData();
            
            await DataReader.SaveUpdatePhoneBook(ph);
            // A record whose id is still 0 after the save is appended to the shared list.
            if (ph.id == 0)
            {
                DefaultData.Phones.Add(ph);
            }
            else
            {
                // An edited record is replaced by removing the old object and appending the new
                // one, which moves it to the end of the list. If no entry has that id, the list is
                // left unchanged.
                var tph = DefaultData.Phones.FirstOrDefault(x => x.id == ph.id);
                if (tph != null)
                {
                    DefaultData.Phones.Remove(tph);
                    DefaultData.Phones.Add(ph);
                }
            }



            // The event is raised after the list update, so a handler that reads
            // DefaultData.Phones finds the saved entry.
            WFEventManager.Event(this, Events.AddPhone, null);

            Close();

        }

        private void CloseEvent()
        {
            Close();
        }

        #region TitleBar

        public void MClose()
        {
            Close();
        }

        /// <summary>
        /// Each title-bar button is a Grid whose Tag holds an action code: 1 closes, 2 toggles
        /// maximized and 3 toggles minimized. A sender that is not a Grid or an unparsable tag
        /// gives 0, which does nothing, and any exception is ignored.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int id_click = 0;

                if (sender is Grid)
                {
                    int.TryParse(((Grid)sender).Tag.ToString(), out id_click);
                }

                switch (id_click)
                {
                    case 1://close
                        MClose();
                        break;
                    case 2:// maximize

                        if (this.WindowState == WindowState.Maximized)
                            this.WindowState = WindowState.Normal;
                        else
                            this.WindowState = WindowState.Maximized;
                        break;
                    case 3: // minimize

                        if (this.WindowState == WindowState.Minimized)
                            this.WindowState = WindowState.Normal;
                        else
                            this.WindowState = WindowState.Minimized;
                        break;
                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// A left double-click toggles between the normal and maximized states first; every left
        /// press then starts a window drag.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                if (e.ClickCount == 2)
                {
                    if (this.WindowState == WindowState.Normal)
                        this.WindowState = WindowState.Maximized;
                    else
                        this.WindowState = WindowState.Normal;
                }

            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        #endregion

        /// <summary>
        /// A failed save shows the error message, and the finally block closes the window whether
        /// or not the save succeeded.
        /// </summary>
        private async void btn_Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await Save();
            }
            catch (Exception ex)
            {
                WMessageBox.Show("Error " + ex.Message, true, false, false);
            }
            finally
            {
                Close();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Index 1 shows only the vendor box and index 2 shows only the insurance box; any other
        /// index hides both.
        /// </summary>
        private void cmb_Type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmb_Type.SelectedIndex == 1)
            {
                cmb_Vendor.Visibility = Visibility.Visible;
                cmb_Ins.Visibility = Visibility.Hidden;
            }

            else
                cmb_Vendor.Visibility = Visibility.Hidden;

            if (cmb_Type.SelectedIndex == 2)
            {
                cmb_Ins.Visibility = Visibility.Visible;
                cmb_Vendor.Visibility = Visibility.Hidden;
            }

            else
                cmb_Ins.Visibility = Visibility.Hidden;
        }

        private PhoneBook _phoneBook;

        /// <summary>
        /// Keeps '+' and the characters from '/' through ':' in character order, which include the
        /// digits 0 to 9. For example, "(555) 12-34" becomes "5551234".
        /// </summary>
        private string ValidationPhone(string phone)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var c in phone)
            {
                if ((c >= '/' && c <= ':') || c == '+')
                    sb.Append(c);
            }

            return sb.ToString();
        }

        private void tbx_phone_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Assigning Text raises this handler again. On that second pass nothing is removed, so
            // the text stays the same.
            tbx_phone.Text = ValidationPhone(tbx_phone.Text);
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
                tbx_CommentHint.Visibility = Visibility.Hidden;
            }
        }

        private void tbx_Comment_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The window grows or shrinks by the same amount as the comment box. For example, when
            // the box goes from 40 to 60 pixels high, the window gains 20.
            this.Height += e.NewSize.Height - e.PreviousSize.Height;
        }
    }
}
