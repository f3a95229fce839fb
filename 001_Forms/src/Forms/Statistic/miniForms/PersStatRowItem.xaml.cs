/*
 * Builds one row of a per-person status duration table, either a detail row or a summary row.
 * Detail rows show the person, the status name and the duration divided by 60 to two decimals. The
 * summary row shows a total and an average per item.
 */
using IxroVio.Data;
using System.Windows.Controls;

namespace IxroVio.Forms.Statistic.miniForms
{
    /// <summary>
    /// Interaction logic for PersStatRowItem.xaml
    /// </summary>
    public partial class PersStatRowItem : UserControl
    {
        public PersStatRowItem()
        {
            InitializeComponent();
        }

        public PersStatRowItem(string name, ListStatDuration ld)
        {
            InitializeComponent();

            Pers.Content = name;

            string v;
            // The return value is ignored, so the label shows whatever the lookup writes to v.
            StatusConfig.Instance.GetNameStatus(ld.status_id, out v);
            Stat.Content = v;

            double d = ld.duration / 60.0;
            Dur.Content = d.ToString("F2");
        }

        /// <summary>
        /// Summary row: total 600 with cnt 4 gives "Total: 10.00" and "Cycle: 2.50".
        /// </summary>
        public PersStatRowItem(double total, int cnt)
        {
            InitializeComponent();

            // A count of zero is treated as one, so an empty set gives a cycle equal to the total
            // instead of dividing by zero.
            cnt = (cnt == 0) ? 1 : cnt;
            total = total / 60.0;
            double cycle = total / cnt;

            Pers.Content = "";
            Stat.Content = "Total: " + total.ToString("F2");
            Dur.Content = "Cycle: " + cycle.ToString("F2");
        }
    }
}
