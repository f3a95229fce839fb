using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using Size = System.Windows.Size;

namespace IxroVio.Forms.FileManager
{
    /// <summary>
    /// Interaction logic for FLDRItem.xaml
    /// </summary>
    public partial class FLDRItem : UserControl
    {
        public FolderItem item;
        public ItemClick ItClick;
        public ItemClick ItContextClick;
        public FLDRItem(FolderItem _item)
        {
            InitializeComponent();
            item = _item;
            Load();
        }
        public void Load()
        {
            if (item.type == FolderItemType.File)
            {
                fImgFile.Visibility = Visibility.Visible;
            }
            else if (item.type == FolderItemType.Folder)
            {
                fImgFolder.Visibility = Visibility.Visible;
            }


            fExt.Content = string.IsNullOrEmpty(item.Ext) ? "" : item.Ext.ToUpper();
            fTxt.Text = item.Name;
        }

        public async Task<bool> SetImage()
        {
            byte[] b = await DataReader.ReadRFileFM(item);
            fExt.Content = "";
            BitmapImage img = LoadImage(b);
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                fImgFile.Source = img;
            }));
            return true;
        }
        

        private static BitmapImage LoadImage(byte[] imageData)
        {
            if (imageData == null || imageData.Length == 0) return null;
            var image = new BitmapImage();
            using (var mem = new System.IO.MemoryStream(imageData))
            {
                mem.Position = 0;
                image.BeginInit();
                image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = null;
                image.StreamSource = mem;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }

        private bool GetExtImg(string ext)
        {
            string[] imageExtensions = new[] {"jpg", "jpeg", "png", "gif", "ico"};
            if (string.IsNullOrEmpty(ext)) return false;
            if(imageExtensions.Contains(ext.Replace(".","").ToLower())) return true;
            return false;
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if(e.LeftButton == MouseButtonState.Pressed) ItClick?.Invoke(this, item);
            if(e.LeftButton == MouseButtonState.Pressed) ItContextClick?.Invoke(this, item);
        }

        public delegate void ItemClick(object sender, object data);
    }
}
