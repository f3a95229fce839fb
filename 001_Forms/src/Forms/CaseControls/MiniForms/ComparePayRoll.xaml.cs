/*
 * Shows a side-by-side window that compares payroll entries: the first list item goes on the
 * right, and every later item is merged into one combined item on the left. Both are drawn as
 * expanded PayRollRow controls, and detail rows that share a db_reference are tinted, with
 * differing hours or descriptions marked red. A shared WFEventManager instance sends
 * CheckPayRollRow events carrying a reference number. Each such event dims or restores the
 * matching detail rows in both columns at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using IxroVio.Data.PAYROLL;
using IxroVio.EvenManager;
using IxroVio.ViewModels;
using IxroVio.Forms.WHouse.Items;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    public partial class ComparePayRoll : Window
    {
        /// <summary>
        /// Shared event hub; kept in a field so the Closed handler can detach from the same
        /// instance.
        /// </summary>
        private WFEventManager _event;

        public ComparePayRoll(List<PayRollItem> list)
        {
            InitializeComponent();
            this.DataContext = LanguageVM.INS;

            _event = WFEventManager.Instance;
            // The Closed handler removes this subscription, so the shared instance stops calling
            // into a window that has been closed.
            _event.RiseAction += RiseEvent;
            Closed += (s, a) => _event.RiseAction -= RiseEvent;

            #region Загрузка из списка

            // With zero or one item nothing is built, and the window opens with empty columns.
            if (list.Count > 1)
            {
                #region Создание сборного элемента

                // Combined item for items 1..n. Null entries are skipped. Details are kept only by
                // first occurrence of each db_reference. Most scalar fields end up with the last
                // item's value, while rate, hours and amnt are summed; for example, items with
                // hours 2 and 3 give 5.
                var col = new PayRollItem();

                for (int i = 1; i < list.Count; i++)
                {
                    if (list[i] != null)
                    {
                        foreach (var det in list[i].Details)
                        {
                            // Избегание однотипных деталей
                            var tempL = col.Details.Where(x => x.db_reference == det.db_reference).ToList();
                            if (tempL.Count < 1) col.Details.Add(det);
                        }
                        col.date = list[i].date;

                        col.envelope_id = list[i].envelope_id;
                        col.comment = list[i].comment;
                        col.type = list[i].type;
                        col.rate += list[i].rate;
                        col.user_id = list[i].user_id;
                        col.company_id = list[i].company_id;
                        col.env_no = list[i].env_no;
                        col.vehicle = list[i].vehicle;
                        col.hours = col.hours + list[i].hours;
                        col.amnt = col.amnt + list[i].amnt;
                        col.date = list[i].date;
                        col.status = list[i].status;
                        col.labor_type = list[i].labor_type;
                    }
                }

                #endregion Создание сборного элемента

                #region Загрузка столбца

                #region Левый

                // The left row is built from the combined item. Car, user, labor type, status and
                // buttons are hidden, but their values are still read below to fill the header
                // texts.
                PayRollRow row = new PayRollRow(col, col.Details.Count, "", false);
                row.SetDetList();

                row.Car.Visibility = Visibility.Collapsed;
                row.UserList.Visibility = Visibility.Collapsed;
                row.LaborType.Visibility = Visibility.Collapsed;
                row.PayBtn.Visibility = Visibility.Collapsed;
                row.EditBtn.Visibility = Visibility.Collapsed;
                row.Stat.Visibility = Visibility.Collapsed;
                row.DetOpened = true;
                row.Background = Brushes.Orange;
                row.mBorder.Background = Brushes.Orange;
                LeftData.Children.Add(row);

                #endregion Левый

                #region Правый

                PayRollRow row2 = new PayRollRow(list[0], list[0].Details.Count, "", false);
                row2.SetDetList();

                row2.Car.Visibility = Visibility.Collapsed;
                row2.UserList.Visibility = Visibility.Collapsed;
                row2.LaborType.Visibility = Visibility.Collapsed;
                row2.PayBtn.Visibility = Visibility.Collapsed;
                row2.EditBtn.Visibility = Visibility.Collapsed;
                row2.Stat.Visibility = Visibility.Collapsed;
                row2.Background = Brushes.Orange;
                row2.mBorder.Background = Brushes.Orange;

                row2.DetOpened = true;

                RightData.Children.Add(row2);

                #endregion Правый

                #region Заголовки

                // Header texts are copied from the hidden row controls, so they must run after
                // both rows are built and SetDetList has filled them.
                VehL.Text = row.Car.Text;
                VehR.Text = row2.Car.Text;

                UserL.Text = row.UserList.Text;
                UserR.Text = row2.UserList.Text;

                // Labor type text is taken only when the selected item is a Label; otherwise StsL
                // keeps its default.
                if (row.LaborType.SelectedItem is Label)
                {
                    Label l = (Label)row.LaborType.SelectedItem;
                    StsL.Text = l.Content.ToString();
                }

                if (row2.LaborType.SelectedItem is Label)
                {
                    Label l = (Label)row2.LaborType.SelectedItem;
                    StsR.Text = l.Content.ToString();
                }

                RoL.Text = row.Ro.Text;
                RoR.Text = row2.Ro.Text;

                EstL.Text = row.Stat.Text;
                EstR.Text = row2.Stat.Text;

                #endregion Заголовки

                #region Детали таблицы

                #region Подсветка однотипных

                // Compares every left detail with every right detail. Pairs with the same
                // db_reference get a DarkSeaGreen border, and their Hours or Desc boxes turn red
                // when the values differ. Details without a partner keep their normal look.
                foreach (var ch in row.DetTable.Children)
                {
                    foreach (var ch2 in row2.DetTable.Children)
                    {
                        if (ch is PayRollDetailRow)
                        {
                            PayRollDetailRow row3 = (PayRollDetailRow)ch;
                            if (ch2 is PayRollDetailRow)
                            {
                                PayRollDetailRow row4 = (PayRollDetailRow)ch2;
                                if (row3.detail.db_reference == row4.detail.db_reference)
                                {
                                    row3.mBorder.Background = Brushes.DarkSeaGreen;
                                    row4.mBorder.Background = Brushes.DarkSeaGreen;

                                    if (row3.detail.hours != row4.detail.hours)
                                    {
                                        row3.Hours.Background = Brushes.Red;
                                        row4.Hours.Background = Brushes.Red;
                                    }
                                    if (row3.Desc.Text != row4.Desc.Text)
                                    {
                                        row3.Desc.Background = Brushes.Red;
                                        row4.Desc.Background = Brushes.Red;
                                    }
                                }
                            }
                        }
                    }
                }

                #endregion Подсветка однотипных

                #endregion Детали таблицы

                #endregion Загрузка столбца
            }

            #endregion Загрузка из списка
        }

        private void CloseEvent()
        {
            this.Close();
        }

        /// <summary>
        /// Ignores every event except CheckPayRollRow.
        /// </summary>
        private async void RiseEvent(object sender, Events ev, object data)
        {
            if (ev == Events.CheckPayRollRow)
            {
                ChekRow(data);
            }
        }

        /// <summary>
        /// Expects every child of the panel to be a PayRollRow and every DetTable child to be a
        /// PayRollDetailRow, because the foreach casts each one. Matching details toggle between
        /// opacity 1 and 0.5, and all others are reset to 1. As a result, at most one reference
        /// stays dimmed, and checking the same reference twice restores it.
        /// </summary>
        private void Opac(StackPanel stack, int dbref)
        {
            foreach (PayRollRow row in stack.Children)
            {
                foreach (PayRollDetailRow i in row.DetTable.Children)
                {
                    if (i.detail.db_reference == dbref)
                    {
                        if (i.opas.Opacity == 1)
                        {
                            i.opas.Opacity = 0.5;
                        }
                        else
                        {
                            i.opas.Opacity = 1;
                        }
                    }
                    else
                    {
                        i.opas.Opacity = 1;
                    }
                }
            }
        }

        private void ChekRow(object data)
        {
            // Only boxed ints are handled, so other payloads do nothing. The same reference is
            // applied to both columns so that the two sides stay in step.
            if (data is int)
            {
                var ref_no = Convert.ToInt32(data);

                Opac(LeftData, ref_no);
                Opac(RightData, ref_no);
            }
        }

        /// <summary>
        /// Closing raises Closed, which also detaches the event handler.
        /// </summary>
        public void MClose()
        {
            this.Close();
        }

        #region MinMax

        /// <summary>Кнопки в блоке(Свернуть, Развернуть, Закрыть) window</summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The Grid's Tag selects the action: 1 closes, 2 toggles maximized, 3 toggles
                // minimized. A non-Grid sender or a Tag that does not parse leaves i at 0, so
                // nothing happens. A null Tag throws inside the try and is swallowed by the empty
                // catch.
                int i = 0;
                if (sender is Grid)
                {
                    int.TryParse(((Grid)sender).Tag.ToString(), out i);
                }

                switch (i)
                {
                    case 1:
                        MClose();
                        break;

                    case 2:
                        if (this.WindowState == WindowState.Maximized)
                            this.WindowState = WindowState.Normal;
                        else
                            this.WindowState = WindowState.Maximized;
                        break;

                    case 3:
                        if (this.WindowState == WindowState.Minimized)
                            this.WindowState = WindowState.Normal;
                        else
                            this.WindowState = WindowState.Minimized;
                        break;

                    default:
                        break;
                }
            }
            catch (Exception) { }
        }

        // Клик на верхний фон
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // A double left click toggles between normal and maximized; maximized is also the
                // target from any other state.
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

            // DragMove is called on every left press so the borderless window can be dragged by
            // its top area; it requires the left button to still be down.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        #endregion MinMax
    }
}
