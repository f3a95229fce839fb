/*
 * Builds and refreshes the content of a case view: the constructor sets up the menu and subscribes
 * to the shared event manager, ShowPicTab switches the main area between numbered sections, and
 * the async Refresh and Set methods rebuild the row lists. Every list change runs inside an
 * awaited Dispatcher.BeginInvoke, so rows are created on the UI thread and added in order, with
 * backgrounds alternating between two greys. RefreshParts clears and refills parts_list before it
 * lists invoice items. CheckExstPart reads parts_list to decide whether an invoice item is already
 * shown as a part row, so SetParts relies on the parts_list left by the last RefreshParts.
 */
using IxroVio.Auto_updater;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Assists;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.CustomMessages;
using IxroVio.Forms.Settings;
using IxroVio.Forms.SuppleDif;
using IxroVio.Forms.Templated;
using IxroVio.Forms.WHouse.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using IxroVio.Forms.WHouse;
using IxroVio.ViewModels;
using static IxroVio.Forms.CaseControls.QuicholoNEW.PaymentRow;
using System.Windows.Resources;
using Org.BouncyCastle.Utilities;
using System.Runtime.CompilerServices;
using IxroVio.Forms.Controls;
using Org.BouncyCastle.Asn1.Cmp;
using IxroVio.Helpers;
using System.Threading.Tasks;
using IxroVio.Forms.Chat;
using ExposureManager;

namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// Interaction logic for CaseNewFlow3.xaml
    /// </summary>
    public partial class CaseNewFlow3 : ContentControl, IDisposable
    {
        /// <summary>
        /// Case record the lists are built from: its Envelope_id selects warehouse invoices and
        /// status history, its det_list feeds the part rows and the matching, and its FilesList,
        /// price and expenses fill the file rows and the total label.
        /// </summary>
        public WFItem env;
        List<AddInfoItem> add_info;
        MiniForms.ImagePad temp_imG;
        WrapPanel temp_wp;
        StackPanel temp_grid;
        Label temp_lb;
        List<ContentControl> cc = new List<ContentControl>();
        public Grid MAINg;//используемый грид
        public Grid SuperMain;
        WFEventManager _event;
        CaseNewMenu cm;
        List<WHPart> parts = new List<WHPart>();
        /// <summary>
        /// Supplies the parts and invoices for RefreshOrder, and the part detail rows and file
        /// grids in SetParts; it starts empty, so those rows stay absent until it is filled.
        /// </summary>
        AddData env_data = new AddData();
        /// <summary>
        /// Set to true at the end of RefreshParts and SetParts, even when the file section threw.
        /// </summary>
        private bool xLoaded;
        /// <summary>
        /// Invoice items that SetParts lists; RefreshParts ignores this field and gathers its own
        /// items from DefaultData.
        /// </summary>
        public List<WHInvoiceItem> prlist = new List<WHInvoiceItem>();
        public List<WHInvoice> invlist = new List<WHInvoice>();
        public List<string> AddFileName = new List<string>();
        public string fLAB = "";
        public string fOP = "";
        public ColItem col;
        public EditData editdata = new EditData();
        public CloseEvent closeEvent;
        /// <summary>
        /// Detail lines shown as part rows, rebuilt by RefreshParts and read by CheckExstPart;
        /// SetParts does not refill it.
        /// </summary>
        public List<DetailItem> parts_list = new List<DetailItem>();
        private CaseCommentItem CommentCollection = new CaseCommentItem("");
        int k2 = -1;
        public List<WHInvoiceRow> whs = new List<WHInvoiceRow>();
        public int k = 1;
        string search = "";
        public Dictionary<string, string> DefTemp = new Dictionary<string, string>();
        public Dictionary<string, string> DefData = new Dictionary<string, string>();
        int fUid;
        public bool isImageFlow;
        double price;
        System.Windows.Forms.Timer saveown_timer = new System.Windows.Forms.Timer();
        public int upperline;
        public int init;
        int fCSTMHRS;
        public int k1;
        public bool dateBool;
        public bool noBool;
        public bool totalBool;
        public int cursorPosition;
        bool DialogMaximized;

        /// <summary>
        /// Loads the XAML tree first so MenuPlace and the other named controls exist, binds text to
        /// the shared language view model, inserts a new CaseNewMenu, runs the setup helpers and
        /// attaches RiseEvent to the WFEventManager instance's RiseAction.
        /// </summary>
        public CaseNewFlow3()
        {
            InitializeComponent();
            DataContext = LanguageVM.INS;
            cm = new CaseNewMenu(true);
            MenuPlace.Children.Add(cm);
            RefferalSet();
            SetDTABLE();
            SetComboFilters();
            _event = WFEventManager.Instance;
            _event.RiseAction += RiseEvent;
            SetTAbs();
        }
        /// <summary>
        /// Redraws the main area for section x through DrawAddInfo, then re-enables every button in
        /// mButtonsList and disables only the button for the shown section. Values 1, 2, 4 and 5
        /// map to DetBtn, SuppBtn, InvBtn and ComplBtn; any other value, such as 3, leaves all
        /// buttons enabled.
        /// </summary>
        public void ShowPicTab(int x)
        {
            Dispose();
            // MAINg falls back to the cFlow grid only when no grid has been set yet; an earlier
            // assignment is kept.
            if (this.MAINg == null) { MAINg = cFlow; }
            MainScroll.Children.Clear();
            DrawAddInfo(x);
            foreach (var item in mButtonsList.Children)
            {
                if (item is Button)
                {
                    ((Button)item).IsEnabled = true;
                    ((Button)item).UpdateLayout();
                }
            }
            switch (x)
            {
                case 1:
                    { DetBtn.IsEnabled = false; DetBtn.UpdateLayout(); break; }
                case 2:
                    { SuppBtn.IsEnabled = false; SuppBtn.UpdateLayout(); break; }
                case 5:
                    { ComplBtn.IsEnabled = false; ComplBtn.UpdateLayout(); break; }
                case 4:
                    { InvBtn.IsEnabled = false; InvBtn.UpdateLayout(); break; }
            }
        }
        double env_pm;
        /// <summary>
        /// Rebuilds the part schedule list with one CaseFlowPartRow per env_data.parts entry, each
        /// given env_data.invoices for its receive schedule. It always returns true.
        /// </summary>
        public async Task<bool> RefreshOrder()
        {

            await Dispatcher.BeginInvoke(new Action(() =>
            {
                PartSchList.Children.Clear();
            }));

            foreach (var p in env_data.parts)
            {
                var scp = p;
                string colorp = "#979797";
                await Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The colour is chosen on the UI thread from the current child count: the
                    // first row (count 0) gets #7F7F7F, the second #979797, and so on.
                    if (PartSchList.Children.Count % 2 == 0) { colorp = "#7F7F7F"; }
                    Forms.CaseControls.MiniForms.CaseFlowPartRow pr = new Forms.CaseControls.MiniForms.CaseFlowPartRow(scp);
                    pr.mBorder.Background = colorp.ToBrush();
                    pr.SetRecieveSch(env_data.invoices);
                    pr.SetRecSchDate();
                    this.PartSchList.Children.Add(pr);
                }));
            }
            return true;

        }
        /// <summary>
        /// Rebuilds PartEstList in three blocks: part rows for the current user's detail lines,
        /// then rows for this case's warehouse invoice items that are not scheduled for receiving,
        /// then file grids. parts_list is refilled in the first block before the invoice rows call
        /// CheckExstPart, so this order must be kept.
        /// </summary>
        public async Task<bool> RefreshParts()
        {

            await Dispatcher.BeginInvoke(new Action(() =>
            {
                PartEstList.Children.Clear();
                PartsTraderGrid.Visibility = Visibility.Collapsed;
                FilterParts.Text = "";

            }));
            List<WHInvoiceItem> lp = new List<WHInvoiceItem>();
            var prlist = this.prlist;
            // Collects the items of each invoice whose filing_number equals the case's Envelope_id
            // and whose SCHEDULED_FOR_REC is false.
            foreach (WHInvoice p in DefaultData.Instance.whInvoices.Where(P => P.filing_number == env.Envelope_id && P.SCHEDULED_FOR_REC == false).ToList())
            {
                foreach (WHInvoiceItem pa in p.Items)
                {
                    lp.Add(pa);
                }
            }
            bool spr = false;
            var aprts = new List<int>();
            var h_stats = DefaultData.Instance.GetStatusHistory(env.Envelope_id);
            int cnt = PartEstList.Children.Count + 1;
            parts_list.Clear();

            foreach (DetailItem d in env.det_list)
            {
                // Only lines that CaseHelper.CheckDetailForMe accepts for the current session are
                // considered.
                if (CaseHelper.CheckDetailForMe(d, SessionInfo.Instance))
                {
                    int v = cnt % 2 == 0 ? 0 : 1;
                    int x = d.line_ref;
                    cnt++;
                    // A line qualifies when its part_type contains PA or its operation is OP13,
                    // and then only when part_type is not exactly PAE and qty is nonzero, so a
                    // negative qty still passes.
                    if (d.part_type.Contains("PA") || d.operation_type == "OP13")
                    {
                        var s = d.part_type;
                        if (s != "PAE" && d.qty != 0)
                        {
                            DefaultData.Instance.GetSimilarWHPart(d.oem_number, out var sp, d.alt_num);
                            // Deduplicates by unique_sequence: a later line with the same value is
                            // neither shown nor added to parts_list. The colour follows the list
                            // size after adding, so the first row is #979797 and the second
                            // #7F7F7F.
                            if (!aprts.Contains(d.unique_sequence))
                            {
                                aprts.Add(d.unique_sequence);
                                parts_list.Add(d);
                                var colorp = "#979797";
                                if (aprts.Count % 2 == 0) { colorp = "#7F7F7F"; }
                                await Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    MiniForms.CaseFlowPartNew pr = new MiniForms.CaseFlowPartNew(d, sp, h_stats, this);

                                    pr.mBorder.Background = colorp.ToBrush();
                                    PartEstList.Children.Add(pr);
                                }));
                            }
                        }
                    }
                }
            }
            foreach (var p in lp)
            {
                bool isLine;
                var chex = CheckExstPart(p, env.det_list, parts_list, out isLine);

                await Dispatcher.BeginInvoke(new Action(() =>
                {
                    MiniForms.CaseFlowInvoice pr = new MiniForms.CaseFlowInvoice(p, h_stats, this, chex);
                    // spr starts false, so invoice rows alternate #7F7F7F, #979797 regardless of
                    // how many part rows came before.
                    pr.BackgroundOWN = spr ? "#979797".ToBrush() : "#7F7F7F".ToBrush();
                    pr.SetValuesOWN();
                    pr.ActivateChex();
                    PartEstList.Children.Add(pr);
                }
                ));
                spr = !spr;
            }
            // Any exception in the total label or the file rows is swallowed; the remaining files
            // are skipped, but xLoaded is still set.
            try
            {
                int x = 0;
                await Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.price = env.price;
                    lb_total.Content = "Total: " + "$" + env.price.ToString() + "   ---  " + "Total Expenses: " + "$" + env.expenses.ToString() + "NA";
                    // The file count is read on the UI thread and then used as the loop bound.
                    x = env.FilesList.Count;
                }));
                for (int i = 0; i < x; i++)
                {
                    // Each lambda reads the shared loop variable i. Awaiting every BeginInvoke
                    // makes the lambda run before i advances; without the await, a row could use a
                    // later index.
                    await Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var f = env.FilesList.ElementAt(i);
                        // A file is marked important when FilesList's value for its FULLPATH is 1.
                        var important = env.FilesList[f.FULLPATH] == 1 ? true : false;
                        string colorp = "#979797";
                        if (PartEstList.Children.Count % 2 == 0) { colorp = "#7F7F7F"; }
                        FileGrid pr = new FileGrid(f.FULLPATH, env_data.parts, important);
                        pr.mBorder.Background = colorp.ToBrush();
                        PartEstList.Children.Add(pr);
                    }));
                }
            }
            catch { }
            xLoaded = true;
            return true;

        }
        /// <summary>
        /// Works like RefreshParts but lists the items already in the prlist field, and after the
        /// file grids it appends a CaseFlowPartDetail for each env_data.parts entry, passing
        /// env.expenses. It does not rebuild parts_list, so CheckExstPart matches against whatever
        /// RefreshParts left there. Status history is fetched again for each invoice row.
        /// </summary>
        public async Task<bool> SetParts()
        {

            await Dispatcher.BeginInvoke(new Action(() =>
            {
                PartEstList.Children.Clear();
                PartsTraderGrid.Visibility = Visibility.Collapsed;
                FilterParts.Text = "";

            }));
            var dsp = this.prlist;

            var prlist = dsp;
            bool spr = false;
            foreach (WHInvoiceItem p in prlist)
            {
                // Only items with is_core of 0 or below are shown; an item with is_core 1 is
                // skipped and does not toggle the row colour.
                if (p.is_core <= 0)
                {
                    bool isLine;
                    var chex = CheckExstPart(p, env.det_list, parts_list, out isLine);
                    await Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MiniForms.CaseFlowInvoice pr = new MiniForms.CaseFlowInvoice(p, DefaultData.Instance.GetStatusHistory(env.Envelope_id), this, chex);
                        pr.BackgroundOWN = spr ? "#979797".ToBrush() : "#7F7F7F".ToBrush();
                        pr.SetValues();
                        pr.ActivateChex();
                        PartEstList.Children.Add(pr);

                    }
                    ));
                    spr = !spr;
                }
            }
            try
            {
                int x = 0;
                await Dispatcher.BeginInvoke(new Action(() =>
                {
                    x = env.FilesList.Count;
                }));
                for (int i = 0; i < x; i++)
                {
                    await Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var f = env.FilesList.ElementAt(i);
                        var important = env.FilesList[f.FULLPATH] == 1 ? true : false;
                        string colorp = "#979797";
                        if (PartEstList.Children.Count % 2 == 0) { colorp = "#7F7F7F"; }
                        FileGrid pr = new FileGrid(f.FULLPATH, env_data.parts, important);
                        pr.mBorder.Background = colorp.ToBrush();
                        PartEstList.Children.Add(pr);
                    }));

                }
                // These rows sit inside the same try, so an exception while adding files also
                // skips them.
                foreach (var scp in env_data.parts)
                {
                    string colorp = "#979797";
                    await Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (PartEstList.Children.Count % 2 == 0) { colorp = "#7F7F7F"; }
                        MiniForms.CaseFlowPartDetail pr = new MiniForms.CaseFlowPartDetail(scp, env.expenses);
                        pr.mBorder.Background = colorp.ToBrush();
                        PartEstList.Children.Add(pr);
                    }));

                }
            }
            catch { }
            xLoaded = true;
            return true;
        }
        /// <summary>
        /// Returns true when p matches a line in part_list, meaning it already appears as a part
        /// row; otherwise isLine tells whether p matches any line in det_list. A match is an equal
        /// unique sequence or an equal db reference, and a zero key on p never matches, since
        /// &amp;&amp; binds before ||. Example: p with unique_seq 0 and db_ref 7, where det_list
        /// holds a line with db_reference 7 that is not in part_list, gives false with isLine true.
        /// On a part_list hit it returns at once with isLine still false.
        /// </summary>
        private bool CheckExstPart(WHInvoiceItem p, List<DetailItem> det_list, List<DetailItem> part_list, out bool isLine)
        {
            isLine = false;
            foreach (var x in part_list)
            {
                if (x.unique_sequence == p.unique_seq && p.unique_seq != 0 || x.db_reference == p.db_ref && p.db_ref != 0)
                {
                    return true;
                }
            }
            foreach (var x in det_list)
            {
                if (x.unique_sequence == p.unique_seq && p.unique_seq != 0 || x.db_reference == p.db_ref && p.db_ref != 0)
                {
                    isLine = true;
                }
            }
            return false;
        }
      
    }
}
