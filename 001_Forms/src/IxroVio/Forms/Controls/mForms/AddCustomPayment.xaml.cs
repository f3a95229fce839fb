/*
 * A window that creates a new case payment (EstCasePayment) for a WFItem case, or edits an
 * existing one, and then saves it. The first constructor fills the deductible and bett amounts
 * from the case. The second looks the case up by the payment's envelope_id and restores the saved
 * fields, including flags kept as named values on the payment. While the form is open, checking
 * the deductible or bett box changes the amount. Save_Click copies the controls into cp, writes
 * any positive deductible or bett sum as a case parameter, and hands cp to
 * DataReader.SavePaymentItem.
 */
using IxroVio.Data;
using IxroVio.Forms.CaseControls;
using IxroVio.Forms.Schedule;
using IxroVio.Forms.Schedule.miniforms;
using IxroVio.Forms.WHouse;
using IxroVio.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// Логика взаимодействия для AddCustomPayment.xaml
    /// </summary>
    public partial class AddCustomPayment : Window
    {
        /// <summary>
        /// Case the payment belongs to; Case_MouseDown can replace it, and the check handlers read
        /// its deductable and bett_amnt.
        /// </summary>
        public WFItem env;
        /// <summary>
        /// Kept in step with Amnt by Amnt_TextChanged; Save_Click stores this value, not the text,
        /// as cp.amnt.
        /// </summary>
        public double summ = 0; //Сумма
        /// <summary>
        /// Mirrors DedCheck; only the check handlers write it.
        /// </summary>
        public bool ded = false;
        public bool bett = false;
        /// <summary>
        /// A fresh payment for a new entry; the edit constructor replaces it with the payment being
        /// edited, so Save_Click updates that object.
        /// </summary>
        private EstCasePayment cp = new EstCasePayment();
        public AddCustomPayment(WFItem _env)
        {
            InitializeComponent();
            env = _env;
            Case.Text = env.env_no + " " + env.GetYMMShort();
            env_id = env.Envelope_id;
            // Default deductible and bett amounts come from the case; in edit mode they are
            // overwritten below by the values stored on the payment.
            DedAmnt.Text = env.deductable.ToString("F2");
            BettAmnt.Text = env.bett_amnt.ToString("F2");
            SetPayMethods();
            isLoaded = true;
        }
        /// <summary>
        /// isLoaded becomes true only at the end, so Checked handlers raised while the saved flags
        /// are applied return early and leave the amounts alone.
        /// </summary>
        public AddCustomPayment(EstCasePayment _cp)
        {
            InitializeComponent();
            WFItem item;
            DefaultData.Instance.GetItem(_cp.envelope_id, out item);
            env = item;
            cp = _cp;
            Case.Text = env.env_no + " " + env.GetYMMShort();
            env_id = env.Envelope_id;
            DedAmnt.Text = env.deductable.ToString("F2");
            BettAmnt.Text = env.bett_amnt.ToString("F2");
            FeeAmnt.Text = _cp.fee_amnt.ToString("F2");
            Comment.Text = cp.comment;
            Ref.Text = cp.name;
            Date.SelectedDate = cp.date;
            Amnt.Text = cp.amnt.ToString("F2");
            bool deductible;
            // Flags and amounts travel as named values on the payment rather than as typed fields;
            // Save_Click writes the same keys.
            cp.GetBoolData("ded", out deductible);
            double deducatible_val;
            cp.GetDoubleData("ded_val", out deducatible_val);
            bool bett;
            cp.GetBoolData("bett", out bett);
            double bett_val;
            cp.GetDoubleData("bett_val", out bett_val);
            bool not_qb;
            cp.GetBoolData("not_qb", out not_qb);
            bool is_estimate;
            cp.GetBoolData("is_estimate", out is_estimate);
            EstimCheck.IsChecked = is_estimate;
            NotQb.IsChecked = not_qb;
            DedCheck.IsChecked = deductible;
            var userName = DefaultData.Instance.GetNameOfUser(cp.user_id);
            UserName.Content = userName;
            BettAmntChk.IsChecked = bett;
            // Runs after the checkboxes are set, so the stored ded_val and bett_val replace the
            // case defaults shown earlier.
            DedAmnt.Text = deducatible_val.ToString("F2");
            BettAmnt.Text = bett_val.ToString("F2");
            SetPayMethods(cp.type);
            isLoaded = true;
        }
        /// <summary>
        /// Rebuilds the method list as Labels whose Tag holds the method name; Save_Click reads
        /// that Tag back through ControlHelper.GetStringTag. An empty pam leaves nothing selected.
        /// If a name appears twice, the last match is selected.
        /// </summary>
        void SetPayMethods(string pam = "")
        {
            PamMethod.Items.Clear();
            foreach (string method in DefaultData.Instance.PayMethods)
            {
                var test = new Label { Tag = method, Content = method };
                PamMethod.Items.Add(test);
                if (!string.IsNullOrEmpty(pam) && pam.Trim() == method)
                {
                    PamMethod.SelectedItem = test;
                }
            }
        }
        private void CloseEvent()
        {
            Dispose();
            this.Close();
        }
        private bool isLoaded = false;
        /// <summary>
        /// Case id written to cp.envelope_id on save; kept apart from env and updated with it in
        /// Case_MouseDown.
        /// </summary>
        private long env_id = 0;
        private void Dispose()
        {
        }
        /// <summary>
        /// Title-bar buttons are told apart by the numeric Tag of the Grid sender: 1 closes, 2
        /// toggles maximized, 3 toggles minimized. Any other sender or a non-numeric Tag gives 0
        /// and does nothing; a null Tag throws inside the try and is swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int tg = 0;
                if (sender is Grid)
                {
                    int.TryParse(((Grid)sender).Tag.ToString(), out int value);
                    tg = value;
                }
                switch (tg)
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
            catch
            {
            }
        }
        /// <summary>
        /// A left double-click toggles Normal and Maximized; any left press then starts a window
        /// drag.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left & e.ClickCount == 2)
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
                this.DragMove();
            }
        }
        private void Amnt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text that does not parse (culture-dependent) sets summ to 0.
            double.TryParse(Amnt.Text, out double a);
            this.summ = a;
        }
        private void PamMethot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        public void MClose()
        {
            this.Dispose();
            this.Close();
        }
        private void BettAmntChk_Unchecked(object sender, RoutedEventArgs e)
        {
            bett = false;
        }
        /// <summary>
        /// Example with bett_amnt 100: summ 150 leaves Amnt as it is and shows 100.00; summ 40
        /// becomes 140, Amnt shows 140.00 and BettAmnt 100.00; summ 100 shows 100.00. Unchecking
        /// only clears the flag and does not subtract anything.
        /// </summary>
        private void BettAmntChk_Checked(object sender, RoutedEventArgs e)
        {
            bett = true;
            if (!isLoaded) return;
            try
            {
                if (summ > env.bett_amnt) { BettAmnt.Text = env.bett_amnt.ToString("F2"); }
                else
                {
                    BettAmnt.Text = summ.ToString("F2");
                    if (summ < env.bett_amnt)
                    {
                        summ += env.bett_amnt;
                        Amnt.Text = summ.ToString("F2");
                        BettAmnt.Text = env.bett_amnt.ToString("F2");
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Same rule as BettAmntChk_Checked but with env.deductable, e.g. deductable 500 and summ
        /// 200 gives Amnt 700.00 and DedAmnt 500.00.
        /// </summary>
        private void DedCheck_Checked(object sender, RoutedEventArgs e)
        {
            ded = true;
            if (!isLoaded) return;
            try
            {
                if (summ > env.deductable) { DedAmnt.Text = env.deductable.ToString("F2"); }
                else
                {
                    DedAmnt.Text = summ.ToString("F2");
                    if (summ < env.deductable)
                    {
                        summ += env.deductable;
                        Amnt.Text = summ.ToString("F2");
                        DedAmnt.Text = env.deductable.ToString("F2");
                    }
                }
            }
            catch { }
        }
        private void DedCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            ded = false;
        }
        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            var id = env.Envelope_id;
            // The window is closed first; the rest of the method still reads the control values to
            // fill cp.
            MClose();
            cp.amnt = summ;
            // An unparseable fee is saved as 0, and a missing date as today.
            cp.fee_amnt = double.TryParse(FeeAmnt.Text, out var f) ? f : 0;
            cp.date = Date.SelectedDate.HasValue ? Date.SelectedDate.Value : DateTime.Today;
            cp.envelope_id = env_id;
            cp.name = Ref.Text;
            cp.comment = Comment.Text;
            cp.type = ControlHelper.GetStringTag(PamMethod.SelectedItem);
            // target stays 0 unless a positive deductible or bett amount is recorded below, which
            // sets it to 1.
            cp.target = 0;
            var not_qb = NotQb.IsChecked.HasValue ? NotQb.IsChecked.Value : false;
            cp.SetValue("not_qb", not_qb ? "true" : "false");
            // Reset before the check so that an unchecked box or a zero amount replaces a
            // previously stored "true".
            cp.SetValue("ded", "false");
            if (DedCheck.IsChecked.HasValue)
            {
                if (DedCheck.IsChecked.Value)
                {
                    // Parsed as decimal; if parsing fails the value is 0 and the block is skipped.
                    decimal.TryParse(DedAmnt.Text, out var deductible_paid);
                    if (deductible_paid > 0)
                    {
                        // The same value is set on the DefaultData instance and, awaited, through
                        // DataReader.
                        DefaultData.Instance.SetCaseParam(env_id, "deductible_paid", deductible_paid.ToString("F2"));
                        await DataReader.SetCaseParam(env_id, "deductible_paid", deductible_paid.ToString("F2"));
                        cp.target = 1;
                        cp.SetValue("ded", "true");
                        cp.SetValue("ded_val", deductible_paid.ToString("F2"));
                    }
                }
            }
            cp.SetValue("bett", "false");
            if (BettAmntChk.IsChecked.HasValue)
            {
                if (BettAmntChk.IsChecked.Value)
                {
                    // Same flow as the deductible block, but under the betterment_paid, bett and
                    // bett_val keys.
                    decimal.TryParse(BettAmnt.Text, out var deductible_paid);
                    if (deductible_paid > 0)
                    {
                        DefaultData.Instance.SetCaseParam(env_id, "betterment_paid", deductible_paid.ToString("F2"));
                        await DataReader.SetCaseParam(env_id, "betterment_paid", deductible_paid.ToString("F2"));
                        cp.target = 1;
                        cp.SetValue("bett", "true");
                        cp.SetValue("bett_val", deductible_paid.ToString("F2"));
                    }
                }
            }
            // bool.ToString gives "False" or "True" (capitalized), unlike the lowercase strings
            // written for not_qb, ded and bett.
            cp.SetValue("is_estimate", false.ToString());
            if (EstimCheck.IsChecked.HasValue)
            {
                if (EstimCheck.IsChecked.Value)
                {
                    cp.SetValue("is_estimate", EstimCheck.IsChecked.Value.ToString());
                }
            }
            DataReader.SavePaymentItem(cp, false);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Opens a modal, topmost case picker. If a case is chosen, rebinds env, env_id,
        /// cp.envelope_id and the label; the deductible and bett boxes keep their earlier values.
        /// </summary>
        private void Case_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var wind = new MiniCaseListWindow(true)
            {
                Topmost = true,
            };
            wind.Generate();
            wind.ShowDialog();

            var env = wind.res_env;
            if (env is not null)
            {
                cp.envelope_id = env.Envelope_id;
                this.env = env;
                Case.Text = env.env_no + " " + env.GetYMMShort();
                env_id = env.Envelope_id;
            }
        }

        /// <summary>
        /// Opens the detail window for the payment's case. For a new payment, only picking a case
        /// through Case_MouseDown sets cp.envelope_id here; without one a "Case not Found" message
        /// is shown.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (cp is not null)
            {
                if (cp.envelope_id > 0)
                {
                    var detail = new CaseDetailWindow(cp.envelope_id, false);
                    detail.Show();
                    return;
                }
                else
                {
                    WMessageBox.Show("Case not Found", false, false, false);
                }
            }
        }

        private void FeeAmnt_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
