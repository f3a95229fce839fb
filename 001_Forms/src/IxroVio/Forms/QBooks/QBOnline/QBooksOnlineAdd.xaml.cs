/*
 * Builds an invoice for the QB online connection in a WPF window and sends it. The invoice is
 * either for any customer picked from a list (parameterless constructor) or for one case passed in
 * as a WFItem, and in the case path it can also modify the invoice already linked to that case. On
 * load the window swaps its content for a loader and fetches terms, tax codes, items, reps, vias
 * and payment methods through QBOnlineConnect on a worker thread, caching them in
 * DefaultData.Instance and binding them on the UI thread. Invoice lines are QBInvRow controls in
 * IRows, built from case detail lines or saved totals, and each row change calls SetTotal to
 * refresh subtotal, tax and total. Save_Click and Edit_Click copy those rows into a QBADdInvoice,
 * send it, and store the returned ids on the case.
 */
using IxroVio.Data;
using IxroVio.Data.QBData;
using IxroVio.Forms.Controls;
using IxroVio.QBooksConnect;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;

namespace IxroVio.Forms.QBooks.QBOnline
{
    /// <summary>
    /// Interaction logic for QBooksOnlineAdd.xaml
    /// </summary>
    public partial class QBooksOnlineAdd : Window, IDisposable
    {
        /// <summary>
        /// Connection used for every remote load and save; it is created only in Window_Loaded, so
        /// CloseEvent, MClose and the save handlers depend on the window having loaded first.
        /// </summary>
        private QBOnlineConnect qb;

        private List<QBCustomers> listCustomers = new List<QBCustomers>();
        private List<QBInvoice> listQBInvoices = new List<QBInvoice>();
        private List<QBVendors> listVendors = new List<QBVendors>();
        private List<QBPaymentMethod> paymentMethods = new List<QBPaymentMethod>();

        /// <summary>
        /// Invoice fetched for the case in edit mode (first match of env.invoice_no); Edit_Click
        /// takes its TxnID and EditSequence, and when it is null Edit_Click falls back to creating
        /// a new invoice.
        /// </summary>
        private QBInvoice editInvoice;

        /// <summary>
        /// Starts as the shared default labor payment; the case loaders replace it with the case's
        /// own labor payment before rows are built, and rows 1 to 5 take their rates from it
        /// through PaymentHelper.GetRate.
        /// </summary>
        private LaborPayment PAYDATA = DefaultData.Instance.DefaultLaborPay;

        private string[] terms;
        /// <summary>
        /// Rows of the edited invoice that have an empty ItemRef; Edit_Click appends them after the
        /// on-screen rows so description-only lines are sent back with the modification.
        /// </summary>
        private List<InvoiceRows> DescRowslist = new List<InvoiceRows>();

        private string[] taxs;
        private string[] items;
        private string[] vias;
        private List<TaxItemsQBOnline> tax_items = new List<TaxItemsQBOnline>();
        private List<QBSaleReps> reps = new List<QBSaleReps>();
        private bool edit;
        /// <summary>
        /// True in the customer-list mode of the parameterless constructor, false for a case; it
        /// picks the loader in Window_Loaded and whether the customer name comes from CustomerList
        /// or from the AddCustomer text box.
        /// </summary>
        private bool All = true;
        /// <summary>
        /// Holds the real form content (mData) while MainG shows the loader; the loaders put it
        /// back into MainG when they finish.
        /// </summary>
        private Grid MGR;
        public WFItem env;
        /// <summary>
        /// Maps a row description to the name of the tax item chosen for it; LoadRows uses it to
        /// preselect each generated row's tax, and SaveQBItems updates it and stores it as JSON in
        /// the company parameter qb_tax_items.
        /// </summary>
        private Dictionary<string, string> qb_tax_items = new Dictionary<string, string>();
        /// <summary>
        /// 1 Labor
        /// 2 Labor Refinish
        /// 3 Labor Mech
        /// 4 Labor Frame
        /// 5 Labor Glass
        /// 6 Parts
        /// 7 Towing
        /// 8 Paint supply
        /// 9 Additional cost
        /// 10 Other amnt
        /// 11 Non Tax part
        /// </summary>
        public QBooksOnlineAdd()
        {
            // Customer-list mode: the free-text customer box is hidden and the picker shown, and
            // every list starts from whatever DefaultData.Instance already holds, so LoadData only
            // fetches the lists that are still empty.
            InitializeComponent();
            AddCustomer.Visibility = Visibility.Hidden;
            CustomerList.Visibility =  Visibility.Visible;
            All = true;
            listCustomers = DefaultData.Instance.listCustomers;
            listQBInvoices = DefaultData.Instance.listQBInvoices;
            listVendors = DefaultData.Instance.listVendors;
            terms = DefaultData.Instance.terms;
            taxs = DefaultData.Instance.taxs;
            items = DefaultData.Instance.QBitems;
            paymentMethods = DefaultData.Instance.paymentMethods;
            qb_tax_items = SessionInfo.Instance.GetCompanyTaxQBItems();
        }

        public void AddSItems()
        {
            // The new array has two more slots than the item list, and the two extra names are
            // placed after all loaded items. For example, three loaded items give a five-slot
            // array whose last two entries are the subtotal and county-tax names.
            int startAdd = DefaultData.Instance.QBitems.Length + 2;
            try
            {
                string[] qs = new string[startAdd];
                int i = 0;
                foreach (var item in DefaultData.Instance.QBitems)
                {
                    qs[i] = item;
                    i++;
                }

                // A null setting falls back to the literal name, so the two appended slots are
                // never null; items is replaced only once the whole array is filled.
                qs[i] = (WFSettings.Instance.QBSubtotal != null ? WFSettings.Instance.QBSubtotal : "Subtotal");
                i++;
                qs[i] = (WFSettings.Instance.QBCountyTax != null ? WFSettings.Instance.QBCountyTax : "1% Sales Tax");

                items = qs;
            }
            catch { }
        }

        /// <summary>
        /// Reverses the order of the words in a name, but only when it has fewer than three words;
        /// longer names come back only trimmed. For example "Smith John" becomes "John Smith",
        /// while "A B C" stays "A B C".
        /// </summary>
        private string ReversName(string s)
        {
            // Splitting on a single space means a double space yields an empty word, which adds an
            // extra space during the rebuild; the final Trim removes only the outer spaces.
            string[] _s = s.Trim().Split(' ');
            Array.Reverse(_s);

            if (_s.Length < 3)
            {
                s = "";
                foreach (string ss in _s)
                {
                    s += ss + " ";
                }
            }

            return s.Trim();
        }

        /// <summary>
        /// Case mode: the free-text customer box is filled from the owner name and the Save or Edit
        /// button is shown according to _edit, so only one of Save_Click and Edit_Click can be
        /// reached from the form.
        /// </summary>
        public QBooksOnlineAdd(WFItem _env, bool _edit = false)
        {
            InitializeComponent();
            AddCustomer.Visibility = Visibility.Visible;
            CustomerList.Visibility = Visibility.Hidden;
            Edit.Visibility = _edit ? Visibility.Visible : Visibility.Collapsed;
            Save.Visibility = !_edit ? Visibility.Visible : Visibility.Collapsed;
            QBConnect.ClearFiles();
            this.env = _env;
            All = false;
            this.edit = _edit;
            env.GetYMM();
            // Vin and claim are added to the bill-to text only when the case has no address, each
            // on its own line and each only when it is non-empty.
            BillTo.Text = env.Addr;

            if (string.IsNullOrEmpty(BillTo.Text))
            {
                BillTo.Text += (env.Vin != null && env.Vin != "" ? Environment.NewLine + env.Vin : "");
                BillTo.Text += (env.claim != null && env.claim != "" ? Environment.NewLine + env.claim : "");
            }

            // The owner name is word-reversed here and later, on save, turned back into a customer
            // name by GetCustomerName.
            AddCustomer.Text = ReversName(env.OwnerName);
            InvNo.Text = env.env_no;
            listVendors = DefaultData.Instance.listVendors;
            terms = DefaultData.Instance.terms;
            taxs = DefaultData.Instance.taxs;
            items = DefaultData.Instance.QBitems;
            reps = DefaultData.Instance.QBReps;
            vias = DefaultData.Instance.QBVias;
            paymentMethods = DefaultData.Instance.paymentMethods;
            qb_tax_items = SessionInfo.Instance.GetCompanyTaxQBItems();

            // GET ADD SERVICES
            string addjson;
            // The additional-services total read from the case parameter is kept in AddServ;
            // LoadRows later puts it into row 12 when it is above zero, and the label shows it
            // with two decimals, so 12.5 is displayed as ($12.50).
            if (env != null && env.GetParam("customer_off_serv_list", out addjson))
            {
                AddServ = CaseHelper.GetAddServicesTotalDecimal(addjson, false);
                if (AddServ > 0)
                {
                    AddServLabel.Content = "($" + AddServ.ToString("F2") + ")";
                }
            }

            // END
        }

