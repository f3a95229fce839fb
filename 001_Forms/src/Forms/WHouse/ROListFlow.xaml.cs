/*
 * Builds a repair-order report window: the user picks a status and a date range, Load_Click
 * fetches report items through DataReader, groups them by estimator or by insurance, and stacks
 * one ROListEstimator block per group in DTable under a TOTAL block. The text, paid-status and
 * estimator filters only toggle Visibility on blocks and rows that already exist, and they stay
 * inert until the loaded flag is set at the end of a load. ExcelBtn_Click exports what is
 * currently visible on screen, while LoadExcelBtn_Click queries the data again and writes a flat
 * sheet. SetLoader brackets every long operation, showing the spinner at the start and clearing it
 * at the end.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using IxroVio.Data;
using IxroVio.Data.Reports;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.miniForms;
using IxroVio.Helpers;
using Microsoft.Office.Interop.Excel;
using Application = Microsoft.Office.Interop.Excel.Application;
using Label = System.Windows.Controls.Label;
using File = System.IO.File;

namespace IxroVio.Forms.WHouse
{
    /// <summary>
    /// Interaction logic for ROListFlow.xaml
    /// </summary>
    public partial class ROListFlow
    {
        public ROListFlow()
        {
            // InitializeComponent has to run first, because Setstatuses and Setdates work on the
            // named controls it creates.
            InitializeComponent();
            Setstatuses();
            Setdates();
        }

        /// <summary>
        /// Fills the Stat combo box with two fixed entries carrying ids -10 and -20, then one entry
        /// per configured status. Each Label's Tag holds the StatusItem whose status_id Load_Click
        /// later passes to DataReader. Only a configured status with id 15 gets preselected; if
        /// none has that id, this method selects nothing.
        /// </summary>
        public void Setstatuses()
        {
            var closed = new Label { Content = "CLOSED".ToUpper(), Foreground = "#FFF".ToBrush(), Tag = new StatusItem { status_id = -10 } };
            Stat.Items.Add(closed);

            var NotCompt = new Label { Content = "NOT COMPLETE".ToUpper(), Foreground = "#FFF".ToBrush(), Tag = new StatusItem { status_id = -20 } };
            Stat.Items.Add(NotCompt);


            foreach (StatusItem status in StatusConfig.Instance.List)
            {
                var stat_it = new Label { Content = status.Name.ToUpper(), Foreground = "#FFF".ToBrush(), Tag = status};
                Stat.Items.Add(stat_it);

                if (status.status_id == 15)
                {
                    Stat.SelectedItem = stat_it;
                }
            }
        }

        /// <summary>
        /// Passing 1 clears the Loader panel and adds a fresh spinner, and any other value just
        /// clears the panel. Clearing first keeps repeated calls from stacking spinners. The worker
        /// thread only queues the change with BeginInvoke, so Join returns once the change is
        /// queued, and the change itself runs when the UI dispatcher next processes its queue.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                var thread = new System.Threading.Thread(() =>
                {
                    Dispatcher.BeginInvoke(new System.Action(delegate
                    {
                        Loader.Children.Clear();
                        var loader = new Loader();
                        Loader.Children.Add(loader);
                    }));
                });
                thread.Start();
                thread.Join();
            }
            else
            {
                var thread = new System.Threading.Thread(() =>
                {
                    Dispatcher.BeginInvoke(new System.Action(delegate
                    {
                        Loader.Children.Clear();
                    }));
                });
                thread.Start();
                thread.Join();
            }
        }

        /// <summary>
        /// Returns the picker's date. When SelectedDate is empty, .Value throws and the exception
        /// is swallowed, so the fallback holds: today plus today's day of month. For example, on
        /// the 10th of a month the fallback is the 20th.
        /// </summary>
        public DateTime GetDatePick(DatePicker p)
        {
            DateTime d = DateTime.Today;
            d = d.AddDays(DateTime.Today.Day);
            try
            {
                d = p.SelectedDate.Value;
            }
            catch
            {
            }
            return d;
        }


        /// <summary>
        /// Gates every filter handler. It stays false while Load_Click rebuilds the table, so
        /// selection changes made during the rebuild return early and do not walk a half-built
        /// DTable.
        /// </summary>
        bool loaded = false;
        private async void Load_Click(object sender, System.Windows.RoutedEventArgs e)
        {
          
            try
            {
                // A range over 62 days shows a message and moves the end date to start + 60, and
                // the load then continues with that range. For example, Jan 1 to Apr 1 (90 days)
                // becomes Jan 1 to Mar 2. If either picker is empty, .Value throws and the check
                // is skipped.
                if ((edate.SelectedDate.Value - sdate.SelectedDate.Value).TotalDays > 62)
                {
                    WMessageBox.Show("The range cannot be more 2 month", false, false, true);
                    edate.SelectedDate = sdate.SelectedDate.Value.AddDays(60);
                }
            }
            catch (Exception)
            {
                
            }

            SetLoader(1);

            loaded = false;
            PaidStatus.SelectedIndex = 0;
            // The dates are read after the clamp above, so a shortened end date is the one
            // queried.
            var date1 = GetDatePick(sdate);
            var date2 = GetDatePick(edate);

            decimal tsales = 0;
            decimal tcost = 0;

            // Assumes the selected Stat item is one of the Labels built in Setstatuses, with a
            // StatusItem in its Tag.
            StatusItem selected_status = (StatusItem)(((Label)Stat.SelectedItem).Tag);

            DTable.Children.Clear();
            EstList.Items.Clear();

            List<CaseReportItem> rep = await DataReader.GetReportItems(selected_status.status_id, date1, date2);

            Dictionary<string, List<CaseReportItem>> reports = new Dictionary<string, List<CaseReportItem>>();
            // GrpBy index 0 groups with ReportHelper.GetEstReports and index 1 with
            // GetEstReportsByInsurance. Any other index leaves the dictionary empty, so only a
            // zero TOTAL block appears. Each dictionary key becomes a block name and an EstList
            // entry.
            if (GrpBy.SelectedIndex == 0)
            {
                reports = ReportHelper.GetEstReports(rep);
            }

            if (GrpBy.SelectedIndex == 1)
            {
                reports = ReportHelper.GetEstReportsByInsurance(rep);
            }



            // This entry goes in at index 0. EstList_SelectionChanged matches this exact text to
            // mean "show every block", including when the groups are insurers.
            EstList.Items.Add(new Label { Content = "All Estimators", Foreground = "#FFF".ToBrush() });
            foreach (var report in reports)
            {
                var c = new ROListEstimator(report.Key, report.Value);
                DTable.Children.Add(c);

                // The grand totals are accumulated from each block's own sales and cost.
                tsales += c.sales;
                tcost += c.cost;


                EstList.Items.Add(new Label { Content = report.Key, Foreground = "#FFF".ToBrush() });
            }

            // The TOTAL block is built from the summed figures and inserted at index 0, so it sits
            // above the group blocks.
            var as1 = new ROListEstimator("TOTAL", tsales, tcost);
            DTable.Children.Insert(0, as1);



            // Writes each block's share of total sales, computed as block.sales / tsales * 100.
            // For example, groups of 300 and 700 show 30.00% and 70.00%, and TOTAL shows 100.00%.
            // Blocks with zero or negative sales keep whatever Prec text they already had.
            foreach (var je in DTable.Children)
            {
                if (je is ROListEstimator)
                {
                    ROListEstimator as12 = (ROListEstimator)je;
                    if (as12.sales > 0)
                    {
                        decimal csalesprec = as12.sales / tsales * 100;
                        as12.Prec.Content = csalesprec.ToString("F2") + "%";

                    }
                }
            }

            // This runs while loaded is still false, so EstList_SelectionChanged returns without
            // changing any visibility.
            EstList.SelectedIndex = 0;

            loaded = true;
            SetLoader(0);
        }

        /// <summary>
        /// For each block, hides rows that fail the paid filter, then shows the rows whose Case or
        /// Ro text contains the trimmed filter, ignoring case. An empty filter shows every row that
        /// passes the paid filter. A block stays visible only if at least one of its rows is shown,
        /// so this overrides any estimator choice made in EstList. A block whose RepTable has no
        /// ROListItem is collapsed. Any exception ends the pass silently, leaving the visibility
        /// set so far.
        /// </summary>
        private void FltrVendor_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!loaded)
                {
                    return;
                }

                string Fltr = FltrVendor.Text.Trim();
                foreach (var rep in DTable.Children)
                {
                    bool is_visible = false;

                    if (rep is ROListEstimator)
                    {
                        ROListEstimator estimator = (ROListEstimator)rep;
                        foreach (var case_r in estimator.RepTable.Children)
                        {
                            if (case_r is ROListItem)
                            {

                                ROListItem rep_row = (ROListItem)case_r;

                                if (!CheckSelectedPaid(rep_row))
                                {
                                    rep_row.Visibility = Visibility.Collapsed;
                                    continue;
                                }

                                if (string.IsNullOrEmpty(Fltr))
                                {
                                    is_visible = true;
                                    rep_row.Visibility = Visibility.Visible;
                                }
                                else if (rep_row.Case.Content.ToString().ToUpper().Trim().Contains(Fltr.ToUpper()) ||
                                    rep_row.Ro.Content.ToString().ToUpper().Trim().Contains(Fltr.ToUpper()))
                                {
                                    is_visible = true;
                                    rep_row.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    rep_row.Visibility = Visibility.Collapsed;
                                }
                            }
                        }

                        estimator.Visibility = is_visible ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clears the text filter, then shows or hides each row by paid state alone. Block
        /// visibility is left as it was, so a block can stay visible with all of its rows hidden.
        /// </summary>
        private void PaidStatus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!loaded)
                return;

            FltrVendor.Text = "";

            foreach (var rep in DTable.Children)
            {
                if (rep is ROListEstimator)
                {
                    ROListEstimator estimator = (ROListEstimator)rep;
                    foreach (var case_r in estimator.RepTable.Children)
                    {
                        if (case_r is ROListItem)
                        {

                            ROListItem rep_row = (ROListItem)case_r;

                            if (!CheckSelectedPaid(rep_row))
                            {
                                rep_row.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                rep_row.Visibility = Visibility.Visible;
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Index 0 passes every row, index 1 passes rows whose PaidLbl is visible, and index 2
        /// passes rows whose PaidLbl is not visible. Any other index, including -1 when nothing is
        /// selected, also passes. Paid state is read from the label's visibility, not from report
        /// data.
        /// </summary>
        private bool CheckSelectedPaid(ROListItem rep_row)
        {
            bool is_visible = true;
            switch (PaidStatus.SelectedIndex)
            {
                case 0: return true;
                case 1:
                    {
                        if (rep_row.PaidLbl.Visibility == Visibility.Visible)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case 2:
                    {
                        if (rep_row.PaidLbl.Visibility != Visibility.Visible)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }

                default: return is_visible;
            }
        }

        private void Setdates()
        {
            // The start date becomes Jan 1 of the current year: subtracting (day - 1) days gives
            // the first of the month, and subtracting (month - 1) months gives January. The end
            // date first drops to the last day of the previous month, then shifts by (2 - month)
            // months. On Jan 15 that gives Jan 31, and on Mar 15 of a non-leap year it gives Feb
            // 28 shifted back one month, which is Jan 28.
            sdate.SelectedDate = DateTime.Today.AddDays(-DateTime.Today.Day + 1).AddMonths(-DateTime.Today.Month + 1);
            edate.SelectedDate = DateTime.Today.AddDays(-DateTime.Today.Day).AddMonths(-DateTime.Today.Month + 2);

            PaidStatus.SelectedIndex = 0;


        }

        /// <summary>
        /// Queries the data again with the current status and picker dates and writes one flat row
        /// per item. It ignores the grouping, the on-screen filters and the 62-day clamp in
        /// Load_Click. Excel is created through COM interop, and the Application, workbook and
        /// sheet are created inside Task.Run. The cell writes run after those awaits return.
        /// </summary>
        private async void LoadExcelBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            SetLoader(1);
            try
            {
                DateTime date1 = GetDatePick(sdate);
                DateTime date2 = GetDatePick(edate);
                StatusItem selected_status = (StatusItem)(((Label)Stat.SelectedItem).Tag);

                var _case = await DataReader.GetReportItems(selected_status.status_id, date1, date2);


                var Excel = await Task.Run(() => new Application());
                var WB = await Task.Run(() => Excel.Workbooks.Add(1));
                Worksheet WS = await Task.Run(() => (Worksheet)WB.Worksheets.Add());
                WS.Name = "RO List";
                WS.Columns[1].ColumnWidth = 20;
                int startPoint = 3;
                // Cells[i][startPoint] addresses column i, row startPoint. This loop writes the 14
                // headers across row 3, and data starts on row 4. Columns 11 and 12 are both
                // titled Date: column 11 gets MM/dd/yyyy, and column 12 gets the same stat_date as
                // a month name.
                for (var i = 1; i < 15; i++)
                {
                    string co_name = "";
                    switch (i)
                    {
                        case 1: co_name = "RO"; break;
                        case 2: co_name = "Vehicle"; break;
                        case 3: co_name = "Customer"; break;
                        case 4: co_name = "Sales"; break;
                        case 5: co_name = "Cost"; break;
                        case 6: co_name = "GP AMount"; break;
                        case 7: co_name = "GP %"; break;
                        case 8: co_name = "PM"; break;
                        case 9: co_name = "PM COST"; break;
                        case 10: co_name = "Additional services"; break;
                        case 11: co_name = "Date"; break;
                        case 12: co_name = "Date"; break;
                        case 13: co_name = "Estimator"; break;
                        case 14: co_name = "Insurance"; break;
                    }
                    WS.Cells[i][startPoint].EntireRow.Font.Bold = true;
                    WS.Cells[i][startPoint].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    WS.Columns[i].ColumnWidth = 30;
                    WS.Cells[i][startPoint] = co_name;
                }
                startPoint++;
                foreach (var ca in _case)
                {
                    decimal sales = ca.GetSales();
                    decimal cost = ca.GetCosts();
                    // Gross profit is sales minus cost. The GP % below divides by sales, or by 1
                    // when sales is zero. For example, sales 1000 and cost 600 give 400 and "40.00
                    // %", while sales 0 and cost 50 give "-5000.00 %".
                    decimal cost_t = (sales - cost);
                    WS.Cells[1][startPoint] = ca != null ? ca.GetCaseRo() : "\r\n";
                    WS.Cells[2][startPoint] = ca != null ? ca.vehicle : "\r\n";
                    WS.Cells[3][startPoint] = ca.owner + "\r\n";
                    WS.Cells[4][startPoint] = sales.ToString("F2");
                    WS.Cells[5][startPoint] = cost.ToString("F2");
                    WS.Cells[6][startPoint] = cost_t.ToString("F2");
                    WS.Cells[7][startPoint] = ((cost_t / (sales != 0 ? sales : 1)) * 100).ToString("F2") + " %";
                    WS.Cells[8][startPoint] = ca != null ? ca.PM : 0;
                    WS.Cells[9][startPoint] = ca != null ? ca.PM_COST : 0;
                    WS.Cells[10][startPoint] = ca != null ? ca.ADD_SERV : 0;
                    WS.Cells[11][startPoint] = ca != null ? ca.stat_date.ToString("MM/dd/yyyy") : "";
                    WS.Cells[12][startPoint] = ca != null ? ca.stat_date.ToString("MMMMM") : "";
                    WS.Cells[13][startPoint] = ca != null ? ca.GetEstimatorName() : "";
                    WS.Cells[14][startPoint] = ca != null ? DefaultData.Instance.GetInsName(ca.ins_id) : "";
                    startPoint++;
                }
                // The workbook is left open and handed over to the user, and nothing is saved to
                // disk.
                Excel.Visible = true;
                Excel.UserControl = true;
            }
            catch (Exception eee)
            {
                // Any failure, from the query or from Excel, is shown in a message box.
                // SetLoader(0) after the catch clears the spinner on both paths.
                WMessageBox.Show("Excel Error " + "\r\n" + eee.Message, true, false, false);
            }
            SetLoader(0);
        }

        /// <summary>
        /// Exports the current screen state. It walks the DTable blocks in order and skips
        /// collapsed ones. Each exported block becomes a section of the "RO List" sheet: the block
        /// name, a header row, the block's summary figures, then its visible rows. At the same
        /// pass, each visible non-total row is appended to the flat "List" sheet.
        /// </summary>
        private async void ExcelBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetLoader(1);
            try
            {
                var Excel = await Task.Run(() => new Application());
                var WB = await Task.Run(() => Excel.Workbooks.Add(1));
                var WS2 = await Task.Run(() => (Worksheet)WB.Worksheets.Add());
                WS2.Name = "List";
                WS2.Columns[1].ColumnWidth = 20;
                Worksheet WS = await Task.Run(() => (Worksheet)WB.Worksheets.Add());
                WS.Name = "RO List";
                WS.Columns[1].ColumnWidth = 20;
                // There are two independent row cursors: startPoint for the grouped "RO List"
                // sheet and startPointall for the flat "List" sheet. Both begin at row 3.
                int startPoint = 3;
                int startPointall = 3;

                // Three bold, centred title rows go into column 3: company name, report title and
                // date range. The range reads SelectedDate.Value directly, so an empty picker
                // throws and ends up in the catch.
                WS.Cells[3][startPoint] = SessionInfo.Instance.CompanyInfo.Name;
                WS.Cells[3][startPoint].EntireRow.Font.Bold = true;
                WS.Cells[3][startPoint].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                startPoint++;

                WS.Cells[3][startPoint] = "RO List";
                WS.Cells[3][startPoint].EntireRow.Font.Bold = true;
                WS.Cells[3][startPoint].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                startPoint++;

                WS.Cells[3][startPoint] = "FROM" + sdate.SelectedDate.Value.ToString("M/d/yyyy") + " to " + edate.SelectedDate.Value.ToString("M/d/yyyy");
                WS.Cells[3][startPoint].EntireRow.Font.Bold = true;
                WS.Cells[3][startPoint].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                startPoint++;

                // Column 8 has an empty header on both sheets and no data row writes to it, so PM
                // starts at column 9 here, one column further right than in LoadExcelBtn_Click.
                for (var i = 1; i < 15; i++)
                {
                    string co_name = "";
                    switch (i)
                    {
                        case 1: co_name = "RO"; break;
                        case 2: co_name = "Vehicle"; break;
                        case 3: co_name = "Customer"; break;
                        case 4: co_name = "Sales"; break;
                        case 5: co_name = "Cost"; break;
                        case 6: co_name = "GP AMount"; break;
                        case 7: co_name = "GP %"; break;
                        case 8: co_name = ""; break;
                        case 9: co_name = "PM"; break;
                        case 10: co_name = "PM COST"; break;
                        case 11: co_name = "Additional services"; break;
                        case 12: co_name = "Date"; break;
                        case 13: co_name = "Estimator"; break;
                        case 14: co_name = "Insurance"; break;
                    }
                    WS2.Cells[i][startPointall].EntireRow.Font.Bold = true;
                    WS2.Cells[i][startPointall].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    WS2.Columns[i].ColumnWidth = 30;
                    WS2.Cells[i][startPointall] = co_name;
                }
                startPointall++;

                foreach (var estR in DTable.Children)
                {
                    if (estR is ROListEstimator)
                    {
                        var estimatorRow = (ROListEstimator)estR;
                        if (estimatorRow.Visibility != Visibility.Visible)
                        {
                            continue;
                        }

                        // The block name goes in column 6 on its own bold row, above the block's
                        // 11-column header.
                        WS.Cells[6][startPoint] = estimatorRow.EstName.Content + "\r\n";
                        WS.Cells[6][startPoint].EntireRow.Font.Bold = true;
                        startPoint++;
                        for (int i = 1; i < 12; i++)
                        {
                            string co_name = "";
                            switch (i)
                            {
                                case 1: co_name = "RO"; break;
                                case 2: co_name = "Vehicle"; break;
                                case 3: co_name = "Customer"; break;
                                case 4: co_name = "Sales"; break;
                                case 5: co_name = "Cost"; break;
                                case 6: co_name = "GP AMount"; break;
                                case 7: co_name = "GP %"; break;
                                case 8: co_name = ""; break;
                                case 9: co_name = "PM"; break;
                                case 10: co_name = "PM COST"; break;
                                case 11: co_name = "Additional services"; break;
                            }
                            WS.Cells[i][startPoint].EntireRow.Font.Bold = true;
                            WS.Cells[i][startPoint].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                            WS.Columns[i].ColumnWidth = 30;
                            WS.Cells[i][startPoint] = co_name;
                        }
                        startPoint++;

                        // The summary row copies the block's label text as displayed, with "\r\n"
                        // appended. It is not recomputed from the rows that survive the filters
                        // below it.
                        WS.Cells[2][startPoint].EntireRow.Font.Bold = true;
                        WS.Cells[4][startPoint] = estimatorRow.Sales.Content + "\r\n";
                        WS.Cells[5][startPoint] = estimatorRow.Cost.Content + "\r\n";
                        WS.Cells[6][startPoint] = estimatorRow.GDAmnt.Content + "\r\n";
                        WS.Cells[7][startPoint] = estimatorRow.GDPrec.Content + "\r\n";
                        WS.Cells[9][startPoint] = estimatorRow.PM;
                        WS.Cells[10][startPoint] = estimatorRow.PM_COST;
                        WS.Cells[11][startPoint] = estimatorRow.ADD_SERV;
                        startPoint++;

                        // Only rows still visible after the text and paid filters are exported.
                        foreach (ROListItem c in estimatorRow.RepTable.Children)
                        {
                            if (c.Visibility == Visibility.Visible)
                            {
                                // Uses the same profit and divide-by-1 percentage rule as
                                // LoadExcelBtn_Click.
                                decimal gpamtn = c.sales - c.cost;
                                WS.Cells[1][startPoint] = c.report != null ? c.report.GetCaseRo() : "\r\n";
                                WS.Cells[2][startPoint] = c.report != null ? c.report.vehicle : "\r\n";
                                WS.Cells[3][startPoint] = c.EstName.Content + "\r\n";
                                WS.Cells[4][startPoint] = c.sales;
                                WS.Cells[5][startPoint] = c.cost;
                                WS.Cells[6][startPoint] = gpamtn;
                                WS.Cells[7][startPoint] = (gpamtn / (c.sales != 0 ? c.sales : 1) * 100).ToString("F2") + " %";
                                WS.Cells[9][startPoint] = c.report != null ? c.report.PM : 0;
                                WS.Cells[10][startPoint] = c.report != null ? c.report.PM_COST : 0;
                                WS.Cells[11][startPoint] = c.report != null ? c.report.ADD_SERV : 0;
                                startPoint++;
                                // Rows flagged is_total appear only in the grouped sheet. The flat
                                // List sheet takes every other row and adds the date, the
                                // estimator name and the insurer name in columns 12 to 14.
                                if (!c.is_total)
                                {
                                    WS2.Cells[1][startPointall] = c.report != null ? c.report.GetCaseRo() : "\r\n";
                                    WS2.Cells[2][startPointall] = c.report != null ? c.report.vehicle : "\r\n";
                                    WS2.Cells[3][startPointall] = c.EstName.Content + "\r\n";
                                    WS2.Cells[4][startPointall] = c.sales;
                                    WS2.Cells[5][startPointall] = c.cost;
                                    WS2.Cells[6][startPointall] = gpamtn;
                                    WS2.Cells[7][startPointall] = (gpamtn / (c.sales != 0 ? c.sales : 1) * 100).ToString("F2") + " %";
                                    WS2.Cells[9][startPointall] = c.report != null ? c.report.PM : 0;
                                    WS2.Cells[10][startPointall] = c.report != null ? c.report.PM_COST : 0;
                                    WS2.Cells[11][startPointall] = c.report != null ? c.report.ADD_SERV : 0;
                                    WS2.Cells[12][startPointall] = c.report != null ? c.report.stat_date.ToString("MM/dd/yyyy") : "";
                                    WS2.Cells[13][startPointall] = c.report != null ? c.report.GetEstimatorName() : "";
                                    WS2.Cells[14][startPointall] = c.report != null ? DefaultData.Instance.GetInsName(c.report.ins_id) : "";
                                    startPointall++;
                                }
                            }
                        }
                        // Together with the increment below, this leaves three blank rows after
                        // each exported block. Collapsed blocks skip both increments through the
                        // continue above.
                        startPoint += 2;
                    }
                    startPoint++;
                }
                Excel.Visible = true;
                Excel.UserControl = true;
            }
            catch (Exception ex)
            {
                WMessageBox.Show("Excel Error " + "\r\n" + ex.Message, true, false, false);
            }
            SetLoader(0);
        }

        private void edate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the end date, or today when the picker is cleared, in
            // DefaultData.Instance.ROListLastDate.
            DefaultData.Instance.ROListLastDate = edate.SelectedDate.HasValue ? edate.SelectedDate.Value : DateTime.Today;
        }

        /// <summary>
        /// Moves the end date to the last day of the start date's month: add one month, then
        /// subtract that date's day. For example, Feb 10 becomes Mar 10 minus 10 days, which is the
        /// last day of February. Jan 31 becomes Feb 28 (non-leap) minus 28 days, which is Jan 31.
        /// Clearing the start date leaves the end date unchanged.
        /// </summary>
        private void sdate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sdate.SelectedDate != null)
            {
                var dt = sdate.SelectedDate.Value;
                dt = dt.AddMonths(1);
                edate.SelectedDate = dt.AddDays(-dt.Day);
            }
        }

        private void Stat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Clears the text filter, then shows only the block whose EstName text equals the selected
        /// entry, or every block for "All Estimators". A selected item that is not a Label also
        /// counts as all. Row visibility inside the blocks is not touched.
        /// </summary>
        private void EstList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!loaded)
                return;
            FltrVendor.Text = "";
            string selected = "All Estimators";
            if (EstList.SelectedItem is Label)
            {
                selected = ((Label)EstList.SelectedItem).Content.ToString();
            }

            foreach (var rep in DTable.Children)
            {
                if (rep is ROListEstimator)
                {
                    ROListEstimator estimator = (ROListEstimator)rep;
                    if(selected == "All Estimators")
                    {
                        estimator.Visibility = Visibility.Visible;
                    }
                    else if (estimator.EstName.Content.ToString() == selected)
                    {
                        estimator.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        estimator.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Opens ReportExcList as a modal dialog, and this handler waits until that dialog closes.
        /// </summary>
        private void PexList_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ReportExcList ff = new ReportExcList();
            ff.ShowDialog();
        }
    }
}
