/*
 * Builds and refreshes the parts views of a case screen for one WFItem envelope and reacts to
 * application-wide events. The constructor attaches RiseEvent to the shared WFEventManager, and
 * RiseEvent sends each event type to its handler. RefreshParts filters the envelope's detail lines
 * into parts_list and fills PartEstList, then adds a CoreModalWindow for each invoice item that
 * matches no line. SetParts reads parts_list through CheckExstPart to colour PartList rows, so its
 * marks reflect whatever RefreshParts last built. Rows are built through awaited Dispatcher calls,
 * one per row, and the lists are padded with invisible spacers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse;
using IxroVio.Forms.WHouse.Items;
using IxroVio.Helpers;
using IxroVio.ViewModels;

namespace IxroVio.Forms.CaseControls
{

    public partial class CaseNewFlow : System.Windows.Controls.ContentControl, IDisposable
    {
        /// <summary>
        /// Envelope being shown. Its Envelope_id selects invoices and sale parts, and its det_list
        /// feeds the parts views. RiseEvent checks it for null before payroll work, but
        /// RefreshParts and SetParts use it directly, so it must be set before they run.
        /// </summary>
        public WFItem env;
        List<WHPart> parts = new List<WHPart>();
        /// <summary>
        /// The constructor replaces this instance with a new one.
        /// </summary>
        CaseNewMenu cm = new CaseNewMenu(true);

        List<AddInfoItem> add_info;
        MiniForms.ImagePad temp_imG;
        System.Windows.Controls.WrapPanel temp_wp;
        System.Windows.Controls.StackPanel temp_grid;
        System.Windows.Controls.Label temp_lb;

        /// <summary>
        /// Its parts become PartSchList rows in RefreshOrder and SetParts. RefreshOrder also passes
        /// its invoices to each row's receive schedule.
        /// </summary>
        AddData env_data = new AddData();
        /// <summary>
        /// SetParts reads this list. RefreshParts builds a local list of the same name from the
        /// warehouse invoices and leaves this field unchanged.
        /// </summary>
        public List<WHInvoiceItem> prlist = new List<WHInvoiceItem>();
        public List<WHInvoice> invlist = new List<WHInvoice>();

        /// <summary>
        /// Shared event manager; the constructor attaches RiseEvent to its RiseAction.
        /// </summary>
        WFEventManager _event;
        /// <summary>
        /// Set to true at the end of RefreshParts and SetParts, even when their padding step
        /// throws, because that exception is caught.
        /// </summary>
        bool xLoaded = false;

        public ColItem col;

        public List<string> AddFileName = new List<string>();

        public string fLAB = "";
        public string fOP = "";
        public EditData editdata = new EditData();

        public System.Windows.Controls.Grid MAINg = null;
        public System.Windows.Controls.Grid SuperMain;

        public CloseEvent closeEvent;
        int fUid = 0;
        /// <summary>
        /// Details that RefreshParts accepted for display, at most one per unique_sequence.
        /// CheckExstPart searches this list first to decide whether an invoice item is already
        /// shown.
        /// </summary>
        public List<DetailItem> parts_list = new List<DetailItem>();
        internal CaseCommentItem CommentCollection = new CaseCommentItem("");
        List<System.Windows.Controls.ContentControl> cc = new List<System.Windows.Controls.ContentControl>();
        int k2 = -1;
        public List<WHInvoiceRow> whs = new List<WHInvoiceRow>();
        public bool isImageFlow = false;
        public int k = 1;
        double price = 0;

        string search = "";
        public Dictionary<string, string> DefTemp = new Dictionary<string, string>();
        public Dictionary<string, string> DefData = new Dictionary<string, string>();
        int fCSTMHRS = 0;
        System.Windows.Forms.Timer saveown_timer = new System.Windows.Forms.Timer();
        public int upperline;

        public int init;
        public int k1;
        public bool dateBool = false;
        public bool noBool = false;
        public bool totalBool = false;
        public int cursorPosition = 0;
        bool DialogMaximized;
        double env_pm;
        bool isDamageEditable;
        /// <summary>
        /// Sets DataContext to the shared language view model before the setup helpers run. It then
        /// hooks RiseEvent to WFEventManager, so the control receives events raised through
        /// RiseAction, and SetTAbs runs last.
        /// </summary>
        public CaseNewFlow()
        {
            InitializeComponent();
            this.DataContext = LanguageVM.INS;
            cm = new CaseNewMenu(true);
            RefferalSet();

            SetDTABLE();
            SetComboFilters();
            _event = WFEventManager.Instance;
            _event.RiseAction += RiseEvent;
            SetTAbs();
        }
        /// <summary>
        /// Switches the pane to tab x. It calls this control's Dispose, uses cFlow as MAINg when
        /// none is set, and rebuilds MainScroll through DrawAddInfo. It then re-enables every
        /// Button in mButtonsList and disables only the one for x. For example, x = 4 leaves InvBtn
        /// disabled, while a value with no case, such as 3, leaves every button enabled.
        /// </summary>
        public void ShowPicTab(int x)
        {
            Dispose();
            if (MAINg == null) { MAINg = cFlow; }

            MainScroll.Children.Clear();

            DrawAddInfo(x);
            foreach (var b in mButtonsList.Children)
            {

                // Only direct Button children are re-enabled; other element types in mButtonsList
                // are skipped.
                if (b is System.Windows.Controls.Button)
                {
                    ((System.Windows.Controls.Button)b).IsEnabled = true;
                    ((System.Windows.Controls.Button)b).UpdateLayout();
                }
            }
            switch (x)
            {
                default: { return; }
                case 2:
                    {
                        SuppBtn.IsEnabled = false;
                        SuppBtn.UpdateLayout();
                        break;
                    }
                case 1:
                    {
                        DetBtn.IsEnabled = false;
                        DetBtn.UpdateLayout();
                        break;
                    }
                case 4:
                    {
                        InvBtn.IsEnabled = false;
                        InvBtn.UpdateLayout();
                        break;
                    }
                case 5:
                    {
                        ComplBtn.IsEnabled = false;
                        ComplBtn.UpdateLayout();
                        break;
                    }

            }
        }

        /// <summary>
        /// Rebuilds PartSchList from env_data.parts. Each step is an awaited Dispatcher call, so
        /// the clear finishes before the first row is made and each row is added before the next is
        /// created.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> RefreshOrder()
        {
            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                PartSchList.Children.Clear();
            }));

            foreach (WHPart scp in env_data.parts)
            {
                string colorp = "#979797";
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The stripe colour comes from the live child count on the UI thread. An even
                    // count gives #7F7F7F, so the first row (count 0) is #7F7F7F and the second is
                    // #979797.
                    if (PartSchList.Children.Count % 2 == 0) { colorp = "#7F7F7F"; }

                    CaseFlowPartRow fp = new CaseFlowPartRow(scp);
                    fp.mBorder.Background = colorp.ToBrush();
                    fp.SetRecieveSch(env_data.invoices);
                    fp.SetRecSchDate();
                    PartSchList.Children.Add(fp);
                }));

            }
            return true;
        }

        /// <summary>
        /// Rebuilds PartEstList and parts_list for env. A detail line passes when CheckDetailForMe
        /// accepts it for the current session, its part_type contains PA or its operation_type is
        /// OP13, its part_type is not PAE and its qty is non-zero. A line whose unique_sequence
        /// repeats is skipped.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> RefreshParts()
        {
            await this.Dispatcher.BeginInvoke(new Action(() => { PartEstList.Children.Clear(); }));

            // Gathers the items of every warehouse invoice whose Envelope_id equals env's. This
            // local hides the prlist field.
            List<WHInvoiceItem> prlist = new List<WHInvoiceItem>();
            foreach (WHInvoice inv in DefaultData.Instance.whInvoices.Where(x => x.Envelope_id == env.Envelope_id).ToList())
            {
                foreach (WHInvoiceItem row in inv.Items) { prlist.Add(row); }
            }
            bool spr = false;
            List<int> aprts = new List<int>();
            var h_stats = DefaultData.Instance.GetStatusHistory(env.Envelope_id);
            int k = PartEstList.Children.Count + 1;
            parts_list.Clear();
            foreach (DetailItem d in env.det_list)
            {
                if (d.CheckDetailForMe(SessionInfo.Instance))
                {
                    k = k + 1;
                    if (d.part_type.Contains("PA") || d.operation_type == "OP13")
                    {
                        if (d.part_type != "PAE" && d.qty != 0)
                        {
                            WHPart sp;
                            DefaultData.Instance.GetSimilarWHPart(d.oem_number, out sp, d.alt_num);

                            // Only the first detail with a given unique_sequence produces a row
                            // and enters parts_list.
                            if (!aprts.Contains(d.unique_sequence))
                            {
                                aprts.Add(d.unique_sequence);
                                parts_list.Add(d);

                                string colorp = "#979797";
                                // Stripes by the accepted-part count after adding: the first row
                                // is #979797, the second #7F7F7F, and so on.
                                if (aprts.Count % 2 == 0) { colorp = "#7F7F7F"; }

                                await this.Dispatcher.BeginInvoke(new Action(() =>
                                {

                                    CaseFlowPartRow fp = new CaseFlowPartRow(d, sp, this);

                                    // A part with no match and no alternate number gets a click
                                    // handler on its name.
                                    if (d.oem_number == "No mached" && d.alt_num == "") { fp.mName.MouseUp += ViewPart_Click; }
                                    fp.mBorder.Background = colorp.ToBrush();
                                    fp.SetRecieveSch(prlist);
                                    var spart = DefaultData.Instance.sale_parts.Where(x => x.e_id == env.Envelope_id && x.line_id == d.line_ref).FirstOrDefault();
                                    (fp.mQty as ExtTextBox).Text = Math.Round((double)d.qty, 2).ToString();
                                    // Status 35 shows the full qty as stock. Otherwise stock, sale
                                    // and invoice come from the sale_parts entry for this envelope
                                    // and line_ref, and show 0 when the entry is missing or its
                                    // value is not positive. For example, a QBQty of -2 shows 0
                                    // and a QBSale of 3.456 rounds to 3.46.
                                    if (d.status_id == 35)
                                        (fp.mStock as ExtTextBox).Text = Math.Round((double)d.qty, 2).ToString();
                                    else
                                        (fp.mStock as ExtTextBox).Text = Math.Round(((spart != null && spart.QBQty > 0) ? spart.QBQty : 0.0), 2).ToString();
                                    (fp.mSale as ExtTextBox).Text = Math.Round(((spart != null && spart.QBSale > 0) ? spart.QBSale : 0.0), 2).ToString();
                                    (fp.mInvoice as ExtTextBox).Text = Math.Round(((spart != null && spart.QBInvoice > 0) ? spart.QBInvoice : 0.0), 2).ToString();
                                    // The checkbox is enabled when there is no role or the role
                                    // lacks ViewOpertionsColumn, and disabled otherwise.
                                    fp.mChk.IsEnabled = (SessionInfo.Instance.Role == null || !SessionInfo.Instance.Role.ViewOpertionsColumn) ? true : false;
                                    fp.SetRecSchDate();
                                    PartEstList.Children.Add(fp);

                                }));
                            }
                        }
                    }
                }
            }

            foreach (WHInvoiceItem p in prlist)
            {
                bool isLine;
                bool chex = CheckExstPart(p, env.det_list, parts_list, out isLine);
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Adds a CoreModalWindow only for an item with is_core of zero or less that is
                    // neither in parts_list by a non-zero id nor linked to any det_list line. The
                    // window spans eight grid columns.
                    if (p.is_core <= 0 && !((chex == true && (p.unique_seq > 0 || p.db_ref > 0)) || isLine == true))
                    {


                        CoreModalWindow cmw = new CoreModalWindow(p);
                        Grid.SetColumn(cmw, 0);
                        Grid.SetColumnSpan(cmw, 8);
                        cmw.Margin = new Thickness(2, -6, -8, 2);
                        PartEstList.Children.Add(cmw);
                    }
                }));
                spr = (spr) ? false : true;
            }

            // Pads PartEstList to an even child count. x is 1 when the count is odd, which adds
            // one invisible 42-high ComboItem, so 5 children become 6.
            try
            {
                int x = 0;

                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    x = ((PartEstList.Children.Count)) % 2;
                }));

                int i = 0;
                while (i < x)
                {
                    await this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ComboItem ci = new ComboItem();
                        ci.MinHeight = 42;
                        ci.Opacity = 0;
                        PartEstList.Children.Add(ci);
                    }));

                    i++;
                }
            }
            catch
            {

            }

            xLoaded = true;
            return true;
        }

        /// <summary>
        /// Rebuilds PartList from the prlist field, with one CaseFlowPrtRow per item whose is_core
        /// is zero or less. The row's check background turns #26726B when CheckExstPart finds the
        /// item in parts_list, or #989898 when it matches only a det_list line. Both cannot apply,
        /// because CheckExstPart leaves isLine false whenever it returns true.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SetParts()
        {
            await this.Dispatcher.BeginInvoke(new Action(() => { PartList.Children.Clear(); }));

            // plist refers to the same list object as the field, not a copy.
            List<WHInvoiceItem> plist = prlist;

            bool spr = false;

            foreach (WHInvoiceItem p in plist)
            {
                if (p.is_core <= 0)
                {
                    bool isLine;
                    bool chex = CheckExstPart(p, env.det_list, parts_list, out isLine);

                    await this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        bool colorp = false;
                        if (PartList.Children.Count % 2 == 0) { colorp = true; }

                        CaseFlowPrtRow fp;

                        fp = new CaseFlowPrtRow(p, this);


                        PartList.Children.Add(fp);

                        if (chex == true && (p.unique_seq > 0 || p.db_ref > 0))
                        {
                            fp.CheckBack.Background = "#26726B".ToBrush();
                        }
                        if (isLine == true)
                        {
                            fp.CheckBack.Background = "#989898".ToBrush();
                        }

                    }));

                    spr = (spr) ? false : true;

                }
            }

            // Here padding adds one spacer when the count is even, including zero: 0 rows get one
            // spacer and 3 rows get none. An exception anywhere in this block is caught, and the
            // rest of it is skipped.
            try
            {
                int x = 0;

                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    x = ((PartList.Children.Count + 1)) % 2;
                }));

                int i = 0;
                while (i < x)
                {
                    await this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ComboItem ci = new ComboItem();
                        ci.MinHeight = 42;
                        ci.Opacity = 0;
                        PartList.Children.Add(ci);
                    }));

                    i++;
                }

                // Appends one row per env_data.parts entry to PartSchList. This method does not
                // clear PartSchList and skips the receive-schedule setup that RefreshOrder
                // performs.
                foreach (WHPart scp in env_data.parts)
                {
                    string colorp = "#979797";
                    await this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (PartSchList.Children.Count % 2 == 0) { colorp = "#7F7F7F"; }

                        CaseFlowPartRow fp = new CaseFlowPartRow(scp);
                        fp.mBorder.Background = colorp.ToBrush();

                        PartSchList.Children.Add(fp);
                    }));

                }
            }
            catch
            {

            }

            xLoaded = true;
            return true;
        }

        /// <summary>
        /// Returns true when part_list holds a detail whose unique_sequence equals p.unique_seq or
        /// whose db_reference equals p.db_ref, ignoring any id that is zero on p; isLine is then
        /// false. Otherwise isLine reports the same test against det_list. For example, p with
        /// unique_seq 0 and db_ref 7, matched only by a det_list line, returns false with isLine
        /// true.
        /// </summary>
        private bool CheckExstPart(WHInvoiceItem p, List<DetailItem> det_list, List<DetailItem> part_list, out bool isLine)
        {
            isLine = false;
            foreach (DetailItem pp in part_list)
            {
                if ((pp.unique_sequence == p.unique_seq && p.unique_seq != 0) || (pp.db_reference == p.db_ref && p.db_ref != 0))
                    return true;
            }

            foreach (DetailItem pp in det_list)
            {
                if ((pp.unique_sequence == p.unique_seq && p.unique_seq != 0) || (pp.db_reference == p.db_ref && p.db_ref != 0))
                    isLine = true;
            }
            return false;
        }

        /// <summary>
        /// Handler for RiseAction that sends each event to this control's handler. SetPEX and
        /// SetRePEX both go to CheckPexRow, only Image_uploaded is awaited, and any event not
        /// listed is ignored.
        /// </summary>
        private async void RiseEvent(object sender, IxroVio.EvenManager.Events ev, object data)
        {
            switch (ev)
            {
                case IxroVio.EvenManager.Events.SMSMessage:
                    SetNewMsg(data);
                    break;
                case IxroVio.EvenManager.Events.PayRollSaved:
                    if (env != null)
                    {
                        AddAutoPayRoll(env.det_list);
                    }
                    break;
                case IxroVio.EvenManager.Events.SetCaseBTTotals:
                    SetTotalsBTEst();
                    break;
                case IxroVio.EvenManager.Events.SetPEX:
                    CheckPexRow(data);
                    break;
                case IxroVio.EvenManager.Events.SetRePEX:
                    CheckPexRow(data);
                    break;
                case IxroVio.EvenManager.Events.AssignedEmployee:
                    CheckAssignRow(data);
                    break;
                case IxroVio.EvenManager.Events.EditCustomLineInCase:
                    EditCustomLineInCase(data);
                    break;
                case IxroVio.EvenManager.Events.UpdateRecieveSchPartsDate:
                    SetChPartRecDate(data);
                    break;
                case IxroVio.EvenManager.Events.InvoiceSaved:
                    LoadInvoces();
                    break;
                case IxroVio.EvenManager.Events.UnselectMarkedPart:
                    UnselectMarkedPartVoid();
                    break;

                case IxroVio.EvenManager.Events.Image_uploaded:
                    await ImageUploaded(data);
                    break;

                case IxroVio.EvenManager.Events.UpdateEdit:
                    UpdateEditCase(data);
                    break;
                case IxroVio.EvenManager.Events.AddTemplate:
                    // Calls data.ToString() directly, so this event, like MarkAllDrop, needs
                    // non-null data.
                    AddTemp(data.ToString());
                    break;
                case IxroVio.EvenManager.Events.AddNewTemplate:
                    AddNewTemplate(data);
                    break;
                case IxroVio.EvenManager.Events.UpdateEditTemplate:
                    LoadTempl();
                    break;
                case IxroVio.EvenManager.Events.ComparePayRoll:
                    TakeRows(data);
                    break;
                case IxroVio.EvenManager.Events.UpdateCaseNewFlowMessages:
                    LoadMessages();
                    break;
                case IxroVio.EvenManager.Events.SetPersonsForCase:
                    DrawBT();
                    break;
                case IxroVio.EvenManager.Events.MarkAllDrop:
                    int activeCol;
                    // A value that does not parse leaves activeCol at 0.
                    int.TryParse(data.ToString(), out activeCol);
                    DropMarkAll(activeCol);
                    break;
                case IxroVio.EvenManager.Events.FrozenAssign:
                    FrozenAssignSet(data);
                    break;
            }
        }

    }

}
