using IxroVio.Data;
using IxroVio.Data.EstimateRules;
using IxroVio.Data.PAYROLL;
using IxroVio.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// A line of the case's estimate in the case window (CaseNewFlow's STackTAble): number, operation, description,
    /// part number, quantity, price, labor type, hours and amount, and the user it is assigned to (the context menu
    /// of that column assigns it, or opens CustomHoursWindow for its custom hours and their leftovers). A line that
    /// a line rule wants and the estimate lacks has est_rule and no detail.
    /// </summary>
    public partial class CaseFlowDetRow : UserControl
    {
        public DetailItem detail = null;
        public EstLineRuleTpl est_rule = null;
        public string EstSystem { get; set; } = "";
        /// <summary>the row is built: a change of the description after that is a translation (the original stays as its tooltip)</summary>
        public bool RowLoaded = false;
        /// <summary>the next CheckPex applies the payroll exceptions that match the line (assignments)</summary>
        public bool isAddPex = false;
        public bool isChecked = false;
        private readonly List<WHInvoiceItem> prlist = new List<WHInvoiceItem>();

        public CaseFlowDetRow(DetailItem d, List<WHInvoiceItem> _prlist)
        {
            InitializeComponent();
            detail = d;
            if (_prlist != null)
                prlist = _prlist;
            LineNo.Text = d.line_number.ToString();
            Oper.Text = d.operation_type;
            LabelDesc.Text = d.line_description;
            OEM.Text = d.oem_number;
            Qty.Text = d.qty.ToString();
            Price.Text = d.act_price != 0 ? d.act_price.ToString("F2") : "";
            Lab.Content = d.labor_type;
            decimal hours = d.GetExcAmntHours();
            Hours.Text = d.labor_included ? "INC" : hours != 0 ? hours.ToString("F2") : "";
            if (d.GetDecimalParam("custom_hours", out decimal _))
                Hours.ToolTip = "Custom hours";
            LabAmnt.Text = d.labor_amount != 0 ? d.labor_amount.ToString("F2") : "";
            SetReceived();
            SetAssgnMenu();
            SetAssUser(false, -99);
            CheckPex(false);
            RowLoaded = true;
        }

        /// <summary>
        /// A line the company's line rules add to estimates like this one
        /// </summary>
        public CaseFlowDetRow(EstLineRuleTpl tpl)
        {
            InitializeComponent();
            est_rule = tpl;
            Oper.Text = tpl.operation;
            LabelDesc.Text = tpl.desc;
            LabelDesc.ToolTip = "Missing line (line rule): add it to the estimate";
            Qty.Text = tpl.qty.ToString();
            Price.Text = tpl.price != 0 ? tpl.price.ToString("F2") : "";
            Lab.Content = tpl.labor_type;
            Hours.Text = tpl.hours != 0 ? tpl.hours.ToString("F2") : "";
            CheckBox.Visibility = Visibility.Hidden;
            AssUser.IsEnabled = false;
            DTableRow.Background = "#FF48632E".ToBrush();
            RowLoaded = true;
        }

        // a part line: how many of it the case's invoices brought (their lines of the same line or part number)
        private void SetReceived()
        {
            if (!EstimateLine.IsPartLine(detail))
                return;
            int rec = prlist.Where(i => i.is_core == 0 && ((i.db_ref != 0 && i.db_ref == detail.db_reference)
                || (i.unique_seq != 0 && i.unique_seq == detail.unique_sequence)
                || (!string.IsNullOrEmpty(i.oem_number) && i.oem_number == detail.oem_number))).Sum(i => i.qty);
            Qty.Text = rec + "/" + detail.qty;
            Qty.ToolTip = "Received / ordered";
            if (rec >= detail.qty)
                Qty.Foreground = "#FF35D07F".ToBrush();
        }

        private void SetAssgnMenu()
        {
            AssgnMenu.Items.Clear();
            foreach (var u in DefaultData.Instance.GetUsers(true).OrderBy(u => u.name))
            {
                var mi = new MenuItem { Header = ((u.name ?? "") + " " + (u.lname ?? "")).Trim(), Tag = u.user_id };
                mi.Click += (s, e) => SetAssUser(true, u.user_id);
                AssgnMenu.Items.Add(mi);
            }
            var none = new MenuItem { Header = "Not assigned", Tag = 0 };
            none.Click += (s, e) => SetAssUser(true, 0);
            AssgnMenu.Items.Add(none);
            var custom = new MenuItem { Header = "Custom hours..." };
            custom.Click += (s, e) => new CustomHoursWindow(detail).ShowDialog();
            AssgnMenu.Items.Add(custom);
        }

        /// <summary>
        /// Shows the user the line is assigned to (its assigned_user param); with a user id (not -99) assigns it
        /// first, on the server too when save (0: takes the assignment off)
        /// </summary>
        public void SetAssUser(bool save, int uid)
        {
            if (detail == null)
                return;
            if (uid != -99)
            {
                if (uid == 0)
                {
                    DefaultData.Instance.DeleteDetParam(detail.envelope_id, detail.db_reference, "assigned_user");
                    if (save)
                        DataReader.DeleteDetParam(detail.envelope_id, detail.db_reference, "assigned_user");
                }
                else
                {
                    DefaultData.Instance.SetDetParam(detail.envelope_id, detail.db_reference, "assigned_user", uid.ToString());
                    if (save)
                        DataReader.SetDetParam(detail.envelope_id, detail.db_reference, "assigned_user", uid.ToString());
                }
                detail.param = DefaultData.Instance.GetDetParam(detail.envelope_id, detail.db_reference);
            }
            AssUser.Content = detail.GetIntParam("assigned_user", out int au) && au != 0
                ? (au == -2 ? "Shop" : DefaultData.Instance.GetNameOfUser(au)) : "";
            // the user that takes the line's leftover hours (assign_leftovers), with its Remove menu
            LeftOvers.Children.Clear();
            if (detail.GetLeftOverUser(out int luid, out decimal _))
                LeftOvers.Children.Add(new AssignPerson(detail.envelope_id, detail.db_reference, luid) { IsLeftOvers = true });
        }

        /// <summary>
        /// The labor type's assignments are frozen for the case: the line's user can't be changed here
        /// </summary>
        public void SetAssgnFrozen(bool frozen)
        {
            AssUser.IsEnabled = !frozen;
            AssUser.ToolTip = frozen ? "Assignments of " + detail?.labor_type + " are frozen" : null;
            AssUser.Opacity = frozen ? 0.6 : 1;
        }

        /// <summary>
        /// Marks a line that a payroll or report exception names, and offers to accept a line without labor; with
        /// add (and isAddPex) the payroll exceptions' assignments are applied to the line
        /// </summary>
        public void CheckPex(bool add = true)
        {
            if (detail == null)
                return;
            var pexs = DefaultData.Instance.pex_items.Where(p => p.Check(detail)).ToList();
            bool repex = DefaultData.Instance.ReportExceptions.Any(r => r.Check(detail.line_description ?? "", detail.db_reference));
            PexMark.Visibility = pexs.Count > 0 || repex ? Visibility.Visible : Visibility.Collapsed;
            AddZeroLException.Visibility = IsZeroLabor() ? Visibility.Visible : Visibility.Collapsed;
            if (!add || !isAddPex)
                return;
            isAddPex = false;
            foreach (var p in pexs)
            {
                if (p.Type == PEXTypes.NO_ASSIGN)
                    SetAssUser(true, 0);
                else if (p.Type == PEXTypes.ASSIGN_TO && p.GetIntData("user_id", out int uid) && uid != 0)
                    SetAssUser(true, uid);
            }
        }

        // a line with an operation that carries no labor, neither accepted on the line nor by a zero labor exception
        private bool IsZeroLabor()
        {
            if (string.IsNullOrEmpty(detail.operation_type) || !string.IsNullOrEmpty(detail.labor_type) && detail.GetExcAmntHours() != 0)
                return false;
            if (detail.labor_amount != 0 || detail.labor_included || detail.GetBoolParam("zero_labor_ok", out bool ok) && ok)
                return false;
            var env = DefaultData.Instance.items.FirstOrDefault(i => i.Envelope_id == detail.envelope_id);
            return !DefaultData.Instance.CheckZeroLaborException(detail.line_description, detail.operation_type, env != null ? env.insurance_id : 0);
        }

        private void AddZeroLException_Click(object sender, RoutedEventArgs e)
        {
            DefaultData.Instance.SetDetParam(detail.envelope_id, detail.db_reference, "zero_labor_ok", "true");
            DataReader.SetDetParam(detail.envelope_id, detail.db_reference, "zero_labor_ok", "true");
            detail.param = DefaultData.Instance.GetDetParam(detail.envelope_id, detail.db_reference);
            AddZeroLException.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Whether the line passes the case window's filters: text (or "ZERO LABOR LINES"), assigned user (0 any),
        /// labor type and operation ("" any), assignment (1 assigned, 2 not) and custom hours (1 with, 2 without)
        /// </summary>
        public bool CheckFilter(string s, int uid, string fLAB, string fOP, int assgn, int cstmhrs)
        {
            if (detail == null)
                return string.IsNullOrEmpty(s) && uid == 0 && string.IsNullOrEmpty(fLAB) && string.IsNullOrEmpty(fOP) && assgn == 0 && cstmhrs == 0;
            if (s == "ZERO LABOR LINES")
                return AddZeroLException.Visibility == Visibility.Visible;
            if (!string.IsNullOrEmpty(s))
            {
                string t = s.ToUpper();
                if (!(LabelDesc.Text ?? "").ToUpper().Contains(t) && !(detail.line_description ?? "").ToUpper().Contains(t)
                    && !(detail.oem_number ?? "").ToUpper().Contains(t))
                    return false;
            }
            bool assigned = detail.GetIntParam("assigned_user", out int au) && au != 0;
            if (uid != 0 && au != uid)
                return false;
            if (!string.IsNullOrEmpty(fLAB) && fLAB != (detail.labor_type ?? ""))
                return false;
            if (!string.IsNullOrEmpty(fOP) && fOP != (detail.operation_type ?? ""))
                return false;
            if (assgn == 1 && !assigned || assgn == 2 && assigned)
                return false;
            bool custom = detail.GetDecimalParam("custom_hours", out decimal _);
            if (cstmhrs == 1 && !custom || cstmhrs == 2 && custom)
                return false;
            return true;
        }

        public void SetCheck(bool val)
        {
            isChecked = val;
            Gal.Visibility = val ? Visibility.Visible : Visibility.Hidden;
        }

        private void CheckChange(object sender, MouseButtonEventArgs e)
        {
            SetCheck(!isChecked);
        }

        private void LabelDesc_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!RowLoaded && detail != null && LabelDesc.Text != detail.line_description)
                LabelDesc.ToolTip = detail.line_description;
        }
    }
}
