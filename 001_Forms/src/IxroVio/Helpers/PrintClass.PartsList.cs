/*
 * Builds a parts list for one estimate in a new Excel workbook through COM interop, then hands the
 * workbook to the user. It writes a title block with the estimate name and vehicle, then a header
 * row. After that it adds one row per qualifying detail line, filling the date and vendor columns
 * from warehouse parts that match the line. Any exception is caught and its message is shown in a
 * message box instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Excel = Microsoft.Office.Interop.Excel;

namespace IxroVio.Helpers
{
    public partial class PrintClass
    {
        /// <summary>
        /// The detail lines are written in list order, and the parts list is only searched for
        /// matches. Null estimate and vehicle names print as blank cells.
        /// </summary>
        public static async Task PartsList(List<Data.DetailItem> det_list, string veh, List<Data.WHPart> parts, string est_name)
        {
            Excel.Worksheet xlSh;
            int row;
            List<int> lines_printed;


            try
            {
                Excel.Application APP;

                // Starting Excel and adding the workbook are awaited on the thread pool, so the
                // calling thread is not held while the Excel process starts.
                APP = await Task.Run(() => new Excel.Application());
                Excel.Workbook WB = await Task.Run(() => APP.Workbooks.Add(1));


                xlSh = await Task.Run(() => (Excel.Worksheet)WB.Worksheets.Add());
                xlSh.Name = "Parts list";
                xlSh.Columns[1].ColumnWidth = 30;
                xlSh.Columns[2].ColumnWidth = 20;
                xlSh.Columns[3].ColumnWidth = 10;
                xlSh.Columns[4].ColumnWidth = 10;
                xlSh.Columns[5].ColumnWidth = 20;
                xlSh.Columns[6].ColumnWidth = 20;

                // Row 1 stays empty. Rows 2 and 3 hold the estimate name and vehicle, row 4 holds
                // the headers, and data starts at row 5. The first index selects the column and
                // the second the row.
                row = 2;
                xlSh.Cells[1][row].EntireRow.Font.Bold = true;
                xlSh.Cells[1][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                xlSh.Cells[1][row] = est_name ?? "";
                row++;

                xlSh.Cells[1][row].EntireRow.Font.Bold = true;
                xlSh.Cells[1][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                xlSh.Cells[1][row] = veh ?? "";
                row++;

                xlSh.Cells[1][row].EntireRow.Font.Bold = true;
                xlSh.Cells[1][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                xlSh.Cells[1][row] = "Part";

                xlSh.Cells[2][row].EntireRow.Font.Bold = true;
                xlSh.Cells[2][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                xlSh.Cells[2][row] = "OEM";


                xlSh.Cells[3][row].EntireRow.Font.Bold = true;
                xlSh.Cells[3][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                xlSh.Cells[3][row] = "Quantity";


                xlSh.Cells[4][row].EntireRow.Font.Bold = true;
                xlSh.Cells[4][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                xlSh.Cells[4][row] = "LIST";

                xlSh.Cells[5][row].EntireRow.Font.Bold = true;
                xlSh.Cells[5][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                xlSh.Cells[5][row] = "DATE";


                xlSh.Cells[6][row].EntireRow.Font.Bold = true;
                xlSh.Cells[6][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                xlSh.Cells[6][row] = "VENDOR";


                // Column 7 gets only a header, with no set width, and data rows leave it empty.
                xlSh.Cells[7][row].EntireRow.Font.Bold = true;
                xlSh.Cells[7][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                xlSh.Cells[7][row] = "SIGN";
                row++;


                // Holds the unique_sequence values already written, so only the first detail line
                // with a given value gets a row.
                lines_printed = new List<int>();


                foreach (var p in det_list)
                {
                    // A line qualifies if its operation type is OP13 or it has a part type and a
                    // positive quantity. PAE lines are then skipped even when they are OP13.
                    if (p.operation_type == "OP13" || (p.part_type.Length > 0 && p.qty > 0))
                    {
                        if (p.part_type != "PAE")
                        {
                            if (!lines_printed.Contains(p.unique_sequence))
                            {
                                lines_printed.Add(p.unique_sequence);

                                xlSh.Cells[1][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                                xlSh.Cells[1][row] = p.line_description;

                                xlSh.Cells[2][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                                // The alternate number is appended in parentheses: OEM "123" with
                                // alternate "456" prints "123(456)", and an empty alternate prints
                                // just "123".
                                xlSh.Cells[2][row] = p.oem_number + (p.alt_num.Length > 0 ? "(" +p.alt_num+")" : "");

                                xlSh.Cells[3][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                                xlSh.Cells[3][row] = p.qty;

                                xlSh.Cells[4][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                                xlSh.Cells[4][row] = p.act_price;


                                // Because && binds tighter than ||, a type-1 warehouse part
                                // matches on any one of three tests. The tests are an equal
                                // database reference, its OEM number containing the line's, or its
                                // description containing the line's. The text tests need both
                                // sides non-empty.
                                var find = parts.Where(ix => ix.type == 1 && 
                                                                (ix.db_ref == p.db_reference || 
                                                                (!string.IsNullOrEmpty(ix.oem_number) && !string.IsNullOrEmpty(p.oem_number)) && ix.oem_number.Contains(p.oem_number) || 
                                                                !string.IsNullOrEmpty(ix.line_description) && !string.IsNullOrEmpty(p.line_description) && ix.line_description.Contains(p.line_description))).ToList();


                                string dates = "";
                                string vendor = "";

                                // Each match adds one line to both cells, so line n of the date
                                // cell and line n of the vendor cell describe the same part. With
                                // no matches, both cells stay empty.
                                foreach(var f in find)
                                {
                                    dates += f.date_use.ToString("M/d/yyyy") + "\n";
                                    vendor += Data.DataInfo.SubletVendor.Instance.GetVendorName(f.vendor_id) + "\n";
                                }

                                xlSh.Cells[5][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                                xlSh.Cells[5][row] = dates;

                                xlSh.Cells[6][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                                xlSh.Cells[6][row] = vendor;

                                row++;

                            }
                        }
                    }
                }
                // Excel is shown only after every row is written. UserControl keeps the instance
                // open under the user's control.
                APP.Visible = true;
                APP.UserControl = true;
            }
            catch (Exception ex)
            {
                Forms.Controls.WMessageBox.Show(ex.Message, true, false, true);
            }  
        }
    }
}
