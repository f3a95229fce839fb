/*
 * Shows a weekly payroll board: payroll lines for a date range are fetched off the UI thread,
 * merged with estimated and optionally old negative lines, grouped per user, and rendered as one
 * RollFlowRow per user in DTable, with status-3 lines also listed in DNTable. The PayStatus index
 * picks which statuses each row shows, and the text filter, employee list and select-all checkbox
 * then hide or tick rows in place without reloading. CountSelected walks the rendered rows through
 * the Dispatcher to total the hours of ticked lines, and the pay, report, process and Excel
 * actions all read their data back from the visible rows rather than from the loaded list. The
 * Loaded flag keeps selection and date handlers quiet while Load rebuilds the tables.
 */
using IxroVio.Data;
using IxroVio.Data.PAYROLL;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.Items;
using IxroVio.Forms.WHouse.miniForms;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static IxroVio.Data.PAYROLL.PayRollItem;

namespace IxroVio.Forms.WHouse
{
    public partial class PayRollFlow : UserControl
    {
        /// <summary>
        /// Shared event hub subscribed in the constructor and released in UserControl_Unloaded, so
        /// the handler does not outlive the control.
        /// </summary>
        WFEventManager _event;
        /// <summary>
        /// Remembers, per user id, the last expand/collapse state announced through
        /// ShowHidePayRolRow, so a reload can reapply it to the new rows.
        /// </summary>
        private Dictionary<int, bool> OpenRows = new Dictionary<int, bool>();
        /// <summary>
        /// False while Load rebuilds the tables; selection and date handlers return early until
        /// Load sets it back to true at the end.
        /// </summary>
        private bool Loaded = false;

        public PayRollFlow()
        {
            InitializeComponent();
            // Setting the pickers here, before Loaded is ever true, means the sdate change handler
            // ignores this first assignment.
            Setdates();
            _event = WFEventManager.Instance;
            _event.RiseAction += RiseEvent;
        }

        private void RiseEvent(object sender, Events ev, object data)
        {
            // Only two events change anything here; PayRollSaved is matched but has no action.
            switch (ev)
            {
                case Events.ShowHidePayRolRow:
                    SetOpenRows(data);
                    break;
                case Events.DelUnsignePayRollLine:
                    CountSelected();
                    break;
                case Events.PayRollSaved:
                    break;
            }
        }

        private void SetOpenRows(object data)
        {
            // Payloads of any other type are ignored, so a sender must box exactly a
            // KeyValuePair<int, bool> of user id and open state.
            if (data is KeyValuePair<int, bool>)
            {
                KeyValuePair<int, bool> d = (KeyValuePair<int, bool>)data;
                if (!OpenRows.ContainsKey(d.Key))
                {
                    OpenRows.Add(d.Key, d.Value);
                }
                // Runs for both new and existing keys, so the latest state always wins.
                OpenRows[d.Key] = d.Value;
            }
        }

        public void LoadUsers()
        {
            EmployeeList.Items.Clear();
            // Tag 0 marks the catch-all entry; EmployeeList_SelectionChanged treats any
            // non-Persons tag as user 0, which FilterByUser reads as show everyone.
            Label lb1 = new Label()
            {
                Tag = 0,
                Content = "ALL EMPLOYEE",
                Foreground = "#FFF".ToBrush(),
            };
            EmployeeList.Items.Add(lb1);

            // Selecting the first entry here fires SelectionChanged, but Load calls this method
            // before setting Loaded, so the handler returns without filtering.
            EmployeeList.SelectedIndex = 0;
            List<Persons> users = DefaultData.Instance.GetUsers(false);
            foreach (Persons user in users)
            {
                Label lb = new Label()
                {
                    Tag = user,
                    Content = user.name,
                    Foreground = (user.disabled ? "#FF7A7A7A" : "#FFF").ToBrush()
                };
                EmployeeList.Items.Add(lb);
            }
        }

