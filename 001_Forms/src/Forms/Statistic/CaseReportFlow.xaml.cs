/*
 * Code-behind for a WPF view that builds a case report and exports data to Excel. The constructor
 * fills the Stat list with one label per configured status. Button_Click uses the selected status
 * and the date range to fetch report items, and adds one CasesReporRow per report line to
 * ReportList. ExcelBtn_Click copies those displayed rows to a new worksheet. AllExcelBtn_Click
 * writes the items from ReadItemsTask(1900) to a worksheet, filtered by date. All three handlers
 * show the loader with SetLoader(1) first and clear it with SetLoader(0) at the end.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using MessageBox = System.Windows.Forms.MessageBox;
using Label = System.Windows.Controls.Label;

namespace IxroVio.Forms.Statistic
{
    /// <summary>
    /// Interaction logic for CaseReportFlow.xaml
    /// </summary>
    public partial class CaseReportFlow 
    {
        public CaseReportFlow()
        {
            InitializeComponent();
            // Each label keeps its StatusItem in Tag, so Button_Click can get the status back from
            // Stat.SelectedItem.
            foreach (var status in Data.StatusConfig.Instance.List)
            {
                var lab = new Label
                {
                    Content = status.Name.ToUpper(),
                    Foreground = Controls.Extensions.ToBrush("#FFF"),
                    Tag = status
                };
                Stat.Items.Add(lab);
                // The label whose status_id is 15 becomes the starting selection.
                if (status.status_id == 15)
                {
                    Stat.SelectedItem = lab;
                }
            }
        }

        /// <summary>
        /// Exports the rows now shown in ReportList, so Button_Click must run first or the sheet
        /// holds only headers. Creating Excel and adding the workbook and sheet run through
        /// Task.Run, but the cell writes run on the UI thread.
        /// </summary>
        private async void ExcelBtn_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);
            Worksheet ws;
            
            try
            {
                Microsoft.Office.Interop.Excel.Application APP = await Task.Run(() => new Microsoft.Office.Interop.Excel.Application());
                Workbook WB = await Task.Run(() => APP.Workbooks.Add(1));
                APP.StandardFont = FontForExcel.font;
                ws = await Task.Run(() => (Worksheet)WB.Worksheets.Add());
                ws.Name = "GP Statistic";
                ws.Columns[1].ColumnWidth = 20;
                // i runs from 1 to 7, one header per column. Cells[i][2] is column i of row 2, so
                // the headers fill row 2, A to G.
                for (int i = 1; i < 8; i++)
                {
                    string s = "";
                    switch (i)
                    {
                        case 1: s = "Name"; break;
                        case 2: s = "Sales"; break;
                        case 3: s = "Hours"; break;
                        case 4: s = "Cost"; break;
                        case 5: s = "Act Hours"; break;
                        case 6: s = "GP Amnt"; break;
                        case 7: s = "% GP"; break;
                    }

                    // This bolds all of row 2, the same row on every pass.
                    ws.Cells[i][2].EntireRow.Font.Bold = true;
                    ws.Columns[i].ColumnWidth = 30;
                    ws.Cells[i][2] = s;
                }

                // Data starts at row 3, one row per report row. Each number is written with two
                // decimals plus a line break, so a Sales value of 1234.5 becomes "1234.50\r\n".
                int row = 3;
                // Button_Click adds only CasesReporRow controls to ReportList, so this cast
                // matches what that handler adds.
                foreach (miniForms.CasesReporRow caserow in ReportList.Children)
                {
                    ws.Cells[1][row] = caserow.line.Description + "\r\n";
                    ws.Cells[1][row].EntireRow.Font.Bold = true;
                    
                    ws.Cells[2][row] = caserow.line.Sales.ToString("F2") + "\r\n";
                    ws.Cells[3][row] = caserow.line.Hours.ToString("F2") + "\r\n";
                    ws.Cells[4][row] = caserow.line.Cost.ToString("F2") + "\r\n";
                    ws.Cells[5][row] = caserow.line.ActHours.ToString("F2") + "\r\n";
                    ws.Cells[6][row] = caserow.line.GPAmnt.ToString("F2") + "\r\n";
                    ws.Cells[7][row] = caserow.line.GPPrec.ToString("F2") + "\r\n";
                    row++;
                }
                // Excel is shown and handed to the user only after every cell is written, and the
                // workbook is never saved here.
                APP.Visible = true;
                APP.UserControl = true;

            }
            catch (Exception exception)
            {
                // Any exception from starting Excel or writing cells lands here. Its message is
                // shown, and the loader is then cleared.
                Controls.WMessageBox.Show("Excel Error \r\n"+exception.Message, true, false, false);
            }
            SetLoader(0);
        }

        /// <summary>
        /// Rebuilds ReportList from scratch, so the rows from the last run are removed before the
        /// new query.
        /// </summary>
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);
            ReportList.Children.Clear();
            var stat = (Data.StatusItem) ((Label) Stat.SelectedItem).Tag;
            // A date that is not set becomes DateTime.MinValue and is passed to GetReportItems as
            // is.
            var startdate = sdate.SelectedDate ?? DateTime.MinValue;
            var enddate = edate.SelectedDate ?? DateTime.MinValue;
            var items = await Data.DataReader.GetReportItems(stat.status_id, startdate,enddate);
            // Each group from GetReportLines has Values, and each value becomes one row control,
            // in the order the groups give.
            foreach (var x in Helpers.ReportHelper.GetReportLines(items))
            {
                
                    foreach (var l in x.Values)
                    {
                        var lineView = new miniForms.CasesReporRow(l);
                        ReportList.Children.Add(lineView);
                    }
                
            }
            SetLoader(0);
        }
        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }
        /// <summary>
        /// The items are read before the try block, so an exception from this read is not caught by
        /// the Excel error handler below.
        /// </summary>
        private async void AllExcelBtn_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);
            var itemsSrc = await Data.DataReader.ReadItemsTask(1900);
            try
            {
                Microsoft.Office.Interop.Excel.Application APP = await Task.Run(() => new Microsoft.Office.Interop.Excel.Application());
                Workbook WB = await Task.Run(() => APP.Workbooks.Add(1));
                Worksheet WS = await Task.Run(() => (Worksheet)WB.Worksheets.Add());
                WS.Name = "Cases";
                WS.Columns[1].ColumnWidth = 20;
                for (int i = 1; i <8; i++)
                {
                    string s = "";
                    switch (i)
                    {
                        case 1: s = "RO"; break;
                        case 2: s = "Vehicle"; break;
                        case 3: s = "VIN"; break;
                        case 4: s = "Claim"; break;
                        case 5: s = "Insurance"; break;
                        case 6: s = "STATUS"; break;
                        case 7: s = "Create date"; break;
                    }
                    WS.Cells[i][2].EntireRow.Font.Bold = true;
                    WS.Columns[i].ColumnWidth = 30;
                    WS.Cells[i][2] = s;

                }
                int row = 3;
                // sd and ed are nullable dates, set to DateTime.MinValue when the picker has no
                // selection.
                var sd = sdate.SelectedDate.HasValue ? sdate.SelectedDate : DateTime.MinValue;
                var ed = edate.SelectedDate.HasValue ? edate.SelectedDate : DateTime.MinValue;
                // This loop writes cells to the Excel objects from a thread-pool thread, not the
                // UI thread.
                await Task.Run(() =>
                {
                    foreach (var w in itemsSrc)
                    {
                        // The filter applies only when both dates are set; otherwise every item is
                        // written. With sd 01/01/2020 and ed 01/31/2020, an item created
                        // 02/03/2020 is skipped.
                        if (sd != DateTime.MinValue && ed != DateTime.MinValue)
                            if (!(w.create_date >= sd && w.create_date <= ed))
                                continue;

                        string status;
                        WS.Cells[1][row] = w.env_no + "\r\n";
                        WS.Cells[2][row] = w.GetYMMShort() + "\r\n";
                        WS.Cells[3][row] = w.Vin + "\r\n";
                        WS.Cells[4][row] = w.claim + "\r\n";
                        WS.Cells[5][row] = Data.DefaultData.Instance.GetInsName(w.insurance_id) + "\r\n";
                        // If GetNameStatus returns false, the status cell gets only a line break.
                        WS.Cells[6][row] = Data.StatusConfig.Instance.GetNameStatus(w.Status, out status) ? status : "\r\n";
                        WS.Cells[7][row] = w.create_date.ToString("MM/dd/yyyy") + "\r\n";
                        row++;
                    }
                });
                APP.Visible = true;
                APP.UserControl = true;

            }
            catch (Exception exception)
            {
                Controls.WMessageBox.Show("Excel Error \r\n" + exception.Message, true, false, false);
            }
            SetLoader(0);
        }

        /// <summary>
        /// SetLoader(1) replaces the contents of Loader with a new Loader control, and any other
        /// value clears it. The helper thread only queues the work with BeginInvoke, and Join waits
        /// for the queuing, not the UI change. The change runs when the dispatcher next processes
        /// its queue.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                var th = new Thread(() => this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Loader.Children.Clear();
                    var loader = new Controls.Loader();
                    Loader.Children.Add(loader);
                })));
                th.Start();
                th.Join();
            }
            else
            {
                var th = new Thread(() => this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Loader.Children.Clear();
                })));
                th.Start();
                th.Join();
            }

        }
    }
}
