/*
 * Code-behind for one check line row. Editing the Price or Qty text recomputes Amnt as their
 * product. Qty keystrokes are limited to digits and dots. The selected item index is written into
 * the WFSettings Instance.
 */
using IxroVio.Forms.Controls;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.QBooks
{
    /// <summary>
    /// Interaction logic for QBCheckRow.xaml
    /// </summary>
    public partial class QBCheckRow : ContentControl
    {
        private IxroVio.Data.QBData.QBCheck qBCheck;
        public QBCheckRow()
        {
            InitializeComponent();
        }

        private void Price_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // A text that fails to parse leaves its value at 0. For example, Price "abc" with
                // Qty 3 shows an Amnt of 0.
                double.TryParse(Price.Text, out double p);
                double.TryParse(Qty.Text, out double q);

                Amnt.Text = (p*q).ToString();
            }
            catch
            {

            }
            
        }

        private void Qty_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                double.TryParse(Price.Text, out double p);
                double.TryParse(Qty.Text, out double q);

                Amnt.Text = (p * q).ToString();
            }
            catch
            {

            }
           
        }

        private void Qty_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of the composed text is tested. Marking the input handled
            // keeps it from reaching the box. A dot passes on every keystroke.
            if (!Char.IsDigit(e.Text, 0) && !e.Text.Equals("."))
            {
                e.Handled = true;
            }
        }

        private void Items_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Every selection change overwrites this one setting, so the index from the last
                // row changed is the one kept.
                IxroVio.Data.WFSettings.Instance.QBItemsListCheck = Items.SelectedIndex;
            }
            catch
            {

            }
           
        }
    }
}
