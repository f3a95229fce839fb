/*
 * Custom-framed window that hosts an AddParts control in cFlow. One shared handler serves the
 * caption shapes (ellipses, lines or grids) and picks the action from the integer in the clicked
 * element's Tag: 1 closes, 2 toggles maximized and 3 toggles minimized. A separate title-bar
 * handler drags the window and toggles maximized on a double-click.
 */
using System.Windows;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse
{
    /// <summary>
    /// Interaction logic for WHAddWindow.xaml
    /// </summary>
    public partial class WHAddWindow : Window
    {
        public WHAddWindow()
        {
            InitializeComponent();
            AddParts cp = new AddParts();
            cFlow.Children.Add(cp);
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Stays 0 when the sender is some other type or its tag is not a number, which
                // falls through to the default case and does nothing.
                int tag_int = 0;
                if (sender is System.Windows.Shapes.Ellipse)
                {
                    // A null Tag makes ToString throw; the empty catch below absorbs it, so the
                    // click is ignored.
                    int.TryParse(((System.Windows.Shapes.Ellipse)sender).Tag.ToString(), out int tag);
                    tag_int = tag;
                }
                if (sender is System.Windows.Shapes.Line)
                {
                    int.TryParse(((System.Windows.Shapes.Line)sender).Tag.ToString(), out int tag);
                    tag_int = tag;
                }
                if (sender is System.Windows.Controls.Grid)
                {
                    int.TryParse(((System.Windows.Controls.Grid)sender).Tag.ToString(), out int tag);
                    tag_int = tag;
                }

                switch (tag_int)
                {
                    case 1:
                        {
                            Close();
                            break;
                        }
                    case 2:
                        {
                            // Any state other than maximized, minimized included, goes to
                            // maximized.
                            if (WindowState == WindowState.Maximized)
                            {
                                WindowState = WindowState.Normal;
                            }
                            else
                            {
                                WindowState = WindowState.Maximized;
                            }
                            break;
                        }
                    case 3:
                        {
                            // Clicking this while minimized restores the window; in any other
                            // state it minimizes.
                            if (WindowState == WindowState.Minimized)
                            {
                                WindowState = WindowState.Normal;
                            }
                            else
                            {
                                WindowState = WindowState.Minimized;
                            }
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

            }
            catch
            {

            }

        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove must be called while the left button is down, which this check ensures; it
            // runs on the second click of a double-click as well, before the maximize toggle.
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                // Only a normal window is maximized; a maximized or minimized one goes back to
                // normal.
                if (WindowState == WindowState.Normal)
                {
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    WindowState = WindowState.Normal;
                }
            }
        }
    }
}
