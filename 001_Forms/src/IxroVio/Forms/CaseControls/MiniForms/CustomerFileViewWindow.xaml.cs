using IxroVio.Helpers;
using System.Drawing;
using System.Windows;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Shows a picture (the QR code of the parts list handed over to the mobile app)
    /// </summary>
    public partial class CustomerFileViewWindow : Window
    {
        public CustomerFileViewWindow(Bitmap picture)
        {
            InitializeComponent();
            Img.Source = ImageCacheHelper.GetImageStream(picture);
        }
    }
}
