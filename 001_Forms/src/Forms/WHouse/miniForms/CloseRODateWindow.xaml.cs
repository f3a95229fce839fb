/*
 * Shows a small window for closing one case, identified by env_id, on a chosen date. The
 * constructor sets the date picker to today and starts LoadData, which fills the issue list and
 * sizes the window to fit it. SetLoader shows a spinner during the load and removes it afterwards.
 * Saving closes the window and then sends the close date to DataReader as Unix time.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// Interaction logic for CloseRODateWindow.xaml
    /// </summary>
    public partial class CloseRODateWindow : Window
    {
        /// <summary>
        /// Case id passed to the constructor; both the issue load and the close request use it.
        /// </summary>
        private long env_id;
        public CloseRODateWindow(long _env_id, bool setopenbtn = false)
        {
            InitializeComponent();
            env_id = _env_id;
            DateECD.SelectedDate = DateTime.Now;
            LoadData();
            // The open-case button appears only when the caller passes setopenbtn as true.
            OpenCase.Visibility = (setopenbtn) ? Visibility.Visible : Visibility.Collapsed;
        }
        private void CloseEvent()
        {
            Close();
        }

        public void MClose()
        {
            this.Close();
        }

        /// <summary>
        /// The Tag of the clicked Grid picks the action: 1 closes, 2 switches between maximized and
        /// normal, and 3 switches between minimized and normal. A sender that is not a Grid, or a
        /// Tag that does not parse, leaves ss at 0, so nothing happens. A null Tag throws, and the
        /// empty catch swallows it.
        /// </summary>
        private void Ellipse_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                int ss = 0;
                if (sender is System.Windows.Controls.Grid)
                {
                    int.TryParse(((System.Windows.Controls.Grid)sender).Tag.ToString(), out ss);
                }
                switch (ss)
                {
                    case 1:
                        this.MClose();
                        break;
                    case 2:
                        if (this.WindowState == System.Windows.WindowState.Maximized)
                        {
                            this.WindowState = System.Windows.WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = System.Windows.WindowState.Maximized;
                        }
                        break;
                    case 3:
                        if (this.WindowState == System.Windows.WindowState.Minimized)
                        {
                            this.WindowState = System.Windows.WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = System.Windows.WindowState.Minimized;
                        }
                        break;
                }
            }
            catch { }
        }
        private void Grid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A left double-click switches between normal and maximized. Every left press then
            // also falls through to DragMove.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left && e.ClickCount == 2)
            {
                if (this.WindowState == WindowState.Normal)
                    this.WindowState = System.Windows.WindowState.Maximized;
                else this.WindowState = System.Windows.WindowState.Normal;

            }
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                this.DragMove();
        }

        /// <summary>
        /// async void, so the constructor does not wait for this; the window shows first and the
        /// rows arrive later.
        /// </summary>
        public async void LoadData()
        {
            SetLoader(1);
            try
            {
                // Old rows are cleared first, so calling this again does not add duplicate rows.
                CloseIssues.Children.Clear();
                var t = await DataReader.GetCloseIssues(this.env_id);
                foreach (var i in t)
                {
                    CloseIssueRow r = new CloseIssueRow(i);
                    CloseIssues.Children.Add(r);
                }
                // Each row counts as 24 pixels, capped at 300, on top of a 200-pixel base. For
                // example, 5 issues give 200+120=320, and 20 issues give 480, capped to 300, so
                // 500.
                int H = t.Count * 24;
                this.Height = 200 + ((H > 300) ? 300 : H);
            }
            catch { }
            // Runs after the catch, so the spinner is removed even when the load fails.
            SetLoader(0);
        }

        /// <summary>
        /// 1 shows a fresh Loader, and any other value clears it. The helper thread only queues the
        /// change on the UI dispatcher. Join returns once the work is queued, so the change itself
        /// runs later on the UI thread.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                Thread senderTread = new Thread(delegate ()
                {

                    this.Dispatcher.BeginInvoke(new Action(delegate ()
                    {
                        Loader.Children.Clear();
                        Loader d2 = new Loader();
                        Loader.Children.Add(d2);
                    }));
                });
                senderTread.Start();
                senderTread.Join();
            }
            else
            {
                Thread senderTread = new Thread(delegate ()
                {

                    this.Dispatcher.BeginInvoke(new Action(delegate ()
                    {
                        Loader.Children.Clear();
                    }));
                });
                senderTread.Start();
                senderTread.Join();
            }
        }
        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            this.Close(); 
            // With no date picked, the current time is used.
            DateTime d=DateECD.SelectedDate.HasValue?DateECD.SelectedDate.Value:DateTime.Now;
            // The date goes as a Unix-time string, with "true" as the third argument. The window
            // is already closed by this point.
            await DataReader.SetCaseClosed(this.env_id, DateHelper.GetUnixTime(d).ToString() , "true");
        }

        private void OpenCase_Click(object sender, RoutedEventArgs e)
        {
            // Opens the case details for the same env_id as a separate, non-modal window.
            CaseDetailWindow w=new CaseDetailWindow(this.env_id);
            w.Show();
        }
    }
}
