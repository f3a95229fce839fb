/*
 * Lists one ReportRow per user key in the payroll dictionary, pairing each with that user's
 * insurance payment, or 0 when the user has none. Borderless title-bar handlers close, maximise,
 * minimise and drag the window. The Pay button closes the window, sends the same dictionary
 * through DataReader.SendPayReports, and shows a confirmation when that returns true. A converter
 * supplies a height 150 smaller than its bound value.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// Interaction logic for SendReportWindow.xaml
    /// </summary>
    public partial class SendReportWindow : Window
    {
        /// <summary>
        /// Replaced by the constructor argument. This same dictionary is what the Pay button sends.
        /// </summary>
        Dictionary<int, List<Data.PAYROLL.PayRollItem>> dict = new Dictionary<int, List<Data.PAYROLL.PayRollItem>>();
        public SendReportWindow(Dictionary<int, List<Data.PAYROLL.PayRollItem>> _dict, Dictionary<int, double> ins_payments)
        {
            InitializeComponent();
            dict = _dict;
            foreach (var item in dict)
            {
                var pay = ins_payments.ContainsKey(item.Key) ? ins_payments[item.Key]:0;
                ReportRow rw = new ReportRow(item.Key, item.Value, pay);
                DTable.Children.Add(rw);
            }
        }

        public void MClose()
        {
            Close();
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The grid's Tag picks the action: 1 closes, 2 toggles maximised and 3 toggles
                // minimised. A sender that is not a Grid, or a Tag that does not parse, leaves 0
                // and nothing happens. A null Tag throws on ToString, and the catch swallows it.
                int i = 0;
                if (sender is Grid)
                {
                    Int32.TryParse(((Grid)sender).Tag.ToString(), out i);
                }
                switch (i)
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

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left double-click toggles between maximised and normal. Any left press then starts
            // a window drag, which DragMove allows only while the left button is down.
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
            {
                this.DragMove();
            }
        }

        public void Dispose()
        {
            Close();
        }

        private async void PayBtn_Click(object sender, RoutedEventArgs e)
        {
            // The window closes before the send is awaited. The field still holds the dictionary,
            // so the send uses the data shown.
            Close();
            if (await DataReader.SendPayReports(dict))
            {
                WMessageBox.Show("Reports sent", false, false, true);
            }
        }
    }

    /// <summary>
    /// Returns the bound value minus 150, so the value must be a boxed double or the cast throws.
    /// The converter works one way only.
    /// </summary>
    public class SendReportWinHeightConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (double)value - 150;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
