/*
 * Shows one work item as a card with its vehicle and claim details, badges, assigned-person plates
 * and a status context menu. The item constructor fills every label from a WFItem and keeps it in
 * env; later handlers read its Envelope_id to persist changes through DefaultData.Instance. The
 * menu is built on Loaded from the statuses the session roles allow, and choosing one saves the
 * new status and moves the card to the top of its parent panel. Double-clicks go out through the
 * IClick delegate. Dispose detaches handlers and clears env, so it must come after every other
 * use.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Controls.mForms;
using IxroVio.Properties;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace IxroVio.Forms.ListControls
{
    public partial class ListItem : ContentControl, IDisposable
    {
        /// <summary>
        /// Set only by the item constructor, so it stays null when the parameterless constructor is
        /// used.
        /// </summary>
        public WFItem env { get; set; }
        public delegate void ItemClick(object sender, object data);
        /// <summary>
        /// Raised by a left double-click with env as the data argument; with no subscriber the
        /// click does nothing.
        /// </summary>
        public ItemClick IClick;
        public ListItem()
        {
            InitializeComponent();
            CarImage.Source = FromBitmap(IxroVio.Properties.Resources.car);
            cst_ph.Source = FromBitmap(IxroVio.Properties.Resources.cst_dmg);
            cst_wa.Source = FromBitmap(IxroVio.Properties.Resources.cst_wa);
            snap_s.Source = FromBitmap(IxroVio.Properties.Resources.snap);
            dn_msges.Source = FromBitmap(IxroVio.Properties.Resources.mail_orange);
            CheckMenu();
        }
        public ListItem(WFItem item)
        {
            InitializeComponent();
            CarImage.Source = FromBitmap(IxroVio.Properties.Resources.car);
            labelYearMakeModel.Content = item.Year + " " + item.Make + " " + item.Model;
            labelVin.Content = item.Vin;
            labelDate.Content = item.transmit_date;
            labelClaim.Content = item.claim;
            // A numeric ins_name is looked up by id, and anything that fails to parse shows
            // "Unknown"; for example "12" looks up 12 and "abc" shows "Unknown".
            labelInsName.Content = int.TryParse(item.ins_name, out int ss) ? DefaultData.Instance.GetInsName(ss) : "Unknown";
            labelPlate.Content = item.plate;
            labelStat.Content = ListStat.GetTitle(item.Status);
            cMenuTitle.Content =" " + item.Year +" " + item.Make + " ";
            // Each of the six counters below is shown with its letter prefix only when it is above
            // zero. Hidden, unlike Collapsed, keeps the badge's layout space, so the remaining
            // badges do not shift.
            if (item.pesic.p > 0)
            {
                p1l.Content = "P|" + item.pesic.p;
                p1.Visibility = Visibility.Visible;
            }
            else
            {
                p1.Visibility = Visibility.Hidden;
            }
            if (item.pesic.e > 0)
            {
                p2l.Content = "E|" + item.pesic.e;
                p2.Visibility = Visibility.Visible;
            }
            else
            {
                p2.Visibility = Visibility.Hidden;
            }
            if (item.pesic.s > 0)
            {
                p3l.Content = "S|" + item.pesic.s;
                p3.Visibility = Visibility.Visible;
            }
            else
            {
                p3.Visibility = Visibility.Hidden;
            }
            if (item.pesic.i > 0)
            {
                p4l.Content = "I|" + item.pesic.i;
                p4.Visibility = Visibility.Visible;
            }
            else
            {
                p4.Visibility = Visibility.Hidden;
            }
            if (item.pesic.c > 0)
            {
                p5l.Content = "C|" + item.pesic.c;
                p5.Visibility = Visibility.Visible;
            }
            else
            {
                p5.Visibility = Visibility.Hidden;
            }
            if (item.pesic.u > 0)
            {
                p6l.Content = "U|" + item.pesic.u;
                p6.Visibility = Visibility.Visible;
            }
            else
            {
                p6.Visibility = Visibility.Hidden;
            }

            // These icons are only ever made visible here, so they keep whatever visibility the
            // XAML gives them when a flag is false.
            if (item.isCustomerFiles)
            {
                cst_ph.Visibility = Visibility.Visible;
            }
            if (item.isCustomerWA)
            {
                cst_wa.Visibility = Visibility.Visible;
            }
            if (item.isScanFiles)
            {
                snap_s.Visibility = Visibility.Visible;
            }

            env = item;
            mOwnerName.Content = item.OwnerName;
            OwnImg.Source = FromBitmap(IxroVio.Properties.Resources.Shape);
           foreach(Persons pers in item.BtEstList)
            {
                   SetPersonTabs(pers);
            }
            CheckMenu();
        }
        /// <summary>
        /// Disables the two menu entries unless the session roles include 2 or 8; it never
        /// re-enables them.
        /// </summary>
        public void CheckMenu()
        {
            if (!SessionInfo.Instance.roles.Contains(8) && !SessionInfo.Instance.roles.Contains(2))
            {
                sTask.IsEnabled = false;
                sDel.IsEnabled = false;
            }
        }
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// GetHbitmap creates a GDI bitmap handle that WPF does not own. The finally block frees it
        /// with DeleteObject even when the conversion throws, so each call leaves no handle behind.
        /// </summary>
        internal static BitmapSource FromBitmap(System.Drawing.Bitmap bmp)
        {
            IntPtr h = bmp.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(h, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(h);
            }
        }
        private void SetPersonTabs(Persons p)
        {
            NewPlate px = new NewPlate(p.abbr, p.color, p, false);
            btestPanel.Children.Add(px);
        }
        /// <summary>
        /// Any failure while removing the plate is ignored, and the person is deleted from the
        /// envelope whether or not a plate was found.
        /// </summary>
        private void RemoveBTEst(object it, Persons pers)
        {
            try
            {
                if (it is NewPlate)
                {
                    btestPanel.Children.Remove((NewPlate)it);
                }
            } catch { }
            DefaultData.Instance.DelPerson(pers, env.Envelope_id);
        }
        private void Grid_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // Only a PersonItem stored under the Locale data format is accepted. The plate is
                // added before SetPerson runs, and exceptions from either step are swallowed.
                if (e.Data.GetData(DataFormats.Locale) is PersonItem)
                {
                    PersonItem p = (PersonItem)e.Data.GetData(DataFormats.Locale);
                    EstPlate pp = new EstPlate(p.abbr, p.color, p.person, false);
                    btestPanel.Children.Add(pp);
                    DefaultData.Instance.SetPerson(p.person, env.Envelope_id);
                }
            } catch { }
        }
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && e.ClickCount > 1)
            {
                if (IClick != null)
                {
                    IClick(this,env);
                }
            }
        }
        /// <summary>
        /// Clearing first keeps repeated Loaded events from duplicating entries. A separator goes
        /// before the first status with Index above 99 and another before the first above 199. For
        /// indexes 5, 120 and 250 the order is 5, separator, 120, separator, 250. If the first
        /// index is 250, both separators are added together.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            listColumns.Items.Clear();
            bool isB = false, isC=false;
            foreach (CStatus item in DefaultData.Instance.StatList.GetByRoles(SessionInfo.Instance.roles, 2))
            {
                if (item.Index > 99 && !isB)
                {
                    Separator separator = new Separator();
                    separator.Margin = new Thickness(-30, 0, 0, 0);
                    separator.Padding = new Thickness(0);
                    separator.BorderThickness = new Thickness(1);
                    separator.BorderBrush = "#FF9D9595".ToBrush();
                    isB = true;
                    listColumns.Items.Add(separator);
                }
                if (item.Index > 199 && !isC)
                {
                    Separator separator = new Separator();
                    separator.Margin = new Thickness(-30, 0, 0, 0);
                    separator.Padding = new Thickness(0);
                    separator.BorderThickness = new Thickness(1);
                    separator.BorderBrush = "#FF9D9595".ToBrush();
                    isC = true;
                    listColumns.Items.Add(separator);
                }
                MenuItem mi = new MenuItem();
                mi.Background = "#333333".ToBrush();
                mi.Header =" "+ item.Name + " ";
                mi.Style = (Style)FindResource("EstMenuItemStyle");
                mi.Click += MoveToClick;
                mi.FontSize = 16;
                mi.Padding = new Thickness(5);
                mi.BorderThickness = new Thickness(0);
                // MoveToClick reads this id back as the target status.
                mi.Tag = item.id;
                listColumns.Items.Add(mi);
            }
        }

        private void MoveToClick(object sender, RoutedEventArgs e)
        {
            // A Tag that does not parse as an integer leaves everything unchanged.
            if (!int.TryParse(((MenuItem)sender).Tag.ToString(), out int a))
            {
                return;
            }
            labelStat.Content = ListStat.GetTitle(a);
            // The checklist gets the status stored in env together with the chosen target, and is
            // opened before the new status is saved.
            Controls.CheckLists.CCHeckListWindow.OpenForMove(env.Envelope_id, env.Status, a);
            DefaultData.Instance.SetStatus(a, env.Envelope_id, -1, "");
            DefaultData.Instance.Setdate(env.Envelope_id);
            // This cast throws unless the card's parent is a StackPanel. The card is removed
            // before it is inserted again because an element can have only one parent, so
            // inserting it at index 0 while it is still a child would throw.
            StackPanel sp = (StackPanel)Parent;
            labelDate.Content = DateTime.Now;
            sp.Children.Remove(this);
            sp.Children.Insert(0, this);
        }

        private void ListColumns_Click(object sender, RoutedEventArgs e)
        {

        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Asks the event manager to open results for this envelope.
            WFEventManager.Event(this, Events.OpenResult, env.Envelope_id);
        }
        public void Dispose()
        {
            CarImage.Source = null;
            // Only NewPlate children are disposed. Plates of any other type stay until mMain is
            // cleared.
            foreach(var v in btestPanel.Children)
            {
                if(v is NewPlate)
                {
                    ((NewPlate)v).Dispose();
                }
            }
            // Unhooking MoveToClick from the menu items the Loaded handler built keeps them from
            // referring back to this card.
            foreach (var v in listColumns.Items)
            {
                if(v is MenuItem)
                {
                    try
                    {
                        ((MenuItem)v).Click -= MoveToClick;
                    } catch { }
                }
            }
            // Any handler that reads env after this point would throw, so the card should not
            // receive input after Dispose.
            env = null;
            mMain.Children.Clear();
        }

        /// <summary>
        /// Darkens the button on hover, and the leave handler below restores the base colour.
        /// </summary>
        private void ClearButtonBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            ClearButtonBorder.Background = "#26292F".ToBrush();
        }

        private void ClearButtonBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            ClearButtonBorder.Background = "#3F444E".ToBrush();
        }
    }
}
