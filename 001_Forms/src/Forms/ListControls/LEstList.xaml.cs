using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace IxroVio.Forms.ListControls
{
    /// <summary>
    /// Логика взаимодействия для LEstList.xaml
    /// </summary>
    public partial class LEstList : UserControl
    {
        public LEstList()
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
            if (estXList.Height != 40)
            {
                estXList.Height = 40;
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
                estXList.Height = Double.NaN;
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
