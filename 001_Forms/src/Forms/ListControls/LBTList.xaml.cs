using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace IxroVio.Forms.ListControls
{
    /// <summary>
    /// Логика взаимодействия для LBTList.xaml
    /// </summary>
    public partial class LBTList : UserControl
    {
        public LBTList()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            HeaderBtn.Source = ListItem.FromBitmap(Properties.Resources.Triangle);
        }
        public void HeaderBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (LbtList.Height != 40)
            {
                LbtList.Height = 40;
                pList.Visibility = Visibility.Hidden;
                HeaderBtn.Source = ListItem.FromBitmap(Properties.Resources.Triangle_3);
            }
            else
            {
                LbtList.Height = Double.NaN;
                pList.Visibility = Visibility.Visible;
                HeaderBtn.Source = ListItem.FromBitmap(Properties.Resources.Triangle);
            }
        }
    }
}
