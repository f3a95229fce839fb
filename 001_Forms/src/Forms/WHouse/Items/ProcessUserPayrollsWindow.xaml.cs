/*
 * Shows one UserProcessPayRollItem per user from a dictionary of payroll items keyed by user id,
 * passing each user's insurance total from DataReader. LoadData must run after the
 * dictionary-taking constructor, because it iterates that dictionary. The pay button saves checked
 * new insurance rows and adds them to both dictionaries. It then raises PayRollSaved, closes this
 * window and opens SendReportWindow with the updated data. A custom title bar closes, maximizes or
 * minimizes the window through Grid tags, and a loader overlay is shown and cleared around the
 * async work.
 */
using IxroVio.Data;
using IxroVio.Data.PAYROLL;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.miniForms;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for ProcessUserPayrollsWindow.xaml
    /// </summary>
    public partial class ProcessUserPayrollsWindow : Window
    {
        /// <summary>
        /// Payroll items per user id, set only by the second constructor and passed on to
        /// SendReportWindow after saving.
        /// </summary>
        private Dictionary<int, List<PayRollItem>> list;
        /// <summary>
        /// Insurance totals per user id, filled by LoadData and increased by PayBtn_Click for each
        /// saved row.
        /// </summary>
        private Dictionary<int, double > insAmnts;
        public ProcessUserPayrollsWindow()
        {
            InitializeComponent();
        }

        public ProcessUserPayrollsWindow(Dictionary<int, List<PayRollItem>> l)
        {
            InitializeComponent();
            list = l;
        }

        public async void LoadData()
        {
            SetLoader(1);
            var ins = await DataReader.GetUsersInsurance(1);
            insAmnts = ins;

            foreach (var item in list)
            {
                // Users with no entry in the insurance result get 0.
                UserProcessPayRollItem i = new UserProcessPayRollItem(item.Key, item.Value, ins.ContainsKey(item.Key) ? ins[item.Key] : 0);
                DTable.Children.Add(i);
            }

            SetLoader(0);
        }

        public void MClose()
        {
            Close();
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A sender that is not a Grid, or a Tag that does not parse, leaves v at 0, which
                // matches no case and does nothing.
                int v = 0;
                if (sender is Grid)
                {
                    int i; int.TryParse(((Grid)sender).Tag.ToString(), out i);
                    v = i;
                }

                // Tag 1 closes, 2 toggles maximized and normal, 3 toggles minimized and normal.
                switch (v)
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
                }
            }
            catch { }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left double-click toggles maximized and normal; any left press then starts a
            // window drag.
            if (e.ChangedButton == MouseButton.Left)
                if (e.ClickCount == 2)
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
                this.DragMove();
        }

        public void Dispose()
        {
            Close();
        }

        private async void PayBtn_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);
            foreach (var k in DTable.Children)
            {
                if(k is UserProcessPayRollItem)
                {
                    UserProcessPayRollItem user = (UserProcessPayRollItem)k;
                    foreach (var r in user.PayrollsList.Children)
                    {
                        if(r is UserProcessPayRollRow)
                        {
                            UserProcessPayRollRow row = (UserProcessPayRollRow)r;
                            // A row is saved only if it is a new insurance payroll, checked and
                            // has an amount above zero, so a 0 amount is skipped.
                            if(row.NewInsPayRoll && row.isChecked && row.payroll.amnt > 0)
                            {
                                // Rows are saved one at a time in order, and the returned id is
                                // written back onto the payroll.
                                int id = await DataReader.SavePayRollItem(row.payroll);
                                row.payroll.id = id;

                                // The row joins a user's list only if that user already has a key,
                                // while the insurance total is created when missing, so a user
                                // with no entry and an amount of 50 ends with 50.
                                if (list.ContainsKey(row.payroll.user_id))
                                    list[row.payroll.user_id].Add(row.payroll);

                                if (insAmnts.ContainsKey(row.payroll.user_id))
                                    insAmnts[row.payroll.user_id] += row.payroll.amnt;
                                else
                                    insAmnts.Add(row.payroll.user_id, row.payroll.amnt);
                            }
                        }
                    }
                }
            }
            // Raised once after the loop, even when no row was saved.
            WFEventManager.Event(null, Events.PayRollSaved, null);
            SetLoader(0);
            Close();
            SendReportWindow w = new SendReportWindow(list, insAmnts);
            w.Show();
        }

        /// <summary>
        /// A value of 1 shows a new Loader and any other value clears it. A worker thread queues
        /// the change on the UI dispatcher with BeginInvoke and is joined, so the change runs when
        /// the dispatcher next handles its queue.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                Thread t = new Thread(() => {
                    Dispatcher.BeginInvoke(new Action(() => {
                        Loader.Children.Clear();

                        Loader loader = new Loader();
                        Loader.Children.Add(loader);
                    }));

                });
                t.Start();
                t.Join();
            }
            else
            {
                Thread t = new Thread(() => {
                    Dispatcher.BeginInvoke(new Action(() => {
                        Loader.Children.Clear();            
                    }));

                });
                t.Start();
                t.Join();
            }
        }
    }
}
