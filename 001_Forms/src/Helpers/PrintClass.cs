/*
 * Builds and reads phone-book spreadsheets and produces an Excel work-time report. ExportData asks
 * the user for a file name, runs GetTempatePhoneBook on a background task to write a workbook with
 * a header-only "Phone" sheet plus "Vendor" and "Insurance" sheets, and then opens the file.
 * ReadAllPhones goes the other way: it parses CSV rows into new PhoneBook entries and skips phones
 * already loaded. WorkTimeList groups each employee's clock events by day through GetHours, totals
 * each day with GetHTimeToWork, and writes "work/pause" hours per date into an Excel Interop
 * sheet. Most methods show exceptions in WMessageBox instead of rethrowing them.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using Microsoft.Office.Interop.Excel;
using SpreadsheetLight;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using DataInfo = IxroVio.Data.DataInfo;

namespace IxroVio.Helpers
{
    public partial class PrintClass
    {

        /// <summary>
        /// Writes a workbook to path. The "Phone" sheet gets only column headers in row 1. The
        /// "Vendor" and "Insurance" sheets get one row per entry in DataInfo.PhoneBookContact, with
        /// 11 columns: id, company, attention, contact, phone, fax, street, city, state, zip and
        /// email. Exceptions, including a failed save, are caught and shown, so an awaiting caller
        /// still completes normally.
        /// </summary>
        public static async Task GetTempatePhoneBook(string path)
        {
            try
            {
                using (SLDocument sl = new SLDocument())
                {
                    sl.SetCellValue(1, 1, "Name");
                    sl.SetCellValue(1, 2, "Phone");
                    sl.SetCellValue(1, 3, "Vendor");
                    sl.SetCellValue(1, 4, "Ins");
                    sl.SetCellValue(1, 5, "Comment");
                    sl.SetCellValue(1, 6, "email");
                    sl.SetCellValue(1, 7, "PhoneType");

                    sl.SetColumnWidth(1, 30);
                    sl.SetColumnWidth(2, 30);
                    sl.SetColumnWidth(3, 30);
                    sl.SetColumnWidth(4, 30);
                    sl.SetColumnWidth(5, 30);
                    sl.SetColumnWidth(6, 30);
                    sl.SetColumnWidth(7, 30);
                    sl.RenameWorksheet(SLDocument.DefaultFirstSheetName, "Phone");
                    // One style sets both pattern colours to red and is reused for row 1 of every
                    // sheet.
                    var config = sl.CreateStyle();

                    config.Fill.SetPatternForegroundColor(System.Drawing.Color.Red);
                    config.Fill.SetPatternBackgroundColor(System.Drawing.Color.Red);
                    sl.SetRowStyle(1, config);


                    // AddWorksheet selects the new sheet, so the cell and width calls that follow
                    // target "Vendor" and not "Phone".
                    sl.AddWorksheet("Vendor");

                    // Vendor rows start at row 1 with no header row, so the row-1 style applied
                    // below lands on the first vendor's data.
                    int iInd = 1;
                    foreach (var item in DataInfo.PhoneBookContact.Vendors)
                    {
                        sl.SetCellValue(iInd, 1, item.id);
                        sl.SetCellValue(iInd, 2, item.company);
                        sl.SetCellValue(iInd, 3, item.attention);
                        sl.SetCellValue(iInd, 4, item.contact_name);
                        sl.SetCellValue(iInd, 5, item.phoneNumber);
                        sl.SetCellValue(iInd, 6, item.faxNumber);
                        sl.SetCellValue(iInd, 7, item.street);
                        sl.SetCellValue(iInd, 8, item.city);
                        sl.SetCellValue(iInd, 9, item.state);
                        sl.SetCellValue(iInd, 10, item.zip);
                        sl.SetCellValue(iInd, 11, item.email);
                        iInd++;
                    }

                    sl.SetColumnWidth(1, 30);
                    sl.SetColumnWidth(2, 30);
                    sl.SetColumnWidth(3, 30);
                    sl.SetColumnWidth(4, 30);
                    sl.SetColumnWidth(5, 30);
                    sl.SetColumnWidth(6, 30);
                    sl.SetColumnWidth(7, 30);
                    sl.SetColumnWidth(8, 30);
                    sl.SetColumnWidth(9, 30);
                    sl.SetColumnWidth(10, 30);
                    sl.SetColumnWidth(11, 30);
                    sl.SetRowStyle(1, config);

                    // The counter is reset so Insurance rows also start at row 1 of the newly
                    // added sheet.
                    iInd = 1;
                    sl.AddWorksheet("Insurance");
                    foreach (var item in DataInfo.PhoneBookContact.Insurances)
                    {
                        sl.SetCellValue(iInd, 1, item.id);
                        sl.SetCellValue(iInd, 2, item.company);
                        sl.SetCellValue(iInd, 3, item.attention);
                        sl.SetCellValue(iInd, 4, item.contact_name);
                        sl.SetCellValue(iInd, 5, item.phoneNumber);
                        sl.SetCellValue(iInd, 6, item.faxNumber);
                        sl.SetCellValue(iInd, 7, item.street);
                        sl.SetCellValue(iInd, 8, item.city);
                        sl.SetCellValue(iInd, 9, item.state);
                        sl.SetCellValue(iInd, 10, item.zip);
                        sl.SetCellValue(iInd, 11, item.email);
                        iInd++;
                    }

                    sl.SetColumnWidth(1, 30);
                    sl.SetColumnWidth(2, 30);
                    sl.SetColumnWidth(3, 30);
                    sl.SetColumnWidth(4, 30);
                    sl.SetColumnWidth(5, 30);
                    sl.SetColumnWidth(6, 30);
                    sl.SetColumnWidth(7, 30);
                    sl.SetColumnWidth(8, 30);
                    sl.SetColumnWidth(9, 30);
                    sl.SetColumnWidth(10, 30);
                    sl.SetColumnWidth(11, 30);
                    sl.SetRowStyle(1, config);

                    // The document is written only here, after all three sheets are filled, and
                    // the using block then disposes it.
                    sl.SaveAs(path);

                }
            }
            catch (Exception ev)
            {
                WMessageBox.Show(ev.Message, false, false, true);
            }
        }
        /// <summary>
        /// Offers an .xlsx save dialog that starts on the desktop, builds the template at the
        /// chosen path and opens it. Cancelling the dialog does nothing.
        /// </summary>
        public static async Task ExportData()
        {
            try
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "(*.xlsx)|*.xlsx";
                sfd.Title = "Select file name for export";
                sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string fn = sfd.FileName;
                    // Task.Run unwraps the Task returned by the async lambda, so the await lasts
                    // until GetTempatePhoneBook finishes. ConfigureAwait(true) then resumes on the
                    // captured UI context, where the dialog lives.
                    var task = Task.Run(() => GetTempatePhoneBook(fn)).ConfigureAwait(true);
                    await task;
                    // Opens the saved file through the shell's file association.
                    Process.Start(sfd.FileName);
                }
            }
            catch (Exception ev)
            {
                WMessageBox.Show(ev.Message, false, false, true);
            }
            
        }
        /// <summary>
        /// Parses the CSV at path into PhoneBook entries. CSVHelper splits the text on the
        /// quote-comma-quote sequence, the first row is skipped as a header, and each row's first
        /// field is split again on the character taken from separator. Fields are read as name,
        /// phone, vendor, insurance, comment and email. A row with fewer than six fields throws,
        /// and nothing is caught here.
        /// </summary>
        public static async Task<List<PhoneBook>> ReadAllPhones(string path)
        {
            List<PhoneBook> pList = new List<PhoneBook>();
            CSVHelper Lines = new CSVHelper(File.ReadAllText(path), "\",\"");

            // If separator is not exactly one character, TryParse fails and sep stays '\0'. Split
            // then looks for NUL characters and normally returns the whole line as one element.
            char sep = '\0';
            Char.TryParse(separator, out sep);
            
            foreach (string[] linez in Lines.Skip(1))
            {
                string[] valuest = linez[0].ToString().Split(sep);

                PhoneBook tPhone = new PhoneBook();
                tPhone.name = valuest[0];
                tPhone.phone = valuest[1];

                // The phone is compared as an exact string, and only against DefaultData.Phones.
                // Rows in the same file are not compared with each other.
                if (DefaultData.Phones.FirstOrDefault(x => x.phone == tPhone.phone) == null)
                {
                    // A vendor name that resolves to an id is stored under "Vend" and sets type to
                    // 1.
                    if (valuest[2] != "")
                    {
                        var idVendor = DataInfo.SubletVendor.Instance.GetVendorId(valuest[2]);
                        if (idVendor != null)
                        {
                            tPhone.SetValue("Vend", idVendor.ToString());
                            tPhone.type = 1;
                        }
                    }
                    // Insurance is stored by its name, not by the id found. This step runs after
                    // the vendor step, so a row that matches both ends with type 2.
                    if (valuest[3] != "")
                    {
                        int? idIns = DefaultData.Instance.GetInsId(valuest[3]);
                        if (idIns != null)
                        {
                            tPhone.SetValue("Ins", valuest[3]);
                            tPhone.type = 2;
                        }
                    }
                    if (valuest[4] != "")
                    {
                        tPhone.SetValue("Comment", valuest[4]);
                    }
                    if (valuest[5] != "")
                    {
                        tPhone.SetValue("email", valuest[5]);
                    }
                    // Every imported entry gets id 0 and the current session's user id.
                    tPhone.id = 0;
                    tPhone.user_id = SessionInfo.Instance.user_id;

                    pList.Add(tPhone);
                }
            }
            return pList;
        }
        /// <summary>
        /// Builds an Excel report for st to ed through COM Interop. It writes one row per key of l,
        /// starting at row 6, and one column per distinct day found in the data, starting at column
        /// 4, followed by a Total column. Each cell holds work and pause hours as "work/pause",
        /// rounded to two decimals. The workbook is saved to the cache folder and Excel is then
        /// shown to the user.
        /// </summary>
        public static async Task WorkTimeList(Dictionary<int, List<DataInfo.WorkTimeItem>> l, DateTime st, DateTime ed)
        {
            try
            {
                // Starting Excel and adding workbooks inside Task.Run keeps the calling thread
                // from blocking while the COM server starts.
                Microsoft.Office.Interop.Excel.Application APP = await Task.Run(() => new Microsoft.Office.Interop.Excel.Application());
                Workbook WB = await Task.Run(() => APP.Workbooks.Add(1));
                APP.StandardFont = FontForExcel.font;
                Worksheet wx = await Task.Run(() => (Worksheet)WB.Worksheets.Add());

                wx.Name = "Report";
            
                int i = 6;
                wx.Cells[2, 1].Value = "Report";
                wx.Cells[2, 2].Value = st.ToString("d") + " - " + ed.ToString("d");
                wx.Cells[4, 1].Value = "Employee";

                List<DateTime> repDateList = new List<DateTime>();
                foreach (var pair in l)
                {
                    var gg = GetHours(pair.Value);
                    foreach (var v11 in gg)
                    {
                        // The time of day is dropped so Distinct folds all events of one day into
                        // one column; for example, 09:00 and 17:30 on the same day give a single
                        // date.
                        DateTime dtx = new DateTime(v11[0].date.Year, v11[0].date.Month, v11[0].date.Day);
                        repDateList.Add(dtx);
                    }
                }
                // After the header loop, iz points one past the last date column, where Total
                // goes; for example, three days fill columns 4 to 6 and Total lands in column 7.
                int iz = 4;
                repDateList = repDateList.Distinct().ToList();
                repDateList.Sort((x, y) => x.Date.CompareTo(y.Date));
                foreach (var v11 in repDateList)
                {
                    wx.Cells[4, iz].Value = v11.ToString("d");
                    iz++;
                }
                wx.Cells[4, iz].Value = "Total";
                foreach (var pair in l)
                {
                    string name = DefaultData.Instance.GetNameOfUser(pair.Key);
                    if (string.IsNullOrEmpty(name))
                        name = "Not User Name";

                    wx.Cells[i, 1].Value = name;
                    List<List<DataInfo.WorkTimeItem>> timeList = GetHours(pair.Value);
                    var ctt = new CntWorkEndTime();
                    foreach (var dtTime in timeList)
                    {
                        var cnt = new CntWorkEndTime();
                        cnt = GetHTimeToWork(dtTime);
                        for (int ci = 4; ci < iz; ci++)
                        {
                            // Excel may keep the header as a date or as text. Convert.ToDateTime
                            // accepts either, and both sides are then compared as short-date
                            // strings to find this day's column.
                            if (Convert.ToDateTime(wx.Cells[4, ci].Value).ToString("d") == dtTime[0].date.ToString("d"))
                            {
                                double ss = Math.Round(cnt.work, 2);
                                double sw = Math.Round(cnt.pause, 2);
                                wx.Cells[i, ci].Value = ss.ToString() + "/" + sw.ToString();
                                // The total adds the already rounded daily values, so it matches
                                // the sum of the displayed cells before its own final rounding.
                                ctt.pause += Math.Round(cnt.pause, 2);
                                ctt.work += Math.Round(cnt.work, 2);
                            }
                        }

                    }
                    
                    wx.Cells[i, iz].Value = Math.Round(ctt.work, 2).ToString() + "/" + Math.Round(ctt.pause, 2).ToString();

                    i++;
                }


                // The file name carries a timestamp down to the second, so two reports saved
                // within the same second get the same name.
                string Path = System.IO.Path.Combine(System.IO.Path.Combine(WFSettings.Instance.AppFolder, WFSettings.Instance.FolderCache), "tmp_excl_" + DateTime.Now.ToString("MMddyyyyHHmmss") + ".xlsx");
                APP.ActiveWorkbook.SaveAs(Path);
                // Making Excel visible and setting UserControl leaves the instance open for the
                // user after this method returns.
                APP.Visible = true;
                APP.UserControl = true;
                return;
            }
            catch (Exception ev)
            {
                WMessageBox.Show(ev.Message, false, false, true);
            }
        }
        /// <summary>
        /// Groups items by calendar day using a "year-month-day" string key. Each inner list keeps
        /// the input order of that day's items and has at least one item, which WorkTimeList relies
        /// on when it reads element 0. Empty input gives an empty list.
        /// </summary>
        public static List<List<DataInfo.WorkTimeItem>> GetHours(List<DataInfo.WorkTimeItem> l)
        {
            List<List<DataInfo.WorkTimeItem>> t = new List<List<DataInfo.WorkTimeItem>>();
            Dictionary<string, List<DataInfo.WorkTimeItem>> tt = new Dictionary<string, List<DataInfo.WorkTimeItem>>();
            for (int i = 0; i < l.Count; i++)
            {
                string k = l[i].date.Year.ToString() + "-" + l[i].date.Month.ToString() + "-" + l[i].date.Day;
                if (!tt.ContainsKey(k))
                    tt.Add(k, new List<DataInfo.WorkTimeItem>());

                tt[k].Add(l[i]);
            }

            foreach (var pair in tt)
            {
                t.Add(pair.Value);
            }

            return t;
        }
        /// <summary>
        /// Computes one day's work and pause hours from status codes: 1 starts work, 2 goes to
        /// lunch, 3 returns from lunch and 4 ends work. Starts and ends are paired by their
        /// position in list order. Pause is the time from each lunch-out to the next return, and
        /// work is the paired span minus that pause.
        /// </summary>
        public static CntWorkEndTime GetHTimeToWork(List<DataInfo.WorkTimeItem> w)
        {
            try
            {
                CntWorkEndTime cntWork = new CntWorkEndTime();
                List<DateTime> dtWork = new List<DateTime>();
                List<DateTime> dtEnd = new List<DateTime>();

                w = w.Distinct().ToList();
                foreach (var ww in w)
                {
                    if (ww.status == 1)//Came to work
                        dtWork.Add(ww.date);

                    if (ww.status == 4) //end work
                        dtEnd.Add(ww.date);
                }

                double ss = 0;
                if (dtWork.Count() > 0)
                {
                    // When starts outnumber ends, each missing end is filled with 17:00 on the
                    // first start's day. For example, starts at 08:00 and 13:00 with a single end
                    // at 12:00 give (12-8) + (17-13) = 8 hours.
                    if (dtWork.Count() - dtEnd.Count() > 0)
                    {
                        DateTime dFake = new DateTime(dtWork[0].Year, dtWork[0].Month, dtWork[0].Day, 17, 00, 00);
                        int c = dtWork.Count() - dtEnd.Count();
                        for (int i = 0; i < c; i++)
                        {
                            dtEnd.Add(dFake);
                        }
                    }
                    for (int i = 0; i < dtEnd.Count(); i++)
                    {
                        // Ends beyond the number of starts are ignored.
                        if (i < dtWork.Count)
                            ss = ss + (dtEnd[i] - dtWork[i]).TotalHours;
                    }
                }

                double aa = 0;

                if (w.Count > 1)
                {
                    // The scan starts at index 1, so a lunch-out at index 0 is never counted. The
                    // inner search stops at the first return after the lunch-out; two lunch-outs
                    // before one return both measure to that same return.
                    for (int i = 1; i < w.Count; i++)
                    {
                        if (w[i].status == 2)// go to lunch
                        {
                            for (int ii = i; ii < w.Count; ii++)
                            {
                                if (w[ii].status == 3)// arrive from lunch
                                {
                                    aa += (w[ii].date - w[i].date).TotalHours;
                                    break;
                                }
                            }

                        }
                    }
                }
                cntWork.pause = 0;
                cntWork.work = 0;
                cntWork.pause = aa;
                // For example, 08:00 to 17:00 with lunch from 12:00 to 12:30 gives pause 0.5 and
                // work 8.5.
                cntWork.work = ss - aa;
                return cntWork;
            }
            catch (Exception ev)
            {
                // After showing the error this returns null, so callers that read the result's
                // fields will throw.
                WMessageBox.Show("Error \r\n" + ev.Message, true, false,false);
                return null;
            }
        }
        /// <summary>
        /// Maps a status code to its label; any value other than 1 to 4 gives an empty string.
        /// </summary>
        public static string GetWorkTimeStat(int status)
        {
            string s = "";
            switch (status)
            {
                case 1:
                    s = "Came to work";
                    break;
                case 2:
                    s = "Go to lunch";
                    break;
                case 3:
                    s = "Came from lunch";
                    break;
                case 4:
                    s = "End work";
                    break;
                default:
                    break;
            }
            return s;
        }
    }
}
