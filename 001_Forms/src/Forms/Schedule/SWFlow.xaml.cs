using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Schedule.GridView;
using IxroVio.Forms.Schedule.NewScheduling;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace IxroVio.Forms.Schedule
{
    /// <summary>
    /// The SCHEDULE screen's calendar of in-shop drop-offs and pick-ups (the cases' schedule params): by week (an
    /// SColumn a day, whose TimeItems hold the SItems), by month (MonthSchItem of MDaySchItems), as a flow of days
    /// around one day, one day alone (opened from the month), or the grid of the cases in repair (GridViewFlow);
    /// beside it the list of cases still to schedule, dragged from there onto a time
    /// </summary>
    public partial class SWFlow : UserControl
    {
        // the days the flow shows before and after its day (SMenu's FLOW sets them)
        public static int leftAdd = 0;
        public static int rightAdd = 1;

        enum ViewMode { Week, Month, Flow, OneDay, Grid }

        ViewMode mode = ViewMode.Week;
        DateTime day = DateTime.Today;
        int bucket = -10; // -10 all, 0 drop-offs, 1 pick-ups
        string search = "";
        bool listOp, listComp;
        MonthSchItem month;
        WFEventManager _event = WFEventManager.Instance;

        public SWFlow()
        {
            InitializeComponent();
        }

        void RiseEvent(object sender, Events ev, object data)
        {
            switch (ev)
            {
                case Events.ScheduleCase:
                case Events.ScheduleNewItem:
                    Dispatcher.BeginInvoke(new Action(() => Refresh()));
                    break;
                case Events.UnscheduleCase:
                    Dispatcher.BeginInvoke(new Action(() => Refresh(Convert.ToInt64(data))));
                    break;
                case Events.SetOneScheduleColumn:
                    if (data is MDaySchItem ms)
                        Dispatcher.BeginInvoke(new Action(() => { mode = ViewMode.OneDay; day = ms.Date; Generate(); SetFirstFound(); }));
                    break;
                case Events.HideOneScheduleColumn:
                    if (mode == ViewMode.OneDay)
                        Dispatcher.BeginInvoke(new Action(() => { mode = ViewMode.Month; Generate(); }));
                    break;
                case Events.SetScheduleWeeks:
                    if (data is DateTime d)
                        Dispatcher.BeginInvoke(new Action(() => ShowWeekOf(d)));
                    break;
            }
        }

        /// <summary>
        /// Builds the view of the current mode and day from the loaded cases
        /// </summary>
        public void Generate()
        {
            Days.Children.Clear();
            month = null;
            OtherView.Content = null;
            DaysScroll.Visibility = mode == ViewMode.Month || mode == ViewMode.Grid ? Visibility.Collapsed : Visibility.Visible;

            if (mode == ViewMode.Grid)
            {
                OtherView.Content = new GridViewFlow();
            }
            else if (mode == ViewMode.Month)
            {
                DateTime first = new DateTime(day.Year, day.Month, 1);
                month = new MonthSchItem(day, DefaultData.Instance.GetInShopSchedule(first.AddDays(-7), first.AddMonths(1).AddDays(7)));
                if (bucket != -10)
                    month.SortByBucket(bucket);
                OtherView.Content = month;
            }
            else
            {
                foreach (DateTime d in GetDays())
                {
                    SColumn col = new SColumn(d) { isOneColumn = mode == ViewMode.OneDay };
                    Days.Children.Add(col);
                    FillColumn(col);
                }
            }
            FillList();
        }

        List<DateTime> GetDays()
        {
            List<DateTime> list = new List<DateTime>();
            if (mode == ViewMode.OneDay)
            {
                list.Add(day.Date);
            }
            else if (mode == ViewMode.Flow)
            {
                for (DateTime d = day.Date.AddDays(-leftAdd); d <= day.Date.AddDays(rightAdd); d = d.AddDays(1))
                    list.Add(d);
            }
            else
            {
                DateTime start = day.Date.AddDays(-(int)day.DayOfWeek);
                for (int i = 0; i < 7; i++)
                    list.Add(start.AddDays(i));
            }
            return list;
        }

        /// <summary>
        /// Puts the day's appointments (of the chosen bucket) on the column's times, leaving out the case `skip`
        /// </summary>
        void FillColumn(SColumn col, long skip = 0)
        {
            List<TimeItem> times = col.GetTimes();
            foreach (TimeItem ti in times)
                ti.WFData.Children.Clear();
            col.CVAS.Children.RemoveRange(1, col.CVAS.Children.Count - 1);

            foreach (ScheduleItem it in DefaultData.Instance.GetInShopSchedule(col.day, col.day.AddDays(1)))
            {
                if (it.envelope_id == skip || (bucket != -10 && it.type != bucket))
                    continue;
                if (!DefaultData.Instance.GetItem(it.envelope_id, out WFItem env, false, false))
                    continue;

                int i = times.FindIndex(t => it.date >= t.time && it.date < t.time.AddMinutes(WFSettings.Instance.WorkMinute));
                if (i < 0)
                    i = it.date < times[0].time ? 0 : times.Count - 1;
                TimeItem ti = times[i];

                SItem si = new SItem(env, true) { TItem = ti, type = it.type };
                si.SetLabel(it.type);
                si.Visibility = Matches(env) ? Visibility.Visible : Visibility.Collapsed;
                Canvas.SetTop(si, i * 100 + 10);
                Canvas.SetLeft(si, 60 + ti.WFData.Children.Count * 150);
                col.CVAS.Children.Add(si);
                ti.WFData.Children.Add(new SItem(env, false) { Opacity = 0 });
            }
            col.CVAS_LayoutUpdated();
        }

        /// <summary>
        /// After a case is scheduled or taken off (`unscheduled`), the shown days and list follow the cases' schedule
        /// </summary>
        void Refresh(long unscheduled = 0)
        {
            if (mode == ViewMode.Grid)
                return;
            if (month != null)
            {
                if (unscheduled > 0)
                {
                    month.UncheduleNewSchItem(unscheduled);
                    month.UncheduleNewSchItem(unscheduled);
                    month.UpdateWeek();
                }
                else
                {
                    Generate();
                }
                return;
            }
            foreach (SColumn col in Days.Children.OfType<SColumn>())
                FillColumn(col, unscheduled);
            FillList();
        }

        /// <summary>
        /// The cases still to schedule: registered ones without a drop-off (opportunities), completed ones without a
        /// pick-up; the menu's filter buttons narrow it to either
        /// </summary>
        void FillList()
        {
            CaseList.Children.Clear();
            if (ListScroll.Visibility != Visibility.Visible)
                return;

            foreach (WFItem env in DefaultData.Instance.items)
            {
                int type;
                if (env.Status == (int)WFStates.Status.Registered)
                    type = 0;
                else if (env.Status == (int)WFStates.Status.Completed)
                    type = 1;
                else
                    continue;

                if ((listOp || listComp) && !(type == 0 ? listOp : listComp))
                    continue;
                if (DefaultData.Instance.GetCaseParam(env.Envelope_id, DefaultData.ScheduleParam(type), out _))
                    continue;

                CaseList.Children.Add(new SItem(env, false)
                {
                    type = type,
                    Visibility = Matches(env) ? Visibility.Visible : Visibility.Collapsed
                });
            }
        }

        bool Matches(WFItem env)
        {
            if (search.Length == 0)
                return true;
            string text = (env.env_no + " " + env.GetYMMShort() + " " + env.OwnerName + " " + env.ins_name).ToLower();
            return text.Contains(search.ToLower());
        }

        /// <summary>
        /// A day of the month clicked: its week; the menu's toggle is told the view is the week again
        /// </summary>
        void ShowWeekOf(DateTime date)
        {
            day = date;
            mode = ViewMode.Week;
            FrameworkElement p = this;
            while (p != null && !(p is ScheduleFlow))
                p = p.Parent as FrameworkElement;
            SMenu sm = (p as ScheduleFlow)?.Menu.Children.OfType<SMenu>().FirstOrDefault();
            if (sm != null)
                sm.MyChecked = false;
            Generate();
            SetFirstFound();
        }

        /// <summary>
        /// Scrolls each day to its first appointment and brings the first day that has one into view
        /// </summary>
        public void SetFirstFound()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SColumn first = null;
                foreach (SColumn col in Days.Children.OfType<SColumn>())
                {
                    List<double> tops = col.CVAS.Children.OfType<SItem>().Select(s => Canvas.GetTop(s)).ToList();
                    if (tops.Count == 0)
                        continue;
                    col.SCView.ScrollToVerticalOffset(Math.Max(0, tops.Min() - 10));
                    if (first == null)
                        first = col;
                }
                first?.BringIntoView();
            }), DispatcherPriority.Loaded);
        }

        public void SetBucketFilterVoid(int id)
        {
            bucket = id;
            if (month != null)
                month.SortByBucket(id);
            else
                Refresh();
        }

        public void SetFilterBtns(bool op, bool comp)
        {
            listOp = op;
            listComp = comp;
            FillList();
        }

        public void Searchquery(object data, bool search)
        {
            this.search = search ? (data as string ?? "").Trim() : "";
            foreach (SColumn col in Days.Children.OfType<SColumn>())
                foreach (SItem si in col.CVAS.Children.OfType<SItem>())
                    si.Visibility = Matches(si.env) ? Visibility.Visible : Visibility.Collapsed;
            foreach (SItem si in CaseList.Children.OfType<SItem>())
                si.Visibility = Matches(si.env) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The arrows move the shown period a week, a month or a day back or on (the menu then asks to redraw: 30, 35)
        /// </summary>
        public void ArrowClick(object data, bool rigth)
        {
            int s = rigth ? 1 : -1;
            if (mode == ViewMode.Week)
                day = day.AddDays(7 * s);
            else if (mode == ViewMode.Month)
                day = day.AddMonths(s);
            else if (mode != ViewMode.Grid)
                day = day.AddDays(s);
        }

        /// <summary>
        /// The menu's buttons: 1 today, 2 the list of cases to schedule, 10 week, 11 month, 20 the flow of days from
        /// today, 30/35 after an arrow
        /// </summary>
        public void ClickButton(int type)
        {
            switch (type)
            {
                case 1:
                    day = DateTime.Today;
                    if (mode == ViewMode.Grid)
                        mode = ViewMode.Week;
                    break;
                case 2:
                    ListScroll.Visibility = ListScroll.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
                    FillList();
                    return;
                case 10:
                    mode = ViewMode.Week;
                    break;
                case 11:
                    mode = ViewMode.Month;
                    break;
                case 20:
                    mode = ViewMode.Flow;
                    day = DateTime.Today;
                    break;
                case 30:
                case 35:
                    break;
                default:
                    return;
            }
            Generate();
            SetFirstFound();
        }

        /// <summary>
        /// The menu's GRID: the cases in repair on a grid of days, from drop-off to ECD
        /// </summary>
        public void ShowGridView()
        {
            mode = ViewMode.Grid;
            Generate();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _event.RiseAction -= RiseEvent;
            _event.RiseAction += RiseEvent;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _event.RiseAction -= RiseEvent;
        }
    }
}
