/*
 * Displays one payroll item in a user's payroll summary. Type 1 items are labelled as insurance,
 * and when the item's id is 0 the amount becomes editable and a checkbox appears. Editing the
 * amount writes the new amount, the user's rate and the derived hours straight into the shared
 * item, then asks the enclosing UserProcessPayRollItem to recompute its totals. Toggling the
 * checkbox does the same, with the parent excluding unchecked new insurance rows.
 */
using IxroVio.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for UserProcessPayRollRow.xaml
    /// </summary>
    public partial class UserProcessPayRollRow : UserControl
    {
        public Data.PAYROLL.PayRollItem payroll;
        public bool isChecked = true;
        public bool InsPayRoll = false;
        public bool NewInsPayRoll = false;
        /// <summary>
        /// Stays false while the constructor fills AMNT, so that initial text change does not write
        /// back or trigger a recalculation.
        /// </summary>
        bool loaded=false;
        public UserProcessPayRollRow(Data.PAYROLL.PayRollItem _payroll)
        {
            InitializeComponent();
            payroll = _payroll;
            // Overwritten with the insurance label below for type 1 items.
            RO.Content = payroll.env_no;
            if (payroll.type == 1)
            {
                RO.Content = Data.StringVars.USER_INS_AMNT;
                VEH.Content = payroll.comment;
                if (payroll.id==0)
                {
                    AMNT.IsReadOnly = false;
                    AMNT.BorderThickness = new Thickness(0.5);
                    HRS.Content = payroll.hours.ToString("F2");
                    NewInsPayRoll = true;
                    CheckPayroll.Visibility = Visibility.Visible;
                }
                InsPayRoll = true;
            }
            else
            {
                VEH.Content = payroll.vehicle;
                HRS.Content = payroll.hours.ToString("F2");
            }
            AMNT.Text = payroll.amnt.ToString("F2");
            loaded = true;
        }

        private void AMNT_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!loaded)return;
            double amnt;
            // Unparsable text leaves amnt at 0, so the item becomes 0 rather than keeping its old
            // value.
            double.TryParse(AMNT.Text, out amnt);
            double rate = Data.DefaultData.Instance.GetRateUser(payroll.user_id);
            payroll.amnt = amnt;
            payroll.rate = rate;
            // Hours are the amount over the rate, e.g. 50 at rate 25 gives 2.00; with no positive
            // rate hours default to 1.00.
            payroll.hours = (rate > 0) ? amnt / rate : 1.00;
            HRS.Content = payroll.hours.ToString("F2");
            SetTotals();
        }

        private void SetTotals()
        {
            // Finds the parent summary by walking up the visual tree; outside one, nothing is
            // recalculated.
            FrameworkElement parObj = ControlHelper.GetParrentObj(this, "UserProcessPayRollItem");
            if (parObj != null && parObj is UserProcessPayRollItem)
            {
                ((UserProcessPayRollItem)parObj).SetInsTotal();
            }
        }

        private void SetPayRoll_Unchecked(object sender, RoutedEventArgs e)
        {
            isChecked = false;
            SetTotals();
        }

        private void SetPayRoll_Checked(object sender, RoutedEventArgs e)
        {
            isChecked = true;
            SetTotals();
        }
    }
}
