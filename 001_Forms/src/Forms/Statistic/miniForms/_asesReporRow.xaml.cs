/*
 * Shows one ReportLine as a row of figures with two decimals, and below it an expandable table
 * with one ReportInfoRow per info line. Clicking the border opens or closes that table.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Data;
using IxroVio.Data.Reports;
using IxroVio.Forms.Controls;

namespace IxroVio.Forms.Statistic.miniForms
{
    /// <summary>
    /// Логика взаимодействия для СasesReporRow.xaml
    /// </summary>
    public partial class CasesReporRow : UserControl
    {
        public ReportLine line;

        public CasesReporRow()
        {
            InitializeComponent();
        }

        public CasesReporRow(ReportLine l, bool not_load_costs = false)
        {
            InitializeComponent();
            this.line = l;

            Desc.Text = line.Description;
            // For labor lines the Description is passed through GetLaborTypeName, and that name is
            // shown instead.
            if (line.LineType == ReportLineType.Labors)
            {
                Desc.Text = DefaultData.GetLaborTypeName(line.Description);
            }

            Sales.Text = line.Sales.ToString("F2");
            Hours.Text = line.Hours.ToString("F2");
            Cost.Text = line.Cost.ToString("F2");
            ActHrs.Text = line.ActHours.ToString("F2");
            GDAmnt.Text = line.GPAmnt.ToString("F2");
            GDPrec.Text = line.GPPrec.ToString("F2");

            // Cost and actual hours get one background when they are above their counterpart and
            // another when they are below; equal values keep the XAML background.
            if (line.Cost > line.Sales) Cost.Background = "#FFCB0909".ToBrush();
            if (line.Cost < line.Sales) Cost.Background = "#FF041EC5".ToBrush();

            if (line.ActHours > line.Hours) ActHrs.Background = "#FFCB0909".ToBrush();
            if (line.ActHours < line.Hours) ActHrs.Background = "#FF041EC5".ToBrush();

            // Stripe counter. It advances only for visible info rows, so the backgrounds keep
            // alternating even when some rows are hidden.
            var color = 0;

            foreach (var x in line.ReportInfoLines)
            {
                ReportInfoRow ri = new ReportInfoRow(x);
                ReportInfoTable.Children.Add(ri);
            }

            foreach (var ch in ReportInfoTable.Children)
            {
                if (ch is ReportInfoRow)
                {
                    var r = (ReportInfoRow) ch;
                    // When not_load_costs is set, each row's Ro element is made visible.
                    if (not_load_costs) r.Ro.Visibility = Visibility.Visible;
                    if (r.Visibility == Visibility.Visible)
                    {
                        if (color % 2 == 0)
                        {
                            r.mBorder.Background = "#FF403E3E".ToBrushColor();
                        }
                        else
                        {
                            r.mBorder.Background = "#FF707070".ToBrushColor();
                        }

                        color++;
                    }
                }
            }
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ReportInfoTable.Visibility == Visibility.Visible)
            {
                ReportInfoTable.Visibility = Visibility.Collapsed;
                return;
            }

            ReportInfoTable.Visibility = Visibility.Visible;
        }
    }
}
