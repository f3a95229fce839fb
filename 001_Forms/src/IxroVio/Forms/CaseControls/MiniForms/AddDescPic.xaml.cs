using System.Windows;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// The description that goes with a picture sent to Mitchell (ImageFlow): shows what the picture is of
    /// (lab), gives back res OK and the text when sent
    /// </summary>
    public partial class AddDescPic : Window
    {
        public Data.DialogResult res = Data.DialogResult.Cancel;
        public string text = "";

        public AddDescPic(string lab)
        {
            InitializeComponent();
            wTitle.Content = lab;
            DescText.Text = lab;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            text = DescText.Text.Trim();
            res = Data.DialogResult.OK;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
