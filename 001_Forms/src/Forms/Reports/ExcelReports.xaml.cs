/*
 * Builds an invoice report in a new Excel workbook through Office interop and hands the finished
 * workbook to the user. The only method creates the Excel application, workbook and sheet inside
 * Task.Run, writes a bold header row, then parses each list item as JSON into a WHInvoice and
 * writes one row per invoice, turning the numeric status into text. Any exception is caught and
 * shown in a message box, because an async void method has no caller to pass it to.
 */
using Accord.Video;
using Accord.Video.FFMPEG;
using AutoUpdaterDotNET;
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Statistic;
using IxroVio.Properties;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Net.Http;
using System.Speech.Synthesis;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
//-----------------------
using DocumentFormat.OpenXml.Presentation;

namespace IxroVio.Forms.Statistic
{
  /// <summary>
  /// Логика взаимодействия для ExcelReports.xaml
  /// </summary>
  public partial class ExcelReports : UserControl
  {
    /// <summary>
    /// Row starts at 1 and is incremented before the header is written, so row 1 stays empty, the
    /// header lands on row 2 and invoices start at row 3; two invoices fill rows 3 and 4.
    /// </summary>
    private async void GetTaxInvReport(List<object> list) {
      int row = 1;
      try {
        var app = await Task.Run(() => new Microsoft.Office.Interop.Excel.Application());
        var work = await Task.Run(() => app.Workbooks.Add(1));
        // The added sheet is renamed and becomes the target of every write below.
        var exelWorksheet = await Task.Run(() => (Worksheet)work.Worksheets.Add());
        exelWorksheet.Name = "List";
        exelWorksheet.Columns[1].ColumnWidth = 20;
        exelWorksheet.Columns[2].ColumnWidth = 20;
        exelWorksheet.Columns[3].ColumnWidth = 20;
        exelWorksheet.Columns[3].ColumnWidth = 20;
        exelWorksheet.Columns[4].ColumnWidth = 20;
        exelWorksheet.Columns[5].ColumnWidth = 20;
        // Columns 1–5 get width 20 and the wider column 6 holds TOTAL.
        exelWorksheet.Columns[6].ColumnWidth = 40;
        //-----------------
        ++row;
        //---------
        exelWorksheet.Cells[1][row].EntireRow.Font.Bold = true;
        exelWorksheet.Cells[1][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
        // In Cells[a][b] the first index picks the column and the second the row, matching the
        // column widths set above.
        exelWorksheet.Cells[1][row] = "Invoice date";
        //---------
        exelWorksheet.Cells[2][row].EntireRow.Font.Bold = true;
        exelWorksheet.Cells[2][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
        exelWorksheet.Cells[2][row] = "Invoice N";
        //---------
        exelWorksheet.Cells[3][row].EntireRow.Font.Bold = true;
        exelWorksheet.Cells[3][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
        exelWorksheet.Cells[3][row] = "Status";
        //---------
        exelWorksheet.Cells[4][row].EntireRow.Font.Bold = true;
        exelWorksheet.Cells[4][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
        exelWorksheet.Cells[4][row] = "RO";
        //---------
        exelWorksheet.Cells[5][row].EntireRow.Font.Bold = true;
        exelWorksheet.Cells[5][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
        exelWorksheet.Cells[5][row] = "TAX";
        //---------
        exelWorksheet.Cells[6][row].EntireRow.Font.Bold = true;
        exelWorksheet.Cells[6][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
        exelWorksheet.Cells[6][row] = "TOTAL";
        //------------------------------------------
        ++row;
        // Each item's ToString must give JSON text that JObject.Parse accepts. A parse failure
        // jumps to the catch, which skips the remaining rows and the step that makes Excel
        // visible.
        foreach (var list_object in list) {
          var inv = new WHInvoice(JObject.Parse(list_object.ToString()));
          #region vars
          var date_inv = inv.date_invoice;
          var inv_no = inv.inv_no;
          var ro_no = inv.ro_num;
          // Tax and total are written as two-decimal strings, so 12.5 becomes "12.50" rather than
          // a numeric cell.
          var tax = inv.tax.ToString("F2");
          var total = inv.total.ToString("F2");
          //-----------
          var stat = "";
          switch (inv.f_status) {
            case 0:
              stat = "Posted";
              break;
            case 5:
              stat = "Waiting for pick up";
              break;
            case 6:
              stat = "Returned";
              break;
            case 7:
              stat = "Repair credit";
              break;
          }
          #endregion

          //-----------------------
          exelWorksheet.Cells[1][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
          exelWorksheet.Cells[1][row] = date_inv;
          //---------
          exelWorksheet.Cells[2][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
          exelWorksheet.Cells[2][row] = inv_no;
          //---------
          exelWorksheet.Cells[3][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
          exelWorksheet.Cells[3][row] = stat;
          //---------
          exelWorksheet.Cells[4][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
          exelWorksheet.Cells[4][row] = ro_no;
          //---------
          exelWorksheet.Cells[5][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
          exelWorksheet.Cells[5][row] = tax;
          //---------
          exelWorksheet.Cells[6][row].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
          exelWorksheet.Cells[6][row] = total;
          //---------
          ++row;
        }


        // Excel is shown only after every row is written. UserControl set to true leaves the
        // running instance open for the user.
        app.Visible = true;
        app.UserControl = true;
      }
      catch (Exception exx) {
        WMessageBox.Show(exx.Message, true, false, true);
      }
    }
  }
}
