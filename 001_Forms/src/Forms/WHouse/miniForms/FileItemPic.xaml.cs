/*
 * A tile for one invoice picture, built either from an InvoicePic record or from a bare image file
 * name. A left click opens it in an OCR window, allowing only one at a time, or, in return-slip
 * mode, raises an event instead. SetImage loads a cached thumbnail once. The context menus change
 * the record's status or delete the tile, then detach the control from its parent. The mini flag
 * shrinks the tile and turns off processing and return-slip actions.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// Interaction logic for FileItemPic.xaml
    /// </summary>
    public partial class FileItemPic : UserControl
    {
        /// <summary>
        /// The record behind the tile. It stays null when the tile was built from a file name
        /// alone.
        /// </summary>
        public InvoicePic pic;
        /// <summary>
        /// File name given to the string constructor; isIMage marks that mode.
        /// </summary>
        private string image;
        private bool isIMage;
        /// <summary>
        /// Set after a cache hit, so later SetImage calls return early without reloading.
        /// </summary>
        private bool ImageLoaded;
        /// <summary>
        /// Set by the caller. A click then raises SetReturnSlipPic instead of opening the OCR
        /// window, and processing saves status 4 instead of 2.
        /// </summary>
        public bool isReturnSlip;
        private bool mini;
        /// <summary>
        /// When true, opening the picture does not raise OpenInvoicePic.
        /// </summary>
        public bool noAttach;


        public FileItemPic(InvoicePic _pic, bool mini = false)
        {
            InitializeComponent();
            string aName = "";
            this.mini = mini;
            pic = _pic;
            if (pic.user_id > 0)
            {
                aName = DefaultData.Instance.GetNameOfUser(pic.user_id);
            }
            // Caption: the RO number, the creation date as MM/dd/yyyy, the user's name (only when
            // user_id > 0, otherwise empty), then the image name, on three lines.
            fTxt.Text = "RO: "+ pic.ro_num + System.Environment.NewLine + "Created " + pic.date.ToString("MM/dd/yyyy") + " " + aName + ": " + System.Environment.NewLine + pic.image;
            fExt.Content = "JPEG";
            SetMini(mini);
        }

        /// <summary>
        /// Does nothing unless mini is true. It then fixes the tile at 30x30, hides the extension
        /// label and shows delete instead of the processing menu.
        /// </summary>
        private void SetMini(bool mini)
        {
            if (!mini)
                return;
            MinHeight = 30;
            MinWidth = 30;
            MaxHeight = 30;
            MaxWidth = 30;

            fImgFile.Width = 20;
            fImgFile.Height = 20;
            fName.Width = 30;
            fTxt.FontSize = 2;
            fExt.Visibility = Visibility.Hidden;

            cntxtMenuProcc.Visibility = Visibility.Collapsed;
            cntxtMenuDelete.Visibility = Visibility.Visible;
        }

        public void SetBig()
        {
            MinHeight = 180;
            MinWidth = 180;
            MaxHeight = 180;
            MaxWidth = 180;

            fImgFile.Width = 150;
            fImgFile.Height = 150;
            fName.Width = 170;
        }

        /// <summary>
        /// A file-name tile shows only the picture-delete menu item.
        /// </summary>
        public FileItemPic(string value)
        {
            InitializeComponent();
            fTxt.Text = value;
            fExt.Content = "JPEG";
            image = value;
            isIMage = true;

            cntxtMenuProcc.Visibility = Visibility.Collapsed;
            cntxtMenuDelete.Visibility = Visibility.Collapsed;
            cntxtMenuDeletePic.Visibility = Visibility.Visible;
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        { 
            // Right presses are ignored here and left to the context menu.
            if (e.RightButton == MouseButtonState.Pressed)
                return;
            if (isReturnSlip)
            {
                SetReturnSlipPic();
                return;
            }
            // IsOpenWIndow returns false if any open window has the title "OCR", so this blocks a
            // second OCR window.
            if (!IsOpenWIndow())
            {
                WMessageBox.Show("One of OCR window already open, please close it for open another", true);
                return;
            }
            OCRInvoiceWindow ww=null;
            if (!isIMage)
            {
                ww= new OCRInvoiceWindow(pic);
            }
            else ww= new OCRInvoiceWindow(image, true);
            // The window is placed on another screen, shown, maximized and kept on top before Load
            // is called.
            InvoceScreenHelper.SetAnotheScreen(ww, this);
            ww.Show();
            ww.WindowState = WindowState.Maximized;
            ww.Topmost = true;
            ww.Load();
            if (!noAttach)
                WFEventManager.Event(this, Events.OpenInvoicePic, pic);
        }

        private void SetReturnSlipPic()
        {
            if (mini)
                return;
            WFEventManager.Event(this, Events.SetReturnSlipPic, pic);
        }

        /// <summary>
        /// The thumbnail cache key is the image name with ".jpg" replaced by "_m" under
        /// "/invoice_pic/". For example, "a.jpg" becomes "/invoice_pic/a_m". A cache miss leaves
        /// ImageLoaded false, so a later call tries again.
        /// </summary>
        public async System.Threading.Tasks.Task SetImage()
        {
            if (isIMage)
            {
                if (!string.IsNullOrEmpty(image))
                {
                    if (ImageLoaded)
                        return;
                    if (ImageCacheHelper.GetImageFromCache("/invoice_pic/" + image.Replace(".jpg", "_m") , out System.Drawing.Image im1, true))
                    {
                        await Dispatcher.BeginInvoke(new System.Action(delegate ()
                        {
                            fImgFile.Source = ImageCacheHelper.GetImageStream(im1);
                            ImageLoaded = true;
                            fExt.Content = "";
                        }));
                        ImageLoaded = true;
                    }
                }

                return;
            }
            if (pic == null)
                return;
            if (ImageLoaded)
                return;
            // This branch builds the bitmap from the cached file path on the UI thread.
            // ImageLoaded is still set after any cache hit, even if that bitmap step returns
            // false.
            if (ImageCacheHelper.GetImageFromCache("/invoice_pic/" + pic.image.Replace(".jpg", "_m"),out System.Drawing.Image im2, out string fpath, true)) {
                await Dispatcher.BeginInvoke(new System.Action(delegate ()
                {
                    if (ImageCacheHelper.GetImageSourceFromPath(fpath,out System.Windows.Media.Imaging.BitmapImage stream))
                    {
                        fImgFile.Source = stream;
                        ImageLoaded = true;
                        fExt.Content = "";
                    }
                }));
                ImageLoaded = true;
            }
        }

        private bool IsOpenWIndow()
        {
            foreach (var window in Application.Current.Windows)
            {
                if (((Window)window).Title == "OCR")
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Marks the record as processed and removes the tile. The save runs on a background task
        /// that is not awaited, so the tile disappears without waiting for it.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (mini)
                return;
            if (pic == null)
                return;
            pic.status = 2; 
            if (isReturnSlip)
            {
                pic.status = 4;
            }
            System.Threading.Tasks.Task.Run(() =>
            {
                DataReader.SaveInvoicePic(pic);
            });
            RemoveFromParrent();
            
        }

        private void RemoveFromParrent()
        {
            ControlHelper.RemoveFromParent(this);
        }

        /// <summary>
        /// Raises DeleteInvPicItem with the record for listeners to handle, then detaches the tile,
        /// with no confirmation.
        /// </summary>
        private void cntxtMenuDelete_Click(object sender, RoutedEventArgs e)
        {
            WFEventManager.Event(this, Events.DeleteInvPicItem, pic);
            ControlHelper.RemoveFromParent(this);
        }

        private void cntxtMenuDeletePic_Click(object sender, RoutedEventArgs e)
        {
            // Deletion happens only after the user confirms with OK. The event carries the file
            // name, not a record.
            if (WMessageBox.Show("Are you sure want to delete this invoice picture?", true, true) == Data.DialogResult.OK)
            {
                WFEventManager.Event(this, Events.DeleteInvPicItemByImage, image);
                ControlHelper.RemoveFromParent(this);
            }
        }
    }
}
