/*
 * Fills and switches the case screen's tab panels: scheduled and estimate part rows, invoices with
 * their vendor filter and total, work orders, payroll rows and the detail grid's filter and
 * totals. Data comes from the DefaultData.Instance caches and the env and env_data fields, and
 * most row building is queued through Dispatcher.BeginInvoke. Pad buttons and the SetPads methods
 * work together: the selected button is disabled while one table is shown and the rest are hidden.
 * Saving a payroll percentage writes the local cache first, then the server through DataReader,
 * and then calls AddAutoPayRoll to rebuild payroll from env.det_list. SortFilter sets which detail
 * rows are visible, and SetTotalsHeader then sums only the rows that are still visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.Items;
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxroVio.Forms.CaseControls
{
    public partial class CaseNewFlow : ContentControl, IDisposable
    {
        /// <summary>
        /// Queues one row per scheduled part into PartSchList. It then highlights each unreceived
        /// estimate row in PartEstList that has a type 1 or 2 part in env_data.parts matching it.
        /// The matching step runs at once, while the new schedule rows are added later when the
        /// dispatcher runs the queued actions.
        /// </summary>
        private void SetNewSchParts(List<WHPart> parts)
        {
            foreach (WHPart p in parts)
            {
                // The shade is chosen inside the queued action from PartSchList's count at the
                // time it runs. With 0 rows already present the new row gets #7F7F7F, with 1 it
                // gets #979797, and so on, alternating.
                string colorp = "#979797";
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (PartSchList.Children.Count % 2 == 0)
                    {
                        colorp = "#7F7F7F";
                    }
                    CaseFlowPartRow cfp = new CaseFlowPartRow(p);
                    cfp.mBorder.Background = colorp.ToBrush();
                    cfp.SetRecieveSch(env_data.invoices);
                    PartSchList.Children.Add(cfp);
                }));
            }
            // The count is taken once before the loop, and the Count > i test below keeps the
            // index in range if the panel shrinks meanwhile.
            int c = PartEstList.Children.Count;
            for (int i = 0; i < c; i++)
            {
                if (PartEstList.Children.Count > i && PartEstList.Children[i] is CaseFlowPartRow)
                {
                    CaseFlowPartRow cr = (CaseFlowPartRow)PartEstList.Children[i];
                    if (cr.detail != null && !cr.Recieved)
                    {
                        // A part matches on an equal db reference, or when both OEM numbers are
                        // non-empty and the part's OEM contains the detail's, or when both line
                        // descriptions are non-empty and equal. For example, detail OEM "123"
                        // matches part OEM "A123B".
                        List<WHPart> parcrss = env_data.parts.Where(ix => (ix.type == 1 || ix.type == 2) && (ix.db_ref == cr.detail.db_reference || ((!string.IsNullOrEmpty(ix.oem_number) && !string.IsNullOrEmpty(cr.detail.oem_number)) && ix.oem_number.Contains(cr.detail.oem_number)) || ((ix.line_description == cr.detail.line_description) && !string.IsNullOrEmpty(ix.line_description)) && !string.IsNullOrEmpty(cr.detail.line_description))).ToList();
                        if (parcrss.Count > 0)
                        {
                            // Matched rows turn green and receive the whole match list, so one
                            // estimate line can carry several scheduled parts.
                            cr.mBorder.Background = "#FF8BA448".ToBrush();
                            cr.SetSchPart(parcrss);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens a modal send form for the parts GetPartToSend picks, tied to this envelope's id
        /// and number.
        /// </summary>
        private void SendToVendor_Click(object sender, RoutedEventArgs e)
        {
            SendToVendorForm v = new SendToVendorForm(GetPartToSend(), env.Envelope_id, env.env_no);
            v.ShowDialog();
        }
        /// <summary>
        /// Same form as above, fed from GetEstPartToSend instead.
        /// </summary>
        private void SendToVendorParts_Click(object sender, RoutedEventArgs e)
        {
            SendToVendorForm v = new SendToVendorForm(GetEstPartToSend(), env.Envelope_id, env.env_no);
            v.ShowDialog();
        }

        /// <summary>
        /// Toggles the estimate table between a fixed 84 px strip and auto size, where NaN lets it
        /// grow back to its content.
        /// </summary>
        private void HideEst_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (CaseDetTable.ActualHeight > 84)
            {
                CaseDetTable.Height = 84;
            }
            else
            {
                CaseDetTable.Height = double.NaN;
            }
        }
        /// <summary>
        /// Same toggle for the parts table, with a 44 px collapsed height.
        /// </summary>
        private void HideParts_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (CasePartTable.ActualHeight > 44)
            {
                CasePartTable.Height = 44;
            }
            else
            {
                CasePartTable.Height = double.NaN;
            }
        }

        /// <summary>
        /// A new non-modal invoice window opens only when AddPartInvoice.IsOpenWIndow() returns
        /// true; otherwise the user is told to close the one already open.
        /// </summary>
        private void AddInvBtn_Click(object sender, RoutedEventArgs e)
        {
            if (AddPartInvoice.IsOpenWIndow())
            {
                AddPartInvoice a = new AddPartInvoice(env, false);
                a.Show();
            }
            else
            {
                WMessageBox.Show("One of Invoice window already open, please close it for open another");
            }
        }

        /// <summary>
        /// Takes invoices linked by envelope id, plus unlinked ones (envelope_id 0) whose RO number
        /// equals this case's non-empty number. It then rebuilds the invoice list, the running
        /// total and the vendor combo on the UI thread. Any exception is caught and ignored.
        /// </summary>
        public async void LoadInvoces()
        {
            try
            {
                List<int> vendors = new List<int>();
                List<WHInvoice> l = DefaultData.Instance.whInvoices.Where(i => i.envelope_id == env.Envelope_id || (i.ro_num == env.env_no && !string.IsNullOrEmpty(env.env_no) && i.envelope_id == 0)).ToList();
                await Dispatcher.BeginInvoke(new Action(() =>
                {
                    InvList.Children.Clear();
                    List<Label> vs = new List<Label>();
                    VendorsCmb.ItemsSource = vs;
                    // AddPartList gets the unsorted list; only the displayed rows are ordered by
                    // invoice number.
                    AddPartList(l);
                    l = l.OrderBy(x => x.inv_no).ToList();
                    // Sums invoice totals and leaves out statuses 5, 6 and 7. For example, totals
                    // 100, 50 (status 6) and 25 show "Total: 125.00".
                    double t = 0;
                    foreach (WHInvoice i in l)
                    {
                        WHInvoiceRow wiv = new WHInvoiceRow(i, l.Count);
                        int status = i.GetIntPar("f_status");
                        if (status != 5 && status != 6 && status != 7)
                        {
                            t += Convert.ToDouble(i.total);
                        }
                        InvList.Children.Add(wiv);
                        if (!vendors.Contains(i.vendor_id))
                        {
                            vendors.Add(i.vendor_id);
                        }
                    }
                    lb_total1.Content = "Total: " + t.ToString("0.00");
                    // The vendor combo always starts with "All" (Tag -1). Vendors that appear on
                    // these invoices follow, in all_vendor_list order, and "No Vendor" (Tag 0)
                    // comes last.
                    Label vn = new Label();
                    vn.Content = "All";
                    vn.Tag = -1;
                    vn.Foreground = "#FFF".ToBrush();
                    vs.Add(vn);
                    for (int i = 0; i < SubletVendor.Instance.all_vendor_list.Count(); i++)
                    {
                        if (vendors.Contains(SubletVendor.Instance.all_vendor_list[i].vendor_id))
                        {
                            Label v = new Label();
                            v.Content = SubletVendor.Instance.all_vendor_list[i].name;
                            v.Tag = SubletVendor.Instance.all_vendor_list[i].vendor_id;
                            v.Foreground = "#FFF".ToBrush();
                            vs.Add(v);
                        }
                    }
                    Label vx = new Label();
                    vx.Content = "No Vendor";
                    vx.Tag = 0;
                    vx.Foreground = "#FFF".ToBrush();
                    vs.Add(vx);

                }));

            }
            catch { }
        }
        /// <summary>
        /// Appends the items of every invoice whose GetStatus is below 3 to prlist. For each item
        /// on a status 6 invoice, it then removes the first prlist item that shares a positive
        /// db_ref or unique_seq, or a non-empty OEM number, alt number or description. For example,
        /// a status 6 item with db_ref 42 removes one active item with db_ref 42. Only one item is
        /// removed per status 6 item.
        /// </summary>
        private void AddPartList(List<WHInvoice> l)
        {
            List<WHInvoiceItem> prr = new List<WHInvoiceItem>();
            foreach (WHInvoice i in l)
            {
                int status = i.GetStatus();
                if (status < 3)
                {
                    prlist.AddRange(i.Items);
                }
                if (status == 6)
                {
                    prr.AddRange(i.Items);
                }
            }
            foreach (WHInvoiceItem p in prr)
            {
                WHInvoiceItem t = prlist.FirstOrDefault(i =>
                   (i.db_ref > 0 && i.db_ref == p.db_ref) ||
                   (i.unique_seq > 0 && i.unique_seq == p.unique_seq) ||
                   (i.oem_number.Length > 0 && i.oem_number == p.oem_number) ||
                   (i.alt_num.Length > 0 && i.alt_num == p.alt_num) ||
                   (i.description.Length > 0 && i.description == p.description)
                );
                if (t != null)
                {
                    prlist.Remove(t);
                }
            }
        }

        /// <summary>
        /// The new payroll row is numbered after the existing rows and is added only when the
        /// dialog returns true.
        /// </summary>
        private void AddPayBtn_Click(object sender, RoutedEventArgs e)
        {
            AddPayRollItemWindow a = new AddPayRollItemWindow(env);
            bool? d = a.ShowDialog();
            if (d.HasValue && d.Value)
            {
                PayRollRow p = new PayRollRow(a.item, PayRollList.Children.Count + 1);
                PayRollList.Children.Add(p);
            }
        }

        /// <summary>
        /// Reloads the envelope's detail params and detail list from the cache before building the
        /// order list, so the printout uses current data.
        /// </summary>
        private void Orders_Click(object sender, RoutedEventArgs e)
        {
            env.det_params = DefaultData.Instance.details_params.Where(i => i.envelope_id == env.Envelope_id).ToList();
            env.det_list = DefaultData.Instance.GetDetails(env.Envelope_id);
            PrintClass.OrderList(CaseHelper.GetOrderList(env));
        }
        /// <summary>
        /// Each detail can yield an estimate part row and a work order row. Part rows come from
        /// part types containing "PA" or operation OP13 and are de-duplicated by unique_sequence. A
        /// PAE part or a zero quantity hits continue, which also skips the work order check for
        /// that detail.
        /// </summary>
        private async void SetWorkOrder(List<DetailItem> det_list)
        {
            int cc = 1;
            List<int> aprts = new List<int>();
            foreach (DetailItem d in det_list)
            {
                if (d.part_type.Contains("PA") || d.operation_type == "OP13")
                {
                    if (d.part_type == "PAE" || d.qty == 0)
                    {
                        continue;
                    }
                    if (!aprts.Contains(d.unique_sequence))
                    {
                        aprts.Add(d.unique_sequence);
                        string colorp = "#979797";
                        // Shading follows the count of distinct parts after adding: the first part
                        // gets #979797, the second #7F7F7F.
                        if (aprts.Count % 2 == 0)
                        {
                            colorp = "#7F7F7F";
                        }
                        // Awaiting each queued action keeps part rows in the same order as
                        // det_list.
                        await Dispatcher.BeginInvoke(new Action(() =>
                        {
                            CaseFlowPartRow cfp = new CaseFlowPartRow(d);
                            cfp.mBorder.Background = colorp.ToBrush();
                            cfp.SetRecieve(invlist, null);
                            PartEstList.Children.Add(cfp);

                        }));
                    }
                }
                // Only details that CaseHelper.CheckDetailForMe accepts for the current session
                // become work order rows. Their shade alternates on cc, which counts only the rows
                // added.
                if (CaseHelper.CheckDetailForMe(d, SessionInfo.Instance))
                {
                    string clr = "#979797";
                    if (cc % 2 == 0)
                    {
                        clr = "#7F7F7F";
                    }
                    // Lines with line_ref 0 get their own darker shade in place of the alternating
                    // one.
                    if (d.line_ref == 0)
                    {
                        clr = "#FF5F5D5D";
                    }
                    d.param = DefaultData.Instance.details_params.Where(di => di.envelope_id == d.envelope_id && di.db_reference == d.db_reference).ToList();
                    CaseFlowWorkOrderRow c = new CaseFlowWorkOrderRow(d, clr);
                    // Zero or negative labor shows 0 hours whatever the row computed.
                    if (d.labor_amount <= 0)
                    {
                        c.Hours.Content = "0";
                    }
                    WorkOrderList.Children.Add(c);
                    cc++;
                }
            }
        }
        /// <summary>
        /// A user who is neither manager/estimator nor holds SHOW_CASE_TABS sees only the work
        /// order panel. Everyone else gets the estimate parts table and no work order panel.
        /// </summary>
        private void SetTAbs()
        {
            if (!(SessionInfo.Instance.IsManagerOrEstim() || SessionInfo.Instance.CheckRoleAct(RoleActionsTypes.SHOW_CASE_TABS)))
            {
                CaseCustomerInfo.Visibility = Visibility.Hidden;
                CaseDetTable.Visibility = Visibility.Hidden;
                InvoiceTable.Visibility = Visibility.Hidden;
                PayRollTAble.Visibility = Visibility.Hidden;
                WorkOrder.Visibility = Visibility.Visible;
            }
            else
            {
                WorkOrder.Visibility = Visibility.Hidden;
                CasePartEstTable.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Focus moves to the filter box before the modal dialog, and assignments are rechecked
        /// once it closes.
        /// </summary>
        private void AssgnBtn_Click(object sender, RoutedEventArgs e)
        {
            Filter.Focus();
            AssigneLaborWindow alw = new AssigneLaborWindow(env);
            alw.ShowDialog();
            CheckAssign();
        }

        /// <summary>
        /// Fires on text changes, whatever its name says. It reapplies the filter and shows the
        /// clear cross only while there is filter text.
        /// </summary>
        private void TextBlock_DataContextChanged(object sender, TextChangedEventArgs e)
        {
            SortFilter(Filter.Text);
            crst.Visibility = string.IsNullOrEmpty(Filter.Text) ? Visibility.Hidden : Visibility.Visible;
        }

        /// <summary>
        /// Each detail row's visibility comes from CheckFilter with the text, the user id, the
        /// labor and operation filters, the assignment index and fCSTMHRS. Hidden rows still keep
        /// their space. The totals are recomputed afterwards because SetTotalsHeader counts only
        /// visible rows.
        /// </summary>
        private void SortFilter(string s, int uid = 0)
        {
            foreach (object k in STackTAble.Children)
            {
                if (k is CaseFlowDetRow)
                {

                    if (((CaseFlowDetRow)k).CheckFilter(s, uid, fLAB, fOP, AssgnFilter.SelectedIndex, fCSTMHRS))
                    {
                        ((CaseFlowDetRow)k).Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ((CaseFlowDetRow)k).Visibility = Visibility.Hidden;
                    }
                }
            }
            SetTotalsHeader();
        }

        /// <summary>
        /// Clears the text, the user filter and the cross, then reapplies the empty filter so every
        /// row that passes the other filters shows again.
        /// </summary>
        private void crst_MouseDown(object sender, MouseButtonEventArgs e)
        {
            crst.Visibility = Visibility.Collapsed;
            Filter.Text = "";
            fUid = 0;
            SortFilter("");
        }

        /// <summary>
        /// The parse result is not checked, so unparsable text saves as "0.00", while "12.5" saves
        /// as "12.50". The value goes to the cache, then to the server, and then payroll is
        /// recomputed.
        /// </summary>
        private async void PrecSave_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PrecSave.Visibility = Visibility.Collapsed;
            double preg;
            double.TryParse(PayPrecent.Text, out preg);
            DefaultData.Instance.SetCaseParam(env.Envelope_id, "precent_pay", preg.ToString("F2"));
            await DataReader.SetCaseParam(env.Envelope_id, "precent_pay", preg.ToString("F2"));
            AddAutoPayRoll(env.det_list);
        }

        /// <summary>
        /// The xLoaded gate keeps text set while the control loads from showing the save button.
        /// </summary>
        private void PayPrecent_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (xLoaded)
            {
                PrecSave.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Copies the double-clicked box's own text and raises a balloon with it.
        /// </summary>
        private void LabelYearMakeModel_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox t = (TextBox)sender;
                System.Windows.Clipboard.SetText(t.Text);
                WFEventManager.Event(this, Events.ShowErrorBaloon, t.Text + " copied to clipboard");
            }
        }

        /// <summary>
        /// Copies env.Vin rather than the box text, and only when the case has a non-empty VIN.
        /// </summary>
        private void LabelYearMakeModel_MouseDoubleClickVin(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBox && env != null && !string.IsNullOrEmpty(env.Vin))
            {
                TextBox t = (TextBox)sender;
                System.Windows.Clipboard.SetText(env.Vin);
                WFEventManager.Event(this, Events.ShowErrorBaloon, env.Vin + " copied to clipboard");
            }
        }
        /// <summary>
        /// Passing 1 shows a fresh loader and any other value clears it. The helper thread only
        /// queues the change on the dispatcher, so Join waits for the queuing and not for the UI
        /// update.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                System.Threading.Thread r = new System.Threading.Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        Forms.Controls.Loader B = new Forms.Controls.Loader();
                        Loader.Children.Add(B);
                    }));
                });
                r.Start();
                r.Join();
            }
            else
            {
                System.Threading.Thread r = new System.Threading.Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }));
                });
                r.Start();
                r.Join();
            }
        }
        /// <summary>
        /// The loader stays up while the parts list prints and is cleared after the await returns.
        /// </summary>
        private async void PartsBtn_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);
            await PrintClass.PartsList(env.det_list, env.env_no + " " + env.GetYMMShort(), env_data.parts, env.est_name);
            SetLoader(0);
        }

        private void LARPayPrecent_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (xLoaded)
            {
                LarPrecSave.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Saves under role_precent_13 only when the text parses, then recomputes payroll. Errors
        /// from saving or recomputing are caught and ignored.
        /// </summary>
        private async void LarPrecSave_MouseDown(object sender, MouseButtonEventArgs e)
        {
            LarPrecSave.Visibility = Visibility.Collapsed;
            double preg;
            if (double.TryParse(LARPayPrecent.Text, out preg))
            {
                try
                {
                    DefaultData.Instance.SetCaseParam(env.Envelope_id, "role_precent_13", preg.ToString("F2"));
                    await DataReader.SetCaseParam(env.Envelope_id, "role_precent_13", preg.ToString("F2"));
                    AddAutoPayRoll(env.det_list);
                }
                catch { }
            }
        }

        /// <summary>
        /// Shows the labor percent grid and swaps the open arrow for the close arrow;
        /// LPClose_MouseDown reverses this.
        /// </summary>
        private void LPOpen_MouseDown(object sender, MouseButtonEventArgs e)
        {
            labPrecGrid.Visibility = Visibility.Visible;
            LPOpen.Visibility = Visibility.Hidden;
            LPClose.Visibility = Visibility.Visible;
        }

        private void LABPayPrecent_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (xLoaded)
            {
                LabPrecSave.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Same as the save above, but under role_precent_3 and with no catch.
        /// </summary>
        private async void LabPrecSave_MouseDown(object sender, MouseButtonEventArgs e)
        {
            LabPrecSave.Visibility = Visibility.Collapsed;
            double preg = 0;
            if (double.TryParse(LABPayPrecent.Text, out preg))
            {

                DefaultData.Instance.SetCaseParam(env.Envelope_id, "role_precent_3", preg.ToString("F2"));
                await DataReader.SetCaseParam(env.Envelope_id, "role_precent_3", preg.ToString("F2"));
                AddAutoPayRoll(env.det_list);
            }
        }

        /// <summary>
        /// Same pattern under role_precent_17.
        /// </summary>
        private async void LamPrecSave_MouseDown(object sender, MouseButtonEventArgs e)
        {
            LamPrecSave.Visibility = Visibility.Collapsed;
            double preg = 0;
            if (double.TryParse(LAMPayPrecent.Text, out preg))
            {

                DefaultData.Instance.SetCaseParam(env.Envelope_id, "role_precent_17", preg.ToString("F2"));
                await DataReader.SetCaseParam(env.Envelope_id, "role_precent_17", preg.ToString("F2"));
                AddAutoPayRoll(env.det_list);
            }
        }

        private void LPClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            labPrecGrid.Visibility = Visibility.Hidden;
            LPOpen.Visibility = Visibility.Visible;
            LPClose.Visibility = Visibility.Hidden;
        }

        private void LAMPayPrecent_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (xLoaded)
            {
                LamPrecSave.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Starts a call only for a known phone of more than three characters, and records the call
        /// as a case note.
        /// </summary>
        private void oPhone_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (env != null && env.OwnerPhone != null && env.OwnerPhone.Length > 3)
            {
                WFEventManager.Event(this, Events.AsterStartCall, env.OwnerPhone);
                SaveMsgAsNote("Calling to " + env.OwnerPhone);
            }
        }

        /// <summary>
        /// The server update is not awaited; the local transmit date and label are set right away
        /// to now.
        /// </summary>
        private void UpdtTrans_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DataReader.Updatetransmitt(env.Envelope_id);
            env.transmit_date = DateTime.Now;
            LBL_UPDATED.Text = DateTime.Now.ToString("MMM  dd, yyyy");
        }
        /// <summary>
        /// After confirmation, moves the transmit date back by DaysRead plus 15 days; with DaysRead
        /// 30 it lands 45 days before today. It then raises CaseDeleted with {"Item": envelope id}
        /// and closes the hosting CaseDetailWindow when one is found.
        /// </summary>
        private void UpdtTrans_MouseDown2(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (WMessageBox.Show("Are you sure want to archive this case?", true, true) == DialogResult.OK)
                {
                    DateTime transmitt_date = DateTime.Today.AddDays(0 - (WFSettings.Instance.DaysRead + 15));
                    DataReader.Updatetransmitt(env.Envelope_id, transmitt_date);
                    env.transmit_date = transmitt_date;
                    LBL_UPDATED.Text = transmitt_date.ToString("MMM  dd, yyyy");
                    WFEventManager.Event(null, Events.CaseDeleted, JObject.Parse(JsonConvert.SerializeObject(new { Item = env.Envelope_id })));
                    FrameworkElement w = ControlHelper.GetParrentObj(this, "CaseDetailWindow");
                    if (w != null)
                    {
                        ((CaseDetailWindow)w).MClose();
                    }

                }
            }
            catch { }
        }

        /// <summary>
        /// The button's integer Tag picks the pad: that button is disabled and the matching table
        /// is shown.
        /// </summary>
        private void PatBtnsClick(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                int t = ((Button)sender).GetIntTag();
                SetPadBtnsEnble(t);
                SetPads(t);
            }
        }

        /// <summary>
        /// Enables every pad button except the one whose Tag equals t, which marks it as the
        /// current pad.
        /// </summary>
        public void SetPadBtnsEnble(int t)
        {
            foreach (object b in PadButtons.Children)
            {
                if (b is Button)
                {
                    Button B = (Button)b;
                    B.IsEnabled = true;
                    if (B.GetIntTag() == t)
                    {
                        B.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Each filter combo starts with "All" tagged with an empty code, followed by one entry per
        /// labor or operation type, tagged with its code.
        /// </summary>
        private void SetComboFilters()
        {
            try
            {
                OperFilter.Items.Clear();
                LaborFilter.Items.Clear();
                Label l1 = new Label() { Foreground = "#FFF".ToBrush(), Content = "All", Tag = "" };

                LaborFilter.Items.Add(l1);
                foreach (LaborTypes lt in DefaultData.Instance.LaborTypes)
                {
                    Label l = new Label() { Foreground = "#FFF".ToBrush(), Content = lt.description, Tag = lt.code };
                    LaborFilter.Items.Add(l);
                }

                Label l2 = new Label() { Foreground = "#FFF".ToBrush(), Content = "All", Tag = "" };
                OperFilter.Items.Add(l2);
                foreach (OperationTypes ot in DefaultData.Instance.OperationTypes)
                {
                    Label l = new Label() { Foreground = "#FFF".ToBrush(), Content = ot.description, Tag = ot.code };
                    OperFilter.Items.Add(l);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Does nothing unless given a List&lt;WHPart&gt;. For each part, it replaces the scheduled
        /// part on rows with the same id and refreshes their received date.
        /// </summary>
        private void SetChPartRecDate(Object l)
        {

            if (l is List<WHPart>)
            {
                foreach (WHPart p in (List<WHPart>)l)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        foreach (object pr in PartSchList.Children)
                        {
                            if (pr is CaseFlowPartRow)
                            {
                                CaseFlowPartRow cfp = (CaseFlowPartRow)pr;
                                if (cfp.scp.id == p.id)
                                {
                                    cfp.scp = p;
                                    cfp.SetRecSchDate();
                                }
                            }
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Sums over visible detail rows only. Hours count only where labor_amount is non-zero and
        /// use mod_db_hours when it is set, otherwise db_hours; price adds act_price for every
        /// visible row. For example, a labor row with db 2.0 and mod 0 adds 2.00 hours.
        /// </summary>
        public void SetTotalsHeader()
        {
            decimal hrs = 0;
            decimal pr = 0;

            foreach (object k in STackTAble.Children)
            {
                if (k is CaseFlowDetRow)
                {
                    CaseFlowDetRow r = (CaseFlowDetRow)k;
                    if (r.detail != null && r.Visibility == Visibility.Visible)
                    {
                        if (r.detail.labor_amount != 0)
                            hrs += r.detail.mod_db_hours != 0 ? r.detail.mod_db_hours : r.detail.db_hours;
                        pr += r.detail.act_price;

                    }
                }
            }
            TTLHours.Content = hrs.ToString("F2");
            TTLPrice.Content = pr.ToString("F2");
        }
        /// <summary>
        /// Only moves the pad selection; the visible tables are left as they are.
        /// </summary>
        public void SetPadsNotPaid1(int i)
        {
            SetPadBtnsEnble(i);
        }
        /// <summary>
        /// Shows only the invoice table, sets the status filter to its second entry and marks pad 3
        /// as current.
        /// </summary>
        public void SetPadsNotPaid()
        {
            CaseDetTable.Visibility = Visibility.Hidden;
            CasePartTable.Visibility = Visibility.Hidden;
            PayRollTAble.Visibility = Visibility.Hidden;
            CasePartSchTable.Visibility = Visibility.Hidden;
            CasePartEstTable.Visibility = Visibility.Hidden;
            Reporttable.Visibility = Visibility.Hidden;
            PaymentsTable.Visibility = Visibility.Hidden;
            InvoiceTable.Visibility = Visibility.Visible;
            PartsTraderGrid.Visibility = Visibility.Hidden;
            StatusFiltInv.SelectedIndex = 1;
            SetPadBtnsEnble(3);
        }
        /// <summary>
        /// Shows only the estimate parts table, pre-filtered by desc, with pad 5 current.
        /// </summary>
        public void SetPadsPart(string desc)
        {
            CaseDetTable.Visibility = Visibility.Hidden;
            CasePartTable.Visibility = Visibility.Hidden;
            PayRollTAble.Visibility = Visibility.Hidden;
            CasePartSchTable.Visibility = Visibility.Hidden;
            CasePartEstTable.Visibility = Visibility.Visible;
            Reporttable.Visibility = Visibility.Hidden;
            PaymentsTable.Visibility = Visibility.Hidden;
            InvoiceTable.Visibility = Visibility.Hidden;
            PartsTraderGrid.Visibility = Visibility.Hidden;
            FilterParts.Text = desc;
            SetPadBtnsEnble(5);
        }
    }
}
