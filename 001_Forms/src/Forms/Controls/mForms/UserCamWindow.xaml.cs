/*
 * A window that shows one employee's camera feed and extension and can start a call to that
 * extension. The constructor that takes a user id reads the user_ext and user_camera user
 * parameters. When a camera is set, it starts a VideoCamItem that draws into IMG and shows a
 * loader until the first frame event arrives; otherwise the NoAssign element is shown. Closing
 * detaches the frame handler and stops the feed, and the phone button raises an AsterStartCall
 * event with the extension.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// Interaction logic for UserCamWindow.xaml
    /// </summary>
    public partial class UserCamWindow : Window
    {
        /// <summary>
        /// Set only by the user-id constructor; the parameterless one leaves it at 0 and starts no
        /// camera.
        /// </summary>
        private int user_id;

        Connections.VideoCamItem video;
        public UserCamWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// True until the first frame arrives; GetFrame uses it so the loader is hidden only once.
        /// </summary>
        private bool load=true;
        public UserCamWindow(int _user_id)
        {
            InitializeComponent();
            user_id = _user_id;
            
            // The first user_ext parameter for this user, if any, is shown in EXT.
            var ext = DefaultData.Instance.users_params.FirstOrDefault(i => i.user_id == user_id && i.param == "user_ext");
             if(ext != null)
            {
                EXT.Content = ext.value;
                 
            }

            if (DefaultData.Instance.GetUserParam(user_id, "user_camera",out string cam))
            {
                // The feed is built with this window's Dispatcher, subscribed and started before
                // the loader is shown.
                video = new Connections.VideoCamItem(IMG, cam,500, this.Dispatcher);
                video.frameInserted += GetFrame;
                video.Start();
                SetLoader(1);

            }
            else
            {
                NoAssign.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Handles every frame event without inspecting data or res, so even a failed frame hides
        /// the loader.
        /// </summary>
        private void GetFrame(object data, bool res)
        {
            if (load)
            {
                SetLoader(0);
                load = false;
            }
        }
        /// <summary>
        /// An x of 1 adds a Loader and any other value clears the panel; both changes are queued to
        /// the UI thread through BeginInvoke, so Join returns before they are applied.
        /// </summary>
        public  void SetLoader(int x)
        {
            if (x == 1)
            {
                System.Threading.Thread load = new System.Threading.Thread(() =>
                {
                    _ = this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.Loader.Children.Clear();
                        Loader l = new Loader();
                        _ = this.Loader.Children.Add(l);
                    }));

                });
                load.Start();
                load.Join();
            }
            else
            {
                System.Threading.Thread load = new System.Threading.Thread(() =>
                {
                    _ = this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.Loader.Children.Clear();
                    }));

                });
                load.Start();
                load.Join();
            }

        }

        private void CloseEvent()
        {
            this.Close();
        }

        public void MClose()
        {
            this.Close();
        }
        /// <summary>
        /// A Grid Tag of 1 closes, 2 toggles maximized and 3 toggles minimized; anything else, or a
        /// tag that cannot be read, does nothing.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int tag = 0;
                if (sender is Grid g)
                {
                    tag = int.TryParse(g.Tag.ToString(), out int ltag) ? ltag : 0;
                }

                switch (tag)
                {
                    case 1:
                        MClose();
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
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (this.WindowState == System.Windows.WindowState.Normal)
                {
                    this.WindowState = System.Windows.WindowState.Maximized;
                }
                else
                {
                    this.WindowState = System.Windows.WindowState.Normal;
                }
            }
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Detaches GetFrame before stopping, so the feed no longer calls into this window. When no
        /// camera was set, video is null and nothing is done.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(video != null)
            {
                video.frameInserted -= GetFrame;
                video.Stop();
                video = null;
            }
        }

        /// <summary>
        /// Reads the extension again at click time rather than using the EXT label. When the
        /// extension is missing or has at most one character, a message is shown instead of raising
        /// the call event; any exception is shown in a message box.
        /// </summary>
        private void PhoneBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var ext = DefaultData.Instance.users_params.FirstOrDefault(i => i.user_id == user_id && i.param == "user_ext");
                if (ext != null)
                {
                    if (ext.value.Length > 1)
                    {
                       WFEventManager.Event(this, Events.AsterStartCall, ext.value);
                    }
                    else
                    {
                        WMessageBox.Show("Employee has no extension #", false, false, false);      
                    }
                }
                else
                {
                    WMessageBox.Show("Employee has no extension #", false, false, false);    

                }
            }
            catch (Exception r)
            {
                WMessageBox.Show(r.Message, false, false, false);

            }
        }
    }
}
