/*
 * A WPF row control that shows one part line of a case, built from an estimate detail line, a
 * scheduled warehouse part, or an invoice item that is not in the estimate. After construction,
 * callers pass invoice lists to SetRecieve, or to SetRecieveSch for scheduled rows, which sums the
 * received quantity and net cost, adds one child item per matching invoice line, and turns the row
 * green once it counts as received. SetAmnt then compares the invoice total with the estimate
 * amount and shows a gross-profit percentage. SetSchPart nests scheduled-part rows with
 * day-countdown labels, and CheckFilter matches search text against the row's source and its
 * invoice children.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Data.Reports;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    public partial class CaseFlowPartRow : UserControl
    {
        /// <summary>
        /// Each of detail, scp and p is set by exactly one constructor and the other two stay null,
        /// so CheckFilter, SetAmnt and the click handlers branch on which one is present.
        /// </summary>
        public DetailItem detail = null;
        /// <summary>
        /// Becomes true through matching invoices, a line_paid parameter, a PAID or CUSTOM_NET
        /// report exception, or ExcRecieved. SetRecieve sets it back to false when recQty falls
        /// short of the ordered quantity.
        /// </summary>
        public bool Recieved = false;
        public WHPart scp = null;
        /// <summary>
        /// Kept in step with the visibility of the Gal marker by SetCheck and CheckChange.
        /// </summary>
        public bool isChecketd = false;
        /// <summary>
        /// Set by CheckPex when a report exception matches this estimate line. SetRecieve then
        /// forces the row to received and green, whatever the invoices show.
        /// </summary>
        public bool ExcRecieved = false;
        /// <summary>
        /// Reset to zero at the start of SetRecieve and SetRecieveSch. It is the sum of matching
        /// invoice quantities, minus lines on status-6 invoices.
        /// </summary>
        public int recQty = 0;
        /// <summary>
        /// The ordered quantity from whichever source built the row. It is compared with recQty to
        /// flag over-receipt in red.
        /// </summary>
        public int Qty;
        private WHInvoiceItem p;
        /// <summary>
        /// The list most recently passed to SetSchPart.
        /// </summary>
        public List<WHPart> psheduled = new List<WHPart>();
        public CasePartRowType RowType { get; set; } = CasePartRowType.Unknown;
        /// <summary>
        /// Both fields are set by SetPTVendor from a vendor=... entry in the scheduled part's
        /// comment. PTVendor is later used as the alias in AddVendorAlias_Click.
        /// </summary>
        public bool isPTLine = false;
        public string PTVendor = "";
        /// <summary>
        /// Builds a row for an estimate line. This is the only constructor that sets detail, which
        /// SetAmnt and the paid and exception menus require.
        /// </summary>
        public CaseFlowPartRow(DetailItem _item)
        {
            InitializeComponent();
            RowType = CasePartRowType.PartRow;
            detail = _item;
            ReceivedEstSpan.Content = detail.qty.ToString();
            Qty = detail.qty;
            OEM.Text = detail.oem_number;
            ActP.Content = "Actual price: " + detail.act_price.ToString("F2");
            DbP.Content = "Data base price: " + detail.db_price.ToString("F2");
            // Shows the actual price tagged "act" when it is positive, otherwise the database
            // price tagged "db". For example, act_price 0 and db_price 12.5 give "$12.50  db ".
            List.Text = "$" + (detail.act_price > 0 ? detail.act_price.ToString("F2") + " act " : detail.db_price.ToString("F2") + "  db ");
            Desc.Text = detail.line_description;
            COUNT.Text = detail.qty.ToString();
            Alt.Text = detail.alt_num;
            // Initial amount is act_price times qty. SetAmnt replaces it with the invoice total
            // when that total is nonzero.
            Amnt.Text = "$" + (detail.act_price * detail.qty).ToString("F2");
            // Runs after detail is assigned, because CheckPex reads detail's description and
            // reference.
            CheckPex();
        }

        /// <summary>
        /// Shows the repex marker and sets ExcRecieved when ReportHelper finds a report exception
        /// for this line's description and db reference.
        /// </summary>
        private void CheckPex()
        {
            if (detail != null && ReportHelper.CheckRepException(detail.line_description, detail.db_reference, DefaultData.Instance.ReportExceptions))
            {
                repex.Visibility = Visibility.Visible;
                ExcRecieved = true;
            }
        }

        /// <summary>
        /// Builds a row for a scheduled part. RecBlock is cleared so that SetRecSchDate can put a
        /// date label there, and COUNT and Amnt are left blank.
        /// </summary>
        public CaseFlowPartRow(WHPart scp)
        {
            InitializeComponent();
            RowType = CasePartRowType.ScheduledRow;
            SetPaid.Visibility = Visibility.Visible;
            DelScPart.Visibility = Visibility.Visible;
            UnSetPaid.Visibility = Visibility.Visible;
            this.scp = scp;
            ReceivedEstSpan.Content = scp.qty.ToString();
            Qty = scp.qty;
            RecBlock.Children.Clear();
            OEM.Text = scp.oem_number;
            // Shows the vendor name and comment. SetPTVendor may replace this with the vendor
            // taken from the comment.
            Alt.Text = SubletVendor.Instance.GetVendorName(scp.vendor_id) + "\r\n" + scp.comment;
            List.Text = "$" + scp.price.ToString("F2");
            Desc.Text = scp.line_description;
            COUNT.Text = "";
            Amnt.Text = "";
            // Must follow the assignment of this.scp, since SetRecSchDate reads scp.date_use.
            SetRecSchDate();
            SetPTVendor(scp);
        }

        /// <summary>
        /// Reads the comment as ';'-separated key=value pairs. For example, "vendor=ABC;x=1" gives
        /// PTVendor "ABC". A comment with no ';' is ignored, and if several vendor pairs appear the
        /// last one wins. Any exception, such as from a null comment, is swallowed and leaves the
        /// row unchanged.
        /// </summary>
        private void SetPTVendor(WHPart scp)
        {
            try
            {
                var spl = scp.comment.Split(';');
                if (spl.Length > 1)
                {
                    foreach (var s in spl)
                    {
                        var scpl = s.Split('=');

                        if (scpl.Length > 1 && scpl[0] == "vendor")
                        {
                            isPTLine = true;
                            PTVendor = scpl[1];
                            Alt.Text = PTVendor + "\r\n" + scp.comment;
                            AddVendorAlias.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// A date_use above DateTime.MinValue counts as set and is shown through GetRecDate. A date
        /// in the past, or no date at all, turns the border red.
        /// </summary>
        public void SetRecSchDate()
        {
            if (scp.date_use > DateTime.MinValue)
            {
                RecBlock.Children.Clear();
                RecBlock.Children.Add(new Label
                {
                    Content = scp.GetRecDate(),
                    Foreground = "#FFF".ToBrush()
                });
                if (scp.date_use < DateTime.Now)
                {
                    mBorder.Background = "#FFB80505".ToBrush();
                }
            }
            else
            {
                mBorder.Background = "#FFB80505".ToBrush();
            }
        }

        /// <summary>
        /// Builds a row for an invoice item that is not in the estimate. The paid buttons are
        /// hidden, and because detail stays null, SetAmnt never shows a total for this row.
        /// </summary>
        public CaseFlowPartRow(WHInvoiceItem p)
        {
            InitializeComponent();
            this.p = p;
            RowType = CasePartRowType.Unknown;
            SetPaid.Visibility = Visibility.Collapsed;
            UnSetPaid.Visibility = Visibility.Collapsed;
            Qty = p.qty;
            OEM.Text = p.oem_number;
            List.Text = "$" + p.list.ToString("F2");
            Alt.Text = "Not in estimate";
            Desc.Text = p.description;
        }

        private void mBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void COUNT_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// Looks through the other invoices in prlist with the same inv_no whose status is not 0, 1
        /// or 2, for an item matching p by nonzero unique_seq, nonzero db_ref or non-empty
        /// description, with the same is_core. It returns 1 at the first such match on a status-5
        /// invoice and 2 on a status-6 invoice. A match on another status does not stop the search,
        /// and if nothing qualifies it returns 0.
        /// </summary>
        public int isReturned(List<WHInvoice> prlist, WHInvoice ix, WHInvoiceItem p)
        {
            int isr = 0;
            int[] b = { 0, 1, 2 };
            foreach (var inv1 in prlist)
            {
                // Skipping ix by id keeps an invoice from being matched against itself.
                if (ix.id != inv1.id)
                {
                    var stat = inv1.GetStatus();
                    if (!b.Contains(stat))
                    {
                        if (ix.inv_no == inv1.inv_no)
                        {
                            foreach (var item1 in inv1.Items)
                            {

                                if (((p.unique_seq == item1.unique_seq && p.unique_seq != 0) || (p.db_ref == item1.db_ref && p.db_ref != 0) ||
                                   (p.description == item1.description && p.description.Length > 0)) &&
                                   (p.is_core == item1.is_core))
                                {
                                    if (stat == 5) { return 1; }
                                    else if (stat == 6) { return 2; }
                                }
                            }
                        }
                    }
                }
            }

            return isr;
        }

        /// <summary>
        /// Shows the invoice header only for users who pass IsManagerOrEstim. Any exception from
        /// the session check is swallowed.
        /// </summary>
        public void SetNotInEstimatePartInvoice(WHInvoice inv, WHInvoiceItem p)
        {
            try
            {
                if (SessionInfo.Instance.IsManagerOrEstim())
                {
                    InvHeader.Visibility = Visibility.Visible;
                }
            }
            catch { }

        }

        /// <summary>
        /// Walks every item of every invoice and matches it to this row by nonzero unique sequence
        /// or db reference, or, for invoice-item rows, by the item id. Matches on status 0, 1 or 2
        /// add to recQty and the net total, while matches on status 6 subtract from both.
        /// Privileged users also get a PartInvToolItem child for each match. Once the row is
        /// rebuilt, its received state, colours, ReceivedSpan and amount are set.
        /// </summary>
        public void SetRecieve(List<WHInvoice> prlist, List<WHMaterialItem> store_parts = null, bool not_set_rec = false)
        {
            // Invoice statuses whose matching lines count toward the received quantity and the net
            // total.
            int[] b = { 0, 1, 2 };
            if (prlist == null) { return; }
            var item = detail;
            // An invoice-item row is converted to a detail so that the matching and the later paid
            // checks use the same fields as an estimate row.
            if (item == null && p != null)
            { item = p.ToDetail(); }
            if (item == null) { return; }
            // The net total only gains from non-core lines when the current user passes the role
            // check. Subtractions for status 6 happen regardless of role.
            var totl = 0m;
            recQty = 0;
            foreach (var inv in prlist)
            {
                int stat = inv.GetStatus();
                foreach (var i in inv.Items)
                {
                    if ((i.unique_seq != 0 && i.unique_seq == item.unique_sequence) || (i.db_ref != 0 && i.db_ref == item.db_reference))
                    {
                        if (b.Contains(stat))
                        {
                            // Only non-core lines with item_type 0 count toward the received
                            // quantity. Core lines are still listed for privileged users.
                            if (i.is_core == 0 && i.item_type == 0)
                            {
                                recQty += i.qty;
                                Recieved = true;
                            }

                            // The returned flag, 0, 1 or 2 from isReturned, is handed to the child
                            // item for display.
                            int isr = isReturned(prlist, inv, i);
                            if (SessionInfo.Instance.IsManagerOrEstim() || SessionInfo.Instance.CheckRoleAct(RoleActionsTypes.SHOW_CASE_TABS))
                            {
                                if (i.is_core == 0)
                                {
                                    totl += i.net * i.qty;
                                }
                                InvHeader.Visibility = Visibility.Visible;
                                InvList.Children.Add(new PartInvToolItem(inv, i, isr, item.act_price));
                            }
                        }
                        else
                        {
                            var isr = isReturned(prlist, inv, i);
                            if (SessionInfo.Instance.IsManagerOrEstim() || SessionInfo.Instance.CheckRoleAct(RoleActionsTypes.SHOW_CASE_TABS))
                            {
                                InvHeader.Visibility = Visibility.Visible;
                                InvList.Children.Add(new PartInvToolItem(inv, i, isr, item.act_price));
                            }
                        }

                        // A non-core line on a status-6 invoice reverses its quantity and net. For
                        // example, 2 received on a status-1 invoice and 1 on a status-6 invoice
                        // leave recQty at 1.
                        if (stat == 6 && i.is_core == 0)
                        {
                            recQty -= i.qty;
                            totl -= i.net * i.qty;
                        }
                    }
                    else if (p != null && p.id == i.id && p.id != 0)
                    {
                        // This branch handles invoice-item rows matched by their own nonzero id.
                        // Unlike the first branch, it counts non-core lines without checking
                        // item_type.
                        if (b.Contains(stat))
                        {
                            if (i.is_core == 0)
                            {
                                recQty += i.qty;
                                Recieved = true;
                            }

                            var isr = isReturned(prlist, inv, i);
                            if (SessionInfo.Instance.IsManagerOrEstim() || SessionInfo.Instance.CheckRoleAct(RoleActionsTypes.SHOW_CASE_TABS))
                            {
                                if (i.is_core == 0)
                                {
                                    totl += i.net * i.qty;
                                }

                                InvHeader.Visibility = Visibility.Visible;
                                InvList.Children.Add(new PartInvToolItem(inv, i, isr, item.act_price));
                            }
                        }
                        else
                        {
                            var isr = isReturned(prlist, inv, i);
                            if (SessionInfo.Instance.IsManagerOrEstim() || SessionInfo.Instance.CheckRoleAct(RoleActionsTypes.SHOW_CASE_TABS))
                            {
                                InvHeader.Visibility = Visibility.Visible;
                                InvList.Children.Add(new PartInvToolItem(inv, i, isr, item.act_price));
                            }
                        }

                        if (stat == 6 && i.is_core == 0)
                        {
                            recQty -= i.qty;
                            totl -= i.net * i.qty;
                        }
                    }
                }
            }

            // With not_set_rec, only the quantities and child list are updated. Store parts,
            // colours, ReceivedSpan and the amount are all left alone.
            if (not_set_rec) { return; }
            if (store_parts != null)
            {
                // Store parts only add child items for privileged users and do not change recQty.
                foreach (var sp in store_parts)
                {
                    if (SessionInfo.Instance.IsManagerOrEstim() || SessionInfo.Instance.CheckRoleAct(RoleActionsTypes.SHOW_CASE_TABS))
                    {
                        InvHeader.Visibility = Visibility.Visible;
                        InvList.Children.Add(new PartInvToolItem(sp, detail));
                    }
                }
            }

            // The row counts as received only when recQty reaches the line quantity. For example,
            // qty 3 with 2 received resets Recieved to false.
            if (recQty < item.qty)
            {
                Recieved = false;
            }
            else
            {
                if (Recieved)
                {
                    mBorder.Background = "#FF0E8057".ToBrushColor();
                }
            }

            if (!Recieved)
            {
                // As a fallback, a line_paid parameter stored for this envelope and db reference
                // marks the line as paid.
                var paid = DefaultData.Instance.GetDetParam(item.envelope_id, item.db_reference).FirstOrDefault(i => i.param == "line_paid");
                if (paid != null)
                {
                    mBorder.Background = "#FF0E8057".ToBrushColor();
                    Recieved = true;
                }
            }

            if (!Recieved)
            {
                // As a further fallback, a report exception of type PAID or CUSTOM_NET that
                // matches the line also marks it as received.
                var r = DefaultData.Instance.ReportExceptions.FirstOrDefault(i => (i.Check(item.line_description, item.db_reference) &&
                (i.Type() == ReportExceptionType.PAID || i.Type() == ReportExceptionType.CUSTOM_NET)));
                if (r != null)
                {
                    mBorder.Background = "#FF0E8057".ToBrushColor();
                    Recieved = true;
                }
            }

            ReceivedSpan.Content = recQty.ToString();
            if (ExcRecieved)
            {
                mBorder.Background = "#FF0E8057".ToBrushColor();
                Recieved = true;
            }

            // Over-receipt against the ordered Qty turns RecBlock red, otherwise it is made
            // transparent.
            if (recQty > Qty)
            {
                RecBlock.Background = "#FFE00606".ToBrush();
            }
            else
            {
                RecBlock.Background = "#00F9F9F9".ToBrush();
            }

            SetAmnt(totl);
        }

        /// <summary>
        /// A zero total, or a row with no estimate detail, keeps the amount set by the constructor.
        /// Otherwise the List background turns red when the invoice total exceeds qty times
        /// act_price and blue when it is below.
        /// </summary>
        private void SetAmnt(decimal totl)
        {
            if (totl == 0) { return; }
            if (detail == null) { return; }
            Amnt.Text = totl.ToString("F2");
            var lls = ((decimal)detail.qty * detail.act_price);
            if (totl > lls)
            {
                List.Background = "#FFE00606".ToBrush();
            }
            else if (totl < lls)
            {
                List.Background = "#FF3F04BD".ToBrush();
            }

            if (detail.act_price > 0 && detail.qty > 0)
            {
                // Gross profit is 100 minus the total as a percentage of the estimate amount. For
                // example, act_price 50, qty 2 and a total of 80 give "20.00%". The guard prevents
                // division by zero.
                GP.Text = (100.0M - ((totl / (detail.act_price * detail.qty) * 100.0M))).ToString("F2") + "%";
            }

            //Just for beauty))
            for (int i = 0; i < InvList.Children.Count; i++)
            {
                // Each child that is not returned and not on status 5 or 6 is removed and
                // reinserted at index 1, which moves these plain invoice lines up near the top of
                // InvList.
                if (i < InvList.Children.Count)
                {
                    if (InvList.Children[i] is PartInvToolItem)
                    {
                        var item = (PartInvToolItem)InvList.Children[i];
                        if (item.isr == 0 && item.stat != 5 && item.stat != 6)
                        {
                            InvList.Children.Remove(item);
                            InvList.Children.Insert(1, item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches invoice items to this scheduled part only within the same vendor, by nonzero
        /// db_ref, by OEM or alt numbers longer than five characters compared in either direction,
        /// or by an equal non-empty description. No status filter applies, and Recieved is only
        /// ever set to true here.
        /// </summary>
        public void SetRecieveSch(List<WHInvoice> wprlist)
        {
            if (wprlist == null) { return; }
            if (scp == null) { return; }
            var item = scp;
            recQty = 0;
            foreach (var envelope in wprlist)
            {
                foreach (var inv in envelope.Items)
                {
                    if ((inv.db_ref != 0 && inv.db_ref == item.db_ref && envelope.vendor_id == item.vendor_id) ||
                        (((inv.oem_number == item.oem_number && inv.oem_number.Length > 5) ||
                        (inv.oem_number == item.alt_num && inv.oem_number.Length > 5) ||
                        (inv.alt_num == item.alt_num && inv.alt_num.Length > 5) ||
                        (inv.alt_num == item.oem_number && inv.alt_num.Length > 5) ||
                        (inv.description == item.line_description && inv.description.Length > 0)) && envelope.vendor_id == item.vendor_id))
                    {
                        mBorder.Background = "#FF0E8057".ToBrushColor();
                        recQty += inv.qty;
                        Recieved = true;
                    }
                }
            }

            if (recQty > Qty)
            {
                RecBlock.Background = "#FFE00606".ToBrush();
            }
            else
            {
                RecBlock.Background = "#00F9F9F9".ToBrush();
            }
        }

        /// <summary>
        /// Replaces the nested scheduled rows with one new scheduled-part row per entry in psh,
        /// each paired with a day label in SchDaysList. COUNTSch shows how many there are.
        /// </summary>
        public void SetSchPart(List<WHPart> psh)
        {
            SchList.Children.Clear();
            psheduled = psh;
            COUNTSch.Text = psh.Count.ToString();
            SchDaysList.Children.Clear();

            foreach (var sp in psh)
            {
                // Fractional days from today's midnight. For example, a date_use of tomorrow at
                // 10:00 gives about 1.42, which falls in the "[1 tomorrow]" range.
                var days = (sp.date_use - DateTime.Today).TotalDays;

                var it = new CaseFlowPartRow(sp);
                it.Desc.Text = "";
                it.OEM.Text = "";
                it.CheckBox.Visibility = Visibility.Collapsed;
                SchList.Children.Add(it);

                // A type-2 scheduled part recolours this parent row's border, not the nested row.
                if (sp.type == 2)
                {
                    mBorder.Background = "#FF555F3B".ToBrush();
                }

                var lb = new Label
                {
                    Padding = new Thickness
                    {
                        Bottom = 0,
                        Top = 0,
                        Left = 0,
                        Right = 0
                    },
                    Foreground = "#FFF".ToBrush()
                };
                if (days < 0)
                {
                    lb.Background = "#FFC51111".ToBrush();
                }

                // The default label is whole days, and later checks override it in order: (-1, 1)
                // gives today, [1, 2) gives tomorrow, and beyond 30 days either way gives a month
                // label. For example, -45 gives "[< month]" on red.
                lb.Content = "[" + days.ToString("F0") + " days]";
                if (days < 1 && days > -1)
                {
                    lb.Content = "[0 today]";
                }
                if (days < 2 && days >= 1)
                {
                    lb.Content = "[1 tomorrow]";
                }
                if (days < -30 || days > 30)
                {
                    lb.Content = "[" + (days < 0 ? "<" : ">") + " month]";
                }

                SchDaysList.Children.Add(lb);
            }
        }

        /// <summary>
        /// Opens the scheduling dialog, but only for estimate rows.
        /// </summary>
        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            if (detail != null)
            {
                AddScedulePart win = new AddScedulePart(detail);
                win.ShowDialog();
            }
        }

        /// <summary>
        /// Sets the check mark's visibility and isChecketd together so they cannot disagree.
        /// </summary>
        public void SetCheck(bool val)
        {
            if (val)
            {
                Gal.Visibility = Visibility.Visible;
                isChecketd = true;
            }
            else
            {
                Gal.Visibility = Visibility.Hidden;
                isChecketd = false;
            }
        }

        /// <summary>
        /// Mouse-driven toggle of the same pair that SetCheck sets.
        /// </summary>
        private void CheckChange(object sender, MouseButtonEventArgs e)
        {
            if (isChecketd)
            {
                Gal.Visibility = Visibility.Hidden;
                isChecketd = false;
            }
            else
            {
                Gal.Visibility = Visibility.Visible;
                isChecketd = true;
            }
        }

        /// <summary>
        /// After the dialog confirms, SetRecieve runs with an empty list, so the paid check
        /// recolours the row. recQty becomes zero and the existing invoice children stay in
        /// InvList.
        /// </summary>
        private void SetPaid_Click(object sender, RoutedEventArgs e)
        {
            if (detail == null)
                return;
            SetPaidLineWindow win = new SetPaidLineWindow(detail);
            var res = win.ShowDialog();
            if (res.HasValue && res.Value)
            {
                SetRecieve(new List<WHInvoice>());
            }
        }

        /// <summary>
        /// After confirmation, line_paid is deleted both through DataReader and from the
        /// DefaultData cache, then the received state is recomputed with an empty invoice list.
        /// </summary>
        private void UnSetPaid_Click(object sender, RoutedEventArgs e)
        {
            if (detail != null && WMessageBox.Show("Mark this line as never received?", true, true, false) == DialogResult.OK)
            {
                DataReader.DeleteDetParam(detail.envelope_id, detail.db_reference, "line_paid");
                DefaultData.Instance.DeleteDetParam(detail.envelope_id, detail.db_reference, "line_paid");
                SetRecieve(new List<WHInvoice>());
            }
        }

        /// <summary>
        /// Opens the report-exception dialog for estimate rows only.
        /// </summary>
        private void MenuItem_Click_4(object sender, RoutedEventArgs e)
        {
            if (detail != null)
            {
                AddReportExceptionWindow win = new AddReportExceptionWindow(detail);
                win.ShowDialog();
            }
        }

        /// <summary>
        /// Case-insensitive substring search of s in the alt number, OEM number and description of
        /// each invoice child's item. Children with a null item, such as store-part entries, are
        /// skipped.
        /// </summary>
        public bool CheckInvLines(string s)
        {
            foreach (var ch in InvList.Children)
            {
                if (ch is PartInvToolItem)
                {
                    if (((PartInvToolItem)ch).item != null)
                    {
                        var item = ((PartInvToolItem)ch).item;
                        if (item.alt_num.ToString().ToUpper().Contains(s.ToUpper()) ||
                            item.oem_number.ToString().ToUpper().Contains(s.ToUpper()) ||
                            item.description.ToString().ToUpper().Contains(s.ToUpper()))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// An empty filter matches every row. The row's own source is checked in the order detail,
        /// p, scp, then the invoice children. A row with no source always matches.
        /// </summary>
        public bool CheckFilter(string s)
        {
            if (String.IsNullOrEmpty(s))
            {
                return true;
            }
            s = s.ToUpper();

            if (detail != null)
            {
                if (detail.line_description.ToUpper().Contains(s) ||
                    detail.oem_number.ToUpper().Contains(s) ||
                    detail.alt_num.ToUpper().Contains(s))
                {
                    return true;
                }
                else if (CheckInvLines(s))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (p != null)
            {
                if (p.description.ToUpper().Contains(s) ||
                    p.oem_number.ToUpper().Contains(s) ||
                    p.alt_num.ToUpper().Contains(s))
                {
                    return true;
                }
                else if (CheckInvLines(s))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (scp != null)
            {
                if (scp.line_description.ToUpper().Contains(s) ||
                   scp.oem_number.ToUpper().Contains(s) ||
                   scp.alt_num.ToUpper().Contains(s))
                {
                    return true;
                }
                else if (CheckInvLines(s))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Keeps only history entries of type 51 and passes them to every invoice child.
        /// </summary>
        public void SetTransfered(List<StatUSHistory> h_stats)
        {
            var stats = h_stats.Where(i => i.type == 51).ToList();
            foreach (var ch in InvList.Children)
            {
                if (ch is PartInvToolItem)
                {
                    (ch as PartInvToolItem).SetTransfered(stats);
                }
            }
        }

        /// <summary>
        /// Double-clicking a TextBox copies its text to the clipboard.
        /// </summary>
        private void OEM_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBox)
            {
                Clipboard.SetText((((TextBox)sender)).Text);
            }
        }

        /// <summary>
        /// Removes the scheduled row from its parent before awaiting the delete, so the row
        /// disappears even while the call is pending.
        /// </summary>
        private async void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (scp != null)
            {
                ControlHelper.RemoveFromParent(this);
                await DataReader.DelWHPart(scp);
            }
        }

        /// <summary>
        /// Only after the vendor dialog is confirmed with a vendor, and only when PTVendor is
        /// non-empty, PTVendor is added as an alias and the vendor is saved. The DefaultData cache
        /// is updated only when the save returns a positive id.
        /// </summary>
        private async void AddVendorAlias_Click(object sender, RoutedEventArgs e)
        {
            var win = new Tools.miniForms.AddVendorWindow(false);
            win.ShowDialog();

            if (win.DialogResult.HasValue)
            {
                if (win.DialogResult.Value)
                {
                    var temp = win.vendor;
                    if (temp != null)
                    {
                        if (!String.IsNullOrEmpty(PTVendor))
                        {
                            temp.AddAlias(PTVendor);

                            temp.vendor_id = await DataReader.SaveNewVendor(win.vendor);

                            if (temp.vendor_id > 0)
                            {
                                DefaultData.Instance.SaveVendor(temp);
                            }
                        }

                    }
                }
            }
        }

    }
}
