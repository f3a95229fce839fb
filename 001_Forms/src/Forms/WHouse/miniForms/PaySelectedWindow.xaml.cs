/*
 * A modal window that stamps a set of payroll items with a payment date and saves them as one
 * batch. ShowDialogRes opens it and returns res. res changes to OK only in Save_Click and
 * otherwise keeps its default value. Saving edits the caller's own items in place and closes the
 * window.
 */
using IxroVio.Data;
using IxroVio.Data.PAYROLL;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// Interaction logic for PaySelectedWindow.xaml
    /// </summary>
    public partial class PaySelectedWindow : Window
    {
        private List<PayRollItem> list = new List<PayRollItem>();
        /// <summary>
        /// Returned by ShowDialogRes. It becomes OK only when Save is clicked.
        /// </summary>
        DialogResult res;
        public PaySelectedWindow(List<PayRollItem> _list, string text)
        {
            InitializeComponent();
            // Keeps the caller's list itself, so changes made on save are visible to the caller.
            list = _list;
            Text.Text = text;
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
        /// normal, and 3 switches between minimized and normal. Any other sender or Tag does
        /// nothing, and exceptions are swallowed.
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
            // also starts DragMove.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left && e.ClickCount == 2)
            {
                if (this.WindowState == WindowState.Normal)
                    this.WindowState = System.Windows.WindowState.Maximized;
                else this.WindowState = System.Windows.WindowState.Normal;

            }
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                this.DragMove();
        }

        private void LoadData()
        {

        }

        public DialogResult ShowDialogRes()
        {
            this.ShowDialog();
            return res;
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // The Save button and the window are hidden before the items are processed.
            Save.Visibility = Visibility.Hidden;
            Hide();
            res = Data.DialogResult.OK;
            List<PayRollItem> l = new List<PayRollItem>();
            foreach (var i in list)
            {
                // A picked date replaces every item's date. With no date picked, each item keeps
                // its own date, and only a MinValue date falls back to now.
                if (DateECD.SelectedDate.HasValue) i.date = DateECD.SelectedDate.Value;
                if (i.date==DateTime.MinValue) i.date = DateTime.Now;
                // Every item gets status 2, whatever its status was before.
                i.status = 2;
                l.Add(i);
            }
            DataReader.SavePaymentItemList(l);
            this.Close();
        }
    }
}
