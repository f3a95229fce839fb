/*
 * Lets a user enter, edit and post a vendor parts invoice against a repair case, with the
 * invoice's lines in TABLE beside the case's estimate lines in DetList. Each constructor sets up
 * one starting mode: a blank entry, an invoice loaded by id, a cached draft, an existing invoice,
 * or a form seeded from a case, a picture or one estimate detail. CheckEstRows pairs entered rows
 * with estimate rows by unique sequence, database reference or OEM number, and marks both sides.
 * Save turns the rows into WHPart objects, builds a WHInvoice, checks the number, posts it through
 * DataReader, writes its params and may open follow-up windows for cores, repairs, returns or
 * payroll. Three System.Timers timers fire on pool threads and reach the controls only through the
 * Dispatcher: image loading every 2 s, draft caching every 15 s, and a 5 s debounced
 * duplicate-number check.
 */
using IxroVio.Connection.PartSystems;
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Data.PAYROLL;
using IxroVio.Data.SLACK;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Tools.miniForms;
using IxroVio.Forms.WHouse.miniForms;
using IxroVio.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Timer = System.Timers.Timer;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Логика взаимодействия для AddPartInvoice.xaml
    /// </summary>
    public partial class AddPartInvoice : Window
    {
        /// <summary>
        /// Shared event hub. Every constructor path, including LoadInvById, attaches EventsAction
        /// to RiseAction, and MClose detaches it, so events from other windows reach this form
        /// until then.
        /// </summary>
        public WFEventManager _event = WFEventManager.Instance;
        /// <summary>
        /// Pictures attached to the invoice being entered. AttachInvAnotherPic appends a null slot
        /// that the next OpenInvoicePic fills through SetRoFromPic. Null entries are skipped when
        /// image params are written, but they still use up an image number in Save's repair and
        /// kill copies.
        /// </summary>
        public List<InvoicePic> InvPic = new List<InvoicePic>();

        /// <summary>
        /// True only while uploadFile_Click runs. SearchCase returns before building estimate rows
        /// while it is set.
        /// </summary>
        private bool ScanInvoce = false;

        /// <summary>
        /// Invoice being edited, or null when a blank constructor is used. Its id is copied into
        /// every invoice built by Save and CreateInvoice, so the posted or cached invoice keeps the
        /// same id.
        /// </summary>
        private WHInvoice inv;
        /// <summary>
        /// Case chosen for this invoice. SearchCase replaces it. Save reads the envelope id from
        /// CaseNo.Tag instead, and uses this field only when reopening a window for "save and
        /// next".
        /// </summary>
        private WFItem env = null;
        /// <summary>
        /// Set by the constructors that start from a case. Save(next: true) then opens the next
        /// blank window for the same case instead of an empty one.
        /// </summary>
        private bool next_env = false;
        /// <summary>
        /// Last input control that took focus. SetWord writes into it words that other windows send
        /// through ClickOnWord.
        /// </summary>
        private UIElement UsedControl = null;
        private bool isEdit = false;
        /// <summary>
        /// When true, CheckNum skips the duplicate-number prompt, CheckEmplPay skips the payroll
        /// prompt, and AssignCustomDetail opens only through forceRepLine. Loading an existing
        /// invoice sets it, and the cache and invoice constructors clear it again when the invoice
        /// id is 0.
        /// </summary>
        private bool notCheckInvNo = false;
        /// <summary>
        /// SortErase and SortType drive the detail-list column sort. Clicking a new column resets
        /// to ascending order, and clicking the same column again flips the order.
        /// </summary>
        private bool SortErase = true;
        /// <summary>
        /// Guards addRO_TextChanged, so SearchCase writing addRO.Text itself does not start a
        /// second search.
        /// </summary>
        private bool isSearch = false;
        private int SortType = 0;
        private int selectedVendor = 0;
        /// <summary>
        /// Master list of vendor labels. FltrVendor_TextChanged rebuilds addVendor's items from it,
        /// so a vendor must be added here as well as to the combo to survive filtering.
        /// </summary>
        private List<Label> allVendors = new List<Label>();
        /// <summary>
        /// When true, SearchCase resolves the case and fills its labels, then stops without listing
        /// estimate lines.
        /// </summary>
        private bool notShowDet = false;
        /// <summary>
        /// MyChecked filters pictures to those uploaded by the current user, and MyRoChecked
        /// filters them to the user's own ROs or cases. SetImages applies both together.
        /// </summary>
        private bool MyChecked = false;
        public bool MyRoChecked = false;
        /// <summary>
        /// Re-entrancy flag. A 2 s tick that arrives while InvSetImages is still walking the
        /// picture list returns at once.
        /// </summary>
        private bool isTimerWork = false;
        /// <summary>
        /// When true, rows show a check box, and Save, CreateInvoice and the print handlers skip
        /// rows that are not checked.
        /// </summary>
        public bool MarkRows = false;

        /// <summary>
        /// When set, LoadInvs returns at once, so the picture panel keeps only the invoice's own
        /// images added by loadImage.
        /// </summary>
        public bool isOneImage = false;
        /// <summary>
        /// State of the header check toggle. SetRowCheck pushes it to every entered row.
        /// </summary>
        private bool isChecked = false;
        public bool isManyImage = false;
        public bool ShowAllLine = false;
        /// <summary>
        /// Makes LoadInvs list only pictures whose envelope id or RO number matches env. When env
        /// is null, all pictures are listed.
        /// </summary>
        private bool only_case_pic = false;
        /// <summary>
        /// When set, LoadInvs ends by flipping the "My" picture toggle through SetOnlyMy.
        /// </summary>
        private bool only_my = false;
        /// <summary>
        /// Lets a caller turn off CheckCoreRow, so Save never offers to create a core invoice.
        /// </summary>
        public bool notCreateCoreReturn = false;

        /// <summary>
        /// DateTime.MinValue means not set. Only a later value is written as the INV_CUR_DATE
        /// param, and the invoice constructors restore it from that param.
        /// </summary>
        public DateTime cur_inv_date = DateTime.MinValue;

        /// <summary>
        /// RO numbers and envelope ids of the current user, refreshed on each LoadInvs and used by
        /// SetImages for the RO filter.
        /// </summary>
        private List<string> my_ros = new List<string>();
        private List<long> my_env_ids = new List<long>();

        /// <summary>
        /// Envelope id of the last invoice Save posted. SaveParams raises UpdateCase for it when it
        /// is above 0.
        /// </summary>
        private long envelope_id = 0;
        private DetailItem det = null;
        /// <summary>
        /// Warehouse material this invoice was opened for. Its CRG_NET value seeds the row's NET,
        /// and it is stored as JSON in the WHPARITEM param and saved again by SaveParams.
        /// </summary>
        private WHMaterialItem whpart = null;
        /// <summary>
        /// Every 2 s this timer loads the images of the picture controls in InvList.
        /// </summary>
        private Timer timer = new Timer();
        /// <summary>
        /// Every 15 s this timer stores a draft of the form through SaveInvCache.
        /// </summary>
        private Timer saving_timer = new Timer();
        /// <summary>
        /// Debounce timer for the duplicate invoice-number lookup. ProcessCheckInv restarts it on
        /// each keystroke.
        /// </summary>
        private Timer check_timer = new Timer();
        /// <summary>
        /// Link menu shown on an estimate row. LinkDetailRow builds a new one each time, so it
        /// always lists the current entered rows.
        /// </summary>
        private InvoiceDetailRowContext LinkContextMenu = new InvoiceDetailRowContext();

        /// <summary>
        /// Draft cache entry that belongs to this window. SaveInvCache reuses the same object on
        /// every tick, and a successful Save or a title-bar close deletes it.
        /// </summary>
        private WHCacheInvoice cacheInvoice = null;
        /// <summary>
        /// Row in the caller's list that opened this window. It is removed from its parent after a
        /// successful save.
        /// </summary>
        public WHInvoiceRow ParrentRow = null;

        public List<Label> vendors = new List<Label>();

        /// <summary>
        /// Last detail filter chosen. FilterDetails applies it again when the search text is
        /// cleared.
        /// </summary>
        private DetailFilter gDetFilter = DetailFilter.ALL;

        /// <summary>
        /// Type 2 switches the form to warehouse-material rows: SetInvType hides the RO and case
        /// fields, AddWHMaterialRows fills DetList, and CheckRows accepts every row.
        /// </summary>
        public int invoice_type = 0;

        /// <summary>
        /// Blank-entry constructor, optionally limited to the user's own pictures.
        /// </summary>
        public AddPartInvoice(bool only_my = false)
        {
            InitializeComponent();
            this.only_my = only_my;

            SetVendors();
            _event.RiseAction += EventsAction;

            addDate.SelectedDate = DateTime.Now;
            addInvDate.SelectedDate = DateTime.Now;

            // The image timer is set up but left stopped. LoadInvs starts it once the picture
            // panel is filled, so images are not requested for an empty list.
            timer.Interval = 2000;
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;
            timer.Stop();
            check_timer.Elapsed += CheckTimerTick;

            // LoadInvs is async void and is not awaited, so the picture panel fills after the
            // constructor has returned.
            LoadInvs();

            SetUsers();
            StartSavintTimer();
        }

        /// <summary>
        /// Blank-entry constructor for a given invoice type. SetInvType runs first so the fields
        /// for type 2 are hidden before its material rows load.
        /// </summary>
        public AddPartInvoice(int _inv_type, bool only_my = false)
        {
            InitializeComponent();
            invoice_type = _inv_type;
            this.only_my = only_my;

            SetVendors();
            _event.RiseAction += EventsAction;

            addDate.SelectedDate = DateTime.Now;
            addInvDate.SelectedDate = DateTime.Now;

            timer.Interval = 2000;
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;
            timer.Stop();
            check_timer.Elapsed += CheckTimerTick;

            SetInvType();

            if (invoice_type == 2)
            {
                AddWHMaterialRows();
            }

            LoadInvs();

            SetUsers();
            StartSavintTimer();
        }

        /// <summary>
        /// Attaches SavingTimerTick and starts the 15 s draft timer. Every constructor path calls
        /// it once.
        /// </summary>
        private void StartSavintTimer()
        {
            saving_timer.Elapsed += SavingTimerTick;
            saving_timer.Interval = 15000;
            saving_timer.Enabled = true;
            saving_timer.Start();
        }

        /// <summary>
        /// Elapsed runs on a pool thread. SaveInvCache reads controls through CreateInvoice, so the
        /// call is queued to the UI thread.
        /// </summary>
        private void SavingTimerTick(object sender, ElapsedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SaveInvCache();
            }));
        }

        /// <summary>
        /// Rebuilds the employee picker. Item 0 is "No employee" with Tag 0, and disabled users are
        /// listed with a different text color. The entry whose user_id equals uid is selected, and
        /// if none matches, index 0 is used. For example, SetUsers(0) ends on "No employee" unless
        /// a user has id 0.
        /// </summary>
        private void SetUsers(int uid = 0)
        {
            addEmployee.Items.Clear();
            Label no_employee = new Label()
            {
                Tag = 0,
                Content = "No employee",
                Foreground = "#FFF".ToBrushColor()
            };
            addEmployee.Items.Add(no_employee);

            foreach (Persons usr in DefaultData.Instance.GetUsers(false))
            {
                Label empl = new Label()
                {
                    Tag = usr.user_id,
                    Content = usr.name,
                    Foreground = (usr.disabled) ? "#FF7A7A7A".ToBrushColor() : "#FFF".ToBrushColor()
                };
                addEmployee.Items.Add(empl);
                if (uid == usr.user_id)
                {
                    addEmployee.SelectedItem = empl;
                }
            }
            if (addEmployee.SelectedItem == null)
            {
                if (addEmployee.Items.Count > 0)
                {
                    addEmployee.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Handles a ClickOnWord event by writing the word into the focused control on the UI
        /// thread. A TextBox gets its selection replaced or the word appended, a DatePicker gets
        /// the parsed date or today, and a ComboBox gets the last item whose ToString text contains
        /// the word. With no control chosen, the user is asked to pick a field. Exceptions are
        /// ignored.
        /// </summary>
        private void SetWord(string v)
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (UsedControl != null)
                    {
                        if (UsedControl is TextBox)
                        {
                            TextBox nb = ((TextBox)UsedControl);
                            if (nb.SelectedText.Length > 0)
                            {
                                nb.SelectedText = v;
                            }
                            else
                            {
                                nb.Text += v;
                            }
                        }
                        if (UsedControl is DatePicker)
                        {
                            ((DatePicker)UsedControl).SelectedDate = (DateTime.TryParse(v, out DateTime dv)) ? dv : DateTime.Today;
                        }
                        if (UsedControl is ComboBox)
                        {
                            foreach (object i in ((ComboBox)UsedControl).Items)
                            {
                                if (i.ToString().Trim().ToUpper().Contains(v.Trim().ToUpper()))
                                {
                                    ((ComboBox)UsedControl).SelectedItem = i;
                                }
                            }
                        }
                    }
                    else
                    {
                        WMessageBox.Show("Choose the field to input: " + v, true, false, false);
                    }
                }));
            }
            catch
            {
            }
        }
        /// <summary>
        /// Type 2 only: hides the RO, case and vendor-system inputs and collapses the repair, kill
        /// and "save and next" buttons. Other types keep the XAML layout.
        /// </summary>
        public void SetInvType()
        {
            if (invoice_type == 2)
            {
                addRO.Visibility = Visibility.Hidden;
                addROlabel.Visibility = Visibility.Hidden;
                CaseNo.Visibility = Visibility.Hidden;
                CaseNoBt.Visibility = Visibility.Hidden;
                SysList.Visibility = Visibility.Hidden;
                SysListlabel.Visibility = Visibility.Hidden;
                LoadFromBtn.Visibility = Visibility.Hidden;

                CaseRoBlock.Visibility = Visibility.Collapsed;
                SaveKillBtn.Visibility = Visibility.Collapsed;
                SaveNextBtn.Visibility = Visibility.Collapsed;
                SaveRepairBtn.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// All set-up work is in LoadInvById, which is async void, so the fields are filled after
        /// this constructor returns.
        /// </summary>
        public AddPartInvoice(long inv_id, bool _notShowDet = false, bool _markRows = false)
        {
            InitializeComponent();
            LoadInvById(inv_id, _notShowDet, _markRows);
        }

        /// <summary>
        /// Loads one invoice from the server and puts the window into edit mode. Edit mode sets
        /// isOneImage, so LoadInvs is never used and loadImage supplies the pictures. The loader
        /// overlay stays up until the form is filled.
        /// </summary>
        public async void LoadInvById(long inv_id, bool _notShowDet = false, bool _markRows = false)
        {
            SetLoader(1);
            notCheckInvNo = true;
            WHInvoice xinv = await DataReader.ReadOneInvoice(inv_id);
            // When the linked case is not in DefaultData's cache, it is fetched with its extra
            // items and stored there, so later lookups by envelope id find it.
            if (xinv.envelope_id > 0 && !DefaultData.Instance.IsEnvExist(xinv.envelope_id))
            {
                List<WFItem> items = await DataReader.ReadOneItem(xinv.envelope_id);
                if (items.Count > 0)
                {
                    WFItem xenv = items[0];
                    await DataReader.ReadAddItems(xenv.Envelope_id);
                    DefaultData.Instance.SetOneItem(xenv);
                }
            }
            DelBtn.Visibility = Visibility.Visible;
            inv = xinv;
            invoice_type = inv.type;
            isEdit = true;
            isOneImage = true;
            MarkRows = _markRows;
            notShowDet = _notShowDet;

            SetVendors(true);
            _event.RiseAction += EventsAction;

            addInvDate.SelectedDate = inv.date_invoice;

            addDate.SelectedDate = inv.date_shipped;
            
            SetInvType();
            LoadEdit();
            loadImage(inv);
            LabelListInv.Content = "Image";
            SaveNextBtn.Visibility = Visibility.Collapsed;
            SaveRepairBtn.Visibility = Visibility.Visible;

            refreshBtn.Visibility = Visibility.Collapsed;
            OnlyMyBtn.Visibility = Visibility.Collapsed;
            SaveKillBtn.Visibility = Visibility.Collapsed;

            // The kill button shows for every status except 6.
            if (inv.GetStatus() != 6)
            {
                SaveKillBtn.Visibility = Visibility.Visible;
            }

            CheckGrid.Visibility = (MarkRows) ? Visibility.Visible : Visibility.Collapsed;
            SetUsers(inv.GetIntPar("user_pay"));
            SetLoader(0);

            // The image timer starts here because LoadInvs, which would start it, is not called in
            // edit mode.
            timer.Interval = 2000;
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;
            timer.Start();
            check_timer.Elapsed += CheckTimerTick;
            StartSavintTimer();
        }
        /// <summary>
        /// Replaces the form's contents with a cached draft chosen in InvCacheWindow. TABLE and
        /// InvList are cleared first so rows and pictures are not doubled. cacheInvoice keeps the
        /// entry, so a later successful save deletes it.
        /// </summary>
        public void LoadFromCache(WHCacheInvoice invx)
        {
            cacheInvoice = invx;
            TABLE.Children.Clear();
            InvList.Children.Clear();
            inv = invx.invoice;
            LoadEdit();
            loadImage(inv);

            addInvDate.SelectedDate = inv.date_invoice;
            addDate.SelectedDate = inv.date_shipped;

            if (inv.GetStatus() != 6)
            {
                SaveKillBtn.Visibility = Visibility.Visible;
            }
            // Status 7 hides the LIST column header. LoadEdit hides each row's LIST field for the
            // same status.
            if (inv.GetStatus() == 7)
            {
                ListHdr.Visibility = Visibility.Hidden;
            }

            CheckGrid.Visibility = (MarkRows) ? Visibility.Visible : Visibility.Collapsed;
            SetUsers(inv.GetIntPar("user_pay"));
            if (inv.GetDateTimeParam(InvoiceParamsName.INV_CUR_DATE, out DateTime ucur_date))
            {
                cur_inv_date = ucur_date;
            }
            SaveNextBtn.Visibility = Visibility.Collapsed;
            SaveRepairBtn.Visibility = Visibility.Visible;

            refreshBtn.Visibility = Visibility.Collapsed;
            OnlyMyBtn.Visibility = Visibility.Collapsed;
            SaveKillBtn.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Opens a cached draft. inv is set before InitializeComponent, so any handlers XAML raises
        /// during load already see it.
        /// </summary>
        public AddPartInvoice(WHCacheInvoice invc, bool _notShowDet = false, bool _markRows = false, bool ret = false)
        {
            inv = invc.invoice;

            InitializeComponent();
            isEdit = true;
            isOneImage = true;
            MarkRows = _markRows;
            notShowDet = _notShowDet;

            SetVendors(true);
            _event.RiseAction += EventsAction;

            addInvDate.SelectedDate = inv.date_invoice;

            addDate.SelectedDate = inv.date_shipped;
            LoadEdit(ret);
            loadImage(inv);

            LabelListInv.Content = "Image";
            SaveNextBtn.Visibility = Visibility.Collapsed;
            SaveRepairBtn.Visibility = Visibility.Visible;

            refreshBtn.Visibility = Visibility.Collapsed;
            OnlyMyBtn.Visibility = Visibility.Collapsed;
            SaveKillBtn.Visibility = Visibility.Collapsed;

            if (inv.GetStatus() != 6)
            {
                SaveKillBtn.Visibility = Visibility.Visible;
            }
            if (inv.GetStatus() == 7)
            {
                ListHdr.Visibility = Visibility.Hidden;
            }

            CheckGrid.Visibility = (MarkRows) ? Visibility.Visible : Visibility.Collapsed;
            SetUsers(inv.GetIntPar("user_pay"));
            // Saved invoices skip duplicate checking and payroll prompts. A draft with id 0 keeps
            // both, and its freight is reset to 0 unless its status is 5.
            notCheckInvNo = true;
            if (inv.id == 0)
            {
                notCheckInvNo = false;
                if (inv.GetStatus() != 5)
                {
                    inv.freight = 0;
                }
            }
            if (inv.GetDateTimeParam(InvoiceParamsName.INV_CUR_DATE, out DateTime ucur_date))
            {
                cur_inv_date = ucur_date;
            }

            timer.Interval = 2000;
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;
            timer.Start();
            check_timer.Elapsed += CheckTimerTick;
            StartSavintTimer();
        }

        /// <summary>
        /// Opens an existing invoice object. Save also uses it to show the repair and kill copies
        /// it builds.
        /// </summary>
        public AddPartInvoice(WHInvoice inv, bool _notShowDet = false, bool _markRows = false, bool ret = false)
        {
            this.inv = inv;
            invoice_type = inv.type;

            InitializeComponent();
            isEdit = true;
            isOneImage = true;
            MarkRows = _markRows;
            notShowDet = _notShowDet;

            SetVendors(true);
            _event.RiseAction += EventsAction;

            addInvDate.SelectedDate = inv.date_invoice;

            addDate.SelectedDate = inv.date_shipped;
            SetInvType();
            LoadEdit(ret);
            loadImage(inv);
            DelBtn.Visibility = Visibility.Visible;

            LabelListInv.Content = "Image";
            SaveNextBtn.Visibility = Visibility.Collapsed;
            SaveRepairBtn.Visibility = Visibility.Visible;

            refreshBtn.Visibility = Visibility.Collapsed;
            OnlyMyBtn.Visibility = Visibility.Collapsed;
            SaveKillBtn.Visibility = Visibility.Collapsed;

            if (inv.GetStatus() != 6)
            {
                SaveKillBtn.Visibility = Visibility.Visible;
            }
            if (inv.GetStatus() == 7)
            {
                ListHdr.Visibility = Visibility.Hidden;
            }

            CheckGrid.Visibility = (MarkRows) ? Visibility.Visible : Visibility.Collapsed;
            SetUsers(inv.GetIntPar("user_pay"));
            notCheckInvNo = true;
            // An id of 0 turns number checking back on, and unless the status is 5 the copied
            // freight is cleared.
            if (inv.id == 0)
            {
                notCheckInvNo = false;
                if (inv.GetStatus() != 5)
                {
                    inv.freight = 0;
                }
            }
            if (inv.GetDateTimeParam(InvoiceParamsName.INV_CUR_DATE, out DateTime ucur_date))
            {
                cur_inv_date = ucur_date;
            }

            timer.Interval = 2000;
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;
            timer.Start();
            check_timer.Elapsed += CheckTimerTick;
            StartSavintTimer();
        }
        /// <summary>
        /// Adds a picture control to InvList for each invoice param whose name contains "image" and
        /// whose value has at least 3 characters. The controls are created empty, and the image
        /// timer later calls SetImage on each one.
        /// </summary>
        private async void loadImage(WHInvoice inv)
        {
            List<WHInvoiceParam> pics = inv.Params.Where(i => i.param.Contains("image")).ToList();
            foreach (var item in pics)
            {
                if (item != null && item.value.Length >= 3)
                {
                    await Dispatcher.BeginInvoke(new Action(() =>
                    {
                        FileItemPic img = new FileItemPic(item.value);
                        InvList.Children.Add(img);
                        LabelListInv.Content = "Image";
                    }), null);
                }
            }
        }

        /// <summary>
        /// Opens a blank invoice for a given case. only_inv sets only_case_pic, so LoadInvs then
        /// lists just that case's pictures.
        /// </summary>
        public AddPartInvoice(WFItem env, bool only_inv = false)
        {
            InitializeComponent();
            this.env = env;
            next_env = true;
            isEdit = true;

            addRO.Text = env.env_no;
            CaseNo.Text = env.GetYMMShort();
            EstimName.Text = env.est_name + " " + env.claim;
            CaseNo.Tag = env;
            SetVendors();
            _event.RiseAction += EventsAction;

            addDate.SelectedDate = DateTime.Now;
            addInvDate.SelectedDate = DateTime.Now;
            only_case_pic = only_inv;
            SetUsers();
            LoadInvs();

            timer.Interval = 2000;
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;
            timer.Start();
            check_timer.Elapsed += CheckTimerTick;
            StartSavintTimer();
        }
        /// <summary>
        /// Opens a blank invoice for a case with one picture already attached. The copy of the
        /// picture runs on a background task that is not awaited. The picture goes into InvPic with
        /// status 2, and SetRoFromPic shows it and fills the RO, because inv is null here.
        /// </summary>
        public AddPartInvoice(WFItem env, string add_pic)
        {
            InitializeComponent();
            this.env = env;
            next_env = true;
            isEdit = true;
            Task.Run(() =>
            {
                DataReader.CopyInvPicFromCase(env.Envelope_id, add_pic);
            });
            addRO.Text = env.env_no;
            CaseNo.Text = env.GetYMMShort();
            EstimName.Text = env.est_name + " " + env.claim;
            CaseNo.Tag = env;
            SetVendors();
            _event.RiseAction += EventsAction;

            addDate.SelectedDate = DateTime.Now;
            addInvDate.SelectedDate = DateTime.Now;
            SetUsers();

            InvPic.Add(new InvoicePic()
            {
                envelope_id = env.Envelope_id,
                image = add_pic,
                ro_num = env.env_no,
                status = 2
            });
            SetRoFromPic(InvPic[0]);

            timer.Interval = 2000;
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;
            timer.Start();
            check_timer.Elapsed += CheckTimerTick;
            StartSavintTimer();
        }
        /// <summary>
        /// Opens an invoice seeded with one estimate detail, for example when buying a warehouse
        /// part. The row's NET comes from whpart's CRG_NET value and stays 0 when whpart is null.
        /// This path neither loads pictures nor starts the image timer.
        /// </summary>
        public AddPartInvoice(WFItem env, DetailItem det, WHMaterialItem whpart = null)
        {
            InitializeComponent();
            this.env = env;
            this.det = det;
            this.whpart = whpart;
            if (this.inv == null)
                this.inv = new WHInvoice();
            this.inv.vendor_id = 0;
            addRO.Text = env.env_no;
            CaseNo.Text = env.GetYMMShort();
            EstimName.Text = env.est_name + " " + env.claim;
            CaseNo.Tag = env;
            SetVendors();
            _event.RiseAction += EventsAction;

            addDate.SelectedDate = DateTime.Now;
            addInvDate.SelectedDate = DateTime.Now;
            SaveNextBtn.Visibility = Visibility.Collapsed;
            only_case_pic = true;
            SetUsers();

            decimal net = 0;

            if (whpart != null)
            {
                whpart.GetDecimalData(WHMaterialItemVars.CRG_NET, out net);
            }

            if (det != null)
            {
                AddPartInvoiceRow xrow = new AddPartInvoiceRow(det, true);
                xrow.Check.Visibility = (MarkRows) ? Visibility.Visible : Visibility.Collapsed;
                xrow.NET.Text = net.ToString("F2");
                // COUNT_TextChanged is invoked directly after NET is set, so the row's own change
                // handling runs with the new price.
                xrow.COUNT_TextChanged(null, null);
                xrow.setFocus += ControllGotFocus;
                xrow.setListAmnt += SetListAmnt;
                TABLE.Children.Add(xrow);
                CheckEstRows();
            }

            check_timer.Elapsed += CheckTimerTick;
            StartSavintTimer();
        }
        /// <summary>
        /// Fills the header fields and one row per invoice item from inv. With ret set, every row
        /// shows its check box and the check column is visible no matter what MarkRows is. The
        /// employee picker and payroll button show only when the who_pay param is 4. SetTotal runs
        /// after UpdateLayout.
        /// </summary>
        void LoadEdit(bool ret = false)
        {
            addInvNo.Text = inv.inv_no;
            addRO.Text = inv.ro_num;

            int stat = inv.GetStatus();

            // Statuses 5 and 6 swap the "new" status choices for the return ones, and status 7
            // shows the repair-credit choice and the repair-line save button.
            if (stat == 5 || stat == 6)
            {
                StatNew.Visibility = Visibility.Collapsed;
                StatRet.Visibility = Visibility.Visible;
                StatReturned.Visibility = Visibility.Visible;
            }
            if (stat == 7)
            {
                StatNew.Visibility = Visibility.Collapsed;
                StatRepCred.Visibility = Visibility.Visible;
                SaveAndrepLine.Visibility = Visibility.Visible;
            }
            SetCombo(addStatus, inv.GetIntPar("f_status"));
            SetCombo(addWPay, inv.GetIntPar("who_pay"));
            SetCombo(addReason, inv.GetStringPar(InvoiceParamsName.REASON));
            if (inv.freight != 0)
            {
                FrghtStackPanel.Visibility = Visibility.Visible;
            }
            addFrgh.Text = inv.freight.ToString("F2");
            addNote.Text = inv.GetStringPar(InvoiceParamsName.NOTES);
            // Tax is stored as a string param. A missing or unparsable value shows as 0.00.
            double.TryParse(inv.GetStringPar(InvoiceParamsName.INV_TAX), out double tax);
            addInvTax.Text = tax.ToString("F2");

            foreach (WHInvoiceItem W in inv.Items)
            {
                AddPartInvoiceRow xrow = new AddPartInvoiceRow(W, TABLE.Children.Count, inv.envelope_id);
                if (!ret)
                {
                    xrow.Check.Visibility = Visibility.Collapsed;
                    CheckGrid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    xrow.Check.Visibility = (MarkRows) ? Visibility.Visible : Visibility.Visible;
                    DetHeader.Visibility = Visibility.Visible;
                    CheckGrid.Visibility = Visibility.Visible;
                    CheckLines.Visibility = Visibility.Visible;
                }
                if (stat == 7)
                {
                    xrow.LIST.Visibility = Visibility.Hidden;
                }
                xrow.SetCheck(MarkRows);
                xrow.setFocus += ControllGotFocus;
                xrow.setListAmnt += SetListAmnt;
                TABLE.Children.Add(xrow);
            }
            addEmployee.Visibility = (inv.GetIntPar("who_pay") == 4) ? Visibility.Visible : Visibility.Collapsed;
            AddPayroll.Visibility = (addEmployee.Visibility == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
            this.UpdateLayout();

            SetTotal();
        }
        /// <summary>
        /// Selects the first Label item whose Tag text equals val. A null Tag throws, and the
        /// exception is ignored, leaving the selection as it was.
        /// </summary>
        private void SetCombo(ComboBox com, string val)
        {
            try
            {
                foreach (object O in com.Items)
                {
                    if (O is Label)
                    {
                        if (val == ((Label)O).Tag.ToString())
                        {
                            com.SelectedItem = O;
                            break;
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Integer variant: each Tag is parsed, and unparsable Tags count as 0. So id 0 selects the
        /// first item with Tag 0 or with a non-numeric Tag.
        /// </summary>
        private void SetCombo(ComboBox com, int id)
        {
            try
            {
                foreach (object O in com.Items)
                {
                    if (O is Label)
                    {
                        int.TryParse(((Label)O).Tag.ToString(), out int xid);
                        if (id == xid)
                        {
                            com.SelectedItem = O;
                            break;
                        }
                    }
                }
            }
            catch { }
        }
        void CloseEvent()
        {
            Close();
        }
        /// <summary>
        /// Detaches the event handler, disposes the image and draft timers, optionally deletes this
        /// window's draft from the cache, and closes the window.
        /// </summary>
        public void MClose(bool delcache = false)
        {
            _event.RiseAction -= EventsAction;
            timer.Dispose();
            saving_timer.Dispose();
            if (delcache)
            {
                InvoiceCacheBroker.DeleteCacheItem(cacheInvoice);
            }
            Close();
        }
        /// <summary>
        /// Title-bar buttons are Grids whose Tag is 1, 2 or 3. Tag 1 closes and deletes the draft,
        /// Tag 2 toggles maximized, and Tag 3 toggles minimized. Any other sender or Tag gives 0
        /// and does nothing.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int type = (sender is Grid)
                    ? int.TryParse(((Grid)sender).Tag.ToString(), out int x)
                        ? x
                        : 0
                    : 0;

                switch (type)
                {
                    case 1:

                        MClose(true);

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
                }
            }
            catch { }
        }
        /// <summary>
        /// A left double-click toggles maximized. Every left press then starts DragMove, so the
        /// header bar drags the window.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (e.ClickCount == 2)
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
            }
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }
        /// <summary>
        /// Fills the vendor-system list (all values except NONE) and the vendor combo. Each combo
        /// starts with a "No Vendor" entry, which Save refuses, followed by the fetched vendors in
        /// name order, added one at a time on the UI thread. With v set, the entry matching
        /// inv.vendor_id is selected. Constructors call it without awaiting, so the combo fills
        /// after the window opens.
        /// </summary>
        private async void SetVendors(bool v = false)
        {
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (LoadPartSysVendor sys in Enum.GetValues(typeof(LoadPartSysVendor)))
                    if (sys != LoadPartSysVendor.NONE)
                        SysList.Items.Add(new Label() { Content = sys.ToString(), Foreground = "#FFF".ToBrush(), Tag = sys });
                addVendor.Items.Add(new Label()
                {
                    Content = "No Vendor",
                    Foreground = "#FFF".ToBrush(),
                    Tag = new SubletVendorItem(),
                });
                allVendors.Add(new Label()
                {
                    Content = "No Vendor",
                    Foreground = "#FFF".ToBrush(),
                    Tag = new SubletVendorItem(),
                });
            }));
            addVendor.SelectedIndex = 0;
            await DataReader.GetSubletVendors();
            List<SubletVendorItem> vendors = SubletVendor.Instance.all_vendor_list.OrderBy(i => i.name).ToList();
            foreach (SubletVendorItem sww in vendors)
            {
                await Dispatcher.BeginInvoke(new Action(() =>
                {
                    addVendor.Items.Add(new Label()
                    {
                        Content = sww.name,
                        Foreground = "#FFF".ToBrush(),
                        Tag = sww
                    });
                    allVendors.Add(new Label()
                    {
                        Content = sww.name,
                        Foreground = "#FFF".ToBrush(),
                        Tag = sww
                    });
                }));

            }
            if (v)
            {
                foreach (object O in addVendor.Items)
                {
                    if (O is Label && ((Label)O).Tag is SubletVendorItem && ((SubletVendorItem)((Label)O).Tag).vendor_id == inv.vendor_id)
                    {
                        addVendor.SelectedItem = O;
                        selectedVendor = addVendor.SelectedIndex;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Row rules for non-material invoices. A row with amount 0 fails unless its ItemType is 1.
        /// Core rows skip the price check, and status 7 skips it for all rows. Otherwise NET above
        /// LIST fails. For example, NET 120 with LIST 100 shows "NET &gt; LIST" and blocks saving.
        /// </summary>
        private bool CheckRows()
        {
            if (this.invoice_type == 2)
            {
                return true;
            }
            int stat = addStatus.SelectedItem.GetIntTag();
            foreach (object row in TABLE.Children)
            {
                if (row is AddPartInvoiceRow)
                {
                    AddPartInvoiceRow xrow = (AddPartInvoiceRow)row;
                    if (xrow.GetAmnt() == 0 && xrow.ItemType != 1)
                    {
                        WMessageBox.Show(xrow.Desc.Text + " Amount is 0", false, false, false);
                        return false;
                    }
                    if (xrow.IsCore.IsChecked == true)
                    {
                        continue;
                    }
                    if (stat != 7)
                        if (xrow.GetNet() > xrow.GetList())
                        {
                            WMessageBox.Show(xrow.Desc.Text + " NET > LIST", false, false, false);
                            return false;
                        }
                }
            }
            return true;
        }
        /// <summary>
        ///  Checks if invoice is full
        /// </summary>
        /// <returns></returns>
        private bool Check()
        {
            // The number is checked first, then the vendor, then the rows, and the first failure
            // shows its message. "No Vendor" passes here because it is a real selection, and Save
            // rejects it later.
            if (this.addInvNo.Text.Trim().Length == 0)
            {
                WMessageBox.Show("Please enter invoice number", false, false, false);
                return false;
            }
            if (addVendor.SelectedItem == null)
            {
                WMessageBox.Show("Please choose the vendor", false, false, false);
                return false;
            }

            if (!CheckRows())
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Adds an empty entry row, a material row for type 2, wired to the focus and amount
        /// handlers like every editable row.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var row = new AddPartInvoiceRow();
            if (invoice_type == 2)
            {
                row = new AddPartInvoiceRow(new WHMaterialItem());
            }
            else
            {
                row = new AddPartInvoiceRow();
            }
            row.Check.Visibility = (MarkRows) ? Visibility.Visible : Visibility.Collapsed;
            row.setFocus += ControllGotFocus;
            row.setListAmnt += SetListAmnt;
            TABLE.Children.Add(row);
        }
        /// <summary>
        /// Rows raise setListAmnt when their amounts change, so the estimate pairing and totals are
        /// recomputed.
        /// </summary>
        private void SetListAmnt()
        {
            CheckEstRows();
        }
        /// <summary>
        /// The status text chooses the return path of Save. Save is not awaited, so SetLoader(0)
        /// runs as soon as Save first awaits, not when posting ends.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            SetLoader(1);
            if (addStatus.Text == "Return (Waiting for pick up)")
            {
                Save(false, false, false, true);
            }
            else
            {
                Save();
            }
            SetLoader(0);
        }
        /// <summary>
        /// Typing an RO starts a case lookup unless SearchCase itself is writing the field.
        /// </summary>
        private void addRO_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isSearch)
                return;
            SearchCase();
        }
        /// <summary>
        /// Lists the warehouse materials not flagged IS_PART as rows in DetList, each added on the
        /// UI thread. The header and filter show only when at least one row was added.
        /// </summary>
        private async void AddWHMaterialRows()
        {
            foreach (WHMaterialItem wi in await DataReader.GetWHMaterials(true))
            {
                wi.GetBoolData(WHMaterialItemVars.IS_PART, out bool is_part);

                if (!is_part)
                {
                    await Dispatcher.BeginInvoke(new Action(() =>
                    {
                        AddPartInvoiceDetRow xrow = new AddPartInvoiceDetRow(wi);
                        xrow.linkButtonClick += LinkDetailRow;
                        DetList.Children.Add(xrow);
                        this.UpdateLayout();
                    }), null);
                }
            }

            await Dispatcher.BeginInvoke(new Action(() =>
            {
                if (DetList.Children.Count > 0)
                {
                    DetHeader.Visibility = Visibility.Visible;
                    DetFilter.Visibility = Visibility.Visible;
                }
                else
                {
                    DetHeader.Visibility = Visibility.Collapsed;
                    DetFilter.Visibility = Visibility.Hidden;
                }
            }));
        }
        /// <summary>
        /// Finds the case, fills the case labels and builds DetList from the case's estimate
        /// details. A positive ed is looked up in the cache, then on the server. Otherwise the RO
        /// text is matched in the cache only, and an empty RO matches nothing. When no case is
        /// found, DetList is left as it was.
        /// </summary>
        private async void SearchCase(long ed = 0)
        {
            isSearch = true;
            string ro = "";
            EstimName.Text = "";
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                ro = addRO.Text.Trim();
            }));
            if (ed > 0)
            {
                env = await Task.Run(() =>
                {
                    List<WFItem> founded = DefaultData.Instance.items.Where(i => i.Envelope_id == ed).ToList();
                    if (founded.Count > 0)
                    {
                        return founded[0];
                    }
                    return new WFItem();
                });
                if (env.Envelope_id <= 0)
                {
                    List<WFItem> items_r = await DataReader.ReadOneItem(ed);

                    if (items_r.Count > 0)
                    {
                        env = items_r[0];
                    }
                }
            }
            else
            {
                env = await Task.Run(() =>
                {
                    List<WFItem> founded = DefaultData.Instance.items.Where(i => i.env_no == ro && ro != "").ToList();
                    if (founded.Count > 0)
                    {
                        return founded[0];
                    }
                    return new WFItem();
                });
            }

            if (env.Envelope_id > 0)
            {
                // The old estimate list is cleared only after a case is found, so a typo in the RO
                // does not wipe the current list.
                DetList.Children.Clear();
                WFEventManager.Event(this, Events.SetEnvelopeInvoice, env.Envelope_id);
                WFEventManager.Event(this, Events.SetROInvoice, ro);

                await Dispatcher.BeginInvoke(new Action(() =>
                {
                    CaseNo.Text = env.GetYMMShort();
                    CaseNo.Tag = env;
                    EstimName.Text = env.est_name + " " + env.claim;
                    addRO.Text = env.env_no;
                }));

                List<WHInvoice> invList;
                List<WHPart> wpartList;
                // Gathers every invoice item already posted for this case, along with the invoices
                // and parts they came from, so each estimate row can show how many units were
                // received.
                var inv_list_parts = DefaultData.Instance.GetPartsInvoiceByEnvelope(env.Envelope_id, out invList, out wpartList);
                List<DetailItem> wList = DefaultData.Instance.GetDetails(env.Envelope_id);

                if (ScanInvoce)
                    return;
                if (notShowDet)
                    return;
                // Details are shown in estimate line order.
                wList.Sort(delegate (DetailItem x, DetailItem y)
                {
                    return x.line_number.CompareTo(y.line_number);
                });
                // ps holds the unique sequences already shown as full part rows.
                List<string> ps = new List<string>();
                foreach (var x in wList)
                {
                    List<WHInvoiceItem> outPartList = new List<WHInvoiceItem>();
                    int rec_count = GetCountReceived(x, inv_list_parts, out outPartList);
                    // Part lines are those whose part_type contains "PA", or whose description
                    // contains "TOW", but not types PAS or PAE. The first part line of a unique
                    // sequence with qty above 0 becomes a full row, and repeats, zero-quantity
                    // lines and non-part lines become collapsed non-part rows. For example, two
                    // "PAN" lines with sequence 12 and qty 1 give one full row and one collapsed
                    // row.
                    if ((x.part_type.Contains("PA") || x.part_type.Contains("PAA") || x.line_description.ToUpper().Contains("TOW"))
                        && x.part_type != "PAS" && x.part_type != "PAE")
                    {
                        if (!ps.Contains(x.unique_sequence.ToString()) && x.qty > 0)
                        {

                            ps.Add(x.unique_sequence.ToString());
                            await Dispatcher.BeginInvoke(new Action(() =>
                            {
                                AddPartInvoiceDetRow xrow = new AddPartInvoiceDetRow(x);
                                xrow.linkButtonClick += LinkDetailRow;

                                xrow.SetCountRec(rec_count, outPartList, invList, wpartList);
                                DetList.Children.Add(xrow);
                                this.UpdateLayout();
                            }));
                        }
                        else
                        {
                            await Dispatcher.BeginInvoke(new Action(() =>
                            {
                                AddPartInvoiceDetRow xrow = new AddPartInvoiceDetRow(x);
                                xrow.isNonPartLine = true;
                                xrow.linkButtonClick += LinkDetailRow;
                                xrow.SetColapse(true);
                                xrow.SetCountRec(rec_count, outPartList, invList, null);
                                DetList.Children.Add(xrow);
                                this.UpdateLayout();
                            }));
                        }
                    }
                    else
                    {
                        await Dispatcher.BeginInvoke(new Action(() =>
                        {
                            AddPartInvoiceDetRow xrow = new AddPartInvoiceDetRow(x);
                            xrow.isNonPartLine = true;
                            xrow.linkButtonClick += LinkDetailRow;
                            xrow.SetColapse(true);
                            xrow.SetCountRec(rec_count, outPartList, invList, null);
                            DetList.Children.Add(xrow);
                            this.UpdateLayout();
                        }));
                    }
                }
                // The header, filter and FoundRoDetails event appear only when some rows exist,
                // and CheckEstRows then marks rows already entered.
                if (DetList.Children.Count > 0)
                {
                    DetHeader.Visibility = Visibility.Visible;
                    DetFilter.Visibility = Visibility.Visible;

                    WFEventManager.Event(this, Events.FoundRoDetails, wList);

                    await Dispatcher.BeginInvoke(new Action(() => 
                    {
                        CheckEstRows();
                    }));
                }
                else
                {
                    DetHeader.Visibility = Visibility.Collapsed;
                    DetFilter.Visibility = Visibility.Hidden;
                }
            }
            isSearch = false;
        }

        /// <summary>
        /// Builds a new link menu for an estimate row. The menu lists every entered row and is
        /// tagged with the detail's db_reference and unique_sequence. It takes slot 0 of the row's
        /// DetContextMenu, and the popup is told to stay open. Exceptions are ignored.
        /// </summary>
        private void LinkDetailRow(AddPartInvoiceDetRow sender, DetailItem item)
        {
            try
            {
                LinkContextMenu.RemoveFromParent();
                LinkContextMenu = null;
                LinkContextMenu = new InvoiceDetailRowContext();
                foreach (var child in TABLE.Children)
                {
                    if (child is AddPartInvoiceRow)
                    {
                        LinkContextMenu.AddInvoiceRow((AddPartInvoiceRow)child);
                    }
                }
                LinkContextMenu.SetDbRefUniq(item.db_reference, item.unique_sequence);
                if (sender.DetContextMenu.Children.Count > 0)
                {
                    sender.DetContextMenu.Children[0] = LinkContextMenu;
                }
                else
                {
                    sender.DetContextMenu.Children.Add(LinkContextMenu);
                }

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    sender.NamedContextMenu.StaysOpen = true;
                }));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Sums the received quantity of one estimate line. Items match by a positive unique_seq or
        /// a positive db_ref. Only items whose tmp_stat is not 5, whose item_type is 0 and that are
        /// not cores count toward the total, but every matching item goes into the out list. For
        /// example, qty 2 normal plus qty 1 core returns 2 with both in the list.
        /// </summary>
        private int GetCountReceived(DetailItem r, List<WHInvoiceItem> inv_list_parts, out List<WHInvoiceItem> out_inv_list_parts)
        {
            out_inv_list_parts = new List<WHInvoiceItem>();
            int res = 0;
            foreach (WHInvoiceItem i in inv_list_parts)
            {
                if ((i.unique_seq > 0 && i.unique_seq == r.unique_sequence) || (i.db_ref > 0 && i.db_ref == r.db_reference))
                {
                    if (i.tmp_stat != 5 && i.item_type == 0 && i.is_core == 0)
                        res = res + ((i.qty));
                    out_inv_list_parts.Add(i);
                }
            }
            return res;
        }
        /// <summary>
        /// Returns the selected vendor's id, or 0 when nothing is selected or the Tag is not a
        /// SubletVendorItem.
        /// </summary>
        private int GetVendorId()
        {
            try
            {
                if (addVendor.SelectedItem != null && addVendor.SelectedItem is Label)
                {
                    return (((SubletVendorItem)((Label)addVendor.SelectedItem).Tag).vendor_id);
                }
            }
            catch { }
            return 0;
        }
        /// <summary>
        /// Posts a notice only when Slack logging is on, addressed by the current user's
        /// "slack_login" param. f_status 6 maps to message kind 3, 7 maps to 4, and all others map
        /// to 2.
        /// </summary>
        private void SendSlackEvent(WHInvoice inv)
        {
            if (!WFSettings.Instance.SlackLog)
                return;
            DefaultData.Instance.GetUserParam(SessionInfo.Instance.user_id, "slack_login", out string res);
            Dictionary<string, string> mess = new Dictionary<string, string>();
            mess.Add("USER", SessionInfo.Instance.Name);
            mess.Add("RO", inv.ro_num);
            mess.Add("INVNO", inv.inv_no);
            mess.Add("INVTOTAL", inv.total.ToString("F2"));
            int wstat = 2;
            switch (inv.f_status)
            {
                case 6:
                    {
                        wstat = 3;
                        break;
                    }
                case 7:
                    {
                        wstat = 4;
                        break;
                    }
            }
            SlackHandler.SendWFMessage(res, wstat, mess);
        }
        /// <summary>
        /// Posts the form as an invoice and returns true only when the server gives back a positive
        /// id. next opens a fresh window afterwards, repair opens a status-7 copy, kill opens a
        /// status-6 copy with row marks, and ret takes the return branch, which skips m_qty. The
        /// window is hidden while posting and shown again on every failure path.
        /// </summary>
        private async Task<bool> Save(bool next = false, bool repair = false, bool kill = false, bool ret = false)
        {
            bool res = false;
            if (!Check())
                return res;
            try
            {
                // The vendor id comes from the selected Label's Tag. Id 0 ("No Vendor") is refused
                // before anything is hidden.
                SubletVendorItem svendor = (SubletVendorItem)((Label)addVendor.SelectedItem).Tag;
                if (svendor.vendor_id == 0)
                {
                    WMessageBox.Show("You can't post invoice without vendor!", true, true, false);
                    return res;
                }

                List<WHPart> list = new List<WHPart>();
                string invNo = addInvNo.Text.ToDBString();
                string ro = addRO.Text;
                int stat = GetComboBox(addStatus);
                int bw = GetComboBox(addWPay);
                int upay = GetComboBox(addEmployee);
                // The envelope id comes from CaseNo.Tag, which the constructors and SearchCase
                // keep in step with the case on screen.
                long env_id = (CaseNo.Tag != null) ? ((WFItem)CaseNo.Tag).Envelope_id : 0;
                // Tells the picture viewer to close for this case. The failure paths raise
                // OpenInvoicePictur to bring it back.
                WFEventManager.Event(this, Events.CloseInvoicePictur, env_id);
                Hide();
                SaveBtn.Visibility = Visibility.Hidden;
                SaveNextBtn.Visibility = Visibility.Hidden;
                SaveRepairBtn.Visibility = Visibility.Hidden;
                SaveKillBtn.Visibility = Visibility.Hidden;
                bool ppd = false;
                double ttl = 0;
                if (ret)
                {
                    foreach (object row in TABLE.Children)
                    {
                        if (row is AddPartInvoiceRow)
                        {
                            AddPartInvoiceRow xrow = (AddPartInvoiceRow)row;
                            if (MarkRows && !xrow.isChecked)
                                continue;
                            WHPart xpart = new WHPart();
                            xpart.company_id = SessionInfo.Instance.company_id;
                            xpart.vendor_id = svendor.vendor_id;
                            xpart.alt_num = xrow.ALT.Text;
                            xpart.type = 0;
                            xpart.inv_no = addInvNo.Text.ToDBString();
                            xpart.list = xrow.GetList();
                            xpart.net = xrow.GetNet();
                            // Unit price is amount divided by count, and a count of 0 is treated
                            // as 1. For example, amount 90 over count 3 gives 30, and amount 90
                            // with count 0 gives 90.
                            xpart.price = (xrow.GetAmnt() / ((xrow.GetCount() > 0) ? xrow.GetCount() : 1));
                            xpart.envelope_id = env_id;

                            xpart.qty = xrow.GetCount();
                            xpart.oem_number = xrow.OEM.Text.ToDBString();
                            xpart.db_ref = xrow.db_ref;
                            xpart.unique_seq = xrow.unique_seq;
                            xpart.line_description = xrow.Desc.Text.ToDBString();
                            xpart.core_charge = (xrow.IsCore.IsChecked == true) ? 1 : 0;
                            xpart.item_type = xrow.ItemType;
                            // ppd turns true if any included row reports PartRiceDiff. SaveParams
                            // stores it as part_price_difference.
                            if (!ppd)
                            {
                                if (xrow.PartRiceDiff)
                                {
                                    ppd = true;
                                }
                            }
                            // With status index 3, rows whose NET is not positive are left out of
                            // the items, but their amounts still go into ttl.
                            if (addStatus.SelectedIndex == 3)
                            {
                                if (xpart.net > 0)
                                {
                                    list.Add(xpart);
                                }
                            }
                            else
                            {
                                list.Add(xpart);
                            }
                            ttl = ttl + xrow.GetAmnt();
                        }
                    }
                }
                else
                {
                    foreach (object row in TABLE.Children)
                    {
                        if (row is AddPartInvoiceRow)
                        {
                            AddPartInvoiceRow xrow = (AddPartInvoiceRow)row;
                            if (MarkRows && !xrow.isChecked)
                                continue;
                            WHPart xpart = new WHPart();
                            xpart.company_id = SessionInfo.Instance.company_id;
                            xpart.vendor_id = svendor.vendor_id;
                            xpart.alt_num = xrow.ALT.Text;
                            xpart.type = 0;
                            xpart.inv_no = addInvNo.Text.ToDBString();
                            xpart.list = xrow.GetList();
                            xpart.net = xrow.GetNet();
                            xpart.price = (xrow.GetAmnt() / ((xrow.GetCount() > 0) ? xrow.GetCount() : 1));
                            xpart.envelope_id = env_id;
                            xpart.m_qty = xrow.GetDCount();
                            xpart.qty = xrow.GetCount();
                            xpart.oem_number = xrow.OEM.Text.ToDBString();
                            xpart.db_ref = xrow.db_ref;
                            xpart.unique_seq = xrow.unique_seq;
                            xpart.line_description = xrow.Desc.Text.ToDBString();
                            xpart.core_charge = (xrow.IsCore.IsChecked == true) ? 1 : 0;
                            xpart.item_type = xrow.ItemType;
                            if (!ppd)
                            {
                                if (xrow.PartRiceDiff)
                                {
                                    ppd = true;
                                }
                            }
                            if (addStatus.SelectedIndex == 3)
                            {
                                if (xpart.net > 0)
                                {
                                    list.Add(xpart);
                                }
                            }
                            else
                            {
                                list.Add(xpart);
                            }
                            ttl = ttl + xrow.GetAmnt();
                        }
                    }
                }

                // Tax is added to the row total, so parts and total both include tax, and freight
                // is added to total at the next step. For example, rows 100, tax 8 and freight 15
                // give parts 108 and total 123. The double is converted to decimal through its
                // string form, and 0 is used if that parse fails.
                double.TryParse(addInvTax.Text, out double tax);
                ttl = ttl + tax;
                WHInvoice newInv = new WHInvoice()
                {
                    date_invoice = addInvDate.SelectedDate ?? DateTime.Today,
                    date_shipped = addDate.SelectedDate ?? DateTime.Today,
                    ro_num = ro,
                    inv_no = invNo,
                    type = invoice_type,
                    envelope_id = env_id,
                    parts = (decimal.TryParse(ttl.ToString(), out decimal o) ? o : 0),
                    total = (decimal.TryParse(ttl.ToString(), out decimal p) ? p : 0),
                    freight = (decimal.TryParse(addFrgh.Text, out decimal j) ? j : 0),
                    tax = (decimal.TryParse(addInvTax.Text, out decimal l) ? l : 0),
                    restock = (decimal.TryParse(addInvRestock.Text, out decimal rs) ? rs : 0),
                    vendor_id = svendor.vendor_id,
                    is_fixed = 0,
                    f_status = stat,
                    who_pay = bw,
                    Items = Helpers.Helpers.GetInvItemsFromPatrs(list)
                };
                WHInvoice sinv = newInv;
                sinv.total = sinv.total + sinv.freight;
                envelope_id = sinv.envelope_id;
                if (this.inv != null)
                {
                    sinv.id = this.inv.id;
                }
                // The status param is set from the combo as well as f_status.
                sinv.SetStatus(GetComboBox(addStatus));

                // Showing invce number check window
                if (sinv.f_status != 5)
                {
                    if (await CheckNum(sinv))
                    {
                        SaveBtn.Visibility = Visibility.Visible;
                        Show();
                        return res;
                    }
                }

                // Status 5 also skips the warning about a zero total.
                if (sinv.f_status != 5)
                {
                    if (sinv.total == 0)
                    {
                        if (WMessageBox.Show(StringVars.SURE_SAVE_ZEROINV, true, true, "YES", "NO", false) != Data.DialogResult.OK)
                        {
                            Show();
                            return res;
                        }
                    }
                }

                int id = 0;

                // A non-empty staitments list means the invoice date falls in a locked period.
                // Each period is listed as from and to dates with the user's name, the save
                // buttons are restored and nothing is written.
                var sinv_resp = await DataReader.SaveInvoice(sinv, upay, true);
                if (sinv_resp.staitments.Count > 0)
                {
                    string mstr = "";
                    foreach (var xr in sinv_resp.staitments)
                    {
                        mstr = mstr
                            + DateHelper.DateTimeGEtDateFromUnix(xr.date_from.ToString()).ToString("MM/dd/yyyy")
                            + " - " + DateHelper.DateTimeGEtDateFromUnix(xr.date_to.ToString()).ToString("MM/dd/yyyy")
                            + " " + DefaultData.Instance.GetNameOfUser(xr.user_id)
                            +"\r\n"
                            ;
                    }
                    WMessageBox.Show("Invoice date is locked" + "\r\n" + mstr, false, false, true);
                    SaveBtn.Visibility = Visibility.Visible;
                    SaveNextBtn.Visibility = Visibility.Visible;
                    SaveRepairBtn.Visibility = Visibility.Visible;
                    SaveKillBtn.Visibility = Visibility.Visible;
                    this.Visibility = Visibility.Visible;
                    WFEventManager.Event(this, Events.OpenInvoicePictur, sinv.envelope_id);
                    return res;
                }
                id = sinv_resp.inv_id;

                // On success the id is stored on the invoice, the local cache is updated and a
                // Slack notice is sent.
                if (id > 0)
                {
                    res = true;
                    sinv.id = id;
                    DefaultData.Instance.SaveInvoice(sinv);

                    SendSlackEvent(sinv);
                }
                else
                {
                    WMessageBox.Show("Saving invoice faild!", false, false, true);
                    SaveBtn.Visibility = Visibility.Visible;
                    SaveNextBtn.Visibility = Visibility.Visible;
                    SaveRepairBtn.Visibility = Visibility.Visible;
                    SaveKillBtn.Visibility = Visibility.Visible;
                    this.Visibility = Visibility.Visible;
                    WFEventManager.Event(this, Events.OpenInvoicePictur, sinv.envelope_id);
                    return res;
                }


                WFEventManager.Event(this, Events.SaveInvoiceClick, sinv.envelope_id);

                SaveParts(list);
                this.Visibility = Visibility.Hidden;
                if (id > 0)
                {
                    // SaveParams is async void and is not awaited, so params, picture status and
                    // the InvoiceSaved event finish after Save continues.
                    SaveParams(id, ppd);
                }


                // Core rows, found whether or not they are marked, are offered as a separate
                // invoice.
                if (CheckCoreRow(out List<WHPart> parts))
                {
                    CreateCoreInv(sinv, parts);
                }

                if (next)
                {
                    if (next_env && env != null)
                    {
                        AddPartInvoice add = new AddPartInvoice(env, true);
                        add.Show();
                    }
                    else
                    {
                        AddPartInvoice add = new AddPartInvoice();
                        add.Show();
                    }
                }
                // Builds the repair copy. Each item gets SetRepairs, cores are dropped, and images
                // are numbered by position in InvPic, or taken from the original invoice's image
                // params when InvPic is empty. For example, InvPic [a, null, b] gives image_1 = a
                // and image_3 = b. The copy opens in a new window with status 7, with both of its
                // dates taken from this window's shipped date.
                if (repair)
                {
                    WHInvoice repair_inv = new WHInvoice(sinv);
                    foreach (WHInvoiceItem i in repair_inv.Items)
                    {
                        i.SetRepairs();
                    }
                    repair_inv.Items = repair_inv.Items.Where(i => i.is_core == 0).ToList();

                    if (InvPic.Count > 0)
                    {
                        int x = 1;
                        foreach (InvoicePic xx in InvPic)
                        {
                            if (xx != null)
                            {
                                repair_inv.Params.Add(new WHInvoiceParam()
                                {
                                    invoice_id = 0,
                                    param = "image_" + x.ToString(),
                                    value = xx.image
                                });
                            }
                            x++;
                        }
                    }
                    else
                    {
                        if (inv != null)
                        {
                            List<string> pics = inv.GetStringParS("image");
                            int x = 1;
                            foreach (string y in pics)
                            {
                                repair_inv.Params.Add(new WHInvoiceParam()
                                {
                                    invoice_id = 0,
                                    param = "image_" + x.ToString(),
                                    value = y
                                });
                                x++;
                            }
                        }
                    }
                    repair_inv.Params.Add(new WHInvoiceParam()
                    {
                        invoice_id = 0,
                        param = "f_status",
                        value = "7"
                    });
                    repair_inv.f_status = 7;
                    AddPartInvoice rPartInv = new AddPartInvoice(repair_inv);
                    foreach (string y in repair_inv.GetStringParS("image"))
                    {
                        rPartInv.InvPic.Add(new InvoicePic() { image = y });
                    }
                    rPartInv.addDate.SelectedDate = addDate.SelectedDate ?? DateTime.Today;
                    rPartInv.addInvDate.SelectedDate = addDate.SelectedDate ?? DateTime.Today;
                    rPartInv.addWPay.SelectedIndex = 3;
                    rPartInv.addStatus.SelectedIndex = 3;
                    rPartInv.SaveRepairBtn.Visibility = Visibility.Collapsed;
                    rPartInv.SaveKillBtn.Visibility = Visibility.Collapsed;
                    rPartInv.Show();
                }
                // Builds the return copy with freight cleared and status 6. It opens with MarkRows
                // on, so only the rows the user checks are posted.
                if (kill)
                {
                    WHInvoice kill_inv = new WHInvoice(sinv);
                    kill_inv.freight = 0;
                    if (InvPic.Count > 0)
                    {
                        int x = 1;
                        foreach (InvoicePic xx in InvPic)
                        {
                            if (xx != null)
                            {
                                kill_inv.Params.Add(new WHInvoiceParam()
                                {
                                    invoice_id = 0,
                                    param = "image_" + x.ToString(),
                                    value = xx.image
                                });
                            }
                            x++;
                        }
                    }
                    else
                    {
                        if (inv != null)
                        {
                            List<string> pics = inv.GetStringParS("image");
                            int x = 1;
                            foreach (string y in pics)
                            {
                                kill_inv.Params.Add(new WHInvoiceParam()
                                {
                                    invoice_id = 0,
                                    param = "image_" + x.ToString(),
                                    value = y
                                });
                                x++;
                            }
                        }
                    }
                    kill_inv.f_status = 6;
                    kill_inv.SetStatus(6);
                    AddPartInvoice rPartInv = new AddPartInvoice(kill_inv, false, true);
                    foreach (string y in kill_inv.GetStringParS("image"))
                    {
                        rPartInv.InvPic.Add(new InvoicePic() { image = y });
                    }
                    rPartInv.SaveRepairBtn.Visibility = Visibility.Collapsed;
                    rPartInv.SaveKillBtn.Visibility = Visibility.Collapsed;
                    rPartInv.Show();
                }

                // For status index 3, AssignCustomDetail opens when number checking is on, and a
                // second block opens it again when forceRepLine was set by SaveAndrepLine_Click.
                if (addStatus.SelectedIndex == 3)
                {
                    if (!notCheckInvNo)
                    {
                        AssignCustomDetail assign = new AssignCustomDetail(sinv);
                        assign.Show();
                    }
                }
                if (addStatus.SelectedIndex == 3)
                {
                    if (forceRepLine)
                    {
                        AssignCustomDetail assign = new AssignCustomDetail(sinv);
                        assign.Show();
                    }
                }

                // The draft in the cache is dropped after a successful post.
                if (id > 0)
                {
                    InvoiceCacheBroker.DeleteCacheItem(cacheInvoice);

                }
                else
                {
                    SaveInvCache();
                }

                if (id > 0)
                {
                    ParrentRow?.RemoveFromParent();
                }

                // The window closes before the payroll prompt. CheckEmplPay opens its own window,
                // so it still shows afterwards.
                MClose();
                CheckEmplPay(sinv, upay);
            }
            catch (Exception)
            {
                SaveBtn.Visibility = Visibility.Visible;
                Show();
                return res;
            }
            return res;
        }
        /// <summary>
        /// For invoices paid by an employee (who_pay 4), offers a payroll deduction for the
        /// selected user. It is skipped when number checking is off. Hours equal -(total / rate),
        /// or -1 when the rate is 0. For example, total 150 at rate 30 gives hours -5, and the
        /// displayed total is -150.00.
        /// </summary>
        private void CheckEmplPay(WHInvoice invoice, int upay)
        {
            if (notCheckInvNo)
                return;
            if (invoice.who_pay != 4)
            {
                return;
            }
            try
            {
                PayRollItem item = new PayRollItem()
                {
                    envelope_id = invoice.envelope_id,
                    date = invoice.date_invoice,
                    status = 0,
                    comment = "inv: " + invoice.inv_no + " " + invoice.date_invoice.ToString("MM/dd/yyyy"),
                    env_no = invoice.ro_num,
                    type = 0,
                    user_id = upay,
                    vehicle = CaseNo.Text
                };
                double u_rate = DefaultData.Instance.GetRateUser(upay);
                decimal w_rate = (u_rate != 0) ? (invoice.total / Convert.ToDecimal(u_rate)) : 1;
                item.rate = u_rate;
                item.hours = -(Convert.ToDouble(w_rate));
                item.amnt = Convert.ToDouble(invoice.total);
                AddPayRollItemWindow xItem = new AddPayRollItemWindow(item);
                xItem.Comment.Text = item.comment;
                xItem.Total.Content = (item.rate * item.hours).ToString("F2");
                xItem.Show();
            }
            catch { }
        }

        /// <summary>
        /// Stores a snapshot of the form in the draft cache. Any failure skips that tick, for
        /// example when no vendor is selected and the Tag cast throws.
        /// </summary>
        private void SaveInvCache()
        {
            try
            {
                WHInvoice invoice = CreateInvoice();
                if (this.cacheInvoice == null)
                {
                    this.cacheInvoice = new WHCacheInvoice();
                }
                this.cacheInvoice.invoice = invoice;
                InvoiceCacheBroker.SaveItem(this.cacheInvoice);
            }
            catch { }


        }

        /// <summary>
        /// Builds a draft invoice from the form the way Save does, with some differences: total
        /// excludes tax, no type, restock, ppd or m_qty is set, and freight is not added. The
        /// params are status, who_pay, the current-date value, user_pay when who_pay is 4, numbered
        /// images, notes and the material JSON.
        /// </summary>
        private WHInvoice CreateInvoice()
        {
            int stat = GetComboBox(addStatus);
            int bw = GetComboBox(addWPay);
            int upay = GetComboBox(addEmployee);
            SubletVendorItem svendor = (SubletVendorItem)((Label)addVendor.SelectedItem).Tag;
            string invNo = addInvNo.Text.ToDBString();
            string ro = addRO.Text;
            long env_id = (CaseNo.Tag != null) ? ((WFItem)CaseNo.Tag).Envelope_id : 0;
            List<WHPart> list = new List<WHPart>();
            double ttl = 0;
            foreach (object row in TABLE.Children)
            {
                if (row is AddPartInvoiceRow)
                {
                    AddPartInvoiceRow xrow = (AddPartInvoiceRow)row;
                    if (MarkRows && !xrow.isChecked)
                        continue;
                    WHPart xpart = new WHPart();
                    xpart.company_id = SessionInfo.Instance.company_id;
                    xpart.vendor_id = svendor.vendor_id;
                    xpart.alt_num = xrow.ALT.Text;
                    xpart.type = 0;
                    xpart.inv_no = addInvNo.Text.ToDBString();
                    xpart.list = xrow.GetList();
                    xpart.net = xrow.GetNet();
                    xpart.price = (xrow.GetAmnt() / ((xrow.GetCount() > 0) ? xrow.GetCount() : 1));
                    xpart.envelope_id = env_id;
                    xpart.qty = xrow.GetCount();
                    xpart.oem_number = xrow.OEM.Text.ToDBString();
                    xpart.db_ref = xrow.db_ref;
                    xpart.unique_seq = xrow.unique_seq;
                    xpart.line_description = xrow.Desc.Text.ToDBString();
                    xpart.core_charge = (xrow.IsCore.IsChecked == true) ? 1 : 0;
                    xpart.item_type = xrow.ItemType;
                    if (addStatus.SelectedIndex == 3)
                    {
                        if (xpart.net > 0)
                        {
                            list.Add(xpart);
                        }
                    }
                    else
                    {
                        list.Add(xpart);
                    }
                    ttl = ttl + xrow.GetAmnt();
                }
            }

            WHInvoice sinv = new WHInvoice()
            {
                date_invoice = addInvDate.SelectedDate ?? DateTime.Today,
                date_shipped = addDate.SelectedDate ?? DateTime.Today,
                ro_num = ro,
                inv_no = invNo,
                envelope_id = env_id,
                parts = (decimal.TryParse(ttl.ToString(), out decimal o) ? o : 0),
                total = (decimal.TryParse(ttl.ToString(), out decimal p) ? p : 0),
                freight = (decimal.TryParse(addFrgh.Text, out decimal j) ? j : 0),
                tax = (decimal.TryParse(addInvTax.Text, out decimal l) ? l : 0),
                vendor_id = svendor.vendor_id,
                is_fixed = 0,
                f_status = stat,
                who_pay = bw,
                Items = Helpers.Helpers.GetInvItemsFromPatrs(list)
            };

            if (this.inv != null)
            {
                sinv.id = this.inv.id;
            }

            long inv_id = sinv.id;

            List<WHInvoiceParam> par = new List<WHInvoiceParam>()
                {
                    new WHInvoiceParam()
                    {
                        invoice_id = inv_id,
                        param = "f_status",
                        value = stat.ToString()
                    },
                    new WHInvoiceParam()
                    {
                        invoice_id = inv_id,
                        param = "who_pay",
                        value = bw.ToString()
                    }
                };
            // The current-date param is written only when a value was loaded or set.
            if (cur_inv_date > DateTime.MinValue)
            {
                par.Add(new WHInvoiceParam()
                {
                    invoice_id = inv_id,
                    param = InvoiceParamsName.INV_CUR_DATE,
                    value = cur_inv_date.ToString()
                });
            }
            if (bw == 4)
            {
                par.Add(new WHInvoiceParam()
                {
                    invoice_id = inv_id,
                    param = "user_pay",
                    value = upay.ToString()
                });
            }

            // Image params start at 1 plus the count InvoiceHelper.GetNumInv returns when inv is
            // set. Null placeholder slots do not use up a number.
            if (this.InvPic != null)
            {
                int count = 1;
                if (inv != null)
                {
                    int numInv = InvoiceHelper.GetNumInv(sinv.Params.Where(i => i.param.Contains("image")).ToList());
                    count += numInv;
                }
                foreach (InvoicePic xx in this.InvPic)
                {
                    if (xx != null)
                    {
                        par.Add(new WHInvoiceParam()
                        {
                            invoice_id = sinv.id,
                            param = "image_" + count.ToString(),
                            value = xx.image.ToString()
                        });
                        count++;

                    }
                }
            }

            par.Add(new WHInvoiceParam()
            {
                invoice_id = sinv.id,
                param = InvoiceParamsName.NOTES,
                value = addNote.Text.Trim()
            });

            if (whpart != null)
            {
                par.Add(new WHInvoiceParam()
                {
                    invoice_id = sinv.id,
                    param = InvoiceParamsName.WHPARITEM,
                    value = JsonConvert.SerializeObject(whpart)
                });
            }
            sinv.Params = par;
            return sinv;
        }

        /// <summary>
        /// Returns true when the user refuses to post a number that already exists. It returns
        /// false when checking is off, when the number is new, or when the user confirms.
        /// </summary>
        private async Task<bool> CheckNum(WHInvoice sinv)
        {
            if (notCheckInvNo)
                return false;
            if (await DataReader.CheckInvoiceNum(sinv))
            {
                if (WMessageBox.Show("Invoice " + sinv.inv_no + " has already posted, do you want to post it?", true, true, "YES", "NO", false) != Data.DialogResult.OK)
                {
                    return true;
                }
            }
            return false;
        }

        private async void SavePPD(int id, bool ppd)
        {
        }

        /// <summary>
        /// Writes the full param set for a posted invoice in one SetInvoiceParamList call. Each
        /// attached picture is also marked status 2, noted in DefaultData.countedInvPic and saved
        /// in the background, so LoadInvs stops offering it. The InvoiceSaved event and, for a
        /// known case, UpdateCase are raised last.
        /// </summary>
        private async void SaveParams(int id, bool ppd)
        {
            int stat = GetComboBox(addStatus);
            int bw = GetComboBox(addWPay);
            string ret = GetStringComboBox(addReason);
            List<WHInvoiceParam> lpars = new List<WHInvoiceParam>()
                {
                    new WHInvoiceParam()
                    {
                        invoice_id = id,
                        param = "f_status",
                        value = stat.ToString()
                    },
                    new WHInvoiceParam()
                    {
                        invoice_id = id,
                        param = "who_pay",
                        value = bw.ToString()
                    },
                    new WHInvoiceParam()
                    {
                        invoice_id = id,
                        param = "part_price_difference",
                        value = ppd.ToString()
                    },
                    new WHInvoiceParam()
                    {
                        invoice_id = id,
                        param = InvoiceParamsName.REASON,
                        value = ret
                    }
                };
            if (cur_inv_date > DateTime.MinValue)
            { 
                lpars.Add(new WHInvoiceParam()
                {
                    invoice_id = id,
                    param = InvoiceParamsName.INV_CUR_DATE,
                    value = cur_inv_date.ToString()
                });
            }
            if (bw == 4)
            {
                int em = GetComboBox(addEmployee);
                lpars.Add(new WHInvoiceParam()
                {
                    invoice_id = id,
                    param = "user_pay",
                    value = em.ToString()
                });
            }

            // Tax goes into INV_TAX as a double string, which LoadEdit parses back.
            double.TryParse(addInvTax.Text, out double tax);
            lpars.Add(new WHInvoiceParam()
            {
                invoice_id = id,
                param = InvoiceParamsName.INV_TAX,
                value = tax.ToString()
            });

            // Image numbering continues after the original invoice's existing image params, so a
            // new picture does not reuse an existing image_N name.
            if (InvPic != null)
            {
                int count = 1;
                if (inv != null)
                {
                    int numInv = InvoiceHelper.GetNumInv(this.inv.Params.Where(i => i.param.Contains("image")).ToList());
                    count += numInv;
                }
                foreach (InvoicePic x in InvPic)
                {
                    if (x != null)
                    {
                        lpars.Add(new WHInvoiceParam()
                        {
                            invoice_id = id,
                            param = "image_" + count.ToString(),
                            value = x.image.ToString()
                        });
                        count++;
                        x.status = 2;
                        DefaultData.Instance.ProcessInvPicturesNote(x.id);
                        DefaultData.Instance.countedInvPic.Add(x);
                        await Task.Run(() => { DataReader.SaveInvoicePic(x); });
                    }
                }
            }


            lpars.Add(new WHInvoiceParam()
            {
                invoice_id = id,
                param = InvoiceParamsName.NOTES,
                value = addNote.Text.Trim()
            });

            if (whpart != null)
            {
                lpars.Add(new WHInvoiceParam()
                {
                    invoice_id = id,
                    param = InvoiceParamsName.WHPARITEM,
                    value = JsonConvert.SerializeObject(whpart)
                });
                // When the invoice was opened for a warehouse material, that material is saved
                // again along with the params.
                await DataReader.SaveWHMaterials(this.whpart, true, true);
            }

            await DataReader.SetInvoiceParamList(lpars, id);
            Console.WriteLine("INVOICE SAVED " + id.ToString());
            WFEventManager.Event(null, Events.InvoiceSaved, null);
            if (this.envelope_id > 0)
            {
                WFEventManager.Event(null, Events.UpdateCase, this.envelope_id);
            }
        }

        /// <summary>
        /// Returns the selected Label's Tag as text, or an empty string when nothing is selected or
        /// the Tag is null.
        /// </summary>
        private string GetStringComboBox(ComboBox com)
        {
            string res = "";
            try
            {
                if (com.SelectedItem != null && com.SelectedItem is Label)
                {
                    return ((Label)com.SelectedItem).Tag.ToString();
                }
            }
            catch { }
            return res;
        }
        /// <summary>
        /// Returns the selected Label's Tag as an int. No selection, a null Tag or an unparsable
        /// Tag gives 0.
        /// </summary>
        private int GetComboBox(ComboBox com)
        {
            int i = 0;
            try
            {
                if (com.SelectedItem is Label)
                {
                    int.TryParse(((Label)com.SelectedItem).Tag.ToString(), out int x);
                    i = x;
                }

            }
            catch { }
            return i;
        }
        private void SaveParts(List<WHPart> list)
        {
        }

        /// <summary>
        /// Routes application-wide events to this window. Several events are accepted but do
        /// nothing here. AttachInvAnotherPic appends a null slot that the next picture fills, and
        /// ChooseCase searches by envelope id when the data parses to a positive long.
        /// </summary>
        private void EventsAction(object sender, Events ev, object data)
        {
            switch (ev)
            {
                case Events.PartSysInvChoosen:
                    SetInv(data);
                    break;
                case Events.ClickOnWord:
                    SetWord(data.ToString());
                    break;
                case Events.InvoiceCounted:
                    LoadInvs();
                    break;
                case Events.SetEnvelopeInvoice:
                    break;
                case Events.SetROInvoice:
                    break;
                case Events.ClickDetRow:
                    SetDetRow(data, sender);
                    break;
                case Events.SaveInvoiceClick:
                    break;
                case Events.FoundRoDetails:
                    break;
                case Events.FoundOCRDetails:
                    SetOcrDetails(data);
                    break;
                case Events.CamOn:
                    break;
                case Events.OpenInvoicePic:
                    SetRoFromPic(data);
                    break;
                case Events.FocusInvoiceRow:
                    break;
                case Events.AddNewVendor:
                    AddSubVendor(data);
                    break;
                case Events.ChooseCase:
                    if (long.TryParse(data.ToString(), out long x))
                    {
                        if (x > 0)
                        {
                            SearchCase(x);
                        }
                    }
                    break;
                case Events.ClosedSetting:
                    break;
                case Events.NewCoreRow:
                    SetNewCoreRow(data);
                    break;
                case Events.AttachInvAnotherPic:
                    InvPic.Add(null);
                    break;
                case Events.DeleteInvPicItem:
                    DeleteInvPic(data);
                    break;
                case Events.DeleteInvPicItemByImage:
                    DeleteInvPic(data);
                    break;
                case Events.InvoiceRowDeleted:
                    DeleteLinkRow(data);
                    break;
                case Events.InvoiceDetRowAssigned:
                    CheckEstRows();
                    break;
                case Events.InvoceRecognized:
                    CheckInvFoundedRows();
                    break;
            }
        }

        /// <summary>
        /// Raises FoundRoDetails again with the current case's details after recognition finishes.
        /// When env is null, the exception is ignored.
        /// </summary>
        private void CheckInvFoundedRows()
        {
            try
            {
                List<DetailItem> details = DefaultData.Instance.GetDetails(env.Envelope_id);
                if (details.Count > 0)
                {
                    WFEventManager.Event(this, Events.FoundRoDetails, details);
                }
            }
            catch
            {

            }
        }

        private void DeleteLinkRow(object data)
        {
            try
            {
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// An InvoicePic removes the first InvPic entry with the same image. A string deletes the
        /// server param of this invoice whose name contains "image" and whose value matches.
        /// </summary>
        private void DeleteInvPic(object data)
        {
            if (data == null)
                return;
            if (data is InvoicePic)
            {
                InvoicePic x = InvPic.FirstOrDefault(i => i != null && i.image == ((InvoicePic)data).image);
                if (x != null)
                {
                    InvPic.Remove(x);
                }
            }
            if (data is string)
            {
                if (this.inv != null)
                {
                    WHInvoiceParam x = this.inv.Params.FirstOrDefault(i => i.param.Contains("image") && i.value == data.ToString());
                    if (x != null)
                    {
                        DataReader.DelInvoiceParam(x, this.inv.envelope_id);
                    }
                }
            }
        }

        /// <summary>
        /// Collects every row marked as core, checked or not, as parts with core_charge 1. It
        /// returns false when core returns are turned off, when there are none, or when an
        /// exception is thrown, for example because no vendor is selected.
        /// </summary>
        private bool CheckCoreRow(out List<WHPart> parts)
        {
            parts = new List<WHPart>();
            if (this.notCreateCoreReturn)
                return false;
            try
            {
                SubletVendorItem svendor = (SubletVendorItem)((Label)addVendor.SelectedItem).Tag;
                long env_id = (CaseNo.Tag != null) ? ((WFItem)CaseNo.Tag).Envelope_id : 0;
                foreach (object row in TABLE.Children)
                {
                    if (row is AddPartInvoiceRow)
                    {
                        AddPartInvoiceRow xrow = (AddPartInvoiceRow)row;
                        if (xrow.IsCore.IsChecked == true)
                        {
                            WHPart xpart = new WHPart();
                            xpart.company_id = SessionInfo.Instance.company_id;
                            xpart.vendor_id = svendor.vendor_id;
                            xpart.alt_num = xrow.ALT.Text;
                            xpart.type = 0;
                            xpart.inv_no = addInvNo.Text.ToDBString();
                            xpart.list = xrow.GetList();
                            xpart.net = xrow.GetNet();
                            xpart.price = (xrow.GetAmnt() / ((xrow.GetCount() > 0) ? xrow.GetCount() : 1));
                            xpart.envelope_id = env_id;
                            xpart.qty = xrow.GetCount();
                            xpart.oem_number = xrow.OEM.Text.ToDBString();
                            xpart.db_ref = xrow.db_ref;
                            xpart.unique_seq = xrow.unique_seq;
                            xpart.line_description = xrow.Desc.Text.ToDBString();
                            xpart.core_charge = 1;
                            parts.Add(xpart);
                        }
                    }
                }
            }
            catch { }
            return (parts.Count > 0);
        }
        /// <summary>
        /// Parses the value's string form. Unparsable text gives 0.
        /// </summary>
        public decimal GetDecimal(object s)
        {
            decimal.TryParse(s.ToString(), out decimal res);
            return res;
        }
        /// <summary>
        /// After the user confirms, posts a separate core invoice: a copy of the saved invoice with
        /// id 0, no freight, only the core parts, and total = sum of net × qty. For example, net 40
        /// × 2 plus net 25 × 1 gives 105. It is then given status 5, who_pay 3 and the same
        /// numbered pictures.
        /// </summary>
        private async void CreateCoreInv(WHInvoice invoice, List<WHPart> parts)
        {
            if (WMessageBox.Show(StringVars.SURE_CREATE_CORE_INVOICE, true, true, "YES", "NO", false) != Data.DialogResult.OK)
            {
                return;
            }

            decimal ttl = 0;
            foreach (WHPart xpart in parts)
            {
                ttl = ttl + GetDecimal(xpart.net * xpart.qty);
            }

            WHInvoice core_inv = new WHInvoice(invoice);
            core_inv.id = 0;
            core_inv.date_invoice = invoice.date_invoice;
            core_inv.date_shipped = invoice.date_shipped;
            core_inv.is_fixed = invoice.is_fixed;
            core_inv.Items = Helpers.Helpers.GetInvItemsFromPatrs(parts);
            core_inv.total = ttl;
            core_inv.freight = 0;

            int id = await DataReader.SaveInvoice(core_inv, 0);

            if (id > 0)
            {
                core_inv.id = id;
                DefaultData.Instance.SaveInvoice(core_inv);
            }

            if (id > 0)
            {
                await DataReader.SetInvoiceParam(new WHInvoiceParam()
                {
                    invoice_id = id,
                    param = "f_status",
                    value = 5.ToString()
                }, 0);
                await DataReader.SetInvoiceParam(new WHInvoiceParam()
                {
                    invoice_id = id,
                    param = "who_pay",
                    value = 3.ToString()
                }, 0);

                if (this.InvPic != null)
                {
                    int count = 1;
                    if (inv != null)
                    {
                        int numInv = InvoiceHelper.GetNumInv(this.inv.Params.Where(i => i.param.Contains("image")).ToList());
                        count += numInv;
                    }
                    foreach (InvoicePic x in this.InvPic)
                    {
                        if (x != null)
                        {
                            await DataReader.SetInvoiceParam(new WHInvoiceParam()
                            {
                                invoice_id = id,
                                param = "image_" + count.ToString(),
                                value = x.image.ToString()
                            }, 0);
                            count++;
                            x.status = 2;
                            DefaultData.Instance.ProcessInvPicturesNote(x.id);
                            DefaultData.Instance.countedInvPic.Add(x);
                            await Task.Run(() => { DataReader.SaveInvoicePic(x); });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a core row that copies the source row's OEM, ALT and link ids. Its description gets
        /// a "CORE " prefix, and the core toggle buttons are switched to the "is core" state.
        /// </summary>
        private void SetNewCoreRow(object data)
        {
            if (data is AddPartInvoiceRow)
            {
                AddPartInvoiceRow x = (AddPartInvoiceRow)data;
                AddPartInvoiceRow xrow = new AddPartInvoiceRow();
                xrow.IsCore.IsChecked = true;
                xrow.NotIsCoreBtn.Visibility = Visibility.Visible;
                xrow.CoreBtn.Visibility = Visibility.Collapsed;
                xrow.IsCoreBtn.Visibility = Visibility.Collapsed;
                xrow.Desc.Text = "CORE " + x.Desc.Text;
                xrow.OEM.Text = x.OEM.Text;
                xrow.ALT.Text = x.ALT.Text;
                xrow.unique_seq = x.unique_seq;
                xrow.db_ref = x.db_ref;

                xrow.setListAmnt += SetListAmnt;
                xrow.setFocus += ControllGotFocus;
                TABLE.Children.Add(xrow);
            }
        }

        /// <summary>
        /// Handles a chosen invoice picture. An empty list gets it appended, and otherwise it
        /// replaces the last slot. For example, [a] plus an attach gives [a, null], then b gives
        /// [a, b], and c without an attach gives [a, c]. Only the first picture fills the RO, and
        /// only when the invoice has no case. The thumbnail strip is then rebuilt from InvPic.
        /// </summary>
        private void SetRoFromPic(object data)
        {
            try
            {
                if (data == null)
                    return;
                if (data is InvoicePic)
                {
                    InvoicePic ix = (InvoicePic)data;
                    if (InvPic.Count == 0)
                    {
                        InvPic.Add(ix);
                    }
                    else
                    {
                        InvPic[InvPic.Count - 1] = ix;
                    }
                    if (InvPic.Count == 1)
                    {
                        if (inv != null)
                        {
                            if (inv.envelope_id == 0)
                            {
                                addRO.Text = ix.ro_num;
                            }
                        }
                        else
                        {
                            addRO.Text = ix.ro_num;
                        }
                    }
                }
            }
            catch { }

            try 
            { 
                ListInPics.Children.Clear();
                foreach (var ji in InvPic)
                {
                    if (ji != null)
                    {
                        ListInPics.Children.Add(new FileItemPic(ji, true));
                    }
                }
            }
            catch { }
           
        }

        /// <summary>
        /// Adds an editable row for each detail that OCR found, then runs the estimate pairing
        /// again.
        /// </summary>
        private void SetOcrDetails(object data)
        {
            try
            {
                if (data is List<DetailItem>)
                {
                    foreach (DetailItem item in ((List<DetailItem>)data))
                    {
                        AddPartInvoiceRow xrow = new AddPartInvoiceRow(item,false);
                        xrow.Check.Visibility = (MarkRows) ? Visibility.Visible : Visibility.Collapsed;
                        xrow.setFocus += ControllGotFocus;
                        xrow.setListAmnt += SetListAmnt;
                        TABLE.Children.Add(xrow);
                    }
                }
                CheckEstRows();
            }
            catch
            {

            }
        }
        private bool ChkUnic(AddPartInvoiceRow fst, AddPartInvoiceRow snd)
        {
            if (fst.db_ref == snd.db_ref && fst.unique_seq == snd.unique_seq)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Links rows flagged same_oem to a detail when the detail's OEM, with dashes and spaces
        /// removed, is longer than 5 characters and contains the row's cleaned, upper-cased OEM.
        /// For example, detail "12345-AB 6" and row "12345ab6" both become "12345AB6", so they
        /// link.
        /// </summary>
        private void SetSameAddPartRow(DetailItem det)
        {
            foreach (object O in TABLE.Children)
            {
                if (O is AddPartInvoiceRow)
                {
                    AddPartInvoiceRow xrow = (AddPartInvoiceRow)O;
                    if (xrow.same_oem && det.oem_number.Length > 5 && det.oem_number.Replace("-", "").Replace(" ", "").Contains(xrow.OEM.Text.Replace("-", "").Replace(" ", "").Trim().ToUpper()))
                    {
                        xrow.same_oem = false;
                        xrow.db_ref = det.db_reference;
                        xrow.unique_seq = det.unique_sequence;
                        xrow.SetExst(true);
                    }
                }
            }
        }
        /// <summary>
        /// Handles a click on an estimate row. If the row was paired by OEM only, the click
        /// confirms that link and adds nothing. Otherwise the detail's default vendor is applied
        /// when it has one, and a checked row is added. An existing row with the same db_ref and
        /// unique_seq can have its COUNT raised by 1 instead, and a non-numeric COUNT throws and is
        /// ignored.
        /// </summary>
        private void SetDetRow(object data, object sender)
        {
            try
            {
                if (sender is AddPartInvoiceDetRow)
                {
                    AddPartInvoiceDetRow xdet = (AddPartInvoiceDetRow)sender;
                    if (xdet.same_oem && data is DetailItem)
                    {
                        DetailItem det = (DetailItem)data;
                        SetSameAddPartRow(det);
                        xdet.same_oem = false;
                        xdet.SetExist(true);
                        return;
                    }
                    else if (xdet.dflt_vendor > 0)
                    {
                        SetVendor(xdet.dflt_vendor);
                    }
                }
                if (data is DetailItem)
                {
                    List<AddPartInvoiceRow> excistItems = new List<AddPartInvoiceRow>();
                    DetailItem det = ((DetailItem)data);
                    AddPartInvoiceRow row = new AddPartInvoiceRow(det, true);
                    if (invoice_type == 2)
                    {
                        row = new AddPartInvoiceRow(new WHMaterialItem() { 
                            id = det.unique_sequence,
                            description = det.line_description,
                            ref_num = det.oem_number
                        });
                    }
                    row.Check.Visibility = (MarkRows) ? Visibility.Visible : Visibility.Collapsed;
                    row.setFocus += ControllGotFocus;
                    row.setListAmnt += SetListAmnt;
                    row.isChecked = true;
                    // This row always shows its check box, whatever MarkRows says.
                    row.Check.Visibility = Visibility.Visible;
                    foreach (var child in TABLE.Children)
                    {
                        if (child is AddPartInvoiceRow)
                        {
                            AddPartInvoiceRow xrow = ((AddPartInvoiceRow)child);
                            excistItems.Add(xrow);
                        }
                    }
                    AddPartInvoiceRow finded = excistItems.FirstOrDefault(x => x.db_ref == row.db_ref && x.unique_seq == row.unique_seq);
                    if (finded != null)
                    {
                        if (WMessageBox.Show("This part is already selecteded. Do you want to increase the QUANTITY instead?", true, true, "YES", "NO", false) != Data.DialogResult.OK)
                            return;
                        int qty = Convert.ToInt32(finded.COUNT.Text) + 1;
                        finded.COUNT.Text = qty.ToString();
                    }
                    else
                    {
                        TABLE.Children.Add(row);
                    }
                    CheckEstRows();
                }
            }
            catch { }

        }
        /// <summary>
        /// Selects the vendor with that id and sets row_vendor_set, so the selection handler tints
        /// the combo once to show the vendor came from a detail row.
        /// </summary>
        private void SetVendor(int dflt_vendor)
        {
            foreach (object O in addVendor.Items)
            {
                if (O is Label && ((Label)O).Tag is SubletVendorItem)
                {
                    if (((SubletVendorItem)((Label)O).Tag).vendor_id == dflt_vendor)
                    {
                        row_vendor_set = true;
                        addVendor.SelectedItem = O;
                        return;
                    }
                }
            }

        }
        /// <summary>
        /// Replaces every row with the lines of an invoice imported from a parts system, along with
        /// its RO, number and date.
        /// </summary>
        private void SetInv(object data)
        {
            if (data is global::IxroVio.Connection.PartSystems.PartSysInvoice)
            {
                PartSysInvoice sinv = (PartSysInvoice)data;
                addRO.Text = sinv.ro_no;
                addInvNo.Text = sinv.inv_no;
                addInvDate.SelectedDate = sinv.date;

                TABLE.Children.Clear();
                foreach (PartSysInvItem item in ((PartSysInvoice)data).Items)
                {
                    AddPartInvoiceRow xrow = new AddPartInvoiceRow(item);
                    xrow.Check.Visibility = (MarkRows) ? Visibility.Visible : Visibility.Collapsed;
                    TABLE.Children.Add(xrow);
                }
            }
        }
        /// <summary>
        /// Uploads a picture file. The user picks a file and an RO, and the bytes are sent with the
        /// case id found for that RO. After a 1 s pause the picture list is reloaded. Cancelling
        /// the file dialog leaves an empty name, which throws and is ignored. ScanInvoce is set
        /// meanwhile so case searches do not build estimate rows.
        /// </summary>
        private async void uploadFile_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);
            ScanInvoce = true;
            try
            {
                long env_id = (CaseNo.Tag != null) ? ((WFItem)CaseNo.Tag).Envelope_id : 0;
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                dialog.ShowDialog();
                FileInfo fi = new FileInfo(dialog.FileName);
                byte[] bytes = File.ReadAllBytes(fi.FullName);

                AddPicRo xx = new AddPicRo();
                xx.ShowDialog();
                bool set_ro = xx.set_ro;
                string ro_num = xx.ro_num;
                await DataReader.SendInvPicToDC(DefaultData.Instance.GetCaseIdByRo(ro_num), fi.Name, bytes, ro_num);

                await Task.Run(() =>
                {
                    Thread.Sleep(1000);

                });
                LoadInvs();
            }
            catch { }
            ScanInvoce = false;
            SetLoader(0);
        }
        private void SetScanRows(List<PIPart> parts)
        {
            foreach (PIPart item in parts)
            {
                AddPartInvoiceRow xrow = new AddPartInvoiceRow(item);
                TABLE.Children.Add(xrow);
            }
            TABLE.UpdateLayout();
        }
        /// <summary>
        /// 1 puts a Loader control into the overlay, and any other value clears it. The helper
        /// thread only queues the change with BeginInvoke and is joined, so the overlay changes
        /// when the UI thread next processes its queue.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                Thread thr = new Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        Controls.Loader ld = new Controls.Loader();
                        Loader.Children.Add(ld);
                    }), null);

                });
                thr.Start();
                thr.Join();
            }
            else
            {
                Thread thr = new Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }), null);

                });
                thr.Start();
                thr.Join();
            }
        }

        /// <summary>
        /// Opens the importer for the selected parts system, whose Tag is the enum value's name.
        /// When nothing is selected, the exception is ignored.
        /// </summary>
        private void LoadFrom(object sender, RoutedEventArgs e)
        {
            try
            {
                miniForms.LoadPartSysInv xLoader = new miniForms.LoadPartSysInv(((Label)SysList.SelectedItem).Tag.ToString());
                xLoader.ShowDialog();
            }
            catch { }
        }
        /// <summary>
        /// Lists the unassigned (status 0) uploaded pictures not already noted as counted. When
        /// only_case_pic is set, the list is limited to the current case. It then applies the "my
        /// pictures" toggle when asked and starts the image timer.
        /// </summary>
        private async void LoadInvs()
        {
            if (isOneImage)
                return;
            my_ros = DefaultData.Instance.GetMyRo();
            my_env_ids = DefaultData.Instance.GetMyEnvIds();
            List<InvoicePic> ins = await DataReader.GetInvoicePic(0);
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                InvList.Children.Clear();
            }));

            foreach (InvoicePic i in ins)
            {
                if (i.status == 0)

                {
                    if (DefaultData.Instance.IsCountedInvPic(i))
                    {
                        continue;
                    }
                    if (only_case_pic)
                    {
                        if (env != null)
                        {
                            if (i.envelope_id == env.Envelope_id)
                            {
                                await Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    FileItemPic img = new FileItemPic(i, false);
                                    InvList.Children.Add(img);
                                }));
                            }
                            else if (i.ro_num.ToUpper().Trim() == env.env_no.ToUpper().Trim())
                            {
                                await Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    FileItemPic img = new FileItemPic(i, false);
                                    InvList.Children.Add(img);
                                }));
                            }
                        }
                        else
                        {
                            await Dispatcher.BeginInvoke(new Action(() =>
                            {
                                FileItemPic img = new FileItemPic(i, false);
                                InvList.Children.Add(img);
                            }));
                        }
                    }
                    else
                    {
                        await Dispatcher.BeginInvoke(new Action(() =>
                        {
                            FileItemPic img = new FileItemPic(i, false);
                            InvList.Children.Add(img);
                        }));
                    }
                }
            }
            if (only_my)
            {
                SetOnlyMy();
            }

            try
            {
                timer.Start();
            }
            catch { }
        }

        private void SetOnlyMy()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SetElipse();
            }));
        }

        /// <summary>
        /// Runs on a pool thread every 2 s and hands off to InvSetImages.
        /// </summary>
        private async void Timer_Elapsed(object sender, EventArgs e)
        {
            await InvSetImages();
        }

        /// <summary>
        /// Loads the images of the picture controls one at a time on the UI thread, with a 20 ms
        /// pause after each. The count is taken once, so controls removed meanwhile make the lookup
        /// throw, and the exception is logged to the console and skipped.
        /// </summary>
        public async Task InvSetImages()
        {
            if (isTimerWork)
                return;
            isTimerWork = true;
            int cnt = 0;
            Dispatcher.Invoke(new Action(() =>
            {
                cnt = InvList.Children.Count;
            }));
            for (int i = 0; i < cnt; i++)
            {
                await Task.Run(() =>
                {
                    Dispatcher.Invoke(async () =>
                    {
                        try
                        {
                            UIElement x = InvList.Children[i];
                            if (x is FileItemPic)
                            {
                                await ((FileItemPic)x).SetImage();
                            }
                        }
                        catch (Exception xs)
                        {
                            Console.WriteLine(xs.Message);
                        }
                    });
                });
                System.Threading.Thread.Sleep(20);
            }
            isTimerWork = false;
        }

        private void addInvNo_GotFocus(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Remembers the focused TextBox, DatePicker or ComboBox as the target of SetWord.
        /// </summary>
        private void ControllGotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                UsedControl = (TextBox)sender;
            }
            if (sender is DatePicker)
            {
                UsedControl = (DatePicker)sender;
            }
            if (sender is ComboBox)
            {
                UsedControl = (ComboBox)sender;
            }
        }
        /// <summary>
        /// Row variant: also highlights the estimate lines that belong to the focused row.
        /// </summary>
        private void ControllGotFocus(object sender, RoutedEventArgs e, object row)
        {
            ControllGotFocus(sender, e);

            if (row is AddPartInvoiceRow)
            {
                FocusEditbleRow(row);
            }
        }

        /// <summary>
        /// Raises FocusInvoiceRow with the row's OEM, then takes its link id from its detail's
        /// db_reference, or from its own db_ref when it has no detail. Estimate rows with that
        /// db_reference get the highlight color, and the rest get back their CurrentColor. A row
        /// with id 0 highlights estimate rows whose db_reference is 0.
        /// </summary>
        private void FocusEditbleRow(object sender)
        {
            try
            {
                if (sender is AddPartInvoiceRow)
                {

                    AddPartInvoiceRow x = ((AddPartInvoiceRow)sender);
                    WFEventManager.Event(x, Events.FocusInvoiceRow, x.OEM.Text);
                    int id = (x.detail != null) ? x.detail.db_reference : 0;
                    if (x.detail == null)
                    {
                        id = x.db_ref;
                    }
                    foreach (object child in DetList.Children)
                    {
                        if (child is AddPartInvoiceDetRow)
                        {
                            AddPartInvoiceDetRow xttt = (AddPartInvoiceDetRow)child;

                            if (id == xttt.detail.db_reference)
                            {
                                xttt.mBorder.Background = "#FF47662C".ToBrush();
                            }
                            else
                            {
                                xttt.mBorder.Background = xttt.CurrentColor.ToBrush();
                            }
                        }
                    }
                }
            }
            catch { }

        }

        /// <summary>
        /// Freight edits update the running total.
        /// </summary>
        private void addFrgh_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetTotal();
        }
        /// <summary>
        /// Saves, then opens the next invoice window. Save is not awaited, as in the other save
        /// buttons.
        /// </summary>
        private void SaveNextBtn_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);
            Save(true);
            SetLoader(0);
        }
        /// <summary>
        /// Total on screen = sum of row amounts + freight + tax, and unparsable fields count as 0.
        /// For example, 100 + 15 + 8 shows 123.00, the same figure Save posts.
        /// </summary>
        private void SetTotal()
        {
            double ttl = 0;
            foreach (object child in TABLE.Children)
            {
                if (child is AddPartInvoiceRow)
                    ttl += ((AddPartInvoiceRow)child).GetAmnt();
            }
            double.TryParse(addFrgh.Text, out double ADD);
            ttl += ADD;
            double.TryParse(addInvTax.Text, out double tx);
            ttl += tx;
            addTotal.Text = ttl.ToString("F2");
        }

        /// <summary>
        /// Pairs every estimate row with every entered row. Each pair is tried by unique_seq first,
        /// then db_ref, then OEM containment when the detail OEM is over 5 characters and neither
        /// row is already paired. Paired rows get the detail's price and quantity through
        /// CheckList, and OEM-only pairs are flagged same_oem on both sides. Marks are cleared
        /// during the loop and set again at the end only for the paired sets.
        /// </summary>
        public void CheckEstRows()
        {
            bool notListed = false;
            List<AddPartInvoiceDetRow> AddetColappsers = new List<AddPartInvoiceDetRow>();
            List<AddPartInvoiceRow> endter_side = new List<AddPartInvoiceRow>();
            foreach (var detRow in DetList.Children)
            {
                if (detRow is AddPartInvoiceDetRow)
                {
                    AddPartInvoiceDetRow xdetRow = (AddPartInvoiceDetRow)detRow;
                    foreach (var enteredRow in TABLE.Children)
                    {
                        if (enteredRow is AddPartInvoiceRow)
                        {
                            AddPartInvoiceRow xenteredRow = (AddPartInvoiceRow)enteredRow;
                            int db_ref = (xenteredRow.detail != null) ? xenteredRow.detail.db_reference : 0;
                            // Rows without a detail fall back to their own db_ref, so rows linked
                            // from a menu or loaded from a saved invoice still pair.
                            if (db_ref==0 && xenteredRow.db_ref > 0 )
                            {
                                db_ref = xenteredRow.db_ref;
                            }
                            xenteredRow.row_act_price = 0;
                            string entered = xenteredRow.OEM.Text.Replace("-", "").Replace(" ", "").Trim().ToUpper();
                            xenteredRow.SetExst(false);
                            if (xenteredRow.unique_seq > 0 && xdetRow.detail.unique_sequence == xenteredRow.unique_seq)
                            {
                                AddetColappsers.Add(xdetRow);
                                xdetRow.ExtList = xenteredRow.LIST.Text;
                                xenteredRow.CheckList(xdetRow.detail.act_price, xdetRow.detail.qty);
                                if (xdetRow.isNonPartLine)
                                {
                                    notListed = true;
                                }
                                if (!endter_side.Contains(xenteredRow))
                                {
                                    endter_side.Add(xenteredRow);
                                }
                            }
                            else if (db_ref > 0 && db_ref == xdetRow.detail.db_reference)
                            {

                                AddetColappsers.Add(xdetRow);
                                xdetRow.ExtList = xenteredRow.LIST.Text;
                                xenteredRow.CheckList(xdetRow.detail.act_price, xdetRow.detail.qty);

                                if (xdetRow.isNonPartLine)
                                {
                                    notListed = true;
                                }
                                if (!endter_side.Contains(xenteredRow))
                                {
                                    endter_side.Add(xenteredRow);
                                }
                            }
                            else
                            {

                                // OEM example: detail "AB-12345" cleans to "AB12345", and an
                                // entered "XAB12345Z" contains it, so the two pair and both get
                                // same_oem.
                                if (!endter_side.Contains(xenteredRow) && !AddetColappsers.Contains(xdetRow) &&
                             xdetRow.detail.oem_number.Length > 5 &&
                             entered.Contains(xdetRow.detail.oem_number.Replace("-", "").Replace(" ", "").Trim().ToUpper())
                             )
                                {
                                    AddetColappsers.Add(xdetRow);
                                    xdetRow.ExtList = xenteredRow.LIST.Text;
                                    xenteredRow.CheckList(xdetRow.detail.act_price, xdetRow.detail.qty);

                                    xenteredRow.same_oem = true;
                                    xdetRow.same_oem = true;
                                    if (xdetRow.isNonPartLine)
                                    {
                                        notListed = true;
                                    }
                                    if (!endter_side.Contains(xenteredRow))
                                    {
                                        endter_side.Add(xenteredRow);
                                    }
                                }
                            }
                            // A row not yet paired loses its price and discount. A row that pairs
                            // with a later estimate row gets them back from CheckList.
                            if (!endter_side.Contains(xenteredRow))
                            {
                                xenteredRow.row_act_price = 0;
                                xenteredRow.SetDiscnt(0);
                            }
                        }
                    }
                    xdetRow.SetExist(false);
                }
            }
            SetTotal();
            // Only after every pair has been tried are the paired estimate and entered rows marked
            // as existing, so an early pair is not unmarked by a later non-matching pass.
            foreach(var detRowAsExist in AddetColappsers)
            {
                detRowAsExist.SetExist(true);
                detRowAsExist.CheckList();
            }
            foreach(var enteredRowEsExist in endter_side)
            {
                enteredRowEsExist.SetExst(true);
            }

            if (notListed)
            {
                SetElipseLines();
            }
        }

        public void CH3()
        {
            foreach (var enteredRow in TABLE.Children)
            {
                if (enteredRow is AddPartInvoiceRow)
                {
                    AddPartInvoiceRow xenteredRow = (AddPartInvoiceRow)enteredRow;

                    int unic = (xenteredRow.detail != null) ? xenteredRow.detail.db_reference : 0;
                    int db_ref = (xenteredRow.detail != null) ? xenteredRow.detail.unique_sequence : 0;
                    string entered = xenteredRow.OEM.Text.Replace("-", "").Replace(" ", "").Trim().ToUpper();
                    foreach (var detRow in DetList.Children)
                    {
                        if (detRow is AddPartInvoiceDetRow)
                        {
                            AddPartInvoiceDetRow xdetRow = (AddPartInvoiceDetRow)detRow;
                            if (db_ref > 0 && db_ref == xdetRow.detail.unique_sequence)
                            {
                                xdetRow.SetExist(true);
                                xenteredRow.SetExst(true);
                            }
                            else if (unic > 0 && unic == xdetRow.detail.db_reference)
                            {
                                xdetRow.SetExist(true);
                                xenteredRow.SetExst(true);
                            }
                            else
                            {
                                xdetRow.SetExist(false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the case picker as a modal window. Its result is not read here.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            ChooseCaseWindow ddd = new ChooseCaseWindow();
            ddd.ShowDialog();

        }

        /// <summary>
        /// Saves a vendor created elsewhere that has no id yet. Vendors with a positive id are
        /// ignored. On success the vendor is cached and appended, unsorted, to both vendor lists.
        /// </summary>
        private async void AddSubVendor(object data)
        {
            if (data is SubletVendorItem)
            {
                SubletVendorItem v = (SubletVendorItem)data;
                if (v.vendor_id > 0)
                    return;
                v.vendor_id = await DataReader.SaveNewVendor(v);
                if (v.vendor_id > 0)
                {
                    DefaultData.Instance.SaveVendor(v);
                    await Dispatcher.BeginInvoke(new Action(() =>
                    {
                        addVendor.Items.Add(new Label()
                        {
                            Content = v.name,
                            Foreground = "#FFF".ToBrush(),
                            Tag = v
                        });
                        allVendors.Add(new Label()
                        {
                            Content = v.name,
                            Foreground = "#FFF".ToBrush(),
                            Tag = v
                        });
                    }));
                }
            }
        }
        /// <summary>
        /// Opens the new-vendor form. UsedControl is pointed at a detached TextBox, so words
        /// clicked meanwhile go nowhere on this form until another field takes focus.
        /// </summary>
        private async void AddVendorBtn_Click(object sender, RoutedEventArgs e)
        {
            Forms.Tools.miniForms.AddNewVendor add = new Forms.Tools.miniForms.AddNewVendor(true);
            UsedControl = new TextBox();
            add.Show();
        }

        /// <summary>
        /// Users holding role 30 have the window closed as soon as it loads.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (SessionInfo.Instance.roles.Contains(30))
                Close();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            SetScreen();
        }
        /// <summary>
        /// Finds the index of the monitor showing this window among all screens and passes it to
        /// InvoceScreenHelper.SetScreen.
        /// </summary>
        private void SetScreen()
        {
            System.Windows.Forms.Screen scr = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle);
            int i = 0;
            foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
            {
                if (screen.Bounds == scr.Bounds)
                {
                    InvoceScreenHelper.SetScreen(i);
                }
                i = i + 1;
            }
        }
        private void Window_DragLeave(object sender, DragEventArgs e)
        {
            SetScreen();
        }

        private void LabelSort(object sender, MouseButtonEventArgs e)
        {
            if (sender is Label)
            {
                int.TryParse(((Label)sender).Tag.ToString(), out int res);
                SortDetList(res);
            }
        }
        /// <summary>
        /// Types above 2 sort numerically, and unparsable values count as 0. Lower types sort as
        /// text. The first click on a column sorts ascending and the next click on the same column
        /// sorts descending. For example, clicking 1 gives ascending, clicking 1 again gives
        /// descending, and clicking 3 resets to ascending. DetList is rebuilt in the new order.
        /// </summary>
        private void SortDetList(int type)
        {
            if (SortType != type)
            {
                SortErase = true;
                SortType = type;
            }
            List<KeyValuePair<string, AddPartInvoiceDetRow>> sortedList = new List<KeyValuePair<string, AddPartInvoiceDetRow>>();
            List<KeyValuePair<double, AddPartInvoiceDetRow>> doubleSortedList = new List<KeyValuePair<double, AddPartInvoiceDetRow>>();
            foreach (Object item in DetList.Children)
            {
                if (item is AddPartInvoiceDetRow)
                {
                    AddPartInvoiceDetRow xrow = (AddPartInvoiceDetRow)item;
                    if (type > 2)
                    {
                        double.TryParse(xrow.GetSortVal(type), out double dsort);
                        doubleSortedList.Add(new KeyValuePair<double, AddPartInvoiceDetRow>(dsort, xrow));
                    }
                    else
                    {
                        sortedList.Add(new KeyValuePair<string, AddPartInvoiceDetRow>(xrow.GetSortVal(type), xrow));
                    }
                }
            }

            List<KeyValuePair<string, AddPartInvoiceDetRow>> sortedList2 = sortedList.OrderBy(i => i.Key).ToList();
            List<KeyValuePair<double, AddPartInvoiceDetRow>> doubleSortedList2 = doubleSortedList.OrderBy(i => i.Key).ToList();
            if (!SortErase)
            {
                sortedList2.Reverse();
                doubleSortedList2.Reverse();
                SortErase = true;
            }
            else
            {
                SortErase = false;
            }
            DetList.Children.Clear();
            if (type > 2)
            {
                foreach (KeyValuePair<double, AddPartInvoiceDetRow> item in doubleSortedList2)
                {
                    DetList.Children.Add(item.Value);
                }
            }
            else
            {
                foreach (KeyValuePair<string, AddPartInvoiceDetRow> item in sortedList2)
                {
                    DetList.Children.Add(item.Value);
                }
            }

        }

        private void Window_GotFocus(object sender, RoutedEventArgs e)
        {
            Topmost = false;
        }

        /// <summary>
        /// Rebuilds the vendor combo from allVendors, keeping names that contain the filter text
        /// ignoring case, sorted by name, and opens the dropdown.
        /// </summary>
        private void FltrVendor_TextChanged(object sender, TextChangedEventArgs e)
        {
            addVendor.Items.Clear();
            addVendor.IsDropDownOpen = true;
            List<Label> filtered = allVendors;
            if (!String.IsNullOrEmpty(FltrVendor.Text))
                filtered = allVendors.Where(i => i.Content.ToString().ToUpper().Trim().Contains(FltrVendor.Text.ToUpper().Trim())).ToList();

            foreach (Label xr in filtered.OrderBy(i => i.Content))
            {
                addVendor.Items.Add(xr);
            }
        }

        /// <summary>
        /// Saves, then opens the repair copy built in Save.
        /// </summary>
        private void SaveRepairBtn_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);
            Save(false, true);
            SetLoader(0);
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetElipse();
        }

        /// <summary>
        /// Toggles the "My" picture filter, slides the switch knob with a 0.3 s margin animation
        /// and filters the pictures again.
        /// </summary>
        private void SetElipse()
        {
            if (MyChecked)
            {
                MyChecked = false;
            }
            else
            {
                MyChecked = true;
            }
            ThicknessAnimation animation = new ThicknessAnimation { To = new Thickness(25, 0, 0, 0), Duration = TimeSpan.FromSeconds(0.3) };
            ThicknessAnimation animation1 = new ThicknessAnimation { To = new Thickness(-25, 0, 0, 0), Duration = TimeSpan.FromSeconds(0.3) };
            if (MyChecked)
            {
                elips.BeginAnimation(Ellipse.MarginProperty, animation);
                ToggleText.Foreground = "#FFE7EAF1".ToBrush();
                ToggleText.Text = "My";
                ToggleText.Margin = new Thickness(-25, 2, 0, 2);
                elips.Fill = "#017FFB".ToBrush();

            }
            else
            {
                elips.BeginAnimation(Ellipse.MarginProperty, animation1);
                ToggleText.Foreground = "#FFE7EAF1".ToBrush();
                ToggleText.Text = "All";
                ToggleText.Margin = new Thickness(25, 2, 0, 2);
                elips.Fill = "#979797".ToBrush();
            }
            SetImages();
        }

        /// <summary>
        /// Same toggle for the "my ROs" filter.
        /// </summary>
        private void SetElipseRo()
        {
            if (MyRoChecked)
            {
                MyRoChecked = false;
            }
            else
            {
                MyRoChecked = true;
            }
            ThicknessAnimation animation = new ThicknessAnimation { To = new Thickness(25, 0, 0, 0), Duration = TimeSpan.FromSeconds(0.3) };
            ThicknessAnimation animation1 = new ThicknessAnimation { To = new Thickness(-25, 0, 0, 0), Duration = TimeSpan.FromSeconds(0.3) };
            if (MyRoChecked)
            {
                elipsRo.BeginAnimation(Ellipse.MarginProperty, animation);
                ToggleTextRo.Foreground = "#FFE7EAF1".ToBrush();
                ToggleTextRo.Text = "My";
                ToggleTextRo.Margin = new Thickness(-25, 2, 0, 2);
                elipsRo.Fill = "#017FFB".ToBrush();

            }
            else
            {
                elipsRo.BeginAnimation(Ellipse.MarginProperty, animation1);
                ToggleTextRo.Foreground = "#FFE7EAF1".ToBrush();
                ToggleTextRo.Text = "All";
                ToggleTextRo.Margin = new Thickness(25, 2, 0, 2);
                elipsRo.Fill = "#979797".ToBrush();
            }
            SetImages();
        }

        /// <summary>
        /// A picture is shown only if it passes every active filter. With "My" on, it must be
        /// uploaded by the current user. With the RO filter on, its RO or envelope must be in
        /// my_ros or my_env_ids. Controls without picture data are left alone.
        /// </summary>
        private void SetImages()
        {
            foreach (Object obj in InvList.Children)
            {
                if (obj is FileItemPic)
                {
                    FileItemPic pix = (FileItemPic)obj;
                    if (pix.pic != null)
                    {
                        if (MyChecked)
                        {
                            if (pix.pic.user_id == SessionInfo.Instance.user_id)
                            {
                                if (MyRoChecked)
                                {
                                    if (my_ros.Contains(pix.pic.ro_num) || my_env_ids.Contains(pix.pic.envelope_id))
                                    {
                                        pix.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        pix.Visibility = Visibility.Collapsed;
                                    }
                                }
                                else
                                {
                                    pix.Visibility = Visibility.Visible;
                                }
                            }
                            else
                            {
                                pix.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            if (MyRoChecked)
                            {
                                if (my_ros.Contains(pix.pic.ro_num) || my_env_ids.Contains(pix.pic.envelope_id))
                                {
                                    pix.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    pix.Visibility = Visibility.Collapsed;
                                }
                            }
                            else
                            {
                                pix.Visibility = Visibility.Visible;
                            }
                        }
                    }
                }
            }
        }

        private void FilterDetailText_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void FilterDetailText_TextChanged(object sender, TextChangedEventArgs e)
        {
            FilterDetails();
        }

        /// <summary>
        /// Shows the estimate rows whose OEM, ALT or description contains the text, ignoring case.
        /// Empty text shows them all and then applies the last part, labor or all filter again.
        /// </summary>
        private void FilterDetails()
        {
            if (DetList.Children.Count == 0) 
                return;
            string filter_text = FilterDetailText.Text;
            ResDetFilter.Visibility = (String.IsNullOrEmpty(filter_text)) ? Visibility.Hidden : Visibility.Visible;
            foreach (object O in DetList.Children)
            {
                if (O is AddPartInvoiceDetRow)
                {
                    AddPartInvoiceDetRow item = (AddPartInvoiceDetRow)O;
                    if (String.IsNullOrEmpty(filter_text))
                    {
                        item.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        if (item.detail.oem_number.ToUpper().Trim().Contains(filter_text.ToUpper().Trim()) ||
                            item.detail.alt_num.ToUpper().Trim().Contains(filter_text.ToUpper().Trim()) ||
                            item.detail.line_description.ToUpper().Trim().Contains(filter_text.ToUpper().Trim()))
                        {
                            item.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            item.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            if (String.IsNullOrEmpty(filter_text))
            {
                var data = gDetFilter;
                SetDetLines(data);
            }
        }

        private void ResDetFilter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            FilterDetailText.Text = "";
        }

        /// <summary>
        /// Opens the case details window for the case stored in CaseNo.Tag, if there is one.
        /// </summary>
        private void CaseNo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var env = (CaseNo.Tag != null) ? CaseNo.Tag : null;
                WFItem envelope = null;
                if (env == null)
                    return;
                if (env is WFItem)
                {
                    envelope = (WFItem)env;
                }
                if (envelope != null)
                {
                    CaseDetailWindow details = new CaseDetailWindow(envelope.Envelope_id, false, -1);
                    details.Show();
                }
            }
            catch { }
        }

        /// <summary>
        /// MyChecked is set to true just before SetElipse flips it, so this always ends with the
        /// filter on "All" and the list reloaded.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            MyChecked = true;
            SetElipse();
            LoadInvs();
        }

        /// <summary>
        /// The shipped date follows the invoice date, or becomes today when the invoice date is
        /// cleared.
        /// </summary>
        private void addInvDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            addDate.SelectedDate = (addInvDate.SelectedDate.HasValue) ? addInvDate.SelectedDate.Value : DateTime.Today;
        }

        private void addFrgh_TextChanged_1(object sender, TextChangedEventArgs e)
        {

        }
        /// <summary>
        /// Prints a return sheet from the form without saving. Unlike Save, it uses the raw text
        /// fields, leaves tax out of the total and sets neither unique_seq nor item_type.
        /// </summary>
        private async void Printret_Click_auto(object sender, RoutedEventArgs e)
        {
            if (!Check())
                return;
            List<WHPart> list = new List<WHPart>();
            SubletVendorItem svendor = (SubletVendorItem)((Label)addVendor.SelectedItem).Tag;
            string invNo = addInvNo.Text;
            string ro = addRO.Text;
            long env_id = (CaseNo.Tag != null) ? ((WFItem)CaseNo.Tag).Envelope_id : 0;
            string car = (CaseNo.Tag != null) ? ((WFItem)CaseNo.Tag).GetYMM() : "";
            double ttl = 0;
            foreach (object row in TABLE.Children)
            {
                if (row is AddPartInvoiceRow)
                {
                    AddPartInvoiceRow xrow = (AddPartInvoiceRow)row;
                    if (MarkRows && !xrow.isChecked)
                        continue;
                    WHPart xpart = new WHPart();
                    xpart.company_id = SessionInfo.Instance.company_id;
                    xpart.vendor_id = svendor.vendor_id;
                    xpart.alt_num = xrow.ALT.Text;
                    xpart.type = 0;
                    xpart.inv_no = addInvNo.Text;
                    xpart.list = xrow.GetList();
                    xpart.net = xrow.GetNet();
                    xpart.price = (xrow.GetAmnt() / ((xrow.GetCount() > 0) ? xrow.GetCount() : 1));
                    xpart.envelope_id = env_id;
                    xpart.qty = xrow.GetCount();
                    xpart.oem_number = xrow.OEM.Text;
                    xpart.db_ref = xrow.db_ref;
                    xpart.line_description = xrow.Desc.Text;
                    xpart.core_charge = (xrow.IsCore.IsChecked == true) ? 1 : 0;
                    if (addStatus.SelectedIndex == 3)
                    {
                        if (xpart.net > 0)
                        {
                            list.Add(xpart);
                        }
                    }
                    else
                    {
                        list.Add(xpart);
                    }
                    ttl = ttl + xrow.GetAmnt();
                }
            }

            WHInvoice xinv = new WHInvoice()
            {
                date_invoice = addInvDate.SelectedDate ?? DateTime.Today,
                date_shipped = addDate.SelectedDate ?? DateTime.Today,
                ro_num = ro,
                inv_no = invNo,
                envelope_id = env_id,
                parts = (decimal.TryParse(ttl.ToString(), out decimal o) ? o : 0),
                total = (decimal.TryParse(ttl.ToString(), out decimal p) ? p : 0),
                freight = (decimal.TryParse(addFrgh.Text, out decimal j) ? j : 0),
                tax = (decimal.TryParse(addInvTax.Text, out decimal l) ? l : 0),
                vendor_id = svendor.vendor_id,
                Items = Helpers.Helpers.GetInvItemsFromPatrs(list)
            };
            if (cur_inv_date > DateTime.MinValue)
            {
                xinv.Params.Add(new WHInvoiceParam()
                {
                    param = InvoiceParamsName.INV_CUR_DATE,
                    value = cur_inv_date.ToString("MM/dd/yyyy")
                });
            }

            PrintClass.PrintReturn(xinv.Items, svendor, xinv, car, false, "");
        }
        /// <summary>
        /// Posts the form as a return first and prints only if that succeeds. The controls are read
        /// after Save has closed the window, and the values are still held in them.
        /// </summary>
        private async void Printret_Click(object sender, RoutedEventArgs e)
        {
            if (!Check())
                return;
            List<WHPart> list = new List<WHPart>();
            SubletVendorItem svendor = (SubletVendorItem)((Label)addVendor.SelectedItem).Tag;
            string invNo = addInvNo.Text;
            string ro = addRO.Text;
            long env_id = (CaseNo.Tag != null) ? ((WFItem)CaseNo.Tag).Envelope_id : 0;
            string car = (CaseNo.Tag != null) ? ((WFItem)CaseNo.Tag).GetYMM() : "";
            double ttl = 0;
            if (!await Save(false, false, false, true))
            {
                return;
            }
            foreach (object row in TABLE.Children)
            {
                if (row is AddPartInvoiceRow)
                {
                    AddPartInvoiceRow xrow = (AddPartInvoiceRow)row;
                    if (MarkRows && !xrow.isChecked)
                        continue;
                    WHPart xpart = new WHPart();
                    xpart.company_id = SessionInfo.Instance.company_id;
                    xpart.vendor_id = svendor.vendor_id;
                    xpart.alt_num = xrow.ALT.Text;
                    xpart.type = 0;
                    xpart.inv_no = addInvNo.Text;
                    xpart.list = xrow.GetList();
                    xpart.net = xrow.GetNet();
                    xpart.price = (xrow.GetAmnt() / ((xrow.GetCount() > 0) ? xrow.GetCount() : 1));
                    xpart.envelope_id = env_id;
                    xpart.qty = xrow.GetCount();
                    xpart.oem_number = xrow.OEM.Text;
                    xpart.db_ref = xrow.db_ref;
                    xpart.line_description = xrow.Desc.Text;
                    xpart.core_charge = (xrow.IsCore.IsChecked == true) ? 1 : 0;
                    if (addStatus.SelectedIndex == 3)
                    {
                        if (xpart.net > 0)
                        {
                            list.Add(xpart);
                        }
                    }
                    else
                    {
                        list.Add(xpart);
                    }
                    ttl = ttl + xrow.GetAmnt();
                }
            }

            WHInvoice xinv = new WHInvoice()
            {
                date_invoice = addInvDate.SelectedDate ?? DateTime.Today,
                date_shipped = addDate.SelectedDate ?? DateTime.Today,
                ro_num = ro,
                inv_no = invNo,
                envelope_id = env_id,
                parts = (decimal.TryParse(ttl.ToString(), out decimal o) ? o : 0),
                total = (decimal.TryParse(ttl.ToString(), out decimal p) ? p : 0),
                freight = (decimal.TryParse(addFrgh.Text, out decimal j) ? j : 0),
                tax = (decimal.TryParse(addInvTax.Text, out decimal l) ? l : 0),
                vendor_id = svendor.vendor_id,
                Items = Helpers.Helpers.GetInvItemsFromPatrs(list)
            };
            if (cur_inv_date > DateTime.MinValue)
            {
                xinv.Params.Add(new WHInvoiceParam()
                {
                    param = InvoiceParamsName.INV_CUR_DATE,
                    value = cur_inv_date.ToString("MM/dd/yyyy")
                });
            }

            PrintClass.PrintReturn(xinv.Items, svendor, xinv, car, false, "");
        }

        /// <summary>
        /// CheckAllowedStatus can switch to the first visible status and stop here, and that new
        /// selection raises this handler again. Status 5 shows the print button, and for an invoice
        /// already saved also the auto-print button. Statuses 5 and 6 show the reason field.
        /// </summary>
        private void addStatus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int stat = addStatus.SelectedItem.GetIntTag();
            if (!CheckAllowedStatus())
                return;
            if (stat == 5)
            {
                Printret.Visibility = Visibility.Visible;
                if (this.inv != null)
                {
                    if (this.inv.id > 0)
                    {
                        PrintretAuto.Visibility = Visibility.Visible;
                    }
                }
            }
            if (addReason != null)
            {
                if (stat == 5 || stat == 6)
                {
                    addReason.Visibility = Visibility.Visible;
                    addReasonLabel.Visibility = Visibility.Visible;
                }
                else
                {
                    addReason.Visibility = Visibility.Collapsed;
                    addReasonLabel.Visibility = Visibility.Collapsed;
                }
            }

        }

        /// <summary>
        /// When the selected status Label is hidden, the first visible one is selected and false is
        /// returned so the caller stops. It returns true otherwise.
        /// </summary>
        private bool CheckAllowedStatus()
        {
            if (addStatus.SelectedItem != null)
                if (addStatus.SelectedItem is Label)
                    if (((Label)addStatus.SelectedItem).Visibility != Visibility.Visible)
                    {
                        foreach (object O in addStatus.Items)
                        {
                            if (O is Label)
                            {
                                if (((Label)O).Visibility == Visibility.Visible)
                                {
                                    addStatus.SelectedItem = O;
                                    return false;
                                }
                            }
                        }
                    }
            return true;
        }

        /// <summary>
        /// Saves, then opens the return copy built in Save.
        /// </summary>
        private void SaveKillBtn_Click(object sender, RoutedEventArgs e)
        {
            Save(false, false, true);
        }
        /// <summary>
        /// Stops and disposes the image timer when the window closes by any route, and ignores any
        /// exception.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (timer != null)
            {
                try
                {
                    timer.Stop();
                    timer.Dispose();
                }
                catch { }
            }
        }

        /// <summary>
        /// Toggles the header check and applies it to every entered row.
        /// </summary>
        private void Check_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isChecked)
            {
                isChecked = false;
            }
            else
            {
                isChecked = true;
            }
            CheckLines.Visibility = (isChecked) ? Visibility.Visible : Visibility.Collapsed;
            SetRowCheck();
        }

        private void SetRowCheck()
        {
            foreach (object O in TABLE.Children)
            {
                if (O is AddPartInvoiceRow)
                {
                    AddPartInvoiceRow t = (AddPartInvoiceRow)O;
                    t.SetCheck(isChecked);
                }
            }
        }

        private void AddInv_Click(object sender, RoutedEventArgs e)
        {
            InvoicePicsWindow wd = new InvoicePicsWindow(false);
            wd.Show();
        }

        private void ShowAllLineBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetElipseLines();
        }

        private void SetElipseLines()
        {
        }

        private void ShowAllLines()
        {
            if (DetList.Children.Count == 0)
                return;
            FilterDetailText.Text = "";
            ResDetFilter.Visibility = Visibility.Hidden;
            foreach (object O in DetList.Children)
            {
                if (O is AddPartInvoiceDetRow)
                {
                    AddPartInvoiceDetRow xdet = (AddPartInvoiceDetRow)O;
                    if (ShowAllLine)
                    {
                        if (xdet.isNonPartLine)
                        {
                            xdet.SetColapse(false);
                        }
                    }
                    if (!ShowAllLine)
                    {
                        if (xdet.isNonPartLine)
                        {
                            xdet.SetColapse(true);
                        }
                    }
                    if (!xdet.isNonPartLine)
                    {
                        xdet.SetColapse(false);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the change history of an invoice already saved, passing 3 as the object kind.
        /// </summary>
        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (inv != null)
            {
                if (inv.id > 0)
                {
                    ObjHistoryWindow history = new ObjHistoryWindow(3, inv.id);
                    history.Load();
                    history.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Highlights the clicked filter pad by Tag. Tag 1 shows parts, 2 shows labor and 3 shows
        /// all. A pad that is not a Label throws, and the exception is ignored.
        /// </summary>
        private void DetFilterClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Label x = (Label)sender;
                foreach (Label xx in DetFilterPads.Children)
                {
                    if (xx.Tag.ToString() == x.Tag.ToString())
                    {
                        xx.Background = "#FF6C6767".ToBrush();
                    }
                    else
                    {
                        xx.Background = "#00FFFFFF".ToBrush();
                    }
                }
                if (x.Tag.ToString() == "1")
                {
                    SetDetLines(DetailFilter.PARTS);
                }
                if (x.Tag.ToString() == "2")
                {
                    SetDetLines(DetailFilter.LABORS);
                }
                if (x.Tag.ToString() == "3")
                {
                    SetDetLines(DetailFilter.ALL);
                }
            }
            catch { }
        }
        /// <summary>
        /// Returns true when no open window is titled "AddPartInvoice", and false when one is.
        /// </summary>
        public static bool IsOpenWIndow()
        {
            foreach (Window w in Application.Current.Windows)
            {
                if (w.Title == "AddPartInvoice")
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Records the filter and collapses or shows estimate rows to match. Parts shows each
        /// part's first row per unique_sequence, and only when its act_price is positive. For
        /// example, two rows with sequence 7 where the first is priced 50 show the first and
        /// collapse the second. Labors shows labor rows, and All shows every row.
        /// </summary>
        private void SetDetLines(DetailFilter PARTS)
        {
            gDetFilter = PARTS;
            if (DetList.Children.Count == 0)
                return;
            FilterDetailText.Text = "";
            ResDetFilter.Visibility = Visibility.Hidden;
            List<int> qqq = new List<int>();
            foreach (object O in DetList.Children)
            {
                if (O is AddPartInvoiceDetRow)
                {
                    AddPartInvoiceDetRow xdetLine = (AddPartInvoiceDetRow)O;
                    switch (PARTS)
                    {
                        case DetailFilter.PARTS:

                            if (xdetLine.IsPart())
                            {
                                if (!qqq.Contains(xdetLine.detail.unique_sequence))
                                {
                                    if (xdetLine.detail.act_price > 0)
                                    {
                                        xdetLine.SetColapse(false);
                                    }
                                    else
                                    {
                                        xdetLine.SetColapse(true);
                                    }
                                    qqq.Add(xdetLine.detail.unique_sequence);
                                }
                                else
                                {
                                    xdetLine.SetColapse(true);
                                }
                            }
                            else
                            {
                                xdetLine.SetColapse(true);
                            }

                            break;
                        case DetailFilter.LABORS:
                            if (xdetLine.IsLabor())
                            {
                                xdetLine.SetColapse(false);
                            }
                            else
                            {
                                xdetLine.SetColapse(true);
                            }
                            break;
                        case DetailFilter.ALL:
                            xdetLine.SetColapse(false);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Payer index 4 shows the employee picker. Changes made before the window has loaded are
        /// ignored.
        /// </summary>
        private void addWPay_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.IsLoaded)
                return;

            if (addWPay.SelectedIndex == 4)
            {
                addEmployee.Visibility = Visibility.Visible;
            }
            else
            {
                addEmployee.Visibility = Visibility.Collapsed;
            }
        }

        private void OnlyMyRoBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetElipseRo();
        }

        /// <summary>
        /// Skips the text change that follows a selection, closes the dropdown when the text is
        /// cleared, and otherwise searches the combo's items.
        /// </summary>
        private void addVendor_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ComboSelected)
            {
                ComboSelected = false;
                return;
            }
            if (((TextBox)e.OriginalSource).Text == "")
            {
                addVendor.IsDropDownOpen = false;
            }

            ControlHelper.SearchInCmb(sender, e);
        }
        private bool k = false;
        private void addVendor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                k = true;
            }
            else
            {
                k = false;
            }
        }
        /// <summary>
        /// Set by each vendor selection, so the text change the selection causes is not treated as
        /// typing.
        /// </summary>
        private bool ComboSelected = false;
        private void addVendor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboSelected = true;
        }

        /// <summary>
        /// Tints the combo when the selection came from an estimate row's default vendor. The flag
        /// is cleared, so the next selection gets the normal background.
        /// </summary>
        private void addVendor_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (row_vendor_set)
            {
                addVendor.Background = "#FFDE5555".ToBrush();
            }
            else
            {
                addVendor.Background = "#FFE6E6E6".ToBrush();
            }
            row_vendor_set = false;
        }
        /// <summary>
        /// Each edit to the invoice number restarts the duplicate check and clears its warning
        /// until the check runs.
        /// </summary>
        private void addInvNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.IsLoaded)
                return;

            ProcessCheckInv();
            SameInvNums.Content = "";
            addInvNo.Background = "#FFFFFFFF".ToBrush();
        }

        /// <summary>
        /// Debounce: the check runs 5 s after the last keystroke. For example, keys at 0, 1 and 2 s
        /// give a single check at about 7 s.
        /// </summary>
        private void ProcessCheckInv()
        {
            if (!check_timer.Enabled)
            {
                check_timer.Interval = 5000;
                check_timer.Enabled = true;
                check_timer.Start();
            }
            else
            {
                check_timer.Stop();
                check_timer.Start();
            }
        }

        /// <summary>
        /// Runs on a pool thread and reads the number and vendor through the Dispatcher. Numbers
        /// shorter than 4 characters are not checked. This invoice's id is excluded and the vendor
        /// is passed to the lookup. Any matches are listed in SameInvList, and the number field is
        /// tinted with the warning text.
        /// </summary>
        private async void CheckTimerTick(object sender, ElapsedEventArgs e)
        {

            check_timer.Stop();
            check_timer.Enabled = false;
            string squery = "";
            int vendor = 0;
            await Dispatcher.BeginInvoke(new Action(() => 
            {
                squery = addInvNo.Text.Trim();
                vendor = GetVendorId();
            }));

            if (String.IsNullOrEmpty(squery))
            {
                return;
            }
            if (squery.Length < 4)
            {
                return;
            }
            List<WHInvoice> invs = await DataReader.CheckInvoiceNum(squery, ((this.inv != null) ? this.inv.id : 0), vendor, true);
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                SameInvList.Children.Clear();
            }));
            if (invs.Count > 0)
            {
                foreach (WHInvoice i in invs)
                {
                    await Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SameInvList.Children.Add(new WHInvoiceRow(i, SameInvList.Children.Count, false, ""));
                    }));
                }
                await Dispatcher.BeginInvoke(new Action(() => 
                {
                    addInvNo.Background = "#FFEE6F6F".ToBrush();
                    SameInvNums.Content = "Same invoices found";
                }));
            }
            else
            {
                await Dispatcher.BeginInvoke(new Action(() => 
                {
                    addInvNo.Background = "#FFFFFFFF".ToBrush();
                    SameInvNums.Content = "";
                }));
            }
        }

        private void SameInvNums_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SameInvListGrid.Visibility=Visibility.Visible;
        }

        private void Label_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            SameInvListGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Set by SetVendor, and read and cleared by addVendor_SelectionChanged_1.
        /// </summary>
        private bool row_vendor_set = false;

        /// <summary>
        /// Lets the user pick a cached draft and loads it into this window.
        /// </summary>
        private void Label_MouseDown_2(object sender, MouseButtonEventArgs e)
        {
            InvCacheWindow wd = new InvCacheWindow();
            wd.LoadInvoices();
            wd.ShowDialog();

            WHCacheInvoice invc = wd.set_cache_inv;
            if (invc != null)
            {
                LoadFromCache(invc);
            }
        }

        /// <summary>
        /// Stores a snapshot in a new cache entry on each click, separate from the automatic draft
        /// held in cacheInvoice. Failures are ignored.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                WHInvoice invoice = CreateInvoice();
                WHCacheInvoice whq = new WHCacheInvoice()
                {
                    invoice = invoice
                };
                InvoiceCacheBroker.SaveItem(whq);
            }
            catch { }
        }

        /// <summary>
        /// After confirmation, closes the window without deleting the draft, then deletes the
        /// invoice on the server. A locked date period is listed and nothing more happens. On
        /// success the invoice is also removed from DefaultData.
        /// </summary>
        private async void DelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (inv != null)
            {
                if (inv.id > 0)
                {
                    if (WMessageBox.Show("Are you sure want to delete Invoice " + inv.inv_no, true, true, false) == Data.DialogResult.OK)
                    {
                        try
                        {
                            MClose(false);
                            var inv_del_res = await DataReader.DeleteInvoice(inv.id);
                            if (!inv_del_res.del_res)
                            {
                                string mstr = "";
                                foreach (var xr in inv_del_res.staitments)
                                {
                                    mstr = mstr
                                        + DateHelper.DateTimeGEtDateFromUnix(xr.date_from.ToString()).ToString("MM/dd/yyyy")
                                        + " - " + DateHelper.DateTimeGEtDateFromUnix(xr.date_to.ToString()).ToString("MM/dd/yyyy")
                                        + " " + DefaultData.Instance.GetNameOfUser(xr.user_id)
                                        + "\r\n"
                                        ;
                                }
                                WMessageBox.Show("Invoice date is locked" + "\r\n" + mstr, false, false, true);
                                return;
                            }
                            DefaultData.Instance.DeleteInvoice(inv);
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the payroll deduction for the loaded invoice and the selected employee, using the
        /// same formula as CheckEmplPay but without its status and payer checks.
        /// </summary>
        private void AddPayroll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WHInvoice invoice = this.inv;
                int upay = GetComboBox(addEmployee);
                PayRollItem item = new PayRollItem()
                {
                    envelope_id = invoice.envelope_id,
                    date = invoice.date_invoice,
                    status = 0,
                    comment = "inv: " + invoice.inv_no + " " + invoice.date_invoice.ToString("MM/dd/yyyy"),
                    env_no = invoice.ro_num,
                    type = 0,
                    user_id = upay,
                    vehicle = CaseNo.Text
                };
                double u_rate = DefaultData.Instance.GetRateUser(upay);
                decimal w_rate = (u_rate != 0) ? (invoice.total / Convert.ToDecimal(u_rate)) : 1;
                item.rate = u_rate;
                item.hours = -(Convert.ToDouble(w_rate));
                item.amnt = Convert.ToDouble(invoice.total);
                AddPayRollItemWindow xItem = new AddPayRollItemWindow(item);
                xItem.Comment.Text = item.comment;
                xItem.Total.Content = (item.rate * item.hours).ToString("F2");
                xItem.Show();
            }
            catch { }
        }

        /// <summary>
        /// Set only by SaveAndrepLine_Click, so that Save opens AssignCustomDetail for status index
        /// 3 even when number checking is off.
        /// </summary>
        private bool forceRepLine = false;

        private void SaveAndrepLine_Click(object sender, RoutedEventArgs e)
        {
            forceRepLine = true;
            Save();
        }
    }
}
