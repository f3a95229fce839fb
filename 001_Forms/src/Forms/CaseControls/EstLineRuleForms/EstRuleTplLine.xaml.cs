/*
 * A row for one estimate line rule template. It shows the description, the operation and labor
 * type names looked up through DefaultData, and the price in dollars. The delete icon passes the
 * template with true to both the DataReader and DefaultData methods, then removes the row. The
 * edit icon opens AddEstLineRuleTpl and redraws only if the returned template has a positive id.
 */
using IxroVio.Data;
using IxroVio.Data.EstimateRules;
using IxroVio.EvenManager;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls.EstLineRuleForms
{
    /// <summary>
    /// Логика взаимодействия для EstRuleTplLine.xaml
    /// </summary>
    public partial class EstRuleTplLine : System.Windows.Controls.UserControl
    {
        EstLineRuleTpl rule;
        public EstRuleTplLine( EstLineRuleTpl _rule)
        {
            InitializeComponent();
            rule = _rule;
            Desc.Text = rule.desc;
            Oper.Text = DefaultData.GetOperTypeName(rule.operation);
            LAb.Text = DefaultData.GetLaborTypeName(rule.labor_type);
            // F2 always gives two decimals, so under a culture with a dot separator a price of
            // 12.5 shows as $12.50.
            Price.Text = '$' + rule.price.ToString("F2");

        }

        private void DElImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            
                DataReader.SaveEstLineRuleTpl(rule, true);
                DefaultData.Instance.AddEstLineRuleTpl(rule, true);
            Helpers.ControlHelper.RemoveFromParent(this);
        }



        private void EditImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var a = new AddEstLineRuleTpl( rule);
            a.ShowDialog();
            var nr = a.rule;
            if (nr.id > 0)
            {
                rule = nr;
                Desc.Text = rule.desc;
                Oper.Text = DefaultData.GetOperTypeName(rule.operation);
            LAb.Text = DefaultData.GetLaborTypeName(rule.labor_type);
            Price.Text = '$' + rule.price.ToString("F2");

            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
