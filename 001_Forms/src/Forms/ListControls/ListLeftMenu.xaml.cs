/*
 * Drives a collapsible search box and reports its text through the srhcQuery delegate. The search
 * button widens a zero-width box to 80 and shows the close control. Each text change sends the
 * text with search true. Closing hides the box and sends an empty query with search false.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.ListControls
{
    /// <summary>
    /// Логика взаимодействия для ListLeftMenu.xaml
    /// </summary>
    public partial class ListLeftMenu : UserControl
    {
        public delegate void SearchQuery(object data, bool search);
        public SearchQuery srhcQuery;
        public ListLeftMenu()
        {
            InitializeComponent();
            clsSrch.Visibility = System.Windows.Visibility.Hidden;
        }

        private void SrchBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (srchText.Width < 10)
                {

                    srchText.Width = 80;
                    clsSrch.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        private void ClsSrch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            clsSrch.Visibility = System.Windows.Visibility.Hidden;
            // Clearing non-empty text first raises TextChanged, so subscribers receive ("", true)
            // before ("", false).
            srchText.Width = 0;
            srchText.Text = "";
            if (srhcQuery != null)
            {
                srhcQuery(srchText.Text, false);
            }
        }

        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (srhcQuery != null)
            {
                srhcQuery(srchText.Text, true);
            }
        }
    }
}
