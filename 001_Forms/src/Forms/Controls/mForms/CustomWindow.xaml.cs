/*
 * Code-behind for a borderless window that draws its own caption controls. Caption buttons are
 * Grids whose Tag picks close, maximize toggle or minimize toggle. The title area handles dragging
 * and double-click maximize. Both handlers act only on WindowState, Close and DragMove, and share
 * no fields.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// Логика взаимодействия для CustomWindow.xaml
    /// </summary>
    public partial class CustomWindow : Window
    {
        public CustomWindow()
        {
            InitializeComponent();
        }
        private void CloseEvent()
        {
            Close();
        }
        public void MClose()
        {
            Close();
        }

        /// <summary>
        /// The Tag text is parsed to a number. A sender that is not a Grid, or a Tag that does not
        /// parse, leaves tag at 0, which matches no case. A Grid with a null Tag throws on
        /// ToString, and the empty catch turns that into no action.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            int tag = 0;
            try
            {
                if (sender is Grid)
                {
                    int.TryParse(((Grid)sender).Tag.ToString(), out tag);
                }
                switch (tag)
                {
                    case 1:
                        {
                            MClose();
                        }
                        break;
                    case 2:
                        {
                            if (this.WindowState == WindowState.Maximized)
                            {
                                this.WindowState = WindowState.Normal;
                            }
                            else
                            {
                                this.WindowState = WindowState.Maximized;
                            }
                        }
                        break;
                    // Minimizing from Maximized and pressing again restores to Normal, not back to
                    // Maximized.
                    case 3:
                        {
                            if (this.WindowState == WindowState.Minimized)
                            {
                                this.WindowState = WindowState.Normal;
                            }
                            else
                            {
                                this.WindowState = WindowState.Minimized;

                            }
                        }
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// A left double-click flips between Normal and Maximized, and any state other than Normal,
        /// including Minimized, goes to Normal. DragMove then runs on every left press,
        /// double-clicks included, because it needs the left button held down.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                if (e.ClickCount == 2)
                {
                    if (this.WindowState == WindowState.Normal)
                    {
                        this.WindowState = WindowState.Maximized;
                    }
                    else
                    {
                        this.WindowState = WindowState.Normal;
                    }
                }
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }
    }
}
