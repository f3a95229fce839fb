/*
 * A window that shows one case (envelope) by hosting a CaseNewFlow in cFlow, titled with the
 * vehicle text, envelope number, status name and status date. Constructors store the envelope id
 * in Tag and most start an async load: read the case through DataReader.ReadOneItem, store it in
 * DefaultData, build the flow, apply any pending tab, then hide the loader. The window listens to
 * the shared WFEventManager, reloads when an update event names its envelope and closes on merge
 * or close events. Static upd_id, uperLine and lowerLine carry the reload target for every open
 * instance.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using IxroVio.Data.SLACK;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace IxroVio.Forms.CaseControls
{
    public partial class CaseDetailWindow : Window
    {
        /// <summary>
        /// The hosted flow; null until a load builds it, which is why MClose and the event handler
        /// check it first.
        /// </summary>
        CaseNewFlow cf;
        long id;
        /// <summary>
        /// Pending upper tab: a value above 0 is passed to cf.ShowPicTab once the flow is built,
        /// then reset to -1. OpenInvoice sets 4 and OpenSupplements sets 2.
        /// </summary>
        private int openaddinfo = -1;
        /// <summary>
        /// Pending lower tab: a value above 0 is passed to SetPads and SetPadBtnsEnble after
        /// loading, then reset to -1. It comes from the constructor's openTab or from OpenInvList
        /// (3) and FilterZeroLabors (14).
        /// </summary>
        private int opentab = -1;
        /// <summary>
        /// Static, so shared by every CaseDetailWindow: the envelope that SetReloadFlow rereads,
        /// together with the static uperLine and lowerLine tabs.
        /// </summary>
        public static long upd_id;
        public static int uperLine ;
        /// <summary>
        /// Also read by CaseBtEstItem, which treats 5 specially when choosing which message window
        /// to open.
        /// </summary>
        public static int lowerLine ;
        /// <summary>
        /// Shared event source; loads subscribe _event_RiseAction to it and OnClosed removes one
        /// subscription.
        /// </summary>
        WFEventManager _event = WFEventManager.Instance;
        public ColItem _col;
        /// <summary>
        /// Used without a case; unless OverTask is set, the height is capped to the screen work
        /// area, as in the other handlers below.
        /// </summary>
        public CaseDetailWindow()
        {
            InitializeComponent();
            if (!WFSettings.Instance.OverTask)
                this.MaxHeight = System.Windows.SystemParameters.WorkArea.Height;
        }

        /// <summary>
        /// Builds the flow at once from an item already in memory: no reread, no image or parts
        /// load and no loader, and the title carries no status date.
        /// </summary>
        public CaseDetailWindow(WFItem env, bool OpenDialog = false)
        {
            ControlHelper.IsEnvIdCaseDetOpen<Window>(env.Envelope_id,"CaseDetailWindow");
            InitializeComponent();
            // Every case constructor keeps the envelope id in Tag.
            this.Tag = env.Envelope_id;
            if (!WFSettings.Instance.OverTask)
                this.MaxHeight = System.Windows.SystemParameters.WorkArea.Height;
            SendSlackEvent(env);
            cf = new CaseNewFlow(env);
            cf.closeEvent += Cf_closeEvent;
            cFlow.Children.Add(cf);
            string stat;
            StatusConfig.Instance.GetNameStatus(env.Status, out stat);
            CarName.Content = env.GetYMM().ToUpper()+" "+env.env_no+" | "+(stat).ToUpper();
            _event.RiseAction += _event_RiseAction;
             
        }

        /// <summary>
        /// Loads the case through LoadAsyncNotPaid, which ends with the flow's not-paid pad setup.
        /// </summary>
        public CaseDetailWindow(long env_id, string isNotPaid, bool OpenDialog = false, int openTab = 0)
        {
            ControlHelper.IsEnvIdCaseDetOpen<Window>(env_id, "CaseDetailWindow");
            InitializeComponent();
            this.Tag = env_id;
            LoadAsyncNotPaid(env_id);
        }

        public CaseDetailWindow(long env_id, bool OpenDialog = false, int openTab = -1)
        {
            ControlHelper.IsEnvIdCaseDetOpen<Window>(env_id, "CaseDetailWindow");
            InitializeComponent();
            this.Tag = env_id;
            this.opentab = openTab;
            LoadAsync(env_id);
        }

        /// <summary>
        /// The column item is kept here, and LoadAsync points it at the freshly read envelope and
        /// refreshes its image.
        /// </summary>
        public CaseDetailWindow(long env_id, ColItem col, bool OpenDialog = false, int openTab = -1)
        {
            ControlHelper.IsEnvIdCaseDetOpen<Window>(env_id, "CaseDetailWindow");
            InitializeComponent();
            this.Tag = env_id;
            this.opentab = openTab;
            LoadAsync(env_id,col);
            this._col = col;
        }

        /// <summary>
        /// Opens the case with its pads set up for the part description desc through LoadAsyncPart.
        /// </summary>
        public CaseDetailWindow(long env_id, string desc, int part, bool OpenDialog = false, int openTab = -1)
        {
            ControlHelper.IsEnvIdCaseDetOpen<Window>(env_id, "CaseDetailWindow");
            InitializeComponent();
            this.Tag = env_id;
            this.opentab = openTab;
            LoadAsyncPart(env_id,desc);
        }

        /// <summary>
        /// async void: the constructor returns at the first await, so the loader stays up and the
        /// window stays empty until the read completes.
        /// </summary>
        private async void LoadAsyncNotPaid(long env_id)
        {
            SetLoader(1);
            
                var en = await DataReader.ReadOneItem(env_id);
              
                // An empty result means the envelope was not found; the window says so, clears the
                // loader and closes.
                if (en.Count > 0 )
                {
                    // Window_Loaded sets Topmost to true, and it is dropped here once data has
                    // arrived.
                    Topmost = false;
                    var env = en[0];
                SendSlackEvent(env);
                    DefaultData.Instance.SetOneItem(env);
                    cf = new CaseNewFlow(env);
                    // Images and parts are loaded before the flow is added to cFlow and before any
                    // tab is selected on it.
                    await cf.LoadImData();
                    await cf.SetParts();
                    cf.closeEvent += Cf_closeEvent;
                    cFlow.Children.Add(cf);
                    string stat;
                    StatusConfig.Instance.GetNameStatus(env.Status, out stat);
                    DateTime t;
                    // The shown date is the wf_status_time parameter when present, otherwise the
                    // transmit date.
                    if (!env.GetDateTimeParam("wf_status_time", out t))
                    {
                        t = env.transmit_date;
                    }

                    // Title layout: upper-cased year/make/model text, a space, env_no, " | ",
                    // upper-cased status name, then the date as M/d/yyyy, so month and day have no
                    // leading zeros.
                    CarName.Content = env.GetYMM().ToUpper() + " " + env.env_no + " | " + (stat).ToUpper()+ " " + t.ToString("M/d/yyyy");
                    _event.RiseAction += _event_RiseAction;
                    if (openaddinfo > 0)
                    {
                        cf.ShowPicTab(openaddinfo);
                        openaddinfo = -1;
                    }

                    if (opentab > 0)
                    {
                        cf.SetPads(opentab);
                        cf.SetPadBtnsEnble(opentab);
                        opentab = -1;
                    }


                   // Applied after any requested tab, so the not-paid pad state is the last one
                   // set.
                   cf.SetPadsNotPaid();
                    SetLoader(0);

            }
                else
                {
                    WMessageBox.Show("Case not found");
                    SetLoader(0);
                  Close();
                }
           
        }


        /// <summary>
        /// Same sequence as LoadAsyncNotPaid, but it ends with SetPadsPart(desc) instead of the
        /// not-paid setup.
        /// </summary>
        private async void LoadAsyncPart(long env_id,string desc)
        {
            SetLoader(1);

            var en = await DataReader.ReadOneItem(env_id);

            if (en.Count > 0)
            {
                Topmost = false;
                var env = en[0];
                SendSlackEvent(env);
                DefaultData.Instance.SetOneItem(env);
                cf = new CaseNewFlow(env);
                await cf.LoadImData();
                await cf.SetParts();
                cf.closeEvent += Cf_closeEvent;
                cFlow.Children.Add(cf);
                string stat;
                StatusConfig.Instance.GetNameStatus(env.Status, out stat);
                DateTime t;
                if (!env.GetDateTimeParam("wf_status_time", out t))
                {
                    t = env.transmit_date;
                }

                CarName.Content = env.GetYMM().ToUpper() + " " + env.env_no + " | " + (stat).ToUpper() + " " + t.ToString("M/d/yyyy");
                _event.RiseAction += _event_RiseAction;
                if (openaddinfo > 0)
                {
                    cf.ShowPicTab(openaddinfo);
                    openaddinfo = -1;
                }

                if (opentab > 0)
                {
                    cf.SetPads(opentab);
                    cf.SetPadBtnsEnble(opentab);
                    opentab = -1;
                }


                cf.SetPadsPart(desc);
                SetLoader(0);
               

            }
            else
            {
                WMessageBox.Show("Case not found");
                SetLoader(0);
                Close();
            }

        }




        /// <summary>
        /// Reload path: clears the hosted flow, refreshes the case cache and the shared item for
        /// upd_id, refreshes thumbnails for all items, then rebuilds through the three-argument
        /// LoadAsync with the static tabs. If the reread finds nothing, the old item stays in
        /// DefaultData and LoadAsync reports the case as not found and closes.
        /// </summary>
        private async void SetReloadFlow()
        {
            // Cleared before the awaits, so the area stays empty until LoadAsync adds the new
            // flow.
            cFlow.Children.Clear();

            await DataReader.UpdateCaseCache(upd_id);
            var e = await DataReader.ReadOneItem(upd_id);
            if (e.Count > 0)
            {

                var en = e[0];
                DefaultData.Instance.SetOneItem(en);
            }

            ImageCacheHelper.LoadCacheThumb(DefaultData.Instance.items);

            LoadAsync(upd_id, uperLine, lowerLine);
        }

       

        /// <summary>
        /// Unlike the other loads, Topmost is left alone here, and the handler is removed before
        /// being added, so a reload leaves the window with one subscription rather than two.
        /// </summary>
        public async void LoadAsync(long env_id, int uperline, int lowerline)
        {
            SetLoader(1);
            var en = await DataReader.ReadOneItem(env_id);
            if (en.Count > 0)
            {
                var env = en[0];
                SendSlackEvent(env);
                DefaultData.Instance.SetOneItem(env);
                cf = new CaseNewFlow(env);
                await cf.LoadImData();
                await cf.SetParts();
                cf.closeEvent += Cf_closeEvent;
                cFlow.Children.Remove(cf);
                cFlow.Children.Add(cf);
                string stat;
                StatusConfig.Instance.GetNameStatus(env.Status, out stat);
                DateTime t;
                if (!env.GetDateTimeParam("wf_status_time", out t))
                {
                    t = env.transmit_date;
                }

                CarName.Content = env.GetYMM().ToUpper() + " " + env.env_no + " | " + (stat).ToUpper() + " " + t.ToString("M/d/yyyy");
                _event.RiseAction -= _event_RiseAction;
                _event.RiseAction += _event_RiseAction;
                // uperline and lowerline are parameters, so setting them to -1 does not change the
                // static uperLine and lowerLine.
                if (uperline > 0)
                {
                    cf.ShowPicTab(uperline);
                    uperline = -1;
                }

                if (lowerline > 0)
                {
                    cf.SetPads(lowerline);
                    lowerline = -1;
                }

               
                // Reads the static lowerLine, not the lowerline parameter; if the parameter was
                // above 0 it is already -1 at this point.
                cf.SetPadsNotPaid1(lowerLine);



                SetLoader(0);


            }
            else
            {
                WMessageBox.Show("Case not found");
                SetLoader(0);
                Close();
            }
        }




        /// <summary>
        /// Load started by the constructor that takes openTab. The pending opentab and openaddinfo
        /// are applied only after the flow has been added.
        /// </summary>
        public async void LoadAsync(long env_id)
        {
            SetLoader(1);
            var en = await DataReader.ReadOneItem(env_id);
            if (en.Count > 0)
            {
                Topmost = false;
                var env = en[0];
                SendSlackEvent(env);
                DefaultData.Instance.SetOneItem(env);
                cf = new CaseNewFlow(env);
                await cf.LoadImData();
                await cf.SetParts();
                cf.closeEvent += Cf_closeEvent;
                cFlow.Children.Remove(cf);
                cFlow.Children.Add(cf);
                string stat;
                StatusConfig.Instance.GetNameStatus(env.Status, out stat);
                DateTime t;
                if (!env.GetDateTimeParam("wf_status_time", out t))
                {
                    t = env.transmit_date;
                }

                CarName.Content = env.GetYMM().ToUpper() + " " + env.env_no + " | " + (stat).ToUpper() + " " + t.ToString("M/d/yyyy");
                _event.RiseAction += _event_RiseAction;
                if (openaddinfo > 0)
                {
                    cf.ShowPicTab(openaddinfo);
                    openaddinfo = -1;
                }

                if (opentab > 0)
                {
                    cf.SetPads(opentab);
                    cf.SetPadBtnsEnble(opentab);
                    opentab = -1;
                }

               
                SetLoader(0);
                

            }
            else
            {
                WMessageBox.Show("Case not found");
                SetLoader(0);
                Close();
            }
        }


        /// <summary>
        /// Variant that also ties a ColItem to the loaded envelope and asks the flow for the
        /// estimate language at the end.
        /// </summary>
        public async void LoadAsync(long env_id, ColItem col)
        {
            SetLoader(1);
            var en = await DataReader.ReadOneItem(env_id);
            // Forces a full garbage collection after each read, before the new flow is built.
            System.GC.Collect();
            if (en.Count > 0)
            {
                Topmost = false;
                var env = en[0]; 
                SendSlackEvent(env);
                DefaultData.Instance.SetOneItem(env);
                cf = new CaseNewFlow(env,col);
                // col may be null. When present, it gets the new envelope, updates that envelope's
                // column data and redraws its image with false, all before the flow loads images.
                if (col!=null)
                {
                    col.env = env;
                     col.env.colItemData.Update();
                    col.SetImage(false);
                }
                await cf.LoadImData();
                await cf.SetParts();
                cf.closeEvent += Cf_closeEvent;
                cFlow.Children.Remove(cf);
                cFlow.Children.Add(cf);
                string stat;
                StatusConfig.Instance.GetNameStatus(env.Status, out stat);
                DateTime t;
                if (!env.GetDateTimeParam("wf_status_time", out t))
                {
                    t = env.transmit_date;
                }

                CarName.Content = env.GetYMM().ToUpper() + " " + env.env_no + " | " + (stat).ToUpper() + " " + t.ToString("M/d/yyyy");
                _event.RiseAction += _event_RiseAction;
                if (openaddinfo > 0)
                {
                    cf.ShowPicTab(openaddinfo);
                    openaddinfo = -1;
                }

                if (opentab > 0)
                {
                    cf.SetPads(opentab);
                    cf.SetPadBtnsEnble(opentab);
                    opentab = -1;
                }
                cf.GetEstimateLang();
                SetLoader(0); 
            }
            else
            {
                WMessageBox.Show("Case not found");
               SetLoader(0);
                Close();
            }
        }

       

        /// <summary>
        /// Runs only when SlackLog is on: sends a message carrying the current user name and the
        /// envelope number, addressed with whatever GetUserParam returns for the user's slack_login
        /// parameter.
        /// </summary>
        private void SendSlackEvent(WFItem env)
        {
            if (WFSettings.Instance.SlackLog)
            {
                string u;
                DefaultData.Instance.GetUserParam(SessionInfo.Instance.user_id, "slack_login", out u);
                Dictionary<string, string> ds = new Dictionary<string, string>();
                ds.Add("USER", SessionInfo.Instance.Name);
                ds.Add("RO", env.env_no);

                SlackHandler.SendWFMessage(u, 1, ds);
            }
        }
        /// <summary>
        /// 1 puts a fresh Loader control into the Loader panel; any other value empties it. A
        /// short-lived thread queues the change on the window's dispatcher and is joined at once.
        /// BeginInvoke only queues the change, so when called on the UI thread it takes effect once
        /// the caller yields, e.g. at its next await.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                System.Threading.Thread thr = new System.Threading.Thread(new ThreadStart(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        IxroVio.Forms.Controls.Loader l = new IxroVio.Forms.Controls.Loader();
                        Loader.Children.Add(l);
                    }));


                }));
                thr.Start();
                thr.Join();
            }
            else
            {
                System.Threading.Thread thr = new System.Threading.Thread(new ThreadStart(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }));
                }));
                thr.Start();
                thr.Join();
            }
        }


        /// <summary>
        /// Takes effect only if called before the pending load checks openaddinfo, e.g. right after
        /// the constructor returns while the read is still awaited.
        /// </summary>
        public void OpenInvoice()
        {
            openaddinfo = 4;
        }

        public void OpenSupplements()
        {
            this.openaddinfo = 2;
        }

        /// <summary>
        /// Sets the lower tab to 3 for the pending load, replacing any openTab given to the
        /// constructor.
        /// </summary>
        public void OpenInvList()
        {
            this.opentab = 3;
        }

        public void FilterZeroLabors()
        {
            this.opentab = 14;

        }

        /// <summary>
        /// Raised by the flow through closeEvent.
        /// </summary>
        private void Cf_closeEvent()
        {
            Close();
        }
        /// <summary>
        /// Title-bar buttons are Grids whose Tag is 1 (close), 2 (maximize toggle) or 3 (minimize
        /// toggle). A non-numeric Tag parses to 0 and does nothing; a null Tag throws inside the
        /// try, and the empty catch swallows it.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int t = 0;
                if (sender is Grid)
                {
                    int.TryParse(((Grid)sender).Tag.ToString(), out t); 
                }
                switch (t)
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
                            if (!WFSettings.Instance.OverTask)
                                this.MaxHeight = System.Windows.SystemParameters.WorkArea.Height;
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
                    default:
                        break;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// A double left click toggles between maximized and normal; every left press then starts a
        /// window drag.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (this.WindowState == WindowState.Normal)
                {
                    this.WindowState = WindowState.Maximized;
                    if (!WFSettings.Instance.OverTask)
                        this.MaxHeight = System.Windows.SystemParameters.WorkArea.Height;
                }
                else
                    this.WindowState = WindowState.Normal;
            }
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        /// <summary>
        /// While the flow shows its image view, closing only steps back out of that view. Otherwise
        /// the flow is disposed and the window closes.
        /// </summary>
        public void MClose()
        {
            if (cf != null && cf.isImageFlow)
            {
                cf.ImFlowClick(null, ImageFlowAction.Back);
                return;
            }

            if (cf != null)
                this.cf.Dispose();
            Close();
        }
        /// <summary>
        /// Back closes through MClose. Result raises OpenResult with the sender's envelope id,
        /// which requires the sender to be a CaseFlow.
        /// </summary>
        public void CaseButtonClick(object sender, CaseFlow.CaseButons type, object data)
        {
            switch (type)
            {
                case CaseFlow.CaseButons.Back:

                    MClose();
                    break;
                case CaseFlow.CaseButons.Result:
                    {
                        CaseFlow cFlow = (CaseFlow)sender;
                        WFEventManager.Event(this,  Events.OpenResult, cFlow.env.Envelope_id);
                    };
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Every subscribed window receives every event, so the update cases compare the envelope
        /// id with the one this window shows.
        /// </summary>
        private void _event_RiseAction(object sender, Events ev, object data)
        {
            switch (ev)
            {
                case Events.MergeDelCase:
                    MClose();
                    break;
                case Events.UpdCaseDet:
                    // UpdCaseDet ignores data and relies on the sender having set the static
                    // upd_id beforehand.
                    if (cf != null && cf.env.Envelope_id == upd_id)
                        SetReloadFlow();
                    break;
                // a part invoice saved or a note changed for the case shown: it is read again
                case Events.UpdateCase:
                    // data must convert to a long envelope id. It is copied into the static upd_id
                    // before the reload, because SetReloadFlow reads only that field.
                    if (cf != null && cf.env.Envelope_id == Convert.ToInt64(data))
                    {
                        upd_id = cf.env.Envelope_id;
                        SetReloadFlow();
                    }
                    break;
                case Events.SPCloseCurrentWindow:
                    SPCloseCurrentWindow();
                    break;
                case Events.SPMinimizeCurrentWindow:
                    SPMinimizeCurrentWindow();
                    break;
                default:
                    break;
            }
        }

        private void SPMinimizeCurrentWindow()
        {
            try
            {
                this.WindowState = WindowState.Minimized;
                if (!WFSettings.Instance.OverTask)
                    this.MaxHeight = System.Windows.SystemParameters.WorkArea.Height;
            }
            catch
            {
            }
        }

        private void SPCloseCurrentWindow()
        {
            MClose();
        }

        /// <summary>
        /// Removes the shared-event subscription so that a closed window stops reacting to events.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            _event.RiseAction -= _event_RiseAction;
            base.OnClosed(e);
        }

        /// <summary>
        /// Starts topmost so the window appears above others until a load or focus clears it, and
        /// closes at once for a session holding role 30.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Topmost = true;
            if (SessionInfo.Instance.roles.Contains(30))
                Close();
            if (!WFSettings.Instance.OverTask)
                this.MaxHeight = System.Windows.SystemParameters.WorkArea.Height;
        }

        /// <summary>
        /// Any focus within the window drops topmost.
        /// </summary>
        private void Window_GotFocus(object sender, RoutedEventArgs e)
        {
            Topmost = false;
            if (!WFSettings.Instance.OverTask)
                this.MaxHeight = System.Windows.SystemParameters.WorkArea.Height;
        }

        private void Menu_Click(object sender, RoutedEventArgs e)
        {

        }

        private void UpdtCd_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
