/*
 * Builds the statistics views: duration badges, a per-item status-duration list and a per-user
 * hours panel with a loader, collapse toggle and name filter. DurItem turns an item's status
 * history into StampStatus badges. UserDFRPanel.Load shows the loader, fetches the report, folds
 * it into per-user totals with ParseList, adds one UserDFRItem per user and then hides the loader.
 * The filter handler only acts on rows that Load has already added.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Statistic
{
    /// <summary>
    /// Interaction logic for StampStatus.xaml
    /// </summary>
    public partial class StampStatus : UserControl
    {
        public StampStatus()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the title with the duration formatted by HistoryHelper.DurationTxt, so dur must be
        /// in the unit that helper expects.
        /// </summary>
        public StampStatus(long dur, string title)
        {
            InitializeComponent();
            Header.Content = title;
            Stamp.Content = Helpers.HistoryHelper.DurationTxt(dur);
        }
    }

    public partial class DurItem : UserControl
    {
        /// <summary>
        /// Lists one badge per history entry with time recorded, after adding the time the current
        /// status has run so far.
        /// </summary>
        public DurItem(Data.WFItem env)
        {
            InitializeComponent();
            Title.Content = env.GetYMM();
            foreach (var el in env.history_stat)
            {

                // The entry matching the item's current status gets the whole seconds since
                // last_set added; for example, 30 seconds stored and last_set 90 seconds ago gives
                // 120.
                if (el.status_id == env.Status)
                {
                    long ds = 0L;
                    ds = Convert.ToInt64((DateTime.Now - el.last_set).TotalSeconds);
                    el.duration += ds;
                }
                // Entries with zero or negative time, and any entry with status id 0, get no
                // badge.
                if (el.duration > 0L && el.status_id != 0)
                {
                    var start = new StampStatus(el.duration, el.status_name);
                    panel.Children.Add(start);
                }
            }
        }
        public DurItem()
        {
            InitializeComponent();
        }
    }

    public partial class UserDFRPanel : UserControl
    {
        public UserDFRPanel()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Passing 1 replaces the loader area's content with a fresh animation; any other value
        /// clears it.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                // The worker thread only queues the change on the dispatcher, so Join returns once
                // it is queued, and the UI updates when the dispatcher runs it.
                Thread thread = new Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        var anim = new Controls.Loader();
                        this.Loader.Children.Add(anim);
                    }));
                });
                thread.Start();
                thread.Join();
            }
            else
            {
                Thread thread = new Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }));
                });
                thread.Start();
                thread.Join();
            }
        }
        /// <summary>
        /// Takes three hour values per user from keys 1, 2 and 3 of ParseList's result.
        /// </summary>
        public async void Load()
        {
            SetLoader(1);
            Helpers.DateHelper.GetDFRCycleDates(1, 6, out var start, out var end, out var days);
            MLabel.Content = start.ToString("MM/dd/yyyy") + "-" + end.ToString("MM/dd/yyyy") + "Employee DFR:";
            var dictDFR = ParseList(await Data.DataReader.GetDFRReportForUsers());
            foreach (var p in dictDFR)
            {
                var name = Data.DefaultData.Instance.GetNameOfUser(p.Key);
                var x = new miniForms.UserDFRItem(p.Key, name, p.Value[1], p.Value[2], p.Value[3]);
                DFRList.Children.Add(x);
            }
            SetLoader(0);
        }
        /// <summary>
        /// Regroups report items from outer key to user id, adding each item's hours under that
        /// user's entry for the same outer key.
        /// </summary>
        private Dictionary<int, Dictionary<int, double>> ParseList(Dictionary<int, List<Data.DFRreportUserCaseItam>> xlist)
        {
            Dictionary<int, Dictionary<int, double>> alist = new Dictionary<int, Dictionary<int, double>>();//user id - mat id - hours
            foreach (var p in xlist)
            {
                foreach (var item in p.Value)
                {
                    foreach (var user_id in item.users_id)
                    {
                        // User ids of zero or less are skipped; an id listed twice in one item
                        // counts that item's hours twice.
                        if (user_id > 0)
                        {
                            // Each new user starts with keys 1, 2 and 3 at zero, so an outer key
                            // outside 1 to 3 throws KeyNotFoundException on the addition below.
                            if (!alist.ContainsKey(user_id))
                            {
                                alist.Add(user_id, new Dictionary<int, double>());
                                alist[user_id].Add(1, 0);
                                alist[user_id].Add(2, 0);
                                alist[user_id].Add(3, 0);

                            }
                            // For example, an item under key 2 with 2.5 hours and users [4, 0, 4]
                            // leaves user 4 with 5.0 under key 2.
                            alist[user_id][p.Key] += item.hours;
                        }
                    }

                }
            }
            return alist;
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // An auto height is NaN, and NaN < 85 is false, so an expanded panel collapses to 80
            // and a collapsed one returns to auto height.
            if (this.Height < 85d)
            {
                this.Height = double.NaN;
            }
            else
                this.Height = 80d;
        }

        /// <summary>
        /// Matches the trimmed, upper-cased filter as a substring of each row's upper-cased user
        /// name; children that are not UserDFRItem are left alone.
        /// </summary>
        private void FltrVendor_TextChanged(object sender, TextChangedEventArgs e)
        {
            var fltr = Fltr.Text?? "";
            fltr = fltr.Trim().ToUpper();
            foreach (var c in this.DFRList.Children)
            {
                if (c is miniForms.UserDFRItem)
                {
                    var cas = (miniForms.UserDFRItem)c;
                    // An empty or whitespace-only filter shows every row again.
                    if (string.IsNullOrEmpty(fltr))
                        cas.Visibility = Visibility.Visible;
                    else
                    {
                        if(cas.userName.ToUpper().Contains(fltr))
                            cas.Visibility = Visibility.Visible;
                        else
                            cas.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
    }
}
