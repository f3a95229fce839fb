/*
 * Provides one editable invoice line for item, description, quantity, price, tax and amount.
 * Amount is recomputed as price times quantity whenever either text changes. The owner learns of
 * changes through setTotalEvent, which fires on those edits and when the row removes itself.
 * Helper methods let the owner preselect an item, set the non-taxable code, or look an item up by
 * name.
 */
using IxroVio.QBooksConnect;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.QBooks
{
    /// <summary>
    /// Interaction logic for QBInvRow.xaml
    /// </summary>
    public partial class QBInvRow : UserControl
    {
        public string xTag = "0";
        public string TxnID = "-1";
        /// <summary>
        /// The owner assigns setTotalEvent to recompute totals after this row's amount changes or
        /// the row is removed.
        /// </summary>
        public delegate void SetTotalEvent(object sender);
        public bool ReadOnly;
        public SetTotalEvent setTotalEvent;
        public QBInvRow()
        {
            InitializeComponent();
        }
        public QBInvRow(bool _ronly)
        {
            InitializeComponent();
            ReadOnly = _ronly;
            // A read-only row disables quantity, price, tax and item selection. The description is
            // only made read-only, not disabled.
            if (ReadOnly)
            {
                Qty.IsReadOnly = true;
                Qty.IsEnabled = false;

                Price.IsReadOnly = true;
                Price.IsEnabled = false;

                Desc.IsReadOnly = true;


                Tax.IsEnabled = false;
                Items.IsEnabled = false;
            }
        }

        private void Price_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Handles the case where some named controls are still null because the event
                // fired during InitializeComponent.
                if (Price == null || Qty == null || Amnt == null) return;

                // Text that does not parse counts as 0. For example, price "12.5" and quantity "2"
                // give "25", while an empty quantity gives "0".
                double.TryParse(Price.Text, out double b);
                double.TryParse(Qty.Text, out double d);
                Amnt.Text = (b * d).ToString();

                setTotalEvent?.Invoke(this);
            }
            catch { ;}
        }

        private void Qty_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (Price == null || Qty == null || Amnt == null) return;

                double.TryParse(Price.Text, out double b);
                double.TryParse(Qty.Text, out double d);
                Amnt.Text = (b * d).ToString();

                setTotalEvent?.Invoke(this);
            }
            catch {; }
        }

        private void Qty_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string IsText = e.Text;

            // Rejects a keystroke unless its first character is a digit or the text is exactly
            // "."; pasted text does not go through this check.
            if (!char.IsDigit(IsText, 0) && !IsText.Equals("."))
                e.Handled = true;
        }

        private void Items_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        public void Check(object item)
        {
            int v = 0;
            foreach (object o in Items.Items)
            {
                // Compares by ToString, and a later match overrides an earlier one, so the last
                // equal entry ends up selected.
                if (o.ToString() == item.ToString())
                {
                    Items.SelectedIndex = v;
                }
                v++;
            }
        }

        public void SetNonTax()
        {
            foreach (object t in Tax.Items)
            {
                // Selects the tax entry whose trimmed, upper-cased text is "NON".
                if (t.ToString().ToUpper().Trim() == "NON")
                {
                    Tax.SelectedItem = t;
                }
            }
        }

        private void Amnt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                ((StackPanel)this.Parent).Children.Remove(this);
                // Removes the row from its StackPanel parent, then tells the owner so totals can
                // drop this row. If the parent is not a StackPanel, the cast throws and the
                // exception is swallowed.
                setTotalEvent?.Invoke(this);
            }
            catch {; }
        }

        public object FindItem(string qBSubtotal)
        {

            object itm = null;
            try
            {
                if (Items.Items == null || Items.Items.Count == 0) return itm;

                foreach (object i in Items.Items)
                {
                    // Returns the first item whose text matches, ignoring case, or null when the
                    // list is empty or nothing matches.
                    if (i.ToString().ToUpper() == qBSubtotal.ToUpper())
                    {
                        return i;
                    }
                }

            }
            catch { ;  }
            return itm;
        }
    }
}
