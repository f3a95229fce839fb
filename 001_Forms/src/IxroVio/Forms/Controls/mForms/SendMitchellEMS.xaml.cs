using IxroVio.Data;
using System.Collections.Generic;
using System.Windows;

namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// Sends one of the case's Mitchell estimates by email (DataReader.SendMitchellEstimate)
    /// </summary>
    public partial class SendMitchellEMS : Window
    {
        private readonly WFItem env;

        public SendMitchellEMS(List<MitchellEstimate> estimates, WFItem _env)
        {
            InitializeComponent();
            env = _env;
            Email.Text = env.Email;
            foreach (var est in estimates)
                EstList.Items.Add(new System.Windows.Controls.ListBoxItem { Content = est.id + "  " + est.Category + (est.isFinal ? " (final)" : ""), Tag = est });
            if (EstList.Items.Count > 0)
                EstList.SelectedIndex = EstList.Items.Count - 1;
        }

        private async void Send_Click(object sender, RoutedEventArgs e)
        {
            if (!(EstList.SelectedItem is System.Windows.Controls.ListBoxItem li) || string.IsNullOrWhiteSpace(Email.Text))
            {
                Result.Text = "Choose an estimate and an email";
                return;
            }
            SendBtn.IsEnabled = false;
            if (await DataReader.SendMitchellEstimate(env.Envelope_id, ((MitchellEstimate)li.Tag).id, Email.Text.Trim(), Msg.Text))
                Close();
            else
            {
                Result.Text = "Sending failed";
                SendBtn.IsEnabled = true;
            }
        }
    }
}
