/*
 * Records a customer payment against an invoice in the local payment store and in QuickBooks,
 * using either the online or the desktop connector as the settings choose. Any of three
 * constructors ties the window to a work item and its invoice number. Window_Loaded then shows a
 * loader and starts LoadData on a worker thread, which fetches the invoice, payment methods and
 * accounts and fills the combo boxes through the Dispatcher. Save_Click reads the form into a
 * local EstCasePayment and into the shared qrp request, then sends qrp through the connector. The
 * default deposit and account for each payment method are kept as JSON in the company parameter
 * "payment_set_param": Label_MouseDown writes it and SetPaymentsCombo reads it.
 */
using IxroVio.Data.QBData;
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.QBooks
{
    public partial class QBReceivePaymentWindow : System.Windows.Window
    {
        /// <summary>
        /// Connector assigned in Window_Loaded, so every QuickBooks call made before the window has
        /// loaded would find it null.
        /// </summary>
        QBooksConnect.IQBConnect qb;
        /// <summary>
        /// Starts from the DefaultData account cache; LoadData replaces it with the connector's
        /// list when that cache is empty.
        /// </summary>
        List<QBAccounts> acclist;
        public WFItem env;
        List<QBPaymentMethod> paymentMethods;
        /// <summary>
        /// Invoice identifier that Save_Click appends to qrp.InvoicesIds.
        /// </summary>
        public String inv = "";

        /// <summary>
        /// Holds the mData content grid while the loader occupies MainG; LoadData puts it back once
        /// the data is ready.
        /// </summary>
        public Grid MGR { get; private set; }
        /// <summary>
        /// First invoice returned by loadInvoices; when present, its customer name replaces the
        /// Customer text at save.
        /// </summary>
        QBooksConnect.QBInvoiceTmp QBinvoice;
        /// <summary>
        /// Built up over the window's life: Window_Loaded creates its lists, a payment-method
        /// selection sets PaymentMethod, and Save_Click fills the remaining fields.
        /// </summary>
        public QBReceivePayment qrp = new QBReceivePayment();
        /// <summary>
        /// Prefills deductible and betterment with two decimals, for example 500 becomes "500.00".
        /// </summary>
        public QBReceivePaymentWindow(string inv, WFItem _env)
        {
            InitializeComponent();
            this.inv = inv;
            env = _env;
            DedAmnt.Text = env.deductable.ToString("F2");
            BettAmnt.Text = env.bett_amnt.ToString("F2");
            QBooksConnect.QBConnect.ClearFiles();
        }

        /// <summary>
        /// Set only by the EstCasePayment constructor; when non-null the payment already exists
        /// locally, so Save_Click does not save a new record and only updates the not_qb flag on
        /// success.
        /// </summary>
        EstCasePayment payment = null;
        /// <summary>
        /// The amount and reference of this payment are copied into the form at the end of
        /// LoadData, after the combos are filled.
        /// </summary>
        public QBReceivePaymentWindow(EstCasePayment payment)
        {
            InitializeComponent();
            this.payment = payment;
            DefaultData.Instance.GetItem(payment.envelope_id, out WFItem e, false, false);
            env = e;
            inv = e.invoice_no;
            QBooksConnect.QBConnect.ClearFiles();
        }

        /// <summary>
        /// Leaves the payment field null, so Save_Click creates a new local record; each checkbox
        /// is ticked when Data contains "deductible" or "betterment" as a substring.
        /// </summary>
        public QBReceivePaymentWindow(PayPalData payment)
        {
            InitializeComponent();
            DefaultData.Instance.GetItem((long)payment.Env_id, out WFItem e, false, false);
            env = e;
            inv = e.invoice_no;
            if (payment.Data.Contains("deductible"))
            {
                DedCheck.IsChecked = true;
            }

            if (payment.Data.Contains("betterment"))
            {
                BettAmntChk.IsChecked = true;
            }
            // Written after the checkboxes, so Net_amnt is the final value of Amnt even if ticking
            // a box changed it.
            Amnt.Text=payment.Net_amnt.ToString("F2");

            QBooksConnect.QBConnect.ClearFiles();
        }

        private void CloseEvent()
        {
            Dispose();
            this.Close();
        }

        void Dispose()
        { }

        public void MClose()
        {
            Dispose();
            this.Close();
        }

        /// <summary>
        /// Reads the sender Grid's Tag: 1 closes, 2 toggles maximized, 3 toggles minimized. A
        /// non-Grid sender or an unparsable tag gives 0 and does nothing, and any exception, such
        /// as a null Tag, is swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                int t = 0;
                if (sender is Grid)
                {
                    int.TryParse(((Grid)sender).Tag.ToString(), out int tr);
                    t = tr;
                }

                switch (t)
                {
                    case 1:
                        MClose();
                        break;

                    case 2:
                        if (WindowState == WindowState.Maximized)
                        {
                            WindowState = WindowState.Normal;
                        }
                        else
                        {
                            WindowState = WindowState.Maximized;
                        }
                        break;

                    case 3:
                        if (WindowState == WindowState.Minimized)
                        {
                            WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Minimized;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// A left double-click toggles maximized; every left press then starts DragMove.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (e.ClickCount == 2)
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
            }
            if (e.ChangedButton == MouseButton.Left) this.DragMove();
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hidden to stop a second submission while the awaits run; the failure paths show
                // it again.
                Save.Visibility = Visibility.Hidden;
                bool DoNotSave = DoNotQBSave.IsChecked.HasValue ? DoNotQBSave.IsChecked.Value : false;

                long env_id = env != null ? env.Envelope_id : 0;
                // An unparsable amount or fee becomes 0, and a missing date becomes today.
                EstCasePayment cp = new EstCasePayment
                {
                    amnt = double.TryParse(Amnt.Text, out double amnt) ? amnt : 0,
                    fee_amnt = double.TryParse(FeeAmny.Text, out double fee) ? fee : 0,
                    date = Date.SelectedDate ?? DateTime.Today,
                    envelope_id = env_id,
                    name = Ref.Text,
                    type = ControlHelper.GetStringTag(PamMethot.SelectedItem),
                    target = 0
                };

                // A deductible or betterment above zero sets target to 1 and stores its value with
                // two decimals, for example "250.00".
                if (DedCheck.IsChecked.HasValue)
                {
                    if (DedCheck.IsChecked.Value)
                    {
                        decimal.TryParse(DedAmnt.Text, out decimal ded);
                        if (ded > decimal.Zero)
                        {
                            cp.target = 1;
                            cp.SetValue("ded", "true");
                            cp.SetValue("ded_val", ded.ToString("F2"));
                        }
                    }
                }

                if (BettAmntChk.IsChecked.HasValue)
                {
                    if (BettAmntChk.IsChecked.Value)
                    {
                        decimal.TryParse(BettAmnt.Text, out decimal bett);
                        if (bett > decimal.Zero)
                        {
                            cp.target = 1;
                            cp.SetValue("bett", "true");
                            cp.SetValue("bett_val", bett.ToString("F2"));
                        }
                    }
                }

                if (EstimCheck.IsChecked.HasValue)
                {
                    if (EstimCheck.IsChecked.Value)
                    {
                        // Stored only when ticked, so the value is always the text of true.
                        cp.SetValue("is_estimate", EstimCheck.IsChecked.Value.ToString());
                    }
                }

                // A new local record is written only when no existing payment was given and "do
                // not save" is unticked; its returned id decides later whether a failure is
                // flagged on it.
                if (payment == null)
                {
                    if (!DoNotSave)
                    {
                        int m_id = await DataReader.SavePaymentItem(cp, false);
                        cp.id = m_id;
                    }
                }

                // Falls back to DateTime.Now, while the local record falls back to DateTime.Today.
                qrp.SetDate(Date.SelectedDate ?? DateTime.Now);
                qrp.RefNumber = Ref.Text;
                // Sent as a two-decimal string; text that does not parse becomes "0.00".
                qrp.TotalAmount = double.TryParse(Amnt.Text, out double totalm) ? totalm.ToString("F2") : 0.ToString("F2");
                qrp.CustomerRefFullName = QBinvoice != null ? QBinvoice.CustomerName : Customer.Text;
                qrp.InvAmnt = double.TryParse(AmntInv.Text, out double total) ? total.ToString("F2") : 0.ToString("F2");
                // ListIDs come from the Label tags of the chosen accounts; an empty selection
                // sends an empty string.
                qrp.ARAccountListID = AccList.SelectedItem != null ? GetComboTag(AccList.SelectedItem).ToString() : "";
                qrp.DeposittListID = DepList.SelectedItem != null ? GetComboTag(DepList.SelectedItem).ToString() : "";

                qrp.InvoicesIds.Add(inv);

                decimal.TryParse(qrp.TotalAmount, out decimal d);

                var resp = await qb.AddReceivePayment(qrp);

                // A status code of 0 counts as success; an existing payment is then marked as
                // posted and saved again without awaiting.
                if (resp.statusCode == 0)
                {
                    WMessageBox.Show("Payment created " + resp.TxnID, false);
                    if (payment != null)
                    {
                        payment.SetValue("not_qb", "false");
                        DataReader.SavePaymentItem(payment);
                    }
                }
                else
                {
                    WMessageBox.Show("Payment  creation failed " + resp.statusMessage, false);
                    // On failure, a record saved a moment ago is flagged not_qb "true" and saved
                    // again, and then becomes the window's payment.
                    if (payment == null && cp.id > 0)
                    {
                        cp.SetValue("not_qb", "true");
                        DataReader.SavePaymentItem(cp, false);
                        payment = cp;
                    }
                    Save.Visibility = Visibility.Visible;
                }
                // The window closes after either result, so only an exception keeps it open with
                // Save visible again.
                MClose();
            }
            catch (Exception ex)
            {
                WMessageBox.Show("Payment creation failed " + ex.Message, false);
                Save.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Returns the Tag text of a Label item and "" for a null item or any other item type.
        /// </summary>
        private string GetComboTag(object selectedItem)
        {
            var z = "";
            if (selectedItem == null)
            {
                return "";
            }
            if (selectedItem is Label itm)
            {
                z = itm.Tag.ToString();
            }

            return z;
        }

        /// <summary>
        /// Swaps mData for a Loader, picks the connector, prepares the qrp lists and starts
        /// LoadData on the thread pool, whose UI work goes through the Dispatcher.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MGR = mData;

            MainG.Children.Clear();
            MainG.Children.Add(new IxroVio.Forms.Controls.Loader());
            Customer.Text = ReversName(env.OwnerName);

            if (WFSettings.Instance.QBOnlineEnabled)
            {
                qb = new QBooksConnect.QBOnlineConnect();
            }
            else
            {
                qb = new QBooksConnect.QBConnect(WFSettings.Instance.QBFile);
            }
            acclist = DefaultData.Instance.QBAccounts;
            paymentMethods = DefaultData.Instance.paymentMethods;

            qrp.InvoicesIds = new List<string>();
            qrp.AppliedToTxns = new List<QBooksConnect.IQBAppliedToTxn>();
            qrp.TotalAmount = "0";

            System.Threading.Tasks.Task.Run(() => LoadData());
        }

        /// <summary>
        /// Splits on single spaces and reverses the parts, but rebuilds the name only when there
        /// are fewer than three parts: "Last First" gives "First Last", while three or more parts
        /// return the trimmed input unchanged.
        /// </summary>
        private string ReversName(string s)
        {
            string[] e=s.Trim().Split(' ');
            Array.Reverse(e);
            if (e.Length < 3)
            {
                s = "";
                foreach (string c in e)
                {
                    s += c + " ";
                }
            }
            return s.Trim();    
        }

        /// <summary>
        /// Runs on a worker thread. Results are cast to object so both connectors fit: the online
        /// one yields QBInvoice objects, which are converted, while the desktop one yields
        /// QBInvoiceTmp directly. Only the first invoice is used.
        /// </summary>
        private async void LoadData()
        {
            try
            {
            var a = (await qb.loadInvoices(env.invoice_no)).Cast<object>().ToList();
            if (a.Count > 0)
            {
                if (WFSettings.Instance.QBOnlineEnabled)
                {
                    QBinvoice = QBooksConnect.QBInvoiceTmp.Parse((QBInvoice)a[0]);
                }
                else
                {
                    QBinvoice = (QBooksConnect.QBInvoiceTmp)a[0];
                }

                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Customer.Text = QBinvoice.CustomerName;
                    // Locked once an invoice is found, so the invoice's customer is the one used.
                    Customer.IsEnabled = false;
                    Bal.Content = QBinvoice.BalanceRemaining;
                    InvNo.Content = QBinvoice.TxnID;
                }));
            }
            // Payment methods and accounts come from QuickBooks only when the shared caches are
            // empty, and are stored back there for later windows.
            if (DefaultData.Instance.paymentMethods.Count == 0)
            {
                paymentMethods = await qb.loadPaymentMethods();
                DefaultData.Instance.paymentMethods = paymentMethods;
            }

            if (DefaultData.Instance.acclist.Count == 0)
            {
                acclist = await qb.loadAccunts();
                DefaultData.Instance.QBAccounts = acclist;
            }

            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (QBPaymentMethod m in paymentMethods)
                {
                    PamMethot.Items.Add(m.Name);
                }

                // Each account gets two separate Label objects because a WPF element can have only
                // one logical parent, so the same Label cannot sit in both combo boxes.
                foreach (QBAccounts s in acclist)
                {
                    Label i = new Label()
                    {
                        Content = s.Name,
                        Tag = s.ListID
                    };
                    Label c = new Label()
                    {
                        Content = s.Name,
                        Tag = s.ListID
                    };
                    AccList.Items.Add(i);
                    DepList.Items.Add(c);
                }

                ldng.Visibility = Visibility.Hidden;
                Date.SelectedDate = DateTime.Today;

                // The loader is removed only here, so a loading failure leaves it in place.
                MainG.Children.Clear();
                MainG.Children.Add(MGR);

                // An existing payment's amount and reference are written last, after the date has
                // been set to today.
                if (payment != null)
                {
                    Amnt.Text = payment.amnt.ToString("F2");
                    Ref.Text = payment.name;
                }
            }));
            }
            catch (Exception ex)
            {
                await this.Dispatcher.BeginInvoke(new Action(() => WMessageBox.Show("Loading failed " + ex.Message, false)));
            }
        }

        /// <summary>
        /// Matches methods by name, so the last match wins, then applies that method's saved
        /// defaults; exceptions, such as a null selection, are swallowed.
        /// </summary>
        private void PamMethot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                foreach (QBPaymentMethod a in paymentMethods)
                {
                    if (a.Name == PamMethot.SelectedItem.ToString())
                    {
                        qrp.PaymentMethod = a;
                    }
                }
                SetPaymentsCombo(PamMethot.SelectedItem.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Uses pd when it is given and otherwise the combo's Text; an empty name does nothing.
        /// </summary>
        private void SetPaymentsCombo(string pd = "")
        {
            string s = PamMethot.Text;
            if (string.IsNullOrEmpty(pd) == false) s = pd;
            if (string.IsNullOrEmpty(s) == false)
            {
                try
                {
                    SessionInfo.Instance.GetCompanyParams("payment_set_param", out string c);
                    // Each entry holds name, deposit and account. Deposit and account are display
                    // names matched against Label content, not ListIDs; a missing or malformed
                    // parameter is swallowed.
                    var l = JsonConvert.DeserializeObject<List<QBPaymentMethodConf>>(c);
                    var p = l.FirstOrDefault(i => i.name == s);
                    if (p != null)
                    {
                        SetComboBox(DepList, p.deposit);
                        SetComboBox(AccList, p.account);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Selects the first Label whose content text equals val; with no match the selection stays
        /// as it was.
        /// </summary>
        private void SetComboBox(ComboBox combo, string val)
        {
            foreach (object i in combo.Items)
            {
                if (i != null && i is Label l)
                {
                    if (l.Content.ToString() == val)
                    {
                        combo.SelectedItem = i;
                        return;
                    }
                }
            }
        }

        private void Amnt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Mirroring the amount fires AmntInv_TextChanged, which recomputes the remaining
            // balance.
            AmntInv.Text = Amnt.Text;
        }

        /// <summary>
        /// Remaining equals balance minus amount: a balance of 1000 with 250 paid shows 750 in
        /// green, and with 1200 paid shows -200 in red. Exactly 0 keeps the previous color, and
        /// unparsable text counts as 0.
        /// </summary>
        private void AmntInv_TextChanged(object sender, TextChangedEventArgs e)
        {
            double.TryParse(AmntInv.Text, out double amnt);
            double.TryParse(Bal.Content != null ? Bal.Content.ToString() : "0", out double bal);

            double b = bal - amnt;
            if (b > 0)
            {
                Left.Background = "#FF0A9E33".ToBrush();
            }

            if (b < 0)
            {
                Left.Background = "#FFAE0505".ToBrush();
            }

            Left.Content = b.ToString();
        }

        /// <summary>
        /// Caps the deductible at the entered amount: an amount of 300 with a deductible of 500
        /// gives "300.00". An empty or zero amount sets both fields to the deductible.
        /// </summary>
        private void DedCheck_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                double.TryParse(Amnt.Text, out double amnt);

                if (amnt > 0)
                {
                    if (this.env.deductable <= amnt)
                        DedAmnt.Text = this.env.deductable.ToString("F2");
                    else DedAmnt.Text = amnt.ToString("F2");
                }
                else
                {
                    DedAmnt.Text = this.env.deductable.ToString("F2");
                    Amnt.Text = this.env.deductable.ToString("F2");
                }
            }
            catch { }
        }

        /// <summary>
        /// The betterment gets what is left after the deductible: with a deductible of 500 and a
        /// betterment of 400, an amount of 1000 gives "400.00", 800 gives "300.00" and 400 gives
        /// "0". A zero amount sets both fields to the betterment.
        /// </summary>
        private void BettAmntChk_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                double.TryParse(Amnt.Text, out double amnt);

                if (amnt > 0)
                {
                    if (this.env.bett_amnt <= (amnt - this.env.deductable))
                        BettAmnt.Text = this.env.bett_amnt.ToString("F2");
                    else if ((amnt - this.env.deductable) > 0)
                        BettAmnt.Text = (amnt - this.env.deductable).ToString("F2");
                    else BettAmnt.Text = "0";
                }
                else
                {
                    BettAmnt.Text = this.env.bett_amnt.ToString("F2");
                    Amnt.Text = this.env.bett_amnt.ToString("F2");
                }
            }
            catch { }
        }

        /// <summary>
        /// The zero means Save_Click no longer adds a betterment entry.
        /// </summary>
        private void BettAmntChk_Unchecked(object sender, RoutedEventArgs e)
        {
            BettAmnt.Text = "0";
        }

        /// <summary>
        /// The zero means Save_Click no longer adds a deductible entry.
        /// </summary>
        private void DedCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            DedAmnt.Text = "0";
        }

        private void DoNotQBSave_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void DoNotQBSave_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Saves the current method's deposit and account display texts as its defaults: updates
        /// the entry whose name matches, or adds a new one. If the stored JSON fails to parse, the
        /// list starts empty, so the written value keeps only this entry.
        /// </summary>
        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var n = new List<QBPaymentMethodConf>();
            SessionInfo.Instance.GetCompanyParams("payment_set_param", out string c);
            try
            {
                var arr = JArray.Parse(c);
                foreach (var p in arr)
                {
                    var sel = new QBPaymentMethodConf()
                    {
                        name = JSONHelper.GetString(p["name"]),
                        deposit = JSONHelper.GetString(p["deposit"]),
                        account = JSONHelper.GetString(p["account"])
                    };
                    n.Add(sel);
                }
            }
            catch { }
            bool nw = false;
            for (int i = 0; i < n.Count; i++)
            {
                if (n[i].name == PamMethot.Text)
                {
                    nw = true;

                    n[i].deposit = DepList.Text;
                    n[i].account = AccList.Text;
                    break;
                }
            }
            if (!nw)
            {
                var sel = new QBPaymentMethodConf()
                {
                    name = PamMethot.Text,
                    deposit = DepList.Text,
                    account = AccList.Text
                };
                n.Add(sel);
            }

            // Replaces the whole stored parameter with the rebuilt list.
            DataReader.SetCompanyParam("payment_set_param", Newtonsoft.Json.JsonConvert.SerializeObject(n));
        }

        private void FeeAmny_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
    }
}
