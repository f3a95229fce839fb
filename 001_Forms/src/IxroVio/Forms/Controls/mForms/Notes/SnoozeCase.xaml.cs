using IxroVio.Data;
using System;
using System.Windows;

namespace IxroVio.Forms.Controls.mForms.Notes
{
    /// <summary>
    /// Snoozes a case of the not-paid list (NotPaidCaseRow's "Snooze"): the case keeps the date chosen in its param
    /// NotPaidListWindow.SnoozeParam, and the not-paid lists leave it out until then
    /// </summary>
    public partial class SnoozeCase : Window
    {
        private readonly WFItem env;
        private Data.DialogResult result = Data.DialogResult.Cancel;

        public SnoozeCase(WFItem env)
        {
            InitializeComponent();
            this.env = env;
            CaseLabel.Content = env.env_no + " " + env.GetYMMShort();
            UntilDate.SelectedDate = DateTime.Today.AddDays(7);
        }

        /// <summary>
        /// OK when the case was snoozed
        /// </summary>
        public static Data.DialogResult Show(WFItem env)
        {
            var w = new SnoozeCase(env);
            w.ShowDialog();
            return w.result;
        }

        private async void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (UntilDate.SelectedDate == null || UntilDate.SelectedDate <= DateTime.Today)
            {
                WMessageBox.Show("Please enter a date after today.");
                return;
            }
            string until = UntilDate.SelectedDate.Value.ToString("yyyy-MM-dd");
            if (await DataReader.SetCaseParam(env.Envelope_id, NotPaidListWindow.SnoozeParam, until))
            {
                DefaultData.Instance.SetCaseParam(env.Envelope_id, NotPaidListWindow.SnoozeParam, until);
                result = Data.DialogResult.OK;
                Close();
            }
            else
            {
                WMessageBox.Show("The case could not be snoozed.", false, false, true);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