        /// <summary>
        /// Adds WorkTime once for every day in the inclusive range whose DayOfWeek (Sunday is 0) is
        /// in WorkDays; with Monday to Friday listed, 8 hours per day and a seven-day range, the
        /// result is 5 × 8 = 40.
        /// </summary>
        private double GetWorkHours()
        {
            double h = 0;
            // Falls back to the same six-days-back default that Setdates uses, so an empty picker
            // still yields a seven-day window.
            DateTime s = sdate.SelectedDate.HasValue ? sdate.SelectedDate.Value : DateTime.Today.AddDays(-6);
            DateTime e = edate.SelectedDate.HasValue ? edate.SelectedDate.Value : DateTime.Today;
            for (; s <= e; s = s.AddDays(1))
            {
                if (WFSettings.Instance.WorkDays.Contains((int)s.DayOfWeek))
                {
                    h += WFSettings.Instance.WorkTime;
                }
            }
            return h;
        }

        /// <summary>
        /// Async void, so callers cannot await it; it returns at the first await while the UI keeps
        /// running, and the Loaded flag is what guards against handlers acting on half-built
        /// tables.
        /// </summary>
        public async void Load(int stat = 0, bool noLoad = false)
        {
            Loaded = false;
            SetLoader(1);
            // Status 3 appears in both the paid and unpaid sets, so those lines show under either
            // filter.
            int[] payed = new int[3] { 2, 3, 4 };
            int[] unpayed = new int[3] { 0, 1, 3 };
            int[] all = new int[5] { 0, 1, 2, 3, 4 };
            int[] type_default = new int[1] { 0 };
            int[] type_all = new int[] { 0, 1, 2, 3, 4 };
            // These defaults survive only when stat is not 0, 1 or 2, leaving the unpaid statuses
            // with type 0 alone.
            int[] filter = unpayed;
            int[] filter_type = type_default;

            double whours = GetWorkHours();

            DTable.Children.Clear();
            DNTable.Children.Clear();

            // Called before the reads below; it must finish first because nothing here awaits it.
            DataReader.ReadAllDetailOld();
            
            List<PayRollItem> res = new List<PayRollItem>();
            DateTime start_date = sdate.SelectedDate.HasValue ? sdate.SelectedDate.Value : DateTime.Today.AddDays(-6);
            DateTime end_date = edate.SelectedDate.HasValue ? edate.SelectedDate.Value : DateTime.Today;
            // noLoad is true after a payment, when lines come from DefaultData instead of
            // DataReader and the current text filter is reapplied instead of cleared.
            if (!noLoad)
            {
                List<PayRollItem> prolls = await Task<List<PayRollItem>>.Run(() =>
                {
                    return DataReader.GetPayRollItems(start_date, end_date);
                });
                res.AddRange(prolls);
            }
            else
            {
                List<PayRollItem> prolls = await Task<List<PayRollItem>>.Run(() =>
                {
                    return DefaultData.Instance.GetPayrolls(start_date, end_date);
                });
                res.AddRange(prolls);
            }

            // A failure in the estimate pass only shows a message; the lines already read are
            // still displayed.
            try
            {
                List<PayRollItem> est_prolls = await Task<List<PayRollItem>>.Run(() =>
                {
                    return DefaultData.Instance.GetEstimatePayRollItems();
                });
                res.AddRange(est_prolls);
            }catch(Exception e)
            {
                WMessageBox.Show("Error calculate payrolls " + e.Message, true);
            }

            if (LoadOldNegative.IsChecked.HasValue)
            {
                if (LoadOldNegative.IsChecked.Value)
                {
                    // Old negative lines are taken from the user payrolls read here and only added
                    // when the LoadOldNegative box is ticked; an indeterminate box counts as
                    // unticked.
                    List<EstPayRollItem> items = await DataReader.GetUserPayrolls(true);
                    List<PayRollItem> items_old = DefaultData.Instance.GetOldNegativePayrolls(items);
                    res.AddRange(items_old);
                }
            }
            // Groups by user, drops lines dated outside the range and appends recurring-payment
            // lines per user.
            List<KeyValuePair<int, List<PayRollItem>>> Prollist = GetUserDictionary(res, start_date, end_date);

            switch (stat)
            {
                case 0:
                    filter = unpayed;
                    filter_type = type_all;
                    break;
                case 1:
                    filter = payed;
                    filter_type = type_all;
                    break;
                case 2:
                    filter = all;
                    filter_type = type_all;
                    break;
            }

            foreach (KeyValuePair<int, List<PayRollItem>> prl in Prollist)
            {
                RollFlowRow row = new RollFlowRow(prl, filter, filter_type);
                DTable.Children.Add(row);
                row.SetEffecianty(whours);
                // Rows whose user id was last reported as true get Collapse called on them, so the
                // user's toggle survives reloads.
                if (OpenRows.ContainsKey(prl.Key) && OpenRows[prl.Key])
                {
                    row.Collapse();
                }

                // A row whose own filter left it no lines is hidden, though FilterByUser with user
                // 0 makes it visible again.
                if (row.RTable.Children.Count == 0)
                {
                    row.Visibility = Visibility.Collapsed;
                }

                // Status 3 lines are repeated in DNTable regardless of the current filter; the
                // count passed in numbers them in order across all users.
                List<PayRollItem> negative = prl.Value.Where(i => i.status == 3).ToList();
                foreach (PayRollItem item in negative)
                {
                    PayRollRow prow = new PayRollRow(item, DNTable.Children.Count, false);
                    DNTable.Children.Add(prow);
                }
            }
            
            LoadUsers();
            Loaded = true;

            // Reapplying the filter keeps the user's search after a payment; on a fresh load the
            // box is emptied.
            if (noLoad)
            {
                Filter_TextChanged(null, null);
            }
            else
            {
                Filter.Text = "";
            }
            
            SetLoader(0);
            // Recomputes the ticked-hours total for the newly built rows.
            CountSelected();
        }
        
