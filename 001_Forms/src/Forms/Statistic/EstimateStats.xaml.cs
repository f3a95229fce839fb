/*
 * Lets the user fetch estimate report entries for a chosen status and date range, narrow them with
 * text filters, see a count and total, and export them to Excel. The constructor adds one filter
 * row and fills in defaults, but nothing is fetched until Button_Click calls DataReader.GetESTats
 * and fills BSList with one ESListItem per entry. A change to any filter sends the non-blank
 * filter texts to every row and then recomputes the totals. SetLoader brackets the async work by
 * showing and clearing a spinner.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Statistic.miniForms;
using Excel = Microsoft.Office.Interop.Excel;

namespace IxroVio.Forms.Statistic
{
    /// <summary>
    /// Interaction logic for EstimateStats.xaml
    /// </summary>
    public partial class EstimateStats : UserControl
    {
        public EstimateStats()
        {
            InitializeComponent();

            // Adds one filter row before the defaults are set, so the panel starts with an input
            // row.
            AddFilterButton();

            Load();
        }


        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);

            // The old rows are cleared before the await, so results from an earlier query never
            // mix with the new ones.
            BSList.Children.Clear();

            // The Tag holds the StatusItem that Load attached to each Label.
            StatusItem status = (StatusItem)((Label)Stat.SelectedItem).Tag;
            // GetValueOrDefault gives DateTime.MinValue when a picker has been cleared.
            DateTime s = sdate.SelectedDate.GetValueOrDefault(), end = edate.SelectedDate.GetValueOrDefault();
            Dictionary<WFItem, EstReportItem> list_sles = await DataReader.GetESTats(status.status_id, s, end);

            // Each key/value pair becomes one row, added in the dictionary's enumeration order.
            foreach (var i in list_sles)
            {
                var it = new ESListItem(i.Key, i.Value);
                BSList.Children.Add(it);
            }

            SetLoader(0);
        }

        public void Load()
        {
            // The default range runs from 14 days before today up to today.
            sdate.SelectedDate = DateTime.Today.AddDays(-14);
            edate.SelectedDate = DateTime.Today;

            foreach (var i in StatusConfig.Instance.List)
            {
                Label l = new Label
                {
                    Content = i.Name.ToUpper(),
                    Foreground = "#FFF".ToBrush(),
                    Tag = i
                };

                Stat.Items.Add(l);
                // Status 15 is preselected; if several statuses match, the last one wins because
                // each match reassigns SelectedItem.
                if (i.status_id == 15) Stat.SelectedItem = l;
            }
        }

        private void AddFilterButton_Click(object sender, RoutedEventArgs e)
        {
            AddFilterButton();
        }

        private void AddFilterButton()
        {
            var f = new EstFilterItem();
            f.FilterChanged += E_FilterChanged;

            Filters.Children.Add(f);
        }

        private void E_FilterChanged(object sender, string desc)
        {
            // The list is rebuilt from every filter row, not just the sender, so clearing one
            // filter's text takes effect at once.
            List<string> list = new List<string>();

            // Blank or whitespace-only filters are skipped, so each row gets an empty list when
            // all filters are blank.
            foreach (var i in Filters.Children)
                if (i is EstFilterItem it && it.LDesc.Text.Trim().Length > 0)
                    list.Add(it.LDesc.Text.Trim());

            foreach (var i in BSList.Children)
                if (i is ESListItem eI) eI.SetFilter(list);

            // SetTotals counts only rows whose Visibility is Visible, so it runs after the filters
            // are applied.
            SetTotals();
        }

        private async void ExcelBtn_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);

            try
            {
                // The Excel objects are created inside Task.Run so that starting Excel does not
                // block the UI thread.
                Excel.Application APP = await Task.Run(() => new Excel.Application());

                Excel.Workbook WB = await Task.Run(() => APP.Workbooks.Add(1));
                APP.StandardFont = FontForExcel.font;

                Excel.Worksheet WS = await Task.Run(() => (Excel.Worksheet)WB.Worksheets.Add());
                WS.Name = "Labor Statistic";
                WS.Columns[1].ColumnWidth = 20;

                // Header texts go in sheet row 2, and data starts at row 3.
                for (int i = 1; i < 4; i++)
                {
                    string s = "";
                    switch (i)
                    {
                        case 1: s = "Case"; break;
                        case 2: s = "Labor"; break;
                        case 3: s = "Amount"; break;
                    }

                    WS.Cells[i][2].EntireRow.Font.Bold = true;
                    // A width of 30 replaces the 20 set just above for the first column.
                    WS.Columns[i].ColumnWidth = 30;
                    WS.Cells[i][2] = s;
                }

                int cnt = 1;
                int row = 3;
                foreach (var b in BSList.Children)
                {
                    // Groups with no child rows are skipped entirely and get no header line.
                    if (((ESListItem)b).CList.Children.Count == 0) continue;
                    // The group title and amount share one bold row, and row advances only after
                    // the amount is written.
                    WS.Cells[1][row] = ((ESListItem)b).env.GetYMMLong() + "\r\n";
                    WS.Cells[1][row].EntireRow.Font.Bold = true;

                    WS.Cells[3][row] = ((ESListItem)b).Amnt.Text;
                    WS.Cells[3][row++].EntireRow.Font.Bold = true;


                    foreach (var i in ((ESListItem)b).CList.Children)
                    {
                        // A short awaited delay between child rows gives control back to the UI
                        // thread during long exports.
                        await Task.Run(() => { Thread.Sleep(3); });
                        ESListItem s = (ESListItem)i;

                        // For each child, column 1 stays blank, column 2 gets the line description
                        // and column 3 gets the labor amount.
                        for (int j = 1; j < 4; j++)
                        {
                            dynamic S = "";
                            switch (j)
                            {
                                case 1: S = ""; break;
                                case 2: S = s.det.line_description + "\r\n"; break;
                                case 3: S = s.det.labor_amount; break;
                            }

                            WS.Cells[j][row] = S;
                        }
                        row++;
                    }

                    // Leaves one empty row between groups.
                    row++;

                    for (int j = 1; j < 3; j++)
                    {
                        string s = "";
                        switch (j)
                        {
                            case 1: s = ""; break;
                            case 2: s = ""; break;
                            case 3: s = ""; break;
                        }

                        WS.Cells[j][row].EntireRow.Font.Bold = true;
                        WS.Cells[j][row] = s;
                    }
                    cnt++;
                }

                APP.Visible = true;
                APP.UserControl = true;
            }
            catch (Exception er)
            {
                // Errors are only shown in a message box, and the totals and loader reset below
                // still run afterwards.
                WMessageBox.Show("Excel Error \r\n" + er.Message, true);
            }

            SetTotals();
            SetLoader(0);
        }

        
        /// <summary>
        /// Sums the Amnt text of visible rows. Text that does not parse adds 0 but still counts:
        /// for "12.50" and "abc" the result is count 2 and total 12.50.
        /// </summary>
        public void SetTotals()
        {
            int count = 0;
            double dbl_total = 0;

            foreach (var i in BSList.Children)
            {
                if (i is ESListItem it && it.Visibility == Visibility.Visible)
                {
                    double.TryParse(it.Amnt.Text, out var amnt);

                    dbl_total += amnt;
                    count++;
                }
            }

            // The totals panel is collapsed when no row is visible.
            if (count > 0)
            {
                TCount.Content = count.ToString();
                TTotal.Content = dbl_total.ToString("N2");
                Totals.Visibility = Visibility.Visible;
            }
            else
            {
                TCount.Content = "";
                TTotal.Content = "";
                Totals.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// An x of 1 shows a new Loader, and any other value clears it. The helper thread only
        /// queues work with BeginInvoke, so Join waits for the queuing, not for the UI change.
        /// </summary>
        public void SetLoader(int x)
        {
            switch (x)
            {
                case 1:
                    Thread laod = new Thread(() =>
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Loader.Children.Clear();
                            Forms.Controls.Loader l = new Forms.Controls.Loader();
                            Loader.Children.Add(l);
                        }));
                    });
                    laod.Start();
                    laod.Join();
                    break;

                default:
                    Thread ls = new Thread(() =>
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Loader.Children.Clear();
                        }));
                    });
                    ls.Start();
                    ls.Join();
                    break;
            }
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles between auto height (NaN) and 80. Any height under 85 counts as collapsed,
            // and NaN < 85 is false, so an auto-sized control shrinks to 80.
            if (this.Height < 85)
                this.Height = double.NaN;
            else
                this.Height = 80;
        }
    }
}
