/*
 * Shows one named cost amount in a report, with an edit button that opens the AddPartInvoice
 * dialog for the stored inv_id. Built from a ReportCostItem, the button shows only for
 * INVOICE_ITEM entries. Built from an id and strings, the button keeps its XAML default. Built
 * from strings alone, it is hidden.
 */
using IxroVio.Data.Reports;
using IxroVio.Forms.WHouse.Items;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Statistic.miniForms
{
    /// <summary>
    /// Interaction logic for ReportCostInfo.xaml
    /// </summary>
    public partial class ReportCostInfo : UserControl
    {
        public long inv_id;
        public ReportCostInfo(ReportCostItem it)
        {
            InitializeComponent();
            Cost.Content = it.summ;
            Name.Content = it.name;
            inv_id = it.obj_id;
            EditBtn.Visibility = Visibility.Hidden;
            if (it.type == ReportCostItemType.INVOICE_ITEM)
            {
                EditBtn.Visibility = Visibility.Visible;
            }
        }

        public ReportCostInfo(int _inv_id, string n, string s)
        {
            InitializeComponent();
            Cost.Content = s;
            Name.Content = n;
            inv_id = _inv_id;
        }

        public ReportCostInfo(string n, string s)
        {
            InitializeComponent();
            Cost.Content = s;
            Name.Content = n;
            EditBtn.Visibility = Visibility.Hidden;
        }

        private void EditBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // An id of zero or below opens nothing, and that includes the default when no id was
            // given.
            if (inv_id > 0)
            {
                AddPartInvoice adp = new AddPartInvoice(inv_id, false, false);
                adp.ShowDialog();
            }
        }
    }
}
