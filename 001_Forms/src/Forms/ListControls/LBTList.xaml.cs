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
            HeaderBtn.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    Properties.Resources.Triangle.GetHbitmap(),
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions()
                    );
        }
        public void HeaderBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (LbtList.Height != 40)
            {
                LbtList.Height = 40;
                pList.Visibility = Visibility.Hidden;
                HeaderBtn.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    Properties.Resources.Triangle_3.GetHbitmap(),
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions()
                    );
            }
            else
            {
                LbtList.Height = Double.NaN;
                pList.Visibility = Visibility.Visible;
                HeaderBtn.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    Properties.Resources.Triangle.GetHbitmap(),
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions()
                    );
            }
        }
    }
}
