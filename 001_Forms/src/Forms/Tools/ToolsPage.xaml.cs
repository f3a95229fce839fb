/*
 * Page whose buttons each open a separate window with Show, so every window is non-modal and the
 * click handler returns at once without waiting for it to close.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Tools
{
    /// <summary>
    /// Логика взаимодействия для ToolsPage.xaml
    /// </summary>
    public partial class ToolsPage : UserControl
    {
        public ToolsPage()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new WHouse.WHAddWindow();
            dlg.Show();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The constructor takes a boolean, passed here as false.
            SubletWindow dlg = new SubletWindow(false);
            dlg.Show();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click_3(object sender, RoutedEventArgs e) //НАКЛАДНЫЕ
        {
            var dlg = new Controls.mForms.PartsInvFlow.WFRInvFlowWindow();
            // The helper gets the new window and this page, and runs before Show.
            WHouse.InvoceScreenHelper.SetAnotheScreen(dlg, this);
            dlg.Show();
            // Maximizing happens after Show, once the window is already open.
            dlg.WindowState = WindowState.Maximized;
        }
    }
}
