/*
 * Drives a borderless case-picker window: a search box fills a panel with one ColItem per matching
 * case, and each item gets the window's merging and searching flags. There are two kinds of
 * search. A global search awaits DataReader, and a local filter runs over
 * DefaultData.Instance.items. Both show a Loader control while they run. The window listens for
 * the shared WFEventManager ChooseCase event and closes itself when it fires, unsubscribing first.
 * A converter sizes a bound element 150 units smaller than its source.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// Interaction logic for ChooseCaseWIndow.xaml
    /// </summary>
    public partial class ChooseCaseWindow : Window
    {
        /// <summary>
        /// Shared event hub; every path that closes the window removes EventsAction from it first,
        /// so the hub stops calling into a closed window.
        /// </summary>
        WFEventManager _event = WFEventManager.Instance;
        /// <summary>
        /// Both flags default to true and are copied onto every ColItem this window creates.
        /// </summary>
        private bool isMerging = true;
        private bool isSearching = true;

        public ChooseCaseWindow()
        {
            InitializeComponent();
            // Generate runs on a pool thread, so the constructor returns without waiting for the
            // loader to be added and then removed.
            Task.Run(() =>
            {
                Generate();
            });

            _event.RiseAction += EventsAction;
        }
        public ChooseCaseWindow(bool _isMerging, bool _isSearching)
        {
            InitializeComponent();
            isMerging = _isMerging;
            isSearching = _isSearching;
            Task.Run(() =>
            {
                Generate();
            });

            _event.RiseAction += EventsAction;
        }

        /// <summary>
        /// Any ChooseCase raised anywhere on the hub closes this window; all other events are
        /// ignored.
        /// </summary>
        private void EventsAction(object sender, Events ev, object data)
        {
            switch (ev)
            {
                case Events.ChooseCase:
                    MClose();
                    break;
                default:
                    break;
            }
        }

        public void MClose()
        {
            _event.RiseAction -= EventsAction;
            Close();
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A sender that is not a Grid leaves Tag at 0, which falls to the default case and
                // does nothing.
                int Tag = 0;
                if (sender is Grid)
                {
                    Grid elp = (Grid)(sender as Grid);
                    int.TryParse((elp as Grid).Tag.ToString(), out Tag);
                }

                // Tag 1 closes, 2 toggles maximized, and 3 toggles minimized. A non-numeric tag
                // parses to 0, and a null Tag throws inside the try and is ignored.
                switch (Tag)
                {
                    case 1:
                        MClose();
                        break;
                    case 2:
                        if (this.WindowState == System.Windows.WindowState.Maximized)
                            this.WindowState = System.Windows.WindowState.Normal;
                        else
                            this.WindowState = System.Windows.WindowState.Maximized;
                        break;
                    case 3:
                        if (this.WindowState == System.Windows.WindowState.Minimized)
                        {
                            this.WindowState = System.Windows.WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = System.Windows.WindowState.Minimized;
                        }
                        break;
                    default:
                        break;
                }
            }
            catch { }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // A double-click in any state other than Normal, including Minimized, restores to
                // Normal.
                if (e.ClickCount == 2)
                {
                    if (this.WindowState == System.Windows.WindowState.Normal)
                    {
                        this.WindowState = System.Windows.WindowState.Maximized;
                    }
                    else
                    {
                        this.WindowState = System.Windows.WindowState.Normal;
                    }
                }
            }

            if (e.ChangedButton == MouseButton.Left)
            {
                // Runs on every left press, so the first click of a double-click also starts a
                // drag.
                this.DragMove();
            }
        }


        public void Dispose()
        {
            _event.RiseAction -= EventsAction;
            Close();
        }

        /// <summary>
        /// The two calls queue an add and then a clear on the dispatcher, which run in that order.
        /// </summary>
        public async void Generate()
        {
            SetLoader(1);
            SetLoader(0);
        }

        private void crst_MouseDown(object sender, MouseButtonEventArgs e)
        {
            srchText.Text = "";
            crst.Visibility = Visibility.Hidden;
            hdLabel.Visibility = srchText.Text.Length > 0 ? Visibility.Hidden : Visibility.Visible;
        }

        private void SrchText_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            crst.Visibility = srchText.Text.Length > 0 ? Visibility.Visible : Visibility.Hidden;
            hdLabel.Visibility = srchText.Text.Length > 0 ? Visibility.Hidden : Visibility.Visible;
            glblSrch.Visibility = srchText.Text.Length > 0 ? Visibility.Visible : Visibility.Hidden;
        }
        /// <summary>
        /// An argument of 1 shows a fresh Loader, and any other value clears the host. Join waits
        /// only for the helper thread to queue the work with BeginInvoke, not for the UI change
        /// itself.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                Thread t0 = new Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        var loader = new Loader();
                        Loader.Children.Add(loader);


                    }));
                });

                t0.Start();
                t0.Join();
            }
            else
            {
                Thread t0 = new Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();


                    }));
                });

                t0.Start();
                t0.Join();
            }
        }
        /// <summary>
        /// Any exception from the search or the UI updates is swallowed, and the loader is still
        /// cleared afterwards.
        /// </summary>
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);
            try
            {
                // The trimmed text is sent even when empty; the server-side search decides what
                // that returns.
                var _items = await DataReader.GlobalSearch(srchText.Text.Trim());

                DTable.Children.Clear();

                foreach (var item in _items)
                {
                    // Awaiting each BeginInvoke adds the items one at a time in result order.
                    await Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var col = new ColItem(item);
                        col.isMerging = isMerging;
                        col.isSearching = isSearching;
                        DTable.Children.Add(col);
                    }));
                }
            }
            catch { }

            SetLoader(0);
        }


        /// <summary>
        /// Enter with text runs the local filter, not the global search. Enter on an empty box just
        /// empties the results panel.
        /// </summary>
        private async void srchText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (!string.IsNullOrEmpty(srchText.Text))
                {
                    Sarch(srchText.Text);
                }
                else
                {
                    await Dispatcher.BeginInvoke(new Action(() => { DTable.Children.Clear(); }));
                }
            }
        }

        private async void Sarch(string text)
        {
            string txtSrch = text;
            SetLoader(1);
            // Takes a snapshot copy of the shared list, so the loop does not walk the live
            // collection.
            List<WFItem> _list = new List<WFItem>(DefaultData.Instance.items);

            await Dispatcher.BeginInvoke(new Action(() => { DTable.Children.Clear(); }));

            foreach (WFItem fred in _list)
            {
                // Year, Make and Model are joined with spaces, so a query such as "2015" matches a
                // year or a VIN containing that digit run.
                string s = fred.Year.ToString() + " " + fred.Make + " " + fred.Model;
                // A case-insensitive substring test that matches if any one of six fields contains
                // the query.
                if (s.ToUpper().IndexOf(txtSrch.ToUpper()) > -1 || fred.Vin.ToUpper().IndexOf(txtSrch.ToUpper()) > -1 || fred.claim.ToUpper().IndexOf(txtSrch.ToUpper()) > -1 || fred.OwnerName.ToUpper().IndexOf(txtSrch.ToUpper()) > -1 || fred.plate.ToUpper().IndexOf(txtSrch.ToUpper()) > -1 || fred.env_no.ToUpper().IndexOf(txtSrch.ToUpper()) > -1)
                {
                    await Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var col = new ColItem(fred);
                        col.isMerging = isMerging;
                        col.isSearching = isSearching;
                        DTable.Children.Add(col);
                    }));
                }
            }

            SetLoader(0);
        }
    }

    /// <summary>
    /// One-way only. A bound value of 600.0 gives 450.0, and the input must be a boxed double or
    /// the cast throws.
    /// </summary>
    public class ChooseWinHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((double)value) - 150;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any TwoWay or OneWayToSource binding that uses this converter throws here.
            throw new NotImplementedException();
        }
    }
}
