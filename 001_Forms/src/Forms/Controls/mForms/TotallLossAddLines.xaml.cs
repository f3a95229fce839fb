/*
 * A window that offers a preset list of lines to add to one envelope and saves the checked ones.
 * Generate builds one TTlLossAddLineRow per matching custom detail, applies the case's payment
 * rate and checks the row. The save button walks those rows in order, saves each checked detail,
 * and then assigns the chosen user when one is picked. The title-bar handlers close, maximize,
 * minimize and drag the window, and SetLoader shows or clears a loader overlay around the save.
 */
using IxroVio.Data;
using IxroVio.Helpers;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json.Linq;

namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// Interaction logic for TotallLossAddLines.xaml
    /// </summary>
    public partial class TotallLossAddLines : Window
    {
        private long env_id;
        public TotallLossAddLines(long _env)
        {
            InitializeComponent();
            env_id = _env;
            Generate();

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
        /// Title-bar buttons carry their action in the Grid's Tag: 1 closes, 2 toggles maximized
        /// and 3 toggles minimized. Any other sender, or a tag that is not an integer, gives 0 and
        /// does nothing; exceptions, such as a null Tag, are swallowed.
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
        /// <summary>
        /// A left double-click toggles between normal and maximized, and every left press then
        /// starts DragMove.
        /// </summary>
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
        /// Reads the company parameter as a comma-separated list of db_reference values and keeps
        /// the custom details whose db_reference text matches; for example, "12,15" selects details
        /// 12 and 15. Any exception stops the loop, leaving only the rows added so far.
        /// </summary>
        private void Generate()
        {
            try
            {
                SessionInfo.Instance.GetCompanyParams("total_loss_lines", out string list);
                List<string> listIts = list.Split(',').ToList();
                List<CustomDetail> its = DefaultData.Instance.CustomDetails.Where(i => listIts.Contains(i.db_reference.ToString())).ToList();
                DefaultData.Instance.GetCaseParam(env_id, "payment_rate", out string rates);
                foreach(var i in its)
                {
                    TTlLossAddLineRow row = new TTlLossAddLineRow(i, env_id);
                    // Called after the row is constructed, so the rate change also updates that
                    // row's labor amount.
                    row.SetRate(rates);
                    row.Chk.IsChecked = true;
                    DTable.Children.Add(row);

                }

            }
            catch { }
        }

        /// <summary>
        /// An x of 1 puts a new Loader in the Loader panel; any other value clears it. The worker
        /// thread only queues the change with BeginInvoke, so Join returns once the change is
        /// queued and the panel updates later on the UI thread.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                Thread load = new Thread(() =>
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
                Thread load = new Thread(() =>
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

        /// <summary>
        /// Saves checked rows one at a time in panel order, awaiting each save before the next. A
        /// zero db_reference aborts the loop with an error message and leaves the window open. Rows
        /// already saved were unchecked, so pressing the button again skips them.
        /// </summary>
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetLoader(1);
                foreach(object o in DTable.Children)
                {
                    if(o is TTlLossAddLineRow row)
                    {
                        if (row.IsRowChecked)
                        {
                            row.ParseDetailRow();
                            row.detail.envelope_id = env_id;
                            row.detail.db_reference = await DataReader.SaveCustomDetail(row.detail, false);
                            // A zero returned from SaveCustomDetail is treated as a failed save.
                            if (row.detail.db_reference == 0)
                                throw new Exception("The line " + row.detail.line_description + " was not saved");
                            row.Chk.IsChecked = false;
                            // Tag 0, the "No employee" entry, skips assignment; the other fixed
                            // tags, -3 and -2, pass this check and are assigned like user ids.
                            int user_id = ControlHelper.GetIntTag(row.UserList.SelectedItem);
                            if(user_id != 0 && row.detail.db_reference>0)
                            {
                                // The assignment is recorded locally first, then SendSaveLabor
                                // runs on a pool thread and is awaited before the next row.
                                DefaultData.Instance.SetAssignUserTODetail(env_id, user_id, row.detail.db_reference, true);
                                await System.Threading.Tasks.Task.Run(() =>
                                {
                                    DataReader.SendSaveLabor(env_id, user_id, row.detail.db_reference, true);
                                });
                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                SetLoader(0);
                _ = MessageBox.Show(ex.Message);
                return;
            }
            // Reached only when every checked row was saved without an exception, so the window
            // closes only then.
            SetLoader(0);
            this.Close();
        }
    }
}
