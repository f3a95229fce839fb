/*
 * Shows staff work-time records for a date range, one WorkTimeItemRow per user, and exports the
 * same grouped data to Excel. Load fetches records from the start date, keeps those inside the
 * range on a background task, groups them by user_id and stores that grouping in ItemList before
 * building rows. The Excel button reads ItemList, so it exports what the last Load produced.
 * SetLoader(1) and SetLoader(0) bracket each operation.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using IxroVio.Forms.Statistic.miniForms;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

namespace IxroVio.Forms.Statistic
{
    /// <summary>
    /// Логика взаимодействия для WorkTime.xaml
    /// </summary>
    public partial class WorkTime : UserControl
    {
        /// <summary>
        /// Until Load runs this is empty, so an export before any Load receives no users.
        /// </summary>
        Dictionary<int, List<WorkTimeItem>> ItemList = new Dictionary<int, List<WorkTimeItem>>();
        public WorkTime()
        {
            InitializeComponent();

            // Default range runs from two weeks back through tomorrow, so today's records fall
            // inside it.
            sdate.SelectedDate = DateTime.Today.AddDays(-14);
            edate.SelectedDate = DateTime.Today.AddDays(1);

        }

        private void LoadStufWTime_Click(object sender, RoutedEventArgs e)
        {
            Load();
        }

        private async void ExcelBtn_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);
            DateTime sd = sdate.SelectedDate.HasValue ? sdate.SelectedDate.Value : DateTime.Today.AddDays(-14);
            DateTime ed = edate.SelectedDate.HasValue ? edate.SelectedDate.Value : DateTime.Today.AddDays(1);
            await PrintClass.WorkTimeList(ItemList, sd, ed);
            SetLoader(0);
        }

        private async void Load()
        {
            SetLoader(1);
            BSList.Children.Clear();
            DateTime sd = sdate.SelectedDate.HasValue ? sdate.SelectedDate.Value : DateTime.Today.AddDays(-14);
            DateTime ed = edate.SelectedDate.HasValue ? edate.SelectedDate.Value : DateTime.Today.AddDays(1);

            // Only the start date reaches the reader; the end bound is applied by the filter
            // below.
            var data = await DataReader.GetStufTime(sd);
            List<WorkTimeItem> NeedData = await Task.Run(() =>
            {
                List<WorkTimeItem> ww = new List<WorkTimeItem>();
                foreach (WorkTimeItem it in data)
                {
                    // Both bounds are inclusive: with the default range, a record dated exactly
                    // tomorrow at midnight is kept.
                    if (it.date >= sd && it.date <= ed)
                        ww.Add(it);
                }
                return ww;
            });

            Dictionary<int, List<WorkTimeItem>> USERS = GetUsersList(NeedData);
            ItemList = USERS;
            foreach (KeyValuePair<int, List<WorkTimeItem>> wt in USERS)
            {
                WorkTimeItemRow w = new WorkTimeItemRow(wt.Key, wt.Value);
                BSList.Children.Add(w);
            }
            SetLoader(0);
        }

        private Dictionary<int, List<WorkTimeItem>> GetUsersList(List<WorkTimeItem> l)
        {
            // Records are appended to their user's list in input order; an empty input gives an
            // empty dictionary and so no rows.
            Dictionary<int, List<WorkTimeItem>> USERS = new Dictionary<int, List<WorkTimeItem>>();
            foreach (WorkTimeItem it in l)
            {
                if (!USERS.ContainsKey(it.user_id))
                    USERS.Add(it.user_id, new List<WorkTimeItem> { });
                USERS[it.user_id].Add(it);
            }
            return USERS;
        }

        public void SetLoader(int x)
        {
            if (x == 1)
            {
                // The helper thread only queues the change on the dispatcher, and Join waits for
                // that queuing, not for the change; the queued action runs when the UI thread next
                // processes its queue.
                Thread load = new Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        Loader loader = new Loader();
                        Loader.Children.Add(loader);
                    }));
                });
                load.Start();
                load.Join();
            }
            else
            {
                Thread load = new Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }));
                });
                load.Start();
                load.Join();
            }
        }

        private void Label_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Any comparison with NaN is false, so an auto-sized control (NaN) collapses to 80,
            // and one at 80 goes back to automatic sizing.
            if (this.Height < 85)
                this.Height = double.NaN;
            else
                this.Height = 80;
        }

        private void AddStufWTime_Click(object sender, RoutedEventArgs e)
        {
            AddWorkTimeItemWindow w = new AddWorkTimeItemWindow(true);
            // ShowDialog blocks until the window closes; the list is not reloaded afterwards.
            w.ShowDialog();
        }
    }
}
