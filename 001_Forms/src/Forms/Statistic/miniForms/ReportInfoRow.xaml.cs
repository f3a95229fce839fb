/*
 * Renders one report line with sales, billed hours, cost and actual hours, each to two decimals.
 * The cost and hours labels are highlighted by how they compare with sales and billed hours. The
 * line's cost and payroll entries are listed as ReportCostInfo children. A menu item opens
 * AddReportExceptionWindow for the description.
 */
using IxroVio.Data.Reports;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Statistic.miniForms
{
    /// <summary>
    /// Interaction logic for ReportInfoRow.xaml
    /// </summary>
    public partial class ReportInfoRow : UserControl
    {
        public double cost;
        public double hrs;
        public ReportInfoRow(ReportInfoLine line)
        {
            InitializeComponent();
            Desc.Text = line.desc;
            Sales.Text = line.sales.ToString("F2");
            Hours.Text = line.hrs.ToString("F2");
            // A positive invoice cost takes priority; for example, inv_cost 0 and cost 40 give 40.
            cost = line.inv_cost > 0 ? line.inv_cost : line.cost;
            LCost.Content = cost.ToString("F2");
            LHrs.Content = line.act_hrs.ToString("F2");
            hrs = line.hrs;
            Ro.Content = line.ro;
            // Equal values leave the background as it is, because only strict inequality picks a
            // brush.
            if (cost > line.sales)
            {
                LCost.Background = "#FFCB0909".ToBrush();
            }
            if(cost < line.sales)
            {
                LCost.Background = "#FF041EC5".ToBrush();
            }
            if (line.act_hrs > line.hrs)
            {
                LHrs.Background = "#FFCB0909".ToBrush();
            }
            if (line.act_hrs < line.hrs)
            {
                LHrs.Background = "#FF041EC5".ToBrush();
            }
            if (line.sales == 0 && cost ==0)
            {
                // Hidden rather than Collapsed, so the empty row still takes up layout space.
                Visibility = Visibility.Hidden;
            }
            if (line.Type == ReportInfoLiseType.REPAIRORDER || line.Type == ReportInfoLiseType.INVOICEITEM)
            {
                if (cost == 0 && line.sales > 0)
                {
                    bdr.Background = "#FF959504".ToBrush();
                }
                // With sales 200 and cost 150, this shows 50.00 and 25.00%; zero sales shows 0% so
                // there is no division by zero.
                double g = line.sales - cost;
                GDAmnt.Text = g.ToString("F2");
                GDPrec.Text = line.sales > 0 ? (g / line.sales * 100).ToString("F2") + "%" : "0%";
            }


            foreach (ReportCostItem r in line.CostList)
            {
                CostList.Children.Add(new ReportCostInfo(r));
            }
            foreach (ReportCostItem r in line.PayRollList)
            {
                PayRollList.Children.Add(new ReportCostInfo(r));
            }

        }

        private void MenuItem_Click_4(object sender, RoutedEventArgs e)
        {
            AddReportExceptionWindow aw = new AddReportExceptionWindow(Desc.Text);
            aw.ShowDialog();
        }
    }
}