        /// <summary>
        /// Groups lines into one pair per distinct envelope_id, each list holding that envelope's
        /// lines in input order.
        /// </summary>
        public List<KeyValuePair<long, List<PayRollItem>>> GetDictionary(List<PayRollItem> list)
        {
            List<KeyValuePair<long, List<PayRollItem>>> res = new List<KeyValuePair<long, List<PayRollItem>>>();
            Dictionary<long, List<PayRollItem>> dict = new Dictionary<long, List<PayRollItem>>();
            foreach (PayRollItem item in list)
            {
                if (!dict.ContainsKey(item.envelope_id))
                {
                    dict.Add(item.envelope_id, new List<PayRollItem>());
                }
                dict[item.envelope_id].Add(item);
            }

            foreach (KeyValuePair<long, List<PayRollItem>> item in dict)
            {
                res.Add(new KeyValuePair<long, List<PayRollItem>>(item.Key, item.Value));
            }
            return res;
        }

        /// <summary>
        /// Same grouping keyed by user_id, with no date filtering and no recurring lines added.
        /// </summary>
        public List<KeyValuePair<int, List<PayRollItem>>> GetUserDictionary(List<PayRollItem> list)
        {
            List<KeyValuePair<int, List<PayRollItem>>> res = new List<KeyValuePair<int, List<PayRollItem>>>();
            Dictionary<int, List<PayRollItem>> dict = new Dictionary<int, List<PayRollItem>>();
            foreach (PayRollItem item in list)
            {
                if (!dict.ContainsKey(item.user_id))
                {
                    dict.Add(item.user_id, new List<PayRollItem>());
                }
                dict[item.user_id].Add(item);
            }

            foreach (KeyValuePair<int, List<PayRollItem>> item in dict)
            {
                res.Add(new KeyValuePair<int, List<PayRollItem>>(item.Key, item.Value));
            }
            return res;
        }

        /// <summary>
        /// Keeps only lines that InDates places inside d1..d2, groups them by user_id, then lets
        /// ProcessRequrringPayments append one synthesized line per user; those added lines are not
        /// date-checked.
        /// </summary>
        public List<KeyValuePair<int, List<PayRollItem>>> GetUserDictionary(List<PayRollItem> list, DateTime d1, DateTime d2)
        {
            List<KeyValuePair<int, List<PayRollItem>>> res = new List<KeyValuePair<int, List<PayRollItem>>>();
            Dictionary<int, List<PayRollItem>> dict = new Dictionary<int, List<PayRollItem>>();
            foreach (PayRollItem item in list)
            {
                if (InDates(item.date, d1, d2))
                {
                    if (!dict.ContainsKey(item.user_id))
                    {
                        dict.Add(item.user_id, new List<PayRollItem>());
                    }
                    dict[item.user_id].Add(item);
                }
            }

            foreach (KeyValuePair<int, List<PayRollItem>> item in dict)
            {
                res.Add(new KeyValuePair<int, List<PayRollItem>>(item.Key, item.Value));
            }
            res = ProcessRequrringPayments(res);
            return res;
        }

