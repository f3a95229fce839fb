/*
 * Draws a day-based schedule chart on the mGrid canvas. Generate keeps the items that pass the
 * choose filters and widens a date range from their drop and ECD dates. SetBorders then draws one
 * 25-pixel column per day, and SetRows draws a row per kept item with a TImeBlock coloured by the
 * colour filters. The fields list, d1 and d2 are filled by Generate and read by SetRows and
 * SetTimeBlock, so Generate has to run first. After each build the filter pads are rebuilt from
 * CFilters and ColorFilters. A GridFilterchange event reads the pads back into those lists and
 * regenerates the chart.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace IxroVio.Forms.Schedule.GridView
{
    /// <summary>
    /// Interaction logic for GridViewFlow.xaml
    /// </summary>
    public partial class GridViewFlow : UserControl
    {

        /// <summary>
        /// Maps each item that passed the choose filters to its field dictionary. A new dictionary
        /// is created on every Generate.
        /// </summary>
        Dictionary<WFItem, Dictionary<string, object>> list = new Dictionary<WFItem, Dictionary<string, object>>();

        /// <summary>
        /// Chart date range. Both bounds restart at the current time, and d1 only moves earlier
        /// while d2 only moves later, so the range always includes now.
        /// </summary>
        DateTime d1 = DateTime.Now;
        DateTime d2 = DateTime.Now;
        /// <summary>
        /// Field dictionary of the last item that passed, handed to both FiltersPad constructors.
        /// </summary>
        Dictionary<string, object> customFields = new Dictionary<string, object>();
        public List<IFilterItem> CFilters = new List<IFilterItem>();
        public List<IFilterItem> ColorFilters = new List<IFilterItem>();

        IxroVio.EvenManager.WFEventManager _event = WFEventManager.Instance;
        /// <summary>
        /// Default filters must be set before the first Generate so that it uses them. The pads are
        /// then built from those same lists.
        /// </summary>
        public GridViewFlow()
        {
            InitializeComponent();
            SetDfltFilter();
            Generate();
            SetFiltersToPad();
            _event.RiseAction += _event_RiseAction;
        }


        private void _event_RiseAction(object sender, Events ev, object data)
        {
            if (ev == Events.GridFilterchange)
                ReloadGrid();
        }

        private void ReloadGrid()
        {
            // The lists are emptied and refilled from the pads that are currently shown. A pad's
            // Type decides which list its filters join.
            ColorFilters.Clear();
            CFilters.Clear();

            foreach (var item in ListFilters.Children)
            {

                if (item is FiltersPad)
                {
                    var p = (FiltersPad)item;
                    if (p.Type == FilterPadType.Choose)
                        CFilters.AddRange(p.GetListFilters());
                    if (p.Type == FilterPadType.Color)
                        ColorFilters.AddRange(p.GetListFilters());
                }
            }
            // Old columns, rows and blocks are removed so Generate can draw onto an empty canvas.
            mGrid.Children.Clear();
            Generate();
            SetFiltersToPad();
        }

        private void SetFiltersToPad()
        {

            ListFilters.Children.Clear();
            FiltersPad p1 = new FiltersPad(CFilters, customFields, FilterPadType.Choose);
            p1.TITLE.Content = "Choose case filters";
            ListFilters.Children.Add(p1);
            p1 = new FiltersPad(ColorFilters, customFields, FilterPadType.Color);
            p1.TITLE.Content = "Color case filters";
            ListFilters.Children.Add(p1);

            // UpdateLayout refreshes Filters.ActualHeight for the new pads, so the scroll area
            // gets the height that remains.
            Filters.UpdateLayout();
            mScroll.Height = ActualHeight - Filters.ActualHeight;

        }

        private void SetDfltFilter()
        {
            // The default choose filter ANDs four Status exclusions (15, 17, 18 and 0) into a
            // single filter.
            ChooseFilter f = new ChooseFilter();
            f.AndList.Add(new NumFIlter("Status", 15, GridFilterType.NOT_EQUALLY, null));
            f.AndList.Add(new NumFIlter("Status", 17, GridFilterType.NOT_EQUALLY, null));
            f.AndList.Add(new NumFIlter("Status", 18, GridFilterType.NOT_EQUALLY, null));
            f.AndList.Add(new NumFIlter("Status", 0, GridFilterType.NOT_EQUALLY, null));
            CFilters.Add(f);

            // Three default colour filters, all on item_ecd_date relative to today. In
            // CheckColorFilters the last match wins, so later entries take precedence.
            var c = new ColorFilter("#FFE02525");
            c.AddFilter(new DateFilter("item_ecd_date", DateTime.Today, GridFilterType.LESS, null), FilterState.OR);
          
            ColorFilters.Add(c);

            c = new ColorFilter("#FFEE9C9C");
            c.AddFilter(new DateFilter("item_ecd_date", DateTime.Today.AddDays(2), GridFilterType.LESS_THAN, 2), FilterState.AND);
            c.AddFilter(new DateFilter("item_ecd_date", DateTime.Today, GridFilterType.MORE, null), FilterState.AND);

            ColorFilters.Add(c);

            c = new ColorFilter("#FF63F51F");
            c.AddFilter(new DateFilter("item_ecd_date", DateTime.Today, GridFilterType.MORE_THEN, 2), FilterState.OR);

            ColorFilters.Add(c);
        }

        public bool CheckChooseFilters(Dictionary<string, object> obj)
        {
            // With no filters, every item passes. Otherwise one matching filter is enough, so the
            // filters act as an OR.
            bool b = CFilters.Count == 0;

            foreach (var item in CFilters)
            {

                if (item.CheckFilters(obj))
                {
                    return true;
                }
            }
            return b;
        }

        public string CheckColorFilters(Dictionary<string, object> obj)
        {
            // A grey default is returned when nothing matches. Entries that are not a ColorFilter
            // never change the result.
            string result = "#FFE8E5E5";
            foreach (var item in ColorFilters)
            {
                ColorFilter f = null;
                if (item is ColorFilter)
                    f = (ColorFilter)item;

                if (item.CheckFilters(obj) && f != null)
                {
                    result = f.color;
                }
            }
            return result;
        }

        public async void Generate()
        {
            d1 = DateTime.Now;
            d2 = DateTime.Now;
            list = new Dictionary<WFItem, Dictionary<string, object>>();

            foreach (var item in DefaultData.Instance.items)
            {
                // Each item gets its params by matching envelope_id before GetFields reads it.
                item.Params = DefaultData.Instance.items_params.Where(i => i.envelope_id == item.Envelope_id).ToList();

                var f = GridClasses.GetFields(item);

                if (CheckChooseFilters(f))
                {
                    customFields = f;
                    list.Add(item, f);
                    var DD = item.GetDropdate();
                    if (d1 > DD)
                    {   
                        d1 = DD;
                    }
                    var d = item.item_ecd_date;
                    if (d2 < d)
                        d2 = d;
                }

            }
            // Provisional height, needed because SetBorders sizes each column from mGrid.Height.
            // SetRows later sets the final height, which is the same value: with 4 items both give
            // 200.
            mGrid.Height = list.Count * 25 + 100;
            SetBorders(d1, d2);
            SetRows();
        }

        public void SetBorders(DateTime d1, DateTime d2)
        {
            // The first 180 pixels are left for the LeftItem titles of the rows.
            double x = 180;


            int prev_m = d1.Month;
            // The day count can be fractional, and the loop runs while i is below it. A span of
            // 3.5 days gives 4 columns.
            double count = (d2 - d1).TotalDays;

            for (int i = 0; i < count; i++)
            {
                int day = d1.AddDays(i).Day;
                int month = d1.AddDays(i).Month;

                Border b = new Border()
                {
                    Margin = new Thickness(0, 25, 0, 0),
                    BorderThickness = new Thickness(0.3),
                    BorderBrush = "#FFF".ToBrush(),
                    Width = 25,
                    Height = mGrid.Height - 25
                };
                if (DateHelper.IsToDay(d1.AddDays(i)))
                {
                    b.BorderThickness = new Thickness(1);
                }
                Label l = new Label
                {
                    Foreground = "#FFF".ToBrush(),
                    Content = day.ToString()

                };

                b.Child = l;


                Canvas.SetLeft(b, x);

                mGrid.Children.Add(b);

                // A month name is placed over the first column and over every column where the
                // month changes.
                if (i == 0 || prev_m != month)
                {
                    Label l2 = new Label
                    {
                        Foreground = "#FFF".ToBrush(),
                        Content = d1.AddDays(i).ToString("MMMM")
                    };
                    Canvas.SetLeft(l2, x);

                    mGrid.Children.Add(l2);
                    prev_m = month;
                }
                x += 25;
            }
            // SetRows uses this width for its row borders, so SetBorders must run before SetRows.
            mGrid.Width = x + 50;
        }

        public void SetRows()
        {
            // Rows start at 50, below the day and month header.
            double y = 50;
            foreach (var item in list)
            {
                Border b = new Border()
                {
                    BorderThickness = new Thickness(0.3),
                    BorderBrush = "#FFF".ToBrush(),
                    Width = mGrid.Width,
                    Height = 25
                };
                LeftItem li = new LeftItem();
                li.TITLE.Content = item.Key.GetYMMShort();
                li.item = item.Key;
                b.Child = li;

                Canvas.SetTop(b, y);
                mGrid.Children.Add(b);
                SetTimeBlock(item, y);
                y += 25;
            }
            mGrid.Height = y + 50;
        }



        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            // The scroll area is the new size minus the filter panel and a 20-pixel margin in
            // height, and minus 50 in width.
            mScroll.Height = e.NewSize.Height - Filters.ActualHeight - 20;
            mScroll.Width = e.NewSize.Width - 50;

        }


        public void SetTimeBlock(KeyValuePair<WFItem, Dictionary<string, object>> item, double h)
        {
            double x = 180;
            var po_date = item.Key.drop_date;
            // Whole days from d1 to the drop date pick the column. A drop date 3 days after d1
            // gives a left position of 3 * 25 + 180 = 255.
            double a = Math.Round((po_date - d1).TotalDays, 0);
            var ecd_date = item.Key.GetEcdDate();

            // The block's width covers the span from the drop date to the ECD date, at 25 pixels
            // per day.
            TImeBlock b = new TImeBlock(po_date, ecd_date);
            var c = CheckColorFilters(item.Value);
            b.data = item.Key;
            b.mBorder.Background = c.ToBrush();

            b.TitleLbl.Content = $"{item.Key.GetYMMShort()} {item.Key.env_no}";

            Canvas.SetLeft(b, a * 25 + x);
            Canvas.SetTop(b, h);
            mGrid.Children.Add(b);
        }
    }
}
