/*
 * Window whose own controls close, maximize or minimize it, using tagged grids as buttons and
 * another grid as a drag handle that also toggles maximize on a double click. Closing goes through
 * MClose, which is public so other code can close the window too.
 */
using IxroVio.Properties;
using Newtonsoft.Json.Linq;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// Interaction logic for DocumentsViewer.xaml
    /// </summary>
    public partial class DocumentsViewer : Window
    {   
        public DocumentsViewer(string path)
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        #region Control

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
                int menuControl = 0;
                if (sender is Grid)
                {
                    // The grid's Tag picks the action: 1 closes, 2 toggles Maximized and Normal, 3
                    // toggles Minimized and Normal. A sender that isn't a Grid, or a tag that
                    // doesn't parse, leaves 0, which matches no case; a null Tag throws and the
                    // empty catch swallows it.
                    Int32.TryParse((sender as Grid).Tag.ToString(), out menuControl);
                }

                switch (menuControl)
                {
                    case 1: MClose(); break;
                    case 2:
                        if (WindowState == WindowState.Maximized)
                            WindowState = WindowState.Normal;
                        else
                            WindowState = WindowState.Maximized;
                        break;
                    case 3:
                        if (WindowState == WindowState.Minimized)
                            WindowState = WindowState.Normal;
                        else
                            WindowState = WindowState.Minimized;
                        break;
                }
            }
            catch { }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left double click toggles between Normal and Maximized, treating any non-Normal
            // state as maximized.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (WindowState == WindowState.Normal)
                    WindowState = WindowState.Maximized;
                else
                    WindowState = WindowState.Normal;
            }
            // Every left press starts a drag, including the presses of a double click.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        #endregion

    }
}
