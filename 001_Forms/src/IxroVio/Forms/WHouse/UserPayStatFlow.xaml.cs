/*
 * Lists users for the payment status picked in PayStatus by querying DataReader and adding one
 * UserPaydRow per user to DNTable, with a loader control shown in Loader while the query runs. The
 * constructor starts the first load, and the loaded flag keeps PayStatus selection changes from
 * starting a reload until that first load has finished. Both the selection change and the Load
 * button rebuild the list from scratch.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.miniForms;
using IxroVio.Helpers;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse
{
    /// <summary>
    /// Interaction logic for UserPayStatFlow.xaml
    /// </summary>
    public partial class UserPayStatFlow : UserControl
    {
        /// <summary>
        /// Stays false until the first Load completes, so selection changes made before then are
        /// ignored.
        /// </summary>
        private bool loaded = false;
        public UserPayStatFlow()
        {
            InitializeComponent();
            Load();
        }

        private void StackPanel_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }
        public async void Load()
        {
            SetLoader(1);
            try
            {
                DNTable.Children.Clear();
                // The selected item's integer tag is the status code sent to the query and handed
                // to every row.
                int st = ControlHelper.GetIntTag(PayStatus.SelectedItem);
                var data_users = await DataReader.GetUsersInsurance(st);

                foreach (var user in data_users)
                {
                    // Users whose value is zero get no row.
                    if (user.Value != 0)
                    {
                        UserPaydRow itm = new UserPaydRow(user.Key, st, user.Value);
                        DNTable.Children.Add(itm);
                    }
                }
            }
            catch { }
            // Runs whether or not the query failed, because the empty catch swallows any
            // exception.
            SetLoader(0);
            loaded = true;
        }

        private void PayStatus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (loaded)
            {
                // Load is async void, so the label is updated right away, before the new rows
                // arrive.
                var k = ((Label)PayStatus.SelectedItem).Content;
                Load();
                Labl.Content = k;
            }
        }
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                // The worker thread only queues the change on the UI dispatcher, and Join waits
                // for that queueing, not for the change itself; the loader appears when the
                // dispatcher runs the queued action.
                Thread thread = new Thread(() =>
                {
                    Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            Loader.Children.Clear();
                            Forms.Controls.Loader loader = new Forms.Controls.Loader();
                            Loader.Children.Add(loader);
                        }));
                });
                thread.Start();
                thread.Join();
            }
            else
            {
                Thread thread = new Thread(() =>
                {
                    Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            Loader.Children.Clear();
                        }));
                });
                thread.Start();
                thread.Join();
            }
        }
        private void Load_Click(object sender, RoutedEventArgs e)
        {
            Load();
        }
    }
}
