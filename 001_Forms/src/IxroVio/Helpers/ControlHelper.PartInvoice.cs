using System;
using System.Data;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Helpers
{
    // the part invoice window's inputs (AddPartInvoice's vendor box, the rows' amounts, AssignCustomDetail's hours)
    public static partial class ControlHelper
    {
        /// <summary>
        /// An editable combo box shows only the items (their content) holding what is typed, and drops down while there is text
        /// </summary>
        public static void SearchInCmb(object sender, TextChangedEventArgs e)
        {
            if (!(sender is ComboBox cmb) || !(e.OriginalSource is TextBox tb))
                return;
            string s = tb.Text.Trim().ToUpper();
            cmb.Items.Filter = o => s == "" || ((o is ContentControl c ? c.Content : o) ?? "").ToString().ToUpper().Contains(s);
            if (s != "")
                cmb.IsDropDownOpen = true;
        }

        /// <summary>
        /// Enter in a number box holding a sum (12.5*3+4) puts its result in the box
        /// </summary>
        public static void SimplMath(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter || !(sender is TextBox tb))
                return;
            string expr = tb.Text.Trim();
            if (expr.Length < 2 || expr.IndexOfAny(new[] { '+', '-', '*', '/', '(' }, 1) < 0)
                return;
            try
            {
                double v = Convert.ToDouble(new DataTable().Compute(expr, ""), CultureInfo.InvariantCulture);
                tb.Text = Math.Round(v, 2).ToString(CultureInfo.InvariantCulture);
                tb.CaretIndex = tb.Text.Length;
            }
            catch (Exception) { }
        }
    }
}
