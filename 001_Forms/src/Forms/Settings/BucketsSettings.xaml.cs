/*
 * Window that lists one BucketSettingRow per status in StatusConfig.Instance.List, each given the
 * params whose status_id matches that status. Rows are built once in the constructor, so config
 * changes made afterwards are not shown by this instance. The header handlers close or resize by
 * Grid Tag and dragging the header moves the window; MClose sets no DialogResult and a
 * double-click does not maximize.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using System.Speech.Synthesis;

using IxroVio.Data;

namespace IxroVio.Forms.Settings
{
    /// <summary>
    /// Логика взаимодействия для BucketsSettings.xaml
    /// </summary>
    public partial class BucketsSettings : Window
    {
        #region Window Configurations
        void CloseEvent()
        {
            this.Close();
        }
        public void MClose()
        {
            this.Close();
        }
        /// <summary>
        /// Tag 1 closes, 2 toggles maximized and 3 toggles minimized; other senders or tags do
        /// nothing and errors are swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int t = 0;
                if (sender is Grid)
                {
                    int.TryParse((sender as Grid).Tag.ToString(), out t);
                }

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
                }
            }
            catch { }
        }
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {

            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        #endregion

        public BucketsSettings()
        {
            InitializeComponent();
            // Each status scans all params: with statuses 1 and 2 and params for 1, 1 and 3, row 1
            // gets two params, row 2 an empty list, and the status-3 param appears in no row.
            foreach (var s in StatusConfig.Instance.List)
            {
                miniItems.BucketSettingRow row = new miniItems.BucketSettingRow(s, StatusConfig.Instance.Params.Where(i => i.status_id == s.status_id).ToList());
                StatusList.Children.Add(row);
            }
        }
    }
}
