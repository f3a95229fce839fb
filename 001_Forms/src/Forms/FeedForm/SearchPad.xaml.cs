/*
 * Search bar that shows a count of new events and forwards its button press to the host through
 * the srchClick callback, with type 5 and no data.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using IxroVio.Properties;
using System.Windows;
using System.Windows.Input;

namespace IxroVio.Forms.FeedForm
{
    /// <summary>
    /// Interaction logic for SearchPad.xaml
    /// </summary>
    public partial class SearchPad
    {
        /// <summary>
        /// Callback used to report actions to the host; type says which action, and data carries
        /// any payload.
        /// </summary>
        public delegate void SrchClick(object sender, int type, object data);
        public SrchClick srchClick;
        public SearchPad()
        {
            InitializeComponent();
        }

        private void SrchBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void ClsSrch_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void SrchText_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// A value of -1 hides the counter. A positive count is shown in blue and enables rAllBtn,
        /// so 3 gives "3 NEW EVENT". A value of 0, or any other negative, shows "NO NEW EVENTS" in
        /// grey with rAllBtn disabled.
        /// </summary>
        public void SetCount(int x)
        {
            CntEvents.Visibility = Visibility.Visible;
            if (x == -1) CntEvents.Visibility = Visibility.Hidden;
            else if (x > 0)
            {
                CntEvents.Content = x.ToString()+" NEW EVENT";
                CntEvents.Foreground= ("#007FFB".ToBrush());
                rAllBtn.IsEnabled = true;
            }
            else
            {
                CntEvents.Content = "NO NEW EVENTS";
                CntEvents.Foreground = ("#63676E".ToBrush());
                rAllBtn.IsEnabled = false;
            }
        }

        private void SrchText_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
        }

        private void FilterBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (srchClick != null) srchClick.Invoke(sender, 5, null);
        }
    }
}
