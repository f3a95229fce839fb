/*
 * Builds one day's schedule column: a stack of time-slot rows, each 100 units tall, with a canvas
 * layer where case cards are drawn over those rows. Generate fills the rows from the configured
 * work hours. CVAS_LayoutUpdated with Drop set moves each card out of its row onto the canvas and
 * leaves an invisible copy in the row so the row's count stays right. Hide reads those rows and
 * cards back through GetList and moves them, either folding runs of empty rows or restoring them.
 * sCollapse separately shrinks the whole column to a narrow strip, and ScolumnHeightConverter
 * applies the same 45-unit header allowance as the size handler.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Schedule.miniforms;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace IxroVio.Forms.Schedule
{
    /// <summary>
    /// Interaction logic for SColumn.xaml
    /// </summary>
    public partial class SColumn : UserControl
    {
        public DateTime day;        
        /// <summary>
        /// True while empty rows are folded by Hide; each Hide call flips it.
        /// </summary>
        public bool hidded = false;

        /// <summary>
        /// Cards read from the canvas by GetList, keyed by their canvas top at the time they were
        /// read.
        /// </summary>
        private List<KeyValuePair<double, SItem>> DrawList = new List<KeyValuePair<double, SItem>>();
        /// <summary>
        /// Time rows read by GetList, keyed by their unfolded top: 0, 100, 200 and so on.
        /// </summary>
        private List<KeyValuePair<double, TimeItem>> TimeList = new List<KeyValuePair<double, TimeItem>>();        

        public SColumn(DateTime _day)
        {
            InitializeComponent();
            day = _day;
            Generate();
        }
        /// <summary>
        /// Hide sets this to the column itself before calling GetList, which reads its canvas, so
        /// GetList must not run before Hide.
        /// </summary>
        SColumn col;
        /// <summary>
        /// When true, collapsing also raises HideOneScheduleColumn before the width toggles.
        /// </summary>
        public bool isOneColumn = false;
        /// <summary>
        /// Copies the rows into a new list so callers can walk them while the panel changes; every
        /// child of WFdata must be a TimeItem or the loop's cast throws.
        /// </summary>
        public List<TimeItem> GetTimes()
        {
            List<TimeItem> tempList = new List<TimeItem>();
            foreach(TimeItem ti in WFdata.Children)
            {
                tempList.Add(ti);
            }

            return tempList;
        }
        public void Generate()
        {
            // TODAY appears only when day equals DateTime.Today exactly, so a value with a time of
            // day gets the date format.
            Header.Content = day == DateTime.Today ? "TODAY" : day.ToString("MMM d ddd");
            cHeader.Content = day == DateTime.Today ? "TODAY" : day.ToString("MMM d ddd");

            // The slot helper takes the date as text; the ru-RU culture gets day-first order and
            // every other culture gets month-first.
            string dts = day.ToString("M/dd/yyyy");
            if (System.Globalization.CultureInfo.CurrentCulture.Name == "ru-RU")
                dts = day.ToString("dd/MM/yyyy");

            var timeList = Helpers.Helpers.GetWorkTime(dts, IxroVio.Data.WFSettings.Instance.WorkFrom, WFSettings.Instance.WorkTill, IxroVio.Data.WFSettings.Instance.WorkMinute);

            // Holds the last slot time so the closing row can follow it; with no slots it stays at
            // MinValue.
            DateTime dtz = DateTime.MinValue;

            foreach(var x in timeList)
            {
                TimeItem ti = new TimeItem(dtz = x);
                WFdata.Children.Add(ti);
            }

            // A closing row one hour after the last slot is added, with its second argument set to
            // true.
            TimeItem ls = new TimeItem(dtz.AddHours(1), true);
            WFdata.Children.Add(ls);

            // Each row is 100 units tall, so 8 slots plus the closing row give a 900-unit canvas.
            CVAS.Height = WFdata.Children.Count * 100;
                
        }

        private void BtnColapse_MouseDown(object sender, MouseButtonEventArgs e)
        {            
            sCollapse();
        }     

        public void sCollapse()
        {
            // The event is raised before the toggle, whichever way the toggle goes.
            if (isOneColumn)
            {
                WFEventManager.Event(this, Events.HideOneScheduleColumn, null);
            }
            if (cColapsed.Visibility == Visibility.Visible)
            {
                // Collapsed state is a 40-unit strip with the narrow content shown.
                this.MinWidth = 40d;
                this.Width = 40d;                
                cColapsed.Visibility = Visibility.Hidden;
                nColapsed.Visibility = Visibility.Visible;
            }
            else
            {
                // NaN returns Width to automatic sizing, with 240 as the lower bound.
                this.Width = Double.NaN;
                this.MinWidth = 240d;
                cColapsed.Visibility = Visibility.Visible;
                nColapsed.Visibility = Visibility.Hidden;
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {            
            // Opens a modal create window for this column's day; the call blocks until the window
            // closes.
            var ncw = new NewCaseCreateWindow(day);
            ncw.ShowDialog();
        }

        private async void CVAS_Drop(object sender, DragEventArgs e)
        {
            
        }
        /// <summary>
        /// Resizes the canvas to fit the busiest row and, when Drop is true, rebuilds the card
        /// layer. The width is 60 for the time labels plus 150 for each card in the fullest row,
        /// and never less than one card wide, so a row with three cards gives 510.
        /// </summary>
        public void CVAS_LayoutUpdated(bool Drop = false)
        {           
            int tempCount = 0;
            foreach(TimeItem ti in WFdata.Children)
            {
                tempCount = tempCount >= ti.WFData.Children.Count ? tempCount : ti.WFData.Children.Count;
            }
            tempCount = tempCount == 0 ? 1 : tempCount;

            CVAS.Width = 60 + (tempCount * 150);            

            if (Drop)
            {
                // Pairs each card's item with its row's start time before the rows are emptied.
                List<KeyValuePair<DateTime, WFItem>> ludik = new List<KeyValuePair<DateTime, WFItem>>();
                foreach (TimeItem ti in WFdata.Children)
                {
                    foreach (SItem si in ti.WFData.Children)
                    {
                        ludik.Add(new KeyValuePair<DateTime, WFItem>(ti.time, si.env));
                    }
                    ti.WFData.Children.Clear();
                }

                // Removes every canvas child except the first, which the rebuild keeps; the
                // previously drawn cards are cleared here.
                CVAS.Children.RemoveRange(1, CVAS.Children.Count - 1);

                foreach (var item in ludik)
                {
                    
                    // top follows the row being tested: 10 for the first row, then 110, 210 and so
                    // on, so a card sits 10 units inside its row.
                    double top = 10;

                    foreach (TimeItem ti in WFdata.Children)
                    {
                        // The saved key is the row's own start time, so it falls in that row's
                        // window [time, time + WorkMinute) and each card returns to the row it
                        // came from.
                        if (item.Key >= ti.time && item.Key < ti.time.AddMinutes(IxroVio.Data.WFSettings.Instance.WorkMinute))
                        {
                            // The visible copy goes on the canvas, linked to its row so Hide and
                            // unscheduling can find that row.
                            var env = new SItem(item.Value, true) { TItem = ti };
                            Canvas.SetTop(env, top);
                            // The left offset is 60 plus 150 for each card already in the row, so
                            // the third card in a row sits at 360.
                            Canvas.SetLeft(env, 60 +ti.WFData.Children.Count * 150);
                            CVAS.Children.Add(env);

                            // An invisible copy stays in the row so the counts used for width and
                            // folding still see the card.
                            var envT = new SItem(item.Value, false) { Opacity = 0 };
                            ti.WFData.Children.Add(envT);
                        }

                        top += 100;
                    }
                }
            }
            this.UpdateLayout();
        }

        private void mGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Leaves 45 units for the header, the same offset ScolumnHeightConverter applies.
            SCView.Height = this.ActualHeight - 45;        
        }

        /// <summary>
        /// Folds empty rows when any row holds a card; with no cards at all the column collapses to
        /// a strip instead. Because Hide toggles, a column that is already folded gets unfolded.
        /// </summary>
        public void TryHide()
        {
            Boolean hide = false;
            foreach(TimeItem ti in WFdata.Children)
            {
                if (ti.WFData.Children.Count > 0)
                {
                    hide = true;
                    break;
                }
            }
            if (hide)
                Hide();
            else
                sCollapse();
        }
        /// <summary>
        /// Toggles between the folded and full layouts, using the lists that GetList rebuilds from
        /// the canvas.
        /// </summary>
        public void Hide()
        {
            col = this;

            GetList();//initiates DraweList & TimeList           

            if (!col.hidded)
            {
                Wider.Visibility = Visibility.Hidden;

                // For each occupied row, holds its unfolded top and the total height removed above
                // it.
                List<KeyValuePair<double, double>> trimList = new List<KeyValuePair<double, double>>();

                bool tt = false;
                double timeTop = 0;
                double timeTrim = 0;

                // Walks the rows in order. The first empty row of a run stays visible and is
                // marked wide, and its Wider shows if the next row is also empty. Later empty rows
                // in the run collapse, except the last row of the list, which is never collapsed.
                // An occupied row records how far it moves up and ends the run.
                foreach (KeyValuePair<double, TimeItem> ti in TimeList)
                {
                    if (ti.Value.WFData.Children.Count == 0 && !tt)
                    {
                        ti.Value.wide = true;
                        if (TimeList.Count > TimeList.IndexOf(ti) + 1)
                        {
                            var set = TimeList[TimeList.IndexOf(ti) + 1];
                            if (set.Value.WFData.Children.Count == 0)
                            {                                
                                ti.Value.Wider.Visibility = Visibility.Visible;
                            }
                        }                        

                        tt = true;
                        timeTop += 100;
                    }
                    else if (ti.Value.WFData.Children.Count == 0 & tt && TimeList.Count > TimeList.IndexOf(ti) + 1) // hide
                    {
                        ti.Value.Visibility = Visibility.Collapsed;                        
                        timeTop += 100;
                        timeTrim += 100;
                    }
                    else if (ti.Value.WFData.Children.Count > 0) // not hide
                    {
                        trimList.Add(new KeyValuePair<double, double>(timeTop, timeTrim));
                        timeTop += 100;
                        tt = false;
                    }
                }

                // Example: row 0 is occupied, rows 1 to 3 are empty and row 4 is occupied. Row 1
                // stays and rows 2 and 3 collapse, so row 4 is recorded as (400, 200) and its card
                // at 410 moves to 210, directly under row 1.
                foreach (KeyValuePair<double, SItem> ti in DrawList)
                {
                    foreach (KeyValuePair<double, double> kv in trimList)
                    {
                        // Strict bounds work because each card sits 10 units inside its row.
                        if (ti.Key > kv.Key && ti.Key < (kv.Key + 100d))
                        {
                            Canvas.SetTop(ti.Value, Canvas.GetTop(ti.Value) - kv.Value);
                            break;
                        }
                        
                    }                    
                }

                col.CVAS.Height = timeTop - timeTrim;
                col.hidded = true;
            }
            else
            {
                Wider.Visibility = Visibility.Visible;

                // Holds the unfolded top of each occupied row, keyed by its start time.
                List<KeyValuePair<DateTime, double>> savedList = new List<KeyValuePair<DateTime, double>>();

                double dTop = 0;
                foreach (KeyValuePair<double, TimeItem> tTop in TimeList)
                {
                    tTop.Value.Visibility = Visibility.Visible;
                    tTop.Value.wide = false;
                    tTop.Value.Wider.Visibility = Visibility.Collapsed;
                    if (tTop.Value.WFData.Children.Count > 0) {
                        savedList.Add(new KeyValuePair<DateTime, double>(tTop.Value.time, dTop));
                    }
                    
                    dTop += 100;
                }

                foreach (KeyValuePair<double, SItem> ti in DrawList)
                {
                    foreach (KeyValuePair<DateTime, double> kv in savedList)
                    {
                        // Matches on the card's row time, so TItem must be set, as it is for cards
                        // placed by CVAS_LayoutUpdated.
                        if (ti.Value.TItem.time == kv.Key)
                        {                            
                            // Puts the card back 10 units below its row's unfolded top.
                            Canvas.SetTop(ti.Value, kv.Value+10);
                            break;
                        }

                    }                    
                }

                col.hidded = false;
                // Full height is 100 per row, closing row included.
                col.CVAS.Height = dTop;
            }
        }
        /// <summary>
        /// Rebuilds both lists from col's canvas. Rows come from any StackPanel child, starting at
        /// 0 and each 100 below the previous one; cards are stored with their current top. Every
        /// StackPanel child must be a TimeItem.
        /// </summary>
        public void GetList() {

            DrawList.Clear();
            TimeList.Clear();

            foreach (object o in col.CVAS.Children)
            {
                if (o is StackPanel)
                {
                    StackPanel sp = (StackPanel)o;
                    double dtop = 0;
                    foreach (TimeItem ti in sp.Children)
                    {
                        TimeList.Add(new KeyValuePair<double, TimeItem>(dtop, ti));
                        dtop += 100;
                    }
                }

                if (o is SItem)
                {
                    DrawList.Add(new KeyValuePair<double, SItem>(Canvas.GetTop((SItem)o), (SItem)o));
                }
            }
        }
        /// <summary>
        /// Clicking the border flips between the folded and full layouts.
        /// </summary>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Hide();
        }

        private void Grid_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            this.sCollapse();
        }
    }

    public class ScolumnHeightConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Subtracts the 45-unit header from a double height; a value that is not a double throws
        /// on the cast.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (double)value - 45d;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class SColumnRender
    {


        public SColumnRender()
        {
            
                
                
        }
    }

}
