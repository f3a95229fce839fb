using IxroVio.Data;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Settings
{
    /// <summary>
    /// The Settings menu's page: opens the settings windows (BucketsSettings, LaborRatesParam) and lists
    /// the reminders (ReminderControl rows, AddReminder to add one)
    /// </summary>
    public partial class SettingsPage : UserControl
    {
        public SettingsPage()
        {
            InitializeComponent();
            foreach (var r in WFSettings.Instance.Reminders)
            {
                RemindersList.Children.Add(new ReminderControl(r));
            }
        }

        private void Buckets_Click(object sender, RoutedEventArgs e)
        {
            new BucketsSettings().ShowDialog();
        }

        private void LaborRates_Click(object sender, RoutedEventArgs e)
        {
            new LaborRatesParam().ShowDialog();
        }

        private void AddReminder_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new AddReminder();
            if (dlg.ShowDialog() == true)
            {
                RemindersList.Children.Add(new ReminderControl(dlg.item));
            }
        }
    }
}
