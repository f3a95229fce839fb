/*
 * Loads and lists the history entries of one object, identified by the group number and id given
 * to the constructor, and offers a side-by-side comparison of those entries. The constructor only
 * stores grp and id; Load must be called to fetch the entries through DataReader.ReadObjHisory and
 * add one ObjHistoryRow per entry to the List panel. While Load runs, SetLoader puts a Loader
 * control into the Loader panel and removes it afterwards. Custom title-bar grids and header mouse
 * handling replace the standard window chrome, and ObjHisHeightConverter derives a height 100
 * units smaller than its bound value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using IxroVio.Data;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;

namespace IxroVio.Forms.CaseControls
{
    public partial class ObjHistoryWindow : Window
    {
        /// <summary>
        /// Set once in the constructor and read by both Load and the compare button, so both query
        /// the same object.
        /// </summary>
        int grp;
        object id;
        public ObjHistoryWindow(int _grp, object _id)
        {
            InitializeComponent();
            grp = _grp;
            id = _id;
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
        /// Shared handler for the title-bar grids, where the sender's Tag picks the action: 1
        /// closes, 2 toggles maximized and normal, 3 toggles minimized and normal. A sender that is
        /// not a Grid, or a Tag that does not parse, leaves tg at 0, so nothing happens.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int tg = 0;
                if (sender is Grid)
                    int.TryParse((((Grid)sender).Tag).ToString(), out tg);
                switch (tg)
                {
                    case 1:
                        this.MClose();
                        break;
                    case 2:
                        if (WindowState == WindowState.Maximized)
                        {
                            WindowState = WindowState.Normal;
                        }
                        else
                        {
                            WindowState = WindowState.Maximized;
                        }
                        break;
                    case 3:
                        if (WindowState == WindowState.Minimized)
                        {
                            WindowState = WindowState.Normal;
                        }
                        else
                        {
                            WindowState = WindowState.Minimized;
                        }
                        break;
                }
            }
            catch { }
        }
        /// <summary>
        /// A left double-click toggles between Normal and Maximized. Every left press, including
        /// that double-click, then calls DragMove, which lets the header drag the window.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                if (e.ClickCount == 2)
                {
                    if (WindowState == WindowState.Normal)
                    {
                        WindowState = WindowState.Maximized;
                    }
                    else
                    {
                        WindowState = WindowState.Normal;
                    }
                }
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }
        public async void Load()
        {
            // The loader is requested before the await, so it can appear while the read is in
            // progress.
            SetLoader(1);
            try
            {
                List<ObjHistoryItem> ew = await DataReader.ReadObjHisory(grp, id);
                int i = 1;
                foreach (ObjHistoryItem h in ew)
                {
                    // Because i starts at 1, rows take the two backgrounds in turn: row 1 gets
                    // #979797, row 2 #7F7F7F, row 3 #979797 again.
                    string ColorF = "#979797";
                    if (i % 2 == 0)
                        ColorF = "#7F7F7F";


                    ObjHistoryRow objHistoryRow = new ObjHistoryRow(h);
                    objHistoryRow.mBorder.Background = ColorF.ToBrush();
                    List.Children.Add(objHistoryRow);
                    i++;
                }
            }
            catch { }
            // This call sits after the try block, so the loader is cleared whether the read
            // succeeds or not.
            SetLoader(0);

        }
        /// <summary>
        /// An x of 1 replaces the Loader panel's content with a new Loader, and any other value
        /// empties the panel. The change is queued on the window's Dispatcher from a short-lived
        /// thread that is then joined, so it takes effect when the UI thread processes the queue.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                System.Threading.Thread tread = new System.Threading.Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        Loader l = new Loader();
                        Loader.Children.Add(l);
                    }));
                });
                tread.Start();
                tread.Join();
                return;
            }
            {
                System.Threading.Thread tread = new System.Threading.Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }));
                });
                tread.Start();
                tread.Join();
            }
        }
        private void SrchText_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
        private void crst_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }
        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private async void btn_compare_Click(object sender, RoutedEventArgs e)
        {
            // The history is read again from DataReader rather than taken from the displayed rows,
            // and that list is handed to CompareInvoicesHistory.
            CompareInvoicesHistory comp = new CompareInvoicesHistory(await DataReader.ReadObjHisory(grp, id));
            comp.Show();
        }
    }
    /// <summary>
    /// One-way converter: value must be a boxed double, for example 600.0 gives 500.0. ConvertBack
    /// is not supported.
    /// </summary>
    public class ObjHisHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)value - 100;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
