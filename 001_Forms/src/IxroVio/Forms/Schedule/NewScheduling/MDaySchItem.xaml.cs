/*
 * Shows one day cell of the month schedule: the day number, the number of scheduled items, how
 * many of them have IsPic set, and counts for repair_mark levels 1 to 3. The constructor stores
 * the day's items and calls SetCount, which rebuilds every label from all_items, optionally
 * filtered by status_id. Owners change all_items or status_id and then call SetCount again. Clicks
 * on the cell raise WFEventManager events, and dropping a card opens a NewSchedulingWindow for
 * this cell's Date.
 */
using IxroVio.Data;
using IxroVio.EvenManager;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Schedule.NewScheduling
{
    /// <summary>
    /// Логика взаимодействия для MDaySchItem.xaml
    /// </summary>
    public partial class MDaySchItem : UserControl
    {
        public DateTime Date;
        public List<Data.ScheduleItem> all_items = new List<Data.ScheduleItem>();
        /// <summary>
        /// -10 means no filter; any other value limits SetCount to items whose type equals it.
        /// </summary>
        public int status_id = -10;

        public MDaySchItem(DateTime date, List<Data.ScheduleItem> _items)
        {
            InitializeComponent();
            Date = date;
            all_items = _items;
            Day.Content = date.ToString("dd");
            SetCount();

            // Day, month and year are compared separately, so today's cell gets the darker
            // background whatever time of day Date holds.
            if (date.Day == DateTime.Today.Day)
                if (date.Month == DateTime.Today.Month)
                    if (date.Year == DateTime.Today.Year)
                        brdr.Background = Data.Extensions.ToBrushColor("#FF535050");
        }

        /// <summary>
        /// Sums labor_hours over all_items and ignores status_id, so a filter never changes the
        /// hours reported to the week summary; an empty day gives 0.
        /// </summary>
        public double GetHrs()
        {
            return all_items.Select(i => i.labor_hours).Sum();
        }

        public void SetCount()
        {
            int piccount = 0;

            List<ScheduleItem> items = new List<ScheduleItem>();
            // With no filter, items is the same list object as all_items, not a copy.
            if (status_id != -10)
            {
                items = all_items.Where(i => i.type == status_id).ToList();
            }
            else
            {
                items = all_items;
            }

            // When nothing matches, both count displays are hidden and return early, so the total,
            // IsPic and level labels keep their previous text.
            if (items.Count == 0)
            {
                bCountCases.Visibility = Visibility.Hidden;
                NBcounts.Visibility = Visibility.Hidden;
                return;
            }

            foreach (ScheduleItem it in items)
            {
                if (it.IsPic)
                {
                    piccount++;
                }
            }

            // ScheduleMarks decides which of the two count displays is visible; the other one is
            // set to Hidden, so it still takes up layout space.
            if (WFSettings.Instance.ScheduleMarks)
            {
                bCountCases.Visibility = Visibility.Hidden;
                NBcounts.Visibility = items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                NBcounts.Visibility = Visibility.Hidden;
                bCountCases.Visibility = items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }

            CTotal.Content = items.Count.ToString();
            PicRecCases.Content = piccount;

            // A level with no items shows an empty label rather than "0"; for example, marks 1, 1
            // and 3 give "2", "" and "1".
            int rlevel1 = items.Where(i => i.repair_mark == 1).Count();
            int rlevel2 = items.Where(i => i.repair_mark == 2).Count();
            int rlevel3 = items.Where(i => i.repair_mark == 3).Count();

            DMLevel1.Content = rlevel1 > 0 ? rlevel1.ToString() : "";
            DMLevel2.Content = rlevel2 > 0 ? rlevel2.ToString() : "";
            DMLevel3.Content = rlevel3 > 0 ? rlevel3.ToString() : "";
        }

        private void Day_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            WFEventManager.Event(this, Events.SetScheduleWeeks, Date);
        }

        /// <summary>
        /// Only an SItem stored under DataFormats.Locale is handled, and any other drop data is
        /// ignored; the card's env_id is looked up in DefaultData and passed, with this cell's
        /// Date, to a modal window.
        /// </summary>
        public void UserControl_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetData(System.Windows.DataFormats.Locale) is SItem)
            {
                SItem el = (SItem)e.Data.GetData(System.Windows.DataFormats.Locale);

                WFItem it;
                DefaultData.Instance.GetItem(el.env_id, out it);

                NewSchedulingWindow window = new NewSchedulingWindow(it, Date);
                window.ShowDialog();
            }
        }

        /// <summary>
        /// Both count displays raise SetOneScheduleColumn with this cell as the argument; this
        /// handler passes a null sender, while the NBcounts handler passes the cell.
        /// </summary>
        private void CountCases_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            WFEventManager.Event(null, Events.SetOneScheduleColumn, this);
        }

        private void NBcounts_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            WFEventManager.Event(this, Events.SetOneScheduleColumn, this);
        }
    }
}
