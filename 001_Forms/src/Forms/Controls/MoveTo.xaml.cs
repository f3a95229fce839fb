/*
 * Runs a window whose data context is a MoveToVM built from the given status list and item. The
 * window closes itself when the shared WFEventManager instance raises MoveToClicked. It listens on
 * RiseAction from construction until MClose, which detaches the handler and then closes. Grids
 * report close, maximize or minimize through their numeric Tag. A search box toggles its hint text
 * and takes focus on load.
 */
using IxroVio.EvenManager;
using IxroVio.Forms.Controls.ControlsVM;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// Interaction logic for MoveTo.xaml
    /// </summary>
    public partial class MoveTo : Window
    {
        WFEventManager _event = WFEventManager.Instance;
        public MoveTo(List<Data.CStatus> cStatus, Data.WFItem env)
        {
            InitializeComponent();
            // This handler is removed only in MClose, so closing through MClose is what detaches
            // this window from the event.
            _event.RiseAction += _event_RiseAction;
            this.DataContext = new MoveToVM(cStatus, env);
        }

        private void _event_RiseAction(object sender, EvenManager.Events ev, object data)
        {
            if (ev == EvenManager.Events.MoveToClicked) MClose();
        }

        public void MClose()
        {
            // Detach before Close so the event instance no longer calls back into a closed window.
            _event.RiseAction -= _event_RiseAction;
            this.Close();
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Stays 0, which matches no case, when the sender is not a Grid or its Tag text is
                // not an integer, because TryParse also yields 0 on failure.
                int action = 0;
                if (sender is Grid)
                {
                    // A null Tag throws on ToString here, and the empty catch swallows it, so the
                    // click does nothing.
                    _ = int.TryParse((sender as Grid).Tag.ToString(), out int tag);
                    action = tag;
                }
                // Tag 1 closes, 2 toggles between maximized and normal, and 3 toggles between
                // minimized and normal; for example, Tag "2" on a normal window maximizes it.
                switch (action)
                {
                    case 1:
                        MClose();
                        break;

                    case 2:
                        if (WindowState == WindowState.Maximized)
                        {
                            WindowState = WindowState.Normal;
                        }
                        else
                        {
                            WindowState = WindowState.Maximized;
                        }
                        break;

                    case 3:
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
            }
            catch { }

        }

        private void crst_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void srchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The hint label shows its prompt only while the search box is empty.
            if (srchText.Text == "")
            {
                hdLabel.Content = "Start typing for search";
            }
            else
            {
                hdLabel.Content = "";
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the search box on load, so typing starts a search without a click.
            srchText.Focus();
        }
    }
}
