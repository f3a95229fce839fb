/*
 * Hosts the phone book in a borderless window and saves edited comments when the window closes.
 * Load refreshes DefaultData.Phones, adds and saves an entry for any user extension not yet
 * listed, and shows the result in a PhoneBookUserControl. It runs again whenever the shared event
 * manager raises AddPhone. MClose collects rows whose comment differs from the value held in
 * ChangeComments, and Window_Closed writes those entries back into DefaultData.Phones and saves
 * them.
 */
using IxroVio.Forms.CaseControls;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using IxroVio.Forms.Controls;
using IxroVio.EvenManager;
using Microsoft.Win32;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.InkML;
using System.Threading;

namespace IxroVio.Forms
{
    public partial class PhoneBookWindow : Window
    {
        private IxroVio.EvenManager.WFEventManager _event;
        /// <summary>
        /// Static, so it is shared by every instance and cleared by each new window. MClose
        /// compares row comments against the values held here, keyed by phone book id.
        /// </summary>
        public static Dictionary<int, string> ChangeComments = new Dictionary<int, string>();
        /// <summary>
        /// Entries with edited comments, gathered by MClose and saved in Window_Closed.
        /// </summary>
        private List<PhoneBook> updIds = new List<PhoneBook>();
        /// <summary>
        /// The default of -1 is passed unchanged to PhoneBookUserControl.
        /// </summary>
        int cur_vendor = -1;
        public PhoneBookWindow(int c_vendor = -1)
        {
            InitializeComponent();
            cur_vendor = c_vendor;
            ChangeComments.Clear();
            this._event = IxroVio.EvenManager.WFEventManager.Instance;
            // Paired with the unsubscribe in Window_Closed, so a closed window no longer reloads
            // on AddPhone.
            this._event.RiseAction += new IxroVio.EvenManager.WFEventManager.EventAction(this.RiseEvent);
            // Not awaited, so the constructor returns while the phones are still loading.
            Load();
        }
        private async void RiseEvent(object sender, IxroVio.EvenManager.Events ev, object data)
        {
            if (ev == IxroVio.EvenManager.Events.AddPhone)
            {
                await Load();
            }
        }
        private async Task Load()
        {
            try
            {
                SetLoader(1);
                // Clears the old view, so the window stays empty while data loads.
                cc_Main.Content = "";
                IxroVio.Data.DefaultData.Phones = await IxroVio.Data.DataReader.GetPhones();
                foreach (UsersParam item in IxroVio.Data.DefaultData.Instance.users_params)
                {
                    UsersParam up = new UsersParam();
                    // Each user parameter named with "user_ext" holds an extension number. An
                    // extension missing from the phone book is added as a type 3 entry under the
                    // user's name and saved one at a time.
                    if (item.param.Contains("user_ext"))
                    {
                        if (IxroVio.Data.DefaultData.Phones.FirstOrDefault(x => x.phone == item.value) == null)
                        {
                            PhoneBook n = new PhoneBook();
                            n.name = IxroVio.Data.DefaultData.Instance.GetNameOfUser(item.user_id);
                            n.type = 3;
                            n.phone = item.value;
                            IxroVio.Data.DefaultData.Phones.Add(n);
                            await IxroVio.Data.DataReader.SaveUpdatePhoneBook(n);
                        }
                    }
                }
                cc_Main.Content = new PhoneBookUserControl(IxroVio.Data.DefaultData.Phones, cur_vendor);
                SetLoader(0);
            }
            catch (Exception e)
            {
                // On failure the spinner is removed, but the content stays empty.
                SetLoader(0);
            }
        }


        public void SetLoader(int x)
        {
            // The value 1 shows a fresh Loader spinner, and any other value removes it.
            if (x == 1)
            {
                Thread myThread = new Thread(new ThreadStart(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        IxroVio.Forms.Controls.Loader nl = new IxroVio.Forms.Controls.Loader();
                        Loader.Children.Add(nl);
                    }));
                }));
                myThread.Start();
                // BeginInvoke only queues the work, so Join returns once it is queued. The spinner
                // change runs later on the UI thread.
                myThread.Join();
            }
            else
            {
                Thread myThread = new Thread(new ThreadStart(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }));
                }));
                myThread.Start();
                myThread.Join();
            }
        }
        private void CloseEvent()
        {
            this.Close();
        }

        public void MClose()
        {
            if (cc_Main.Content is PhoneBookUserControl)
            {
                foreach (var item in ((PhoneBookUserControl)cc_Main.Content).stp_data.Children)
                {
                    if (item is PhoneRowUC)
                    {
                        PhoneRowUC p = (PhoneRowUC)item;
                        // A row is saved only if its id has an entry in ChangeComments and its
                        // current text differs from that entry. Rows without an entry are never
                        // saved.
                        if (ChangeComments.ContainsKey(p._phoneBook.id) && p.tbx_Comment.Text != ChangeComments[p._phoneBook.id])
                        {
                            p._phoneBook.SetValue("Comment", p.tbx_Comment.Text);
                            updIds.Add(p._phoneBook);
                        }
                    }
                }
            }
            // Closing raises Window_Closed, which performs the saves queued above.
            this.Close();
        }


        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int tag = 0;
                if (sender is Grid)
                {
                    // A sender that is not a Grid, or a tag that does not parse, leaves tag at 0,
                    // so no case runs.
                    int.TryParse(((Grid)sender).Tag.ToString(), out tag);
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
            catch
            { }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A double left-click toggles between normal and maximized.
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
            // Any left press, including the second click of a double-click, starts a window drag.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        private async void Window_Closed(object sender, EventArgs e)
        {
            // Delegates compare by target and method, so removing a new delegate for RiseEvent
            // detaches the one added in the constructor.
            this._event.RiseAction -= new IxroVio.EvenManager.WFEventManager.EventAction(this.RiseEvent);
            foreach (var item in updIds)
            {
                // Each edited entry replaces the in-memory entry with the same id and is then
                // saved. An id no longer in Phones is skipped without saving.
                PhoneBook cont = IxroVio.Data.DefaultData.Phones.FirstOrDefault(x=>x.id == item.id);
                if (cont != null)
                {
                    IxroVio.Data.DefaultData.Phones.Remove(cont);
                    IxroVio.Data.DefaultData.Phones.Add(item);
                    await DataReader.SaveUpdatePhoneBook(item);
                }
            }
        }
    }
}
