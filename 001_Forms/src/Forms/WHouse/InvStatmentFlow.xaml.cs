/*
 * Shows warehouse statements for a date range as rows in DTable. The constructor presets the
 * range, and Load_Click fetches statements for that range and rebuilds the list between loader
 * on/off calls. AddBtn_Click appends a row for a statement created in a modal window, and the
 * search box hides rows by text. The converter below subtracts a fixed height for XAML bindings.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.miniForms;
using IxroVio.Helpers;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using static IxroVio.Data.Extensions;
using static IxroVio.EvenManager.WFEventManager;
using static IxroVio.Helpers.ControlHelper;

namespace IxroVio.Forms.WHouse
{
    /// <summary>
    /// Interaction logic for InvStatmentFlow.xaml
    /// </summary>
    public partial class InvStatmentFlow : UserControl
    {
        public InvStatmentFlow()
        {
            InitializeComponent();
            // Subtracting today's day number gives the last day of the previous month: on the 15th
            // it steps back 15 days.
            sdate.SelectedDate = DateTime.Today.AddDays(-DateTime.Today.Day);
            edate.SelectedDate = DateTime.Today;
        }
        private void ExcelBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private async void Load_Click(object sender, RoutedEventArgs e)
        {
            // Users without role 2 get nothing, because the handler returns before the loader
            // shows or the list is cleared.
            if (!SessionInfo.Instance.roles.Contains(2)) return;
            SetLoader(1);
            DTable.Children.Clear();
            // Empty pickers fall back to the constructor's defaults, and both ends are converted
            // to Unix time before the query.
            var dt = await DataReader.GetWHStaitment(0, (sdate.SelectedDate ?? DateTime.Today.AddDays(-DateTime.Today.Day)).GetUnixTime(), (edate.SelectedDate ?? DateTime.Today).GetUnixTime());

            foreach (var s in dt)
            {
                DTable.Children.Add(new WHStaitmentRow(s));
            }
            SetLoader(0);
        }

        public void SetLoader(int x)
        {
            // Any value other than 1 clears the loader. The worker thread only queues the change
            // with BeginInvoke, so Join returns once it is queued and the panel updates when the
            // UI thread next runs its queue.
            if (x == 1)
            {
                System.Threading.Thread companyListThread = new System.Threading.Thread(delegate ()
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        Controls.Loader tb = new Controls.Loader();
                        Loader.Children.Add(tb);

                    }));
                });
                companyListThread.Start();
                companyListThread.Join();
            }
            else
            {
                System.Threading.Thread companyListThread = new System.Threading.Thread(delegate ()
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();

                    }));
                });
                companyListThread.Start();
                companyListThread.Join();
            }
        }

        private void AddBtn_Click(object sender, RoutedEventArgs e)
        {
            var x = new WHStaitmentWindow();
            x.DFrom.SelectedDate = sdate.SelectedDate;
            x.Dto.SelectedDate = edate.SelectedDate;
            x.ShowDialog();
            var s = x.st;
            // Only a statement with a positive id gets a row, and it is appended at the end
            // without date filtering.
            if (s.id > 0) DTable.Children.Add(new WHStaitmentRow(s));
        }

        private void SearchStaiment_TextChanged(object sender, TextChangedEventArgs e)
        {
            string searchText = SearchStaiment.Text.Trim().ToUpper();
            foreach (var ui in DTable.Children)
            {
                if (ui is WHStaitmentRow)
                {
                    WHStaitmentRow stg = (WHStaitmentRow)ui;
                    // Matching ignores case and checks the User and Dates labels. Blank input
                    // shows every row, and other children are untouched.
                    if (string.IsNullOrEmpty(searchText))
                        stg.Visibility = Visibility.Visible;

                    else if (stg.User.Content.ToString().ToUpper().Contains(searchText) ||
                        stg.Dates.Content.ToString().ToUpper().Contains(searchText))
                        stg.Visibility = Visibility.Visible;

                    else
                        stg.Visibility = Visibility.Collapsed;

                }
            }
        }
    }
    public class InvStatmntHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
          object parameter, CultureInfo culture)
        {
            // The value must be a boxed double or the cast throws; for example, 700 becomes 520.
            double numvalue = (double)value;
            return numvalue - 180;
        }

        public object ConvertBack(object value, Type targetType,
          object parameter, CultureInfo culture)
        {
            // Only one-way binding works, because converting back throws.
            throw new NotImplementedException();
        }
    }
}
