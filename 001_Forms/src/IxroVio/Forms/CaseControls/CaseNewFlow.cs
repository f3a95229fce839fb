/*
 * Drives one case view whose tabs are separate panels, and SetPads is the switch that hides them
 * all and shows the chosen one. Before switching, SetPads marks the closed, total-loss and paid
 * states from env. Some tabs load their data only when shown, such as the report, payment and
 * parts-trader tabs. Most other handlers show or hide rows already in a panel's Children. Button
 * handlers change case flags in the DefaultData.Instance cache and then through DataReader, or
 * open modal windows bound to env or env_data. The env, env_data, add_info and MAINg fields are
 * shared by all handlers and are cleared when the control unloads.
 */
using IxroVio.Data;
using IxroVio.Data.PartsTrader;
using IxroVio.Data.Reports;
using IxroVio.EvenManager;
using IxroVio.Helpers;
using DocumentFormat.OpenXml.InkML;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.CaseControls.PartsTrader;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Controls.mForms;
using IxroVio.Forms.Statistic.miniForms;
using IxroVio.Forms.WHouse.Items;
using IxroVio.Forms.WHouse.miniForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Control = System.Windows.Forms.Control;

namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// Логика взаимодействия для CaseNewFlow.xaml
    /// </summary>
    public partial class CaseNewFlow : ContentControl
    {

        /// <summary>
        /// Hides all nine tab panels first, so exactly one is visible afterwards, then shows the
        /// one for t and records it in the static CaseDetailWindow.lowerLine. Values 9, 11 to 13
        /// and anything unlisted fall to the details panel like t = 1. The closed, paid and
        /// total-loss labels are only ever switched on here, never off, so a later call does not
        /// undo an earlier mark.
        /// </summary>
        public void SetPads(int t = 0)
        {
            this.CaseDetTable.Visibility = Visibility.Hidden;
            this.CasePartTable.Visibility = Visibility.Hidden;
            this.InvoiceTable.Visibility = Visibility.Hidden;
            this.PayRollTAble.Visibility = Visibility.Hidden;
            this.CasePartSchTable.Visibility = Visibility.Hidden;
            this.CasePartEstTable.Visibility = Visibility.Hidden;
            this.Reporttable.Visibility = Visibility.Hidden;
            this.PaymentsTable.Visibility = Visibility.Hidden;
            this.PartsTraderGrid.Visibility = Visibility.Hidden;

            // A case-closed date is optional: without it the label stays visible but keeps its
            // existing text.
            if (env != null)
            {
                if (env.IsClosed())
                {

                    cm.SetOpenBtn(true);
                    this.ClosedLbl.Visibility = Visibility.Visible;
                    DateTime dt;
                    if (env.GetDateTimeParam("case_closed_date", out dt))
                    {
                        this.ClosedLbl.Content = "CLOSED " + dt.ToString("MM/dd/yyyy");
                    }
                }
                bool o;
                // TTLLOsslbl is left as it was when the total_loss parameter cannot be read.
                if (env.GetBoolParam("total_loss", out o))
                {
                    TTLLOsslbl.Visibility = o ? Visibility.Visible : Visibility.Collapsed;
                }

            }
            if (env != null)
            {
                if (env.IsPaid())
                {

                    this.PaidLbl.Visibility = Visibility.Visible;
                    SetUnPaidBtn.Visibility = Visibility.Visible;

                }

            }

            switch (t)
            {
                case 1:
                    CaseDetailWindow.lowerLine = 1;
                    this.CaseDetTable.Visibility = Visibility.Visible;
                    break;
                case 2:
                    CaseDetailWindow.lowerLine = 2;
                    this.CasePartTable.Visibility = Visibility.Visible;
                    break;
                case 3:
                    CaseDetailWindow.lowerLine = 3;
                    this.InvoiceTable.Visibility = Visibility.Visible;
                    break;
                case 4:
                    CaseDetailWindow.lowerLine = 4;

                    this.PayRollTAble.Visibility = Visibility.Visible;
                    break;
                case 5:
                    CaseDetailWindow.lowerLine = 5;

                    this.CasePartEstTable.Visibility = Visibility.Visible;
                    break;
                case 6:
                    CaseDetailWindow.lowerLine = 6;
                    this.CasePartSchTable.Visibility = Visibility.Visible;
                    break;
                case 7:
                    CaseDetailWindow.lowerLine = 7;
                    this.Reporttable.Visibility = Visibility.Visible;

                    SetReportGrid();
                    break;
                case 8:
                    CaseDetailWindow.lowerLine = 8;
                    this.PaymentsTable.Visibility = Visibility.Visible;
                    SetPayments();
                    break;
                case 10:
                    CaseDetailWindow.lowerLine = 10;
                    this.PartsTraderGrid.Visibility = Visibility.Visible;
                    SetPTLines();
                    break;
                // Shows the same details panel as t = 1, so lowerLine stays 1, and then narrows
                // its rows to the zero-labor ones.
                case 14:
                    CaseDetailWindow.lowerLine = 1;
                    this.CaseDetTable.Visibility = Visibility.Visible;
                    FiltezeroLaborExc();
                    break;
                    
                default:
                    CaseDetailWindow.lowerLine = 1;
                    this.CaseDetTable.Visibility = Visibility.Visible;
                    break;
            }



        }

        /// <summary>
        /// Keeps visible only the detail rows whose AddZeroLException marker is visible, and writes
        /// a caption into Filter.Text. Hidden rather than Collapsed is used, so the hidden rows
        /// still take up space in STackTAble.
        /// </summary>
        private void FiltezeroLaborExc()
        {


          

            Filter.Text = "ZERO LABOR LINES";
          
            foreach (var r in STackTAble.Children)
            {
                if (r is CaseFlowDetRow)
                {
                    var rt = (CaseFlowDetRow)r;
                    if (rt.AddZeroLException.Visibility == System.Windows.Visibility.Visible)
                    {
                        rt.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        rt.Visibility = System.Windows.Visibility.Hidden;
                    }

                }
            }
        }

        /// <summary>
        /// Rebuilds the payment rows from env_data.payments and sums what has been received, net of
        /// fees. Example: rows showing 100 and 50 with fees 5 and 0 give amount 145. With
        /// GetCor(false) = 300, GetManualLine() = 20 and GetAddServTotal() = 10, the labels read
        /// "Total: 145 Additional: 30.00" and "Left: 185.00". Any exception ends the method
        /// silently, which leaves the list as far as it was built.
        /// </summary>
        public void SetPayments()
        {
            double amount = 0, payed = 0;
            try
            {

                this.PaymentsList.Children.Clear();
                int i = 0;
                foreach (EstCasePayment p in env_data.payments)
                {

                    string color = "#979797";

                    // The counter is checked before it is incremented, so the first row gets
                    // "#7F7F7F" and the rows alternate from there.
                    if (i % 2 == 0)
                    {
                        color = "#7F7F7F";
                    }

                    var pr = new EstCasePaymentRow(p);
                    pr.Background = color.ToBrush();

                    PaymentsList.Children.Add(pr);


                    i++;

                    try
                    {
                        // The amount is read back from the row's displayed label rather than from
                        // p, so it counts whatever EstCasePaymentRow chose to show.
                        payed = Convert.ToDouble(pr.Amnt.Content);
                    }
                    catch
                    {


                    }
                    amount += payed - p.fee_amnt;
                }
                var am = env.GetAddServTotal();


                lb_total.Content = "Total: " + amount.ToString() + " Additional: " + (env.GetManualLine() + am).ToString("F2");
                lb_left.Content = "Left: " + (Convert.ToDouble(env.GetCor(false) + env.GetManualLine()+am) - amount).ToString("F2");

                
            }
            catch
            {


            }

        }
        /// <summary>
        /// Loads report items for this envelope and fills the summary fields and line rows only
        /// when 1 or 2 items come back. The summary uses only li[0], while all items feed the line
        /// rows through ReportHelper.GetReportLines. SetLoader(1) and SetLoader(0) bracket the
        /// await, and exceptions are swallowed, so the loader is still turned off after a failure.
        /// </summary>
        private async void SetReportGrid()
        {
            this.ReportList.Children.Clear();
            SetLoader(1);
            try
            {
                var li = await DataReader.GetReportItems(0, DateTime.Now, DateTime.Now, env.Envelope_id);
                if (li.Count > 0 && li.Count < 3)
                {
                    CaseReportItem ll = li[0];
                    var dl = ReportHelper.GetReportLines(li);
                    decimal sls = ll.GetSales();
                    decimal cst = ll.GetCosts();
                    double hrs = ll.GetHours();
                    double ahrs = ll.GetActHours();

                    RepEstName.Text = ll.GetEstimatorName();
                    RepSales.Text = sls.ToString("F2");
                    RepCost.Text = cst.ToString("F2");
                    RepHours.Text = hrs.ToString("F2");
                    RepActHours.Text = ahrs.ToString("F2");
                    // Equal actual and estimated hours change neither background, so the field
                    // keeps whatever brush it had before.
                    if (ahrs > hrs)
                    {
                        RepActHours.Background = "#FFCB0909".ToBrush();
                    }
                    if (ahrs < hrs)
                    {
                        RepActHours.Background = "#FF041EC5".ToBrush();
                    }
                    var gpamnt = sls - cst;
                    if (cst > sls)
                    {
                        RepCost.Background = "#FFCB0909".ToBrush();
                    }
                    if (cst < sls)
                    {
                        RepCost.Background = "#FF041EC5".ToBrush();
                    }
                    RepGPAmnt.Text = gpamnt.ToString("F2");

                    bool est_paid, case_closed;
                    ll.GetBoolParam("estimate_paid", out est_paid);
                    ll.GetBoolParam("case_closed", out case_closed);

                    // Gross-profit percent is profit over sales. For example, sales 200 and cost
                    // 150 give gpamnt 50 and "25.00%". Zero or negative sales show "0%" and avoid
                    // a division.
                    RepGPPrec.Text = sls > 0 ? (gpamnt / sls * 100).ToString("F2") + "%" : "0%";

                    double amn = 0;

                    // Actual profit is money received, summed from env_data.payments amnt, minus
                    // cost. It is not taken from the report item.
                    foreach (EstCasePayment pr in env_data.payments)
                    {
                        amn += pr.amnt;
                    }

                    double cstd = 0, gpd = 0, gpactd=0;

                    double.TryParse(cst.ToString(), out cstd);
                    double.TryParse(gpamnt.ToString(), out gpd);

                    gpactd = amn - cstd;

                    RepGPPrecActual.Text = gpactd.ToString();

                // The second test runs after the first and can overwrite its brush. When gpactd is
                // negative but still at or above gpd, the second brush is what shows. For example,
                // received 180 against cost 150 gives 30, which is below gpd 50 and not negative,
                // so the background is left unchanged.
                if (gpactd >= gpd)
                {
                   
                        RepGPPrecActual.Background = "#FF041EC5".ToBrush();
                    
                }
                    if (gpactd < 0)
                    {
                       
                            RepGPPrecActual.Background = "#FFCB0909".ToBrush();
                        
                    }




                    foreach (var xx in dl)
                    {

                        foreach (var v in xx.Values)
                        {
                            var row = new CasesReporRow(v);
                            this.ReportList.Children.Add(row);
                        }
                    }

                }
            }
            catch
            {


            }
            SetLoader(0);
        }

        /// <summary>
        /// Lists parts-trader procurement items for the folder id stored in the pt_folder_id case
        /// parameter. Shading alternates by the current child count, counted before each add. Any
        /// exception stops filling silently, and the loader is cleared in both cases.
        /// </summary>
        private async void SetPTLines()
        {
            SetLoader(1);
            PatrsTraderRows.Children.Clear();
            try
            {
                env.GetParam("pt_folder_id", out string pt_id);
                var vi = await DataReader.GetPartsTraderInfoItems(pt_id);
                foreach(ProcurementInfo p in vi)
                {
                    var row = new PartsTraderItemRow(p);

                    string color = "#979797";

                    if (PatrsTraderRows.Children.Count % 2 == 0)
                    {
                        color = "#7F7F7F";
                    }
                    row.Background = color.ToBrush();


                    PatrsTraderRows.Children.Add(row);
                }
            }
            catch
            {


            }
            SetLoader(0);
        }




        /// <summary>
        /// Maps the clicked label's Name to a three-letter code passed to AddPayRollItemWindow. For
        /// example, "LafPT" gives "LAF". A label with an empty name or an unlisted name gets "LAU".
        /// </summary>
        private void LabPT_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Label)
            {
                try
                {
                    var t = "LAU";


                    switch (string.IsNullOrEmpty(((Label)sender).Name) ? "LAU" : ((Label)sender).Name)
                    {
                        case "LabPT":
                            t = "LAB";
                            break;
                        case "LarPT":
                            t = "LAR";
                            break;
                        case "LamPT":
                            t = "LAM";
                            break;
                        case "LafPT":
                            t = "LAF";
                            break;
                        case "LagPT":
                            t = "LAG";
                            break;
                        case "LadPT":
                            t = "LAD";
                            break;
                        case "LaePT":
                            t = "LAE";
                            break;
                        case "LaiPT":
                            t = "LAI";
                            break;
                        case "LasPT":
                            t = "LAS";
                            break;
                        case "La1PT":
                            t = "LA1";
                            break;
                        case "La2PT":
                            t = "LA2";
                            break;
                        case "La3PT":
                            t = "LA3";
                            break;
                        default:
                            t = "LAU";
                            break;
                    }

                    AddPayRollItemWindow ap = new AddPayRollItemWindow(env, t);
                    ap.ShowDialog();
                }
                catch
                {

                }
            }
        }

        private void PartsSchBtn_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Drops the references to case data when the control leaves the visual tree. Handlers that
        /// run afterwards see env as null; SetPads, SetEstSystem and SetCloseBtn_Click test for
        /// that.
        /// </summary>
        private void ContentControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                env = null;
                add_info = null;

                env_data = null;

                MAINg = null;
            }
            catch
            {


            }
          
        }

        private void Phone_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBox)
            {
                // The value copied is the box's Tag, not its Text, so the Tag must be set on any
                // TextBox wired to this handler.
                string val = ((TextBox)sender).Tag.ToString();
                Clipboard.SetText(val);
                WFEventManager.Event(this, Events.ShowErrorBaloon, val + " copied to clipboard");
            }
        }

        /// <summary>
        /// Runs only after confirmation. It writes estimate_paid to the local cache before awaiting
        /// the server write, so the view reads the new value at once. Only the button is hidden;
        /// PaidLbl is shown the next time SetPads runs.
        /// </summary>
        private async void SetPaidBtn_Click(object sender, RoutedEventArgs e)
        {

            if (WMessageBox.Show("Are you sure want to set payment this RO?") == DialogResult.OK)
            {
                var ederan = env_data.env_id;
                this.SetPaidBtn.Visibility = Visibility.Hidden;
                DefaultData.Instance.SetCaseParam(ederan, "estimate_paid", "true");               
                await DataReader.SetCaseParam(ederan, "estimate_paid", "true");
            }
        }

        /// <summary>
        /// A case that is already closed returns before any prompt. The closing itself, with its
        /// date, happens in CloseRODateWindow for env_data.env_id.
        /// </summary>
        private void SetCloseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (env != null)
            {
                if (env.IsClosed())
                {
                    return;

                }


            }
            if (WMessageBox.Show("Are you sure want to close RO?") == DialogResult.OK)
            {

                CloseRODateWindow cw = new CloseRODateWindow(env_data.env_id, false);

                cw.ShowDialog();
                this.ClosedLbl.Visibility = Visibility.Visible;
                this.SetPaidBtn.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Reverses a close by updating the open button, the label, the cached case_closed flag and
        /// then the server value, in that order.
        /// </summary>
        private async void OpenCase()
        {
            cm.SetOpenBtn(false);
            this.ClosedLbl.Visibility = Visibility.Hidden;



            DefaultData.Instance.SetCaseParam(env.Envelope_id, "case_closed", "false");
            await DataReader.SetCaseParam(env.Envelope_id, "case_closed", "false");
        }

        /// <summary>
        /// Each filter combo stores its selection in a field and re-runs SortFilter with the
        /// current text, so all active filters are applied together. fUid carries the assignee
        /// chosen earlier.
        /// </summary>
        private void OperFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            fOP = OperFilter.SelectedItem.GetStringTag();

            SortFilter(Filter.Text, fUid);


        }

        private void LaborFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            fLAB = LaborFilter.SelectedItem.GetStringTag();
            SortFilter(Filter.Text, fUid);


        }

        /// <summary>
        /// Mirrors SetPaidBtn_Click the other way round. The server call here is started without
        /// await, so the handler returns before it finishes and any failure does not reach this
        /// code.
        /// </summary>
        private void SetUnPaidBtn_Click(object sender, RoutedEventArgs e)
        {

            if (WMessageBox.Show("Are you sure want delete payment from this RO?") == DialogResult.OK)
            {
                var ederan = env_data.env_id;
                this.PaidLbl.Visibility = Visibility.Hidden;

                this.SetPaidBtn.Visibility = Visibility.Visible;
                SetUnPaidBtn.Visibility = Visibility.Hidden;


                DefaultData.Instance.SetCaseParam(ederan, "estimate_paid", "false");                
                DataReader.SetCaseParam(ederan, "estimate_paid", "false");
            }
        }

        /// <summary>
        /// Reloads the details from the cache, then awaits AddAutoPayRoll queued on the dispatcher,
        /// so the loader is cleared only after the payroll rows have been rebuilt.
        /// </summary>
        private async void RefreshPayrolls_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);
            env.det_list = DefaultData.Instance.GetDetails(env.Envelope_id);

            await this.Dispatcher.BeginInvoke(new Action(() => { AddAutoPayRoll(env.det_list); }));
            SetLoader(0);

        }

        /// <summary>
        /// A drag source puts a ColItem under the DataFormats.Locale key. If that item carries a
        /// case, its data is offered for copying into this case through CopyCaseData, with source
        /// first and target second. Drops of anything else, and exceptions, are ignored.
        /// </summary>
        private void CaseInfo_Drop(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetData(System.Windows.DataFormats.Locale) is ColItem)
                {
                    ColItem ci = (ColItem)e.Data.GetData(System.Windows.DataFormats.Locale);
                    if (ci.env != null)
                    {
                        CopyCaseData copyCase = new CopyCaseData(ci.env.Envelope_id, env.Envelope_id);
                        copyCase.ShowDialog();

                    }
                }

            }
            catch
            {


            }
        }

        /// <summary>
        /// Selection events raised while the control is still loading are ignored until xLoaded is
        /// set. SortFilter is then given assignee 0 rather than fUid.
        /// </summary>
        private void AssgnFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!xLoaded)
            {
                return;
            }

            SortFilter(Filter.Text, 0);

        }

        private void RefRepButton_Click(object sender, RoutedEventArgs e)
        {
            SetReportGrid();
        }

        /// <summary>
        /// Gathers only the checked rows of the scheduled type from PartSchList. The date dialog
        /// opens only when at least one part was collected.
        /// </summary>
        private void SchedDateToVendor_Click(object sender, RoutedEventArgs e)
        {

            List<WHPart> ps = new List<WHPart>();
            foreach (var r in this.PartSchList.Children)
            {
                if (r is CaseFlowPartRow)
                {
                    var pr = (CaseFlowPartRow)r;
                    if (pr.RowType == CasePartRowType.ScheduledRow)
                    {
                        if (pr.isChecketd)
                        {
                            ps.Add(pr.scp);
                        }

                    }
                }
            }
            if (ps.Count > 0)
            {
                SetEstRecievePartDate sdc = new SetEstRecievePartDate(ps);
                sdc.ShowDialog();


            }
        }



        /// <summary>
        /// Marks every detail row for processing and re-runs SetTotalsBTEst after each row, not
        /// once at the end.
        /// </summary>
        private void ProcessExc_Click(object sender, RoutedEventArgs e)
        {
            if (WMessageBox.Show(StringVars.SURE_PROCESS_EXCEPTIONS) == DialogResult.OK)
            {
                foreach (var r in this.STackTAble.Children)
                {
                    if (r is CaseFlowDetRow)
                    {
                        var cfdr = (CaseFlowDetRow)r;
                        cfdr.isAddPex = true;
                        cfdr.CheckPex();
                        SetTotalsBTEst();
                    }
                }
            }
        }

        /// <summary>
        /// The label is updated only when the window changed the system code. The comparison is
        /// case-sensitive, while the switch trims and upper-cases it, so "m" and "M" map to the
        /// same display name.
        /// </summary>
        private void SetEstSystem(object sender, RoutedEventArgs e)
        {
            if (env == null)
            {
                return;
            }

            string startParam = env.EstSystem;
            SetEstSystemWindow sw = new SetEstSystemWindow(env);
            sw.ShowDialog();
            if (startParam != sw.est_sys)
            {
                switch (sw.est_sys.ToUpper().Trim())
                {
                    case "M":
                        LBL_ESTSYS.Text = "Mitchell";
                        break;
                    case "A":
                        LBL_ESTSYS.Text = "Audatex";
                        break;
                    case "C":
                        LBL_ESTSYS.Text = "CCC";
                        break;
                    default:
                        LBL_ESTSYS.Text = "Unknown";
                        break;
                }

            }
        }

        /// <summary>
        /// Applies each part row's own CheckFilter to the text. Collapsed is used, so filtered rows
        /// give up their space. The clear cross is shown only while the text is non-empty.
        /// </summary>
        private void FilterParts_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.crstPart.Visibility = string.IsNullOrEmpty(FilterParts.Text) ? Visibility.Collapsed : Visibility.Visible;
            foreach (var r in this.PartEstList.Children)
            {

                if (r is CaseFlowPartRow)
                {
                    if (((CaseFlowPartRow)r).CheckFilter(FilterParts.Text))
                    {
                        ((CaseFlowPartRow)r).Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ((CaseFlowPartRow)r).Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the offered-services list from a JSON array stored in the customer_off_serv_list
        /// parameter, each element read through its "name" and "price" keys. d adds tax plus price
        /// for each row; for example, price "10" with tax 0.80 adds 10.80. The price field is added
        /// to, not reset, before lb_totalCAD is written. A parse failure or a bad element ends the
        /// loop silently, and the grid stays collapsed if it was not reached.
        /// </summary>
        private void SetOfferItemsList()
        {
            this.ServicesListGrid.Visibility = Visibility.Collapsed;

            if (env == null)
            {
                return;
            }
            double d = 0;

            if (env.GetParam("customer_off_serv_list", out string o_list))
            {
                try
                {
                    Newtonsoft.Json.Linq.JToken j = Newtonsoft.Json.Linq.JToken.Parse(o_list);
                    this.ServicesList.Children.Clear();
                    foreach (var o in j)
                    {
                        string color = "#979797";

                        if (ServicesList.Children.Count % 2 == 0)
                        {
                            color = "#7F7F7F";
                        }
                        OfferItemRow row = new OfferItemRow();
                        row.mBorder.Background = color.ToBrush();
                        row.Desc.Text = JSONHelper.GetString(o["name"]);

                        string cost = JSONHelper.GetString(o["price"]);

                        row.Price.Text = cost + "$";
                        double tax = SessionInfo.Instance.GetCompanyTax(cost);
                        row.Tax.Text = "Tax: $" + tax.ToString("F2");

                        d += tax;
                        price += tax;

                        ServicesList.Children.Add(row);
                        price += Convert.ToDouble(cost);

                        lb_totalCAD.Content = "Total: $" + price.ToString();

                        d += JSONHelper.GetDouble(o["price"]);
                    }
                    LBL_ADDSERV.Content = "$" + d.ToString("F2");
                    this.ServicesListGrid.Visibility = ServicesList.Children.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                }
                catch
                {


                }
            }
            lb_totalCAD.Content = "Total: $" + price.ToString();
        }

        private void crstPart_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Setting Text raises FilterParts_TextChanged, which makes every part row visible
            // again.
            this.FilterParts.Text = "";
            this.crstPart.Visibility = string.IsNullOrEmpty(FilterParts.Text) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void pmntExcelBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Adding is blocked once the case is paid. The payment list is refreshed through the
        /// dispatcher after the dialog closes.
        /// </summary>
        private void AddPaymentBtn_Click(object sender, RoutedEventArgs e)
        {
            if (env != null)
            {
                if (env.IsPaid())
                {

                    return;

                }

            }
            AddCustomPayment ap = new AddCustomPayment(env);
            ap.ShowDialog();
            this.Dispatcher.BeginInvoke(new Action(() => { SetPayments(); }));
        }

        /// <summary>
        /// "All" makes every invoice row visible; any other label text filters the rows by status.
        /// </summary>
        private void StatusFiltInv_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (StatusFiltInv.SelectedItem is Label)
            {
                Label xx = (Label)StatusFiltInv.SelectedItem;
                if (xx.Content.ToString() == "All")
                {
                    SetTotalInvoiceAll();
                }
                else
                {
                    SortFilterInvoiceStatus(xx.Content.ToString());
                }

            }

        }

        /// <summary>
        /// Combines the text box with the vendor combo. When both narrow the list,
        /// SortFilterInvoice runs first and SortFilterInvoiceAll second, and the second pass sets
        /// the final visibility of each row. Empty text first resets all rows, then reapplies the
        /// vendor filter.
        /// </summary>
        private void FilterInvoice_TextChanged(object sender, TextChangedEventArgs e)
        {
            string l = "";
            if (VendorFilter.SelectedItem is Label)
            {
                Label xxx = (Label)VendorFilter.SelectedItem;
                l = xxx.Content.ToString();
            }
            if (FilterInvoice.Text != "")
            {

                SortFilterInvoice(FilterInvoice.Text.ToString());

                if (l != "All")
                {
                    SortFilterInvoiceAll(l, FilterInvoice.Text);
                }
            }
            else
            {
                SetTotalInvoiceAll();
                if (l != "All")
                {
                    SortFilterInvoice1(l);
                }
            }
        }

        /// <summary>
        /// With "All" selected and text present, "All" itself is passed as the vendor name to
        /// SortFilterInvoiceAll.
        /// </summary>
        private void VendorFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (VendorFilter.SelectedItem is Label)
            {
                Label xx = (Label)VendorFilter.SelectedItem;
                if (xx.Content.ToString() != "All")
                {
                    SortFilterInvoice1(xx.Content.ToString());
                    if (FilterInvoice.Text != "")
                    {

                        SortFilterInvoice(FilterInvoice.Text.ToString());


                    }
                }
                else
                {
                    SetTotalInvoiceAll();
                    if (FilterInvoice.Text != "")
                    {

                        SortFilterInvoiceAll(xx.Content.ToString(), FilterInvoice.Text);
                    }
                }

            }

        }
        /// <summary>
        /// The invoice filters share one shape. Each row's own Check method decides, and a failing
        /// row is Hidden rather than Collapsed, so it keeps its place in the layout. Rows of other
        /// types in InvList are left untouched.
        /// </summary>
        private void SortFilterInvoice(string no)
        {
            if (InvList != null && InvList.Children != null)
            {
                foreach (var r in InvList.Children)
                {
                    if (r is WHInvoiceRow)
                    {
                        if (((WHInvoiceRow)r).CheckFilter(no))
                        {
                            ((WHInvoiceRow)r).Visibility = Visibility.Visible;
                        }
                        else
                        {
                            ((WHInvoiceRow)r).Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
        }
        private void SetTotalInvoiceAll()
        {
            if (InvList != null && InvList.Children != null)
            {
                foreach (var r in InvList.Children)
                {
                    if (r is WHInvoiceRow)
                    {
                        ((WHInvoiceRow)r).Visibility = Visibility.Visible;

                    }
                }
            }
        }
        private void SortFilterInvoiceAll(string name, string no)
        {
            if (InvList != null && InvList.Children != null)
            {
                foreach (var r in InvList.Children)
                {
                    if (r is WHInvoiceRow)
                    {
                        if (((WHInvoiceRow)r).CheckFilterAll(name, no))
                        {
                            ((WHInvoiceRow)r).Visibility = Visibility.Visible;
                        }
                        else
                        {
                            ((WHInvoiceRow)r).Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
        }
        private void SortFilterInvoice1(string name)
        {
            if (InvList != null && InvList.Children != null)
            {
                foreach (var r in InvList.Children)
                {
                    if (r is WHInvoiceRow)
                    {
                        if (((WHInvoiceRow)r).CheckFilter1(name))
                        {
                            ((WHInvoiceRow)r).Visibility = Visibility.Visible;
                        }
                        else
                        {
                            ((WHInvoiceRow)r).Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
        }

        private void ContentControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void ContentControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        private void SortFilterInvoiceVen(int no)
        {
            if (InvList != null && InvList.Children != null)
            {
                foreach (var r in InvList.Children)
                {
                    if (r is WHInvoiceRow)
                    {
                        if (((WHInvoiceRow)r).CheckFilterVen(no))
                        {
                            ((WHInvoiceRow)r).Visibility = Visibility.Visible;
                        }
                        else
                        {
                            ((WHInvoiceRow)r).Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
        }
        private void SortFilterInvoiceStatus(string no)
        {
            if (InvList != null && InvList.Children != null)
            {
                foreach (var r in InvList.Children)
                {
                    if (r is WHInvoiceRow)
                    {
                        if (((WHInvoiceRow)r).CheckFilterStatus(no))
                        {
                            ((WHInvoiceRow)r).Visibility = Visibility.Visible;
                        }
                        else
                        {
                            ((WHInvoiceRow)r).Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The vendor id comes from the selected label's Tag. A tag that does not parse as an int
        /// leaves the invoice rows as they are.
        /// </summary>
        private void VendorsCmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (VendorsCmb.SelectedItem is Label)
            {

                if (int.TryParse(((Label)VendorsCmb.SelectedItem).Tag.ToString(), out int uid))
                {
                    SortFilterInvoiceVen(uid);
                }


            }
        }
    }
}
