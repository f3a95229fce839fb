/*
 * Hosts a VendorsTool panel in a window with its own title-bar controls. Grids tagged 1, 2 or 3
 * close the window, toggle maximised or toggle minimised when clicked. A left press on the title
 * grid drags the window, and a double click toggles between normal and maximised.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Tools
{
    /// <summary>
    /// Interaction logic for SubletWindow.xaml
    /// </summary>
    public partial class SubletWindow : Window
    {
        /// <summary>
        /// The flag goes straight to VendorsTool, which shows the vendor list instead of the sublet
        /// table once its data has loaded when the flag is true.
        /// </summary>
        public SubletWindow(bool isven=false)
        {
            InitializeComponent();
           
            VendorsTool v = new VendorsTool(isven);
            cFlow.Children.Add(v);
            
        }
        private void CloseEvent()
        {
            Close();
        }
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {


            try
            {
                int control = 0;

                if (sender is Grid)
                {
                    // A sender that is not a Grid, or a Tag that does not parse, leaves control at
                    // 0, which matches no case, so nothing happens; a null Tag throws here, and
                    // the empty catch swallows it.
                    int.TryParse(((Grid)sender).Tag.ToString(), out control);
                }


                switch (control)
                {

                    case 1: MClose(); break;

                    case 2:
                        {
                            if (this.WindowState == WindowState.Maximized)
                                this.WindowState = WindowState.Normal;
                            else
                                this.WindowState = WindowState.Maximized;
                            break;
                        }
                    case 3:
                        {
                            if (this.WindowState == WindowState.Minimized)
                                this.WindowState = WindowState.Normal;
                            else
                                this.WindowState = WindowState.Minimized;

                            break;
                        }


                }
            }
            catch { }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                // Any state other than Normal, including Minimized, goes back to Normal on a
                // double click.
                if (this.WindowState == WindowState.Normal)

                    this.WindowState = WindowState.Maximized;
                else
                    this.WindowState = WindowState.Normal;
            }

            if (e.ChangedButton == MouseButton.Left)
            {
                // DragMove needs the left button to be down, which the check above guarantees; it
                // also runs on the second press of a double click, after the state toggle.
                this.DragMove();
            }
        }
        public void MClose()
        {
            this.Close();
        }
    }
}
