/*
 * Shows one sent report as a row with its date, employee, hours and total, plus a payroll list
 * built from the report's payroll entries. Clicking the row shows or hides that list.
 */
using IxroVio.Data.Reports;
using IxroVio.Forms.WHouse.Items;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// Interaction logic for SentReportRow.xaml
    /// </summary>
    public partial class SentReportRow : UserControl
    {
        SentReport report;

        public SentReportRow()
        {
            InitializeComponent();
        }

        public SentReportRow(SentReport rep)
        {
            InitializeComponent();

            report = rep;
            DATE.Content    = report.date.ToString("MM/dd/yyyy");
            Employee.Content= report.employee;
            // "F2" always gives two decimals, so 7.5 hours shows as "7.50".
            HOURS.Content   = report.GetHours().ToString("F2");
            TOTAL.Content   = report.GetTotal().ToString("F2");

            foreach (var item in report.payrols)
            {
                // The current child count is passed as the row's index, so entries get 0, 1, 2 in
                // order.
                var pr = new PayRollRow(item, PayrollsList.Children.Count, false);
                PayrollsList.Children.Add(pr);
            }
        }

        private void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A height of 0 means hidden, and NaN (auto) lets the grid size to its rows. Any other
            // height collapses to 0.
            if (PayrollsGrid.Height == 0)
            {
                PayrollsGrid.Height = Double.NaN;
                return;
            }
            PayrollsGrid.Height = 0;
        }
    }
}
