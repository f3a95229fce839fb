/*
 * Hosts a borderless case-picker window that lists WFItem entries as CaseMiniRow controls in
 * DTable and filters them by typed text. Pressing Return runs Sarch, which scans a copy of
 * DefaultData.Instance.items for matches on year/make/model, VIN, claim, owner, plate and env_no.
 * The search button runs GlobalSearch, which fetches items through DataReader, appends them to the
 * shared item list and shows them. Both paths wrap their work in SetLoader(1) and SetLoader(0) to
 * show and then clear a loader control. In event mode the window listens to WFEventManager and
 * closes on a ChooseCase event, leaving the chosen item in res_env; the subscription is removed in
 * Window_Closed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.miniForms;

namespace IxroVio.Forms.WHouse
{
    /// <summary>
    /// Interaction logic for MiniCaseListWindow.xaml
    /// </summary>
    public partial class MiniCaseListWindow : Window
    {
        #region Public fields
        #endregion
        #region Private fields

        /// <summary>
        /// When false, RiseAction ignores every event and Sarch builds rows with the
        /// single-argument CaseMiniRow constructor.
        /// </summary>
        private bool isEvent;
        /// <summary>
        /// Passed on to each CaseMiniRow that Sarch builds in event mode.
        /// </summary>
        private Events evnt = Events.Unknown;
        /// <summary>
        /// Set to the WFItem carried by a ChooseCase event just before the window closes; stays
        /// null if the window is closed any other way.
        /// </summary>
        public WFItem res_env;
        #endregion
        #region Constructors

        public MiniCaseListWindow()
        {
            InitializeComponent();

            // Subscribes even though isEvent is false, so RiseAction returns at once for this
            // instance; the handler is removed in Window_Closed.
            WFEventManager.Instance.RiseAction += RiseAction;
        }

        public MiniCaseListWindow(bool isEv, Events _evnt = Events.Unknown)
        {
            InitializeComponent();
            this.isEvent = isEv;
            this.evnt = _evnt;

            WFEventManager.Instance.RiseAction += RiseAction;
        }
        #endregion
        #region Event handlers
        /// <summary>
        /// Handler for WFEventManager's RiseAction. It acts only on ChooseCase with a WFItem
        /// payload, and only in event mode.
        /// </summary>
        private void RiseAction(object sender, Events ev, object data)
        {
            if (!this.isEvent)
                return;

            // The type check keeps the cast below from throwing when ChooseCase arrives with some
            // other kind of data.
            if(ev == Events.ChooseCase && data is WFItem)
            {
                this.res_env = (WFItem)data;
                this.Close();
            }
        }

        public void MClose()
        {
            this.Close();
        }
        /// <summary>
        /// Caption buttons share this handler and are told apart by their Grid Tag: 1 closes, 2
        /// toggles maximized and 3 toggles minimized. A non-Grid sender or an unparsable Tag leaves
        /// x at 0, which matches no case, and the catch swallows a null Tag.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int x = 0;
                if (sender is Grid)
                {
                    int.TryParse(((Grid)sender).Tag.ToString(), out x);
                }

                switch (x)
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
            catch { }
        }
        /// <summary>
        /// Title-bar handler: a left double-click toggles between Normal and Maximized, and any
        /// left press then starts DragMove.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if(e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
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
                DragMove();
        }
        #endregion
        #region Public and internal methods
        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Shows the loader and then clears it around a read of DefaultData.Instance.items; the
        /// list itself is not used.
        /// </summary>
        public async void Generate()
        {
            SetLoader(1);
            
             var l = DefaultData.Instance.items;

            SetLoader(0);
        }

        /// <summary>
        /// A value of 1 replaces the Loader panel's content with a fresh Loader control, and any
        /// other value empties the panel. The work is queued on the window's Dispatcher from a
        /// short-lived thread, and Join waits only for that queuing, not for the UI change itself.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                Thread t = new Thread(() => {
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        Loader.Children.Clear();
                        Forms.Controls.Loader _loader = new Forms.Controls.Loader();
                        Loader.Children.Add(_loader);
                    }), null);
                });
                t.Start();
                t.Join();
            }
            else
            {
                Thread t = new Thread(() => {
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        Loader.Children.Clear();
                    }), null);
                });
                t.Start();
                t.Join();
            }

        }
        #endregion
        #region Internal / Private methods
        private void SrchText_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Filters the rows already in DTable in place, collapsing each row whose fields do not
        /// contain the query case-insensitively; an empty query shows every row.
        /// </summary>
        private void SrchText_TextChanged_Old(object sender, TextChangedEventArgs e)
        {
            crst.Visibility = srchText.Text.Length > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            glblSrch.Visibility = srchText.Text.Length > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            hdLabel.Visibility = srchText.Text.Length > 0 ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;

            string q = srchText.Text;

            foreach (Forms.WHouse.miniForms.CaseMiniRow row in DTable.Children)
            {
                if(q.Length == 0)
                {
                    try
                    {
                        row.Visibility = System.Windows.Visibility.Visible;
                    }
                    catch { }
                    continue;
                }

                // Both sides are upper-cased before IndexOf, so for example the query "abc"
                // matches a VIN of "1XABC9".
                if ((row.env.Year.ToString() + " " + row.env.Make + " " + row.env.Model).ToUpper().IndexOf(q.ToUpper()) > -1 ||
                    row.env.Vin.ToUpper().IndexOf(q.ToUpper()) > -1 || 
                    row.env.claim.ToUpper().IndexOf(q.ToUpper()) > -1 || 
                    row.env.OwnerName.ToUpper().IndexOf(q.ToUpper()) > -1 ||
                    row.env.plate.ToUpper().IndexOf(q.ToUpper()) > -1 ||
                    row.env.env_no.ToUpper().IndexOf(q.ToUpper()) > -1)
                {
                    try
                    {
                        row.Visibility = System.Windows.Visibility.Visible;
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        row.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Resets the query and shows the hint label again; the row list itself is not touched
        /// here.
        /// </summary>
        private void crst_MouseDown(object sender, MouseButtonEventArgs e)
        {
            srchText.Text = "";
            crst.Visibility = Visibility.Hidden;
            hdLabel.Visibility = srchText.Text.Length > 0 ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            GlobalSearch(srchText.Text);
        }
        /// <summary>
        /// Runs the DataReader search and replaces DTable with its results. A blank or whitespace
        /// query clears the loader and returns without touching the list. Each returned item is
        /// flagged global_found and added to DefaultData.Instance.items, so a later local Sarch can
        /// also find it.
        /// </summary>
        private async void GlobalSearch(string q)
        {
            SetLoader(1);
            if(q.Trim().Length == 0)
            {
                SetLoader(0);
                return;
            }

            List<WFItem> l = await DataReader.GlobalSearch(q);

            DTable.Children.Clear();

            foreach (WFItem it in l)
            {
                it.global_found = true;
                DefaultData.Instance.items.Add(it);

                await AddItemAsync(it);
            }


            for (int i = 0; l is null && i < 3000; i++)
            {
                System.Threading.Thread.Sleep(20);
            }

            SetLoader(0);
        }

        /// <summary>
        /// Queues creation of one CaseMiniRow on the Dispatcher and awaits that operation, so rows
        /// appear in the order of the result list; always returns true.
        /// </summary>
        private async Task<bool> AddItemAsync(WFItem it)
        {
            await this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                CaseMiniRow row = new CaseMiniRow(it);
                DTable.Children.Add(row);
            }), null);

            return true;
        }

        /// <summary>
        /// Detaches from the singleton event manager so that the closed window no longer receives
        /// RiseAction calls.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                WFEventManager.Instance.RiseAction -= RiseAction;
            }
            catch { }
        }

        /// <summary>
        /// Only toggles the clear button, global-search button and hint label; the actual filtering
        /// happens on Return in srchText_KeyDown.
        /// </summary>
        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            crst.Visibility = srchText.Text.Length > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            glblSrch.Visibility = srchText.Text.Length > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            hdLabel.Visibility = srchText.Text.Length > 0 ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Return with text runs Sarch without awaiting it, while Return on an empty box just
        /// clears DTable.
        /// </summary>
        private async void srchText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (!String.IsNullOrEmpty(srchText.Text))
                {
                    Sarch(srchText.Text);
                }
                else
                {
                    await this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        DTable.Children.Clear();
                    }), null);
                }

            }
        }


        /// <summary>
        /// Local search: it copies DefaultData.Instance.items first, so changes to the shared list
        /// during the loop do not affect it. It then clears DTable and adds a row for each item
        /// whose year/make/model, VIN, claim, owner, plate or env_no contains text,
        /// case-insensitively.
        /// </summary>
        private async void Sarch(string text)
        {
            SetLoader(1);

            var l = new List<WFItem>(DefaultData.Instance.items);

            await this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                DTable.Children.Clear();
            }), null);

            foreach (WFItem env in l)
            {
                try
                {
                    // A null VIN, claim, owner or plate counts as empty; a null env_no throws, and
                    // the catch skips that item.
                    if ((env.Year.ToString() + " " + env.Make + " " + env.Model).ToUpper().IndexOf(text.ToUpper()) > -1 ||
                        (env.Vin ?? "").ToUpper().IndexOf(text.ToUpper()) > -1 ||
                        (env.claim ?? "").ToUpper().IndexOf(text.ToUpper()) > -1 ||
                        (env.OwnerName ?? "").ToUpper().IndexOf(text.ToUpper()) > -1 ||
                        (env.plate ?? "").ToUpper().IndexOf(text.ToUpper()) > -1 ||
                        env.env_no.ToUpper().IndexOf(text.ToUpper()) > -1)
                    {
                        await this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            // Rows built in event mode are given isEvent and evnt; all other rows
                            // use the single-argument constructor.
                            if(isEvent)
                            {
                                CaseMiniRow row = 
                                    new CaseMiniRow(env, this.isEvent, this.evnt);
                                DTable.Children.Add(row);
                                return;
                            }

                            CaseMiniRow _row = new CaseMiniRow(env);
                            DTable.Children.Add(_row);
                        }), null);
                    }
                }
                catch { continue; }
            }

            SetLoader(0);
        }
        #endregion
    }
    #region Converters

    /// <summary>
    /// Binding converter that reduces a height by 150, so 600 becomes 450. The value must be a
    /// boxed double or the cast throws, and binding back is not supported.
    /// </summary>
    public class MiniListWinHeightConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((double)value - 150);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    } // class

    #endregion
#pragma warning restore 612, 618
}
