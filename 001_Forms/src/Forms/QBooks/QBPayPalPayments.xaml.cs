/*
 * A window that lists case payments not yet recorded in QB and posts the checked ones to QB as
 * receive-payment records against each case's invoice. Window_Loaded shows a Loader and starts
 * LoadData on a background thread. LoadData fetches the payments, and the payment methods and
 * accounts if they are not cached, then builds the rows and combo boxes on the UI thread. Choosing
 * a payment method restores its saved deposit and account choices from the company parameter
 * "payment_set_param", which Label_MouseDown writes. Sync_Click works through the rows one at a
 * time, using the shared qrp, payment and QBinvoice fields for the current row.
 */
using IxroVio.Data.QBData;
using IxroVio.Data;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using IxroVio.QBooksConnect;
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
    public partial class QBPayPalPayments : Window
    {
        public QBPayPalPayments()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps a reference to the main content grid (mData) so it can be swapped out for the
        /// Loader and put back once loading ends.
        /// </summary>
        public Grid MGR { get; private set; }

        /// <summary>
        /// Also reached from Button_Click with null arguments, so it acts as the reload path. It
        /// uses the account and method lists cached in DefaultData until LoadData refreshes them.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.MGR = this.mData;
            this.MainG.Children.Clear();
            this.MainG.Children.Add(new Loader());
            this.qb = new QBConnect(WFSettings.Instance.QBFile);
            this.acclist = DefaultData.Instance.QBAccounts;
            this.paymentMethods = DefaultData.Instance.paymentMethods;
            QBConnect.ClearFiles();
            this.qrp.InvoicesIds = new List<string>();
            this.qrp.AppliedToTxns = new List<IQBAppliedToTxn>();
            this.qrp.TotalAmount = "0";
            // LoadData runs on a thread-pool thread so the Loader stays responsive. LoadData is
            // async void, so this Task finishes at its first await, and LoadData handles its own
            // errors.
            Task.Run(delegate()
            {
                this.LoadData();
            });
            // This is the private field declared at the end of the class, not Window.IsLoaded.
            // Select-all checkbox events raised before this point do nothing.
            this.IsLoaded = true;
        }

        /// <summary>
        /// Both the success path and the catch path put MGR back in place of the Loader, so a
        /// failed load never leaves the window stuck on the spinner.
        /// </summary>
        private async void LoadData()
        {
            try
            {
            this.qbPayments = await DataReader.GetNotQBEstPayments();
            // The lists are fetched from QB only when the shared DefaultData cache is empty, and
            // the results are stored back there for later windows to reuse.
            if (DefaultData.Instance.paymentMethods.Count == 0)
            {
                this.paymentMethods = await this.qb.loadPaymentMethods();
                DefaultData.Instance.paymentMethods = this.paymentMethods;
            }
            if (DefaultData.Instance.acclist.Count == 0)
            {
                this.acclist = await this.qb.loadAccunts();
                DefaultData.Instance.QBAccounts = this.acclist;
            }
            // Every control change happens inside this Dispatcher call, because LoadData runs off
            // the UI thread.
            await this.Dispatcher.BeginInvoke(new Action(delegate
            {
                this.PaymentsList.Children.Clear();
                // Each row hides its delete image and shows the open-case button and checkbox.
                // When the case is cached, the date label gets a prefix: for example, env_no 1042
                // turns "date text" into "RO: 1042 date text".
                foreach (EstCasePayment estCasePayment in this.qbPayments)
                {
                    EstCasePaymentRow estCasePaymentRow = new EstCasePaymentRow(estCasePayment);
                    estCasePaymentRow.DElImg.Visibility = Visibility.Collapsed;
                    estCasePaymentRow.OpenCase.Visibility = Visibility.Visible;
                    WFItem obj;
                    // obj is null when the case is not in DefaultData. The row then keeps its
                    // plain date text.
                    DefaultData.Instance.GetItem(estCasePayment.envelope_id, out obj, false, false);
                    if (obj != null)
                    {
                        object content = estCasePaymentRow.Date.Content;
                        estCasePaymentRow.Date.Content = "RO: " + obj.env_no + " " + ((content != null) ? content.ToString() : null);
                    }
                    estCasePaymentRow.payment = estCasePayment;
                    estCasePaymentRow.ChkBox.Visibility = Visibility.Visible;
                    this.PaymentsList.Children.Add(estCasePaymentRow);
                }
                foreach (QBPaymentMethod qbpaymentMethod in this.paymentMethods)
                {
                    this.PamMethot.Items.Add(qbpaymentMethod.Name);
                }
                // Each account combo starts with a blank Label whose Tag is "", so choosing it
                // gives GetComboTag "" and sends an empty list id. The two combos get separate
                // Label instances because one WPF element cannot be the child of two ComboBoxes.
                Label label = new Label
                {
                    Content = "",
                    Tag = ""
                };
                Label label2 = new Label
                {
                    Content = "",
                    Tag = ""
                };
                this.AccList.Items.Add(label);
                this.DepList.Items.Add(label2);
                // The account Name is shown and its ListID is kept in Tag. SetComboBox matches on
                // the Name, while Sync_Click reads the ListID from the Tag.
                foreach (QBAccounts qbaccounts in this.acclist)
                {
                    Label label3 = new Label
                    {
                        Content = qbaccounts.Name,
                        Tag = qbaccounts.ListID
                    };
                    Label label4 = new Label
                    {
                        Content = qbaccounts.Name,
                        Tag = qbaccounts.ListID
                    };
                    this.AccList.Items.Add(label3);
                    this.DepList.Items.Add(label4);
                }
                // Hides the inline indicator and swaps the Loader added in Window_Loaded back for
                // MGR.
                this.ldng.Visibility = Visibility.Hidden;
                this.MainG.Children.Clear();
                this.MainG.Children.Add(this.MGR);
            }), new object[0]);
            }
            catch (Exception ex)
            {
                // Items already added before the failure stay in the lists. Only the view is
                // restored before the error message is shown.
                await this.Dispatcher.BeginInvoke(new Action(delegate
                {
                    this.ldng.Visibility = Visibility.Hidden;
                    this.MainG.Children.Clear();
                    this.MainG.Children.Add(this.MGR);
                    MessageBox.Show(ex.Message);
                }), new object[0]);
            }
        }

        /// <summary>
        /// Calls the empty Dispose and then closes the window, the same steps as MClose.
        /// </summary>
        private void CloseEvent()
        {
            this.Dispose();
            base.Close();
        }

        private void Dispose()
        {
        }

        public void MClose()
        {
            this.Dispose();
            base.Close();
        }

        /// <summary>
        /// The sender Grid's Tag picks the action: 1 closes, 2 toggles between maximized and
        /// normal, and 3 toggles between minimized and normal. A sender that is not a Grid, or a
        /// Tag that does not parse, leaves num at 0 and nothing happens. A null Tag throws, and the
        /// empty catch swallows it.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int num = 0;
                Grid grid = sender as Grid;
                if (grid != null)
                {
                    int.TryParse(grid.Tag.ToString(), out num);
                }
                switch (num)
                {
                    case 1:
                        this.MClose();
                        break;
                    case 2:
                        if (base.WindowState == WindowState.Maximized)
                        {
                            base.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            base.WindowState = WindowState.Maximized;
                        }
                        break;
                    case 3:
                        if (base.WindowState == WindowState.Minimized)
                        {
                            base.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            base.WindowState = WindowState.Minimized;
                        }
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// DragMove is valid only while the left button is pressed, so other buttons are ignored.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                base.DragMove();
            }
        }

        /// <summary>
        /// Returns the Tag of a Label item as a string, or "" for a null or non-Label item. The
        /// blank first entry also yields "".
        /// </summary>
        private string GetComboTag(object selectedItem)
        {
            string result = "";
            if (selectedItem == null)
            {
                return "";
            }
            Label label = selectedItem as Label;
            if (label != null)
            {
                result = label.Tag.ToString();
            }
            return result;
        }

        /// <summary>
        /// Sets qrp.PaymentMethod to the method whose Name matches the selection; if several share
        /// that name, the last one wins. A null SelectedItem throws inside the try and is
        /// swallowed.
        /// </summary>
        private void PamMethot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                foreach (QBPaymentMethod item in this.paymentMethods)
                {
                    if (item.Name == this.PamMethot.SelectedItem.ToString())
                    {
                        this.qrp.PaymentMethod = item;
                    }
                }
                this.SetPaymentsCombo(this.PamMethot.SelectedItem.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// pd lets the caller pass the newly selected name directly. Without it, the combo's
        /// current Text is used.
        /// </summary>
        private void SetPaymentsCombo(string pd = "")
        {
            string text = this.PamMethot.Text;
            if (!string.IsNullOrEmpty(pd))
            {
                text = pd;
            }
            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    string str;
                    // The settings are a JSON array of {name, deposit, account}. The first entry
                    // whose name matches sets both combos by display name. Missing or malformed
                    // settings end in the empty catch and leave the selections unchanged.
                    SessionInfo.Instance.GetCompanyParams("payment_set_param", out str);
                    string methodName = text;
                    foreach (QBPaymentMethodConf qbpaymentMethodConf in JsonConvert.DeserializeObject<List<QBPaymentMethodConf>>(str))
                    {
                        if (!(qbpaymentMethodConf.name != methodName))
                        {
                            this.SetComboBox(this.DepList, qbpaymentMethodConf.deposit);
                            this.SetComboBox(this.AccList, qbpaymentMethodConf.account);
                            break;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Selects the first Label whose Content equals val. Items are matched by display name, so
        /// when two accounts share a name the first one is chosen. No match leaves the current
        /// selection in place.
        /// </summary>
        private void SetComboBox(ComboBox combo, string val)
        {
            foreach (object obj in combo.Items)
            {
                if (obj != null && obj is Label && ((Label)obj).Content.ToString() == val)
                {
                    combo.SelectedItem = obj;
                    break;
                }
            }
        }

        /// <summary>
        /// Saves the current method's deposit and account display names, not their ListIDs,
        /// matching how SetComboBox reads them back. If parsing fails partway, the list keeps only
        /// the entries read so far, and the write below replaces the stored settings with that list
        /// plus the current entry.
        /// </summary>
        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            List<QBPaymentMethodConf> qbpaymentMethodConf = new List<QBPaymentMethodConf>();
            string str;
            SessionInfo.Instance.GetCompanyParams("payment_set_param", out str);
            try
            {
                foreach (JToken json in JArray.Parse(str))
                {
                    QBPaymentMethodConf item = new QBPaymentMethodConf
                    {
                        name = JSONHelper.GetString(json["name"]),
                        deposit = JSONHelper.GetString(json["deposit"]),
                        account = JSONHelper.GetString(json["account"])
                    };
                    qbpaymentMethodConf.Add(item);
                }
            }
            catch
            {
            }
            // Linear search by method name. For example, with [{Cash,…},{Check,…}] and "Check"
            // selected, index 1 is updated in place and nothing is appended.
            bool flag = false;
            int i = 0;
            while (i < qbpaymentMethodConf.Count)
            {
                if (qbpaymentMethodConf[i].name == this.PamMethot.Text)
                {
                    flag = true;
                    qbpaymentMethodConf[i].deposit = this.DepList.Text;
                    qbpaymentMethodConf[i].account = this.AccList.Text;
                    break;
                }
                i++;
            }
            // No entry exists for this method yet, so a new one is appended.
            if (!flag)
            {
                QBPaymentMethodConf qbpaymentMethodConf2 = new QBPaymentMethodConf
                {
                    name = this.PamMethot.Text,
                    deposit = this.DepList.Text,
                    account = this.AccList.Text
                };
                qbpaymentMethodConf.Add(qbpaymentMethodConf2);
            }
            DataReader.SetCompanyParam("payment_set_param", JsonConvert.SerializeObject(qbpaymentMethodConf));
        }

        /// <summary>
        /// isSyncing stops a second click from starting a run that would overlap while awaits are
        /// pending. The finally block clears it even when an exception escapes.
        /// </summary>
        private async void Sync_Click(object sender, RoutedEventArgs e)
        {
            if (this.isSyncing)
            {
                return;
            }
            this.isSyncing = true;
            try
            {
            foreach (object obj in this.PaymentsList.Children)
            {
                EstCasePaymentRow estCasePaymentRow2 = obj as EstCasePaymentRow;
                if (estCasePaymentRow2 != null)
                {
                    // payment is reset for each row. The TextBlock replaces the row's ActTab
                    // content and serves as that row's status text.
                    this.payment = null;
                    TextBlock result = new TextBlock
                    {
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        TextWrapping = TextWrapping.Wrap,
                        Foreground = "#FFF".ToBrush(),
                        Text = "Syncing..."
                    };
                    EstCasePaymentRow estCasePaymentRow = estCasePaymentRow2;
                    // Only checked rows that are not yet synced are sent. IsSynced is set on
                    // success, so running sync again skips those rows.
                    if (estCasePaymentRow.RowChecked && !estCasePaymentRow.IsSynced)
                    {
                        try
                        {
                        this.payment = estCasePaymentRow.payment;
                        estCasePaymentRow.ActTab.Children.Clear();
                        estCasePaymentRow.ActTab.Children.Add(result);
                        // A fresh qrp for each row keeps one row's invoice ids and amounts from
                        // carrying into the next.
                        this.qrp = new QBReceivePayment();
                        this.qrp.InvoicesIds = new List<string>();
                        this.qrp.AppliedToTxns = new List<IQBAppliedToTxn>();
                        this.qrp.TotalAmount = "0";
                        WFItem env;
                        // The cache is tried first, then a server read. env stays null when
                        // neither finds the case.
                        if (!DefaultData.Instance.GetItem(this.payment.envelope_id, out env, false, false))
                        {
                            List<WFItem> list = await DataReader.ReadOneItem(this.payment.envelope_id);
                            if (list.Count > 0)
                            {
                                env = list[0];
                            }
                        }
                        if (env == null)
                        {
                            result.Text = "no case loaded";
                        }
                        else if (env.invoice_no.Length == 0)
                        {
                            result.Text = "no qb invoice";
                        }
                        else
                        {
                            // The invoice lookup uses the case's invoice_no and keeps the first
                            // result. No result is reported as "no qb invoice".
                            this.QBinvoice = Enumerable.ToList<QBInvoiceTmp>(Enumerable.Cast<QBInvoiceTmp>(await this.qb.loadInvoices(env.invoice_no))).FirstOrDefault<QBInvoiceTmp>();
                            if (this.QBinvoice == null)
                            {
                                result.Text = "no qb invoice";
                            }
                            else
                            {
                                this.qrp.SetDate(estCasePaymentRow.payment.date);
                                // RefNumber is limited to the first 20 characters of the payment
                                // name. Amounts are formatted with "F2", so 150 becomes "150.00".
                                this.qrp.RefNumber = ((estCasePaymentRow.payment.name.Length > 20) ? estCasePaymentRow.payment.name.Substring(0, 20) : estCasePaymentRow.payment.name);
                                this.qrp.TotalAmount = estCasePaymentRow.payment.amnt.ToString("F2");
                                this.qrp.CustomerRefFullName = ((this.QBinvoice != null) ? this.QBinvoice.CustomerName : "");
                                this.qrp.InvAmnt = this.payment.amnt.ToString("F2");
                                // The AR and deposit list IDs come from the Tags of the selected
                                // Labels. No selection, or the blank entry, gives "".
                                this.qrp.ARAccountListID = ((this.AccList.SelectedItem != null) ? this.GetComboTag(this.AccList.SelectedItem) : "");
                                this.qrp.DeposittListID = ((this.DepList.SelectedItem != null) ? this.GetComboTag(this.DepList.SelectedItem).ToString() : "");
                                this.qrp.InvoicesIds.Add(env.invoice_no);
                                QBRespTmp qbrespTmp = await this.qb.AddReceivePayment(this.qrp);
                                // Only statusCode 0 counts as success. The payment's not_qb value
                                // is then set to "false" and the payment is saved.
                                if (qbrespTmp.statusCode == 0)
                                {
                                    result.Text = "success!";
                                    estCasePaymentRow.payment.SetValue("not_qb", "false");
                                    estCasePaymentRow.IsSynced = true;
                                    await DataReader.SavePaymentItem(estCasePaymentRow.payment, false);
                                }
                                else
                                {
                                    // On failure the row stays unsynced, so it can be retried with
                                    // another click.
                                    result.Text = "Payment creation failed " + qbrespTmp.statusMessage;
                                }
                                env = null;
                            }
                        }
                        }
                        catch (Exception ex)
                        {
                            // Each row catches its own exception, so the remaining rows are still
                            // processed.
                            result.Text = "Payment creation failed " + ex.Message;
                        }
                    }
                }
            }
            }
            finally
            {
                this.isSyncing = false;
            }
        }

        /// <summary>
        /// Reloads the window by running the Window_Loaded sequence again.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Window_Loaded(null, null);
        }

        /// <summary>
        /// Sets the checkbox on every payment row. Non-row children of PaymentsList are skipped.
        /// </summary>
        private void CheckUncheckAll(bool chk)
        {
            foreach (object obj in this.PaymentsList.Children)
            {
                EstCasePaymentRow casePaymentRow = obj as EstCasePaymentRow;
                if (casePaymentRow != null)
                {
                    casePaymentRow.ChkBox.IsChecked = new bool?(chk);
                }
            }
        }

        /// <summary>
        /// The IsLoaded field keeps this from running before Window_Loaded has finished its setup.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded)
            {
                return;
            }
            this.CheckUncheckAll(true);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded)
            {
                return;
            }
            this.CheckUncheckAll(false);
        }

        /// <summary>
        /// Created anew each time Window_Loaded runs.
        /// </summary>
        private QBConnect qb;

        private List<QBAccounts> acclist;

        private List<QBPaymentMethod> paymentMethods;

        public string inv = "";

        /// <summary>
        /// Replaced for each row in Sync_Click. PamMethot_SelectionChanged sets PaymentMethod on
        /// whichever instance is current at that moment.
        /// </summary>
        public QBReceivePayment qrp = new QBReceivePayment();

        private List<EstCasePayment> qbPayments = new List<EstCasePayment>();

        /// <summary>
        /// QBinvoice and payment hold the row currently being synced. Since these fields are
        /// shared, only one sync may run at a time, which isSyncing enforces.
        /// </summary>
        private QBInvoiceTmp QBinvoice;

        private EstCasePayment payment;

        /// <summary>
        /// This field hides Window.IsLoaded inside this class. Window_Loaded sets it, and the
        /// select-all handlers read it.
        /// </summary>
        private bool IsLoaded;

        private bool isSyncing;
    }
}
