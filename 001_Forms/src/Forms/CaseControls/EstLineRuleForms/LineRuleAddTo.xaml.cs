/*
 * An editable row for one AddLineByRule. The constructor copies the line's operation, description,
 * quantity and amounts into the controls. GetLine writes the text fields back into the same line
 * and stores 0 for any entry that does not parse. The operation combo writes the integer tag of
 * its selected item into line.operation. The image removes the row from its parent.
 */
using IxroVio.Data;
using IxroVio.Data.EstimateRules;
using IxroVio.EvenManager;
using IxroVio.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls.EstLineRuleForms
{
    /// <summary>
    /// Логика взаимодействия для LineRuleAddTo.xaml
    /// </summary>
    public partial class LineRuleAddTo : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set only at the end of the constructor, so the initial selection made by ParseOperation
        /// does not overwrite line.operation through the selection handler.
        /// </summary>
        private bool isLoaded = false;
        public AddLineByRule line = new AddLineByRule();

        public LineRuleAddTo( AddLineByRule _line)
        {
            InitializeComponent();
            line = _line;
            ParseOperation();
            Desc.Text = line.description;
            Qty.Text = line.qty.ToString();
            Price.Text = line.price.ToString("F2");
            Hours.Text = line.hours.ToString("F2");
            Refinish.Text = line.refinish.ToString("F2");
            isLoaded = true;

        }

        private void ParseOperation()
        {
            // Maps operation codes to fixed combo positions, for example code 5 selects index 3
            // and code 3 selects index 5. A code not listed leaves the combo's selection
            // unchanged.
            switch (line.operation)
            {
                case 1:
                    Operation.SelectedIndex = 1;
                    break;
                case 2:
                    Operation.SelectedIndex = 2;
                    break;
                case 5:
                    Operation.SelectedIndex = 3;
                    break;
                case 4:
                    Operation.SelectedIndex = 4;
                    break;
                case 3:
                    Operation.SelectedIndex = 5;
                    break;
                case 9:
                    Operation.SelectedIndex = 6;
                    break;
                case 14:
                    Operation.SelectedIndex = 7;
                    break;
                case 7:
                    Operation.SelectedIndex = 8;
                    break;
                case 15:
                    Operation.SelectedIndex = 9;
                    break;
            }
        }
        public AddLineByRule GetLine()
        {
       
            line.description = Desc.Text;
            // Qty uses integer parsing, so an entry of "2.5" stores 0 there, while the same text
            // in Hours stores 2.5 under a culture with a dot separator.
            line.qty = int.TryParse(Qty.Text, out int q)? q : 0;
            line.price = double.TryParse(Price.Text, out double p)? p : 0;
            line.hours = double.TryParse(Hours.Text, out double h)? h : 0;
            line.refinish = double.TryParse(Refinish.Text, out double r )? r : 0;
            return line;
        }

        private void TextChanging(object sender, TextChangedEventArgs e)
        {

        }

        private void Operation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isLoaded)
            {
                line.operation = ControlHelper.GetIntTag(Operation.SelectedItem);

            }
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ControlHelper.RemoveFromParent(this);
        }
    }
}
