using IxroVio.Data.Reports;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// One RO of the RO list (ROListEstimator's rows): RO number, vehicle, customer, sales, cost, gross profit and
    /// whether its estimate is paid; or the total row of an estimator's ROs (is_total)
    /// </summary>
    public partial class ROListItem : UserControl
    {
        public CaseReportItem report;
        public decimal sales;
        public decimal cost;
        public bool is_total = false;

        public ROListItem(CaseReportItem _report)
        {
            InitializeComponent();
            report = _report;
            sales = report.GetSales();
            cost = report.GetCosts();
            Ro.Content = report.GetCaseRo();
            Case.Content = report.vehicle;
            EstName.Content = report.owner;
            PaidLbl.Visibility = report.GetBoolParam("estimate_paid", out bool paid) && paid ? Visibility.Visible : Visibility.Collapsed;
            SetSums();
        }

        public ROListItem(string title, decimal _sales, decimal _cost)
        {
            InitializeComponent();
            is_total = true;
            sales = _sales;
            cost = _cost;
            Ro.Content = "";
            Case.Content = title;
            EstName.Content = "";
            PaidLbl.Visibility = Visibility.Visible;
            PaidLbl.Content = "";
            FontWeight = FontWeights.Bold;
            SetSums();
        }

        private void SetSums()
        {
            Sales.Content = sales.ToString("F2");
            Cost.Content = cost.ToString("F2");
            GDAmnt.Content = (sales - cost).ToString("F2");
            GDPrec.Content = ((sales - cost) / (sales != 0 ? sales : 1) * 100).ToString("F2") + " %";
        }
    }
}
