/*
 * Shows one case in its own window. Most constructors take a case id, and an async loader reads
 * the case through DataReader, stores it in DefaultData, builds a CaseNewFlow control into the
 * cFlow panel and fills the CarName header. While loading, the window shows a spinner. Once the
 * data is in, the loader applies a one-shot tab request from openaddinfo or opentab, which callers
 * set beforehand with OpenInvoice and similar methods. The window listens to the shared
 * WFEventManager, and on update events for its case it stores the id in static upd_id and rebuilds
 * the flow through SetReloadFlow; it stops listening in OnClosed.
 */
using IxroVio.Data;
using IxroVio.Data.SLACK;
using IxroVio.Forms.CaseControls.NewCaseFlow;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// Логика взаимодействия для CaseDetailWindowNEW.xaml
    /// </summary>
    public partial class CaseDetailWindowNEW : Window
    {
        /// <summary>
        /// The hosted case control, replaced by every load and reload. With the id-based
        /// constructors it stays null until the read returns.
        /// </summary>
        private CaseNewFlow cf;
        /// <summary>
        /// Process-wide event hub. Each load attaches EventsAction to its RiseAction, and OnClosed
        /// detaches it.
        /// </summary>
        private EvenManager.WFEventManager _event = EvenManager.WFEventManager.Instance;

        private long id;

        public ColItem _col;
        /// <summary>
        /// Static, so shared by every open window: EventsAction writes the id of the case to reread
        /// here, and SetReloadFlow reads it after its own awaits.
        /// </summary>
        public static long upd_id;
        /// <summary>
        /// Static tab numbers that SetReloadFlow passes to LoadAsync(long,int,int) as uperline and
        /// lowerline.
        /// </summary>
        public static int uperLine;
        public static int lowerLine;

        /// <summary>
        /// One-shot tab requests, where -1 means none. The first-load methods apply a positive
        /// value only after their awaits finish and then reset it to -1, so a request must be set
        /// before that point to take effect.
        /// </summary>
        private int openaddinfo = -1;
        private int opentab = -1;
        
        //================================================------------CONSTRUCTORS
        public CaseDetailWindowNEW()
        {
            this.InitializeComponent();
            if (!WFSettings.Instance.OverTask)
            {
                // Unless OverTask is set, caps the height at the desktop work area, which excludes
                // the taskbar, so a maximized window stops at it. The same cap is reapplied on
                // load, focus, maximize and minimize.
                this.MaxHeight = SystemParameters.WorkArea.Height;
            }
        }

        public CaseDetailWindowNEW(WFItem env, bool OpenDialog = false)
        {
            ControlHelper.IsEnvIdCaseDetOpen<Window>(env.Envelope_id, nameof(CaseDetailWindowNEW));
            this.InitializeComponent();
            this.Tag = env.Envelope_id;
            if (!WFSettings.Instance.OverTask)
            {
                this.MaxHeight = SystemParameters.WorkArea.Height;
            }
            SendSlackEvent(env);
            // The item is used as passed: nothing is read, LoadImData and SetParts are not awaited
            // here, and the header has no status date.
            cf = new CaseNewFlow(env);
            cf.closeEvent += Cf_closeEvent;
            cFlow.Children.Add(cf);
            string stTag;
            StatusConfig.Instance.GetNameStatus(env.Status, out stTag);
            CarName.Content = env.GetYMM().ToUpper() + " " + env.env_no + " | " + stTag.ToUpper();
            _event.RiseAction += EventsAction;
        }

        public CaseDetailWindowNEW(long env_id, string isNotPaid, bool OpenDialog = false, int openTab = 0)
        {
            ControlHelper.IsEnvIdCaseDetOpen<Window>(env_id, nameof(CaseDetailWindowNEW));
            this.InitializeComponent();
            this.Tag = (object)env_id;
            // The loader is async void, so the constructor returns at its first await and the
            // window opens with the spinner while the case is read.
            LoadAsyncNotPaid(env_id);
        }

        //By RO
        public CaseDetailWindowNEW(long env_id, bool OpenDialog = false, int openTab = -1)
        {
            ControlHelper.IsEnvIdCaseDetOpen<Window>(env_id, nameof(CaseDetailWindowNEW));
            this.InitializeComponent();
            Tag = env_id;
            // Stored before LoadAsync starts, because the loader reads it only after its awaits;
            // the default -1 opens no tab.
            opentab = openTab;
            LoadAsync(env_id);
        }

        public CaseDetailWindowNEW(long env_id, ColItem col, bool OpenDialog = false, int openTab = -1)
        {
            ControlHelper.IsEnvIdCaseDetOpen<Window>(env_id, nameof(CaseDetailWindowNEW));
            this.InitializeComponent();
            Tag = env_id;
            opentab = openTab;
            // The loader gets col as an argument, so assigning _col after it starts does not
            // affect the load.
            LoadAsync(env_id, col);
            _col = col;
        }

        public CaseDetailWindowNEW(long env_id, string desc, int part, bool OpenDialog = false, int openTab = -1)
        {
            ControlHelper.IsEnvIdCaseDetOpen<Window>(env_id, nameof(CaseDetailWindowNEW));
            this.InitializeComponent();
            Tag = env_id;
            opentab = openTab;
            // Same load as LoadAsync(long), but it ends with SetPadsPart(desc).
            LoadAsyncPart(env_id, desc);
        }

        /// <summary>
        /// Reads the case, builds the flow and ends with SetPadsNotPaid. An empty read shows "Case
        /// not found", clears the spinner and closes the window.
        /// </summary>
        async void LoadAsyncNotPaid(long env_id)
        {
            SetLoader(1);
            List<WFItem> env_data = await DataReader.ReadOneItem(env_id);

            if (env_data.Count > 0)
            {
                // Window_Loaded sets Topmost to bring the window forward; clearing it once data is
                // in lets other windows cover this one again.
                Topmost = false;
                var env = env_data[0];
                SendSlackEvent(env);
                DefaultData.Instance.SetOneItem(env);
                cf = new CaseNewFlow(env);
                await cf.LoadImData();
                await cf.SetParts();
                cf.closeEvent += Cf_closeEvent;
                cFlow.Children.Add(cf);
                string stTag;
                StatusConfig.Instance.GetNameStatus(env.Status, out stTag);
                DateTime stTime;
                // Status date: the wf_status_time parameter when present, otherwise transmit_date.
                if (!env.GetDateTimeParam("wf_status_time", out stTime))
                {
                    stTime = env.transmit_date;
                }
                // The header is GetYMM() upper-cased, then env_no, a bar, the upper-cased status
                // name from StatusConfig and the date as month/day/year without leading zeros.
                CarName.Content = env.GetYMM().ToUpper() + " " + env.env_no + " | " + stTag.ToUpper() + " " + stTime.ToString("M/d/yyyy");
                                
                _event.RiseAction += EventsAction;

                // Applies a pending OpenInvoice or OpenSupplements request once, passing it to
                // ShowPicTab.
                if (openaddinfo > 0)
                {
                    cf.ShowPicTab(openaddinfo);
                    openaddinfo = -1;
                }
                if (opentab > 0)
                {
                    // opentab both selects the pad and sets which pad buttons are enabled, and it
                    // is cleared so it applies once.
                    cf.SetPads(opentab);
                    cf.SetPadBtnsEnble(opentab);
                    opentab = -1;
                }
                cf.SetPadsNotPaid();
                SetLoader(0); ;
            }
            else
            {
                WMessageBox.Show("Case not found");
                SetLoader(0); ;
                this.Close();
            }
        }

        /// <summary>
        /// Mirrors LoadAsyncNotPaid; only the final SetPadsPart(desc) call differs.
        /// </summary>
        async void LoadAsyncPart(long env_id,string desc)
        {
            SetLoader(1);
            List<WFItem> env_data = await DataReader.ReadOneItem(env_id);

            if (env_data.Count > 0)
            {
                Topmost = false;
                var env = env_data[0];
                SendSlackEvent(env);
                DefaultData.Instance.SetOneItem(env);
                cf = new CaseNewFlow(env);
                await cf.LoadImData();
                await cf.SetParts();
                cf.closeEvent += Cf_closeEvent;
                cFlow.Children.Add(cf);
                string stTag;
                StatusConfig.Instance.GetNameStatus(env.Status, out stTag);
                DateTime stTime;
                if (!env.GetDateTimeParam("wf_status_time", out stTime))
                {
                    stTime = env.transmit_date;
                }
                CarName.Content = env.GetYMM().ToUpper() + " " + env.env_no + " | " + stTag.ToUpper() + " " + stTime.ToString("M/d/yyyy");

                _event.RiseAction += EventsAction;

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
                SetLoader(0); ;
            }
            else
            {
                WMessageBox.Show("Case not found");
                SetLoader(0); ;
                this.Close();
            }
        }

        /// <summary>
        /// Rebuilds the flow for upd_id. It removes the old control, refreshes the case cache,
        /// rereads the item into DefaultData, reloads thumbnails and then builds a new control
        /// through LoadAsync. If the reread finds nothing, DefaultData keeps its old item and
        /// LoadAsync reports "Case not found" and closes.
        /// </summary>
        async void SetReloadFlow()
        {
            cFlow.Children.Clear();
            await DataReader.UpdateCaseCache(upd_id);
            List<WFItem> env_data = await DataReader.ReadOneItem(upd_id);
            if (env_data.Count > 0)
            {
                var env = env_data[0];
                DefaultData.Instance.SetOneItem(env);
            }
            // Reloads thumbnails for every item in DefaultData, not only this case.
            ImageCacheHelper.LoadCacheThumb(DefaultData.Instance.items);
            LoadAsync(upd_id, uperLine, lowerLine);
        }





        /// <summary>
        /// Reload path used by SetReloadFlow. It leaves Topmost unchanged and takes the tabs to
        /// show from its arguments: uperline goes to ShowPicTab and lowerline to SetPads.
        /// </summary>
        public async void LoadAsync(long env_id, int uperline, int lowerline)
        {
            SetLoader(1);
            List<WFItem> env_data = await DataReader.ReadOneItem(env_id);

            if (env_data.Count > 0)
            {
                var env = env_data[0];
                SendSlackEvent(env);
                DefaultData.Instance.SetOneItem(env);
                cf = new CaseNewFlow(env);
                await cf.LoadImData();
                await cf.SetParts();
                cf.closeEvent += Cf_closeEvent;
                cFlow.Children.Remove(cf);
                cFlow.Children.Add(cf);
                string stTag;
                StatusConfig.Instance.GetNameStatus(env.Status, out stTag);
                DateTime stTime;
                if (!env.GetDateTimeParam("wf_status_time", out stTime))
                {
                    stTime = env.transmit_date;
                }
                CarName.Content = env.GetYMM().ToUpper() + " " + env.env_no + " | " + stTag.ToUpper() + " " + stTime.ToString("M/d/yyyy");
                                
                // Detaching before attaching keeps exactly one EventsAction handler on a window
                // that reloads repeatedly. Without it, every reload would add another handler, and
                // a single update event would start several reloads.
                _event.RiseAction -= EventsAction;
                _event.RiseAction += EventsAction;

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
                cf.SetPadsNotPaid1(lowerLine);
                SetLoader(0);
            }
            else
            {
                WMessageBox.Show("Case not found");
                SetLoader(0);
                this.Close();
            }
        }

        //By rO
        public async void LoadAsync(long env_id)
        {
            SetLoader(1);
            List<WFItem> env_data = await DataReader.ReadOneItem(env_id);

            if (env_data.Count > 0)
            {
                Topmost = false;
                var env = env_data[0];
                SendSlackEvent(env);
                DefaultData.Instance.SetOneItem(env);
                cf = new CaseNewFlow(env);
                await cf.LoadImData();
                await cf.SetParts();
                cf.closeEvent += Cf_closeEvent;
                cFlow.Children.Remove(cf);
                cFlow.Children.Add(cf);
                string stTag;
                StatusConfig.Instance.GetNameStatus(env.Status, out stTag);
                DateTime stTime;
                if (!env.GetDateTimeParam("wf_status_time", out stTime))
                {
                    stTime = env.transmit_date;
                }
                CarName.Content = env.GetYMM().ToUpper() + " " + env.env_no + " | " + stTag.ToUpper() + " " + stTime.ToString("M/d/yyyy");
                                
                _event.RiseAction += EventsAction;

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
                this.Close();
            }
        }

        //By Col
        public async void LoadAsync(long env_id, ColItem col)
        {
            SetLoader(1);
            List<WFItem> env_data = await DataReader.ReadOneItem(env_id);

            GC.Collect();

            if (env_data.Count > 0)
            {
                Topmost = false;
                var env = env_data[0];
                SendSlackEvent(env);
                DefaultData.Instance.SetOneItem(env);
                cf = new CaseNewFlow(env, col);
                // When opened from a column entry, that entry receives the freshly read item,
                // updates its colItemData and redraws its image.
                if (col != null)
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
                string stTag;
                StatusConfig.Instance.GetNameStatus(env.Status, out stTag);
                DateTime stTime;
                if (!env.GetDateTimeParam("wf_status_time", out stTime))
                {
                    stTime = env.transmit_date;
                }
                CarName.Content = env.GetYMM().ToUpper() + " " + env.env_no + " | " + stTag.ToUpper() + " " + stTime.ToString("M/d/yyyy");

                _event.RiseAction += EventsAction;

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
                this.Close();
            }
        }

        /// <summary>
        /// Does nothing unless SlackLog is on. Otherwise it looks up the current user's slack_login
        /// parameter and calls SendWFMessage with 1 and the session user's name and the case's
        /// env_no as USER and RO.
        /// </summary>
        private void SendSlackEvent(WFItem env)
        {
            if (!WFSettings.Instance.SlackLog) return;
            string slack_login = "";
            DefaultData.Instance.GetUserParam(SessionInfo.Instance.user_id, "slack_login", out slack_login);

            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("USER", SessionInfo.Instance.Name);
            param.Add("RO", env.env_no);

            SlackHandler.SendWFMessage(slack_login, 1, param);
        }

        /// <summary>
        /// 1 shows the spinner, and any other value clears the panel. Clearing first means repeated
        /// calls with 1 leave a single spinner. The change is queued onto the window's dispatcher
        /// from a short-lived thread, and Join waits only for that queueing, so the panel changes
        /// when the UI thread next processes its queue.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                Thread th = new Thread(new ThreadStart(() =>
                {
                    Dispatcher.BeginInvoke((Action)delegate ()
                    {
                        Loader.Children.Clear();
                        Controls.Loader ld = new Controls.Loader();
                        Loader.Children.Add(ld);
                    });
                }));
                th.Start();
                th.Join();
            }
            else
            {
                Thread th = new Thread(new ThreadStart(() =>
                {
                    Dispatcher.BeginInvoke((Action)delegate ()
                    {
                        Loader.Children.Clear();
                    });
                }));
                th.Start();
                th.Join();
            }
        }
                
        public void OpenInvoice()
        {
            // Passes 4 to ShowPicTab on the next first load; it must be set before that load
            // finishes its reads.
            openaddinfo = 4;
        }

        public void OpenSupplements()
        {
            // Passes 2 to ShowPicTab on the next first load.
            openaddinfo = 2;
        }

        public void OpenInvList()
        {
            // Passes 3 to SetPads and SetPadBtnsEnble on the next first load.
            opentab = 3;
        }

        //Mouse actions
        private void Cf_closeEvent()
        {
            this.Close();
        }

        /// <summary>
        /// Title-bar buttons: the Grid's Tag picks the action, with 1 for close through MClose, 2
        /// to toggle maximize and 3 to toggle minimize. A sender that is not a Grid, or a Tag that
        /// does not parse, leaves tag 0 and does nothing. Exceptions such as a null Tag are
        /// swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int tag = 0;
                if (sender is Grid)
                {
                    int.TryParse(((Grid)sender).Tag.ToString(), out tag);
                }
                switch (tag)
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
                            if (!WFSettings.Instance.OverTask)
                            {
                                this.MaxHeight = SystemParameters.WorkArea.Height;
                            }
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
        /// A left double-click toggles between Normal and Maximized, and a minimized window goes to
        /// Normal. Every left press, including the double-click, then starts DragMove.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (this.WindowState == WindowState.Normal)
                {
                    this.WindowState = WindowState.Maximized;
                    if (!WFSettings.Instance.OverTask)
                    {
                        this.MaxHeight = SystemParameters.WorkArea.Height;
                    }
                }
                else
                {
                    this.WindowState = WindowState.Normal;
                }
            }
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        /// <summary>
        /// While the flow shows its image view, a close request steps back out of that view instead
        /// of closing. Only a request made outside it disposes the flow and closes. Back buttons,
        /// MergeDelCase and SPCloseCurrentWindow also come through here.
        /// </summary>
        public void MClose()
        {
            if (cf != null && cf.isImageFlow)
            {
                cf.ImFlowClick(null, ImageFlowAction.Back);
                return;
            }

            if (cf != null)
            {
                cf.Dispose();
            }

            Close();
        }

        public void CaseButtonClick(object sender, CaseFlow.CaseButons type, object data)
        {
            switch (type)
            {
                case CaseFlow.CaseButons.Back:
                    MClose();
                    break;
                case CaseFlow.CaseButons.Result:
                    // Result assumes the sender is a CaseFlow, and the cast throws otherwise. It
                    // raises OpenResult with that flow's envelope id.
                    CaseFlow cfi = (CaseFlow)sender;
                    EvenManager.WFEventManager.Event(this, EvenManager.Events.OpenResult, cfi.env.Envelope_id);
                    break;
            }
        }

        /// <summary>
        /// Receives events meant for every window through the shared manager, so the update cases
        /// first check that the event concerns this window's case.
        /// </summary>
        private void EventsAction(object sender, EvenManager.Events ev, object data)
        {
            switch (ev)
            {
                case EvenManager.Events.MergeDelCase:
                    MClose();
                    break;
                case EvenManager.Events.UpdCaseDet:
                    // UpdCaseDet takes its target from CaseDetailWindow.upd_id, not from data, and
                    // copies it into this class's static upd_id for SetReloadFlow.
                    if (cf != null && cf.env.Envelope_id == CaseDetailWindow.upd_id)
                    {
                        upd_id = CaseDetailWindow.upd_id;
                        SetReloadFlow();
                    }
                    break;
                // a part invoice saved or a note changed for the case shown: it is read again
                case EvenManager.Events.UpdateCase:
                    // Convert.ToInt64 turns a null data into 0, and a value that cannot convert
                    // throws.
                    if (cf != null && cf.env.Envelope_id == Convert.ToInt64(data))
                    {
                        upd_id = cf.env.Envelope_id;
                        SetReloadFlow();
                    }
                    break;
                case EvenManager.Events.SPCloseCurrentWindow:
                        SPCloseCurrentWindow();
                        break;
                    case EvenManager.Events.SPMinimizeCurrentWindow:
                        SPMinimizeCurrentWindow();
                        break;
            }
        }

        /// <summary>
        /// Exceptions are swallowed so that a failed state change does not reach the code that
        /// raised the event.
        /// </summary>
        private void SPMinimizeCurrentWindow()
        {
            try
            {
                WindowState = WindowState.Minimized;
                if (!WFSettings.Instance.OverTask)
                {
                    this.MaxHeight = SystemParameters.WorkArea.Height;
                }
            }
            catch { }
        }

        private void SPCloseCurrentWindow()
        {
            MClose();
        }

        /// <summary>
        /// Detaches from the singleton event manager; otherwise the closed window stays referenced
        /// by it and keeps reacting to events.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            _event.RiseAction -= EventsAction;
            base.OnClosed(e);
        }

        /// <summary>
        /// Topmost brings the new window to the front; the loaders and Window_GotFocus clear it
        /// again. A session whose roles include 30 has the window closed as soon as it loads.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Topmost = true;
            if (SessionInfo.Instance.roles.Contains(30))
            {
                Close();
            }
            if (!WFSettings.Instance.OverTask)
            {
                this.MaxHeight = SystemParameters.WorkArea.Height;
            }
        }

        /// <summary>
        /// Focus releases the Topmost set on load and reapplies the height cap.
        /// </summary>
        private void Window_GotFocus(object sender, RoutedEventArgs e)
        {
            Topmost = false;
            if (!WFSettings.Instance.OverTask)
            {
                this.MaxHeight = SystemParameters.WorkArea.Height;
            }
        }

        private void Menu_Click(object sender, RoutedEventArgs e)
        {

        }

        private void UpdtCd_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Passes 14 to SetPads and SetPadBtnsEnble on the next first load.
        /// </summary>
        public void FilterZeroLabors()
        {
            opentab = 14;
        }
    }
}
