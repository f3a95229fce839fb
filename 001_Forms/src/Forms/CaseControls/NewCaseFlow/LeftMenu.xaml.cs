/*
 * Side menu control whose button collapses or expands its menu block.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.CaseControls.NewCaseFlow
{
    /// <summary>
    /// Interaction logic for LeftMenu.xaml
    /// </summary>
    public partial class LeftMenu : ContentControl
    {
        public LeftMenu()
        {
            InitializeComponent();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A visible block is collapsed to height 0 and the button Tag set to "1". Otherwise
            // NaN restores automatic height and Tag becomes "0".
            if (xMenuBlock.ActualHeight > 0)
            {
                xMenuBlock.Height = 0;
                if (sender is Button)
                    ((Button)sender).Tag = "1";
            }
            else
            {
                xMenuBlock.Height = double.NaN;
                if (sender is Button)
                    ((Button)sender).Tag = "0";
            }
        }
    }
}
