/*
 * Lets the user pick a return-slip picture from the stored invoice pictures. On opening it
 * subscribes to the WFEventManager singleton and loads the pictures asynchronously, adding a
 * FileItemPic for each one with status 3. While the window is open, a 2-second timer asks each
 * picture control to refresh its image through the UI dispatcher. When the manager raises
 * SetReturnSlipPic with an InvoicePic, the window stores that picture's `image` in a public field
 * for the caller and closes. Every close path stops and disposes the timer and unsubscribes from
 * the manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using IxroVio.Helpers;
using IxroVio.Data;
using IxroVio.Forms.WHouse.miniForms;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for ReturnProcessPicWindow.xaml
    /// </summary>
    public partial class ReturnProcessPicWindow : Window
    {
        private WFEventManager _event;

        /// <summary>
        /// A System.Timers.Timer fires on a thread-pool thread, which is why SetImages goes through
        /// the Dispatcher.
        /// </summary>
        private System.Timers.Timer timer = new System.Timers.Timer();

        /// <summary>
        /// Stays empty unless a picture was chosen before the window closed; callers read it
        /// afterwards.
        /// </summary>
        public string image = "";

        public ReturnProcessPicWindow()
        {
            InitializeComponent();
            _event = WFEventManager.Instance;
            _event.RiseAction += new WFEventManager.EventAction(this.RiseAction);
            timer.Interval = 2000;
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;
            // Enabling and then stopping leaves the timer configured but idle; LoadRSlip starts it
            // once the pictures are in place.
            timer.Stop();
            LoadRSlip();
        }

        /// <summary>
        /// Every window subscribed to the shared manager sees all events, so this filters down to
        /// SetReturnSlipPic only.
        /// </summary>
        private void RiseAction(object sender, Events ev, object data)
        {
            if (ev == Events.SetReturnSlipPic)
            {
                SetReturnSlipPic(data);
            }
        }

        private void SetReturnSlipPic(object data)
        {
            // Payloads of any other type are ignored and the window stays open.
            if(data is InvoicePic)
            {
                InvoicePic ip = (InvoicePic)data;
                this.image = ip.image;
                MClose();
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            SetImages();
        }

        private void CloseEvent()
        {
            timer.Stop();
            timer.Dispose();

            if (_event != null)
            {
                // Removal with a new delegate works because delegates compare equal by target and
                // method; nulling `_event` makes later teardown and LoadRSlip's timer start skip.
                _event.RiseAction -= new WFEventManager.EventAction(RiseAction);
                _event = null;
            }
            this.Close();
        }

        #region MClose
        public void MClose()
        {
            timer.Stop();
            timer.Dispose();

            if (_event != null)
            {
                _event.RiseAction -= new WFEventManager.EventAction(RiseAction);
                _event = null;
            }
            this.Close();
        }
        #endregion

        # region SWClick
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int clicker = 0;
                if (sender is Grid)
                {
                    int.TryParse(((Grid)sender).Tag.ToString(), out clicker);
                }

                switch (clicker)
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
                    default:
                        break;
                }
            }
            catch
            {

            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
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
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }
        #endregion

        public async void LoadRSlip()
        {
            SetLoader(1);
            // Reversed after loading so pictures appear in the opposite order to how GetInvoicePic
            // returns them; only status 3 entries are shown.
            List<InvoicePic> list = await DataReader.GetInvoicePic(-1);
            list.Reverse();
            foreach(InvoicePic ip in list)
            {
                if(ip.status == 3)
                {
                    FileItemPic itm = new FileItemPic(ip, false);
                    itm.isReturnSlip = true;
                    PTable.Children.Add(itm);
                    itm.SetImage();
                }
            }
            // If the window was closed while awaiting the data, `_event` is already null and the
            // disposed timer is not restarted.
            if (_event != null)
                timer.Start();
            SetLoader(0);
        }


        public void SetImages()
        {
            int cnt = 0;
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                cnt = PTable.Children.Count;
            }));

            // With more than 20 pictures the periodic refresh is skipped entirely.
            if(cnt > 20)
            {
                return;
            }

            for(int i = 0; i < cnt; i++)
            {
                // Invoke is synchronous, so the loop variable captured by the lambda still holds
                // the current index when it runs.
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    object itm = PTable.Children[i];
                    if (itm is FileItemPic)
                        ((FileItemPic)itm).SetImage();
                }));
            }
        }


        /// <summary>
        /// 1 shows a fresh Loader in the Loader panel; any other value clears it.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                // The worker thread only posts the change with BeginInvoke, so Join returns once
                // it is queued; when called from the UI thread it is applied after the caller
                // yields.
                Thread t = new Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        Loader.Children.Clear();
                        Loader l = new Loader();
                        Loader.Children.Add(l);
                    }));
                });
                t.Start();
                t.Join();

                return;
            }

            Thread ss = new Thread(() =>
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    Loader.Children.Clear();
                }));
            });
            ss.Start();
            ss.Join();
        }

        /// <summary>
        /// Repeats the teardown for closes that bypass MClose and CloseEvent, such as the system
        /// close; the null check keeps the unsubscribe from running twice.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            timer.Stop();
            timer.Dispose();

            if (_event != null)
            {
                _event.RiseAction -= new WFEventManager.EventAction(RiseAction);
                _event = null;
            }
        }
    }
}
