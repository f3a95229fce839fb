/*
 * A small tile for one staff member, showing a coloured square, an abbreviation and a name. Its
 * right-click menu raises removeBTEst with that person. The remove item is disabled unless the
 * session has role 8, 23 or 2. The square dims while the menu is open, and the whole tile dims
 * under the mouse.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// Interaction logic for PNTPlate.xaml
    /// </summary>
    public partial class PNTPlate : ContentControl, IDisposable
    {
        public delegate void RemoveBTEst(object sender, Data.Persons person);

        public Data.Persons person;

        public RemoveBTEst removeBTEst;

        /// <summary>
        /// With isBig, the tile is fixed at 80x80 with a 40-pt abbreviation. Otherwise the XAML
        /// sizes apply. per must not be null, because per.name is read here.
        /// </summary>
        public PNTPlate(string abr, Brush color, Data.Persons per,bool isBig=false)
        {
            InitializeComponent();
            SQR.Background = color;
            EstAbbr.Content = abr;
            person = per;
            btName.Content = per.name;
            if (isBig)
            {
                this.Width = 80;
                this.Height = 80;
                EstAbbr.FontSize = 40;
            }

            cMenu.Opened += new RoutedEventHandler(cMenuOpen);
            cMenu.Closed += new RoutedEventHandler(cMenuClosed);

            CheckMenu();
        }
        public void CheckMenu()
        {
            // Only users with role 8, 23 or 2 keep the sDel menu item enabled.
            if (!Data.SessionInfo.Instance.roles.Contains(8)
        && !Data.SessionInfo.Instance.roles.Contains(23)
        && !Data.SessionInfo.Instance.roles.Contains(2))
            {
                sDel.IsEnabled = false;
            }
        }
        private void cMenuClosed(object sender, RoutedEventArgs e)
        {
            MainSqr.Opacity = 1;
        }
        private void cMenuOpen(object sender, RoutedEventArgs e)
        {
            MainSqr.Opacity = 0.6;
        }
        /// <summary>
        /// Hands the stored person back to the host, which decides what removal means.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (removeBTEst != null)
                removeBTEst(this, person);
        }
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a single right-click opens the menu.
            if (e.RightButton == MouseButtonState.Pressed && e.ClickCount == 1)
            {
                cMenu.IsOpen = true;
            }
        }
        public void Dispose()
        {
            person = null;
            // Removing a newly created delegate works because delegate equality compares the
            // target and method, so the same handlers added in the constructor are detached.
            cMenu.Opened -= new RoutedEventHandler(cMenuOpen);
            cMenu.Closed -= new RoutedEventHandler(cMenuClosed);
        }

        private void ContentControl_MouseMove(object sender, MouseEventArgs e)
        {
            // The hover dimming is on the whole control, and it stacks with the MainSqr opacity
            // change made while the menu is open.
            this.Opacity = 0.7;
        }

        private void ContentControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Opacity = 1d;
        }
    }
}
