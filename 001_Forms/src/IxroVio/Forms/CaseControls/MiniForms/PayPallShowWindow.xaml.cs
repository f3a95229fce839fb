/*
 * Lets the user choose a date range, fetch PayPal payments for it and list them as rows of
 * alternating shades, with a custom title bar for close, maximize, minimize and drag. Button_Click
 * parses the two date boxes, shows the loader, awaits DataReader.GetPayPalPayments, rebuilds
 * gr_DataPayPal, shows either the header or the empty message, then clears the loader. Any error
 * clears the loader and shows the exception message.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    public partial class PayPallShowWindow 
    {
        public PayPallShowWindow()
        {
            InitializeComponent();
            // The default range runs from yesterday to tomorrow, written in the same yyyy-MM-dd
            // form that Button_Click sends on.
            dp_from.Text = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
            dp_to.Text = DateTime.Now.AddDays(+1).ToString("yyyy-MM-dd");
        }

        private async void  Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetLoader(1);
                int i = 0;
                // A box that fails to parse leaves DateTime.MinValue, which is then sent as
                // "0001-01-01" instead of stopping the search.
                DateTime.TryParse(dp_from.Text,out  DateTime start);
                DateTime.TryParse(dp_to.Text, out DateTime end);
                List<PayPalData> ret = await DataReader.GetPayPalPayments(start.ToString("yyyy-MM-dd"),end.ToString("yyyy-MM-dd"), true);
                gr_DataPayPal.Children.Clear();
                foreach (var r in ret)
                {
                      // Each row is added through the dispatcher and awaited, so i advances in
                      // order; even rows get one shade and odd rows the other.
                      await this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var colorz = "#979797";
                    if (i % 2 == 0)
                    {
                        colorz = "#7F7F7F";
                    }
                    var w = new PayPalRow(r) { Background = colorz.ToBrush() };
                        gr_DataPayPal.Children.Add(w);
                        i++;
                    }));
                    
                }
                // An empty result hides the column header and shows NoOnePay instead.
                if (ret.Count > 0)
                {
                    gr_TabStpHeader.Visibility = Visibility.Visible;
                    NoOnePay.Visibility = Visibility.Hidden;
                }
                else
                {
                    gr_TabStpHeader.Visibility = Visibility.Hidden;
                    NoOnePay.Visibility = Visibility.Visible;
                }
                SetLoader(0);
            }catch(Exception ex)
            {
                SetLoader(0);
                WMessageBox.Show("Error :" + ex.Message, true, true, false);
            }

        }

        private void CheckChange(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }
        /// <summary>
        /// An argument of 1 clears the Loader panel and puts a new Loader in it; any other value
        /// only clears it. A short-lived thread only queues the change onto the window's dispatcher
        /// and is joined at once, so the change itself runs when the UI thread handles its queue.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                System.Threading.Thread trd;
                trd = new System.Threading.Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        var loader = new Loader();
                        Loader.Children.Add(loader);

                    }));
                });
                trd.Start();
                trd.Join();
            }
            else
            {
                System.Threading.Thread trd;
                trd = new System.Threading.Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();

                    }));
                });
                trd.Start();
                trd.Join();
            }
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
        /// Reads a number from the sender Grid's Tag: 1 closes the window, 2 toggles between
        /// maximized and normal, and 3 toggles between minimized and normal. Non-Grid senders or
        /// unparsable tags give 0 and do nothing, and any exception is swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                int href = 0;
                if (sender is System.Windows.Controls.Grid)
                {
                    int.TryParse(((System.Windows.Controls.Grid)sender).Tag.ToString(), out href);
                }
                switch (href)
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
                        if (this.WindowState == WindowState.Minimized)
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
            catch { }
        }

        private void Grid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A left double-click from any state other than Normal, including Minimized, returns
            // the window to Normal, and from Normal it maximizes the window.
            if (e.ClickCount == 2 && e.ChangedButton == System.Windows.Input.MouseButton.Left)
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
            // Every left press, a double-click included, then starts a window drag.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                this.DragMove();
            }
        }
    }
}
