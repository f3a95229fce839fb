using IxroVio.Data;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// Chooses the case (of the board's cases, searched by RO, claim, VIN or vehicle) a warehouse part is bound to;
    /// env_id is the chosen case's envelope id, 0 when none was chosen
    /// </summary>
    public partial class BindCaseWindow : Window
    {
        public long env_id = 0;

        public BindCaseWindow()
        {
            InitializeComponent();
            foreach (var item in DefaultData.Instance.items)
            {
                Cases.Items.Add(new ListBoxItem { Content = item.env_no + " | " + item.GetYMMShort() + " | " + item.claim + " | " + item.Vin, Tag = item.Envelope_id });
            }
        }

        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            string s = srchText.Text.Trim().ToUpper();
            foreach (ListBoxItem it in Cases.Items)
            {
                it.Visibility = s.Length == 0 || it.Content.ToString().ToUpper().Contains(s) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void Bind_Click(object sender, RoutedEventArgs e)
        {
            if (Cases.SelectedItem is ListBoxItem it)
            {
                env_id = (long)it.Tag;
                Close();
            }
        }
    }
}
