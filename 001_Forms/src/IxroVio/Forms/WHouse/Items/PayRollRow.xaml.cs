/*
 * A WPF row control that shows one payroll item: the employee or payroll type, labor type, hours,
 * rate, amount, date, and the linked case and its status. It also offers pay, delete, edit, save
 * and detail-list actions. The constructors either build a fresh item (blank, for a case, or
 * estimated from a labor summary) or wrap an existing PayRollItem. Each constructor fills the
 * controls while the Loaded flag is false, then sets it to true. The change handlers ignore events
 * until Loaded is true; after that, user edits reveal SaveBtn. Saving, paying and deleting all
 * write the item through DataReader.SavePayRollItem, and paying or deleting also takes the row out
 * of its parent panel.
 */
using IxroVio.Data;
using IxroVio.Data.PAYROLL;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for PayRollRow.xaml
    /// </summary>
    public partial class PayRollRow : UserControl
    {
        /// <summary>
        /// Case this row belongs to. SetPayToRoll reads its status, and it is cleared when the
        /// control unloads.
        /// </summary>
        public WFItem env;
        /// <summary>
        /// Payroll record the controls display and edit. The existing-item constructors replace it
        /// with the caller's object, and it is set to null on unload.
        /// </summary>
        public PayRollItem item = new PayRollItem();

        /// <summary>
        /// False while a constructor fills the controls, so that the TextChanged and
        /// SelectionChanged events raised by that filling neither change the item nor show SaveBtn.
        /// </summary>
        bool Loaded = false;

        /// <summary>
        /// Whether the details panel is open. DetBtn_PreviewMouseDown flips it and SetDetOpen
        /// applies it.
        /// </summary>
        public bool DetOpened = false;
        /// <summary>
        /// Allows the pay controls to show, but only together with an open status (NEW or WORKED).
        /// </summary>
        bool payb = false;
        public string ro = "";
        /// <summary>
        /// Set to true by CheckColor when the amount or hours are below zero. The shown code never
        /// sets it back to false.
        /// </summary>
        public bool negative = false;
        /// <summary>
        /// True only for estimated rows built from a labor summary.
        /// </summary>
        public bool IsAbstract = false;
        /// <summary>
        /// Set once SetDetList has built the detail rows.
        /// </summary>
        public bool isDetailsLoaded = false;

        public PayRollRow(bool paybtn = false)
        {
            InitializeComponent();
            SetUserList();
            SetLabors();
            Loaded = true;
            payb = paybtn;
            CheckColor();
        }

        /// <summary>
        /// Stamps the case id on the new item so that SetCar can look the case up.
        /// </summary>
        public PayRollRow(WFItem _env, bool paybtn = false)
        {
            InitializeComponent();
            env = _env;
            payb = paybtn;
            item.envelope_id = env.Envelope_id;
            SetUserList();
            SetLabors();
            Loaded = true;
            SetCar();
            CheckColor();
        }

        /// <summary>
        /// Builds an unsaved, estimated item from a labor summary, using the user's default rate.
        /// For example, rate 20 and hours 3.5 give an amount of 70.00. The detail list is copied
        /// into a new list, so removing rows here does not shrink lab.det_list.
        /// </summary>
        public PayRollRow(WFItem _env, int user, EnvPayLabor lab, int cnt, bool paybtn = false)
        {
            InitializeComponent();
            CompareBtn.Visibility = Visibility.Visible;
            env = _env;
            payb = paybtn;
            item.envelope_id = env.Envelope_id;
            item.labor_type = lab.labor_type;
            item.user_id = user;
            item.rate = DefaultData.Instance.GetRateUser(item.user_id);
            item.Details = new List<PayRollDetail>(lab.det_list);
            item.hours = lab.hours;
            item.amnt = item.rate * item.hours;
            Rate.Text = item.rate.ToString("F2");
            Hours.Text = item.hours.ToString("F2");
            Amnt.Text = item.amnt.ToString("F2");
            SetLabors();
            String colork = "#979797";
            // Alternating stripe color by position: even counts get the darker gray. CheckColor
            // may still override it.
            if (cnt % 2 == 0)
            {
                colork = "#7F7F7F";
            }
            mBorder.Background = colork.ToBrush();
            Loaded = true;
            IsAbstract = true;
            StatLabel.Content = "(Estimated)";
            PayBtn.Visibility = Visibility.Hidden;
            DElBtn.Visibility = Visibility.Hidden;
            EditBtn.Visibility = item.hours != 0 ? Visibility.Visible : Visibility.Collapsed;
            SetCar();
            // SetUserList runs after the button settings above and sets PayBtn, DElBtn and EditBtn
            // again from status, payb and the session roles, so its results are the ones that
            // stay.
            SetUserList();
            CheckColor();
        }

        /// <summary>
        /// Picks the row background from the item's state. Later checks overwrite earlier ones. A
        /// saved row with a user is green, saved without a user is orange, and unsaved without a
        /// user is brown; an unsaved row with a user keeps its stripe color. A paid row turns blue.
        /// Negative hours or amount turns the whole row red, except on paid rows, where only the
        /// Hours box turns red and the row stays blue. Example: saved, user 5, paid, hours -2 gives
        /// a blue row with a red Hours box, and negative becomes true.
        /// </summary>
        void CheckColor()
        {
            if (item != null)
            {
                if(item.id>0)
                {
                    if(item.user_id >0)
                    {
                        mBorder.Background = "#FF0E8057".ToBrush();
                    }
                    else
                    {
                        mBorder.Background = "#FFEE7856".ToBrush();
                    }
                }
                else
                {
                    if (item.user_id == 0)
                    {
                        mBorder.Background = "#FF7E493A".ToBrush();
                    }
                }
                if (item.status == (int)PayRollType.WORKED_PAID)
                {
                    mBorder.Background = "#FF0E4780".ToBrush();
                }
                if (item.amnt < 0 || item.hours < 0)
                {
                    if (item.status == (int)PayRollType.WORKED_PAID)
                        Hours.Background = "#FFF04D4D".ToBrush();
                    else
                        mBorder.Background = "#FFF04D4D".ToBrush();
                    negative = true;
                }
            }
        }

        /// <summary>
        /// Shows the opas element on detail rows already in DetTable. Rows that SetDetList adds
        /// later are not changed, so call this after the details are built.
        /// </summary>
        public void SetCompareGrids()
        {
            foreach(object obj in DetTable.Children)
            {
                if (obj is PayRollDetailRow)
                {
                    ((PayRollDetailRow)obj).opas.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Wraps an existing item. The same object is kept, so later edits change the caller's
        /// item, but its Details list is swapped for a new copy. The comment box shows at most the
        /// first 25 characters, and the tooltip holds the full text.
        /// </summary>
        public PayRollRow(PayRollItem _item, int cnt, bool paybtn = false)
        {
            InitializeComponent();
            item = _item;
            item.Details = new List<PayRollDetail>(_item.Details);
            payb = paybtn;
            Rate.Text = item.rate.ToString("F2");
            Hours.Text = item.hours.ToString("F2");
            Amnt.Text = item.amnt.ToString("F2");
            Comment.Text = item.comment.Length > 25 ? item.comment.Substring(0, 25) : item.comment;
            ToolComment.Content = item.comment;
            SetUserList();
            SetLabors();
            SetCar();
            String colork = "#979797";
            if (cnt % 2 == 0)
            {
                colork = "#7F7F7F";
            }
            if (item.status == (int)PayRollType.WORKED_PAID)
            {
                StatLabel.Content = "(Paid) " + item.date.ToString("MM/dd/yyyy");

            }
            else
            {
                StatLabel.Content = "(New) " + item.date.ToString("MM/dd/yyyy");
                // Pay is offered only when payb is set and the item is still NEW or WORKED.
                PayBtn.Visibility = payb && (item.status == (int)PayRollType.NEW || item.status == (int)PayRollType.WORKED) ? Visibility.Visible : Visibility.Collapsed;
            }
            mBorder.Background = colork.ToBrush();
            CheckColor();
            Loaded = true;
        }

        /// <summary>
        /// Same setup as the constructor above, but it also leaves the details panel and table
        /// visible. DetOpened still starts as false.
        /// </summary>
        public PayRollRow(PayRollItem _item, int cnt, string op, bool paybtn = false)
        {
            InitializeComponent();
            item = _item;
            item.Details = new List<PayRollDetail>(_item.Details);
            payb = paybtn;
            Rate.Text = item.rate.ToString("F2");
            Hours.Text = item.hours.ToString("F2");
            Amnt.Text = item.amnt.ToString("F2");
            Comment.Text = item.comment.Length > 25 ? item.comment.Substring(0, 25) : item.comment;
            ToolComment.Content = item.comment;
            SetUserList();
            SetLabors();
            SetCar();
            String colork = "#979797";
            if (cnt % 2 == 0)
            {
                colork = "#7F7F7F";
            }
            if (item.status == (int)PayRollType.WORKED_PAID)
            {
                StatLabel.Content = "(Paid) " + item.date.ToString("MM/dd/yyyy");

            }
            else
            {
                StatLabel.Content = "(New) " + item.date.ToString("MM/dd/yyyy");
                PayBtn.Visibility = payb && (item.status == (int)PayRollType.NEW || item.status == (int)PayRollType.WORKED) ? Visibility.Visible : Visibility.Collapsed;
            }
            mBorder.Background = colork.ToBrush();
            CheckColor();
            Loaded = true;
            Details.Visibility = Visibility.Visible;
            DetTable.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Fills the case number, vehicle and status text. If the case is found, its number, short
        /// year/make/model and uppercased status name are used, followed by the last status date
        /// (left blank when it is DateTime.MinValue).
        /// </summary>
        void SetCar()
        {
            if (item.envelope_id > 0)
            {
                WFItem _item;
                if (DefaultData.Instance.GetItem(item.envelope_id, out _item, false, true))
                {
                    String stat;
                    StatusConfig.Instance.GetNameStatus(_item.Status, out stat);
                    Ro.Text = _item.env_no;
                    Car.Text = _item.GetYMMShort();
                    Stat.Text = stat.ToUpper() + " "+(_item.last_stat_date == DateTime.MinValue ? "" : _item.last_stat_date.ToString("MM/dd/yyyy"));
                }
                else
                {
                    // When the case lookup fails, the vehicle and case number stored on the item
                    // itself are shown instead.
                    if (!String.IsNullOrEmpty(item.vehicle))
                    {
                        Car.Text = item.vehicle;
                        Ro.Text = item.env_no;
                    }
                    else
                    {
                        Car.Text = "Case not found";
                    }
                }
            }
            else
            {
                Car.Text = "No case assigned";
            }
            // Recurring payments show this label whatever the case lookup produced.
            if (item.type == (int)PayRollItemType.REC)
            {
                Car.Text = "Recurring Payment";
            }
        }

        /// <summary>
        /// Builds the detail rows only once: any existing child makes it return, so opening the
        /// panel again does not add duplicates. An item with no details leaves the table empty and
        /// keeps DetBtn collapsed.
        /// </summary>
        public void SetDetList()
        {
            if (DetTable.Children.Count > 0)
            {
                return;
            }
            try
            {
                DetTable.Children.Clear();
                foreach (PayRollDetail det in item.Details)
                {
                    PayRollDetailRow obja = new PayRollDetailRow(det);
                    // Each detail row reports its own deletion back here, so this row can adjust
                    // its totals.
                    obja.delDetRow += DeleteDetRow;
                    obja.Check.Visibility = Visibility.Hidden;
                    obja.IsEnabled = true;
                    obja.mBorder.IsEnabled = true;
                    DetTable.Children.Add(obja);
                }
                isDetailsLoaded = true;
                DetBtn.Visibility = DetTable.Children.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                WMessageBox.Show(ex.Message, false, false, false);
            }
        }

        /// <summary>
        /// Drops one detail and takes its hours out of the totals without saving. For example, 8
        /// hours at rate 25 with a 2-hour detail removed becomes 6.00 hours and 150.00. Exceptions
        /// are swallowed.
        /// </summary>
        void DeleteDetRow(PayRollDetail detail)
        {
            try
            {
                item.Details.Remove(detail);
                item.hours -= Convert.ToDouble(detail.hours);
                Hours.Text = item.hours.ToString("F2");
                item.amnt = item.hours * item.rate;
                Amnt.Text = item.amnt.ToString("F2");
            }
            catch { }
        }

        /// <summary>
        /// Fills the labor combo with one label per labor type, keeping the LaborTypes object in
        /// Tag. It selects the entry whose code matches item.labor_type, ignoring case and outer
        /// spaces. It also sets the date picker from item.date.
        /// </summary>
        void SetLabors()
        {
            LaborType.Items.Clear();
            foreach (LaborTypes lt in DefaultData.Instance.LaborTypes)
            {
                Label lab = new Label();
                lab.HorizontalAlignment = HorizontalAlignment.Center;
                lab.Foreground = "#FFF".ToBrush();
                lab.Tag = lt;
                lab.Content = lt.description;
                LaborType.Items.Add(lab);
                if (!String.IsNullOrEmpty(item.labor_type))
                {
                    if (lt.code.Trim().ToUpper() == item.labor_type.Trim().ToUpper())
                    {
                        LaborType.SelectedItem = lab;
                    }
                }
            }
            DTPicker.SelectedDate = item.date;
        }

        /// <summary>
        /// Sets the action buttons from status and role, then shows the user's name. Delete needs a
        /// saved item, a manager or estimator session and an open status.
        /// </summary>
        void SetUserList()
        {
            bool isOpen = item.status == (int)PayRollType.NEW || item.status == (int)PayRollType.WORKED;
            DElBtn.Visibility = item.id > 0 && SessionInfo.Instance.IsManagerOrEstim() && isOpen ? Visibility.Visible : Visibility.Collapsed;
            PayBtn.Visibility = payb && isOpen ? Visibility.Visible : Visibility.Collapsed;
            PayCheckBox.Visibility = payb && isOpen ? Visibility.Visible : Visibility.Collapsed;
            // Edit is hidden for paid or fixed items. The accounting-role check below runs last
            // and shows Edit again in every case.
            EditBtn.Visibility = item.status == (int)PayRollType.WORKED_PAID ? Visibility.Collapsed : Visibility.Visible;
            if (item.is_fixed > 0)
            {
                EditBtn.Visibility = Visibility.Hidden;
            }
            CountBtn.Visibility = item.status == (int)PayRollType.COUNT ? Visibility.Visible : Visibility.Collapsed;
            if (SessionInfo.Instance.roles.Contains((int)UserRoles.UR_ACCOUNTING))
            {
                EditBtn.Visibility = Visibility.Visible;
            }
            String name = DefaultData.Instance.GetNameOfUser(item.user_id);
            UserList.Text = name;
            // Inspection, remediation and shop items replace the user name with a type label (with
            // the employee name for the first two).
            switch (item.type)
            {
                case (int)PayRollItemType.INSPECTION:
                    {
                        PayrollType.Text=("INS " + item.employee);
                        PayrollType.Visibility = Visibility.Visible;
                        UserList.Visibility = Visibility.Hidden;
                        break;
                    }
                case (int)PayRollItemType.REMEDIATION:
                    {
                        PayrollType.Text = ("REM " + item.employee);
                        PayrollType.Visibility = Visibility.Visible;
                        UserList.Visibility = Visibility.Hidden;
                        break;
                    }
                case (int)PayRollItemType.SHOP:
                    {
                        PayrollType.Text = ("SHOP ");
                        PayrollType.Visibility = Visibility.Visible;
                        UserList.Visibility = Visibility.Hidden;
                        break;
                    }
            }
        }

        /// <summary>
        /// Checker sessions cannot edit. Otherwise this opens the edit window modally on the same
        /// item object.
        /// </summary>
        private void EditBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (SessionInfo.Instance.roles.Contains((int)UserRoles.UR_CHECKER))
                return;
            if (item != null)
            {
                AddPayRollItemWindow payWind = new AddPayRollItemWindow(item);
                payWind.ShowDialog();
            }
            else
            {
                WMessageBox.Show("Payroll is empty!", true, false, true);
            }
        }

        private void UserList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!Loaded)
                return;
        }

      
        /// <summary>
        /// On a real change of labor type, stores the code uppercased and trimmed, and offers Save
        /// if the item is neither fixed nor paid.
        /// </summary>
        private void LaborType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!Loaded)
                return;
            if (LaborType.SelectedItem is Label && ((Label)LaborType.SelectedItem).Tag is LaborTypes)
            {
                LaborTypes lt = (LaborTypes)((Label)LaborType.SelectedItem).Tag;
                if (item.labor_type.ToUpper().Trim() != lt.code.ToUpper().Trim())
                {
                    item.labor_type = lt.code.ToUpper().Trim();
                    if (item.is_fixed == 0 && item.status != (int)PayRollType.WORKED_PAID)
                    {
                        SaveBtn.Visibility = item.status == (int)PayRollType.WORKED_PAID ? Visibility.Collapsed : Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Only reveals SaveBtn. The typed hours are read back when SaveBtn_MouseDown runs.
        /// </summary>
        private void Hours_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!Loaded)
                return;
            if (item.is_fixed == 0 && item.status != (int)PayRollType.WORKED_PAID)
            {
                SaveBtn.Visibility = item.status == (int)PayRollType.WORKED_PAID ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Only reveals SaveBtn. Saving does not read the Rate box back; it keeps item.rate.
        /// </summary>
        private void Rate_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!Loaded)
                return;
            if (item.is_fixed == 0 && item.status != (int)PayRollType.WORKED_PAID)
            {
                SaveBtn.Visibility = item.status == (int)PayRollType.WORKED_PAID ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Only reveals SaveBtn. Saving recomputes the amount from hours times rate and does not
        /// use the typed amount.
        /// </summary>
        private void Amnt_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!Loaded)
                return;
            if (item.is_fixed == 0 && item.status != (int)PayRollType.WORKED_PAID)
            {
                SaveBtn.Visibility = item.status == (int)PayRollType.WORKED_PAID ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Marks the item paid after one or two confirmations. Checker sessions are blocked.
        /// </summary>
        private async void PayBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SessionInfo.Instance.roles.Contains((int)UserRoles.UR_CHECKER))
                {
                    return;
                }
                if (WMessageBox.Show("Are you sure want set payment for this payroll", true, true, false) == DialogResult.Cancel)
                {
                    return;
                }
                double amount;
                double rest;
                // If paying these hours would exceed what the case allows, a second confirmation
                // shows the two figures returned by CheckOverPaid.
                if (DefaultData.Instance.CheckOverPaid(item.envelope_id, item.user_id, item.labor_type, item.hours, out amount, out rest))
                {
                    if (WMessageBox.Show("Are you sure you want to save overpaid payroll (" + amount.ToString("F2") + " < " + rest.ToString("F2") + ")?", true, true, false) == DialogResult.Cancel)
                    {
                        return;
                    }
                }
                // The button is hidden before the awaited save so it cannot be clicked twice
                // meanwhile.
                PayBtn.Visibility = Visibility.Hidden;
                int status = item.status;
                item.status = (int)PayRollType.WORKED_PAID;
                if (item.date == DateTime.MinValue)
                {
                    item.date = DateTime.Now;
                }
                // A result of 0 means the save failed. The previous status and the button are
                // restored before the error is shown.
                if (await DataReader.SavePayRollItem(item) == 0)
                {
                    item.status = status;
                    PayBtn.Visibility = Visibility.Visible;
                    throw new Exception("The payment was not saved");
                }
                // A paid row leaves its list.
                ControlHelper.RemoveFromParent(this);
            }
            catch (Exception ex)
            {
                WMessageBox.Show(ex.Message, false, false, true);
            }
        }

        /// <summary>
        /// Looks up the "payment" percentage for the case's status. Only values above 0 and below
        /// 101 are accepted; otherwise it stays at 100. The helper is called only when the
        /// percentage is below 100: for example, 60 calls GetPrecPayRoll with 60, while 100 or a
        /// missing parameter skips the call.
        /// </summary>
        public async void SetPayToRoll()
        {
            double pr = 100;
            if (env != null)
            {
                bool found;
                double param = (double)StatusConfig.Instance.GetParam(env.Status, "payment", ParamType.DOUBLE, out found);
                if (found && param > 0 && param < 101)
                {
                    pr = param;
                }
            }
            if (pr < 100)
            {
                PayRollItem payR;
                PaymentHelper.GetPrecPayRoll(item, pr, out payR);
            }
        }

        /// <summary>
        /// Commits the typed hours and the picked date. Hours that cannot be parsed become 0,
        /// giving 0.00 hours and 0.00 amount. The amount is recomputed as hours times rate and the
        /// boxes are reformatted. Then the item is saved and PayRollSaved is raised with this row
        /// as sender.
        /// </summary>
        private async void SaveBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SaveBtn.Visibility = Visibility.Hidden;
            double d;
            item.hours = double.TryParse(Hours.Text, out d) ? d : 0;
            item.date = DTPicker.SelectedDate.HasValue ? DTPicker.SelectedDate.Value : item.date;
            item.amnt = item.hours * item.rate;
            Hours.Text = item.hours.ToString("F2");
            Amnt.Text = item.amnt.ToString("F2");
            // Makes the comment an empty string rather than null before saving.
            item.comment = item.comment ?? "";
            await DataReader.SavePayRollItem(item);
            WFEventManager.Event(this, Events.PayRollSaved, null);
        }


        private void CountBtn_Click(object sender, RoutedEventArgs e)
        {
            CountBtn.Visibility = Visibility.Hidden;
        }

        private void DetBtn_Click(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Syncs the details panel and the up/down arrows to DetOpened.
        /// </summary>
        void SetDetOpen()
        {
            Details.Visibility = DetOpened ? Visibility.Visible : Visibility.Collapsed;
            bDown.Visibility = DetOpened ? Visibility.Hidden : Visibility.Visible;
            bUp.Visibility = DetOpened ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Soft delete: the item is saved with DELETED status and the current date, then removed
        /// from DefaultData and from the parent panel.
        /// </summary>
        private async void DElBtn_Click(object sender, RoutedEventArgs e)
        {
            if (WMessageBox.Show("Are you sure want delete this payroll?", true, true, false).Equals(DialogResult.OK))
            {
                item.status = (int)PayRollType.DELETED;
                item.date = DateTime.Now;
                await DataReader.SavePayRollItem(item);
                DefaultData.Instance.DeletePayRoll(item);
                DelItem();
            }
        }

        /// <summary>
        /// Removes the row only when its parent is a StackPanel; any error is ignored.
        /// </summary>
        void DelItem()
        {
            try
            {
                if (Parent is StackPanel)
                {
                    ((StackPanel)Parent).Children.Remove(this);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens the linked case in a window that does not block; nothing happens without a case
        /// id.
        /// </summary>
        private void Car_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (item.envelope_id > 0)
                {
                    CaseDetailWindow win = new CaseDetailWindow(item.envelope_id, false, -1);
                    win.Show();
                }
            }
            catch { }
        }

        /// <summary>
        /// Releases the item and case. If the control is shown again after unloading, handlers that
        /// read item would find it null.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            item = null;
            env = null;
        }

        private void lDate_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DTPicker.IsDropDownOpen = true;
        }

        /// <summary>
        /// The date label is updated even during construction so the date shows at once. After
        /// Loaded, the picked date is stored (a cleared selection uses the current time) and Save
        /// is offered when the item is editable.
        /// </summary>
        private void DTPicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            lDate.Content = DTPicker.SelectedDate.HasValue ? DTPicker.SelectedDate.Value.ToString("M/d/yyyy") : item.date.ToString("M/d/yyyy");
            if (!Loaded)
                return;
            item.date = DTPicker.SelectedDate.HasValue ? DTPicker.SelectedDate.Value : DateTime.Now;
            if (item.is_fixed == 0 && item.status != (int)PayRollType.WORKED_PAID)
            {
                SaveBtn.Visibility = item.status == (int)PayRollType.WORKED_PAID ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void lDate_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (DTPicker.IsDropDownOpen)
            {
                DTPicker.IsDropDownOpen = true;
            }
        }

        private void DTPicker_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (DTPicker.IsDropDownOpen)
            {
                DTPicker.IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// The overlay follows the pay check box: checked shows it, unchecked hides it.
        /// </summary>
        private void PayCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            OverBackGRND.Visibility = Visibility.Visible;
        }

        private void PayCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            OverBackGRND.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Sends this row as the event data. The estimated-row constructor is what makes this
        /// button visible.
        /// </summary>
        private void CompareBtn_Click(object sender, RoutedEventArgs e)
        {
            WFEventManager.Event(null, Events.ComparePayRoll, this);
        }

        private void UserList_DropDownOpened(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Builds the detail rows on first use (later calls do nothing), then toggles and applies
        /// the open state.
        /// </summary>
        private void DetBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            SetDetList();
            DetOpened = !DetOpened;
            SetDetOpen();
        }
    }
}
