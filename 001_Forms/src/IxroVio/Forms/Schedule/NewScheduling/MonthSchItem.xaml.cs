/*
 * Builds one month of the schedule as a grid of whole Sunday-to-Saturday weeks. Each row starts
 * with an MWeekHours summary followed by seven MDaySchItem cells. The constructor widens the month
 * to full weeks, gives each day the items that fall on that date, and feeds each day's hours into
 * the summary of its row. The public methods then keep the day cells up to date: adding or
 * removing an item, applying a type filter to every cell, and recomputing the week totals from the
 * current cell order in DaysList.
 */
using IxroVio.Data;
using IxroVio.EvenManager;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace IxroVio.Forms.Schedule.NewScheduling
{
    /// <summary>
    /// Логика взаимодействия для MonthSchItem.xaml
    /// </summary>
    public partial class MonthSchItem : UserControl
    {
        public DateTime dstart;
        public DateTime dend;
        public List<Data.ScheduleItem> items = new List<Data.ScheduleItem>();
        public double max = 200;

        public MonthSchItem(DateTime d, List<Data.ScheduleItem> _items)
        {
            InitializeComponent();
            // d.AddDays(1 - d.Day) moves back to the first day of d's month (the 17th moves back
            // 16 days), and dend becomes that month's last day.
            dstart = d.AddDays((1 - d.Day) * 1);
            dend = dstart.AddMonths(1).AddDays(-1);
            items = _items;

            double tmp_weeklyhours;
            SessionInfo.Instance.GetDoubleCompanyParams("max_week_hours", out tmp_weeklyhours);

            // The company's max_week_hours sets the full scale of each week bar; zero or a
            // negative value falls back to 200.
            max = tmp_weeklyhours > 0 ? tmp_weeklyhours : 200;

            // Positions 1, 8, 15 and so on begin a new week row, one every seven days of the loop.
            int[] newLine = new int[] { 1, 8, 15, 22, 29, 36, 43 };

            DateTime tmp_date = dstart;
            int cd = (dend.AddDays(1) - dstart).Days;
            MonthName.Content = dstart.ToString("MMMM");

            GetCalcDates(ref tmp_date, ref cd);
            //последние 6 дней нужно дорасчитать конец маміца его
            cd += (6 - (int)dend.DayOfWeek);
            MWeekHours weekSumuary = null;
            for (int i = 1; i <= cd; i++)
            {
                if (newLine.Contains(i))
                {
                    weekSumuary = new MWeekHours(max);
                    DaysList.Children.Add(weekSumuary);
                }
                // Each day cell gets its own list of the items whose date falls on that calendar
                // day, whatever the time; days from the neighbouring months get the darker
                // background.
                List<Data.ScheduleItem> dd = items.Where(x => CompareDate(x.date, tmp_date)).ToList();
                MDaySchItem sc = new MDaySchItem(tmp_date, dd);
                if (tmp_date.Month != dstart.Month)
                    sc.bgrnd.Background = Data.Extensions.ToBrushColor("#FF272525");

                DaysList.Children.Add(sc);

                tmp_date = tmp_date.AddDays(1);

                // Position 1 always opens a summary, so each day's hours go into the summary that
                // started its row.
                if (weekSumuary != null)
                    weekSumuary.AddHrs(sc.GetHrs());
            }
        }

        /// <summary>
        /// Walks DaysList in order: each MWeekHours is reset to zero and then receives the hours of
        /// the day cells after it, up to the next summary. Exceptions are swallowed.
        /// </summary>
        public void UpdateWeek()
        {
            try
            {
                MWeekHours mh = null;
                foreach (object it in DaysList.Children)
                {
                    if (it is MWeekHours)
                    {
                        mh = (MWeekHours)it;
                        mh.summ = 0;
                    }
                    if (it is MDaySchItem)
                    {
                        MDaySchItem ms = (MDaySchItem)it;
                        if (mh != null)
                            mh.AddHrs(ms.GetHrs());
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// True when both values fall on the same calendar date, whatever their time of day.
        /// </summary>
        private bool CompareDate(DateTime d1, DateTime d2)
        {
            if (d1.Day == d2.Day && d1.Month == d2.Month && d1.Year == d2.Year)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves tmp_date back to the Sunday of its week and adds the skipped days to count_days; a
        /// month that starts on a Sunday gives dw 0 and leaves both unchanged.
        /// </summary>
        private void GetCalcDates(ref DateTime tmp_date, ref int count_days)
        {
            int dw = (int)tmp_date.DayOfWeek;
            tmp_date = tmp_date.AddDays(0 - dw);
            count_days += dw;
        }

        /// <summary>
        /// The item goes into the first day cell with the same date, which can also be a
        /// neighbouring-month cell, and that cell is refreshed. Week totals change only when
        /// UpdateWeek runs. If no cell matches, nothing is added.
        /// </summary>
        public void AddNewSchItem(ScheduleItem it)
        {
            foreach (object d in DaysList.Children)
            {
                if (d is MDaySchItem)
                {
                    MDaySchItem ms = (MDaySchItem)d;
                    if (ms.Date.Month == it.date.Month)
                        if (ms.Date.Day == it.date.Day)
                            if (ms.Date.Year == it.date.Year)
                            {
                                ms.all_items.Add(it);
                                ms.SetCount();
                                items.Add(it);
                                return;
                            }
                }
            }
        }

        /// <summary>
        /// Searches the day cells in order, removes the first item with this envelope_id from the
        /// first cell that holds one, and refreshes only that cell.
        /// </summary>
        public void UncheduleNewSchItem(long env_id)
        {
            foreach (object d in DaysList.Children)
            {
                if (d is MDaySchItem)
                {
                    MDaySchItem ms = (MDaySchItem)d;
                    var it = ms.all_items.FirstOrDefault(i => i.envelope_id == env_id);
                    if (it != null)
                    {
                        ms.all_items.Remove(it);
                        ms.SetCount();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the type filter to every day cell and refreshes its counts; passing -10 clears
        /// the filter. GetHrs ignores the filter, so week totals are unaffected.
        /// </summary>
        public void SortByBucket(int id)
        {
            try
            {
                foreach (object d in DaysList.Children)
                {
                    if (d is MDaySchItem)
                    {
                        MDaySchItem ms = (MDaySchItem)d;
                        ms.status_id = id;

                        ms.SetCount();
                    }
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
