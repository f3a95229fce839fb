/*
 * Shows invoice pictures for a chosen date range in a window that has its own title-bar buttons,
 * dragging and a text filter. LoadRSlip fetches the records for the range through DataReader and
 * adds one FileItemPic per record to PTable. It then starts a two-second timer whose ticks call
 * SetImages, which refreshes each item's image from the timer thread through the dispatcher. The
 * _event subscription and the timer are created in the constructor and torn down together by
 * MClose, CloseEvent or the Closing handler, and a null _event marks that the teardown has
 * happened.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.miniForms;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using File = System.IO.File;
using Path = System.IO.Path;
namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for InvoicePicsWindow.xaml
    /// </summary>
    public partial class InvoicePicsWindow : Window
    {
        /// <summary>
        /// Set to null once the handler has been removed, and LoadRSlip checks it before it
        /// restarts the timer.
        /// </summary>
        private WFEventManager _event;
        /// <summary>
        /// Elapsed fires on a thread-pool thread, not the UI thread, so every UI access it leads to
        /// goes through Dispatcher.
        /// </summary>
        System.Timers.Timer timer = new System.Timers.Timer();
        public string image = "";
        public bool noAttach = false;
        public InvoicePicsWindow(bool _noAttach = false)
        {
            InitializeComponent();
            _event = WFEventManager.Instance;
            _event.RiseAction += RiseAction;
            timer.Interval = 2000;
            timer.Elapsed += Timer_Elapsed;
            // Enabling and then stopping leaves the timer idle, and it first runs when LoadRSlip
            // calls Start.
            timer.Enabled = true;
            timer.Stop();
            // Subtracting today's day number gives the last day of the previous month, e.g. on the
            // 15th it goes back 15 days, and edate is tomorrow so that today falls inside the
            // range.
            sdate.SelectedDate = DateTime.Today.AddDays(-DateTime.Today.Day);
            edate.SelectedDate = DateTime.Today.AddDays(1);
            noAttach = _noAttach;
        }
        private void CloseEvent()
        {
            timer.Stop();
            timer.Dispose();
            // The null check means the handler is removed only once across this method, MClose and
            // Window_Closing, and Close below raises Closing, which runs the teardown again.
            if (_event != null)
            {
                _event.RiseAction -= RiseAction;
                _event = null;
            }
            Close();
        }

        public void MClose()
        {
            timer.Stop();
            timer.Dispose();
            if (_event != null)
            {
                _event.RiseAction -= RiseAction;
                _event = null;
            }
            Close();
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {

                // A sender that is not a Grid, or a Tag that is not a number, leaves k at 0 so
                // nothing happens, and a null Tag throws and is swallowed below.
                int k = 0;
                if (sender is Grid)
                {
                    int.TryParse(((Grid)sender).Tag.ToString(), out k);
                }
                switch (k)
                {
                    // Tags 1, 2 and 3 mean close, maximize toggle and minimize toggle.
                    case 1:
                        MClose();
                        break;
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
            catch
            {

            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A maximized or minimized window goes back to Normal on a double click.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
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
            // Every left press, including the double click, then starts a drag.
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }
        /// <summary>
        /// Keeps the window subscribed to the event manager but ignores every event.
        /// </summary>
        private void RiseAction(object sender, Events ev, object data)
        {
        }
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            SetImages();
        }
        public async void LoadRSlip()
        {
            PTable.Children.Clear();
            SetLoader(1);
            // Empty pickers fall back to the same defaults the constructor sets.
            DateTime date1 = sdate.SelectedDate ?? DateTime.Today.AddDays(-DateTime.Today.Day);
            DateTime date2 = edate.SelectedDate ?? DateTime.Today.AddDays(1);
            List<InvoicePic> invoicePics = await DataReader.GetInvoicePic(date1, date2);
            invoicePics.Reverse();
            foreach (InvoicePic invoicePic in invoicePics)
            {
                // Both bounds are exclusive, so a record dated exactly date1 or date2 is skipped.
                if (invoicePic.date > date1 && invoicePic.date < date2)
                {

                    FileItemPic elementItem = new FileItemPic(invoicePic, false);
                    elementItem.noAttach = noAttach;
                    elementItem.SetBig();
                    PTable.Children.Add(elementItem);
                    elementItem.SetImage();
                }
            }
            // Closing sets _event to null and disposes the timer, so a load that finishes after
            // the window has closed does not restart it.
            if (_event != null)
                timer.Start();
            SetLoader(0);
        }

        public void SetImages()
        {
            int cnt = 0;
            // Runs on the timer thread, so the count is read on the UI thread.
            Dispatcher.Invoke(
             new Action(() =>
             {
                 cnt = PTable.Children.Count;
             })
            );
            // With more than 20 items the refresh is skipped entirely, so only short lists get
            // their images reloaded every two seconds.
            if (cnt > 20)
            {
                return;
            }
            for (int i = 0; i < cnt; i++)
            {
                // Invoke blocks until the action has run, so the captured i still holds this
                // iteration's index.
                Dispatcher.Invoke(
                 new Action(() =>
                 {
                     UIElement u = PTable.Children[i];
                     if (u is FileItemPic)
                     {
                         ((FileItemPic)u).SetImage();
                     }
                 })
                );
            }
        }

        public void SetLoader(int x)
        {
            // 1 shows a fresh Loader control, and any other value clears it.
            if (x == 1)
            {
                // The worker thread only queues the change with BeginInvoke, so Join returns once
                // it is queued and the update runs later, when the UI thread is free, such as at
                // LoadRSlip's await.
                System.Threading.Thread thr = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        IxroVio.Forms.Controls.Loader ld = new IxroVio.Forms.Controls.Loader();
                        Loader.Children.Add(ld);
                    }));
                }));
                thr.Start();
                thr.Join();
            }
            else
            {
                System.Threading.Thread thr = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }));
                }));
                thr.Start();
                thr.Join();

            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Repeats the MClose teardown for closes that bypass those methods, such as the system
            // close.
            timer.Stop();
            timer.Dispose();
            if (_event != null)
            {
                _event.RiseAction -= RiseAction;
                _event = null;
            }
        }

        private void LoadBtn_Click(object sender, RoutedEventArgs e)
        {
            LoadRSlip();
        }

        private void edate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void sdate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any exception ends the pass silently and leaves the remaining items as they were.
            try
            {
                // Matching is a case-insensitive substring test on ro_num, e.g. typing " ab1 "
                // shows the items whose ro_num contains "AB1", and empty text shows all items.
                string r = ((TextBox)sender).Text.Trim().ToUpper();
                foreach (UIElement u in PTable.Children)
                {
                    if (u is FileItemPic)
                    {
                        FileItemPic elm = (FileItemPic)u;
                        if (string.IsNullOrEmpty(r))
                        {
                            elm.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            if (elm.pic.ro_num.ToUpper().Contains(r))
                            {
                                elm.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                elm.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }
    }
}
