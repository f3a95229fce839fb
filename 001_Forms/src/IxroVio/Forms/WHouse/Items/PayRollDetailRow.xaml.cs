/*
 * Shows one payroll line as a row with its description, hours and operation name. A row is built
 * either from a stored PayRollDetail or from an estimate DetailItem whose values are copied into a
 * detail. Clicking the check mark flips isChecked and notifies the owner through rowChecked. A
 * confirmed delete reports the detail through delDetRow and a DelUnsignePayRollLine event before
 * removing the row. A double-click raises CheckPayRollRow with the line's db_reference.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Data;
using IxroVio.Data.PAYROLL;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Lógica de interacción para PayRollDetailRow.xaml
    /// </summary>
    public partial class PayRollDetailRow : UserControl
    {
        public bool isChecked;
        public delegate void RowChecked(object data);
        public RowChecked rowChecked;
        /// <summary>
        /// Both fields start as empty objects, so constructors that set only one of them leave the
        /// other usable.
        /// </summary>
        public PayRollDetail detail = new PayRollDetail();
        public DetailItem est_line = new DetailItem();
        public PayRollDetailRow()
        {
            InitializeComponent();
        }
        public PayRollDetailRow(PayRollDetail _detail)
        {
            InitializeComponent();
            detail = _detail;
            Desc.Text = detail.line_description;
            Hours.Text = detail.hours.ToString("F2");
            Operation.Text = PartHelper.GetOperation(detail.operation);
        }
        /// <summary>
        /// Without an item, the line's values fill the default empty detail; with one, they fill a
        /// new detail built from that payroll item.
        /// </summary>
        public PayRollDetailRow(DetailItem line, PayRollItem item = null)
        {
            InitializeComponent();
            est_line = line;
            if (item!=null)
            { detail = new PayRollDetail(item); }
            SetFromLine();
        }
        void SetFromLine()
        {
            detail.labor_type = est_line.labor_type;
            detail.line_description = est_line.line_description;
            detail.operation = est_line.operation_type;
            // Hours are 0 when labor_amount is 0; otherwise a nonzero mod_db_hours wins over
            // db_hours, so labor 50 with mod 0 and db 1.5 gives 1.5. A custom_hours parameter
            // overrides both.
            detail.hours = Math.Abs(est_line.labor_amount) > 0 ?
                                (Math.Abs(est_line.mod_db_hours) > 0 ? est_line.mod_db_hours : est_line.db_hours)
                                : 0;
            decimal custom_hours;
            if (est_line.GetDecimalParam("custom_hours", out custom_hours))
            {
                detail.hours = custom_hours;
            }
            detail.db_reference = est_line.db_reference;

            Desc.Text = detail.line_description;
            Hours.Text = detail.hours.ToString("F2");
            Operation.Text = PartHelper.GetOperation(detail.operation);
        }

        private void Check_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isChecked)
            {
                isChecked = false;
            }
            else
            {
                isChecked = true;
            }
            // rowChecked gets null, so the owner learns only that some row changed and must read
            // isChecked itself.
            rowChecked?.Invoke(null);
            CheckLines.Visibility = isChecked ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Sets the state and check mark without calling rowChecked, unlike a click.
        /// </summary>
        public void SetCheck(bool isAllChecked)
        {
            isChecked = isAllChecked;
            CheckLines.Visibility = isChecked ? Visibility.Visible : Visibility.Collapsed;
        }

        private void DelUns_Click(object sender, RoutedEventArgs e)
        {
            if(detail!=null)
            {
                if(WMessageBox.Show("Are you sure want to delete line?",true,true)==DialogResult.OK)
                {
                    // Both notifications go out before the row leaves its parent.
                    delDetRow?.Invoke(detail);
                    WFEventManager.Event(this, Events.DelUnsignePayRollLine, detail);
                    this.RemoveFromParent();
                }
            }
        }
        public delegate void DelDetRow(PayRollDetail detail);
        public DelDetRow delDetRow;
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if(delDetRow == null) { return; }
                var invocationList = delDetRow.GetInvocationList();
                foreach (Delegate d in invocationList)
                {
                    Delegate.Remove(delDetRow, d);
                }
            }
            catch
            {
            }
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The sender is null, so handlers have only db_reference to find the line.
            WFEventManager.Event(null, Events.CheckPayRollRow, detail.db_reference);
        }
    }
}
