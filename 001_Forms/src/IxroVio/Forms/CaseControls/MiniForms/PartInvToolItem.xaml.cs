/*
 * Shows one part line as a compact row, filled in one of two modes. The first constructor fills it
 * from a warehouse invoice item, compares its list price with an estimate, and colors and labels
 * it by invoice status and item type. The second constructor fills it from a stored material item
 * and swaps which edit buttons show. Mouse handlers open invoice, vendor or return windows using
 * whichever fields the chosen constructor set, so inv and item, or env, det and whpart, stay null
 * depending on the mode. SetTransfered walks status history rows, lists those that CheckTransfer
 * ties to this invoice and item, and shows a plate for the last recipient.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Controls.mForms;
using IxroVio.Forms.WHouse.Items;
using IxroVio.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Interaction logic for PartInvToolItem.xaml
    /// </summary>
    public partial class PartInvToolItem : UserControl
    {
        /// <summary>
        /// Set only by the invoice constructor. In material mode it stays null, so CheckTransfer
        /// returns false and InvVendor_MouseDown does nothing.
        /// </summary>
        public WHInvoice inv;
        /// <summary>
        /// env and det are set only by the material constructor, and Label_MouseDown passes both to
        /// AddPartInvoice.
        /// </summary>
        public WFItem env;
        DetailItem det;
        /// <summary>
        /// Set only by the material constructor; EditOrigBtn_MouseDown reads the invoice id from
        /// it.
        /// </summary>
        public WHMaterialItem whpart;
        /// <summary>
        /// Null in material mode, so the return button and checkbox handlers ignore clicks there.
        /// </summary>
        public WHInvoiceItem item;
        /// <summary>
        /// stat keeps the invoice status read at construction; an isr value of 2 collapses the
        /// whole control.
        /// </summary>
        public int isr = 0, stat;
        public PartInvToolItem(WHInvoice _inv, WHInvoiceItem p, int isr,decimal est_list)
        {
            InitializeComponent();
            this.isr = isr;
            inv = _inv;
            int stt = inv.GetStatus();
            stat = stt;
            item = p;
            InvDate.Content = inv.date_invoice.ToString("M/d/yy");
            InvNo.Content = inv.inv_no;
            // The list price is highlighted only when it differs from est_list, with one color
            // when the estimate is lower and another when it is higher. For example, estimate 40
            // and list 50 take the first color; equal values keep the default background.
            if (p.list != est_list)
            {
                if (est_list < p.list)
                {
                    List.Background = "#FFD61717".ToBrushColor();
                }
                else
                {
                    List.Background = "#FF3F04BD".ToBrushColor();
                }
            }

            // Statuses 0 and 1 show the return button, and the other listed statuses add text or
            // recolor the border; any other status keeps the defaults. The item-type switch and
            // the isr check run afterwards and can overwrite mBorder's background set here.
            switch (stt)
            {
                case 0:
                case 1:
                    ReturnBtn.Visibility = Visibility.Visible;
                    break;
                case (int)WHStatus.WaitingForReturn:
                    InvDate.Content += " Waiting for return";
                    mBorder.Background = "#FF6B6C69".ToBrushColor();
                    break;
                case (int)WHStatus.Returned:
                    InvDate.Content += " Returned";
                    mBorder.Background = "#333".ToBrushColor();
                    break;
                case (int)WHStatus.CoreNotReturned:
                    // This replaces InvNo entirely, and the item-type switch below may still
                    // append its suffix.
                    InvNo.Content = inv.inv_no + " REP";
                    mBorder.Background = "#333".ToBrushColor();
                    break;
            }

            // Back orders and special items get a suffix and a highlight border, except when the
            // invoice is Returned, which keeps the dark border.
            switch (p.item_type)
            {
                case (int)WHInvItemType.BackOrder:
                    InvNo.Content += " BO";
                    if (stt == (int)WHStatus.Returned)
                    {
                        mBorder.Background = "#333".ToBrushColor();
                    }
                    else
                    {
                        mBorder.Background = "#FFA3AA09".ToBrushColor();
                    }
                    break;
                case (int)WHInvItemType.Special:
                    InvNo.Content += " S";
                    if (stt == (int)WHStatus.Returned)
                    {
                        mBorder.Background = "#333".ToBrushColor();
                    }
                    else
                    {
                        mBorder.Background = "#FFA3AA09".ToBrushColor();
                    }
                    break;
            }

            // Runs last, so it overrides every border color set above before hiding the control.
            if(isr==2)
            {
                mBorder.Background = "#333".ToBrushColor();
                this.Visibility = Visibility.Collapsed;
            }
            var ditm = SubletVendor.Instance.GetVendorName(inv.vendor_id);
            // The vendor name is cut to 20 characters for the row, and the tooltip keeps the full
            // name.
            InvVendor.Text = ditm.Length > 20 ? ditm.Substring(0, 20) : ditm.ToString();
            VendorTool.Content = ditm;
            Desc.Content = item.description.Length > 20 ? item.description.Substring(0, 20) : item.description.ToString();
            DescTool.Content = item.description.ToString();
            Net.Content = item.net.ToString("F2");
            Qty.Content = item.qty;
            List.Content = item.list.ToString("F2");

            // Shows 100 minus net as a percent of list; net 30 and list 50 give "40.00%". Skipping
            // non-positive list avoids dividing a decimal by zero, which would throw, and leaves
            // GP blank.
            if (item.list > 0)
            {
                GP.Content = (100 - (item.net / item.list * 100)).ToString("F2") + "%";
            }

        }

        /// <summary>
        /// The envelope for det.envelope_id must be loaded into env here because Label_MouseDown
        /// needs it later.
        /// </summary>
        public PartInvToolItem(WHMaterialItem p, DetailItem _det)
        {
            InitializeComponent();
            det = _det;
            DefaultData.Instance.GetItem(det.envelope_id, out env, false, false);

            SetPlace(p);

            whpart = p;
            Desc.Content = p.description.Length > 20 ? p.description.Substring(0, 20) : p.description.ToString();
            InvDate.Content = p.date.ToString("M/d/yy");
            DescTool.Content = p.description.ToString();
            EditBtnBrdr.Visibility = Visibility.Collapsed;
            EditOrigBtnBrdr.Visibility = Visibility.Visible;
            AddStoreInv.Visibility = Visibility.Visible;
            Qty.Content = p.qty;
            double net = 0;
            p.GetDoubleData(WHMaterialItemVars.CRG_NET, out net);
            // A net value that is zero or negative is shown as blank text rather than "0.00".
            Net.Content = net > 0 ? net.ToString("F2") : "";
            mBorder.Background = "#FF010157".ToBrushColor();
        }

        /// <summary>
        /// Builds the store label from PART_REC_IN_STORE plus the stored place. Labels longer than
        /// 15 characters are cut to 13, so an 18-character label shows 13, and the tooltip keeps
        /// the full text.
        /// </summary>
        private void SetPlace(WHMaterialItem it)
        {
            string place = "";
            it.GetStringData(WHMaterialItemVars.STORE_IN, out place);
            var storep = PartHelper.GetStoredPlace(place);
            var pTReceived = StringVars.PART_REC_IN_STORE + " " + storep;
            InvNo.Content = pTReceived.Length > 15 ? pTReceived.Substring(0, 13) : pTReceived;
            InvNoToolTip.Content = pTReceived;
        }

        private void EditBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AddPartInvoice rp = new AddPartInvoice(inv, false, false, false);
            rp.ShowDialog();
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AddPartInvoice rp = new AddPartInvoice(env, det, whpart);
            rp.ShowDialog();
        }

        /// <summary>
        /// If GetReturnWHItems reports true, the return invoices window opens. Otherwise the source
        /// invoice is looked up by item.invoice_id and a new invoice built from it, marked
        /// WaitingForReturn with who_pay Wh in both its fields and its Params, opens non-modally
        /// with the source date. When no invoice matches, nothing happens.
        /// </summary>
        private void ReturnBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (item == null) return;
            List<WHInvoiceItem> repItems;
            if (DefaultData.Instance.GetReturnWHItems(out repItems))
            {
                WHReturnInvoicesWindow wp = new WHReturnInvoicesWindow();
                wp.Show();
            }else {
                var whInvoice = DefaultData.Instance.whInvoices.FirstOrDefault(x => x.id == item.invoice_id);
                if(whInvoice != null)
                {
                    WHInvoice inv = new WHInvoice(whInvoice)
                    {
                        Params = { new WHInvoiceParam(){invoice_id = 0, param = "f_status",value = ((int)WHStatus.WaitingForReturn).ToString() }, new WHInvoiceParam(){ invoice_id = 0, param = "who_pay",value = ((int)WHClaim.Wh).ToString()} },
                        f_status = (int)WHStatus.WaitingForReturn,
                        who_pay = (int)WHClaim.Wh
                    };
                    // Leaves this row's item as the only item on the new invoice.
                    inv.Items.Clear();
                    inv.Items.Add(item);
                    
                    new AddPartInvoice(inv, false, false, false) { notCreateCoreReturn =  true, cur_inv_date = whInvoice.date_invoice, Topmost = true }.Show();
                }
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Adds to the shared return_whitems list; unchecking removes the item through
            // DelReturnWHItem.
            if (item != null)
                DefaultData.Instance.return_whitems.Add(item);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (item != null)
                DefaultData.Instance.DelReturnWHItem(item);
        }

        /// <summary>
        /// Appends one "time user -&gt; recipient" line per matching row without clearing the text
        /// first, so a second call repeats the lines. Only the last matching row with a positive
        /// pid sets the plate, and any exception is swallowed, leaving whatever output was already
        /// written.
        /// </summary>
        public void SetTransfered(List<StatUSHistory> hrows)
        {
            try {
                WFStatHistoryWData lasthrow = null;
                foreach (var r in hrows)
                {
                    WFStatHistoryWData newData = new WFStatHistoryWData(r);
                    if (CheckTransfer(newData))
                    {
                        lasthrow = newData;
                        transferHistory.Text += newData.start_datetime.ToString() + " " + DefaultData.Instance.GetNameOfUser(newData.user_id) + " -> " + DefaultData.Instance.GetNameOfUser(newData.pid) + "\r\n";
                    }
                }
                if (lasthrow != null && lasthrow.pid > 0)
                {
                    var uu = DefaultData.Instance.GetUsers(lasthrow.pid);
                    if (uu != null)
                    {
                        TransferUser.Children.Clear();
                        NewPlate forautoc = new NewPlate(uu.abbr, uu.color,uu,false);
                        TransferUser.Children.Add(forautoc);
                    }

                }
            }
            catch { }
        }

        /// <summary>
        /// A row matches when it names this invoice, by inv_id or, when that is 0, by inv_no, and
        /// also names this item. The item matches by equal positive db_ref, or else by description
        /// ignoring case and outer spaces, so " Filter " matches "FILTER".
        /// </summary>
        bool CheckTransfer(WFStatHistoryWData wdata)
        {
            long inv_id;
            int db_ref;
            string inv_description;
            if (wdata.GetLongData("inv_id", out inv_id))
            {
                if(inv == null)
                {
                    return false;
                }else if(inv.id == inv_id)
                {
                    wdata.GetIntData("db_ref",out db_ref);
                    wdata.GetStringData("description", out inv_description);

                    if (item == null)
                    {
                        return false;
                    }
                    else if (db_ref > 0 && item.db_ref > 0 && item.db_ref == db_ref)
                    {
                        return true;
                    }else if(!string.IsNullOrEmpty(inv_description) && (!string.IsNullOrEmpty(item.description) && (inv_description.ToUpper().Trim() == item.description.ToUpper().Trim())))
                    {
                        return true;
                    }
                }
            }
            string inv_no;
            // This fallback runs only when the row gave inv_id 0, which lets rows without an
            // invoice id still match by invoice number.
            if(inv_id == 0 && wdata.GetStringData("inv_no",out inv_no))
            {
                if (inv == null)
                {
                    return false;
                }
                else if (inv.inv_no == inv_no)
                {
                    wdata.GetIntData("db_ref", out db_ref);
                    wdata.GetStringData("description", out inv_description);

                    if (item == null)
                    {
                        return false;
                    }
                    else if (db_ref > 0 && item.db_ref > 0 && item.db_ref == db_ref)
                    {
                        return true;
                    }
                    else if (!string.IsNullOrEmpty(inv_description) && (!string.IsNullOrEmpty(item.description) && (inv_description.ToUpper().Trim() == item.description.ToUpper().Trim())))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void InvVendor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Works only in invoice mode and only when the vendor id is positive.
            if(inv != null && inv.vendor_id > 0)
            {
                PhoneBookWindow pb = new PhoneBookWindow(inv.vendor_id);
                pb.Show();
            }
        }

        private void EditOrigBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            long invid;
            whpart.GetLongData(WHMaterialItemVars.INVOICE_ID, out invid);
            // A non-positive invoice id shows a message instead of opening the invoice form.
            if (invid > 0)
            {
                AddPartInvoice rp = new AddPartInvoice(invid, false,false);
                rp.ShowDialog();
            }
            else
            {
                WMessageBox.Show("No invoice found",false,false,false);
            }
        }
    }
}
