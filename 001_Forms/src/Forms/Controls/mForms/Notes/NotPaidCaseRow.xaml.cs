/*
 * A WPF row that shows one case in a list of unpaid or repeated cases, filled once by the
 * constructor from the WFItem it is given. The constructor copies case fields into labels, works
 * out paid/total and remaining amounts, and then SetBtns chooses the action buttons from the row
 * type. SetSearch hides the row when a query does not match it. The click handlers open detail,
 * notes, payment or QuickBooks windows; the allow and snooze actions remove the row from its
 * parent once they succeed.
 */
using System;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls;
using IxroVio.Forms.QBooks;
using IxroVio.Forms.QBooks.QBOnline;

namespace IxroVio.Forms.Controls.mForms.Notes
{
    /// <summary>
    /// Interaction logic for NotPaidCaseRow.xaml
    /// </summary>
    public partial class NotPaidCaseRow : UserControl
    {
        /// <summary>
        /// Holds the displayed status time as a decimal string of its UTC file time, so it can be
        /// compared as a number.
        /// </summary>
        public string ddt = "";
        public WFItem env;
        private long env_id;
        public decimal summ;
        public NotPaidCaseRowType TYPE;

        public NotPaidCaseRow(string t, WFItem _env, NotPaidCaseRowType _t)
        {
            InitializeComponent();
            TYPE = _t;
            env = _env;
            env_id = _env.Envelope_id;
            RO.Text = _env.env_no;
            // When the case has no est_name, the name of the first BtEstList entry with role 8 is
            // written back onto the shared WFItem itself, not only into this row.
            if (string.IsNullOrEmpty(_env.est_name))
            {
                var per = _env.BtEstList.FirstOrDefault(i => i.role == 8);
                if (per != null)
                {
                    _env.est_name = per.name;
                }
            }

            Vin.Text = _env.est_name;
            DateTime t_dat;
            // Uses the wf_status_time parameter when it can be read, and falls back to
            // transmit_date otherwise.
            if (!env.GetDateTimeParam("wf_status_time", out t_dat)) t_dat = env.transmit_date;
            Date.Content = t_dat.ToString("M/d/yyyy");
            ddt = t_dat.ToFileTimeUtc().ToString();
            summ = env.GetCor(false);
            double summ_paid;
            env.GetDoubleParam("total_payment_amnt", out summ_paid);
            // The QuickBooks button is offered only while the case has no invoice number.
            AddQBBtn.Visibility = string.IsNullOrEmpty( env.invoice_no ) ? Visibility.Visible : Visibility.Collapsed;
             Summ.Content = summ_paid.ToString("F2") + "/" + summ.ToString("F2");
            // For example, summ 500 and summ_paid 120.5 show Summ as "120.50/500.00" and LeftAmnt
            // as "379.50".
            LeftAmnt.Content = (Convert.ToDouble(summ) - summ_paid).ToString("F2");
            Ins.Content = DefaultData.Instance.GetInsName(env.insurance_id);
            Ded.Content = env.deductable.ToString("F2") + "/" + env.bett_amnt.ToString("F2");
            Type.Content = t;
            Vehicle.Content = env.GetYMMShort();
            // Hidden by default; only SAME_CASES makes it visible, and any other type leaves
            // AddPmnt as the markup declares it.
            AllowBtn.Visibility = Visibility.Hidden;
            SetBtns();
        }

        private void SetBtns()
        {
            switch (TYPE)
            {
                case NotPaidCaseRowType.NOT_PAID:
                    AllowBtn.Visibility = Visibility.Hidden;
                    AddPmnt.Visibility = Visibility.Visible;
                    break;
                case NotPaidCaseRowType.SAME_CASES:
                    AllowBtn.Visibility = Visibility.Visible;

                    break;
                default:

                    break;
            }
        }

        public void SetSearch(string s)
        {
            // An empty or whitespace-only query shows every row.
            if (string.IsNullOrEmpty(s.Trim()))
            {
                Visibility = Visibility.Visible;
                return;
            }

            // The match is case-insensitive against the vehicle text joined to the name box, or
            // against the envelope number.
            var vehicle = Vehicle.Content.ToString().Trim().ToUpper() + Vin.Text.ToUpper().Trim();
            var env_no = RO.Text.ToString().Trim().ToUpper();
            s = s.Trim().ToUpper();
            if (vehicle.Contains(s) || env_no.Contains(s))
                Visibility = Visibility.Visible;
            else
                Visibility = Visibility.Collapsed;
        }

        private void EditBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The row's display type string picks which CaseDetailWindow constructor is used.
            if (Type.Content.ToString() == "Not Returned invoices")
            {
                var nnwin12 = new CaseDetailWindow(env_id, "", false);
                nnwin12.Show();
            }
            else
            {
                var nnwin = new CaseDetailWindow(env_id, false);
                nnwin.Show();
            }
        }

        private async void AllowBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var r = WMessageBox.Show(StringVars.SURE_ALLOW_SAMELES);
            // A dialog result whose integer value is 0 cancels the action.
            if ((int) r == 0) return;
            try
            {
                var param = "allow_same";
                // The server is updated first; the local cache, the row removal and the
                // AllowSameles event follow only when it reports success, and any exception is
                // swallowed so the row stays.
                var ok = await DataReader.SetCaseParam(env.Envelope_id, param, "true");
                if (ok)
                {
                    DefaultData.Instance.SetCaseParam(env.Envelope_id, param, "true");
                    Helpers.ControlHelper.RemoveFromParent(this);
                    WFEventManager.Event(env, Events.AllowSameles, env.Vin);
                }

            }
            catch
            {
            }
        }

        private void Vin_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBox)
            {
                var t = (TextBox)sender;
                Clipboard.SetText(t.Text);
                // Reuses the balloon event to tell the user that the copy succeeded.
                WFEventManager.Event(this, Events.ShowErrorBaloon, t.Text + " copied to clipboard");
            }
        }

        private void NotesBtn_Click(object sender, RoutedEventArgs e)
        {
            var w = new NotesWindow(env, 8);
            w.ShowDialog();
        }

        private void SnoozeBtn_Click(object sender, RoutedEventArgs e)
        {
            // The row leaves the list only when the snooze dialog returns OK.
            if (SnoozeCase.Show(env) == DialogResult.OK)
                Helpers.ControlHelper.RemoveFromParent(this);
        }

        private void SelectedGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IxroVio.Helpers.ControlHelper.GridSelected(sender);
        }

        private void AddPmnt_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (env != null)
            {
                AddCustomPayment ap = new AddCustomPayment(env);
                ap.ShowDialog();
            }
        }

        private void AddQBInvoice(object sender, MouseButtonEventArgs e)
        {
            // The global setting decides between the QuickBooks Online window and the desktop
            // QuickBooks window.
            if (WFSettings.Instance.QBOnlineEnabled)
            {
                var qb_on_win = new QBooksOnlineAdd(env, false);
                qb_on_win.Show();
            }
            else
            {
                var qb_win = new QBooks.QBooks(env, false);
                qb_win.Show();
            }
        }
    }
}
