/*
 * Lets the user override the hours of one estimate detail line, optionally hand the difference to
 * a chosen employee, or change the line's labor hours directly. The constructor shows the detail's
 * stored hours, prefers an existing custom_hours parameter, then fills the employee list from the
 * envelope's BtEstList. Each save or delete writes to the in-memory DefaultData store first,
 * reloads detail.param from that store, persists the same change through DataReader, raises
 * SetCaseBTTotals so totals recompute, and closes.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using IxroVio.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Interaction logic for CustomHoursWindow.xaml
    /// </summary>
    public partial class CustomHoursWindow : Window
    {
        /// <summary>
        /// Source detail whose parameters are read and rewritten; its envelope_id and db_reference
        /// key every parameter write.
        /// </summary>
        private DetailItem detail = null;
        private long env_id = 0;
        /// <summary>
        /// Envelope loaded by SetUserList; stays null if the lookup has never succeeded, which
        /// makes CheckUsersEnvelope reject every user.
        /// </summary>
        private WFItem menv;

        public CustomHoursWindow(DetailItem _detail)
        {
            InitializeComponent();
            DataContext = LanguageVM.INS;
            detail = _detail;
            env_id = detail.envelope_id;
            // Shown with two decimals, e.g. 7.5 becomes 7.50; replaced below when a custom value
            // is already stored.
            Hours.Text = detail.mod_db_hours.ToString("F2");

            if (detail.GetDecimalParam("custom_hours", out decimal chrs))
            {
                Hours.Text = chrs.ToString("F2");
            }

            SetUserList();
        }
        private void CloseEvent()
        {
            Close();
        }

        public void MClose()
        {
            this.Close();
        }

        /// <summary>
        /// Title-bar buttons carry their action in the Grid's Tag: 1 closes, 2 toggles maximized, 3
        /// toggles minimized; any other tag, a non-Grid sender or a tag that fails to parse (tag
        /// stays 0) does nothing.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int tag = 0;

                if (sender is Grid gr)
                {
                    int.TryParse(gr.Tag.ToString(), out int ret);
                    tag = ret;
                }

                switch (tag)
                {
                    case 1:
                        MClose();
                        break;

                    case 2:
                        if (this.WindowState == WindowState.Maximized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Maximized;
                        }
                        break;

                    case 3:
                        if (this.WindowState == WindowState.Minimized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Minimized;
                        }
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// A left double-click toggles maximize before the drag starts; DragMove runs only for the
        /// left button because it needs that button held down.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (this.WindowState == WindowState.Normal)
                {
                    this.WindowState = WindowState.Maximized;
                }
                else
                {
                    this.WindowState = WindowState.Normal;
                }
            }
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Removes the override in memory, refreshes detail.param from the in-memory list, then
        /// deletes the persisted copy, so the detail falls back to mod_db_hours.
        /// </summary>
        private void DelBtn_Click(object sender, RoutedEventArgs e)
        {
            DefaultData.Instance.DeleteDetParam(detail.envelope_id, detail.db_reference, "custom_hours");
            detail.param = DefaultData.Instance.details_params.Where(i => i.envelope_id == detail.envelope_id && i.db_reference == detail.db_reference).ToList();
            DataReader.DeleteDetParam(detail.envelope_id, detail.db_reference, "custom_hours");
            WFEventManager.Event(this, Events.SetCaseBTTotals);
            Close();
        }

        /// <summary>
        /// Unparseable input stops here with a message and the window stays open for correction.
        /// </summary>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            decimal hrs = 0;

            if (!decimal.TryParse(Hours.Text, out hrs))
            {
                WMessageBox.Show("Value is not a valid number", false, false, true);
                return;
            }

            // Tag 0 ("No employee") skips the leftover assignment; the negative tags of the Shop
            // Profit and Shop Employee entries are non-zero and do record one.
            int newUser = ControlHelper.GetIntTag(UserList.SelectedItem);

            if (newUser != 0)
            {
                // Leftover is stored as "user:difference", e.g. user 5 with 10 detail hours and 6
                // entered gives 5 followed by a colon and 4; entering 12 gives a negative
                // difference of -2, and an unchanged value writes nothing.
                decimal HoursDif = detail.mod_db_hours - hrs;

                if (HoursDif != 0)
                {
                    DefaultData.Instance.SetDetParam(detail.envelope_id, detail.db_reference, "assign_leftovers", newUser.ToString() + ":" + HoursDif);
                    DataReader.SetDetParam(detail.envelope_id, detail.db_reference, "assign_leftovers", newUser.ToString() + ":" + HoursDif);
                }
            }

            DefaultData.Instance.SetDetParam(detail.envelope_id, detail.db_reference, "custom_hours", hrs.ToString("F2"));

            // Must follow the in-memory SetDetParam so detail.param picks up the new custom_hours
            // value.
            detail.param = DefaultData.Instance.details_params.Where(i => i.envelope_id == detail.envelope_id && i.db_reference == detail.db_reference).ToList();
            DataReader.SetDetParam(detail.envelope_id, detail.db_reference, "custom_hours", hrs.ToString("F2"));
            WFEventManager.Event(this, Events.SetCaseBTTotals);

            Close();
        }

        /// <summary>
        /// Splits the detail's hours in half: the line keeps one half as custom_hours and the other
        /// half goes to the selected user, e.g. 7 hours gives custom 3.50 and leftover 3.5.
        /// </summary>
        private void SaveHalfBtn_Click(object sender, RoutedEventArgs e)
        {
            int newUser = ControlHelper.GetIntTag(UserList.SelectedItem);

            decimal HoursDif = detail.mod_db_hours / 2;

            // Zero hours leave nothing to split, so the window closes without writing any
            // parameter.
            if (HoursDif == 0)
            {
                WMessageBox.Show("Value is 0", false, false, true);
                Close();
                return;
            }

            if (newUser != 0)
            {
                decimal hrs = detail.mod_db_hours - HoursDif;

                if (hrs != 0)
                {
                    DefaultData.Instance.SetDetParam(detail.envelope_id, detail.db_reference, "assign_leftovers", newUser.ToString() + ":" + hrs);
                    DataReader.SetDetParam(detail.envelope_id, detail.db_reference, "assign_leftovers", newUser.ToString() + ":" + hrs);
                }
            }

            DefaultData.Instance.SetDetParam(detail.envelope_id, detail.db_reference, "custom_hours", HoursDif.ToString("F2"));

            detail.param = DefaultData.Instance.details_params.Where(i => i.envelope_id == detail.envelope_id && i.db_reference == detail.db_reference).ToList();
            DataReader.SetDetParam(detail.envelope_id, detail.db_reference, "custom_hours", HoursDif.ToString("F2"));
            WFEventManager.Event(this, Events.SetCaseBTTotals);

            Close();
        }

        /// <summary>
        /// Rebuilds the dropdown: three fixed entries (Shop Profit -3, Shop Employee -2, No
        /// employee 0), then users, where all=false keeps only users listed in the envelope's
        /// BtEstList and all=true lists every user; disabled users are drawn grey.
        /// </summary>
        private void SetUserList( bool all = false )
        {

            if ( DefaultData.Instance.GetItem( env_id, out WFItem env, false, false ) )
            {
                menv = env;
            }

            // Clearing the items drops the selection, so the check below selects index 0 and Shop
            // Profit becomes the default choice.
            UserList.Items.Clear();

            
            var lbl1 = new Label() { Tag = -3, Content = "Shop Profit", Foreground = IxroVio.Data.Extensions.ToBrushColor( "#FFF" ) };
            UserList.Items.Add( lbl1 );
            
           var lbl = new Label() { Tag = -2, Content = "Shop Employee", Foreground = IxroVio.Data.Extensions.ToBrushColor( "#FFF" ) };
            UserList.Items.Add(lbl);
            


            var lb2 = new Label() { Tag = 0, Content = "No employee", Foreground = IxroVio.Data.Extensions.ToBrushColor("#FFF" )};
            UserList.Items.Add(lb2);


            var users = DefaultData.Instance.GetUsers(false);

            foreach (var u in users)
            {
                if(all || CheckUsersEnvelope(u.user_id))
                {
                    var lb = new Label() { Tag = u.user_id, Content = u.name, Foreground = u.disabled ? "#FF7A7A7A".ToBrush() : "#FFF".ToBrush() };
                    UserList.Items.Add(lb);
                }
            }

            if (UserList.SelectedItem == null)
            {
                if (UserList.Items.Count > 0)
                {
                    UserList.SelectedIndex = 0;
                }
            }

            // UpdateLayout lets the freshly added items be measured before the dropdown is opened
            // for the "show all" request.
            if (all)
            {
                UserList.UpdateLayout();
                UserList.IsDropDownOpen = true;
            }

            UserList.Focus();
        }

        /// <summary>
        /// True only when the envelope is loaded and has a BtEstList entry for this user id.
        /// </summary>
        private bool CheckUsersEnvelope( int uid )
        {
            if (menv != null)
            {
                var item = menv.BtEstList.FirstOrDefault(i => i.user_id == uid);

                if (item != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        private void Button_Click_show_all(object sender, RoutedEventArgs e)
        {
            SetUserList(true);
        }

        private void UserList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        //change labor hour
        private async void ChangeBtn_Click(object sender, RoutedEventArgs e)
        {
            ControlHelper.GetIntTag(UserList.SelectedItem);

            double.TryParse(Hours.Text, out double hrs);

            if (hrs == 0)
            {
                WMessageBox.Show("Value is 0", false, false, true);
                Close();
                return;
            }

            KeyValuePair<bool,string> ret = await DataReader.SetLineHour(detail.envelope_id, detail.line_number, hrs, detail.labor_type == "REF");

            // A failed call that names someone reports who holds the estimate file lock; the
            // window closes either way.
            if(!ret.Key && !string.IsNullOrEmpty(ret.Value))
            {
                WMessageBox.Show("Estimate file locked by " + ret.Value, false, false, false);
            }

            Close();
        }
    }

    public class DetTableGrid : Grid
    {
        public DetTableGrid() { }
    }
}
