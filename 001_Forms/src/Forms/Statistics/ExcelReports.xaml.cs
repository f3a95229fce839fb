/*
 * Builds an Excel workbook through Office interop that lists invoices with their posting details,
 * then leaves the workbook open for the user. The method takes a list of objects whose string
 * forms are JSON invoice records. It writes a bold header in row 2 and one row per record from row
 * 3, turning the numeric status into text and filling a missing poster name from the default user
 * data. Excel is started through Task.Run, and any failure is shown in a message box instead of
 * being thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using IxroVio.Helpers;
using IxroVio.Forms.Controls;
using IxroVio.Data;
using System.Net.NetworkInformation;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Windows.Threading;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Data;
using System.Speech.Synthesis;
using System.Media;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using C = IxroVio.Codes;
using System.Xml.XPath;

using System.Xml.Serialization;
using System.IO.Compression;
using System.Data.SQLite;
using System.CodeDom.Compiler;
using System.Windows.Controls.Primitives;
using AutoUpdaterDotNET;
using System.Reflection.Emit;
using System.Drawing;
using Keys = System.Windows.Forms.Keys;
using Excel = Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;

namespace IxroVio.Forms.Statistic
{
    /// <summary>
    /// Логика взаимодействия для ExcelReports.xaml
    /// </summary>
    public partial class ExcelReports : UserControl
    {
        /// <summary>
        /// Being async void, the caller cannot await or observe it, so every exception has to be
        /// caught inside; the try block covers all of the work.
        /// </summary>
        private async void GetPostInvReport (List<object> list)
        {
            try
            {
                // Starting Excel can take a while, so it and the workbook creation run through
                // Task.Run; the later cell writes run after each await resumes.
                var APP = await Task.Run(() => new Excel.Application());

                var WB = await Task.Run(() => APP.Workbooks.Add(1));

                int i = 1;

                // The report goes on a newly added sheet named "List", not on the sheet the
                // workbook was created with.
                Excel.Worksheet sh = await Task.Run(() => (Excel.Worksheet)WB.Worksheets.Add());
                sh.Name = "List";

                // Columns 1 to 5 are 20 characters wide and column 6, post date, is 40.
                sh.Columns[1].ColumnWidth = 20;
                sh.Columns[2].ColumnWidth = 20;
                sh.Columns[3].ColumnWidth = 20;
                sh.Columns[3].ColumnWidth = 20;
                sh.Columns[4].ColumnWidth = 20;
                sh.Columns[5].ColumnWidth = 20;
                sh.Columns[6].ColumnWidth = 40;

                i++;

                // Cells are indexed as Cells[column][row]; row 1 stays empty and the header sits
                // in row 2.
                int row = 2;
                //Header
                sh.Cells[1][row].EntireRow.Font.Bold = true;
                sh.Cells[1][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                sh.Cells[1][row] = "Invoice date";

                sh.Cells[2][row].EntireRow.Font.Bold = true;
                sh.Cells[2][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                sh.Cells[2][row] = "Invoice N";

                sh.Cells[3][row].EntireRow.Font.Bold = true;
                sh.Cells[3][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                sh.Cells[3][row] = "Status";

                sh.Cells[4][row].EntireRow.Font.Bold = true;
                sh.Cells[4][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                sh.Cells[4][row] = "Vendor";

                sh.Cells[5][row].EntireRow.Font.Bold = true;
                sh.Cells[5][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                sh.Cells[5][row] = "User";

                sh.Cells[6][row].EntireRow.Font.Bold = true;
                sh.Cells[6][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                sh.Cells[6][row] = "Post Date";

                sh.Cells[7][row].EntireRow.Font.Bold = true;
                sh.Cells[7][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                sh.Cells[7][row] = "Images";

                row++;

                foreach (var s in list)
                {
                    // Each item's ToString output must be JSON object text; a parse error ends the
                    // loop and goes to the message box, leaving the rows written so far.
                    var j = JObject.Parse(s.ToString());

                    DateTime invoice_date = JSONHelper.GetDate(j["invoice_date"]);
                    string inv_no = JSONHelper.GetString(j["inv_no"]);
                    string vendor_name = JSONHelper.GetString(j["vendor_name"]);
                    string post_user_name = JSONHelper.GetString(j["post_user_name"]);
                    int post_user = JSONHelper.GetInt(j["post_user"]);
                    DateTime post_date = JSONHelper.GetDate(j["post_date"]);
                    // Read with a plain ToString, not a JSONHelper getter, so this key must be
                    // present in every record or the report stops here.
                    string invoice_pics_dates = j["invoice_pics_dates"].ToString();

                    string status = "";

                    // The stored name takes priority; the lookup runs only when the name is empty
                    // and the id is positive, so id 0 leaves the name blank.
                    if (string.IsNullOrEmpty(post_user_name) == true && post_user > 0)
                        post_user_name = DefaultData.Instance.GetNameOfUser(post_user);

                    // Status codes other than these four leave the Status cell empty.
                    switch (JSONHelper.GetInt(j["inv_status"]))
                    {
                        case (int)C.VendorInvoice.InvoiceStatus.Posted: status = "Posted"; break;
                        case (int)C.VendorInvoice.InvoiceStatus.WaitForPickUp: status = "Waiting for pick up"; break;
                        case (int)C.VendorInvoice.InvoiceStatus.Returned: status = "Returned"; break;
                        case (int)C.VendorInvoice.InvoiceStatus.RepairCredit: status = "Repair credit"; break;
                        default: break;
                    }

                    sh.Cells[1][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    sh.Cells[1][row] = invoice_date;

                    sh.Cells[2][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    sh.Cells[2][row] = inv_no;

                    sh.Cells[3][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    sh.Cells[3][row] = status;

                    sh.Cells[4][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    sh.Cells[4][row] = vendor_name;

                    sh.Cells[5][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    // Name and id share one cell, for example "Admin (id: 12)"; with no name this
                    // becomes " (id: 12)".
                    sh.Cells[5][row] = post_user_name + " (id: " + post_user.ToString() + ")";

                    sh.Cells[6][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    sh.Cells[6][row] = post_date;

                    sh.Cells[7][row].Style.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    sh.Cells[7][row] = invoice_pics_dates;

                    row++;
                }

                // Showing Excel and setting UserControl hands the instance to the user, so Excel
                // stays open with the report instead of closing when this code's references go
                // away.
                APP.Visible = true;
                APP.UserControl = true;
            }
            catch (Exception ex) { WMessageBox.Show(ex.Message, true, false, true); }
        }
    }
}
