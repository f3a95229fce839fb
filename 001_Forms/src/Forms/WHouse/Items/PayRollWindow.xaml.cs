/*
 * Lets the user create or edit one PayRoll record: its date, comment and a table of PayRollRow
 * controls, one per PayRollItem. The `item` field is the shared state. The constructors load it
 * into the controls, the RO text box writes into it on every keystroke, and SaveBtn_Click copies
 * the rest back and rebuilds its item list from the table before saving it through DataReader and
 * closing. The remaining handlers give the borderless window its close, maximize, minimize and
 * drag behaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using IxroVio.Data.PAYROLL;
using IxroVio.Data;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for PayRollWindow.xaml
    /// </summary>
    public partial class PayRollWindow : Window
    {
        /// <summary>
        /// Holds the record being edited; the parameterless constructor starts from a new PayRoll,
        /// the other replaces it with the caller's object, so edits land on that same instance.
        /// </summary>
        public PayRoll item = new PayRoll();
        public PayRollWindow()
        {
            InitializeComponent();
            // A new record defaults to the current date and time; saving falls back to today only
            // if the picker is cleared.
            this.addDate.SelectedDate = DateTime.Now;
        }
        public PayRollWindow(PayRoll _item)
        {
            InitializeComponent();

            this.item = _item;

            this.addDate.SelectedDate = this.item.date_create;
            this.AddComment.Text = item.comment;
            this.SetRows();
        }

        private void SetRows()
        {
            foreach(PayRollItem r in this.item.List)
            {
                // Each row receives the total item count, so every row in a list of 3 items is
                // built with 3.
                PayRollRow row = new PayRollRow(r, item.List.Count, false);
                this.TABLE.Children.Add(row);
            }
        }

        private void CloseEvent()
        {
            this.Close();
        }

        #region MClose
        public void MClose()
        {
            this.Close();
        }
        #endregion

        # region SWClick
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Stays 0 when the sender is not a Grid or its Tag is not an integer, which falls
                // through to the default case and does nothing.
                int clicker = 0;
                if (sender is Grid)
                {
                    int.TryParse(((Grid)sender).Tag.ToString(), out clicker);
                }

                // Tag 1 closes, 2 toggles maximized/normal, 3 toggles minimized/normal.
                switch (clicker)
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
            catch
            {

            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left double-click toggles maximized/normal; any left press then also starts a drag
            // of the window.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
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
            {
                this.DragMove();
            }
        }
        #endregion

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            this.item.comment = this.AddComment.Text.Trim();
            this.item.date_create = this.addDate.SelectedDate.HasValue ? this.addDate.SelectedDate.Value : DateTime.Today;

            this.item.date_update = DateTime.Now;
            // The list is emptied and refilled from the rows in the order they sit in TABLE, so
            // removed rows drop out and added rows (from AddRowBtn_Click) are included; each row's
            // own `item` is what gets saved.
            this.item.List.Clear();
            foreach (Object r in this.TABLE.Children)
            {
                // TABLE may hold non-row children, which are skipped.
                if(r is PayRollRow)
                    this.item.List.Add(((PayRollRow)r).item);
            }
            DataReader.SavePayRoll(this.item);
            this.Close();
        }

        private void AddRowBtn_Click(object sender, RoutedEventArgs e)
        {
            // A row added by the user starts without an existing PayRollItem.
            PayRollRow row = new PayRollRow(false);
            this.TABLE.Children.Add(row);
        }

        private void addRO_TextChanged(object sender, TextChangedEventArgs e)
        {
            // ro_num is kept in step with the text box as it changes rather than at save time.
            this.item.ro_num = this.addRO.Text.Trim();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {

        }



    }
}
