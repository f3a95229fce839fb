/*
 * Builds a striped list of PhoneRowUC rows from a phone-book list, optionally limited to a single
 * vendor, with a header row above them. Rows are filtered in place by toggling their Visibility:
 * the search box matches name or number, and the type combo box matches the row's type. Buttons
 * write a template, import contacts from a file at PrintClass.path, export data, or open AddPhone
 * for a new contact. Vendor mode hides the template, import and export buttons and the type
 * filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;

namespace IxroVio.Forms.CaseControls
{
    public partial class PhoneBookUserControl : UserControl
    {
        /// <summary>
        /// -1 means no vendor. Any value above 0 filters the rows and is also passed to AddPhone
        /// for new contacts.
        /// </summary>
        int cur_vendor = -1;
        public PhoneBookUserControl(List<PhoneBook> phb, int c_vendor = -1)
        {
            InitializeComponent();
            cur_vendor = c_vendor;
            try
            {
                SetLoader(1);
                List<string> T_List = new List<string>();
                cc_Headers.Content = new PhoneRowUC();
                int i = 0;
                // A null list adds no rows, but the combo box still gets its "All" entry.
                if (phb != null)
                    foreach (PhoneBook t in phb)
                    {
                        // In vendor mode, an entry is skipped unless its "Vend" value read through
                        // GetIntData equals c_vendor.
                        if (c_vendor > 0)
                        {
                            int vend_id;
                            t.GetIntData("Vend", out vend_id);
                            if (vend_id != c_vendor)
                                continue;
                        }
                        // Dispatcher.Invoke runs the block synchronously. The counter i grows only
                        // for rows actually added, so the stripes alternate over the visible list:
                        // i = 0 gives the first row #7F7F7F, and i = 1 gives the second #979797.
                        this.Dispatcher.Invoke(() =>
                        {
                            PhoneRowUC u = new PhoneRowUC(t);
                            string ColorF = "#979797";
                            if (i % 2 == 0)
                                ColorF = "#7F7F7F";
                            u.br_main.Background = ColorF.ToBrush();
                            stp_data.Children.Add(u);
                            // Collects each distinct type string once, in the order it is first
                            // seen, to fill the type filter.
                            if (!T_List.Contains(t.Type.ToString()))
                                T_List.Add(t.Type.ToString());
                            i++;
                        });
                        
                    }
                // Inserted after the loop so "All" is always the first choice.
                // cmb_Type_SelectionChanged treats it as "show every row".
                T_List.Insert(0, "All");
                cmb_Type.ItemsSource = T_List;

                if (c_vendor > 0)
                {
                    btn_GetTemplate.Visibility = System.Windows.Visibility.Hidden;
                    btn_AddFromFile.Visibility = System.Windows.Visibility.Hidden;
                    btn_ExportData.Visibility = System.Windows.Visibility.Hidden;
                    gr_cmb.Visibility = System.Windows.Visibility.Hidden;
                }
                SetLoader(0);
            }
            catch (Exception ex)
            {
                SetLoader(0);
            }
        }
        private void Search()
        {
            // The hint label shows only for empty search text, and the clear cross only when there
            // is text.
            if (srchText.Text == "")
                hdLabel.Visibility = System.Windows.Visibility.Visible;
            else
                hdLabel.Visibility = System.Windows.Visibility.Hidden;

            crst.Visibility = srchText.Text.Length > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;

            foreach (var a in stp_data.Children)
            {
                if (a is PhoneRowUC)
                {
                    PhoneRowUC r = (PhoneRowUC)a;
                    // Case-insensitive substring match on the name or the number. An empty search
                    // matches every row, because Contains("") is true, so clearing the text shows
                    // all rows again.
                    if ((r.tbx_name.Text.ToUpper().Contains(srchText.Text.ToUpper()) | r.tbx_number.Text.ToUpper().Contains(srchText.Text.ToUpper())))
                    {
                        r.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        r.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }

        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            Search();
        }

        private void crst_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Setting the text raises TextChanged, which runs Search and restores all rows.
            srchText.Text = "";
        }

        private void cmb_Type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (var a in stp_data.Children)
            {
                if (a is PhoneRowUC)
                {
                    PhoneRowUC r = (PhoneRowUC)a;
                    // Matching is an exact, case-sensitive comparison of the row's type text with
                    // the selected string.
                    if (cmb_Type.SelectedItem.ToString() == "All")
                    {
                        r.Visibility = System.Windows.Visibility.Visible;
                    }
                    else if ((r.tbx_type.Text == cmb_Type.SelectedItem.ToString()))
                    {
                        r.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        r.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }

        }

        private void btn_AddNewContact_Click(object sender, RoutedEventArgs e)
        {
            AddPhone ap = new AddPhone(cur_vendor);
            ap.Show();
        }
        /// <summary>
        /// An x of 1 replaces the Loader panel's content with a new Loader, and any other value
        /// empties it. The change is queued through Dispatcher.BeginInvoke from a joined helper
        /// thread, so it runs when the UI thread next processes its queue.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                Thread tread = new Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        Loader l = new Loader();
                        Loader.Children.Add(l);
                    }));
                });
                tread.Start();
                tread.Join();
                return;
            }
            {
                Thread tread = new Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }));
                });
                tread.Start();
                tread.Join();
            }
        }

        private async void btn_GetTemplate_Click(object sender, RoutedEventArgs e)
        {
            await PrintClass.GetTempatePhoneBook(PrintClass.path);
        }

        private async void btn_AddFromFile_Click(object sender, RoutedEventArgs e)
        {
            // Each imported phone is saved through DataReader before it is added to
            // DefaultData.Phones, one at a time in file order. A single AddPhone event is raised
            // once all of them are processed.
            foreach (var p in await PrintClass.ReadAllPhones(PrintClass.path))
            {
                await DataReader.SaveUpdatePhoneBook(p);
                DefaultData.Phones.Add(p);
            }
            WFEventManager.Event(null, Events.AddPhone, null);
        }

        private async void btn_ExportData_Click(object sender, RoutedEventArgs e)
        {
            await PrintClass.ExportData();
        }
    }
}
