/*
 * One row control serves three levels of a work-time view, chosen by constructor: a user row sorts
 * that user's items by date and groups them into date rows, a date row shows working and
 * non-working hours from PrintClass.GetHTimeToWork and holds one item row per entry, and an item
 * row shows the time and status text. Date rows start at height 25 and clicking User toggles a
 * row's height. Item rows show edit and delete only to sessions holding role 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace IxroVio.Forms.Statistic.miniForms
{
    /// <summary>
    /// Логика взаимодействия для WorkTimeItemRow.xaml
    /// </summary>
    public partial class WorkTimeItemRow : UserControl
    {
        public Data.DataInfo.WorkTimeItem item;
        public int user_id = 0;
        public List<Data.DataInfo.WorkTimeItem> items = new List<Data.DataInfo.WorkTimeItem>();
        public WorkTimeRowType Type;
        public WorkTimeItemRow(Data.DataInfo.WorkTimeItem _item)
        {
            InitializeComponent();
            Type = WorkTimeRowType.Item;
            item = _item;
            Load();
            mBorder.BorderThickness = new Thickness(0, 0, 0, 1);
        }
        public WorkTimeItemRow(int user, List<Data.DataInfo.WorkTimeItem> _items)
        {
            InitializeComponent();
            Type = WorkTimeRowType.User;
            items = _items;
            // Sorts the caller's list in place, so each date group built below keeps its entries
            // in time order.
            items.Sort((x, y) => x.date.CompareTo(y.date));
            user_id = user;
            User.Text = Data.DefaultData.Instance.GetNameOfUser(user_id);
            LoadItems();
        }
        public WorkTimeItemRow(KeyValuePair<string, List<Data.DataInfo.WorkTimeItem>> o)
        {
            InitializeComponent();
            Type = WorkTimeRowType.DateItem;
            User.Text = o.Key;
            items = o.Value;
            var time = new CntWorkEndTime();
            time = Helpers.PrintClass.GetHTimeToWork(items);
            // If no totals come back, Date and Status keep their XAML text; values are rounded to
            // two decimals.
            if (time != null)
            {
                Date.Text = "Working: " + Math.Round(time.work, 2);
                Status.Text = "Not Working: " + Math.Round(time.pause, 2);
            }
            LoadCurItems();
            this.Height = 25;
        }
        /// <summary>
        /// With t 0, statuses 1 and 3 open an interval and 2 and 4 close it; t 1 swaps them to
        /// measure breaks. Items 1@9:00, 2@12:00, 3@13:00, 4@17:00 give 7 hours for t 0 and 1 for t
        /// 1. An end before any start is ignored, and start is not cleared, so 1@9, 2@12, 4@17
        /// counts 3 plus 8.
        /// </summary>
        public double GetHoursByList(List<Data.DataInfo.WorkTimeItem> l, int t = 0)
        {
            double res = 0;
            int[] starts = { 1, 3 };
            int[] ends = { 2, 4 };
            if (t == 1)
            {
                int[] tmp = starts;
                starts = ends;
                ends = tmp;
            }
            DateTime start = DateTime.MinValue;
            foreach(var i in l)
            {
                if (starts.Contains(i.status))
                    start = i.date;
                if (ends.Contains(i.status) && start != DateTime.MinValue)
                {
                    double difference = (i.date - start).TotalHours;
                    res += difference;
                }
            }
            return res;
        }
        private void LoadCurItems()
        {
            foreach (var i in items)
            {
                var item = new WorkTimeItemRow(i);
                Table.Children.Add(item);
            }
        }
        private void LoadItems()
        {
            foreach (var i in GetDatesItems(items))
            {
                var item = new WorkTimeItemRow(i);
                Table.Children.Add(item);
            }
        }
        /// <summary>
        /// Keys use month/day/year with the current culture's date separator, so all items from one
        /// calendar day share a group.
        /// </summary>
        private Dictionary<string, List<Data.DataInfo.WorkTimeItem>> GetDatesItems(List<Data.DataInfo.WorkTimeItem> _items)
        {
            Dictionary<string, List<Data.DataInfo.WorkTimeItem>> res = new Dictionary<string, List<Data.DataInfo.WorkTimeItem>>();
            foreach(var i in _items)
            {
                string date = i.date.ToString("MM/dd/yyyy");
                if (!res.ContainsKey(date))
                {
                    res.Add(date, new List<Data.DataInfo.WorkTimeItem>());
                }
                res[date].Add(i);
            }
            return res;
        }
        /// <summary>
        /// Exceptions, such as from a null item, are swallowed and can leave the fields partly
        /// filled.
        /// </summary>
        private void Load()
        {
            try
            {
                Date.Text = item.date.ToString();
                Status.Text = GetStat(item.status);
                EditButton.Visibility = Data.SessionInfo.Instance.roles.Contains(2) ? Visibility.Visible : Visibility.Collapsed;
                DelButton.Visibility = Data.SessionInfo.Instance.roles.Contains(2) ? Visibility.Visible : Visibility.Collapsed;
            }
            catch { }
        }
        /// <summary>
        /// Maps status codes 1 to 4 to their labels; any other code shows as an empty string.
        /// </summary>
        string GetStat(int status)
        {
            switch (status)
            {
                case 1:
                    return "Came to work";
                case 2:
                    return "Go to lunch";
                case 3:
                    return "Came from lunch";
                case 4:
                    return "End work";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Below 30 means collapsed, so NaN switches to auto size; an auto-sized row has Height
        /// NaN, whose comparison is false, so it collapses back to 25.
        /// </summary>
        private void User_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if(Height < 30)
            {
                Height = Double.NaN;
            }
            else
            {
                Height = 25;
            }
        }

        /// <summary>
        /// Takes back w.item whatever the dialog result and redraws this row from it.
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            var w = new AddWorkTimeItemWindow(item);
            w.ShowDialog();
            item = w.item;
            Load();
        }
        /// <summary>
        /// After confirmation the item goes to SaveWorkTime with 0 and true, and the row is removed
        /// from its parent once the call completes, whatever flag it returns.
        /// </summary>
        private async void DelButton_Click(object sender, RoutedEventArgs e)
        {
            if(Forms.Controls.WMessageBox.Show("Are you sure want to delete item?", true, true, false)==Data.DialogResult.OK)
            {
                bool flag = await Data.DataReader.SaveWorkTime(item, 0, true);
                Helpers.ControlHelper.RemoveFromParent(this);
            }
        }
    }
}
