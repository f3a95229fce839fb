/*
 * Waits for an external authorization of the current company to complete. The button opens an
 * authorization page, whose address carries SessionInfo's company_id, shows a Loader spinner and
 * starts a five-second polling timer. Clicking the displayed link only starts the spinner and
 * timer. Each tick asks DataReader.GetQBOnlineAuth, and the first true result sets isConnected,
 * stops the timer, clears the spinner and shows "Connected!".
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;


namespace IxroVio.Forms.Settings
{
    /// <summary>
    /// Логика взаимодействия для QBOnlineAuth.xaml
    /// </summary>
    public partial class QBOnlineAuth : Window
    {
        private void CloseEvent()
        {
            this.Close();
        }
        public void MClose()
        {
            this.Close();
        }
        private void Ellipse_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                int t = 0;
                if (sender is Grid) { int.TryParse(((Grid)sender).Tag.ToString(), out t); }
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
                    default:
                        break;
                }
            }
            catch { }
        }
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    if (e.ClickCount == 2)
                    {
                        if (this.WindowState == WindowState.Normal)
                            this.WindowState = WindowState.Maximized;
                        else
                            this.WindowState = WindowState.Normal;
                    }
                    this.DragMove();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Windows Forms timer, so Tick is raised through the message loop on the UI thread that
        /// created it; the Closed handler stops it.
        /// </summary>
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Set while one tick's awaited check is running, so ticks that arrive in the meantime
        /// return at once instead of overlapping.
        /// </summary>
        bool isTimerWork;
        public bool isConnected;
        public QBOnlineAuth()
        {
            InitializeComponent();

            timer.Tick += TimerTickVoid;
            timer.Interval = 5000;
            timer.Stop();
            Closed += (s, e) => timer.Stop();

            Link.Text = "https://qb.accounting-link.example/OAuth2PHPExample.php?company_id=" + SessionInfo.Instance.company_id.ToString();
        }
        /// <summary>
        /// Stopping first restarts the interval, so the first check comes 5000 ms after each call,
        /// even when the timer was already running.
        /// </summary>
        public void StratTimer()
        {
            timer.Stop();
            timer.Enabled = true;
            timer.Start();
        }
        async void TimerTickVoid(object sender, EventArgs e)
        {
            if (isTimerWork) return;
            isTimerWork = true;
            try
            {
                // A false result leaves the timer running for the next tick; an exception only
                // clears the flag, so polling goes on.
                if (await DataReader.GetQBOnlineAuth())
                {
                    isConnected = true;
                    timer.Stop();
                    SetLoader(0);
                    await this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        Loader.Children.Clear();
                        connLabel.Content = "Connected!";
                    }));
                }
                isTimerWork = false;
            }
            catch
            {
                isTimerWork = false;
            }
        }
        /// <summary>
        /// 1 puts a new spinner in Loader, and any other value empties it. The change is posted to
        /// the Dispatcher from a short-lived thread, and Join waits only for the post, so the panel
        /// changes later, when the UI thread runs the queued work.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                Thread t = new Thread(() =>
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        Loader.Children.Clear();
                        IxroVio.Forms.Controls.Loader loader = new Forms.Controls.Loader();
                        Loader.Children.Add(loader);
                    }));
                });
                t.Start();
                t.Join();
            }
            else
            {
                Thread t = new Thread(() =>
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        Loader.Children.Clear();
                    }));
                });
                t.Start();
                t.Join();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);
            StratTimer();
            try
            {
                // Opens the address with the system's default handler; if that fails, the error is
                // shown and the timer and spinner are undone.
                Process.Start("https://qb.accounting-link.example/OAuth2PHPExample.php?company_id=" + SessionInfo.Instance.company_id.ToString());
            }
            catch (Exception exc)
            {
                WMessageBox.Show(exc.Message, false, false, true);
                timer.Stop();
                SetLoader(0);
            }
        }

        /// <summary>
        /// Unlike the button, this does not open the page; it only starts the spinner and the
        /// polling.
        /// </summary>
        private void Link_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetLoader(1);
            StratTimer();
        }
    }
}
