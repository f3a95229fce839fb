using System.Windows;
using System.Windows.Controls;
using IxroVio.Data;
using IxroVio.Data.EstimateRules;
using IxroVio.Helpers;

namespace IxroVio.Forms.CaseControls.EstLineRuleForms
{
    /// <summary>
    /// A line rule (a trigger of the line templates) added (EstRuleTriggers' Add) or changed (EstRuleLine's edit):
    /// the operation and description of the estimate line it looks for, and the hours or price it wants over or
    /// under Val. Save keeps it on the server and in the cache; rule stays null when a new one is not saved
    /// </summary>
    public partial class AddEstLineRule : Window
    {
        public EstLineRule rule;

        public AddEstLineRule()
        {
            InitializeComponent();
            SetOper();
            RType.SelectedIndex = 0;
        }

        public AddEstLineRule(EstLineRule _rule)
        {
            InitializeComponent();
            rule = _rule;
            SetOper();
            Desc.Text = rule.description;
            Val.Text = rule.Val;
            RType.SelectedIndex = (int)rule.Type;
        }

        // the company's operation types, "All" (no operation) first
        private void SetOper()
        {
            Oper.Items.Add(new ComboBoxItem { Content = "All", Tag = "" });
            Oper.SelectedIndex = 0;
            foreach (var item in DefaultData.Instance.OperationTypes)
            {
                var i = new ComboBoxItem { Content = item.description, Tag = item.code };
                Oper.Items.Add(i);
                if (rule != null && rule.operation == item.code)
                {
                    Oper.SelectedItem = i;
                }
            }
        }

        private async void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            var r = rule ?? new EstLineRule();
            r.operation = ControlHelper.GetStringTag(Oper.SelectedItem);
            r.description = Desc.Text.Trim();
            r.Type = (EstLineRuleType)ControlHelper.GetIntTag(RType.SelectedItem);
            r.Val = Val.Text.Trim();
            r.id = await DataReader.SaveEstLineRule(r, false);
            DefaultData.Instance.AddEstLineRule(r, false);
            rule = r;
            Close();
        }
    }
}
