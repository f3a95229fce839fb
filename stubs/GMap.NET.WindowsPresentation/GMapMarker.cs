// Stand-in for GMap.NET.WindowsPresentation's GMapMarker: a WPF element (Shape) pinned to a map position,
// shifted by Offset pixels and stacked by ZIndex. The stand-in GMapControl places it.
using System.Windows;

namespace GMap.NET.WindowsPresentation
{
    public class GMapMarker
    {
        private PointLatLng position;
        private UIElement shape;
        private Point offset;
        private int zIndex;

        public GMapMarker(PointLatLng pos)
        {
            position = pos;
        }

        internal GMapControl Map { get; set; }

        public PointLatLng Position
        {
            get { return position; }
            set { position = value; Map?.InvalidateArrange(); }
        }

        public UIElement Shape
        {
            get { return shape; }
            set { shape = value; Map?.ShowMarkers(); }
        }

        public Point Offset
        {
            get { return offset; }
            set { offset = value; Map?.InvalidateArrange(); }
        }

        public int ZIndex
        {
            get { return zIndex; }
            set { zIndex = value; Map?.ShowMarkers(); }
        }

        public object Tag { get; set; }
    }
}
