using IxroVio.Data;
using IxroVio.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// The payroll reports sent (SendReportWindow) to one user or to all within two dates, each as a SentReportRow
    /// </summary>
    public partial class PayRollReportsSentWindow : Window
    {
        public PayRollReportsSentWindow()
        {
            InitializeComponent();
            UserList.Items.Add(new Label { Tag = 0, Content = "ALL EMPLOYEE" });
            foreach (Persons u in DefaultData.Instance.GetUsers(false))
                UserList.Items.Add(new Label { Tag = u.user_id, Content = u.name });
            UserList.SelectedIndex = 0;
            sdate.SelectedDate = DateTime.Today.AddDays(-30);
            edate.SelectedDate = DateTime.Today;
            Load();
        }

        private async void Load()
        {
            DTable.Children.Clear();
            var list = await DataReader.GetSentReport(UserList.SelectedItem.GetIntTag(), sdate.SelectedDate ?? DateTime.Today, edate.SelectedDate ?? DateTime.Today);
            foreach (var rep in list)
            {
                rep.employee = DefaultData.Instance.GetNameOfUser(rep.user_id);
                DTable.Children.Add(new SentReportRow(rep));
            }
        }

        private void Load_Click(object sender, RoutedEventArgs e)
        {
            Load();
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }
    }
}
