/*
 * A removable filter entry for the estimate list that reports its trimmed text through
 * FilterChanged on every edit. Clicking its image removes it from its StackPanel parent and
 * reports an empty string. Any exception during removal is swallowed.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Statistic.miniForms
{
    /// <summary>
    /// Interaction logic for EstFilterItem.xaml
    /// </summary>
    public partial class EstFilterItem : UserControl
    {
        public delegate void EstFilterChange(object sender, string desc);
        public event EstFilterChange FilterChanged;

        public EstFilterItem()
        {
            InitializeComponent();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var p = Parent;
                // If the parent is not a StackPanel, the click does nothing and no event is
                // raised.
                if (p is StackPanel)
                {
                    (p as StackPanel).Children.Remove(this);
                    // Raised after removal so listeners see the entry already gone from the panel.
                    FilterChanged?.Invoke(this, "");
                }
            }
            catch { }
        }

        private void LDesc_TextChanged(object sender, TextChangedEventArgs e)
        {
            FilterChanged?.Invoke(this, LDesc.Text.Trim());
        }
    }
}