        /// <summary>
        /// Writes every message in each error dictionary of the connection to the log, then
        /// unsubscribes through Dispose before closing; the window must have loaded so that qb
        /// exists.
        /// </summary>
        private void CloseEvent()
        {
            foreach (var error in qb.ErrorList.ErrorList)
            {
                foreach (var err in error.Values)
                {                    
                    Logger.LightSave(err);
                }
            }

            Dispose();
            Close();
        }

        /// <summary>
        /// Same log-dispose-close order as CloseEvent; it is the path taken by the close button in
        /// Ellipse_MouseDown.
        /// </summary>
        public void MClose()
        {
            foreach (var error in qb.ErrorList.ErrorList)
            {
                foreach (var err in error.Values)
                {
                    Logger.LightSave(err);
                }
            }

            Dispose();
            Close();
        }

        #region event
        /// <summary>
        /// The clicked Grid's Tag selects the action: 1 closes, 2 toggles between maximized and
        /// normal, 3 toggles between minimized and normal. A sender that is not a Grid, or a Tag
        /// that does not parse, leaves btnId at 0 and nothing happens; any exception is swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int btnId = 0;
                if (sender is Grid)
                {
                    int tmp;
                    int.TryParse(((Grid)sender).Tag.ToString(), out tmp);
                    btnId = tmp;
                }

