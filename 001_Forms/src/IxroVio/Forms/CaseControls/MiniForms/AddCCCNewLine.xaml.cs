using IxroVio.Data;
using IxroVio.Data.EstimateRules;
using IxroVio.Forms.CaseControls.EstLineRuleForms;
using System.Collections.Generic;
using System.Windows;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// A new line for the case's CCC estimate, typed in and handed to AddLinesToSystemWindow, which adds it
    /// </summary>
    public partial class AddCCCNewLine : Window
    {
        private readonly WFItem env;

        public AddCCCNewLine(WFItem _env)
        {
            InitializeComponent();
            env = _env;
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Desc.Text))
                return;
            int.TryParse(Oper.Text, out int oper);
            int.TryParse(Qty.Text, out int qty);
            double.TryParse(Price.Text, out double price);
            double.TryParse(Hours.Text, out double hours);
            double.TryParse(Refinish.Text, out double refinish);
            var lines = new List<AddLineByRule> { new AddLineByRule(Desc.Text.Trim(), oper, qty, price, hours, refinish) };
            var add = new AddLinesToSystemWindow(lines, env);
            Close();
            add.ShowDialog();
        }
    }
}
