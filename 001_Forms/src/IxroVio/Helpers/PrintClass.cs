/*
 * Builds an Excel workbook with one worksheet per WorkOrderItem, named after that item's user.
 * Each sheet has a user title, an RO/hours header, a bold summary row per order and one row per
 * order detail. Cells are addressed as Cells[column][row]. The finished workbook is handed to the
 * user visible, and any exception ends in a message box.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Forms.Controls;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Excel = Microsoft.Office.Interop.Excel;

namespace IxroVio.Helpers
{
    /// <summary>
    /// Класс для печати заказа на воротах в Excel
    /// </summary>
    public partial class PrintClass
    {
        /// <summary>
        /// Печать заказа на воротах
        /// </summary>
        /// <param name="l">Список заказов в этих воротах</param>
        public static async Task OrderList(List<WorkOrderItem> l)
        {
            try
            {
                // The Excel start-up, workbook creation and each sheet addition run through
                // Task.Run on a pool thread. All other COM calls run on the continuation after
                // each await.
                var APP = await Task.Run(() => new Excel.Application());
                Excel.Workbook WB = await Task.Run(() => APP.Workbooks.Add(1));
                Excel.Worksheet SH;
                APP.StandardFont = FontForExcel.font;
                int i = 1;
                string u;
                foreach (WorkOrderItem jl in l)
                {
                    // With every argument missing, Add inserts the new sheet before the active
                    // one, so sheets end up in reverse order of the list.
                    SH = await Task.Run(() => (Microsoft.Office.Interop.Excel.Worksheet)WB.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing));

                    u = DefaultData.Instance.GetNameOfUser(jl.user_id);

                    // The fallback name uses the running counter, so the third item with no user
                    // name becomes "Unknown3". The title cell below reuses i - 1 because i is
                    // incremented in between.
                    SH.Name = !string.IsNullOrEmpty(u) ? u : "Unknown" + i.ToString();
                    SH.Columns[1, Type.Missing].ColumnWidth = 10;
                    SH.Columns[2, Type.Missing].ColumnWidth = 30;
                    SH.Columns[3, Type.Missing].ColumnWidth = 35;
                    SH.Columns[4, Type.Missing].ColumnWidth = 10;
                    i++;

                    // Cells[2][1] is column 2 of row 1. Row 1 holds the user title and row 3 holds
                    // the column headers.
                    SH.Cells[2, Type.Missing][1].EntireRow.Font.Bold = true;
                    SH.Cells[2, Type.Missing][1].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    SH.Cells[2, Type.Missing][1] = !string.IsNullOrEmpty(u) ? u : "Unknown" + (i - 1).ToString();

                    SH.Cells[1, Type.Missing][3].EntireRow.Font.Bold = true;
                    SH.Cells[1, Type.Missing][3].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    SH.Cells[1, Type.Missing][3] = "RO";

                    SH.Cells[4, Type.Missing][3].EntireRow.Font.Bold = true;
                    SH.Cells[4, Type.Missing][3].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    SH.Cells[4, Type.Missing][3] = "hours";

                    // Order rows start at row 4, below the header row. i2 advances once per order
                    // and once per detail, so orders and their details share one running row
                    // counter.
                    int i2 = 4;
                    foreach (CarOrder o in jl.Orders)
                    {
                        // The order's total is the plain sum of detail hours. Details of 1.5 and 0
                        // give 1.5.
                        decimal h = 0;
                        foreach (OrderDetail de in o.Details)
                        {
                            h += de.Hours;
                        }

                        // Summary row: RO in column 1, Veh in column 2 and the total in column 4.
                        // EntireRow makes the whole row bold.
                        SH.Cells[1, Type.Missing][i2].EntireRow.Font.Bold = true;
                        SH.Cells[1, Type.Missing][i2].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                        SH.Cells[1, Type.Missing][i2] = o.RO;

                        SH.Cells[2, Type.Missing][i2].EntireRow.Font.Bold = true;
                        SH.Cells[2, Type.Missing][i2].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                        SH.Cells[2, Type.Missing][i2] = o.Veh;

                        SH.Cells[4, Type.Missing][i2].EntireRow.Font.Bold = true;
                        SH.Cells[4, Type.Missing][i2].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                        SH.Cells[4, Type.Missing][i2] = h;
                        i2++;

                        // Detail rows follow directly and are not bolded. An order at row 4 with
                        // two details fills rows 5 and 6, so the next order lands on row 7.
                        foreach (OrderDetail de in o.Details)
                        {
                            SH.Cells[2, Type.Missing][i2].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            SH.Cells[2, Type.Missing][i2] = de.Labor;

                            SH.Cells[3, Type.Missing][i2].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            SH.Cells[3, Type.Missing][i2] = de.Desc;

                            SH.Cells[4, Type.Missing][i2].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;

                            // Zero or negative hours print as "INC" instead of a number, although
                            // they still count in the order total above.
                            if (de.Hours > 0)
                            {
                                SH.Cells[4, Type.Missing][i2] = de.Hours;
                            }
                            else
                            {
                                SH.Cells[4, Type.Missing][i2] = "INC";
                            }

                            i2++;
                        }
                    }
                }
                // UserControl hands the open Excel instance to the user. Nothing here saves or
                // closes the workbook.
                APP.Visible = true;
                APP.UserControl = true;
            }
            catch (Exception exception)
            {
                // On any failure, only the message is shown. An Excel instance already started
                // stays open.
                WMessageBox.Show(exception.Message, true, false, true);
            }
        }
    }
}