        /// <summary>
        /// Reads the company's recurring_payments JSON array and, when it has entries, gives every
        /// user group with a positive key one extra line of type 4, status 1 and envelope 0 built
        /// from all entries; any exception, such as unparsable JSON, leaves the groups as they were
        /// built.
        /// </summary>
        private List<KeyValuePair<int, List<PayRollItem>>> ProcessRequrringPayments(List<KeyValuePair<int, List<PayRollItem>>> res)
        {
            try
            {
                List<RecurringPaymentItem> param_list = new List<RecurringPaymentItem>();
                string text;
                SessionInfo.Instance.GetCompanyParams("recurring_payments", out text);
                JArray rec_params = JArray.Parse(text);
                foreach (var par in rec_params)
                {
                    RecurringPaymentItem rp = new RecurringPaymentItem(par);
                    param_list.Add(rp);
                }

                if (param_list.Count > 0)
                {
                    foreach (KeyValuePair<int, List<PayRollItem>> item in res)
                    {
                        // Key 0 groups receive no recurring line.
                        if (item.Key > 0)
                        {
                            PayRollItem newitem = new PayRollItem
                            {
                                user_id = item.Key,
                                rate = DefaultData.Instance.GetRateUser(item.Key),
                                status = 1,
                                labor_type = "",
                                type = 4,
                                envelope_id = 0,
                            };
                            double amnt;
                            // With entries of 100 and 50 and a rate of 25, amnt becomes 150, the
                            // line gets 6 hours and its details 4 and 2 hours.
                            newitem.Details = GetDetailsFromRecurringParam(newitem.rate, param_list, out amnt);
                            // A zero or negative rate gives zero hours instead of dividing by it.
                            newitem.hours = newitem.rate > 0 ? amnt / newitem.rate : 0;
                            newitem.amnt = amnt;
                            item.Value.Add(newitem);
                        }
                    }
                }
            }
            catch { }
            return res;
        }

        /// <summary>
        /// Sums every entry's amount into amnt and makes one detail per entry whose hours are that
        /// amount over the rate, or 0 when the rate is not positive.
        /// </summary>
        private List<PayRollDetail> GetDetailsFromRecurringParam(double rate, List<RecurringPaymentItem> list, out double amnt)
        {
            List<PayRollDetail> res = new List<PayRollDetail>();
            amnt = 0;
            foreach (RecurringPaymentItem item in list)
            {
                amnt += item.Amnt;
                PayRollDetail d = new PayRollDetail
                {
                    line_description = item.Description,
                    hours = rate > 0 ? Convert.ToDecimal(item.Amnt / rate) : 0,
                };
                res.Add(d);
            }
            return res;
        }

        /// <summary>
        /// Strips the time of day from d, then checks it against the start and the end pushed 12
        /// hours later; with an end of 7 March at midnight, a line at 7 March 15:30 becomes 7 March
        /// 00:00 and is kept.
        /// </summary>
        private bool InDates(DateTime d, DateTime dts, DateTime dte)
        {
            try
            {
                d = d.AddHours(-d.Hour);
                d = d.AddMinutes(-d.Minute);
                d = d.AddSeconds(-d.Second);
                d = d.AddMilliseconds(-d.Millisecond);
                return d >= dts && d <= dte.AddHours(12) ? true : false;
            }
            catch
            {
                // Any exception from the date arithmetic counts as outside the range.
                return false;
            }
        }

