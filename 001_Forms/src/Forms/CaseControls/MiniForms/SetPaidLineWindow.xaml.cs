/*
 * Asks for a paid amount for one DetailItem and records it as the line_paid parameter of that
 * detail, keyed by its envelope_id and db_reference. Save parses the NetAmnt text, writes the
 * two-decimal string first into the shared DefaultData instance and then through DataReader, and
 * sets DialogResult to true. If parsing fails, nothing is written and the window just closes. The
 * title-bar handlers match the other mini windows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    public partial class SetPaidLineWindow : Window
    {
        /// <summary>
        /// Set only by the constructor; Save reads its envelope_id and db_reference.
        /// </summary>
        Data.DetailItem detail = null;
        public SetPaidLineWindow(Data.DetailItem _det)
        {
            InitializeComponent();
            detail = _det;
        }
        // Close Window

        private void CloseEvent()
        {
            this.Close();
        }

        public void MClose()
        {
            this.Close();
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int command = 0;
                if (sender is Grid)
                {
                    // Same tag commands as the other mini windows: 1 closes, 2 toggles maximized,
                    // 3 toggles minimized.
                    int.TryParse(((Grid)sender).Tag.ToString(), out int _r);
                    command = _r;
                }
                switch (command)
                {
                    case 1: MClose(); break;
                    case 2:
                        if (WindowState == WindowState.Maximized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Maximized;
                        }
                        break;
                    case 3:
                        if (WindowState == WindowState.Minimized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Minimized;
                        }
                        break;


                    default:
                        break;
                }
            }
            catch
            {

            }
        }


        // TOP Movable Line

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (e.ClickCount == 2)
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
            }
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // Parsing follows the current culture; a value of 7.5 is stored in both places as
            // "7.50".
            if (double.TryParse(NetAmnt.Text, out double val))
            {
                Data.DefaultData.Instance.SetDetParam(detail.envelope_id, detail.db_reference, "line_paid", val.ToString("F2"));
                Data.DataReader.SetDetParam(detail.envelope_id, detail.db_reference,"line_paid", val.ToString("F2"));
                // A true DialogResult makes ShowDialog return true, so the caller can tell a saved
                // amount from a cancel; setting it also closes a window opened with ShowDialog.
                this.DialogResult = true;
            }

            // Reached on both paths, so an unparsable amount closes the window without a true
            // result.
            this.Close();
        }
    }
}
