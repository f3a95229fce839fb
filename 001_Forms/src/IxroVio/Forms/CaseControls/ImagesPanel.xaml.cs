/*
 * A WPF control that shows a titled strip of clickable thumbnails for AddInfoItem entries.
 * SetImage builds each thumbnail's address from the shared DefaultData URI and the item's fields,
 * then loads it through GetImg. The download handler swaps results under 30 units wide for a
 * placeholder. Clicking a thumbnail passes its item id to iClick, and Dispose detaches the click
 * handlers.
 */
using IxroVio.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace IxroVio.Forms.CaseControls {
    /// <summary>
    /// Логика взаимодействия для ImagesPanel.xaml
    /// </summary>
    ///
    public partial class ImagesPanel : UserControl, IDisposable {
        /// <summary>
        /// The data argument is the clicked thumbnail's item id, converted to an int.
        /// </summary>
        public delegate void ImageClick(object sender, object data);

        private AddInfoItem item;
        /// <summary>
        /// Invocation is null-checked, so nothing happens on click until a handler is assigned.
        /// </summary>
        public ImageClick iClick;

        public ImagesPanel(string name) {
            InitializeComponent();
            Title.Content = name;
        }

        /// <summary>
        /// A NaN Height means the panel sizes to its content, so this switches between a fixed
        /// 160-unit strip and the full height.
        /// </summary>
        private void Btn_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (Double.IsNaN(panelImg.Height)) {
                panelImg.Height = 160;
                sHbtn.Content = "All";
            }
            else {
                panelImg.Height = Double.NaN;
                sHbtn.Content = "Less";
            }
        }

        /// <summary>
        /// The handlers are attached before EndInit so that events from the remote load are not
        /// missed.
        /// </summary>
        public BitmapImage GetImg(string url) {
            BitmapImage result = new BitmapImage();
            result.BeginInit();
            result.UriSource = new Uri(url);
            result.DownloadCompleted += ims_DownloadComplete;
            result.DownloadFailed += ims_DownloadComplete;
            result.EndInit();
            return result;
        }

        private void ims_DownloadComplete(object sender, EventArgs e) {
            try {
                // A bitmap under 30 units wide counts as no real image, so any Image showing it
                // gets the placeholder instead.
                if (((BitmapImage)sender).Width < 30) {
                    BitmapImage img = new BitmapImage(new Uri("/Resources/no_image.png", UriKind.Relative));
                    foreach (object child in panelImg.Children) {
                        if (child is Image && ((Image)child).Source == sender)
                            ((Image)child).Source = img;
                    }
                    img.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                }
            }
            catch { }
            // Unsubscribing frees the bitmap's reference to this panel and runs even if the swap
            // failed.
            try {
                ((BitmapImage)sender).DownloadCompleted -= ims_DownloadComplete;
                ((BitmapImage)sender).DownloadFailed -= ims_DownloadComplete;
            }
            catch { }
        }

        public void SetImage(AddInfoItem it) {
            Image img = new Image();
            try {
                // For example, file "a.jpg" gives URI/dl/type/env_id/reference/a_m, and any
                // exception while building or loading it falls back to the embedded placeholder.
                img.Source = GetImg(DefaultData._instance.URI + "/dl/" + it.type + "/" + it.env_id + "/" + it.reference + "/" + it.file.Replace(".jpg", "_m"));
            }
            catch {
                img.Source = ListControls.ListItem.FromBitmap(IxroVio.Properties.Resources.no_image);
            }
            img.Width = 140;
            img.Height = 150;
            img.Tag = it.id;
            img.MouseDown += ImgClick;
            img.Margin = new Thickness(5);
            panelImg.Children.Add(img);

            // Five or more thumbnails make the expand button visible.
            if (panelImg.Children.Count >= 5)
                btn.Visibility = System.Windows.Visibility.Visible;
        }

        private void ImgClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            int id = Convert.ToInt32(((Image)sender).Tag);
            iClick?.Invoke(sender, id);
        }

        private void Btn_MouseDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e) {
        }

        /// <summary>
        /// The children stay in the panel, and only their handlers and sources are cleared.
        /// </summary>
        public void Dispose() {
            foreach (object img in panelImg.Children) {
                if (img is Image) {
                    ((Image)img).MouseDown -= ImgClick;
                    ((Image)img).Source = null;
                }
            }
        }
    }
}
