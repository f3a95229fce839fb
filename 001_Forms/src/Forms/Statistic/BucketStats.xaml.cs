/*
 * Loads bucket report rows for one chosen status and date range, lets the user recompute them
 * against chosen from/to status pairs, and exports them to Excel. The constructor fills the status
 * pickers through Load and then calls Button_Click, which fetches the data and builds one
 * BSListItem per result entry. GetComboboxes turns the eight from/to pickers into three status
 * pairs plus a cycle pair, and both building and Reload pass them to every row. SetLoader shows or
 * clears a loader overlay around each operation. The export walks the same rows and writes one
 * worksheet per row.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Statistic.miniForms;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Ellipse = System.Windows.Shapes.Ellipse;
using Point = System.Windows.Point;
using Path = System.Windows.Shapes.Path;
using IxroVio.Forms.Controls;
using Excel = Microsoft.Office.Interop.Excel;
using System.Net.NetworkInformation;
using static IxroVio.Forms.Statistic.miniForms.BSListItem;


namespace IxroVio.Forms.Statistic
{
    /// <summary>
    /// Логика взаимодействия для BucketStats.xaml
    /// </summary>

    public partial class BucketStats : UserControl
    {
        public BucketStats()
        {
            // Load must run after InitializeComponent, because it fills pickers declared in the
            // markup, and before Button_Click, which reads the default selections Load makes.
            InitializeComponent();
            Load();
            Button_Click(this,null);
        }

        /// <summary>
        /// Rebuilds the list from scratch: old rows are cleared first, so if no status is selected
        /// the list stays empty. A picker with no date gives DateTime.MinValue through
        /// GetValueOrDefault, so the query range opens at the earliest date.
        /// </summary>
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);
            BSList.Children.Clear();
            if (Stat.SelectedItem != null)
            {
                var ss = (StatusItem)((Label)Stat.SelectedItem).Tag;
                DateTime sd = sdate.SelectedDate.GetValueOrDefault();
                DateTime ed = edate.SelectedDate.GetValueOrDefault();
                Dictionary<int, Dictionary<WFItem, BucketsReportItem>> res = await DataReader.GetBSTats(ss.status_id, sd, ed);
                List<KeyValuePair<int, int>> stats;
                KeyValuePair<int, int> cycle;
                // The pairs are read once and shared by every new row, so all rows start with the
                // same from/to settings.
                GetComboboxes(out stats, out cycle);
                // Each key of the result becomes one row; its inner dictionary, keyed by WFItem,
                // goes to that row unchanged.
                foreach (var z in res)
                {
                    var item = new BSListItem(z.Key, z.Value, stats, cycle);
                    BSList.Children.Add(item);
                }
            }
            SetLoader(0);
        }
        
        /// <summary>
        /// Sets the default range to the last 14 days, then adds every configured status to all
        /// nine pickers.
        /// </summary>
        public void Load() {
            sdate.SelectedDate = DateTime.Today.AddDays(-14);
            edate.SelectedDate = DateTime.Today;

            foreach (var s in StatusConfig.Instance.List)
            {
                // Each picker gets its own Label instance, because a WPF element can have only one
                // logical parent and cannot be shared between ItemsControls.
                Label tmpLabel = new Label()
                {
                    Content = s.Name.ToUpper(),
                    Foreground = "#FFF".ToBrush(),
                    Tag = s
                };
                Stat.Items.Add(tmpLabel);

                Label tmpLabel1 = new Label()
                {
                    Content = s.Name.ToUpper(),
                    Foreground = "#FFF".ToBrush(),
                    Tag = s
                };
                fStat1.Items.Add(tmpLabel1);

                Label tmpLabel2 = new Label()
                {
                    Content = s.Name.ToUpper(),
                    Foreground = "#FFF".ToBrush(),
                    Tag = s
                };
                fStat2.Items.Add(tmpLabel2);

                Label tmpLabel3 = new Label()
                {
                    Content = s.Name.ToUpper(),
                    Foreground = "#FFF".ToBrush(),
                    Tag = s
                };
                fStat3.Items.Add(tmpLabel3);

                Label tmpLabel4 = new Label()
                {
                    Content = s.Name.ToUpper(),
                    Foreground = "#FFF".ToBrush(),
                    Tag = s
                };
                fStatC.Items.Add(tmpLabel4);

                Label tmpLabel1t = new Label()
                {
                    Content = s.Name.ToUpper(),
                    Foreground = "#FFF".ToBrush(),
                    Tag = s
                };
                tStat1.Items.Add(tmpLabel1t);

                Label tmpLabel2t = new Label()
                {
                    Content = s.Name.ToUpper(),
                    Foreground = "#FFF".ToBrush(),
                    Tag = s
                };
                tStat2.Items.Add(tmpLabel2t);

                Label tmpLabel3t = new Label()
                {
                    Content = s.Name.ToUpper(),
                    Foreground = "#FFF".ToBrush(),
                    Tag = s
                };
                tStat3.Items.Add(tmpLabel3t);

                Label tmpLabel4t = new Label()
                {
                    Content = s.Name.ToUpper(),
                    Foreground = "#FFF".ToBrush(),
                    Tag = s
                };
                tStatC.Items.Add(tmpLabel4t);

                // Default selections are chosen by status_id; a picker whose id is not among the
                // configured statuses stays unselected and is read as 0 by GetComboboxes.
                if (s.status_id == 15)
                {
                    Stat.SelectedItem = tmpLabel;
                    fStat3.SelectedItem = tmpLabel3;
                    tStat2.SelectedItem = tmpLabel2t;
                    tStatC.SelectedItem = tmpLabel4t;

                }
                if (s.status_id == 17)
                {                    
                    tStat3.SelectedItem = tmpLabel3t;
                }
                if (s.status_id == 1)
                {
                    fStat2.SelectedItem = tmpLabel2;
                    tStat1.SelectedItem = tmpLabel1t;
                    fStatC.SelectedItem = tmpLabel4;
                }
                if (s.status_id == 0)
                {
                    fStat1.SelectedItem = tmpLabel1;
                }
            }
        }
        
        /// <summary>
        /// 1 shows a fresh loader and any other value clears it. The worker thread only queues the
        /// change with BeginInvoke, and Join waits for that queuing, not for the change; the change
        /// runs when the UI thread next processes its queue, and queued changes run in the order
        /// queued.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                Thread thr = new Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        Loader loader = new Loader();
                        Loader.Children.Add(loader);
                    }));
                });
                thr.Start();
                thr.Join();
            }
            else
            {
                Thread thr = new Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }));
                });
                thr.Start();
                thr.Join();
            }
        }

        /// <summary>
        /// Reads the eight pickers into s_ids, using indexes 1 to 8 so index 0 stays unused, which
        /// is why the array has nine slots. Odd indexes are "from" pickers and even ones are "to"
        /// pickers.
        /// </summary>
        public void GetComboboxes(out List<KeyValuePair<int,int>> stats, out KeyValuePair<int, int> cycle)
        {
            stats= new List<KeyValuePair<int, int>>();
            int[] s_ids = new int[9];
            cycle = new KeyValuePair<int, int>(0, 0);

            // The bound 2 * 4 + 1 is 9, so i runs from 1 to 8, one step per picker.
            for (int i = 1; i < 2 * 4 + 1; i++)
            {
                object itemFrom = null;
                switch (i)
                {
                    case 1:
                        itemFrom = fStat1.SelectedItem;
                        break;
                    case 2:
                        itemFrom = tStat1.SelectedItem;
                        break;
                    case 3:
                        itemFrom = fStat2.SelectedItem;
                        break;
                    case 4:
                        itemFrom = tStat2.SelectedItem;
                        break;
                    case 5:
                        itemFrom = fStat3.SelectedItem;
                        break;
                    case 6:
                        itemFrom = tStat3.SelectedItem;
                        break;
                    case 7:
                        itemFrom = fStatC.SelectedItem;
                        break;
                    case 8:
                        itemFrom = tStatC.SelectedItem;
                        break;


                }
                // A selection that is not a Label, including no selection, gives 0; a Label whose
                // Tag is not a StatusItem also leaves 0 as the array default.
                if (itemFrom is Label)
                {
                    if (((Label)itemFrom).Tag is StatusItem)
                    {
                        s_ids[i] = ((StatusItem)((Label)itemFrom).Tag).status_id;
                    }
                }
                else
                {
                    s_ids[i] = 0;
                }
            }

            // Consecutive slots form pairs: for example fStat2 at status 1 and tStat2 at status 15
            // give the second pair (1, 15).
            stats.Add(new KeyValuePair<int, int>(s_ids[1], s_ids[2]));
            stats.Add(new KeyValuePair<int, int>(s_ids[3], s_ids[4]));
            stats.Add(new KeyValuePair<int, int>(s_ids[5], s_ids[6]));

            // The last two slots form the cycle pair rather than a fourth stats entry.
            cycle = new KeyValuePair<int, int>(s_ids[7], s_ids[8]);
        }
        
        /// <summary>
        /// Recomputes the rows already shown against the current picker values without fetching
        /// data again; children that are not BSListItem are skipped.
        /// </summary>
        public async void Reload()
        {
            SetLoader(1);
            List<KeyValuePair<int, int>> stats;
            KeyValuePair<int, int> cycle;
            GetComboboxes(out stats, out cycle);
            foreach (var item in BSList.Children)
            {
                if(item is BSListItem)
                {
                    ((BSListItem)item).ReCalc(stats,cycle);
                }
            }
            SetLoader(0);
        }
        
        /// <summary>
        /// Creates an Excel instance and a workbook, then fills one worksheet per list row, and
        /// makes Excel visible only after every sheet is written.
        /// </summary>
        private async void ExcelBtn_Click(object sender, RoutedEventArgs e)
        {
            
            SetLoader(1);
            try
            {                
                // Creating the COM objects inside Task.Run and awaiting them keeps the UI thread
                // responsive while Excel starts.
                Excel.Application APP = await Task.Run(() => { return new Excel.Application(); });

                Excel.Workbook WB = await Task.Run(() => { return (Excel.Workbook) APP.Workbooks.Add(1); });
                APP.StandardFont = FontForExcel.font;
                int sheetN = 1;
                foreach (var item in BSList.Children)
                {
                    // Every child of BSList is cast to BSListItem here, so the list is expected to
                    // hold only those rows.
                    BSListItem b = (BSListItem)item;
                    Excel.Worksheet WS = await Task.Run(() => { return (Excel.Worksheet)WB.Worksheets.Add(); });
                    // The header is cut to 25 characters and the sheet number is added, which
                    // keeps names distinct and within Excel's 31-character limit for sheet numbers
                    // of up to four digits; for example, on sheet 3 a 40-character header becomes
                    // its first 25 characters followed by "(3)".
                    WS.Name = (b.Header.Text.Length < 25)?b.Header.Text+"("+sheetN.ToString()+")": b.Header.Text.Substring(0, 25)+ "(" + sheetN.ToString() + ")";
                    WS.Columns[1].ColumnWidth = 20;
                    WS.Cells[1, 1] = b.Header.Text;
                    WS.Cells[1][1].EntireRow.Font.Bold = true;
                    WS.Rows[1].RowHeight = 15;
                    // Row 2 holds column captions for columns 2 to 7, built from the selected
                    // picker labels; the first three show a from => to pair and the fifth shows
                    // the cycle pair.
                    for(int cell = 2; cell < 8; cell++)
                    {
                        string cellText = "";
                        switch (cell)
                        {
                            case 2:                                
                                cellText = ((Label)fStat1.SelectedItem).Content?.ToString() + " => \r\n" + ((Label)tStat1.SelectedItem).Content?.ToString() + "\r\n";
                                break;
                            case 3:
                                cellText = ((Label)fStat2.SelectedItem).Content?.ToString() + " => \r\n" + ((Label)tStat2.SelectedItem).Content?.ToString() + "\r\n";
                                break;
                            case 4:
                                cellText = ((Label)fStat3.SelectedItem).Content?.ToString() + " => \r\n" + ((Label)tStat3.SelectedItem).Content?.ToString() + "\r\n";
                                break;
                            case 5:
                                cellText = "Cycle Time \r\n" + ((Label)fStatC.SelectedItem).Content?.ToString() + " => \r\n" + ((Label)tStatC.SelectedItem).Content?.ToString() + "\r\n";
                                break;
                            case 6:
                                cellText = "Total Hours";
                                break;
                            case 7:
                                cellText = "Total Amount";
                                break;
                        }
                        // Cells[cell][row] indexes column first, then row, while Cells[1, 1] above
                        // uses row, then column.
                        WS.Cells[cell][2].EntireRow.Font.Bold = true;
                        WS.Columns[cell].ColumnWidth = 20;
                        WS.Cells[cell][2] = cellText;
                    }
                    int row = 3;
                    // Each child row of the item becomes one sheet row starting at row 3, with its
                    // period in column 1 and its values in columns 2 to 7.
                    foreach (var bit in b.CList.Children)
                    {
                        // Awaiting this short delay returns control to the UI thread between rows,
                        // so queued dispatcher work can run during a long export.
                        await Task.Run(() => { Thread.Sleep(3); });
                        BSListItem bnode = (BSListItem)bit;
                        for (int cell = 1; cell < 8; cell++)
                        {
                            dynamic cellText = "";
                            switch (cell)
                            {
                                case 1:                                    
                                    cellText = bnode.env.GetYMM()+"\r\n";
                                    break;
                                case 2:
                                    cellText = bnode.GetStat(1);
                                    break;
                                case 3:
                                    cellText = bnode.GetStat(2);
                                    break;
                                case 4:
                                    cellText = bnode.GetStat(3);
                                    break;
                                case 5:
                                    cellText = bnode.GetCycle();
                                    break;
                                case 6:
                                    cellText = bnode.GetHrs();
                                    break;
                                case 7:
                                    cellText = bnode.GetAmnt();
                                    break;
                            }
                            
                            WS.Cells[cell][row] = cellText;
                        }
                        row++;
                    }
                    // The extra increment leaves one blank row between the child rows and the bold
                    // totals row, which takes its values from the item itself rather than from a
                    // child.
                    row++;
                    for (int cell = 1; cell < 8; cell++)
                    {
                        dynamic cellText = "";
                        switch (cell)
                        {
                            case 1:
                                cellText = "";
                                break;
                            case 2:
                                cellText = b.GetStat(1);
                                break;
                            case 3:
                                cellText = b.GetStat(2);
                                break;
                            case 4:
                                cellText = b.GetStat(3);
                                break;
                            case 5:
                                cellText = b.GetCycle();
                                break;
                            case 6:
                                cellText = b.GetHrs();
                                break;
                            case 7:
                                cellText = b.GetAmnt();
                                break;
                        }
                        WS.Cells[cell][row].EntireRow.Font.Bold = true;
                        WS.Cells[cell][row] = cellText;
                    }

                    // Counts sheets for the name suffix, starting at 1 for the first row.
                    sheetN++;
                }
                // Setting UserControl hands the Excel instance over to the user once it is shown.
                APP.Visible = true;
                APP.UserControl = true;
            }
            catch (Exception ex)
            {
                // Any exception, such as Excel failing to start, ends the export with a message
                // box; the loader is still cleared below because that call sits after the try
                // block.
                WMessageBox.Show("Excel Error \r\n" + ex.Message, true, false, false);
            }
            SetLoader(0);
        }


        /// <summary>
        /// Any picker change recomputes the shown rows without fetching data again.
        /// </summary>
        private void fStat1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Reload();
        }

        /// <summary>
        /// Toggles the control between its natural height and 80. Height starts as NaN, and NaN
        /// &lt; 85 is false, so the first click sets 80, and the next click sets NaN, which sizes
        /// the control to its content.
        /// </summary>
        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if(this.Height < 85)
            {
                this.Height = double.NaN;
            }
            else
            {
                this.Height = 80;
            }
        }
    }
}
