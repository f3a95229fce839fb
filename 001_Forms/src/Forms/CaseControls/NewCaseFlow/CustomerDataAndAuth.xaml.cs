/*
 * Toggles the xGeneral element between collapsed and auto-sized on a button click, recording the
 * state in the button's Tag as "1" for collapsed or "0" for expanded.
 */
using IxroVio;
using IxroVio.Data;
using IxroVio.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.CaseControls.NewCaseFlow
{
    public partial class CustomerDataAndAuth : ContentControl
    {
        public CustomerDataAndAuth()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // ActualHeight is the rendered size, so an element not yet laid out counts as
            // collapsed and gets expanded.
            if (xGeneral.ActualHeight > 0)
            {
                xGeneral.Height = 0;
                if (sender is Button button)
                    button.Tag = "1";
            }
            else
            {
                // NaN means Auto height, so xGeneral sizes to its content again.
                xGeneral.Height = double.NaN;
                if (sender is Button button)
                    button.Tag = "0";
            }
        }
    }
}
