using IxroVio.Connection;
using IxroVio.Data;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace IxroVio.Helpers
{
    /// <summary>
    /// The local cache of the server's pictures (the cases' thumbnails, invoice pictures) in
    /// DefaultData.cFolder/WFSettings.FolderCache. A picture is kept under a name made from its server
    /// address (the part after URI), so the case cards, the warehouse cards and the picture viewer
    /// (which saves the rotated thumbnail) meet at one file.
    /// </summary>
    public static class ImageCacheHelper
    {
        private static readonly char[] NotInName = { '/', '\\', ':', '*', '?', '"', '<', '>', '|' };

        private static string CacheFolder => Path.Combine(DefaultData.Instance.cFolder, WFSettings.Instance.FolderCache);

        /// <summary>
        /// The cache name of a picture's server address ("/dl/0/12/0/a_m", or URI + that): "dl_0_12_0_a_m";
        /// a cache name is its own name
        /// </summary>
        public static string GetNameImage(string url)
        {
            string p = url ?? "";
            string uri = DefaultData.Instance.URI ?? "";
            if (uri.Length > 0 && p.StartsWith(uri, StringComparison.OrdinalIgnoreCase))
                p = p.Substring(uri.Length);
            var name = new StringBuilder();
            foreach (char c in p.TrimStart('/', '\\'))
                name.Append(NotInName.Contains(c) ? '_' : c);
            return name.ToString();
        }

        /// <summary>
        /// The cache name of the thumbnail of the picture at url (the server names it with "_m" for ".jpg")
        /// </summary>
        public static string GetNameThumb(string url)
        {
            return GetNameImage((url ?? "").Replace(".jpg", "_m"));
        }

        /// <summary>
        /// Keeps the picture's bytes in the cache under name (a cache name or a server address)
        /// </summary>
        public static bool SaveFileToCache(byte[] data, string name)
        {
            try
            {
                Directory.CreateDirectory(CacheFolder);
                File.WriteAllBytes(Path.Combine(CacheFolder, GetNameImage(name)), data);
                return true;
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return false;
            }
        }

        /// <summary>
        /// The picture of name from the cache; with load, a picture not cached yet is first read from
        /// the server (name is then its address, below URI)
        /// </summary>
        public static bool GetImageFromCache(string name, out Image image, bool load)
        {
            return GetImageFromCache(name, out image, out _, load);
        }

        public static bool GetImageFromCache(string name, out Image image, out string fpath, bool load)
        {
            image = null;
            fpath = CachedFile(name, load, false);
            if (fpath == null)
                return false;
            try
            {
                using (var ms = new MemoryStream(File.ReadAllBytes(fpath)))
                using (var read = Image.FromStream(ms))
                {
                    image = new Bitmap(read);
                }
                return true;
            }
            catch (Exception ex)
            {
                // not a picture (an error answer): not kept
                Logger.LightSave(ex);
                try { File.Delete(fpath); } catch { }
                fpath = null;
                return false;
            }
        }

        /// <summary>
        /// A picture for an Image control
        /// </summary>
        public static BitmapImage GetImageStream(Image image)
        {
            var ms = new MemoryStream();
            image.Save(ms, ImageFormat.Png);
            ms.Position = 0;
            var bi = new BitmapImage();
            bi.BeginInit();
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.StreamSource = ms;
            bi.EndInit();
            bi.Freeze();
            return bi;
        }

        /// <summary>
        /// The picture file at fpath (read whole, so the file stays free)
        /// </summary>
        public static bool GetImageSourceFromPath(string fpath, out BitmapImage image)
        {
            image = null;
            try
            {
                var bi = new BitmapImage();
                bi.BeginInit();
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.StreamSource = new MemoryStream(File.ReadAllBytes(fpath));
                bi.EndInit();
                bi.Freeze();
                image = bi;
                return true;
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return false;
            }
        }

        /// <summary>
        /// A local picture file (one chosen to upload) decoded at the width it is shown at
        /// </summary>
        public static BitmapImage GetImageSrcFromPath(string path, int width)
        {
            var bi = new BitmapImage();
            bi.BeginInit();
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.DecodePixelWidth = width;
            bi.UriSource = new Uri(path, UriKind.Absolute);
            bi.EndInit();
            bi.Freeze();
            return bi;
        }

        /// <summary>
        /// Reads into the cache, in the background, the thumbnails of the cases that are not cached yet
        /// </summary>
        public static Task LoadCacheThumb(List<WFItem> items)
        {
            var urls = items.Where(i => i.imageUrl != null && i.imageUrl.Length >= 10)
                .Select(i => i.imageUrl.Replace(".jpg", "_m")).Distinct().ToList();
            return Task.Run(() =>
            {
                foreach (string url in urls)
                    CachedFile(url, true, false);
            });
        }

        /// <summary>
        /// Reads into the cache the thumbnail of a picture just added to the case env
        /// </summary>
        public static Task<bool> LoadOneImage(WFItem env, AddInfoItem item)
        {
            string url = "/dl/" + item.type + "/" + env.Envelope_id + "/" + item.reference + "/" + item.file.Replace(".jpg", "_m");
            return Task.Run(() => CachedFile(url, true, true) != null);
        }

        // the cache file of name; with load, read from the server when missing (or always, with again)
        private static string CachedFile(string name, bool load, bool again)
        {
            string path = Path.Combine(CacheFolder, GetNameImage(name));
            if (!again && File.Exists(path) && new FileInfo(path).Length > 0)
                return path;
            if (!load)
                return null;
            try
            {
                string url = name.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? name : DefaultData.Instance.URI + name;
                // off the caller's thread: the picture cards ask from the UI thread
                byte[] data = Task.Run(() => new MultiPostSend().GetFile(url, true, 60)).GetAwaiter().GetResult();
                if (data == null || data.Length == 0)
                    return null;
                Directory.CreateDirectory(CacheFolder);
                File.WriteAllBytes(path, data);
                return path;
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return null;
            }
        }
    }
}
