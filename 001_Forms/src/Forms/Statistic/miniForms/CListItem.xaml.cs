/*
 * Builds one report row from a car name and a BucketsReportItem. It shows the upper-cased name and
 * its duration, mod_hrs and total, each formatted with N2 (two decimals with group separators).
 * The overload that takes a status swaps to the eData panel and indents and dims the name. It also
 * shows the status name, or "Unknown" when StatusConfig cannot resolve it.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using System.Windows.Controls;

namespace IxroVio.Forms.Statistic.miniForms
{
    /// <summary>
    /// Логика взаимодействия для CListItem.xaml
    /// </summary>
    public partial class CListItem : UserControl
    {
        public CListItem(string car, BucketsReportItem dur)
        {
            InitializeComponent();
            Car.Content = car.ToUpper();
            Dur.Content = $"{dur.duration:N2}";
            Hrs.Content = $"{dur.mod_hrs:N2}";
            Ttl.Content = $"{dur.total:N2}";
        }

        public CListItem(string car, BucketsReportItem dur, int stat)
        {
            InitializeComponent();
            mData.Visibility = System.Windows.Visibility.Collapsed;
            eData.Visibility = System.Windows.Visibility.Visible;
            Car.Content = car.ToUpper();
            Car.Foreground = "#FF7E6969".ToBrush();
            Car.Margin = new System.Windows.Thickness(20, 0, 0, 0);
            Dur.Content = $"{dur.duration:N2}";
            Hrs.Content = $"{dur.mod_hrs:N2}";
            Ttl.Content = $"{dur.total:N2}";
            Stat.Content = StatusConfig.Instance.GetNameStatus(stat, out string nameStatus) ? nameStatus : "Unknown";
        }
    }
}
