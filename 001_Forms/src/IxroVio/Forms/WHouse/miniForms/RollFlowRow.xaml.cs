/*
 * Shows one collapsible payroll group in one of three modes, chosen by constructor: a single
 * PayRoll, the items of one envelope, or one user's items filtered by status and type. Each mode
 * fills the header labels and adds a PayRollRow per item to RTable. Totals come from GetHoursR and
 * GetAmntR over env_roll, which honour the filter arrays and subtract types 1 and 2. The header
 * checkbox pushes its state to the child rows and then redraws the efficiency line against a
 * work-hours figure kept from the last positive SetEffecianty call.
 */
using IxroVio.Data;
using IxroVio.Data.PAYROLL;
using IxroVio.EvenManager;
using IxroVio.Forms.WHouse.Items;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// Interaction logic for RollFlowRow.xaml
    /// </summary>
    public partial class RollFlowRow : UserControl
    {
        /// <summary>
        /// Only the PayRoll constructor sets roll, and only the two KeyValuePair constructors set
        /// env_roll; both are cleared on Unloaded.
        /// </summary>
        public PayRoll roll;
        public int user_id;
        public List<PayRollItem> env_roll;
        public long env_id;
        /// <summary>
        /// An item counts only when its status is in filter and its type is in type filter. The
        /// user constructor replaces both arrays, and the other modes keep these defaults of 0 to
        /// 4.
        /// </summary>
        public int[] filter = { 0, 1, 2, 3, 4 };
        public int[] filter_type = { 0, 1, 2, 3, 4 };

        public RollFlowRow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Data roll
        /// </summary>
        public RollFlowRow(PayRoll _roll)
        {
            InitializeComponent();
            roll = _roll;
            // LoadData reads roll, so roll has to be assigned first.
            LoadData();
        }
        /// <summary>
        /// Data Env Roll
        /// </summary>
        public RollFlowRow(KeyValuePair<long, List<PayRollItem>> _env_roll)
        {
            InitializeComponent();
            env_id = _env_roll.Key;
            env_roll = _env_roll.Value;
            LoadDataEnv();
        }
        /// <summary>
        /// User Roll
        /// </summary>
        public RollFlowRow(KeyValuePair<int, List<PayRollItem>> _env_roll, int[] _filter, int[] _filter_type)
        {
            InitializeComponent();
            user_id = _env_roll.Key;
            env_roll = _env_roll.Value;
            // The filters are set before LoadDataUser because both the totals and the row
            // selection read them.
            filter = _filter;
            filter_type = _filter_type;
            LoadDataUser();
        }

        private void LoadDataUser()
        {
            Car.Text = "";
            var p = DefaultData.Instance.users.FirstOrDefault(i => i.user_id == user_id);
            Date.Text = DefaultData.Instance.GetNameOfUser(user_id);
            Hours.Text = "Hours: " + GetHoursR().ToString("F2");
            Amnt.Text = "Total: " + GetAmntR().ToString("F2");
            // Rows are built in GetSortList order, which puts negative-hour items first, and items
            // outside the filters are skipped.
            var li = GetSortList(env_roll);
            List<PayRollRow> pay_rows = new List<PayRollRow>();
            foreach (var li1 in li)
            {
                if (filter.Contains(li1.status) && filter_type.Contains(li1.type))
                {
                    // The rows are only added to RTable after this loop, so every row built here
                    // gets the same index: the child count before the loop, which is 0 on a new
                    // control.
                    PayRollRow pr = new PayRollRow(li1, RTable.Children.Count, true);
                    pay_rows.Add(pr);
                }
            }
            // Rows flagged negative compare as equal to any row, and the other rows are ordered by
            // ro.
            pay_rows.Sort((x, y) => x.negative ? 0 : x.ro.CompareTo(y.ro));
            foreach (var pr in pay_rows)
            {
                RTable.Children.Add(pr);
            }
        }

        /// <summary>
        /// Sorts the caller's list in place by envelope_id, then splits it into negative-hour and
        /// other items, each part keeping envelope order. For example, (env 5, -2h), (env 3, 4h),
        /// (env 7, -1h) sorts to 3, 5, 7 and is returned as 5, 7, 3.
        /// </summary>
        private List<PayRollItem> GetSortList(List<PayRollItem> env_roll)
        {
            List<PayRollItem> _env_roll = new List<PayRollItem>();
            List<PayRollItem> neg_env_roll = new List<PayRollItem>();
            List<PayRollItem> pos_env_roll = new List<PayRollItem>();
            env_roll.Sort((x, y) => x.envelope_id.CompareTo(y.envelope_id));
            foreach (var item in env_roll)
            {
                if (item.hours < 0)
                {
                    neg_env_roll.Add(item);
                }
                else
                {
                    pos_env_roll.Add(item);
                }
            }
            foreach (var item in neg_env_roll)
            {
                _env_roll.Add(item);
            }
            foreach (var item in pos_env_roll)
            {
                _env_roll.Add(item);
            }
            return _env_roll;
        }

        private void LoadDataEnv()
        {
            Date.Text = "";
            WFItem env;
            if (DefaultData.Instance.GetItem(env_id, out env))
            {
                Car.Text = env.GetYMMShort();
            }
            else
            {
                // When the envelope lookup fails, an id of 0 or less means no case was attached,
                // and a positive id means the vehicle is missing.
                Car.Text = env_id > 0L ? "Vehicle not found" : "No Case assigned";
            }
            Hours.Text = GetHoursR().ToString("F2");
            Amnt.Text = GetAmntR().ToString("F2");
            foreach (var System in env_roll)
            {
                // Each row is added right after it is built, so it receives its own position in
                // RTable.
                PayRollRow pr = new PayRollRow(System, RTable.Children.Count, false);
                RTable.Children.Add(pr);
            }
        }

        /// <summary>
        /// Gives the signed sum of filtered hours: types 1 and 2 subtract and every other type
        /// adds. For example, a type 0 item of 5h and a type 2 item of 1.5h give 3.5.
        /// </summary>
        private double GetHoursR()
        {
            double r = 0;
            foreach (var item in env_roll)
            {
                if (filter.Contains(item.status) && filter_type.Contains(item.type))
                {
                    if (item.type == 1 || item.type == 2)
                    {
                        r -= item.hours;
                    }
                    else
                    {
                        r += item.hours;
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// Works like GetHoursR but sums amnt. It is public so callers can read the group total.
        /// </summary>
        public double GetAmntR()
        {
            double r = 0;
            foreach (var item in env_roll)
            {
                if (filter.Contains(item.status) && filter_type.Contains(item.type))
                {
                    if (item.type == 1 || item.type == 2)
                    {
                        r -= item.amnt;
                    }
                    else
                    {
                        r += item.amnt;
                    }
                }
            }
            return r;
        }

        private void LoadData()
        {
            Date.Text = roll.date_create.ToString();
            WFItem env;
            if (DefaultData.Instance.GetItem(roll.envelope_id, out env))
            {
                Car.Text = env.GetYMMShort();
            }
            else
            {
                Car.Text = roll.envelope_id > 0L ? "Vehicle not found" : "No Case assigned";
            }
            // In PayRoll mode the totals come from the roll itself, not from the filter arrays.
            Hours.Text = roll.GetHours().ToString("F2");
            Amnt.Text = roll.GetAmnt().ToString("F2");
            LoadRows();
        }

        private void LoadRows()
        {
            foreach (PayRollItem System in roll.List)
            {
                // Every row receives roll.List.Count, not its own position.
                PayRollRow pr = new PayRollRow(System, roll.List.Count, false);
                RTable.Children.Add(pr);
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Collapse();
        }

        /// <summary>
        /// Flips the visibility of the item panel and raises ShowHidePayRolRow with user_id (0
        /// outside user mode) and whether the panel is now visible. Any exception is swallowed.
        /// </summary>
        public void Collapse()
        {
            try
            {
                if (Items.Visibility == Visibility.Collapsed)
                {
                    Items.Visibility = Visibility.Visible;
                }
                else
                {
                    Items.Visibility = Visibility.Collapsed;
                }
                WFEventManager.Event(this, Events.ShowHidePayRolRow, new KeyValuePair<int, bool>(user_id, Items.Visibility == Visibility.Visible));
            }
            catch { }
        }

        private void PayCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ChkUncheck();
        }

        private void PayCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            ChkUncheck();
        }
        private void ChkUncheck()
        {
            // A null (indeterminate) state counts as unchecked.
            bool ch = PayCheckBox.IsChecked.HasValue ? PayCheckBox.IsChecked.Value : false;
            // Rows whose item status is 2, 3 or 4 keep their own checkbox state, as do hidden
            // rows.
            int[] disabled = { 2, 3, 4 };
            foreach (var item in RTable.Children)
            {
                if (item is PayRollRow)
                {
                    PayRollRow prr = (PayRollRow)item;
                    if (prr.item != null)
                    {
                        if (!disabled.Contains(prr.item.status) && prr.Visibility == Visibility.Visible)
                        {
                            prr.PayCheckBox.IsChecked = ch;
                        }
                    }
                }
            }
            // Redraws the efficiency line using the stored work hours.
            SetEffecianty();
        }
        /// <summary>
        /// Holds the work hours between calls. A positive argument replaces the value, a call with
        /// no argument reuses it, and while it stays at 0 the Effect text is not changed.
        /// </summary>
        double whours = 0;
        public void SetEffecianty(double _whours = 0)
        {
            if (_whours > 0) { whours = _whours; }
            if (whours > 0)
            {
                double hRR = GetHoursR();
                double selected = GetCheckedH();
                // Example: whours 40, checked hours 30 and filtered total 36 give 75.00% selected
                // and 90.00% calculated.
                Effect.Text = "Efficiency Selected to pay: " + (selected / whours * 100).ToString("F2") + "%" + "  Calculated: " + (hRR / whours * 100).ToString("F2") + "%";
            }
        }

        /// <summary>
        /// Sums the raw hours of visible, checked rows that have an item. No type sign and no
        /// filter is applied here.
        /// </summary>
        private double GetCheckedH()
        {
            double hRR = 0;
            foreach (var item in RTable.Children)
            {
                if (item is PayRollRow)
                {
                    PayRollRow prr = (PayRollRow)item;
                    if (prr.item != null)
                    {
                        if (prr.Visibility == Visibility.Visible)
                        {
                            if (prr.PayCheckBox.IsChecked.HasValue)
                            {
                                if (prr.PayCheckBox.IsChecked.Value) { hRR += prr.item.hours; }
                            }
                        }
                    }
                }
            }
            return hRR;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Drops the references to the item data once the control leaves the visual tree.
            env_roll = null;
            roll = null;
        }
    }
}
