using IxroVio.Data;
using IxroVio.Data.PAYROLL;
using System.Collections.Generic;
using System.Windows.Controls;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// A user's line of the payroll report to send: hours and total of the user's lines (the lines of types 1 and 2
    /// taken off, as the payroll rows count them) and the employee insurance kept so far
    /// </summary>
    public partial class ReportRow : UserControl
    {
        public ReportRow(int user_id, List<PayRollItem> items, double ins)
        {
            InitializeComponent();
            double hours = 0, total = 0;
            foreach (var i in items)
            {
                int sign = i.type == 1 || i.type == 2 ? -1 : 1;
                hours += sign * i.hours;
                total += sign * i.amnt;
            }
            Employee.Content = DefaultData.Instance.GetNameOfUser(user_id);
            HOURS.Content = hours.ToString("F2");
            TOTAL.Content = total.ToString("F2");
            INS.Content = StringVars.USER_INS_AMNT + " " + ins.ToString("F2");
        }
    }
}
