using IxroVio.Data;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// A row of the vendor invoice lists: a vendor with its invoices under it (PartsTable), or one
    /// invoice with its lines under it. A click on the row opens or closes what is under it.
    /// Status (f_status): 5 waiting for return (a credit still to come), 6 returned and 7 repair credit
    /// count against the total.
    /// </summary>
    public partial class WHInvoiceRow : UserControl
    {
        public WHInvRowType type = WHInvRowType.NONE;
        public int vendor;
        public WHInvoice inv;

        /// <summary>
        /// A vendor's row; its invoices are listed under it (open at once when shown as search results)
        /// </summary>
        public WHInvoiceRow(int vendor_id, string name, List<WHInvoice> invoices, bool srch)
        {
            InitializeComponent();
            type = WHInvRowType.VENDOR;
            vendor = vendor_id;
            Date.Content = string.IsNullOrEmpty(name) ? "No Vendor" : name;
            Date.FontWeight = FontWeights.Bold;
            CheckRow.Visibility = Visibility.Visible;
            foreach (var i in invoices.OrderBy(i => i.date_invoice))
                PartsTable.Children.Add(new WHInvoiceRow(i, PartsTable.Children.Count, false, ""));
            InvNo.Content = invoices.Count + " inv.";
            ShowTotal();
            PartsTable.Visibility = srch ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// An invoice's row (count: its place in the list); open shows its lines, srch marks the lines that hold it
        /// </summary>
        public WHInvoiceRow(WHInvoice _inv, int count, bool open = false, string srch = "")
        {
            InitializeComponent();
            type = WHInvRowType.INVOICE;
            inv = _inv;
            vendor = inv.vendor_id;
            if (count % 2 == 1)
                Head.Background = "#14FFFFFF".ToBrush();
            Date.Content = inv.date_invoice.ToString("MM/dd/yyyy");
            Date.Tag = inv.date_invoice;
            InvNo.Content = inv.inv_no;
            RoNum.Content = string.IsNullOrEmpty(inv.ro_num) ? "" : "RO " + inv.ro_num;
            WHPay.Content = GetWhoPayName(inv.GetIntPar("who_pay"));
            Stait.Content = GetStatusName(inv.GetStatus());
            if (inv.GetStatus() == 5)
                Head.Background = "#FFFF4500".ToBrush();
            ShowTotal();
            Total.Tag = inv.total;
            SetListInvSrch(inv.Items, open, srch);
        }

        /// <summary>
        /// Who pays for an invoice (its who_pay param) as the invoice window names it
        /// </summary>
        public static string GetWhoPayName(int who_pay)
        {
            switch (who_pay)
            {
                case 0: return "BD";
                case 1: return "MSO";
                case 2: return "Ins";
                case 3: return "Outward Line";
                case 4: return "Employee Payroll";
                case 5: return "OTHER";
            }
            return "";
        }

        /// <summary>
        /// An invoice's status (its f_status param) as the invoice window names it
        /// </summary>
        public static string GetStatusName(int status)
        {
            switch (status)
            {
                case 5: return "Return (Waiting for pick up)";
                case 6: return "Returned";
                case 7: return "Repair credit";
            }
            return "New";
        }

        /// <summary>
        /// The total that counts (returned and repair credits count negative; invoices waiting for
        /// return count apart, in ftotal as a negative credit)
        /// </summary>
        public decimal GetTotal(out double ftotal)
        {
            ftotal = 0;
            if (type == WHInvRowType.INVOICE)
            {
                decimal t = inv.total;
                int status = inv.GetStatus();
                if ((status == 6 || status == 7) && t > 0)
                    t = -t;
                if (status == 5)
                {
                    ftotal = -(double)Math.Abs(t);
                    return 0;
                }
                return t;
            }
            decimal total = 0;
            foreach (var r in PartsTable.Children.OfType<WHInvoiceRow>())
            {
                total += r.GetTotal(out double f);
                ftotal += f;
            }
            return total;
        }

        private void ShowTotal()
        {
            decimal t = GetTotal(out double credit);
            Total.Content = t.ToString("F2");
            if (type == WHInvRowType.INVOICE && inv.GetStatus() == 5)
                Total.Content = credit.ToString("F2");
            else if (type == WHInvRowType.VENDOR && credit != 0)
                Stait.Content = "Waiting for return: " + credit.ToString("F2");
        }

        /// <summary>
        /// Marks the invoices that a statement of this vendor covers (their invoice date in its period)
        /// </summary>
        public void CheckStait(List<WHStaitment> rows)
        {
            var mine = rows.Where(s => s.vendor_id == vendor).ToList();
            int n = 0;
            foreach (var r in PartsTable.Children.OfType<WHInvoiceRow>())
            {
                long d = r.inv.date_invoice.GetUnixTime();
                var st = mine.FirstOrDefault(s => s.date_from <= d && d <= s.date_to);
                if (st != null)
                {
                    r.Stait.Content = GetStatusName(r.inv.GetStatus()) + " / statement " + (st.status == 0 ? "Locked" : "Open");
                    n++;
                }
            }
            if (n > 0)
                InvNo.Content = PartsTable.Children.Count + " inv., " + n + " in statements";
        }

        /// <summary>
        /// Lists the invoice's lines under it (shown or not); the lines holding srch are marked
        /// </summary>
        public void SetListInvSrch(List<WHInvoiceItem> items, bool show, string srch)
        {
            PartsTable.Children.Clear();
            foreach (var it in items)
            {
                var l = new Label
                {
                    Content = it.oem_number + "  " + it.description + "  x" + it.qty + "  " + it.net.ToString("F2"),
                    Tag = it
                };
                if (Holds(it, srch))
                    l.FontWeight = FontWeights.Bold;
                PartsTable.Children.Add(l);
            }
            PartsTable.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Whether the invoice holds the text (its number, RO or a line's part number or description);
        /// with hide, a row that does not is hidden. The lines holding it are marked.
        /// </summary>
        public bool SearchInv(string srch, bool hide)
        {
            bool found = string.IsNullOrEmpty(srch) || Contains(inv.inv_no, srch) || Contains(inv.ro_num, srch);
            foreach (var l in PartsTable.Children.OfType<Label>())
            {
                bool h = l.Tag is WHInvoiceItem it && Holds(it, srch);
                l.FontWeight = h ? FontWeights.Bold : FontWeights.Normal;
                found |= h;
            }
            if (hide)
                Visibility = found ? Visibility.Visible : Visibility.Collapsed;
            return found;
        }

        private static bool Holds(WHInvoiceItem it, string srch) =>
            !string.IsNullOrEmpty(srch) && (Contains(it.oem_number, srch) || Contains(it.description, srch) || Contains(it.alt_num, srch));

        private static bool Contains(string s, string part) =>
            s != null && s.ToUpper().Contains(part.Trim().ToUpper());

        public void RemoveFromParent()
        {
            ControlHelper.RemoveFromParent(this);
        }

        private void Head_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PartsTable.Visibility = PartsTable.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
