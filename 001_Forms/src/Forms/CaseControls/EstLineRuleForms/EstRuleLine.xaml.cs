/*
 * A list row for one estimate line rule. It shows the rule's description and, for the hours and
 * price types, a comparison against rule.Val such as "price > 100". Clicking the row toggles
 * IsChecked and switches the background between a fixed blue and mcolor. The delete icon removes
 * the row, and unless LineType is 2 it first passes the rule with true to DataReader and
 * DefaultData. The edit icon reopens the rule in AddEstLineRule and refreshes the texts.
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
    /// Логика взаимодействия для EstRuleLine.xaml
    /// </summary>
    public partial class EstRuleLine : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// A LineType of 2 stops the row from being checked and skips the data calls on delete; the
        /// default of 1 allows both.
        /// </summary>
        public int LineType { get; set; } = 1;
        public EstLineRule rule;
        public bool IsChecked;
        public string mcolor = "";
      
        public EstRuleLine( EstLineRule _rule)
        {
            InitializeComponent();
            rule = _rule;
            Desc.Text = rule.description;
            switch (rule.Type) 
            {
                // EXIST rules have no threshold, so the second text is cleared; a type not listed
                // here leaves TypeDesc unchanged.
                case EstLineRuleType.EXIST: TypeDesc.Text = ""; break;
                case EstLineRuleType.HOURSELESS: TypeDesc.Text = "hours < " + rule.Val; break;
                case EstLineRuleType.HOURSMORE: TypeDesc.Text = "hours > " + rule.Val; break;
                case EstLineRuleType.PRICELESS: TypeDesc.Text = "price < " + rule.Val; break;
                case EstLineRuleType.PRICEMORE: TypeDesc.Text = "price > " + rule.Val; break;
            }

        }

      

        private void DElImg_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (LineType != 2)
            {
                DataReader.SaveEstLineRule(rule, true);
                DefaultData.Instance.AddEstLineRule(rule, true);
            }
            Helpers.ControlHelper.RemoveFromParent(this);
        }

        private void Grid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (LineType == 2)
                return;

            if (IsChecked)
                IsChecked = false;
            else 
                IsChecked = true;

            // mcolor is the stripe color set by the owning list; unchecking a row whose owner
            // never set it converts the empty default instead.
            mBorder.Background = IsChecked ?  Data.Extensions.ToBrushColor("#FF021383") : Data.Extensions.ToBrushColor( mcolor);
        }

        private void EditImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var a = new AddEstLineRule( rule);
            a.ShowDialog();
            var nr = a.rule;
            // Only a returned rule with a positive id replaces the current one; otherwise the row
            // keeps its old rule and texts.
            if (nr.id > 0)
            {
                rule = nr;
                Desc.Text = nr.description;
                switch (rule.Type)
                {
                    case EstLineRuleType.EXIST: TypeDesc.Text = ""; break;
                    case EstLineRuleType.HOURSELESS: TypeDesc.Text = "hours < " + rule.Val; break;
                    case EstLineRuleType.HOURSMORE: TypeDesc.Text = "hours > " + rule.Val; break;
                    case EstLineRuleType.PRICELESS: TypeDesc.Text = "price < " + rule.Val; break;
                    case EstLineRuleType.PRICEMORE: TypeDesc.Text = "price > " + rule.Val; break;
                }

            }
        }
    }
}
