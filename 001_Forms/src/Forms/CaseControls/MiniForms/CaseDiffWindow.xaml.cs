/*
 * A window that lists differences. The string constructor builds a CaseFreezeDifference from its
 * argument and adds one DiffLine per entry to ItemList, in List order. Grid elements tagged 1, 2
 * or 3 act as caption buttons for close, maximize and minimize. A left press on the title grid
 * drags the window, and a double-click toggles between maximized and normal.
 */
using IxroVio.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Interaction logic for CaseDiffWindow.xaml
    /// </summary>
    public partial class CaseDiffWindow : Window 
    {
        public CaseDiffWindow()
        {
            InitializeComponent();
        }

        public CaseDiffWindow(string param)
        {
            InitializeComponent();

            CaseFreezeDifference difference = new CaseFreezeDifference(param);
            foreach (var item in difference.List)
            {
                ItemList.Children.Add(new DiffLine(item));
            }
        }

        private void CloseEvent()
        {
            this.Close();
        }


        /// <summary>
        /// Public close entry point, also used by the Tag 1 caption button.
        /// </summary>
        public void MClose()
        {
            this.Close();
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // res stays 0 when the sender is not a Grid or its Tag does not parse, and 0
                // matches no case, so the click does nothing; a null Tag throws in ToString and
                // the empty catch swallows it.
                int res = 0;
                if (sender is Grid)
                {
                    Int32.TryParse(((Grid)sender).Tag.ToString(), out res);
                }

                switch (res)
                {
                    case 1:
                        MClose();
                        break;
                    case 2:
                        // Example: Tag "2" on a maximized window restores it to Normal, and on a
                        // Normal or minimized one maximizes it.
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
            catch
            {

            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                if (e.ClickCount == 2)
                {
                    // A minimized or maximized window goes back to Normal here.
                    if (WindowState == WindowState.Normal)
                    {
                        WindowState = WindowState.Maximized;
                    }
                    else
                    {
                        WindowState = WindowState.Normal;
                    }
                }
            // DragMove only works while the left button is down, so it also runs after a
            // double-click's state toggle.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }
    }
}
