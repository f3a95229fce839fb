/*
 * Hosts a WFINVFlow control in a custom-chrome window and gives the window its own close,
 * maximize, minimize and drag handling. On load the flow control is created, placed in the cFlow
 * panel and then asked to Generade. Title-area buttons are Grid elements whose Tag picks the
 * action, and the title grid itself handles double-click resizing and dragging.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Controls.mForms.PartsInvFlow
{
    /// <summary>
    /// Interaction logic for WFRInvFlowWindow.xaml
    /// </summary>
    public partial class WFRInvFlowWindow : Window
    {
        public WFRInvFlowWindow()
        {
            InitializeComponent();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The control is added to cFlow first, and Generade is called on it only after that.
            WFINVFlow cF = new WFINVFlow();

            cFlow.Children.Add(cF);
            cF.Generade();
        }

        private void CloseEvent()
        {
            this.Close();
        }

        public void MClose() // вызываетя при закрытии окна
        {
            Close();
        }

        #region Действия над формой
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int action = 0;
                if (sender is Grid)
                {
                    // A sender that isn't a Grid, or a Tag that isn't an integer, leaves action at
                    // 0, which matches no case, so the click is ignored.
                    int.TryParse(((Grid)sender).Tag.ToString(), out action);
                }

                switch (action)
                {
                    // Tag values: 1 closes the window, 2 toggles Maximized and Normal, 3 toggles
                    // Minimized and Normal. For example, Tag "2" on a maximized window restores it
                    // to Normal.
                    case 1:
                        MClose();
                        break;
                    case 2:
                        {
                            if (WindowState == WindowState.Maximized)
                                WindowState = WindowState.Normal;
                            else
                                WindowState = WindowState.Maximized;
                        }
                        break;
                    case 3:
                        {
                            if (WindowState == WindowState.Minimized)
                                WindowState = WindowState.Normal;
                            else
                                WindowState = WindowState.Minimized;
                        }
                        break;
                }
            }
            catch
            { }
        }



        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // A left double-click toggles between Normal and Maximized, and any other state,
                // such as Minimized, goes to Normal.
                if (e.ClickCount == 2)
                    if (WindowState == WindowState.Normal)
                        WindowState = WindowState.Maximized;
                    else
                        WindowState = WindowState.Normal;
            }

            // DragMove runs on every left press, including the second press of a double-click,
            // after the state change above.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        #endregion


    }
}
