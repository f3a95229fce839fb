using IxroVio.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// The choice of insurances for the case list's insurance filter (FilterList): the list given out holds
    /// the ids checked when the user presses OK, none otherwise
    /// </summary>
    public partial class InsuranceSelect : Window
    {
        private readonly List<int> selected;

        public InsuranceSelect(out List<int> inslist)
        {
            InitializeComponent();
            selected = inslist = new List<int>();
            foreach (var ins in DefaultData.Instance.Insurances.OrderBy(i => i.name))
            {
                InsList.Children.Add(new CheckBox { Content = ins.name, Tag = ins.id, Margin = new Thickness(4) });
            }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            selected.AddRange(InsList.Children.OfType<CheckBox>().Where(c => c.IsChecked == true).Select(c => (int)c.Tag));
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