        /// <summary>
        /// Builds a new Excel workbook through Office interop with a header row and, for each
        /// visible user row, a bold summary line followed by that row's filtered lines grouped
        /// beneath it, then hands the visible application to the user.
        /// </summary>
        private async void ExcelBtn_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);
            try
            {
                // Starting Excel and adding the workbook and sheet are awaited off the UI thread;
                // the cell writes after that run on the UI thread.
                var APP = await Task.Run(() =>
                {
                    return new Microsoft.Office.Interop.Excel.Application();
                });
                APP.StandardFont = FontForExcel.font;

                var WB = await Task.Run(() =>
                {
                    return APP.Workbooks.Add(1);
                });

                var S1 = await Task.Run(() =>
                {
                    return (Microsoft.Office.Interop.Excel.Worksheet)WB.Worksheets.Add();
                });

                S1.Name = "PayRoll";

                //Ширина столбца
                S1.Columns[1].ColumnWidth = 20;
                // Fills headers in row 2 for columns 1 to 6; columns 2 and 6 get an empty title,
                // and every touched column ends up 30 wide, overriding the width just set for
                // column 1.
                for (int i = 1; i < 7; i++)
                {
                    string val = "";
                    switch (i)
                    {
                        case 1:
                            val = "Employee";
                            break;
                        case 2:
                            val = "";
                            break;
                        case 3:
                            val = "Hours";
                            break;
                        case 4:
                            val = "Rate";
                            break;
                        case 5:
                            val = "Total";
                            break;
                    }


                    // Indexing is used as Cells[column][row] throughout, so this cell is column i
                    // of row 2.
                    S1.Cells[i][2].EntireRow.Font.Bold = true;
                    S1.Cells[i][2].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                    S1.Columns[i].ColumnWidth = 30;
                    S1.Cells[i][2] = val;
                }

                // Data starts under the header row.
                int Row = 3;
                foreach (Object obj in DTable.Children)
                {
                    if (obj is RollFlowRow)
                    {
                        RollFlowRow RR = (RollFlowRow)obj;
                        // Only rows currently visible, after user and text filtering, are
                        // exported.
                        if (RR.Visibility == Visibility.Visible)
                        {
                            S1.Cells[1][Row].EntireRow.Font.Bold = true;


                            S1.Cells[1][Row].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                            // The summary line puts the row's Date text in the Employee column and
                            // leaves Rate empty.
                            S1.Cells[1][Row] = RR.Date.Text;

                            S1.Cells[3][Row] = RR.Hours.Text;
                            S1.Cells[4][Row] = "";
                            S1.Cells[5][Row] = RR.Amnt.Text;
                            Row++;
                            int r1 = Row;
                            int r2 = Row;
                            // Detail lines use the row's own status filter, not the text filter,
                            // so lines hidden by a search are still written when their row is
                            // visible.
                            foreach (PayRollItem item in RR.env_roll)
                            {
                                if (RR.filter.Contains(item.status))
                                {
                                    S1.Cells[1][Row] = item.labor_type;
                                    S1.Cells[2][Row] = DefaultData.Instance.GetCar(item.envelope_id);
                                    S1.Cells[3][Row] = item.hours.ToString("F2");
                                    S1.Cells[4][Row] = item.rate.ToString("F2");
                                    S1.Cells[5][Row] = item.amnt.ToString("F2");
                                    Row++;
                                    r2 = Row;
                                }
                            }
                            // Row ends one past the last detail written, so subtracting one gives
                            // the last detail row; with a summary at row 3 and details on rows 4
                            // to 6, r1 is 4, Row ends at 7 and r2 becomes 6, grouping rows 6:4.
                            r2 = RR.env_roll.Count > 0 ? r2 - 1 : r2;

                            // A single detail line gives r1 equal to r2 and is left ungrouped.
                            if (r1!=r2)
                            {
                                S1.Rows[r2 + ":" + r1].Group();
                            }
                        }
                    }
                }

                // Excel is shown and left under the user's control instead of being closed here.
                APP.Visible = true;
                APP.UserControl = true;
            }
            catch (Exception ex)
            {
                WMessageBox.Show(ex.Message, true, false, true);
            }
            SetLoader(0);
        }

        /// <summary>
        /// Default window is the last seven days including today.
        /// </summary>
        private void Setdates()
        {
            sdate.SelectedDate = DateTime.Today.AddDays(-6);
            edate.SelectedDate = DateTime.Today;
        }

        private void EmployeeList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // During Load this returns early, so rebuilding the list does not trigger filtering.
            if (!Loaded) { return; }
            if (EmployeeList.SelectedItem is Label)
            {
                Label lb = (Label)EmployeeList.SelectedItem;
                if (lb.Tag is Persons)
                {
                    Persons user = (Persons)lb.Tag;
                    FilterByUser(user.user_id);
                }
                else
                {
                    FilterByUser(0);
                }
            }
            else
            {
                FilterByUser(0);
            }
        }

        /// <summary>
        /// A v of 0 shows every RollFlowRow; otherwise only rows whose non-zero user_id equals v
        /// stay visible.
        /// </summary>
        private void FilterByUser(int v)
        {
            foreach (object obj in DTable.Children)
            {
                if (obj is RollFlowRow)
                {
                    RollFlowRow row = (RollFlowRow)obj;
                    if (v == 0)
                    {
                        row.Visibility = Visibility.Visible;
                    }
                    else if (row.user_id != 0 && row.user_id == v)
                    {
                        row.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        row.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// When the end date is missing or earlier than the new start, it is set to start plus six
        /// days, so choosing 10 March gives 16 March; the data is not reloaded until Load is
        /// called.
        /// </summary>
        private void sdate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!Loaded) { return; }
            if (!sdate.SelectedDate.HasValue) { return; }
            if (edate.SelectedDate.HasValue)
            {
                if (edate.SelectedDate.Value < sdate.SelectedDate.Value)
                {
                    edate.SelectedDate = sdate.SelectedDate.Value.AddDays(6);
                }
            }
            else
            {
                edate.SelectedDate = sdate.SelectedDate.Value.AddDays(6);
            }
        }

        private void edate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!Loaded) { return; }

        }

        /// <summary>
        /// An x of 1 puts a fresh Loader into the Loader panel and any other value empties it; the
        /// change is queued on the UI thread with BeginInvoke from a short-lived thread, and Join
        /// waits only for that queuing, so the panel updates when the Dispatcher next runs it.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                Thread th = new Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        Loader c = new Loader();
                        Loader.Children.Add(c);
                    }));
                });
                th.Start();
                th.Join();

            }
            else
            {
                Thread th = new Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }));
                });
                th.Start();
                th.Join();
            }
        }

        private void AddPayRoll_Click(object sender, RoutedEventArgs e)
        {
            AddPayRollItemWindow A = new AddPayRollItemWindow();
            A.ShowDialog();
        }

        private void AddRoll_Click(object sender, RoutedEventArgs e)
        {
            PayRollWindow A = new PayRollWindow();
            A.ShowDialog();
        }

        private void PayStatus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!Loaded) { return; }
            Load(PayStatus.SelectedIndex);
        }

        private void ChkUnChk_Checked(object sender, RoutedEventArgs e)
        {
            ChkUncheck();
        }

        /// <summary>
        /// Ticks or unticks the pay box of every visible RollFlowRow to match ChkUnChk; hidden rows
        /// are left as they are.
        /// </summary>
        private void ChkUncheck()
        {
            bool visible = ChkUnChk.IsChecked.HasValue && ChkUnChk.IsChecked.Value;
            foreach (object obj in DTable.Children)
            {
                if (obj is RollFlowRow)
                {
                    RollFlowRow row = (RollFlowRow)obj;
                    if (row.Visibility == Visibility.Visible)
                    {
                        row.PayCheckBox.IsChecked = visible;
                    }
                }
            }
            // Recounts 200 ms later from a pool thread; CountSelected sends every UI access
            // through the Dispatcher, so it can start off the UI thread.
            Task.Run(() =>
            {
                Thread.Sleep(200);
                CountSelected();
            });
        }

        private void ChkUnChk_Unchecked(object sender, RoutedEventArgs e)
        {
            ChkUncheck();
        }

        /// <summary>
        /// Totals the hours, not the amounts, of every visible, ticked PayRollRow in every
        /// RollFlowRow and writes the sum to STotal with two decimals; each step is awaited on the
        /// Dispatcher, so it can run from any thread.
        /// </summary>
        private async void CountSelected()
        {
            double summ = 0;
            int c1 = 0;
            try
            {
                await this.Dispatcher.BeginInvoke(new Action(() => {
                    // The count is taken once; rows added or removed during the walk are caught by
                    // the per-step try blocks rather than recounted.
                    c1 = DTable.Children.Count;
                }));

                for (int i = 0; i < c1; i++)
                {
                    int c2 = 0;
                    await this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            if (DTable.Children[i] is RollFlowRow)
                            {
                                // SetEffecianty(0) is called on every row during each recount.
                                c2 = ((RollFlowRow)DTable.Children[i]).RTable.Children.Count;
                                ((RollFlowRow)DTable.Children[i]).SetEffecianty(0);
                            }
                        }
                        catch { }
                    }));

                    if (c2 > 0)
                    {
                        for (int j = 0; j < c2; j++)
                        {
                            await this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    if (((RollFlowRow)DTable.Children[i]).RTable.Children[j] is PayRollRow)
                                    {
                                        PayRollRow r = (PayRollRow)((RollFlowRow)DTable.Children[i]).RTable.Children[j];
                                        if (r.Visibility == Visibility.Visible)
                                        {
                                            if (r.PayCheckBox.IsChecked.HasValue)
                                            {
                                                if (r.PayCheckBox.IsChecked.Value)
                                                {
                                                    // summ is captured by the lambdas and only updated
                                                    // on the UI thread, one awaited step at a time, so
                                                    // the additions do not overlap.
                                                    summ += r.item.hours;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch { }
                            }));
                        }
                    }

                }

                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    STotal.Text = summ.ToString("F2");
                }));
            }
            catch { }
        }

        /// <summary>
        /// Collects the item of every visible, ticked PayRollRow, builds a confirmation text with
        /// total hours and amount, and reloads with noLoad after the payment window returns OK.
        /// </summary>
        private async void PaySel_Click(object sender, RoutedEventArgs e)
        {
            string roses = "";
            double amnt_pay = 0;
            double hour_pay = 0;
            SetLoader(1);
            List<PayRollItem> selected = new List<PayRollItem>();
            foreach (Object obj in DTable.Children)
            {
                if (obj is RollFlowRow)
                {
                    foreach (Object obj2 in ((RollFlowRow)obj).RTable.Children)
                    {
                        if (obj2 is PayRollRow)
                        {
                            PayRollRow row = (PayRollRow)obj2;
                            if (row.Visibility == Visibility.Visible)
                            {
                                if (row.PayCheckBox.IsChecked.HasValue)
                                {
                                    if (row.PayCheckBox.IsChecked.Value && row.item != null)
                                    {
                                        selected.Add(row.item);
                                        roses += "RO: " + row.Ro.Text + "      " + row.Car.Text + " " + row.UserList.Text + " " + row.LaborType.Text + "\n";
                                        // The amount is rate times hours per line; lines of 3 h at
                                        // 20 and 1.5 h at 30 give 4.50h - $105.00 in the message.
                                        amnt_pay += row.item.rate * row.item.hours;
                                        hour_pay += row.item.hours;  
                                    }
                                }
                            }
                        }
                    }
                }
            }

            string mes = "Are you sure want to pay this payrolls on " + hour_pay.ToString("F2") + "h - $" + amnt_pay.ToString("F2") + " ?: \n" + roses;
            PaySelectedWindow A = new PaySelectedWindow(selected, mes);
            DialogResult d = A.ShowDialogRes();
            if (d == DialogResult.OK)
            {
                // The reload status comes from the selected item's tag, while the other reload
                // paths use PayStatus.SelectedIndex.
                int status = ControlHelper.GetIntTag(PayStatus.SelectedItem);
                Load(status, true);
                
            }
            SetLoader(0);
        }

        /// <summary>
        /// Sends the per-user list from GetListPAyReport together with insurance values from
        /// DataReader to the report window.
        /// </summary>
        private async void SendReport_Click(object sender, RoutedEventArgs e)
        {
            Dictionary<int, List<PayRollItem>> res = GetListPAyReport();
            Dictionary<int, double> insurance = await DataReader.GetUsersInsurance(1);
            SendReportWindow sr = new SendReportWindow(res, insurance);
            sr.Show();
        }

        /// <summary>
        /// Per visible row with a positive user_id, keeps lines whose status passes both the row's
        /// filter and 2, 3 or 4 and whose type is 0 or 1, so recurring type 4 lines are left out;
        /// under the unpaid filter only status 3 lines pass, and a user may map to an empty list.
        /// </summary>
        private Dictionary<int, List<PayRollItem>> GetListPAyReport()
        {
            int[] ok_status = new int[] { 2, 3, 4 };
            Dictionary<int, List<PayRollItem>> res = new Dictionary<int, List<PayRollItem>>();
            try
            {
                foreach (Object obj in DTable.Children)
                {
                    if (obj is RollFlowRow)
                    {
                        RollFlowRow row = (RollFlowRow)obj;
                        if (row.Visibility == Visibility.Visible)
                        {
                            if (row.user_id > 0)
                            {
                                if (!res.ContainsKey(row.user_id))
                                {
                                    res.Add(row.user_id, new List<PayRollItem>());
                                }
                                foreach (PayRollItem item in row.env_roll)
                                {
                                    if (row.filter.Contains(item.status) && ok_status.Contains(item.status) && item.type <= 1)
                                    {
                                        res[row.user_id].Add(item);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch { }
            return res;
        }

        private void Filter_TextChanged(object sender, TextChangedEventArgs e)
        {
            FilterRows(Filter.Text);
        }

        /// <summary>
        /// Shows a line when the search text is empty or found, case-insensitively and trimmed, in
        /// its Car or Ro text, and hides it otherwise; lines whose status fails the row's filter
        /// are not touched, and a row stays visible only if at least one line matched.
        /// </summary>
        private void FilterRows(string t)
        {
            foreach (Object obj in DTable.Children)
            {
                if (obj is RollFlowRow)
                {
                    RollFlowRow row = (RollFlowRow)obj;
                    Boolean somerow = false;
                    foreach (Object obj2 in row.RTable.Children)
                    {
                        if (obj2 is PayRollRow)
                        {
                            PayRollRow prow = (PayRollRow)obj2;
                            
                            if (prow.item != null && row.filter.Contains(prow.item.status))
                            {
                                if (string.IsNullOrEmpty(t))
                                {
                                    prow.Visibility = Visibility.Visible;
                                    somerow = somerow ? somerow : true;
                                }
                                else if (prow.Car.Text.ToUpper().Trim().Contains(t.ToUpper().Trim()) || prow.Ro.Text.ToUpper().Trim().Contains(t.ToUpper().Trim()))
                                {
                                    prow.Visibility = Visibility.Visible;
                                    somerow = somerow ? somerow : true;
                                }
                                else
                                {
                                    prow.Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                    }
                    row.Visibility = somerow ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Toggles the negative-lines table between shown and collapsed.
        /// </summary>
        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (DNTable.Visibility == Visibility.Visible)
            {
                DNTable.Visibility = Visibility.Collapsed;
            }
            else
            {
                DNTable.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Any press inside the table schedules a recount of ticked hours 200 ms later.
        /// </summary>
        private void DTable_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Task.Run(() =>
            {
                Thread.Sleep(200);
                CountSelected();
            });
        }

        private void PexList_Click(object sender, RoutedEventArgs e)
        {
            IxroVio.Forms.CaseControls.MiniForms.PEXListWindow A = new Forms.CaseControls.MiniForms.PEXListWindow();
            A.ShowDialog();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_event != null)
            {
                _event.RiseAction -= RiseEvent;
                _event = null;
            }
        }

        private void StackPanel_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Delta is positive when the wheel turns away from the user, so subtracting it scrolls
            // up, one pixel per unit of Delta.
            mScroll.ScrollToVerticalOffset(mScroll.VerticalOffset - e.Delta);
        }

        private void Load_Click(object sender, RoutedEventArgs e)
        {
            Load(PayStatus.SelectedIndex);
        }

        /// <summary>
        /// The window receives the same per-user list the report uses and is shown before LoadData
        /// is called.
        /// </summary>
        private void ProcessPayroll_Click(object sender, RoutedEventArgs e)
        {
            ProcessUserPayrollsWindow p = new ProcessUserPayrollsWindow(GetListPAyReport());
            p.Show();
            p.LoadData();
        }

        private void ReportsBtn_Click(object sender, RoutedEventArgs e)
        {
            PayRollReportsSentWindow A = new PayRollReportsSentWindow();
            A.Show();
        }
    }
}