                switch (btnId)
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
                            WindowState = WindowState.Minimized;
                        }
                        break;
                    default:
                        break;
                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// A left double-click toggles maximized and normal. DragMove is still called on every left
        /// press, including the one that just toggled the state.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (WindowState == WindowState.Normal)
                {
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    WindowState = WindowState.Normal;
                }
            }

            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        private void Menu_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// MGR must be saved before MainG is cleared, because the loaders restore it from that
        /// field. Each loader runs on a thread pool thread and posts its UI work back through the
        /// Dispatcher. The placeholder QB objects and the message handler are set up before any
        /// load starts.
        /// </summary>
        async private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MGR = mData;
            MainG.Children.Clear();
            MainG.Children.Add(new Loader());
            this.qb = new QBOnlineConnect();
            qb.QBCustomer = new QBCustomers();
            qb.QVendor = new QBVendors();
            qb.QBInvoice = new QBInvoice();
            qb.QBInvRow = new QBInvoiceRow();
            qb.QBSalesRep = new QBSaleReps();
            qb.sendMessageBox += SendMessageBox;
            if (All)
            {
                // Customer-list mode loads every list including customers, vendors and invoices;
                // the case modes skip those and differ only in whether the existing invoice is
                // fetched.
                await Task.Run(() => { return LoadData(); });
            }
            else
            {
                if (!edit)
                {
                    await Task.Run(() => { return LoadDataWithoutAll(); });
                }
                else
                {
                    await Task.Run(() => { return LoadEditDataWithoutAll(); });
                }
            }
        }

        /// <summary>
        /// Messages from the connection can arrive on a worker thread, so the box is queued onto
        /// the UI thread with BeginInvoke instead of being shown directly.
        /// </summary>
        private void SendMessageBox(string msg)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                WMessageBox.Show(msg, false, false, true);
            }));
        }

        /// <summary>
        /// The date falls back to today when TxnDate does not parse. The rep is matched by TxnID
        /// and the via by its string form; when several items match, the last one stays selected.
        /// </summary>
        private void SetEditData(QBInvoice inv)
        {
            DateTime dt;
            Date.SelectedDate = DateTime.TryParse(inv.TxnDate, out dt) ? dt : DateTime.Today;
            foreach (var item in REPList.Items)
            {
                if (item is QBSaleReps)
                    if (((QBSaleReps)item).TxnID == inv.REP)
                    {
                        REPList.SelectedItem = item;
                    }
            }

            foreach (var item in VIAList.Items)
            {
                if (item.ToString() == inv.VIA)
                {
                    VIAList.SelectedItem = item;
                }
            }
        }

        /// <summary>
        /// Edit-mode loader: it fetches the invoice for the case's invoice number and keeps its
        /// item-less rows, then refreshes any cached list that is missing before filling the form
        /// on the UI thread.
        /// </summary>
        private async Task<bool> LoadEditDataWithoutAll()
        {
            // An empty result leaves DescRowslist empty and, in SetEdInvNo, editInvoice null, so
            // Edit_Click later falls back to creating a new invoice.
            var qs = (await qb.loadInvoices(env.invoice_no)).Cast<QBInvoice>().ToList();
            GetNoItemRows(qs);
            tax_items = await qb.loadSalesTaxCodesItems();

            if (DefaultData.Instance.terms == null)
            {
                terms = await qb.loadTerms(false);
                DefaultData.Instance.terms = terms;
            }

            if (DefaultData.Instance.taxs == null)
            {
                taxs = await qb.loadSalesTaxCodes();
                DefaultData.Instance.taxs = taxs;
            }

            if (DefaultData.Instance.QBitems == null)
            {
                items = await qb.loadItems();
                DefaultData.Instance.QBitems = items;
            }

            if (DefaultData.Instance.QBReps.Count == 0)
            {
                reps = (await qb.loadREP()).Cast<QBSaleReps>().ToList();
                DefaultData.Instance.QBReps = reps;
            }

            if (DefaultData.Instance.QBVias == null)
            {
                vias = await qb.loadVIA();
                DefaultData.Instance.QBVias = vias;
            }

            if (DefaultData.Instance.paymentMethods.Count == 0)
            {
                paymentMethods = await qb.loadPaymentMethods();
                DefaultData.Instance.paymentMethods = paymentMethods;
            }

            // Items are extended with the subtotal and county-tax names before the rows are built,
            // so LoadRows binds the extended list.
            AddSItems();
            PAYDATA = await DataReader.GetLaborPayment(env.Envelope_id);

            await Dispatcher.BeginInvoke(new Action(() =>
            {
                TermList.ItemsSource = terms;
                TaxInvList.ItemsSource = tax_items;
                VIAList.ItemsSource = vias;
                REPList.ItemsSource = reps;
                // Edit mode selects the fifth term by default, while the other two loaders select
                // the first.
                TermList.SelectedIndex = 4;
                btAdd.Visibility = Visibility.Visible;
                ldng.Visibility = Visibility.Hidden;
                // The date is set to today first; SetEdInvNo, called after LoadRows, then
                // overwrites it with the invoice's own date when an invoice was found.
                Date.SelectedDate = DateTime.Today;
                CheckTAxItemSett();
                LoadRows();
                SetEdInvNo(qs);
                MainG.Children.Clear();
                MainG.Children.Add(MGR);
            }));

            return true;
        }

        /// <summary>
        /// Only the first invoice in the list is examined, and a row counts as item-less only when
        /// ItemRef is exactly the empty string. An empty list just leaves DescRowslist cleared.
        /// </summary>
        private void GetNoItemRows(List<QBInvoice> l2)
        {
            DescRowslist.Clear();
            if (l2.Count > 0)
            {
                List<InvoiceRows> rc = new List<InvoiceRows>();
                foreach (InvoiceRows ir in l2[0].Rows)
                {
                    if (ir.ItemRef == "")
                    {
                        rc.Add(ir);
                    }
                }

                DescRowslist = rc;
            }
        }

        /// <summary>
        /// Customer-list loader: each list is fetched only when the shared cache is empty (count
        /// zero or null) and the result is written back to the cache, so later windows reuse it.
        /// Terms are requested with the flag true here and false in the case loaders.
        /// </summary>
        private async Task<bool> LoadData()
        {
            tax_items = await qb.loadSalesTaxCodesItems();
            if (DefaultData.Instance.listCustomers.Count == 0)
            {
                listCustomers = (await qb.loadCustomersList()).Cast<QBCustomers>().ToList();
                DefaultData.Instance.listCustomers = listCustomers;
            }

            if (DefaultData.Instance.listVendors.Count == 0)
            {
                listVendors = (await qb.loadVendorsList()).Cast<QBVendors>().ToList();
                DefaultData.Instance.listVendors = listVendors;
            }

            if (DefaultData.Instance.listQBInvoices.Count == 0)
            {
                listQBInvoices = (await qb.loadInvoices(null)).Cast<QBInvoice>().ToList();
                DefaultData.Instance.listQBInvoices = listQBInvoices;
            }

            if (DefaultData.Instance.terms == null)
            {
                terms = await qb.loadTerms(true);
                DefaultData.Instance.terms = terms;
            }

            if (DefaultData.Instance.taxs == null)
            {
                taxs = await qb.loadSalesTaxCodes();
                DefaultData.Instance.taxs = taxs;
            }

            if (DefaultData.Instance.QBitems == null)
            {
                items = await qb.loadItems();
                DefaultData.Instance.QBitems = items;
            }

            if (DefaultData.Instance.QBReps.Count == 0)
            {
                reps = (await qb.loadREP()).Cast<QBSaleReps>().ToList();
                DefaultData.Instance.QBReps = reps;
            }

            if (DefaultData.Instance.QBVias == null)
            {
                vias = await qb.loadVIA();
                DefaultData.Instance.QBVias = vias;
            }

            if (DefaultData.Instance.paymentMethods.Count == 0)
            {
                paymentMethods = await qb.loadPaymentMethods();
                DefaultData.Instance.paymentMethods = paymentMethods;
            }

            AddSItems();
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                TermList.ItemsSource = terms;
                VIAList.ItemsSource = vias;
                REPList.ItemsSource = reps;
                TaxInvList.ItemsSource = tax_items;
                // Unlike the case loaders, no rows are generated here; the user adds them with
                // Button_Click.
                TermList.SelectedIndex = 0;
                CustomerList.ItemsSource = listCustomers;
                btAdd.Visibility = Visibility.Visible;
                ldng.Visibility = Visibility.Hidden;
                Date.SelectedDate = DateTime.Today;
                CheckTAxItemSett();
                MainG.Children.Clear();
                MainG.Children.Add(MGR);
            }));

            return true;
        }

        /// <summary>
        /// Selects the first tax item whose text equals the saved sale-tax setting; when none
        /// matches, the current selection is kept.
        /// </summary>
        private void CheckTAxItemSett()
        {
            foreach (var it in TaxInvList.Items)
                if (it.ToString() == WFSettings.Instance.QBSaleTax)
                {
                    TaxInvList.SelectedItem = it;
                    break;
                }
        }

        /// <summary>
        /// New-invoice loader for a case: it also treats an empty cached array as missing, loads
        /// the case's labor payment, then builds the default rows through LoadRows on the UI
        /// thread.
        /// </summary>
        private async Task<bool> LoadDataWithoutAll()
        {
            tax_items = await qb.loadSalesTaxCodesItems();

            if (DefaultData.Instance.terms == null || DefaultData.Instance.terms.Length == 0)
            {
                terms = await qb.loadTerms(false);
                DefaultData.Instance.terms = terms;
            }

            if (DefaultData.Instance.taxs == null || DefaultData.Instance.taxs.Length == 0)
            {
                taxs = await qb.loadSalesTaxCodes();
                DefaultData.Instance.taxs = taxs;
            }

            if (DefaultData.Instance.QBitems == null || DefaultData.Instance.QBitems.Length == 0)
            {
                items = await qb.loadItems();
                DefaultData.Instance.QBitems = items;
            }

            if (DefaultData.Instance.QBReps.Count == 0)
            {
                reps = (await qb.loadREP()).Cast<QBSaleReps>().ToList();
                DefaultData.Instance.QBReps = reps;
            }

            if (DefaultData.Instance.QBVias == null)
            {
                vias = await qb.loadVIA();
                DefaultData.Instance.QBVias = vias;
            }

            if (DefaultData.Instance.paymentMethods.Count == 0)
            {
                paymentMethods = await qb.loadPaymentMethods();
                DefaultData.Instance.paymentMethods = paymentMethods;
            }

            PAYDATA = await DataReader.GetLaborPayment(env.Envelope_id);
            AddSItems();
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                TermList.ItemsSource = terms;
                VIAList.ItemsSource = vias;
                TaxInvList.ItemsSource = tax_items;
                REPList.ItemsSource = reps;
                TermList.SelectedIndex = 0;
                btAdd.Visibility = Visibility.Visible;
                ldng.Visibility = Visibility.Hidden;
                Date.SelectedDate = DateTime.Today;
                LoadRows();
                // The tax item is matched after LoadRows here, and LoadRows reads CheckOneTax and
                // calls SetTotal before that match.
                CheckTAxItemSett();
                
                MainG.Children.Clear();
                MainG.Children.Add(MGR);
            }));

            return true;
        }

        /// <summary>
        /// Selects the via whose string form equals the invoice's VIA; the last match wins and no
        /// match leaves the selection unchanged.
        /// </summary>
        private void SetVia(QBInvoice inv)
        {
            foreach (var item in VIAList.Items)
            {
                if (item.ToString() == inv.VIA)
                {
                    VIAList.SelectedItem = item;
                }
            }
        }

        /// <summary>
        /// Only QBSaleReps items are compared, by TxnID against the invoice's REP.
        /// </summary>
        private void SetRep(QBInvoice inv)
        {
            foreach (var item in REPList.Items)
            {
                if (item is QBSaleReps)
                    if (((QBSaleReps)item).TxnID == inv.REP)
                    {
                        REPList.SelectedItem = item;
                    }
            }
        }

        /// <summary>
        /// Keeps the first fetched invoice as the one to modify and copies its date, rep and via
        /// into the form; an empty list leaves editInvoice as it was.
        /// </summary>
        private void SetEdInvNo(List<QBInvoice> rs)
        {
            if (rs.Count == 0)
                return;

            editInvoice = rs[0];
            SetEditData(editInvoice);
        }

        /// <summary>
        /// Rebuilds the rows for an existing invoice. Each stored row becomes a read-only QBInvRow,
        /// then default slots 1 to 10 are added from the case details for every slot number the
        /// stored rows do not already cover. The first pass over the details sums labor hours per
        /// labor type and money for parts, paint materials, towing and other lines.
        /// </summary>
        private void LoadEditRows(List<QBInvoice> rs)
        {
            if (rs.Count == 0)
                return;

            editInvoice = rs[0];
            SetVia(rs[0]);
            SetRep(rs[0]);
            List<string> added = new List<string>();
            decimal lamnt = 0, lhrs = 0, ramnt = 0, rhrs = 0, mmnt = 0, mhrs = 0, fmnt = 0, fhrs = 0, gmnt = 0, ghrs = 0;
            decimal pprnt = 0, ttmnt = 0, pntamnt = 0, othrsamnt = 0, padd = 0;
            decimal tmp;
            // Deductible and betterment are parsed into tmp and tmp1 through their string forms,
            // so an unparsable value gives zero.
            decimal.TryParse(env.deductable.ToString(), out tmp);
            decimal tmp1;
            decimal.TryParse(env.bett_amnt.ToString(), out tmp1);
            List<DetailItem> dtls = DefaultData.Instance.GetDetails(env.Envelope_id);
            List<DetailItem> details = dtls;
            foreach (var detail in details)
            {
                if (detail.operation_type == "OP13")
                {
                    // Wherever a price is picked, act_price wins when positive and db_price is
                    // used otherwise.
                    pntamnt += detail.act_price > 0 ? detail.act_price : detail.db_price;
                }

                if (detail.part_type.Length == 0 && detail.labor_type != "" && detail.act_price > 0)
                {
                    pntamnt += detail.act_price * detail.qty;
                }

                if (detail.line_description.ToUpper().Contains("PAINT") && detail.line_description.ToUpper().Contains("MATERIALS"))
                {
                    pprnt = detail.act_price > 0 ? detail.act_price : detail.db_price;
                }

                // Towing is kept in ttmnt for row 7 and taken back out of pntamnt, so it is not
                // counted again in row 9. With a towing price of 80, ttmnt becomes 80 and pntamnt
                // drops by 80.
                if (detail.line_description.ToUpper().Contains("TOWING"))
                {
                    ttmnt = detail.act_price > 0 ? detail.act_price : detail.db_price;
                    pntamnt -= ttmnt;
                }

                switch (detail.labor_type)
                {
                    case "LAB":
                        lamnt += detail.labor_amount;
                        lhrs += detail.mod_db_hours;
                        break;
                    case "LAR":
                        ramnt += detail.labor_amount;
                        rhrs += detail.mod_db_hours;
                        break;
                    case "LAM":
                        mmnt += detail.labor_amount;
                        mhrs += detail.mod_db_hours;
                        break;
                    case "LAF":
                        fmnt += detail.labor_amount;
                        fhrs += detail.mod_db_hours;
                        break;
                    case "LAG":
                        gmnt += detail.labor_amount;
                        ghrs += detail.mod_db_hours;
                        break;
                    default:
                        // Other labor codes containing "LA" with a positive amount go into the row
                        // 9 amount instead of any labor slot.
                        if (detail.labor_type.Contains("LA") && detail.labor_amount > 0)
                            pntamnt += detail.labor_amount;
                        break;
                }

                switch (detail.part_type)
                {
                    case "PAN":
                    case "PAP":
                        {
                            // The continue skips the rest of this detail when its trimmed OEM
                            // number is already in added; otherwise the line adds price times
                            // quantity to the parts total padd.
                            if (added.Contains(detail.oem_number.Trim()))
                                continue;
                            padd += detail.act_price * detail.qty;
                        }
                        break;
                    case "PAO":
                        {
                            if (added.Contains(detail.oem_number.Trim()))
                                continue;
                            padd += detail.act_price * detail.qty;
                        }
                        break;

                    case "PAA":
                        {
                            if (added.Contains(detail.oem_number.Trim()))
                                continue;
                            padd += detail.act_price * detail.qty;
                        }
                        break;

                    case "PAE":
                        {
                            if (added.Contains(detail.oem_number.Trim()))
                                continue;
                            padd += detail.act_price * detail.qty;
                        }
                        break;

                    case "PAL":
                        {
                            if (added.Contains(detail.oem_number.Trim()))
                                continue;
                            padd += detail.act_price * detail.qty;
                        }
                        break;

                    case "PAM":
                        {
                            if (added.Contains(detail.oem_number.Trim()))
                                continue;
                            padd += detail.act_price * detail.qty;
                        }
                        break;
                    case "PAS":
                        {
                            // PAS lines add their price, without quantity, to row 10.
                            othrsamnt += detail.act_price;
                        }
                        break;
                    default:
                        if (detail.part_type.Contains("PA"))
                            pntamnt += (detail.act_price);
                        break;

                }
            }

            List<int> remains = new List<int>();
            foreach (InvoiceRows r in rs[0].Rows)
            {
                QBInvRow dataRow = new QBInvRow(true);
                dataRow.Items.ItemsSource = items;
                dataRow.Tax.ItemsSource = taxs;
                dataRow.Check(r.ItemRef);
                dataRow.Tax.SelectedIndex = 0;
                dataRow.Desc.Text = r.Desc;
                dataRow.Price.Text = r.DPrice.ToString();
                dataRow.Qty.Text = r.DQuantity.ToString();
                dataRow.setTotalEvent += SetTotal;
                IRows.Children.Add(dataRow);
                // CheckLine maps a stored row description to a slot number; only results from 1 to
                // 989 mark a slot as present, so that slot is not generated again below.
                int line = QBDataSngl.Instance.CheckLine(r.Desc);
                if (line > 0 && line < 990)
                    remains.Add(line);
            }

            // Default slots are added only when the case has detail lines.
            if (dtls.Count != 0)
                for (int i = 1; i <= 10; i++)
                {
                    if (!remains.Contains(i))
                    {
                        QBInvRow dataRow = new QBInvRow();
                        dataRow.xTag = i.ToString();
                        dataRow.Items.ItemsSource = items;
                        dataRow.Tax.ItemsSource = taxs;
                        dataRow.Items.SelectedIndex = DefaultData.GetQBItem(i, items);
                        dataRow.Tax.SelectedIndex = 0;
                        dataRow.Desc.Text = QBDataSngl.Instance.GetLine(i).LDesc;
                        switch (i)
                        {
                            case 1:
                                dataRow.Price.Text = PaymentHelper.GetRate("LAB", PAYDATA).ToString();
                                dataRow.Qty.Text = lhrs.ToString();
                                break;
                            case 2:
                                dataRow.Price.Text = PaymentHelper.GetRate("LAR", PAYDATA).ToString();
                                dataRow.Qty.Text = rhrs.ToString();
                                break;
                            case 3:
                                dataRow.Price.Text = PaymentHelper.GetRate("LAM", PAYDATA).ToString();
                                dataRow.Qty.Text = mhrs.ToString();
                                break;
                            case 4:
                                dataRow.Price.Text = PaymentHelper.GetRate("LAF", PAYDATA).ToString();
                                dataRow.Qty.Text = fhrs.ToString();
                                break;
                            case 5:
                                dataRow.Price.Text = PaymentHelper.GetRate("LAG", PAYDATA).ToString();
                                dataRow.Qty.Text = ghrs.ToString();
                                break;
                            case 6:
                                dataRow.Price.Text = padd.ToString();
                                dataRow.Qty.Text = "1";
                                break;
                            case 7:
                                dataRow.Qty.Text = "1";
                                dataRow.Price.Text = ttmnt.ToString();
                                break;
                            case 8:
                                // The continue skips the rest of the iteration, so no paint-supply
                                // row is added when no paint-materials line was found.
                                if (pprnt == 0)
                                    continue;
                                dataRow.Qty.Text = "1";
                                dataRow.Price.Text = pprnt.ToString();
                                break;
                            case 9:
                                dataRow.Qty.Text = "1";
                                // Row 9 excludes the paint-materials price already shown in row 8.
                                // For example, with pntamnt 300 and pprnt 120 the row gets 180;
                                // with pprnt 0 it gets the full 300.
                                dataRow.Price.Text = (pprnt > 0 ? pntamnt - pprnt : pntamnt).ToString();
                                break;
                            case 10:
                                dataRow.Qty.Text = "1";
                                dataRow.Price.Text = othrsamnt.ToString();
                                break;
                            default:
                                break;
                        }

                        dataRow.setTotalEvent += SetTotal;
                        IRows.Children.Add(dataRow);
                    }
                }

            SetTotal(null);
        }

        /// <summary>
        /// Stores the item and tax choices of the generated rows for future forms. Only rows
        /// carrying an xTag slot number are read, so rows added with Button_Click or taken from an
        /// existing invoice are ignored. The item name is kept per slot in QBItemsList and the tax
        /// item per trimmed description in qb_tax_items. Any exception, including a row with no
        /// selected item, ends the save silently.
        /// </summary>
        private async void SaveQBItems()
        {
            try
            {
                foreach (var row in IRows.Children)
                {
                    if (row is QBInvRow)
                    {
                        QBInvRow r = ((QBInvRow)row);
                        if (!string.IsNullOrEmpty(r.xTag))
                        {
                            string itm = r.Items.SelectedItem.ToString();
                            int tg;
                            int.TryParse(r.xTag.ToString(), out tg);
                            if (!string.IsNullOrEmpty(itm))
                            {
                                if (WFSettings.Instance.QBItemsList.ContainsKey(tg))
                                    WFSettings.Instance.QBItemsList[tg] = itm;
                                else
                                    WFSettings.Instance.QBItemsList.Add(tg, itm);
                            }

                            if (!qb_tax_items.ContainsKey(r.Desc.Text.Trim()))
                            {
                                qb_tax_items.Add(r.Desc.Text.Trim(), r.Tax.SelectedItem.ToString());
                            }
                            else
                            {
                                qb_tax_items[r.Desc.Text.Trim()] = r.Tax.SelectedItem.ToString();
                            }
                        }
                    }
                }

                // Entries are sorted by slot number before joining, so the saved string lists
                // items in slot order. For example, slots {6:"P", 1:"L", 2:"R"} are saved as
                // "L,R,P".
                var a = WFSettings.Instance.QBItemsList.ToList();
                a.Sort(delegate (KeyValuePair<int, string> x, KeyValuePair<int, string> y)
                {
                    return x.Key.CompareTo(y.Key);
                });
                string[] arr = a.Select(s => s.Value).ToArray();
                string p = String.Join(",", arr);
                await DataReader.SaveQBItemss(p);
                await DataReader.SetCompanyParam("qb_items", p);
                await DataReader.SetCompanyParam("qb_tax_items", JsonConvert.SerializeObject(qb_tax_items));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Guards the SetAddServ checkbox handlers: AddServCost clears it while it changes
        /// IsChecked itself, so the Checked and Unchecked handlers do not call AddServCost again.
        /// </summary>
        bool isAddServLoaded = false;

        /// <summary>
        /// Builds the default rows for a case from its detail lines. The QBHelper calls fill the
        /// per-type labor sums, taxable material (tmaterial), non-taxable parts (NonTaxPart),
        /// additional cost (Add), the row 10 amount, towing, paint materials and the fee. It also
        /// resets NonTaxPartSTL, so GetTotals goes back to splitting by each row's tax item.
        /// </summary>
        private void LoadRows()
        {
            IRows.Children.Clear();
            List<string> added = new List<string>();
            decimal lamnt = 0, lhrs = 0, ramnt = 0, rhrs = 0, mmnt = 0, mhrs = 0, fmnt = 0, fhrs = 0, gmnt = 0, ghrs = 0;
            decimal pprnt = 0, ttmnt = 0, othrsamnt = 0;
            #region NonTaxParam
            Add = 0;
            decimal tmaterial = 0;
            NonTaxPart = 0;
            NonTaxPartSTL = 0;
            #endregion
            decimal rampart = 0;
            if (env == null)
                return;

            List<DetailItem> dtls = DefaultData.Instance.GetDetails(env.Envelope_id);
            // The four helpers update shared ref values in this order, and later calls add to or
            // adjust what earlier ones produced: Add is passed to three of them and tmaterial and
            // NonTaxPart to two.
            QBHelper.GetPartsAmounts(env, dtls, ref tmaterial, ref NonTaxPart, ref Add, ref rampart);
            QBHelper.GetLaborsAmnt(env, dtls, ref lamnt, ref lhrs, ref ramnt, ref rhrs, ref mmnt, ref mhrs, ref fmnt, ref fhrs, ref gmnt, ref ghrs, ref Add);
            QBHelper.GetAddAmounts(env, dtls, ref Add, ref ttmnt, ref pprnt, ref rhrs);
            QBHelper.ParseMurkUpNotInLines(env, dtls, ref tmaterial, ref NonTaxPart);
            List<EstCasePayment> pays = DefaultData.Instance.GetPayments(env);
            double fee;
            QBHelper.QBParseFee(env, pays, out fee);
            // The non-taxable parts amount is moved out of a taxable bucket: from materials when
            // they cover it, otherwise from Add when that covers it, otherwise from materials
            // anyway, which can leave tmaterial negative. For example, NonTaxPart 50 with
            // tmaterial 30 and Add 80 reduces Add to 30.
            if (NonTaxPart > 0)
            {
                if (tmaterial >= NonTaxPart)
                {
                    tmaterial -= NonTaxPart;
                }
                else if (Add >= NonTaxPart)
                {
                    Add -= NonTaxPart;
                }
                else
                {
                    tmaterial -= NonTaxPart;
                }
            }

            // A case without detail lines gets one zero-price, zero-quantity row whose description
            // ends with the case creation date.
            if (dtls.Count == 0)
            {
                QBInvRow dr = new QBInvRow();
                dr.Items.ItemsSource = items;
                dr.Tax.ItemsSource = taxs;
                dr.Items.SelectedIndex = 0;
                dr.Tax.SelectedIndex = 0;
                dr.Desc.Text = "(RenvaRa) DropOff " + env.create_date.ToString();
                dr.Price.Text = "0";
                dr.Qty.Text = "0";
                dr.setTotalEvent += SetTotal;
                IRows.Children.Add(dr);
            }
            else
            {
                for (int i = 1; i <= 13; i++)
                {
                    QBInvRow dataRow = new QBInvRow();
                    dataRow.xTag = i.ToString();
                    dataRow.Items.ItemsSource = items;
                    dataRow.Tax.ItemsSource = taxs;
                    dataRow.Items.SelectedIndex = DefaultData.GetQBItem(i, items);
                    dataRow.Tax.SelectedIndex = 0;
                    dataRow.Desc.Text = QBDataSngl.Instance.GetLine(i).LDesc;
                    // A tax item saved for this description by SaveQBItems is selected when it is
                    // among the row's tax items; otherwise the first tax item stays selected.
                    string tx_item_name = qb_tax_items.ContainsKey(dataRow.Desc.Text) ? qb_tax_items[dataRow.Desc.Text] : "";
                    if (!string.IsNullOrEmpty(tx_item_name))
                    {
                        foreach (var it in dataRow.Tax.Items)
                            if (it.ToString() == tx_item_name)
                            {
                                dataRow.Tax.SelectedItem = it;
                                break;
                            }

                    }


                    switch (i)
                    {
                        case 1:
                            dataRow.Price.Text = PaymentHelper.GetRate("LAB", PAYDATA).ToString();
                            dataRow.Qty.Text = lhrs.ToString();
                            break;
                        case 2:
                            dataRow.Price.Text = PaymentHelper.GetRate("LAR", PAYDATA).ToString();
                            dataRow.Qty.Text = rhrs.ToString();
                            break;
                        case 3:
                            dataRow.Price.Text = PaymentHelper.GetRate("LAM", PAYDATA).ToString();
                            dataRow.Qty.Text = mhrs.ToString();
                            break;
                        case 4:
                            dataRow.Price.Text = PaymentHelper.GetRate("LAF", PAYDATA).ToString();
                            dataRow.Qty.Text = fhrs.ToString();
                            break;
                        case 5:
                            dataRow.Price.Text = PaymentHelper.GetRate("LAG", PAYDATA).ToString();
                            dataRow.Qty.Text = ghrs.ToString();
                            break;
                        case 6:
                            dataRow.Price.Text = tmaterial.ToString();
                            dataRow.Qty.Text = "1";
                            break;
                        case 7:
                            dataRow.Qty.Text = "1";
                            dataRow.Price.Text = ttmnt.ToString();
                            break;
                        case 8:
                            if (pprnt == 0)
                                continue;
                            dataRow.Qty.Text = "1";
                            dataRow.Price.Text = pprnt.ToString();
                            break;
                        case 9:
                            dataRow.Qty.Text = "1";
                            dataRow.Price.Text = Add.ToString();
                            // Rows 9 and 12 are kept in AddCostRow and AddServRow so CheckTax and
                            // AddServCost can rewrite their prices later.
                            AddCostRow = dataRow;
                            break;
                        case 10:
                            dataRow.Qty.Text = "1";
                            dataRow.Price.Text = rampart.ToString();
                            break;
                        case 11:
                            dataRow.Qty.Text = "1";
                            dataRow.Price.Text = NonTaxPart.ToString();
                            dataRow.SetNonTax();
                            break;
                        case 12:
                            dataRow.Qty.Text = "1";
                            dataRow.Price.Text = othrsamnt.ToString();
                            AddServRow = dataRow;
                            if (AddServ > 0)
                            {
                                AddServCost();
                            }
                            break;
                        case 13:
                            dataRow.Qty.Text = "1";
                            if (fee == 0)
                                continue;
                            dataRow.Price.Text = fee.ToString();
                            break;
                        default:
                            break;
                    }

                    dataRow.setTotalEvent += SetTotal;
                    // Rows 12 and 13 are inserted at index 9 rather than appended, and 13 lands
                    // ahead of 12. With every row present the final order is 1 to 9, 13, 12, 10,
                    // 11; when row 8 is skipped, index 9 falls one row later.
                    if (i == 12 || i == 13)
                        IRows.Children.Insert(9, dataRow);
                    else
                    {
                        IRows.Children.Add(dataRow);
                    }

                }

            }

            // The one-time tax adjustment is applied only after all rows exist, because it reads
            // the totals from the rows and changes row 9.
            if (CheckOneTax.IsChecked != null)
                if (CheckOneTax.IsChecked.Value)
                    CheckTax();

            SetTotal(null);
        }

        /// <summary>
        /// Builds the rows from the totals stored in the case parameter invoice_total_info instead
        /// of from detail lines. Amounts are summed per record type and non-taxable amounts are
        /// gathered into NonTaxPartSTL, which makes GetTotals count every row as taxable and take
        /// the non-taxable total from that field.
        /// </summary>
        private void LoadRowsByTotals()
        {
            IRows.Children.Clear();
            double lamnt = 0, lhrs = 0, ramnt = 0, rhrs = 0, mmnt = 0, mhrs = 0, fmnt = 0, fhrs = 0, gmnt = 0, ghrs = 0;
            double ptmnt = 0, pprnt = 0, ttmnt = 0;
            Add = 0;
            double othrsadditcost = 0;
            NonTaxPartSTL = 0;
            double matplusobollum = 0;
            double shirshobollum = 0;
            double chrgobollum = 0;
            double ramapart = 0;

            if (env == null)
                return;

            List<STLlItem> details = new List<STLlItem>();
            string dd;
            env.GetParam("invoice_total_info", out dd);
            details = JSONHelper.GetQBSTotals(dd);
            if (details.Count == 0)
            {
                QBInvRow dr = new QBInvRow();
                dr.Items.ItemsSource = items;
                dr.Tax.ItemsSource = taxs;
                dr.Items.SelectedIndex = 0;
                dr.Tax.SelectedIndex = 0;
                dr.Desc.Text = "(RenvaRa) DropOff " + env.create_date.ToString();
                dr.Price.Text = "0";
                dr.Qty.Text = "0";
                dr.setTotalEvent += SetTotal;
                IRows.Children.Add(dr);
            }
            else
            {
                foreach (var detail in details)
                {
                    switch (detail.TTLTypeRec)
                    {
                        case "PAT":
                            ptmnt += detail.TAMNT;
                            NonTaxPartSTL += detail.NTAMNT;
                            break;
                        case "MAT":
                            pprnt += detail.TAMNT;
                            break;
                        case "MAPA":
                            ramapart += detail.TAMNT;
                            matplusobollum += detail.TAMNT;
                            NonTaxPartSTL += detail.NTAMNT;
                            break;
                        case "MASH":
                            Add += Convert.ToDecimal(detail.TAMNT);
                            shirshobollum += detail.TAMNT;
                            NonTaxPartSTL += detail.NTAMNT;
                            break;
                        case "MAHW":
                            Add += Convert.ToDecimal(detail.TAMNT);
                            chrgobollum += detail.TAMNT;
                            NonTaxPartSTL += detail.NTAMNT;
                            break;
                        case "LAB":
                            lamnt += detail.TAMNT;
                            lhrs += detail.THRS;
                            NonTaxPartSTL += detail.NTAMNT;
                            break;
                        case "LAR":
                            ramnt += detail.TAMNT;
                            rhrs += detail.THRS;
                            NonTaxPartSTL += detail.NTAMNT;
                            break;
                        case "LAF":
                            fmnt += detail.TAMNT;
                            fhrs += detail.THRS;
                            NonTaxPartSTL += detail.NTAMNT;
                            break;
                        case "LAM":
                            mmnt += detail.TAMNT;
                            mhrs += detail.THRS;
                            NonTaxPartSTL += detail.NTAMNT;
                            break;
                        case "LAG":
                            gmnt += detail.TAMNT;
                            ghrs += detail.THRS;
                            NonTaxPartSTL += detail.NTAMNT;
                            break;
                        default:
                            if (detail.TTLType.Length > 2 && detail.TTLType.Substring(0, 2).ToUpper() == "OT")
                            {
                                Add += Convert.ToDecimal(detail.TAMNT);
                                NonTaxPartSTL += detail.NTAMNT;
                            }
                            break;
                    }
                }

                // Add ends as the MAT total minus the MAPA total, plus any OT-type amounts,
                // because the MASH and MAHW amounts added above are subtracted again here. For
                // example, MAT 500, MAPA 300, MASH 50 and MAHW 20 give 70 + (500 − 300 − 50 − 20)
                // = 200.
                Add += Convert.ToDecimal(pprnt - ramapart - shirshobollum - chrgobollum);
                for (int i = 1; i <= 11; i++)
                {
                    QBInvRow dataRow = new QBInvRow();
                    dataRow.xTag = i.ToString();
                    dataRow.Items.ItemsSource = items;
                    dataRow.Tax.ItemsSource = taxs;
                    dataRow.Items.SelectedIndex = DefaultData.GetQBItem(i, items);
                    dataRow.Tax.SelectedIndex = 0;
                    dataRow.Desc.Text = QBDataSngl.Instance.GetLine(i).LDesc;
                    switch (i)
                    {
                        case 1:
                            dataRow.Price.Text = PaymentHelper.GetRate("LAB", PAYDATA).ToString();
                            dataRow.Qty.Text = lhrs.ToString();
                            break;
                        case 2:
                            dataRow.Price.Text = PaymentHelper.GetRate("LAR", PAYDATA).ToString();
                            dataRow.Qty.Text = rhrs.ToString();
                            break;
                        case 3:
                            dataRow.Price.Text = PaymentHelper.GetRate("LAM", PAYDATA).ToString();
                            dataRow.Qty.Text = mhrs.ToString();
                            break;
                        case 4:
                            dataRow.Price.Text = PaymentHelper.GetRate("LAF", PAYDATA).ToString();
                            dataRow.Qty.Text = fhrs.ToString();
                            break;
                        case 5:
                            dataRow.Price.Text = PaymentHelper.GetRate("LAG", PAYDATA).ToString();
                            dataRow.Qty.Text = ghrs.ToString();
                            break;
                        case 6:
                            dataRow.Price.Text = ptmnt.ToString();
                            dataRow.Qty.Text = "1";
                            break;
                        case 7:
                            dataRow.Qty.Text = "1";
                            dataRow.Price.Text = ttmnt.ToString();
                            break;
                        case 8:
                            // Row 8 here carries the MAPA total and is skipped when it is zero.
                            if (ramapart == 0)
                                continue;
                            dataRow.Qty.Text = "1";
                            dataRow.Price.Text = ramapart.ToString();
                            break;
                        case 9:
                            dataRow.Qty.Text = "1";
                            dataRow.Price.Text = Add.ToString();
                            AddCostRow = dataRow;
                            break;
                        case 10:
                            dataRow.Qty.Text = "1";
                            dataRow.Price.Text = othrsadditcost.ToString();
                            break;
                        case 11:
                            dataRow.Qty.Text = "1";
                            dataRow.Price.Text = NonTaxPartSTL.ToString();
                            dataRow.SetNonTax();
                            break;
                        default:
                            break;
                    }

                    dataRow.setTotalEvent += SetTotal;
                    IRows.Children.Add(dataRow);

                }

            }

            if (CheckOneTax.IsChecked != null)
                if (CheckOneTax.IsChecked.Value)
                    CheckTax();

            SetTotal(null);
        }

        /// <summary>
        /// Applies only when the case's tax_info parameter passes QBHelper.CheckOnceTax. It
        /// compares two taxed amounts on the taxable part and, when the second is larger, raises
        /// the row 9 price by the difference divided by 1.06. For example, a taxable total of 6000
        /// gives 1000 × 1.06 + 5350 = 6410 against 6000 × 1.07 = 6420, so 10 / 1.06 ≈ 9.43 is
        /// added.
        /// </summary>
        public void CheckTax(bool untax = false)
        {
            string tax_info;
            decimal tax;
            if (env.GetParam("tax_info", out tax_info) && QBHelper.CheckOnceTax(tax_info, out tax))
            {
                decimal total, nontaxtotal;
                GetTotals(out total, out nontaxtotal);
                total -= nontaxtotal;
                decimal oldtax = total > 5000 ? (total - 5000) * 1.06m + 5350m : total * 1.07m;
                oldtax += nontaxtotal;
                decimal newtax = total * 1.07m + nontaxtotal;
                if (newtax > oldtax && AddCostRow != null)
                {
                    decimal diff = newtax - oldtax;
                    decimal tmp;
                    decimal.TryParse(AddCostRow.Price.Text, out tmp);
                    // With untax the row 9 price is reset to the stored Add value instead of
                    // raised; this also happens only when the second amount is larger and
                    // AddCostRow exists.
                    if (untax)
                    {
                        AddCostRow.Price.Text = Add.ToString("F2");
                        return;
                    }
                    AddCostRow.Price.Text = (tmp + (diff / 1.06m)).ToString("F2");
                }
            }
        }

        /// <summary>
        /// Writes AddServ into row 12 (set) or zero (clear) with two decimals and syncs the
        /// checkbox to match. It does nothing until LoadRows has created that row, and leaves
        /// isAddServLoaded true afterwards so later checkbox clicks reach it.
        /// </summary>
        public void AddServCost(bool set = true)
        {
            isAddServLoaded = false;
            if (AddServRow == null)
            {
                return;
            }
            decimal tmp;
            decimal.TryParse(AddServRow.Price.Text, out tmp);

            if (set)
            {
                AddServRow.Price.Text = AddServ.ToString("F2");
                SetAddServ.IsChecked = true;
            }
            else
            {
                AddServRow.Price.Text = 0.ToString("F2");
                SetAddServ.IsChecked = false;
            }
            isAddServLoaded = true;
        }

        /// <summary>
        /// Additional cost
        /// </summary>
        private decimal Add;

        /// <summary>
        /// Non tax part
        /// </summary>
        private decimal NonTaxPart;
        /// <summary>
        /// Non-taxable total taken from the saved totals; when it is above zero, GetTotals and
        /// SetTotal treat it as the whole non-taxable amount.
        /// </summary>
        private double NonTaxPartSTL;

        /// <summary>
        /// Sums the Amnt text of every row; text that does not parse counts as zero. When
        /// NonTaxPartSTL is positive, that value is the non-taxable total and every row goes into
        /// total. Otherwise a row whose trimmed tax item equals the QBNonTax setting goes into
        /// nontaxtotal, and every other row, including one with no tax item, goes into total.
        /// </summary>
        private void GetTotals(out decimal total, out decimal nontaxtotal)
        {
            total = 0;
            nontaxtotal = 0;
            decimal.TryParse(NonTaxPartSTL.ToString(), out nontaxtotal);
            bool isntp = nontaxtotal > 0;
            foreach (var row in IRows.Children)
            {
                if (row is QBInvRow)
                {
                    QBInvRow r = ((QBInvRow)row);
                    if (isntp)
                    {
                        decimal tmp;
                        total += (decimal.TryParse(r.Amnt.Text, out tmp) ? tmp : 0);
                    }
                    else
                        if (r.Tax.SelectedItem != null)
                    {
                        if (r.Tax.SelectedItem.ToString().Trim() == WFSettings.Instance.QBNonTax)
                        {
                            decimal tmp;
                            nontaxtotal += (decimal.TryParse(r.Amnt.Text, out tmp) ? tmp : 0);
                        }
                        else
                        {
                            decimal tmp;
                            total += (decimal.TryParse(r.Amnt.Text, out tmp) ? tmp : 0);
                        }
                    }
                    else
                    {
                        decimal tmp;
                        total += (decimal.TryParse(r.Amnt.Text, out tmp) ? tmp : 0);
                    }

                }
            }
        }

        /// <summary>
        /// Returns the sum of the selected tax item's rates, each divided by 100, in place of the
        /// given rate; rates of 6 and 1 give 0.07. The given rate is returned unchanged when no
        /// TaxItemsQBOnline is selected, when the sum is not positive, or when an exception occurs.
        /// </summary>
        private decimal GetQBOnlineTax(decimal tax)
        {
            try
            {
                decimal QBOnlineratio = 0;
                if (TaxInvList.SelectedItem != null && TaxInvList.SelectedItem is TaxItemsQBOnline)
                {
                    foreach (TaxRateItemQBOnline item in ((TaxItemsQBOnline)TaxInvList.SelectedItem).Rates)
                    {
                        QBOnlineratio += Convert.ToDecimal(item.Rate / 100.00);
                    }

                }

                if (QBOnlineratio > 0)
                {
                    tax = QBOnlineratio;
                }

            }
            catch { }

            return tax;
        }
        /// <summary>
        /// The rate starts at 0.07, is replaced by the selected tax item's combined rate, and
        /// finally by the case's one-time tax rate when tax_info provides one. Every row raises it,
        /// and LoadRows, LoadRowsByTotals, LoadEditRows and the checkbox handlers call it too.
        /// </summary>
        public void SetTotal(object sender)
        {
            decimal total, nontaxtotal;
            GetTotals(out total, out nontaxtotal);
            decimal tax = 0.07m;
            tax = GetQBOnlineTax(tax);
            string tax_info;
            decimal ttax;
            if (env != null && env.GetParam("tax_info", out tax_info) && QBHelper.CheckOnceTax(tax_info, out ttax))
            {
                tax = ttax;
            }

            decimal ntax;

            // With saved non-taxable totals, tax is charged on total only. Otherwise NonTaxPart is
            // taken out of the row total before taxing; for example, rows worth 1000 with
            // NonTaxPart 200 at 0.07 show subtotal 1000.00, tax 56.00 and total 1056.00.
            if (nontaxtotal > 0)
            {
                SUBTOTAL.Text = (total + nontaxtotal).ToString("n2");
                ntax = total * tax;
                TAXTOTAL.Text = ntax.ToString("n2");
                TOTAL.Text = (total + ntax + nontaxtotal).ToString("n2");
            }
            else
            {
                total -= (NonTaxPart);
                SUBTOTAL.Text = (total + NonTaxPart).ToString("n2");
                ntax = total * tax;
                TAXTOTAL.Text = ntax.ToString("n2");
                TOTAL.Text = (total + ntax + NonTaxPart).ToString("n2");
            }
        }

        /// <summary>
        /// Adds a blank editable row without an xTag, so SaveQBItems does not store item choices
        /// for it.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            QBInvRow dataRow = new QBInvRow();
            dataRow.Items.ItemsSource = items;
            dataRow.Tax.ItemsSource = taxs;
            dataRow.setTotalEvent += SetTotal;
            IRows.Children.Add(dataRow);
        }

        /// <summary>
        /// Copies the billing address of the first newly selected customer into the bill-to box.
        /// </summary>
        private void CustomerList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BillTo.Text = ((QBCustomerInfo)e.AddedItems[0]).BiilAddr;
        }

        /// <summary>
        /// Creates a new invoice; it acts only when not in edit mode, and the button hides itself
        /// first. In case mode it first adds the customer and looks it up by name with spaces
        /// turned into ", ", so "John Smith" is searched as "John, Smith", and that customer's Id
        /// is the one passed to AddInvoice.
        /// </summary>
        async private void Save_Click(object sender, RoutedEventArgs e)
        {
            Save.Visibility = Visibility.Hidden;
            if (!edit)
            {
                SetSalesTax();
                QBADdInvoice inv =
                    new QBADdInvoice()
                    {
                        BillTo = BillTo.Text != null ? BillTo.Text.ToString() : "",
                        CustomerFullName = All ? CustomerList.SelectedItem.ToString() : GetCustomerName(AddCustomer.Text),
                        InvNo = InvNo.Text,
                        NonTax = NonTax.IsChecked == true,
                        VIA = VIAList.SelectedItem != null ? VIAList.SelectedItem.ToString() : "",
                        REP = REPList.SelectedItem != null ? ((QBSaleReps)REPList.SelectedItem).TxnID : ""
                    };

                // Date.SelectedDate.Value needs a date; every loader sets one before the form is
                // shown.
                inv.SetDate(Date.SelectedDate.Value);
                inv.Memo = SessionInfo.Instance.Name;
                inv.QBOnlineTaxItem = TaxInvList.SelectedItem;
                inv.Other1 = env?.Vin;
                inv.Other2 = env?.claim;
                inv.Other3 = env?.env_no;
                inv.Term = TermList.SelectedItem != null ? TermList.SelectedItem.ToString() : "";
                foreach (var row in IRows.Children)
                {
                    if (row is QBInvRow)
                    {
                        QBInvRow r = ((QBInvRow)row);

                        // The rate is re-formatted with two decimals from GetDouble, so "12.5" is
                        // sent as "12.50"; an empty price field sends an empty rate.
                        double price = GetDouble(r.Price.Text);
                        inv.Rows.Add(new QBInvoiceRow()
                        {
                            ItemRef = r.Items.SelectedItem != null ? r.Items.SelectedItem.ToString() : "",
                            Amount = "",
                            Desc = r.Desc.Text,
                            Quantity = r.Qty.Text,
                            Rate = r.Price.Text.Length > 0 ? price.ToString("F2") : "",
                            STax = r.Tax.SelectedItem != null ? r.Tax.SelectedItem.ToString() : "",
                        });
                    }
                }

                QBRespTmp rc = new QBRespTmp();
                if (!All)
                {
                    QBCustomers customer = new QBCustomers()
                    {
                        BiilAddr = BillTo.Text != null ? BillTo.Text.ToString().Trim() : "",
                        FirstName = GetCustomerName(AddCustomer.Text.Trim(), true),
                        Name = GetCustomerName(AddCustomer.Text),
                        LastName = "",
                        Phone = ""
                    };
                    rc = await qb.AddCustomer(customer);

                    QBCustomerInfo ci = await qb.loadCustomersByName(customer.Name.Trim().Replace(" ", ", "));
                    rc.TxnID = ci.Id;
                }

                QBRespTmp r1 = await qb.AddInvoice(inv, rc.TxnID);
                // On success in case mode the returned transaction id and reference number are
                // stored both in the in-memory case data and through DataReader, so later opens
                // find the invoice to edit.
                if (!All)
                {
                    if (r1.TxnID != null && r1.TxnID != "")
                    {
                        DefaultData.Instance.SetEnvInvNo(env.Envelope_id, r1.TxnID);
                        await DataReader.SetCaseParam(env.Envelope_id, "invoice_no", r1.TxnID);
                        DefaultData.Instance.SetCaseParam(env.Envelope_id, "qb_ref_inv_no", r1.RefNumber);
                        await DataReader.SetCaseParam(env.Envelope_id, "qb_ref_inv_no", r1.RefNumber);
                    }
                }

                // A status code of zero is reported as success; any other code shows the
                // connection's status message.
                if (r1.statusCode == 0)
                {
                    WMessageBox.Show("Invoice created " + r1.TxnID);
                }
                else
                {
                    WMessageBox.Show("Invoice creation failed " + r1.statusMessage);
                }

            }
        }

        /// <summary>
        /// Splits on spaces and tabs and joins the words back: the first word is followed by a
        /// space and every later word by an underscore, then the last character is dropped. "John
        /// Smith Jr" becomes "John Smith_Jr" and a single word comes back unchanged. With first
        /// set, only the first word is returned. Empty text returns an empty string.
        /// </summary>
        private string GetCustomerName(string text, bool first = false)
        {
            string str = text != null ? text : "";
            try
            {
                string[] parts = str.Split(' ', '\t');
                string ret = "";
                bool started = false;
                foreach (string s in parts)
                {
                    if (first)
                    {
                        return s;
                    }

                    if (!started)
                    {
                        ret += s + " ";
                        started = true;
                    }
                    else
                    {
                        ret += s + "_";
                    }
                }

                str = ret.Substring(0, ret.Length - 1);
            }
            catch
            {

            }

            return str;
        }


        /// <summary>
        /// A value that does not parse as it is gets a second try with dots replaced by commas;
        /// when both fail the result is 0.
        /// </summary>
        private double GetDouble(string text)
        {
            double par = 0;
            if (!double.TryParse(text, out par))
            {
                double.TryParse(text.Replace(".", ","), out par);
                return par;
            }

            return par;
        }

        /// <summary>
        /// Modifies the linked invoice, or creates one through Save_Click when no invoice was
        /// found. Before sending, it compares the invoice's stored sum with GetTaxSumm, the sum of
        /// the row amounts whose tax item contains "TAX". When they differ by more than the
        /// QBMaxDiference setting, the user must confirm; Cancel shows the Edit button again and
        /// stops.
        /// </summary>
        private async void Edit_Click(object sender, RoutedEventArgs e)
        {
            Edit.Visibility = Visibility.Hidden;
            QBADdInvoice inv = new QBADdInvoice();
            if (editInvoice == null)
            {
                // Clearing edit before calling Save_Click is required, because Save_Click does
                // nothing in edit mode.
                edit = false;
                Save_Click(this, null);
                return;
            }

            if (editInvoice != null)
            {
                double oldtotal = editInvoice.SummDouble();
                double newtotal = GetTaxSumm();

                double diff = Math.Abs(oldtotal - newtotal);
                if (diff > WFSettings.Instance.QBMaxDiference)
                    if (WMessageBox.Show("The amount of the original invoice varies by more than $" + WFSettings.Instance.QBMaxDiference + " (" + diff.ToString("F2") + " last : " + oldtotal.ToString("F2") + "$ new : " + newtotal.ToString("F2") + "). Do you to change Invoice?", true, true) == IxroVio.Data.DialogResult.Cancel)
                    {
                        Edit.Visibility = Visibility.Visible;
                        return;
                    }
            }

            SetSalesTax();
            // TxnID and EditSequence come from the fetched invoice and identify which invoice, and
            // which revision of it, is being modified.
            inv.TxnID = editInvoice.TxnID;
            inv.EditSequence = editInvoice.EditSequence;
            inv.BillTo = BillTo.Text != null ? BillTo.Text.ToString() : "";
            inv.CustomerFullName = All ? CustomerList.SelectedItem.ToString() : GetCustomerName(AddCustomer.Text);
            inv.InvNo = InvNo.Text;
            inv.NonTax = NonTax.IsChecked == true;
            inv.REP = REPList.SelectedItem != null ? ((QBSaleReps)REPList.SelectedItem).TxnID : "";
            inv.VIA = VIAList.SelectedItem != null ? VIAList.SelectedItem.ToString() : "";
            inv.SetDate(Date.SelectedDate.Value);
            inv.SetDate(Date.SelectedDate.Value);
            inv.Memo = SessionInfo.Instance.Name;
            inv.Other1 = env.Vin;
            inv.Other2 = env.claim;
            inv.QBOnlineTaxItem = TaxInvList.SelectedItem;

            foreach (var row in IRows.Children)
            {
                if (row is QBInvRow)
                {
                    QBInvRow r = ((QBInvRow)row);
                    double price = GetDouble(r.Price.Text);
                    inv.Rows.Add(new QBInvoiceRow()
                    {
                        ItemRef = r.Items.SelectedItem != null ? r.Items.SelectedItem.ToString() : "",
                        Amount = "",
                        Desc = r.Desc.Text,
                        Quantity = r.Qty.Text,
                        Rate = r.Price.Text.Length > 0 ? price.ToString("F2") : "",
                        STax = r.Tax.SelectedItem != null ? r.Tax.SelectedItem.ToString() : "",
                        TxnID = r.ReadOnly ? r.TxnID : "-1"
                    });
                }
            }

            // Item-less rows of the original invoice are sent after the form's rows, so they stay
            // on the modified invoice.
            foreach (InvoiceRows ir in DescRowslist)
            {
                inv.Rows.Add(ir);
            }

            QBRespTmp r1 = new QBRespTmp();
            r1 = await qb.ModInvoice(inv);

            if (r1.statusCode == 0)
            {
                WMessageBox.Show("Invoice updated " + r1.TxnID);
            }
            else
            {
                WMessageBox.Show("Invoice update failed " + r1.statusMessage);
            }
        }

        /// <summary>
        /// Adds a read-only parts row with price 0 and quantity 1 when no row description contains
        /// "PARTS". When GetItemLikeName finds an item named like "Parts", that index also picks
        /// the row's item and description.
        /// </summary>
        private void CheckPartsRow()
        {
            bool ispart = false;
            foreach (var row in IRows.Children)
            {
                if (row is QBInvRow && ((QBInvRow)row).Desc.Text.ToUpper().Contains("PARTS"))
                {
                    ispart = true;
                    break;
                }
            }

            if (!ispart)
            {
                QBInvRow r = new QBInvRow(true);
                r.Items.ItemsSource = items;
                r.Tax.ItemsSource = taxs;
                int itm = DefaultData.GetItemLikeName("Parts", items);
                if (itm > -1)
                {
                    r.Items.SelectedIndex = DefaultData.GetQBItem(itm, items);
                    r.Desc.Text = QBDataSngl.Instance.GetLine(itm).LDesc;
                    if (r.Tax.Items.Count > 0)
                    {
                        r.Tax.SelectedIndex = 0;
                    }
                }
                r.Price.Text = "0";
                r.Qty.Text = "1";
                IRows.Children.Add(r);
            }
        }

        /// <summary>
        /// Takes out of IRows every row whose tax item contains "NON" and returns them; the rows
        /// are collected first and removed afterwards, because the child collection cannot change
        /// while it is being enumerated.
        /// </summary>
        private List<QBInvRow> LoadNonTax()
        {
            List<QBInvRow> r1 = new List<QBInvRow>();
            foreach (var row in IRows.Children)
            {
                if (row is QBInvRow)
                {
                    QBInvRow r = ((QBInvRow)row);
                    if (r.Tax.SelectedItem != null && r.Tax.SelectedItem.ToString().ToUpper().Contains("NON"))
                    {
                        r1.Add(r);
                    }
                }
            }

            foreach (QBInvRow r in r1)
            {
                IRows.Children.Remove(r);
            }

            return r1;
        }

        private void SetSalesTax()
        {
        }

        /// <summary>
        /// Only rows whose tax item name contains "TAX" are summed; amounts that do not parse count
        /// as zero.
        /// </summary>
        private double GetTaxSumm()
        {
            double res = 0;
            foreach (var row in IRows.Children)
            {
                if (row is QBInvRow)
                {
                    QBInvRow r = ((QBInvRow)row);
                    if (r.Tax.SelectedItem != null && r.Tax.SelectedItem.ToString().ToUpper().Contains("TAX"))
                    {
                        double par = 0;
                        double.TryParse(r.Amnt.Text, out par);
                        res += par;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Returns the price of the last row whose description contains "PARTS", or 0 when there is
        /// none.
        /// </summary>
        private double GetPartAmnt()
        {
            double res = 0;
            foreach (var row in IRows.Children)
            {
                if (row is QBInvRow)
                {
                    QBInvRow r = ((QBInvRow)row);
                    if (r.Desc.Text.ToUpper().Contains("PARTS"))
                    {
                        double par = 0;
                        double.TryParse(r.Price.Text, out par);
                        res = par;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Sets every parts row to the last parts price minus (summ − 5000) and returns the
        /// absolute excess. For example, summ 6000 with parts 3000 sets parts to 2000 and returns
        /// 1000; summ 4000 raises parts to 4000 and also returns 1000.
        /// </summary>
        private double SetTaxParts(double summ)
        {
            double newPart = 0;
            summ = summ - 5000;
            newPart = GetPartAmnt() - summ;
            foreach (var row in IRows.Children)
            {
                if (row is QBInvRow)
                {
                    QBInvRow r = ((QBInvRow)row);
                    if (r.Desc.Text.ToUpper().Contains("PARTS"))
                    {
                        r.Price.Text = newPart.ToString();
                        r.Qty.Text = "1";
                    }
                }
            }

            return Math.Abs(summ);
        }
        #endregion

        /// <summary>
        /// Only unsubscribes the message handler from the connection; the window itself is closed
        /// by the callers.
        /// </summary>
        public void Dispose()
        {
            if (qb != null)
            {
                try
                {
                    qb.sendMessageBox -= SendMessageBox;
                }
                catch
                {
                }
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Replaces all rows with those built from saved totals; the next button rebuilds them
            // from detail lines.
            LoadRowsByTotals();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            LoadRows();
        }

        /// <summary>
        /// Both handlers need a case; unchecking calls CheckTax with untax to put the stored Add
        /// amount back into row 9 before totals are refreshed.
        /// </summary>
        private void CheckOneTax_Checked(object sender, RoutedEventArgs e)
        {
            if (env != null)
            {
                if (CheckOneTax.IsChecked != null)
                    if (CheckOneTax.IsChecked.Value)
                        CheckTax();
                SetTotal(null);
            }
        }

        private void CheckOneTax_Unchecked(object sender, RoutedEventArgs e)
        {
            if (env != null)
            {
                CheckTax(true);
                SetTotal(null);
            }
        }

        /// <summary>
        /// Clicks made before LoadRows has run, or while AddServCost is changing the box itself,
        /// are ignored.
        /// </summary>
        private void SetAddServ_Checked(object sender, RoutedEventArgs e)
        {
            if (isAddServLoaded)
            {
                AddServCost();
            }
        }

        private void SetAddServ_Unchecked(object sender, RoutedEventArgs e)
        {
            if (isAddServLoaded)
            {
                AddServCost(false);
            }
        }

        /// <summary>
        /// Additional-services total read in the case constructor; zero when the parameter is
        /// absent.
        /// </summary>
        decimal AddServ;
        private QBInvRow AddCostRow;
        private QBInvRow AddServRow;

        /// <summary>
        /// Saves the current item and tax choices of the generated rows as company defaults through
        /// SaveQBItems.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            SaveQBItems();
        }
    }
}
