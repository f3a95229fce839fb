/*
 * Window that shows one CheckListRow per non-null entry of DefaultData.Instance.CaseCheckList
 * inside DTable, filled once when constructed. Its button opens a CheckListWindow modally and
 * waits for it to close. Header handlers close, maximize or minimize by Grid Tag, toggle maximized
 * on a double-click and drag the window on a left press.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using IxroVio.Data;

namespace IxroVio.Forms.Settings
{
    /// <summary>
    /// Логика взаимодействия для CaseCheckListWindow.xaml
    /// </summary>
    public partial class CaseCheckListWindow : Window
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
        /// Tag 1 closes without setting DialogResult, 2 toggles maximized, 3 toggles minimized;
        /// anything else, including a non-Grid sender, does nothing, and exceptions are swallowed.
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
        /// <summary>
        /// A left double-click switches Normal to Maximized and any other state to Normal, then
        /// DragMove runs for every left press.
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
                this.DragMove();
        }
        #endregion

        public CaseCheckListWindow()
        {
            InitializeComponent();
            Load();
        }

        /// <summary>
        /// Rows are appended without clearing DTable, so each call adds another full set to
        /// whatever is already shown.
        /// </summary>
        public void Load()
        {
            foreach (var i in DefaultData.Instance.CaseCheckList)
            {
                // Null entries are skipped instead of getting a row.
                if (i != null)
                {
                    var row = new miniItems.CheckListRow(i);
                    DTable.Children.Add(row);
                }
            }
        }

        /// <summary>
        /// Load is not called after the modal window closes, so DTable keeps the rows it had
        /// before.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var w = new miniItems.CheckListWindow();
            w.ShowDialog();
        }
    }
}
