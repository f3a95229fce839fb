/*
 * Dialog that turns hour and minute text plus a selected ECD entry into a FilterECD reminder, adds
 * it to the shared WFSettings reminder list and exposes it through item. Save sets DialogResult to
 * true only after the add succeeds, while cancel and the close button set it to false. The header
 * handlers close, maximize or minimize by Grid Tag, and let the window be dragged or toggled by
 * double-click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace IxroVio.Forms.Settings
{
    public partial class AddReminder : Window
    {
        /// <summary>
        /// Holds a ReminderItem built with 0 until a save replaces it, so callers reading it after
        /// a cancel get that initial item.
        /// </summary>
        public Data.DataInfo.ReminderItem item = new Data.DataInfo.ReminderItem(0);
        public AddReminder()
        {
            InitializeComponent();
        }

        #region Window Configurations
        void CloseEvent()
        {
            this.Close();
        }
        public void MClose()
        {
            this.DialogResult = false;
            this.Close();
        }
        /// <summary>
        /// Tag 1 closes with DialogResult false, 2 toggles maximized and 3 toggles minimized; a
        /// non-Grid sender or unparsable Tag leaves t at 0 so nothing happens, and errors such as a
        /// null Tag are swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int t = 0;
                if (sender is Grid)
                {
                    int.TryParse((sender as Grid).Tag.ToString(), out t);
                }

                switch (t)
                {
                    case 1:
                        MClose();
                        break;
                    case 2:
                        if (this.WindowState == WindowState.Maximized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Maximized;
                        }
                        break;
                    case 3:
                        if (this.WindowState == WindowState.Minimized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Minimized;
                        }
                        break;
                }
            }
            catch { }
        }
        /// <summary>
        /// A left double-click maximizes from Normal and restores from any other state; every left
        /// press then starts DragMove.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {

            if (e.ChangedButton == MouseButton.Left)
            {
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
            }
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// TryParse leaves 0 for unreadable text, so Hours "2" and Minutes "x" give 2:00. If no
        /// Label is selected the cast yields null, and the exception skips the add and
        /// DialogResult, but the window still closes.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                int hours = 0, minutes = 0;
                int.TryParse(Hours.Text, out hours);
                int.TryParse(Minutes.Text, out minutes);
                int t = 0;
                int.TryParse((ECD.SelectedItem as Label).Tag.ToString(), out t);
                item = new Data.DataInfo.ReminderItem(t);
                item.hours = hours;
                item.minute = minutes;
                item.Type = Data.DataInfo.ReminderType.FilterECD;
                Data.WFSettings.Instance.Reminders.Add(item);
                this.DialogResult = true;
            }
            catch { }
            this.Close();
        }
    }
}
