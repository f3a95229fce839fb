// Stand-in for GMap.NET's GMaps settings singleton, its AccessMode (how map tiles are fetched) and
// MouseWheelZoomType (how the mouse wheel zooms). The stand-in fetches no tiles; it keeps the mode it is given.
namespace GMap.NET
{
    public enum AccessMode
    {
        ServerOnly,
        ServerAndCache,
    }

    public enum MouseWheelZoomType
    {
        /// <summary>Zoom keeps the point under the mouse where it is; the map centre moves.</summary>
        MousePositionWithoutCenter,
    }

    public class GMaps
    {
        public static readonly GMaps Instance = new GMaps();

        public AccessMode Mode { get; set; } = AccessMode.ServerAndCache;
    }
}
