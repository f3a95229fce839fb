using IxroVio.Data;
using System.Windows;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// A note about the case sent to Mitchell (DataReader.SetMitchellMSG); the caller fills NoteText and reads IsSent
    /// </summary>
    public partial class MitchellMSG : Window
    {
        private readonly WFItem env;
        public bool IsSent { get; private set; }

        public MitchellMSG(WFItem _env)
        {
            InitializeComponent();
            env = _env;
            wTitle.Content = $"({env.env_no}) {env.GetYMMShort()}";
        }

        private async void Send_Click(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            IsSent = await DataReader.SetMitchellMSG(env.Envelope_id, NoteText.Text.Trim());
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
