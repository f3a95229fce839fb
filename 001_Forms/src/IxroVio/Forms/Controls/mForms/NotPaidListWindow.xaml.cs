/*
 * Builds an Excel sheet from the case rows shown in this window's DTable panel and then hands the
 * open workbook to the user. ToExcel starts Excel through COM interop and creates a workbook and
 * worksheet. It writes a bold header row and then one row per NotPaidCaseRow child, copying the
 * text of that row's labels and text boxes. Any failure along the way is shown in a WMessageBox
 * rather than thrown.
 */
#pragma warning disable CS0105
using IxroVio.Forms.Controls.mForms.Notes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;

namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// Логика взаимодействия для NotPaidListWindow.xaml
    /// </summary>
    public partial class NotPaidListWindow : Window
    {
        #region ExcelMethods
        /// <summary>
        /// Declared async void, so no caller can await it or catch its errors; the catch block
        /// below is the only place failures are handled. Each await resumes on the captured WPF
        /// context, so the COM calls that follow the awaits run back on the calling thread.
        /// </summary>
        private async void ToExcel()
        {
            try
            {
                // Starting Excel and adding the workbook and sheet are the slow COM calls, so they
                // run on the thread pool through Task.Run to keep the window responsive while
                // Excel loads.
                Microsoft.Office.Interop.Excel.Application APP =
                    await Task.Run(() => new Microsoft.Office.Interop.Excel.Application());
                Microsoft.Office.Interop.Excel.Workbook WB =
                await Task.Run(() => APP.Workbooks.Add(1));
                // The standard font is set before any cells are written, so the header and data
                // cells use FontForExcel.font unless styled otherwise.
                APP.StandardFont = FontForExcel.font;
                var SheetCaption = "List";
                int ColumnFullName = 1;
                
                Microsoft.Office.Interop.Excel.Worksheet WS =
                await Task.Run(() => (Microsoft.Office.Interop.Excel.Worksheet)WB.Worksheets.Add());

                WS.Name = SheetCaption;
                WS.Columns[1].ColumnWidth = 20;
                WS.Columns[2].ColumnWidth = 15;
                WS.Columns[3].ColumnWidth = 20;
                WS.Columns[4].ColumnWidth = 20;
                WS.Columns[5].ColumnWidth = 15;
                WS.Columns[6].ColumnWidth = 15;
                WS.Columns[7].ColumnWidth = 15;
                WS.Columns[8].ColumnWidth = 15;
                // In Cells[a][b] the first index picks the column and the second the row, so these
                // nine labels go across row 1. EntireRow makes the whole first row bold, not just
                // the labelled cells.
                WS.Cells[1][1].EntireRow.Font.Bold = true;
                WS.Cells[1][1].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                WS.Cells[1][1] = "Type";
                WS.Cells[2][1].EntireRow.Font.Bold = true;
                WS.Cells[2][1].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                WS.Cells[2][1] = "RO";
                WS.Cells[3][1].EntireRow.Font.Bold = true;
                WS.Cells[3][1].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                WS.Cells[3][1] = "Vehicle";
                WS.Cells[4][1].EntireRow.Font.Bold = true;
                WS.Cells[4][1].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                WS.Cells[4][1] = "Estimator";
                WS.Cells[5][1].EntireRow.Font.Bold = true;
                WS.Cells[5][1].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                WS.Cells[5][1] = "Insurance";
                WS.Cells[6][1].EntireRow.Font.Bold = true;
                WS.Cells[6][1].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                WS.Cells[6][1] = "DATE";
                WS.Cells[7][1].EntireRow.Font.Bold = true;
                WS.Cells[7][1].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                WS.Cells[7][1] = "COR";
                WS.Cells[8][1].EntireRow.Font.Bold = true;
                WS.Cells[8][1].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                WS.Cells[8][1] = "DED/BETT";
                WS.Cells[9][1].EntireRow.Font.Bold = true;
                WS.Cells[9][1].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                WS.Cells[9][1] = "LEFT";

                // Data starts in row 2, under the header. The counter i advances only when a row
                // is written, so the sheet has no gaps.
                int i = 2;
                foreach (var item in DTable.Children)
                {
                    // Children of DTable that are not NotPaidCaseRow are skipped. If the panel has
                    // no such rows, the sheet holds only the header.
                    if (item is NotPaidCaseRow)
                    {
                        NotPaidCaseRow nf = (NotPaidCaseRow)item;
                        ColumnFullName++;
                        // Each column takes its value from a fixed control on the row. Label
                        // controls are read through Content and text boxes through Text, so a
                        // label with null Content makes ToString throw and ends the export in the
                        // catch.
                        WS.Cells[1][i].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                        WS.Cells[1][i] = nf.Type.Content.ToString();
                        WS.Cells[2][i].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                        WS.Cells[2][i] = nf.RO.Text.ToString();
                        WS.Cells[3][i].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                        WS.Cells[3][i] = nf.Vehicle.Content.ToString();
                        WS.Cells[4][i].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                        WS.Cells[4][i] = nf.Vin.Text.ToString();
                        WS.Cells[5][i].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                        WS.Cells[5][i] = nf.Ins.Content.ToString();
                        WS.Cells[6][i].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                        WS.Cells[6][i] = nf.Date.Content.ToString();
                        WS.Cells[7][i].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                        WS.Cells[7][i] = nf.Summ.Content.ToString();
                        WS.Cells[8][i].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                        WS.Cells[8][i] = nf.Ded.Content.ToString();
                        WS.Cells[9][i].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                        WS.Cells[9][i] = nf.LeftAmnt.Content.ToString();
                        i++;
                    }
                }
                // Excel stays hidden while the sheet is filled and appears only once every row is
                // written. UserControl hands the Excel instance to the user so it stays open after
                // the export ends.
                APP.Visible = true;
                APP.UserControl = true;
            }
            catch (Exception e)
            {
                // The exception message is shown to the user and nothing is rethrown, so a failed
                // export leaves the window usable.
                WMessageBox.Show(e.Message, true, false, true);
            }
        }
        #endregion ExcelMethods

    }
}
