using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// A text box for a quantity or an amount: it takes digits, one decimal point and a leading minus only
    /// </summary>
    public class ExtTextBox : TextBox
    {
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            string next = Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, e.Text);
            e.Handled = !(next == "-" || double.TryParse(next, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _));
            base.OnPreviewTextInput(e);
        }
    }
}
