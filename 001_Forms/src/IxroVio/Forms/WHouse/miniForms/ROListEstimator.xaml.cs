using IxroVio.Data.Reports;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// The ROs of one estimator (or insurance) in the RO list, with their sums (sales, cost, gross profit, PM, PM
    /// cost, additional services) and a total row; a click shows/hides its ROs. "TOTAL" is the sum row of all
    /// </summary>
    public partial class ROListEstimator : UserControl
    {
        public decimal sales;
        public decimal cost;
        public double PM;
        public double PM_COST;
        public double ADD_SERV;

        public ROListEstimator(string name, List<CaseReportItem> reports)
        {
            InitializeComponent();
            EstName.Content = name;
            foreach (var r in reports)
            {
                var row = new ROListItem(r);
                RepTable.Children.Add(row);
                sales += row.sales;
                cost += row.cost;
            }
            PM = reports.Sum(r => r.PM);
            PM_COST = reports.Sum(r => r.PM_COST);
            ADD_SERV = reports.Sum(r => r.ADD_SERV);
            RepTable.Children.Add(new ROListItem("TOTAL " + name, sales, cost));
            Count.Content = reports.Count + " RO";
            SetSums();
        }

        public ROListEstimator(string name, decimal _sales, decimal _cost)
        {
            InitializeComponent();
            EstName.Content = name;
            sales = _sales;
            cost = _cost;
            SetSums();
        }

        private void SetSums()
        {
            Sales.Content = sales.ToString("F2");
            Cost.Content = cost.ToString("F2");
            GDAmnt.Content = (sales - cost).ToString("F2");
            GDPrec.Content = ((sales - cost) / (sales != 0 ? sales : 1) * 100).ToString("F2") + " %";
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            RepTable.Visibility = RepTable.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
