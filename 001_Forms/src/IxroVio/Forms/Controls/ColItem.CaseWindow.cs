using IxroVio.Helpers;

namespace IxroVio.Forms.Controls
{
    public partial class ColItem
    {
        /// <summary>
        /// Shows the case's picture (its thumbnail from the cache) on the card; with load, a thumbnail not cached
        /// yet is read from the server first
        /// </summary>
        public void SetImage(bool load)
        {
            if (env == null || string.IsNullOrEmpty(env.imageUrl) || env.imageUrl.Length < 10)
                return;
            if (ImageCacheHelper.GetImageFromCache(env.imageUrl.Replace(".jpg", "_m"), out var image, out string fpath, load))
            {
                image.Dispose();
                if (ImageCacheHelper.GetImageSourceFromPath(fpath, out var bi))
                    CarImage.Source = bi;
            }
        }
    }
}
