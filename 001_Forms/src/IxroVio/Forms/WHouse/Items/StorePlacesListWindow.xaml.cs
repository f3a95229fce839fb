/*
 * Shows every store place from the shared default data as a list of rows, with a live text filter
 * and a custom title bar for closing, maximizing, minimizing and dragging. The constructor
 * subscribes to the shared event manager and loads the rows; whenever a StorePlaceSaved event
 * arrives, the whole list is rebuilt from the current data. Filtering never removes rows; it only
 * toggles each row's visibility. Closing through MClose or CloseEvent unsubscribes the handler so
 * the singleton stops calling into a closed window.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for StorePlacesListWindow.xaml
    /// </summary>
    public partial class StorePlacesListWindow : Window
    {
        /// <summary>
        /// Process-wide event manager; this window is subscribed from construction until MClose or
        /// CloseEvent removes it.
        /// </summary>
        private readonly WFEventManager _events = WFEventManager.Instance;
        public StorePlacesListWindow()
        {
            this.InitializeComponent();
            // Subscribing before the first load means a save raised while the list is open
            // triggers a rebuild.
            _events.RiseAction += new WFEventManager.EventAction(this.RiseEvent);
            this.GetData();
        }

        /// <summary>
        /// Only StorePlaceSaved matters here; every other event is ignored.
        /// </summary>
        private void RiseEvent(object sender, Events ev, object data)
        {
            if (ev == Events.StorePlaceSaved)
            {
                this.GetData();
            }
        }

        /// <summary>
        /// Passing 1 puts a fresh Loader control into the Loader panel, and any other value empties
        /// it. The worker thread only queues the change with BeginInvoke, so Join waits for the
        /// queuing, not for the UI update, which runs when the dispatcher processes it.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                var thread = new System.Threading.Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        IxroVio.Forms.Controls.Loader ldr = new Forms.Controls.Loader();
                        Loader.Children.Add(ldr);
                    }));
                });
                thread.Start();
                thread.Join();
            }
            else
            {
                var thread = new System.Threading.Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }));
                });
                thread.Start();
                thread.Join();
            }
        }
        private void CloseEvent()
        {
            // A new delegate built from the same target and method compares equal, so this removes
            // the handler added in the constructor.
            _events.RiseAction -= new WFEventManager.EventAction(this.RiseEvent);
            this.Close();
        }

        public void MClose()
        {
            this.Close();
            _events.RiseAction -= new WFEventManager.EventAction(this.RiseEvent);
        }

        /// <summary>
        /// The title bar buttons are Grids whose Tag selects the action: 1 closes, 2 toggles
        /// maximized, 3 toggles minimized. A non-Grid sender or an unparsable Tag leaves tag at 0,
        /// so nothing happens; any exception, such as from a null Tag, is swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int tag = 0;
                if (sender is Grid)
                {
                    Int32.TryParse(((Grid)sender).Tag.ToString(), out int t);
                    tag = t;
                }
                switch (tag)
                {
                    case 1:
                        this.MClose();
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

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left double-click toggles between normal and maximized; any other state counts as
            // non-normal and returns to normal.
            if (e.ChangedButton == MouseButton.Left & e.ClickCount == 2)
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
            // DragMove is only valid while the left button is down, hence this check.
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch: all old rows are removed and one StorePlaceRow is
        /// created per store place in data order.
        /// </summary>
        private void GetData()
        {
            SetLoader(1);
            List.Children.Clear();
            foreach(EstStorePlace p in DefaultData.Instance.StorePlaces)
            {
                StorePlaceRow row = new StorePlaceRow(p);
                List.Children.Add(row);
            }
            SetLoader(0);
        }

        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Hidden, unlike Collapsed, keeps the clear button's space so the search box does not
            // shift.
            crst.Visibility = (srchText.Text.Length>0)?Visibility.Visible:Visibility.Hidden;
            SearchExp(srchText.Text);
        }

        /// <summary>
        /// Matches case-insensitively with both sides trimmed, against either the description or
        /// the id as text; for example "25 " shows a row with id 125. Empty text shows every row,
        /// and rows with no item keep their current visibility.
        /// </summary>
        private void SearchExp(string t)
        {
            foreach (Object child in List.Children)
            {
                if (child is StorePlaceRow)
                {
                    StorePlaceRow r = (StorePlaceRow)child;
                    bool isEmptyTxt = string.IsNullOrEmpty(t);
                    if (r.item != null)
                    {
                        if (isEmptyTxt)
                        {
                            r.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            if (r.item.description.ToUpper().Trim().Contains(t.ToUpper().Trim()) ||
                                r.item.id.ToString().ToUpper().Trim().Contains(t.ToUpper().Trim())
                                )
                            {
                                r.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                r.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
        }

        private void ADdListPlace_Click(object sender, RoutedEventArgs e)
        {
            // Opened modally; the list is refreshed only by a StorePlaceSaved event, not by the
            // dialog's result.
            AddEditStorePlace adw = new AddEditStorePlace();
            adw.ShowDialog();
        }

        private void crst_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing the text fires TextChanged, which hides this button and shows all rows
            // again.
            srchText.Text = "";
        }
}
}
