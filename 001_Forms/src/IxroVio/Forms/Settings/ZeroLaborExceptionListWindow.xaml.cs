/*
 * Lists the zero labor exceptions held in DefaultData.Instance, one ZeroExceptionRow each inside
 * DTable, filled once by the constructor. The header region gives the borderless window its close,
 * maximize and minimize buttons, maximizing on double-click and dragging.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Settings
{
    public partial class ZeroLaborExceptionListWindow : Window
    {
        #region HEADER CLOSE/MAX/MIN BTN REGION
        private void CloseEvent()
        {
            Close();
        }

        // close window
        public void MClose()
        {
            Close();
        }

        /// <summary>
        /// The clicked Grid's Tag picks the action: 1 closes, 2 toggles maximized and 3 toggles
        /// minimized. A missing or non-numeric tag leaves 0 and does nothing, and exceptions are
        /// swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int iClickedItem = 0;
                if (sender is Grid)
                {
                    if (Int32.TryParse((sender as Grid).Tag.ToString(), out iClickedItem))
                    {

                    }
                }

                switch (iClickedItem)
                {
                    case 1: MClose(); break;//exit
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

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left double-click maximizes from Normal and returns to Normal from any other
            // state; every left press then starts a drag.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (WindowState == WindowState.Normal)
                {
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    WindowState = WindowState.Normal;
                }
            }

            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }
        #endregion
        public ZeroLaborExceptionListWindow()
        {
            InitializeComponent();
            Load();
        }
        /// <summary>
        /// Rows are appended without clearing DTable, so each extra call to Load adds another row
        /// per entry; null entries are skipped.
        /// </summary>
        public void Load()
        {

            foreach (ZeroLaborException line in DefaultData.Instance.ZeroLaborExceptions)
            {
                if (line == null) continue;

                Controls.ZeroLaborException.ZeroExceptionRow ze = new Controls.ZeroLaborException.ZeroExceptionRow(line);

                DTable.Children.Add(ze);
            }
        }
    }
}
