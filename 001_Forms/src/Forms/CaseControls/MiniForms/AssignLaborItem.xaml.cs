/*
 * Shows one labor detail line as a selectable row, with its description, labor type and hours, and
 * lets the user mark it as not to be assigned. The constructor fills the text and then runs the
 * payroll exception check, which shows the exception marker and sets the exc and non_assgn_exc
 * flags. isChecked and the CheckLines visibility are kept in step by every path that changes the
 * selection. The do-not-assign action writes to both DefaultData.Instance and DataReader, and then
 * hides the row.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Data;
using IxroVio.Data.PAYROLL;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    public partial class AssignLaborItem : UserControl
    {
        public DetailItem det;

        /// <summary>
        /// Only setCheck, Check_MouseDown and donan_MouseDown change this, and each sets CheckLines
        /// visibility to match.
        /// </summary>
        public bool isChecked = false;
        /// <summary>
        /// CheckExept only ever sets these two flags to true, so calling it again can turn them on
        /// but never off.
        /// </summary>
        public bool exc = false;
        public bool non_assgn_exc = false;

        public AssignLaborItem(DetailItem _det)
        {
            this.InitializeComponent();

            this.det = _det;

            this.Desc.Text = this.det.line_description;
            this.Lab.Text = this.det.labor_type;
            // A positive modified value wins, otherwise the base hours are shown: mod_db_hours 2
            // gives "2.00", while mod_db_hours 0 with db_hours 3.5 gives "3.50".
            this.Hours.Text = this.det.mod_db_hours > 0 ? this.det.mod_db_hours.ToString("F2") : this.det.db_hours.ToString("F2");

            // Included labor replaces the number with "INC" whatever the hours are.
            if (this.det.labor_included)
                this.Hours.Text = "INC";

            this.CheckExept();
        }

        public void CheckExept()
        {
            List<PayRollException> re_types;

            // re_types is only read when the check returns true.
            if (PaymentHelper.CheckExceptions(this.det, DefaultData.Instance.pex_items, out re_types))
            {
                this.exept.Visibility = Visibility.Visible;
                this.exc = true;

                foreach (var p in re_types)
                {
                    // Only these two exception types count as assignment-related; any other type
                    // sets exc alone.
                    if (p.Type == PEXTypes.NO_ASSIGN || p.Type == PEXTypes.ASSIGN_TO)
                        this.non_assgn_exc = true;
                }
            }
        }

        public void setCheck(bool _checked = true)
        {
            this.isChecked = _checked;
            this.CheckLines.Visibility = this.isChecked == true ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Check_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.isChecked)
                this.isChecked = false;
            else
                this.isChecked = true;

            this.CheckLines.Visibility = this.isChecked == true ? Visibility.Visible : Visibility.Collapsed;
        }

        private void donan_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Nothing changes unless the user confirms with OK.
            if (WMessageBox.Show("Do Not assign any employee on this line?", true, true, false) == DialogResult.OK)
            {
                // After these four calls the line has no assigned_user and has do_not_assign set,
                // in both DefaultData.Instance and DataReader.
                DefaultData.Instance.DeleteDetParam(this.det.envelope_id, this.det.db_reference, "assigned_user");
                DataReader.DeleteDetParam(this.det.envelope_id, this.det.db_reference, "assigned_user");

                DataReader.SetDetParam(this.det.envelope_id, this.det.db_reference, "do_not_assign", true.ToString());
                DefaultData.Instance.SetDetParam(this.det.envelope_id, this.det.db_reference, "do_not_assign", true.ToString());

                this.donan.Visibility = Visibility.Collapsed;
                this.Visibility = Visibility.Collapsed;

                // Clearing the check means the hidden row no longer reads as selected.
                this.isChecked = false;
                this.CheckLines.Visibility = this.isChecked == true ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
