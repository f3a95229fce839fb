/*
 * Builds the case screen's estimate-line views and the payroll and labor-hour totals that go with
 * them. SetDTABLE loads the envelope's detail lines and sorts them by line number. It adds one
 * striped detail row per line the current user may see, and one part row per distinct part
 * sequence. RefreshDet redraws detail rows from env_data.dlist in a simpler way. Both finish with
 * AddRuleLines, SetTotalsHeader and AddAutoPayRoll, which fills PayRollList and then calls
 * SetTotalsBTEst to total hours per user and labor type for the staff rows and top labels. Control
 * creation and updates go through awaited Dispatcher.BeginInvoke calls, so rows are added in loop
 * order on the dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using IxroVio.Data;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.CaseControls.NewCaseFlow;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.Items;
using IxroVio.Helpers;
using System.Threading.Tasks;
using Microsoft.Win32;
using IxroVio.Data.PAYROLL;

namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// Interaction logic for CaseNewFlow.xaml
    /// </summary>
    public partial class CaseNewFlow : ContentControl
    {
        #region Set DTABLE

        /// <summary>
        /// Pads and GenData are set up on the dispatcher before any line is read. Users with
        /// SHOW_CASE_TABS get SetPads() with no argument, and other users get SetPads(5).
        /// </summary>
        private async Task SetDTABLE()
        {
            decimal cpsumm = 0;

            await this.Dispatcher.BeginInvoke(new Action(()=> 
            {
                if (SessionInfo.Instance.CheckRoleAct(RoleActionsTypes.SHOW_CASE_TABS))
                {
                    SetPads();
                }
                else
                {
                    SetPads(5);
                }

                GenData();
            }));
      

            // When the envelope has no lines yet, they are fetched by envelope id and replace
            // env.det_list, so every later step in this method works on the fetched list.
            if (env.det_list.Count == 0)
            {
                env.det_list = DefaultData.Instance.GetDetails(env.Envelope_id);
            }
            int i = 1;

            // The list is sorted in place by line_number, which sets the order rows are added and
            // so their alternating stripes. SetWorkOrder also gets the sorted list.
            env.det_list.Sort((x,y)=>x.line_number.CompareTo(y.line_number));

            // Users without SHOW_CASE_TABS get only the work order view, with the pad buttons
            // collapsed. No detail, part, rule or payroll rows are built for them.
            if(!SessionInfo.Instance.CheckRoleAct(RoleActionsTypes.SHOW_CASE_TABS))
            {
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SetWorkOrder(env.det_list);
                    this.PadButtons.Visibility = Visibility.Collapsed;
                }));

                return;
            }


            // The status history is loaded once and shared by every part row through
            // SetTransfered.
            var h_stats = DefaultData.Instance.GetStatusHistory(env.Envelope_id);
            // aprts holds the unique_sequence values that already have a part row, so several
            // lines with the same sequence yield one part row. Its count also drives the part-row
            // stripe.
            var aprts = new List<int>();

            // parts_list is emptied and then refilled with exactly the details that get a part
            // row, so a rerun does not keep parts from an earlier pass.
            parts_list.Clear();

            string lFroz;
            // labor_frozen_assign holds labor types separated by ';'. Detail rows whose labor_type
            // is in that list are marked with SetAssgnFrozen(true).
            env.GetParam("labor_frozen_assign", out lFroz);
            LaborRateSettingItem rates;
            // rates can come back null, in which case rate below is 0 and the rate check is
            // skipped for every line.
            LaborRateSetting.INS.GetLaborRateItem(env.insurance_id, out rates);

            var frozenAssgn = lFroz.Split(';');


            foreach (var d in env.det_list)
            {
                if(d.who_pays == "C")
                {
                    cpsumm = cpsumm + d.act_price + d.labor_amount;
                }

                // Only lines accepted by CheckDetailForMe get rows. i counts only those lines, so
                // stripes alternate among the rows actually shown.
                if (CaseHelper.CheckDetailForMe(d, SessionInfo.Instance))
                {


                    // Odd shown rows get #979797 and even ones #7F7F7F. A line with line_ref 0
                    // overrides both; for example, the third shown row with line_ref 0 gets
                    // #FF5F5D5D.
                    string color = "#979797";
                    if (i % 2 == 0)
                    {
                        color = "#7F7F7F";
                    }
                    if (d.line_ref == 0)
                    {
                        color = "#FF5F5D5D";
                    }

                    // The expected rate for the line's labor type is compared with labor_amount /
                    // mod_db_hours. The non-zero guards avoid division by zero. Only an effective
                    // rate more than 0.1 below the expected rate is flagged: expected 60, amount
                    // 110 over 2 hours gives 55, and 60 - 55 = 5 > 0.1 flags it. An effective rate
                    // of 65 is not flagged.
                    bool rate_issue = false;
                    var rate = rates != null ? rates.GetRateDecimal(d.labor_type) : 0;
                    if(d.labor_amount != 0 && d.mod_db_hours != 0 && rate != 0)
                    {
                        var ratecalc = d.labor_amount / d.mod_db_hours;
                        if (rate - Math.Abs(ratecalc) > 0.1m)
                            rate_issue = true;
                    }

                    // The lambda captures this iteration's d, rate, rate_issue and color. Awaiting
                    // it before moving on keeps STackTAble in the sorted line order.
                    await this.Dispatcher.BeginInvoke(new Action(() =>
                    {

                        var row = new CaseFlowDetRow(d, prlist);
                        row.EstSystem = env.EstSystem;

                        if (rate_issue)
                        {
                            row.Lab.Background = "#FFFF0909".ToBrush();
                            // The message shows expected and effective rate, for example "Labor
                            // rate issue 60.00 > 55.00" for the case above.
                            row.LaborIssue.Content = $"Labor rate issue {rate:F2} > {d.labor_amount / d.mod_db_hours:F2}";
                        }

                        // The stripe is applied only when CaseFlowDetRow has not set its own
                        // background, so a row's own background wins over the stripe.
                        if (row.DTableRow.Background == null)
                            row.DTableRow.Background = color.ToBrush();

                        if (!string.IsNullOrEmpty(d.labor_type) && frozenAssgn.Contains(d.labor_type))
                            row.SetAssgnFrozen(true);

                        STackTAble.Children.Add(row);
                    }));

                    i++;

                    // A part row needs a part_type containing "PA" or operation OP13. It also
                    // needs a part type other than "PAE" and a non-zero quantity.
                    if (d.part_type.Contains("PA") || d.operation_type == "OP13")
                    {
                        if (d.part_type != "PAE" && d.qty != 0)
                        {
                            List<WHMaterialItem> sp;
                            // Similar warehouse items are looked up by oem_number and alt_num and
                            // passed to the part row's SetRecieve together with invlist.
                            DefaultData.Instance.GetSimilarWHPart(d.oem_number, out sp, d.alt_num);

                            if (!aprts.Contains(d.unique_sequence))
                            {
                                aprts.Add(d.unique_sequence);
                                parts_list.Add(d);
                                string colorp = "#979797";
                                // The part stripe uses the count after adding the part, so the
                                // first part gets #979797 and the second #7F7F7F.
                                if (aprts.Count % 2 == 0)
                                {
                                    colorp = "#7F7F7F";
                                }
                                await this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    var row = new CaseFlowPartRow(d);
                                    row.mBorder.Background = colorp.ToBrush();
                                    row.SetRecieve(invlist, sp, false);
                                    row.SetTransfered(h_stats);
                                    PartEstList.Children.Add(row);
                                }));
                            }
                        }
                    }

                }
            }


            // Rule lines are added only after all detail and part rows have been queued and
            // awaited.
            AddRuleLines();

            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetTotalsHeader();
            }));


            // CheckPMCoast runs before payroll is rebuilt. AddAutoPayRoll receives the full
            // det_list, not only the lines shown to this user.
            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                CheckPMCoast();
                AddAutoPayRoll(env.det_list);
            }));

        }



        /// <summary>
        /// Redraws detail rows from env_data.dlist using the same role gate, filter and striping as
        /// SetDTABLE. It has no rate check, frozen marking or part rows, and it always overwrites
        /// the row background. Rows are appended to STackTAble, which this method does not clear.
        /// </summary>
        private async Task RefreshDet()
        {
            int i = 1;

            env_data.dlist.Sort((x, y) => x.line_number.CompareTo(y.line_number));

            if (!SessionInfo.Instance.CheckRoleAct(RoleActionsTypes.SHOW_CASE_TABS))
            {
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SetWorkOrder(env_data.dlist);
                    this.PadButtons.Visibility = Visibility.Collapsed;
                }));

                return;
            }

            // h_stats and aprts are prepared here, but the loop below builds no part rows.
            var h_stats = DefaultData.Instance.GetStatusHistory(env.Envelope_id);
            var aprts = new List<int>();

            foreach (var d in env_data.dlist)
            {
                if (CaseHelper.CheckDetailForMe(d, SessionInfo.Instance))
                {
                    string color = "#979797";
                    if (i % 2 == 0)
                    {
                        color = "#7F7F7F";
                    }
                    if (d.line_ref == 0)
                    {
                        color = "#FF5F5D5D";
                    }

                    var cc = STackTAble.Children.Count;

                    await this.Dispatcher.BeginInvoke(new Action(() =>
                    {

                        CaseFlowDetRow row = new CaseFlowDetRow(d, prlist);
                        row.EstSystem = env.EstSystem;
                        row.DTableRow.Background = color.ToBrush();
                        STackTAble.Children.Add(row);
                    }));

                    i++;

                }
            }


            // As in SetDTABLE, rule lines, the totals header and payroll follow the detail rows,
            // in that order.
            AddRuleLines();
            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetTotalsHeader();
            }));

            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                AddAutoPayRoll(env.det_list);
            }));
        }


        /// <summary>
        /// For each detail row in STackTAble, it reloads the row's param list from details_params,
        /// matched on this envelope and the row's db_reference. It then reruns the assignment
        /// display with SetAssUser(false, -99) and the CheckPex(false) check. Children that are not
        /// detail rows, or rows without a detail, are skipped.
        /// </summary>
        private void CheckAssign()
        {
            foreach (var s in this.STackTAble.Children)
            {
                if (s is CaseFlowDetRow && ((CaseFlowDetRow)s).detail != null)
                {
                    ((CaseFlowDetRow)s).detail.param = DefaultData.Instance.details_params
                        .Where(i => i.envelope_id == env.Envelope_id && i.db_reference == ((CaseFlowDetRow)s).detail.db_reference).ToList();

                    ((CaseFlowDetRow)s).SetAssUser(false, -99);
                    ((CaseFlowDetRow)s).CheckPex(false);
                }
            }
        }


        /// <summary>
        /// Does the same param reload and SetAssUser call as CheckAssign, but queued on the
        /// dispatcher and without CheckPex. Any exception inside the loop is swallowed, so the
        /// remaining rows are skipped.
        /// </summary>
        private void CheckAssignRow(Object data)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        foreach (var s in this.STackTAble.Children)
                        {
                            if (s is CaseFlowDetRow && ((CaseFlowDetRow)s).detail != null)
                            {
                                ((CaseFlowDetRow)s).detail.param = DefaultData.Instance.details_params
                                    .Where(i => i.envelope_id == env.Envelope_id && i.db_reference == ((CaseFlowDetRow)s).detail.db_reference).ToList();

                                ((CaseFlowDetRow)s).SetAssUser(false, -99);
                            }
                        }
                    }
                    catch
                    {

                    }
                }));

        }


        /// <summary>
        /// Reruns CheckPex(false) and UpdateLayout on every detail row on the dispatcher, without
        /// reloading params.
        /// </summary>
        private void CheckPexRow(Object data)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var s in this.STackTAble.Children)
                {
                    if (s is CaseFlowDetRow)
                    {
                        ((CaseFlowDetRow)s).CheckPex(false);
                        ((CaseFlowDetRow)s).UpdateLayout();
                    }
                }
            }));
        }

        #endregion

        #region Payroll Perc
        /// <summary>
        /// Copies the role percentages stored under role_precent_3, _13 and _17 into the LAB, LAR
        /// and LAM boxes. When a parameter is missing, its box keeps its current text.
        /// </summary>
        private void SetPayRollPrecentage()
        {
            string b;
            if (env.GetParam("role_precent_3", out b))
            {
                this.LABPayPrecent.Text = b;
            }

            string c;
            if (env.GetParam("role_precent_13", out c))
            {
                this.LARPayPrecent.Text = c;
            }

            string d;
            if (env.GetParam("role_precent_17", out d))
            {
                this.LAMPayPrecent.Text = d;
            }
        }
        #endregion

        #region AddPayRoll

        /// <summary>
        /// async void, so callers cannot await it or see its exceptions; everything inside is
        /// caught. Labels and percentages are set even when det_list is null. The payroll list is
        /// rebuilt only for a non-null list.
        /// </summary>
        private async void AddAutoPayRoll(List<DetailItem> det_list)
        {
            try
            {

                uLabLabelLA1.Content = DefaultData.GetLaborTypeName("LA1");
                uLabLabelLA2.Content = DefaultData.GetLaborTypeName("LA2");
                uLabLabelLA3.Content = DefaultData.GetLaborTypeName("LA3");

                string p;
                env.GetParam("precent_pay", out p);
                PayPrecent.Text = p;

                SetPayRollPrecentage();

                if (det_list == null)
                {
                    return;
                }

                // The list is cleared before the await, so a second call that starts meanwhile
                // begins from an empty list as well.
                PayRollList.Children.Clear();



                // The payment load is awaited before payroll_items is read below, so authItems is
                // filtered after the load has run.
                await DataReader.GetLaborPayment(env.Envelope_id);



                List<PayRollItem> authItems = DefaultData.Instance.payroll_items.Where(i => i.envelope_id == env.Envelope_id).ToList();

                // Estimate-derived payroll items come first and show the compare button, followed
                // by the envelope's stored items. Each row's index is the current child count, so
                // indexes run on from one group to the next: with 3 derived items, the first
                // stored item gets 3.
                foreach (var prItem in DefaultData.Instance.GetEstimatePayRollItemsWFItem(env, authItems))
                {
                    PayRollRow payrollrow = new PayRollRow(prItem, PayRollList.Children.Count);
                    payrollrow.CompareBtn.Visibility = Visibility.Visible;
                    PayRollList.Children.Add(payrollrow);

                }

                foreach (var prItem in authItems)
                {
                    PayRollRow payrollrow = new PayRollRow(prItem, PayRollList.Children.Count);
                    PayRollList.Children.Add(payrollrow);
                }

                // Totals are recomputed only after both groups of rows are in place.
                SetTotalsBTEst();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns the index in OTHList of the CaseBtEstItem whose id matches, counting every
        /// child, or null when none matches.
        /// </summary>
        private int? DeleteOTH(int id)
        {
            var ind = 0;
            foreach (var otr in OTHList.Children)
            {
                if (otr is CaseBtEstItem && ((CaseBtEstItem)otr).id == id)
                {
                    return ind;
                }

                ind++;
            }

            return null;
        }

        /// <summary>
        /// Totals hours for this envelope's payroll items of type 0 or 3. Each user gets buckets 0,
        /// 2 and 5, both overall and per labor type. Only status-2 hours are added here, into
        /// bucket 2. GetTotalLines then returns the per-user totals and the per-labor-type totals,
        /// and it takes byltypedata by ref. SetNegativeByUser runs on the per-type data afterwards.
        /// </summary>
        private void SetTotalsBTEst()
        {
            try
            {
                var assigned_users = new List<int>();

                var allusers = DefaultData.Instance.GetUsers();
                var alllabdata = new Dictionary<int, Dictionary<int, double>>();
                var byltypedata = new Dictionary<int, Dictionary<string, Dictionary<int, double>>>();

                var det_payrolls = DefaultData.Instance.payroll_items.Where(i => i.envelope_id == env.Envelope_id && (i.type == 0 || i.type == 3)).ToList();

                foreach (var p in det_payrolls)
                {
                    // Buckets are created on first sight of a user or labor type, so the += below
                    // never hits a missing key.
                    if(!alllabdata.ContainsKey(p.user_id))
                    {
                        alllabdata.Add(p.user_id, new Dictionary<int, double>());
                        alllabdata[p.user_id].Add(0, 0);
                        alllabdata[p.user_id].Add(2, 0);
                        alllabdata[p.user_id].Add(5, 0);
                    }

                    if (!byltypedata.ContainsKey(p.user_id))
                    {
                        byltypedata.Add(p.user_id, new Dictionary<string, Dictionary<int, double>>());
                    }

                    if (!byltypedata[p.user_id].ContainsKey(p.labor_type))
                    {
                        byltypedata[p.user_id].Add(p.labor_type, new Dictionary<int, double>());
                        byltypedata[p.user_id][p.labor_type].Add(0, 0);
                        byltypedata[p.user_id][p.labor_type].Add(2, 0);
                        byltypedata[p.user_id][p.labor_type].Add(5, 0);
                    }

                    if (p.status == 2)
                    {
                        alllabdata[p.user_id][2] = alllabdata[p.user_id][2] + p.hours;
                        byltypedata[p.user_id][p.labor_type][2] += p.hours;
                    }
                }

                var ltypetotal = new Dictionary<string, Dictionary<int, double>>();

                alllabdata = GetTotalLines(alllabdata, out ltypetotal, ref byltypedata);
                SetNegativeByUser(byltypedata, det_payrolls);

                // Status-2 hours are added into slot 1 of each labor type that GetTotalLines
                // reported. Slot 1 is the second figure of the top label.
                foreach (var p in det_payrolls)
                {
                    if (ltypetotal.ContainsKey(p.labor_type) && p.status == 2)
                    {
                        ltypetotal[p.labor_type][1] = ltypetotal[p.labor_type][1] + p.hours;
                    }
                }


                // Staff rows in BodyList and PaintList whose user has payroll data get per-type
                // hours through GetHRsFull and are recorded as assigned. Those users do not get a
                // separate row in OTHList.
                foreach (var w in BodyList.Children)
                {
                    if (w is StaffAssignRow)
                    {
                        var bt = ((StaffAssignRow)w).Bt.user_id;
                        if (alllabdata.ContainsKey(bt))
                        {
                            assigned_users.Add(bt);

                            ((StaffAssignRow)w).GetHRsFull(byltypedata, bt);
                        }
                    }
                }

                foreach (var p in PaintList.Children)
                {
                    if (p is StaffAssignRow)
                    {
                        var bt = ((StaffAssignRow)p).Bt.user_id;
                        if (alllabdata.ContainsKey(bt))
                        {
                            assigned_users.Add(bt);

                            ((StaffAssignRow)p).GetHRsFull(byltypedata, bt);
                        }
                    }
                }

                // OTHList is rebuilt from scratch. It gets a row for each user with payroll data
                // who is not in the body or paint lists, has a positive id and is found in
                // GetUsers.
                OTHList.Children.Clear();

                foreach (var line in alllabdata)
                {
                    if (!assigned_users.Contains(line.Key) && line.Key > 0)
                    {
                        var person = allusers.FirstOrDefault(i => i.user_id == line.Key);

                        if (person != null)
                        {
                            var r = new StaffAssignRow(person, env);

                            var D = DeleteOTH(r.Bt.user_id);
                            if (D != null)
                            {
                                OTHList.Children.RemoveAt((int)D);
                            }

                            r.GetHRsFull(byltypedata, line.Key);


                            OTHList.Children.Add(r);
                        }
                    }

                    // The id -2 has no user record. It gets its own row labeled "Shop" with its
                    // hours.
                    if (line.Key == -2)
                    {
                        var r = new StaffAssignRow(-2, "Shop");

                        r.GetHRsFull(byltypedata, line.Key);

                        OTHList.Children.Add(r);
                    }
                }

                // Set TOP Lines

                double lttotl = 0, lttotd = 0;

                // Each labor type's label reads "first/second/difference". For example, 10 and 8
                // give "10.00/8.00/2.00".
                foreach (var line in ltypetotal)
                {
                    if (line.Value.Count >= 1)
                    {
                        var tlbl = $"{line.Value[0]:F2}/{line.Value[1]:F2}/{line.Value[0] - line.Value[1]:F2}";
                        var equal = line.Value[0] - line.Value[1];
                        var color = "";

                        // Later checks override earlier ones: first > 0 gives green and second > 0
                        // gives blue. A negative difference gives orange, and a zero difference
                        // clears the color so the background stays as it was. For example, 10/8 is
                        // blue, 5/7 is orange, and 4/4 gets no change.
                        if (line.Value[0] > 0)
                        {
                            color = "#FF0E8057";
                        }

                        if (line.Value[1] > 0)
                        {
                            color = "#FF0E4780";
                        }

                        if (equal < 0)
                        {
                            color = "#FFEE7856";
                        }

                        if (equal == 0)
                        {
                            color = "";
                        }

                        switch (line.Key)
                        {
                            case "LAB":
                                LabPT.Content = tlbl;
                                // Each labor-type group is shown only when either figure is
                                // positive.
                                gLAB.Visibility = (line.Value[0] > 0 || line.Value[1] > 0) ? Visibility.Visible : Visibility.Collapsed;
                                if (!string.IsNullOrEmpty(color))
                                {
                                    LabPT.Background = color.ToBrush();
                                }
                                break;
                            case "LAR":
                                LarPT.Content = tlbl;
                                gLAR.Visibility = (line.Value[0] > 0 || line.Value[1] > 0) ? Visibility.Visible : Visibility.Collapsed;
                                if (!string.IsNullOrEmpty(color))
                                {
                                    LarPT.Background = color.ToBrush();
                                }
                                break;
                            case "LAM":
                                LamPT.Content = tlbl;
                                gLAM.Visibility = (line.Value[0] > 0 || line.Value[1] > 0) ? Visibility.Visible : Visibility.Collapsed;
                                if (!string.IsNullOrEmpty(color))
                                {
                                    LamPT.Background = color.ToBrush();
                                }
                                break;
                            case "LAF":
                                LafPT.Content = tlbl;
                                gLAF.Visibility = (line.Value[0] > 0 || line.Value[1] > 0) ? Visibility.Visible : Visibility.Collapsed;
                                if (!string.IsNullOrEmpty(color))
                                {
                                    LafPT.Background = color.ToBrush();
                                }
                                break;
                            case "LAG":
                                LagPT.Content = tlbl;
                                gLAG.Visibility = (line.Value[0] > 0 || line.Value[1] > 0) ? Visibility.Visible : Visibility.Collapsed;
                                if (!string.IsNullOrEmpty(color))
                                {
                                    LagPT.Background = color.ToBrush();
                                }
                                break;
                            case "LAD":
                                LadPT.Content = tlbl;
                                gLAD.Visibility = (line.Value[0] > 0 || line.Value[1] > 0) ? Visibility.Visible : Visibility.Collapsed;
                                if (!string.IsNullOrEmpty(color))
                                {
                                    LadPT.Background = color.ToBrush();
                                }
                                break;
                            case "LAE":
                                LaePT.Content = tlbl;
                                gLAE.Visibility = (line.Value[0] > 0 || line.Value[1] > 0) ? Visibility.Visible : Visibility.Collapsed;
                                if (!string.IsNullOrEmpty(color))
                                {
                                    LaePT.Background = color.ToBrush();
                                }
                                break;
                            case "LAI":
                                LaiPT.Content = tlbl;
                                gLAI.Visibility = (line.Value[0] > 0 || line.Value[1] > 0) ? Visibility.Visible : Visibility.Collapsed;
                                if (!string.IsNullOrEmpty(color))
                                {
                                    LaiPT.Background = color.ToBrush();
                                }
                                break;
                            case "LAS":
                                LasPT.Content = tlbl;
                                gLAS.Visibility = (line.Value[0] > 0 || line.Value[1] > 0) ? Visibility.Visible : Visibility.Collapsed;
                                if (!string.IsNullOrEmpty(color))
                                {
                                    LasPT.Background = color.ToBrush();
                                }
                                break;
                            case "LA1":
                                La1PT.Content = tlbl;
                                gLA1.Visibility = (line.Value[0] > 0 || line.Value[1] > 0) ? Visibility.Visible : Visibility.Collapsed;
                                if (!string.IsNullOrEmpty(color))
                                {
                                    La1PT.Background = color.ToBrush();
                                }
                                break;
                            case "LA2":
                                La2PT.Content = tlbl;
                                gLA2.Visibility = (line.Value[0] > 0 || line.Value[1] > 0) ? Visibility.Visible : Visibility.Collapsed;
                                if (!string.IsNullOrEmpty(color))
                                {
                                    La2PT.Background = color.ToBrush();
                                }
                                break;
                            case "LA3":
                                La3PT.Content = tlbl;
                                gLA3.Visibility = (line.Value[0] > 0 || line.Value[1] > 0) ? Visibility.Visible : Visibility.Collapsed;
                                if (!string.IsNullOrEmpty(color))
                                {
                                    La3PT.Background = color.ToBrush();
                                }
                                break;
                            // Labor types without their own label are summed into the LAU label.
                            // It shows the running totals after each such type and takes the color
                            // of the last one with a non-empty color. For example, 2/1 then 3/3
                            // gives "5.00/4.00/1.00".
                            default:
                                lttotl += line.Value[0];
                                lttotd += line.Value[1];
                                gLAU.Visibility = (lttotl > 0 || lttotd > 0) ? Visibility.Visible : Visibility.Collapsed;
                                var tlblu = $"{lttotl:F2}/{lttotd:F2}/{lttotl - lttotd:F2}";

                                LauPT.Content = tlblu;
                                if (!string.IsNullOrEmpty(color))
                                {
                                    LauPT.Background = color.ToBrush();
                                }

                                break;
                        }
                    }
                }
            }
            catch
            {
            }

            
        }
        #endregion
    }
}
