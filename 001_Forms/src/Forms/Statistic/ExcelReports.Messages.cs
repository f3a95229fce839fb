/*
 * Builds an Excel report through COM interop from a list of entries and hands the finished
 * workbook to the user. The method starts Excel, adds a workbook and a sheet on thread-pool tasks,
 * and writes a bold header row at row 2 across eight columns. It then parses each entry's string
 * form as JSON into a DMessagesReportItem and writes one centred row per entry from row 3 down.
 * Excel is shown only after all rows are written, and any exception stops the writing and is
 * reported in a message box.
 */
using Accord.Video.FFMPEG;
using AForge.Video.DirectShow;
using IxroVio.Data.Reports;
using IxroVio.Forms.Controls;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Speech.Synthesis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Statistic
{
    public partial class ExcelReports : UserControl
    {
        /// <summary>
        /// Declared async void, so callers cannot await it or see its errors; the catch below is
        /// the only place failures are handled.
        /// </summary>
        private async void GetDMEssagesReport(List<object> list)
        {
            Worksheet sheet;
            int row;
            try
            {
                // Starting Excel can take a while, so it runs on a thread-pool task, and the
                // method awaits it before touching the application object.
                Microsoft.Office.Interop.Excel.Application APP = await Task.Run(() => new Microsoft.Office.Interop.Excel.Application());
                Workbook WB = await Task.Run(()=>APP.Workbooks.Add(1));
                // Passing Type.Missing for every argument takes Excel's default placement for the
                // new sheet.
                sheet= await Task.Run((Func<Microsoft.Office.Interop.Excel.Worksheet>)(()=>(Worksheet)WB.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing))); 
                sheet.Name = "List";
                sheet.Columns[1, Type.Missing].ColumnWidth=20;
                sheet.Columns[2, Type.Missing].ColumnWidth = 20;
                sheet.Columns[3, Type.Missing].ColumnWidth = 20;
                sheet.Columns[3, Type.Missing].ColumnWidth = 20;
                sheet.Columns[4, Type.Missing].ColumnWidth = 20;
                sheet.Columns[5, Type.Missing].ColumnWidth = 20;
                sheet.Columns[6, Type.Missing].ColumnWidth = 20;
                sheet.Columns[7, Type.Missing].ColumnWidth = 20;
                sheet.Columns[8, Type.Missing].ColumnWidth = 20;
                // Headers go on row 2, which leaves row 1 empty above the table.
                row = 2;
                // Bolding EntireRow affects the whole header row, so repeating it for each column
                // has the same result, and data rows stay unbolded.
                sheet.Cells[1, Type.Missing][row].EntireRow.Font.Bold = true;
                sheet.Cells[1, Type.Missing][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                // The first index of each cell matches the header's column, so data written later
                // with the same index lines up under this heading.
                sheet.Cells[1, Type.Missing][row] = "RO";
                sheet.Cells[2, Type.Missing][row].EntireRow.Font.Bold = true;
                sheet.Cells[2, Type.Missing][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                sheet.Cells[2, Type.Missing][row] = "Vehicle";
                sheet.Cells[3, Type.Missing][row].EntireRow.Font.Bold = true;
                sheet.Cells[3, Type.Missing][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                sheet.Cells[3, Type.Missing][row] = "Date";
                sheet.Cells[4, Type.Missing][row].EntireRow.Font.Bold = true;
                sheet.Cells[4, Type.Missing][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                sheet.Cells[4, Type.Missing][row] = "Customer";
                sheet.Cells[5, Type.Missing][row].EntireRow.Font.Bold = true;
                sheet.Cells[5, Type.Missing][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                sheet.Cells[5, Type.Missing][row] = "Auto mesages";
                sheet.Cells[6, Type.Missing][row].EntireRow.Font.Bold = true;
                sheet.Cells[6, Type.Missing][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                sheet.Cells[6, Type.Missing][row] = "Customer answers";
                sheet.Cells[7, Type.Missing][row].EntireRow.Font.Bold = true;
                sheet.Cells[7, Type.Missing][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                sheet.Cells[7, Type.Missing][row] = "Sent messages";
                sheet.Cells[8, Type.Missing][row].EntireRow.Font.Bold = true;
                sheet.Cells[8, Type.Missing][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                sheet.Cells[8, Type.Missing][row] = "Customer files received";
                // Data starts on the row just under the headers, so with three entries the rows
                // are 3, 4 and 5.
                ++row;
                foreach (object entry in list)
                {
                    // Each entry's ToString must produce JSON for one item. A null entry, or JSON
                    // that parses to null, makes the field reads throw; the catch then reports it,
                    // and rows already written stay on the sheet.
                    DMessagesReportItem DMessagesReportItem = JsonConvert.DeserializeObject<DMessagesReportItem>(entry.ToString());
                    sheet.Cells[1, Type.Missing][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    sheet.Cells[1, Type.Missing][row] = DMessagesReportItem.ro;
                    sheet.Cells[2, Type.Missing][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    sheet.Cells[2, Type.Missing][row] = DMessagesReportItem.vehicle;
                    sheet.Cells[3, Type.Missing][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    // The date is written as text. In a custom format, "/" stands for the current
                    // culture's date separator, so the output depends on the machine's culture.
                    sheet.Cells[3, Type.Missing][row] = DMessagesReportItem.date.ToString("dd/MM/yyyy");
                    sheet.Cells[4, Type.Missing][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    sheet.Cells[4, Type.Missing][row] = DMessagesReportItem.customer;
                    sheet.Cells[5, Type.Missing][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    sheet.Cells[5, Type.Missing][row] = DMessagesReportItem.auto_messages;
                    sheet.Cells[6, Type.Missing][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    sheet.Cells[6, Type.Missing][row] = DMessagesReportItem.customer_messages;
                    sheet.Cells[7, Type.Missing][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    sheet.Cells[7, Type.Missing][row] = DMessagesReportItem.sent_messages;
                    sheet.Cells[8, Type.Missing][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    sheet.Cells[8, Type.Missing][row] = DMessagesReportItem.customer_files;
                    ++row;
                }
                // Making Excel visible only at the end keeps the user from seeing a half-filled
                // sheet. Setting UserControl hands the Excel instance over to the user.
                APP.Visible = true;
                APP.UserControl = true;
            }
            catch (Exception ex)
            {
                WMessageBox.Show(ex.Message, true, false, true);
            }
        }
    }
}
