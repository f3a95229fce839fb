using IxroVio.Data;
using IxroVio.Forms.CaseControls;
using IxroVio.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace IxroVio.Forms.FileManager
{
    public partial class FileManager : Window
    {
        public FolderItem folder;

        public FileManager(FolderItem item, string fName = "")
        {
            InitializeComponent();

            folder = item;

            load(item);
            SetNav("");
            Title.Content = fName;
        }

        public void load(FolderItem _item)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                Panel.Children.Clear();
                foreach (FolderItem item in _item.List)
                {
                    FLDRItem fi = new FLDRItem(item);
                    fi.ItClick += new FLDRItem.ItemClick(ItemLeftClick);
                    Panel.Children.Add(fi);
                }
                LoadImages();
            }));
        }

        public async Task LoadImages()
        {
            try
            {
                foreach (var child in Panel.Children)
                {
                    if (child is FLDRItem)
                    {
                        FLDRItem fs = (FLDRItem)child;
                        if (GetExtImg(fs.item.Ext)) 
                            await fs.SetImage();
                    }
                }
            }
            catch
            {

            }
        }

        public void SetImage(string name, byte[] img)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                Panel.Children.Clear();
                Grid g = new Grid();
                Image b = new Image();
                b.Width = Double.NaN;
                b.Height = Double.NaN;
                b.HorizontalAlignment = HorizontalAlignment.Center;
                b.VerticalAlignment = VerticalAlignment.Center;
                b.Source = LoadImage(img);
                g.Children.Add(b);
                Panel.Children.Add(g);
            }));
        }

        private static System.Windows.Media.Imaging.BitmapImage LoadImage(byte[] imageData)
        {
            if (imageData == null || imageData.Length == 0) return null;
            var image = new System.Windows.Media.Imaging.BitmapImage();
            using (var mem = new MemoryStream(imageData))
            {
                mem.Position = 0;
                image.BeginInit();
                image.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat;
                image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                image.UriSource = null;
                image.StreamSource = mem;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }

        private async void ItemLeftClick(object sender, object data)
        {
            try
            {
                FolderItem fi = (FolderItem)data;
                if (fi.type == FolderItemType.Folder)
                {
                    load(fi);
                    SetNav(fi.Name);
                }

                if (fi.type == FolderItemType.File)
                {
                    var fl = await DataReader.ReadRFileFM(fi);
                    if (GetExtImg(fi.Ext))
                    {
                        SetImage(fi.Name, fl);
                        SetNav(fi.Name);
                        return;
                    }
                    OpenFile(fi.Name, fl);
                }
            }
            catch { }
        }

        private void OpenFile(string name, byte[] file)
        {
            if (!Directory.Exists(DefaultData.Instance.cFolderTemp))
            {
                Directory.CreateDirectory(DefaultData.Instance.cFolderTemp);
            }

            string cFolderTemp = Path.Combine(DefaultData.Instance.cFolderTemp, name);
            File.WriteAllBytes(cFolderTemp, file);
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(cFolderTemp) { UseShellExecute = true });
        }

        private void SetNav(string name)
        {
            nav.Children.Clear();
            NavItem ni = new NavItem(folder);
            ni.name.Content = "Root";
            ni.ItClick += new NavItem.ItemClick(ItemLeftClick);
            nav.Children.Add(ni);
            if (!String.IsNullOrEmpty(name))
            {
                foreach (var item in GetItemNav(name, folder))
                {
                    NavItem ni2 = new NavItem(item);
                    ni2.ItClick += new NavItem.ItemClick(ItemLeftClick);
                    nav.Children.Add(ni2);
                }
            }
        }

        private List<FolderItem> GetItemNav(string name, FolderItem it)
        {
            List<FolderItem> foundItem = new List<FolderItem>();
            foreach (FolderItem item in it.List)
            {
                if (item.Name == name)
                {
                    foundItem.Add(item);
                    return foundItem;
                }
            }
            foreach (FolderItem item in it.List)
            {
                List<FolderItem> res = new List<FolderItem>();
                res = GetItemNav(name, item);
                if (res.Count > 0)
                {
                    foundItem.Add(item);
                    foundItem.AddRange(res);
                    return foundItem;
                }
            }
            return foundItem;
        }

        private bool GetExtImg(string ext)
        {
            string[] imgExt = new string[] { "jpg", "jpeg", "png", "gif", "ico" };

            if (String.IsNullOrEmpty(ext)) return false;

            if (imgExt.Contains(ext.Replace(".", "").ToLower()))
            {
                return true;
            }
            return false;
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int selected = 0;
                if (sender is Grid)
                {
                    int.TryParse(((Grid)sender).Tag.ToString(), out selected);
                }
                switch (selected)
                {
                    case 1:
                        Close();
                        break;
                    case 2:
                        if (this.WindowState == WindowState.Maximized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Maximized;
                        }
                        break;
                    case 3:
                        if (this.WindowState == WindowState.Minimized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Minimized;
                        }
                        break;
                    default:
                        break;
                }
            }
            catch { }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (this.WindowState == WindowState.Normal)
                {
                    this.WindowState = WindowState.Maximized;
                }
                else
                {
                    this.WindowState = WindowState.Normal;
                }
            }
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }
    }
}
