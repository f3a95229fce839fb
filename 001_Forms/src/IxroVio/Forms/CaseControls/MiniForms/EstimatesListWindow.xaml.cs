/*
 * Window listing the saved estimates of one envelope, newest first, and opening a comparison when
 * a row is clicked. The constructor subscribes RiseAction to the shared event manager, removes it
 * again on Closed, and starts the asynchronous Load, which builds the rows and records the top one
 * as lastRow. A row click raises CompareEstimate, and RiseAction passes it to CompareEstimateItem.
 * That method colours every detail line of the clicked estimate and of the newest one against each
 * other with CompareItems, then opens CompareWindow. lastRow, leftRow and cmpEst are static, so
 * every open instance shares and overwrites them; a search box hides rows that do not match.
 */
using IxroVio.Connection;
using IxroVio.Data;
using IxroVio.Data.EMS;
using IxroVio.EvenManager;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Логика взаимодействия для EstimatesListWindow.xaml
    /// </summary>
    public partial class EstimatesListWindow : Window
    {
        /// <summary>
        /// The envelope this window lists; its det_list is refreshed at the end of the constructor.
        /// </summary>
        public WFItem env;
        /// <summary>
        /// Top row after Load, which is the newest estimate because of the descending sort.
        /// </summary>
        public static EstimateListRow lastRow;
        /// <summary>
        /// Index in cmpEst of the estimate last clicked; it is passed to CompareWindow.
        /// </summary>
        public static int leftRow;
        /// <summary>
        /// Holds the sorted estimates from Load; shared by every instance, as are the two fields
        /// above.
        /// </summary>
        public static List<CompareEstimate> cmpEst = new List<CompareEstimate>();
        private WFEventManager _event = WFEventManager.Instance;
        public EstimatesListWindow(WFItem _env)
        {
            // Runs before InitializeComponent and clears cmpEst synchronously; the request then
            // continues after its first await while construction goes on.
            GetCE(_env.Envelope_id);
            InitializeComponent();
            env = _env;
            _event.RiseAction += new WFEventManager.EventAction(RiseAction);
            // Removing a new delegate with the same target and method detaches the original
            // handler; MClose removes it too, and removing a handler that is no longer attached
            // does nothing.
            Closed += (s, a) => _event.RiseAction -= new WFEventManager.EventAction(RiseAction);
            // Load is async void, so the constructor returns before the rows exist.
            Load();
            env.det_list = DefaultData.Instance.GetDetails(env.Envelope_id);
        }

        /// <summary>
        /// Posts the fields action=get_estimate_history and envelope_id to the base URI plus "/"
        /// and builds a CompareEstimate from each element of the JSON "result" array. Any failure,
        /// including a network error, bad JSON or a missing "result", is swallowed by the empty
        /// catch.
        /// </summary>
        public async void GetCE(long envId)
        {
            cmpEst.Clear();
            List<CompareEstimate> list = new List<CompareEstimate>();
            try
            {
                MultiPostSend post = new MultiPostSend();
                post.AddParam("action", "get_estimate_history", MultiParamType.Field, null);
                post.AddParam("envelope_id", envId.ToString(), MultiParamType.Field, null);
                string resp = await post.GetResp(DefaultData._instance.URI + "/", false, 0);
                foreach (JToken item in JObject.Parse(resp)["result"])
                {
                    CompareEstimate ce = new CompareEstimate(item);
                    list.Add(ce);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// For each line in items, finds the line in detailItems with the same db_reference and
        /// unique_sequence. If there is none, all six flags turn orange. Otherwise each field is
        /// green when equal and red when it differs; e.g. qty 2 against 3 gives red, while matching
        /// hours give green. items is changed in place and returned as the same list. With no await
        /// inside, the method runs to completion synchronously.
        /// </summary>
        public async Task<List<DetailItem>> CompareItems(List<DetailItem> detailItems, List<DetailItem> items)
        {
            SetLoader(1);
            System.Windows.Media.SolidColorBrush colorYellow = Brushes.Orange;
            System.Windows.Media.SolidColorBrush colorRed = Brushes.Red;
            System.Windows.Media.SolidColorBrush colorGreen = Brushes.DarkSeaGreen;

            foreach (var itemNew in items)
            {
                // The non-short-circuit & still yields true only when both keys match; the first
                // match in detailItems wins.
                var foundItem = detailItems.FirstOrDefault(x => x.db_reference == itemNew.db_reference & x.unique_sequence == itemNew.unique_sequence);
                if (foundItem == null)
                {
                    itemNew.ChkCompareDesc = colorYellow;
                    itemNew.ChkCompareQty = colorYellow;
                    itemNew.ChkCompareHours = colorYellow;
                    itemNew.ChkComparePrice = colorYellow;
                    itemNew.ChkCompareLabrType = colorYellow;
                    itemNew.ChkCompareOp = colorYellow;
                }
                else
                {
                    //line
                    if (itemNew.qty == foundItem.qty)
                        itemNew.ChkCompareQty = colorGreen;
                    // Each field is tested on its own, so a matched line can mix green and red
                    // flags.
                    if (itemNew.qty == foundItem.qty)
                    {
                        itemNew.ChkCompareQty = colorGreen;
                    }
                    else
                    {
                        itemNew.ChkCompareQty = colorRed;
                    }

                    if (itemNew.db_hours == foundItem.db_hours)
                    {
                        itemNew.ChkCompareHours = colorGreen;
                    }
                    else
                    {
                        itemNew.ChkCompareHours = colorRed;
                    }

                    if (itemNew.act_price == foundItem.act_price)
                    {
                        itemNew.ChkComparePrice = colorGreen;
                    }
                    else
                    {
                        itemNew.ChkComparePrice = colorRed;
                    }

                    if (itemNew.line_description == foundItem.line_description)
                    {
                        itemNew.ChkCompareDesc = colorGreen;
                    }
                    else
                    {
                        itemNew.ChkCompareDesc = colorRed;
                    }

                    if (itemNew.labor_type == foundItem.labor_type)
                    {
                        itemNew.ChkCompareLabrType = colorGreen;
                    }
                    else
                    {
                        itemNew.ChkCompareLabrType = colorRed;
                    }

                    if (itemNew.operation_type == foundItem.operation_type)
                    {
                        itemNew.ChkCompareOp = colorGreen;
                    }
                    else
                    {
                        itemNew.ChkCompareOp = colorRed;
                    }
                }
            }
            SetLoader(0);
            return items;
        }

        /// <summary>
        /// Every open list window is subscribed to the same singleton, so each one receives this
        /// event; all events other than CompareEstimate are ignored.
        /// </summary>
        private void RiseAction(object sender, Events e, object data)
        {
            if (e == Events.CompareEstimate)
            {
                CompareEstimateItem(data);
            }
        }

        public async void CompareEstimateItem(object data)
        {
            if (data is CompareEstimate)
            {
                CompareEstimate estOld = (CompareEstimate)data;
                int i;
                // leftRow ends as the last index whose Date equals the clicked one; if none
                // matches, it keeps its earlier static value.
                for (i = 0; i < cmpEst.Count(); i++)
                {
                    if (cmpEst[i].Date == estOld.Date)
                    {
                        leftRow = i;
                    }
                }

                // Needs lastRow to have been set by Load; it is the newest estimate, compared
                // against the clicked one.
                CompareEstimate ems = lastRow.ems;
                // The first pass colours the newest estimate's lines against the clicked one, and
                // the second pass does the reverse. The passes read only field values, so the
                // order does not change the colours. ems and d refer to the same objects as
                // lastRow.ems and estOld, so both estimates get their Details back as the marked
                // lists. Clicking the newest row compares it with itself, and every line turns
                // green.
                List<DetailItem> c = await CompareItems(estOld.Details, lastRow.ems.Details);
                ems.Details = c;
                CompareEstimate d = estOld;
                c = await CompareItems(lastRow.ems.Details, estOld.Details);
                d.Details = c;

                // Only the window whose envelope owns the clicked estimate opens CompareWindow;
                // other open list windows skip it.
                if (estOld.envelope_id == env.Envelope_id)
                {
                    CompareWindow cmpWnd = new CompareWindow(estOld, lastRow.ems, leftRow);
                    cmpWnd.Show();
                }
            }
            // Runs for any data. It resets only the first child, the newest row, to #99A07F in
            // both its background and CurrentColor; other rows keep whatever highlight they have.
            if (List.Children.Count > 0 && List.Children[0] is EstimateListRow)
            {
                EstimateListRow row = (EstimateListRow)List.Children[0];
                row.CurrentColor = "#99A07F";
                row.br_main.Background = Controls.Extensions.ToBrush("#99A07F");
            }
        }

        private async void Load()
        {
            SetLoader(1);
            try
            {
                List<CompareEstimate> estimates = await DataReader.ReadSavedEstimates(env.Envelope_id);
                // Comparing y to x sorts descending, so a later estimate comes before an earlier
                // one.
                estimates.Sort((x, y) => y.Date.CompareTo(x.Date));
                // Replaces the shared list, so leftRow indexes match the order of the rows on
                // screen; each row also gets the whole list.
                cmpEst = estimates;
                foreach (var item in estimates)
                {
                    EstimateListRow row = new EstimateListRow(item, estimates);
                    List.Children.Add(row);
                }
                // With no estimates, Children[0] throws, the catch swallows it, and lastRow keeps
                // its previous value.
                if (List.Children[0] is EstimateListRow)
                {
                    lastRow = (EstimateListRow)List.Children[0];
                }
            }
            catch
            {
            }
            // Reached even after a failure, because the catch swallows every exception.
            SetLoader(0);
        }

        private void CloseEvent()
        {
            _event.RiseAction -= new WFEventManager.EventAction(RiseAction);
            Close();
        }

        public void MClose()
        {
            _event.RiseAction -= new WFEventManager.EventAction(RiseAction);
            Close();
        }

        /// <summary>
        /// The Tag of the pressed Grid picks the action: 1 closes, 2 toggles maximized and 3
        /// toggles minimized. A non-Grid sender or an unparsable Tag yields 0, which does nothing,
        /// and a null Tag throws into the empty catch.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int target = 0;
                if (sender is Grid)
                {
                    int i;
                    Int32.TryParse(((Grid)sender).Tag.ToString(), out i);
                    target = i;
                }
                switch (target)
                {
                    case 1:
                        MClose();
                        break;

                    case 2:
                        if (WindowState == WindowState.Maximized) { WindowState = WindowState.Normal; }
                        else { WindowState = WindowState.Maximized; }
                        break;

                    case 3:
                        if (WindowState == WindowState.Minimized) { WindowState = WindowState.Normal; }
                        else { WindowState = WindowState.Minimized; }
                        break;

                    default:
                        break;
                }
            }
            catch
            {
            }
        }
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A double left-click toggles between Normal and Maximized; every left press,
            // including the double-click, then starts a window drag.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (WindowState == WindowState.Normal) { WindowState = WindowState.Maximized; }
                else { WindowState = WindowState.Normal; }
            }

            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        //loader
        public void SetLoader(int x)
        {
            // 1 shows a new Loader control in the Loader panel, and any other value clears the
            // panel. Each branch starts a thread that only queues the change with BeginInvoke, and
            // Join waits just for that queueing. The panel therefore changes when the UI
            // dispatcher next runs queued work, after the calling code yields. In CompareItems the
            // show and the clear are both queued before it returns, so they run back to back.
            if(x == 1)
            {
                Thread thLoaderOn = new Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        Controls.Loader loader = new Controls.Loader();

                        Loader.Children.Add(loader);
                    }));
                });

                thLoaderOn.Start();
                thLoaderOn.Join();
            }else
            {
                Thread thLoaderOn = new Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }));
                });

                thLoaderOn.Start();
                thLoaderOn.Join();
            }
            
        }

        private void srchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace counts as text here; only an exactly empty box restores every row and the
            // hint.
            if (srchText.Text != "")
            {
                hdLabel.Content = "";
                foreach (var eml in List.Children)
                {
                    if (eml is EstimateListRow)
                    {
                        EstimateListRow erow = (EstimateListRow)eml;
                        // The match is a case-sensitive substring test on the description and on
                        // the formatted date label; the non-short-circuit | evaluates both sides.
                        if (erow.Desc.Content.ToString().Contains(srchText.Text) | erow.Date.Content.ToString().Contains(srchText.Text))
                        {
                            ((EstimateListRow)eml).Visibility = Visibility.Visible;
                        }
                        else
                        {
                            ((EstimateListRow)eml).Visibility = Visibility.Collapsed;
                        }

                    }
                }
            }
            else
            {
                hdLabel.Content = "Start typing for search";

                foreach (var eml in List.Children)
                {
                    if (eml is EstimateListRow)
                    {
                        ((EstimateListRow)eml).Visibility = Visibility.Visible;

                    }
                }
            }
        }
    }
}
