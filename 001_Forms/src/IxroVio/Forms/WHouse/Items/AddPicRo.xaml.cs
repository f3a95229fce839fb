/*
 * Dialog that collects a repair-order number: the typed text is mirrored into ro_num, and set_ro
 * becomes true only when Save closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for AddPicRo.xaml
    /// </summary>
    public partial class AddPicRo : Window
    {
        public bool set_ro = false;
        public string ro_num = "";

        public AddPicRo()
        {
            InitializeComponent();
        }
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Callers can tell Save from Cancel only by this flag, since both buttons simply close
            // the window.
            set_ro = true;
            Close();
        }

        private void Ro_TextChanged(object sender, TextChangedEventArgs e)
        {
            ro_num = Ro.Text;
        }
    }
}
