/*
 * Shows EMS estimate rows in a window that draws its own title bar, with a search box that filters
 * the rows in place. Load fetches the data asynchronously, wraps each item in an EmsCaseRow that
 * receives this window's env_id, and stripes the row backgrounds. While it works, a Loader control
 * sits in the Loader panel. Clicks on tagged grids close, maximize or minimize the window, and
 * dragging the header moves it. ChEmsWinHeightConverter is a one-way converter that shrinks a
 * height by 20.
 */
using System;
using System.Linq;
using System.Speech.Synthesis;
using System.Speech;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using IxroVio.Data;
using IxroVio.ViewModels;
using System.Windows.Threading;
using System.Threading;
using IxroVio.Forms.Controls;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Логика взаимодействия для CheckEmsWindow.xaml
    /// </summary>
    public partial class CheckEmsWindow : Window
    {

        /// <summary>
        /// Passed unchanged to every EmsCaseRow built in Load, and stays 0 when the constructor
        /// gets no argument.
        /// </summary>
        long env_id = 0;
        public CheckEmsWindow(long _env_id = 0)
        {
            InitializeComponent();
            // Bindings without their own source resolve against LanguageVM.INS.
            DataContext = LanguageVM.INS;

            env_id = _env_id;
        }

        void CloseEvent()
        {
            Close();
        }

        public void MClose()
        {
            
            Close();
         
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A null Tag makes ToString throw, and the empty catch absorbs that and any other
            // error in this handler.
            try
            {
                // The button code comes from the sender's Tag. A sender that is not a Grid, or a
                // Tag that does not parse as an int, leaves 0 and falls to the default case, which
                // does nothing.
                int but = 0;
                if (sender is Grid)
                {
                    int val = 0;
                    int.TryParse((((Grid)sender).Tag).ToString(), out val);
                    but = val;
                   
                }

                // 1 closes the window, 2 toggles between Maximized and Normal, and 3 toggles
                // between Minimized and Normal.
                switch (but)
                {
                    case 1:
                        MClose();
                        break;
                    case 2:
                        {
                            if (WindowState == System.Windows.WindowState.Maximized)
                            {
                                WindowState = System.Windows.WindowState.Normal;
                            }
                            else
                            {
                                WindowState = System.Windows.WindowState.Maximized;
                            }
                        }
                        break;
                    case 3:
                        {
                            if (WindowState == System.Windows.WindowState.Minimized)
                            {
                                WindowState = System.Windows.WindowState.Normal;
                            }
                            else
                            {
                                WindowState = System.Windows.WindowState.Minimized;
                            }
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
            // A double left click maximizes a Normal window and sends any other state, Minimized
            // included, back to Normal.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)// DoubleClick
            {
                if (WindowState == System.Windows.WindowState.Normal)
                {
                    WindowState = System.Windows.WindowState.Maximized;
                }
                else
                {
                    WindowState = System.Windows.WindowState.Normal;
                }

            }

            // This runs for every left press, including the second press of a double click, so
            // that press both toggles the size and starts a drag.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        public void SetLoader(int x)
        {
            // 1 puts a fresh Loader control in the panel; any other value empties it.
            if (x == 1)
            {
                // The worker thread only queues the panel change with BeginInvoke, so Join returns
                // once it is queued. The change itself runs later on the UI thread, when the
                // dispatcher reaches it.
                Thread t1 = new Thread(new ThreadStart(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        Forms.Controls.Loader load = new Forms.Controls.Loader();
                        Loader.Children.Add(load);
                    }));
                }));
                t1.Start();
                t1.Join();
            }
            else
            {
                Thread t1 = new Thread(new ThreadStart(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }));
                }));
                t1.Start();
                t1.Join();
            }
        }

        public async void Load()
        {
            SetLoader(1);
            DTable.Children.Clear();
            // The await hands control back to the caller, and the row building and SetLoader(0)
            // continue afterwards on the UI thread.
            var emss = await DataReader.GetEmsFilescases();
            int num = 0;
            foreach (var ems in emss)
            {
                string col = "#979797";
                // Colours alternate by index: row 0 gets #7F7F7F, row 1 keeps #979797, and row 2
                // gets #7F7F7F again.
                if (num % 2 == 0)
                {
                    col = "#7F7F7F";
                }
                EmsCaseRow row = new EmsCaseRow(ems, env_id);
                row.mGrid.Background = col.ToBrushColor();
                DTable.Children.Add(row);
                num++;
            }
            SetLoader(0);
        }

        private void srchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The hint shows only while the box is empty.
            if (srchText.Text == "")
            {
                hdLabel.Content = "Start typing for search";
            }
            else hdLabel.Content = "";
            // Children that are not EmsCaseRow are left as they are.
            foreach (var row in DTable.Children)
            {
                if (row is Forms.CaseControls.MiniForms.EmsCaseRow)
                {
                    Forms.CaseControls.MiniForms.EmsCaseRow eRow = ((Forms.CaseControls.MiniForms.EmsCaseRow)row);
                    // Both sides are upper-cased, so the match ignores case: typing "abc" matches
                    // a VIN containing "ABC". The single | tests all eight fields of every row.
                    // Every string contains the empty string, so clearing the box shows all rows
                    // again.
                    if (eRow.Claim.Text.ToUpper().Contains(srchText.Text.ToUpper())
                        | eRow.Vin.Text.ToUpper().Contains(srchText.Text.ToUpper())
                        | eRow.Veh.Text.ToUpper().Contains(srchText.Text.ToUpper())
                        | eRow.Owner.Text.ToUpper().Contains(srchText.Text.ToUpper())
                        | eRow.Phone.Text.ToUpper().Contains(srchText.Text.ToUpper())
                        | eRow.Email.Text.ToUpper().Contains(srchText.Text.ToUpper())
                        | eRow.File.Text.ToUpper().Contains(srchText.Text.ToUpper())
                        | eRow.Ded.Text.ToUpper().Contains(srchText.Text.ToUpper())
                        )
                    {
                        eRow.Visibility = System.Windows.Visibility.Visible;
                    }
                    else eRow.Visibility = System.Windows.Visibility.Collapsed;
                }

            }
        }
    }



    public class ChEmsWinHeightConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed double or the cast throws. For example, 600 becomes 580.
            return (double)value - 20;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings can use this converter.
            throw new NotSupportedException();
        }
    }

}
