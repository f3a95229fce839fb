/*
 * A dialog for creating or editing one work-time record: its values are loaded into the controls,
 * and on confirm they are read back into `item` and saved through `DataReader.SaveWorkTime`. The
 * empty constructor edits a fresh record, and its flag makes the save pass the record's Unix time.
 * The other constructor edits the record it is given. `SetValues` must run after
 * `InitializeComponent`, because it writes into the named controls. The title-bar handlers handle
 * closing, resizing and dragging of the window.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Helpers;
using System;
using System.Windows;
using System.Windows.Input;

namespace IxroVio.Forms.Statistic.miniForms
{
    /// <summary>
    /// Логика взаимодействия для AddWorkTimeItemWindow.xaml
    /// </summary>
    public partial class AddWorkTimeItemWindow : Window
    {
        /// <summary>
        /// Set only by the parameterless-style constructor; the edit constructor leaves it false,
        /// so edits always save with 0 as the time argument.
        /// </summary>
        private bool isCustomNew;

        /// <summary>
        /// Public so the caller can read the edited record after the dialog closes; the edit
        /// constructor replaces it with the caller's instance, which is then changed in place.
        /// </summary>
        public WorkTimeItem item = new WorkTimeItem();

        public AddWorkTimeItemWindow(bool _isCustomNew = false)
        {
            InitializeComponent();
            isCustomNew = _isCustomNew;
            SetValues();
        }

        public AddWorkTimeItemWindow(WorkTimeItem _item)
        {
            InitializeComponent();
            item = _item;
            SetValues();

        }

        private void CloseEvent()
        {
            this.Close();
        }

        public void MClose()
        {
            this.Close();
        }

        private void SetValues()
        {
            SetUserList();
            // Status values are mapped to a zero-based list index: status 3 selects index 2, while
            // status 0 or negative falls back to index 0.
            Status.SelectedIndex = item.status > 0 ? item.status - 1 : 0;
            // Here DateTime is the window's date control, not System.DateTime.
            DateTime.SelectedDate = item.date;
            Hours.Text = item.date.Hour.ToString();
            Minutes.Text = item.date.Minute.ToString();
            Lat.Text = item.lat.ToString();
            Lon.Text = item.lon.ToString();
        }

        /// <summary>
        /// The clicked Grid's Tag chooses the action: 1 closes, 2 toggles maximized, 3 toggles
        /// minimized. A Tag that does not parse gives 0 and does nothing; any exception, such as a
        /// missing Tag, is swallowed by the empty catch.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int btn = 0;
                if (sender is System.Windows.Controls.Grid grid)
                {
                    int.TryParse(grid.Tag.ToString(), out int btn1);
                    btn = btn1;
                }
                switch (btn)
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

        /// <summary>
        /// A left double-click toggles maximized, and every left press then starts a window drag.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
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
            }
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Entry 0, "No employee" with Tag 0, is always first. Disabled users are shown in grey. If
        /// no user matches item.user_id, the selection falls back to index 0, so a saved user_id of
        /// 0 means no employee.
        /// </summary>
        private void SetUserList()
        {
            UserList.Items.Clear();
            System.Windows.Controls.Label item1 = new System.Windows.Controls.Label()
            {
                Tag = 0,
                Content = "No employee",
                Foreground = "#FFF".ToBrushColor()
            };
            UserList.Items.Add(item1);
            foreach (Persons user in DefaultData.Instance.GetUsers(true))
            {
                System.Windows.Controls.Label item2 = new System.Windows.Controls.Label()
                {
                    Tag = user.user_id,
                    Content = user.name,
                    Foreground = user.disabled ? "#FF7A7A7A".ToBrushColor() : "#FFF".ToBrushColor()
                };
                UserList.Items.Add(item2);
                if (item.user_id != 0 && item.user_id == user.user_id)
                {
                    UserList.SelectedItem = item2;
                }
            }
            if (UserList.SelectedItem == null && UserList.Items.Count > 0)
            {
                UserList.SelectedIndex = 0;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The window is hidden before the awaited save, and it is closed only after the save
            // completes.
            Hide();
            item.date = DateTime.SelectedDate.HasValue ? DateTime.SelectedDate.Value : item.date;
            // Hour and minute are reset to zero (seconds are kept) and then rebuilt from the text
            // boxes. For example, Hours "14" and Minutes "30" give 14:30, while unparsable hours
            // give 09:00 and unparsable minutes give :00.
            item.date = item.date.AddHours(0 - item.date.Hour);
            item.date = item.date.AddMinutes(0 - item.date.Minute);
            item.date = item.date.AddHours(double.TryParse(Hours.Text, out double h) ? h : 9);
            item.date = item.date.AddMinutes(double.TryParse(Minutes.Text, out double m) ? m : 0);
            // Both status and user are taken from the selected item's Tag, not from its index.
            item.status = ControlHelper.GetIntTag(Status.SelectedItem);
            item.lat = Lat.Text;
            item.lon = Lon.Text;
            item.user_id = ControlHelper.GetIntTag(UserList.SelectedItem);
            if (isCustomNew)
            {
                await DataReader.SaveWorkTime(item, item.date.GetUnixTime(), false);
            }
            else
            {
                await DataReader.SaveWorkTime(item, 0, false);
            }
            Close();
        }
    }
}
