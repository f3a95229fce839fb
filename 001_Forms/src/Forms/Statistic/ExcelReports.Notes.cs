/*
 * Builds a notes report in a new Excel window through Office interop and leaves it open for the
 * user, unsaved. GetNoteReport starts Excel, adds a workbook and a sheet named "List", and writes
 * an eight-column header on row 2. It then parses each list item as JSON and writes one row per
 * note whose hours from GetNoteCCCHours are non-zero. Hours and line text come from the note's f1
 * field through GetNoteCCCHours and GetNoteCCCLines, case details come from the env object, and
 * the rate comes from labor_delta. Any exception is caught and shown as its message in a
 * WMessageBox.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using Microsoft.Office.Interop.Excel;
using Workbook = DocumentFormat.OpenXml.Spreadsheet.Workbook;
using Worksheet = DocumentFormat.OpenXml.Spreadsheet.Worksheet;

namespace IxroVio.Forms.Statistic {
    public partial class ExcelReports : UserControl {

        /// <summary>
        /// Being async void, callers cannot await the report or catch its errors, so failures
        /// surface only through the catch block below.
        /// </summary>
        private async void GetNoteReport(List<object> list) {
            Microsoft.Office.Interop.Excel.Worksheet Sheet;
            Int32 num;
            try {
                // Starting Excel and creating the workbook and sheet are wrapped in Task.Run and
                // awaited, so the calling thread is not held while Excel launches; later cell
                // writes run directly after these awaits.
                Microsoft.Office.Interop.Excel.Application APP =  await Task.Run(() => { return new Microsoft.Office.Interop.Excel.Application(); });
                Microsoft.Office.Interop.Excel.Workbook WB = await Task.Run(() => { return APP.Workbooks.Add(1); });
                Int32 s = 1;
                Sheet = await Task.Run(() => { return (Microsoft.Office.Interop.Excel.Worksheet)WB.Worksheets.Add(); });
                Sheet.Name = "List";
                //ColumnWidth(width)
                Sheet.Columns[1].ColumnWidth = 10;
                Sheet.Columns[2].ColumnWidth = 40;
                Sheet.Columns[3].ColumnWidth = 20;
                Sheet.Columns[4].ColumnWidth = 20;
                Sheet.Columns[5].ColumnWidth = 10;
                Sheet.Columns[6].ColumnWidth = 50;

                s++;
                // The row counter is set to 2, so row 1 stays empty, the header sits on row 2 and
                // data starts on row 3.
                num = 2;

                // In Cells[a][b] the first index selects the column and the second the row, so
                // this is column A of the header row.
                Sheet.Cells[1][num].EntireRow.Font.Bold = true;
                Sheet.Cells[1][num].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                Sheet.Cells[1][num] = "RO";

                Sheet.Cells[2][num].EntireRow.Font.Bold = true;
                Sheet.Cells[2][num].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                Sheet.Cells[2][num] = "Case";

                Sheet.Cells[3][num].EntireRow.Font.Bold = true;
                Sheet.Cells[3][num].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                Sheet.Cells[3][num] = "Estimator";

                Sheet.Cells[4][num].EntireRow.Font.Bold = true;
                Sheet.Cells[4][num].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                Sheet.Cells[4][num] = "Date";

                Sheet.Cells[5][num].EntireRow.Font.Bold = true;
                Sheet.Cells[5][num].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                Sheet.Cells[5][num] = "Hours";

                // This header is not bolded here, but it still comes out bold because the other
                // header cells bold the whole of row 2.
                Sheet.Cells[6][num].Style.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                Sheet.Cells[6][num] = "Lines";

                Sheet.Cells[7][num].EntireRow.Font.Bold = true;
                Sheet.Cells[7][num].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                Sheet.Cells[7][num] = "Delta";

                Sheet.Cells[8][num].EntireRow.Font.Bold = true;
                Sheet.Cells[8][num].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                Sheet.Cells[8][num] = "Amnt";

                num++;

                // Each item is turned into text and parsed, so its ToString must yield a JSON
                // object with note and env members.
                foreach (var json in list) {
                    JObject obj = JObject.Parse(json.ToString());
                    DateTime date = JSONHelper.GetDate(obj["note"]["date"]);
                    string f1 = JSONHelper.GetString(obj["note"]["f1"]);
                    double hours = GetNoteCCCHours(f1);
                    // Notes with zero hours are skipped, and num only advances when a row is
                    // written, so the data rows have no gaps.
                    if (hours !=0) {
                        string estname = JSONHelper.GetString(obj["env"]["env_no"]);
                        // A missing labor_delta counts as 0, which leads to the "NO RATE INFO"
                        // text below.
                        double delta = obj["labor_delta"] != null ? JSONHelper.GetDouble(obj["labor_delta"]) : 0;
                        string model = JSONHelper.GetString(obj["env"]["vehicle_production_year"]) +" "+ JSONHelper.GetString(obj["env"]["vehicle_make_desc"]) + " " + JSONHelper.GetString(obj["env"]["vehicle_model"]);
                        string lines = GetNoteCCCLines(f1);
                        string estimator = JSONHelper.GetString(obj["env"]["est_name"]);

                        Sheet.Cells[1][num].Style.HorizontalAlignment=XlHAlign.xlHAlignCenter;
                        Sheet.Cells[1][num]=estname;

                        Sheet.Cells[2][num].Style.HorizontalAlignment=XlHAlign.xlHAlignCenter;
                        Sheet.Cells[2][num]=model;

                        Sheet.Cells[3][num].Style.HorizontalAlignment=XlHAlign.xlHAlignCenter;
                        Sheet.Cells[3][num]=estimator;

                        Sheet.Cells[4][num].Style.HorizontalAlignment=XlHAlign.xlHAlignCenter;
                        Sheet.Cells[4][num]=date;

                        Sheet.Cells[5][num].Style.HorizontalAlignment=XlHAlign.xlHAlignCenter;
                        // Hours are written as two-decimal text, so 1.5 becomes "1.50".
                        Sheet.Cells[5][num]=hours.ToString("F2");

                        Sheet.Cells[6][num].Style.HorizontalAlignment=XlHAlign.xlHAlignCenter;
                        Sheet.Cells[6][num]=lines;

                        Sheet.Cells[7][num].Style.HorizontalAlignment=XlHAlign.xlHAlignCenter;
                        // Delta and Amnt use a number only when delta is positive; for example,
                        // hours 2.5 and delta 48 give Amnt "120.00", while a delta of 0 puts "NO
                        // RATE INFO" in both cells.
                        Sheet.Cells[7][num]= delta>0 ? delta.ToString("F2") : "NO RATE INFO"; 
                        Sheet.Cells[8][num].Style.HorizontalAlignment=XlHAlign.xlHAlignCenter;
                        Sheet.Cells[8][num]= delta>0 ? (hours*delta).ToString("F2") : "NO RATE INFO";

                        num++;
                    }
                }
                // Showing Excel and setting UserControl hands the new workbook to the user instead
                // of saving or closing it.
                APP.Visible = true;
                APP.UserControl = true;
            }
            catch (Exception con)
            {
                WMessageBox.Show(con.Message, true, false,true);
            }
        }
    }
}
