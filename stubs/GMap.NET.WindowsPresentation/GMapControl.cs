// Stand-in for GMap.NET.WindowsPresentation's GMapControl, the WPF map control. It draws no map tiles
// (no tile server is reachable): it is a plain panel that keeps the position, zoom, provider and markers
// it is given, places each marker's Shape where its position falls on a Web-Mercator map (256-pixel tiles)
// centred on Position, turns local pixels back into positions, and zooms with the mouse wheel around the
// point under the mouse when MouseWheelZoomEnabled is set.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GMap.NET.MapProviders;

namespace GMap.NET.WindowsPresentation
{
    public class GMapControl : Panel
    {
        private const double TileSize = 256;
        private const double MaxLatitude = 85.05112878;

        private readonly List<GMapMarker> shown = new List<GMapMarker>();
        private PointLatLng position;
        private double zoom;

        public GMapControl()
        {
            Background = new SolidColorBrush(Color.FromRgb(0xE5, 0xE3, 0xDF));
            ClipToBounds = true;
            Markers = new ObservableCollection<GMapMarker>();
            Markers.CollectionChanged += Markers_CollectionChanged;
        }

        public ObservableCollection<GMapMarker> Markers { get; }

        public GMapProvider MapProvider { get; set; }

        public int MinZoom { get; set; } = 2;

        public int MaxZoom { get; set; } = 24;

        public bool MouseWheelZoomEnabled { get; set; }

        public MouseWheelZoomType MouseWheelZoomType { get; set; }

        public bool ShowCenter { get; set; }

        public PointLatLng Position
        {
            get { return position; }
            set { position = value; InvalidateArrange(); }
        }

        public double Zoom
        {
            get { return zoom; }
            set { zoom = Math.Max(MinZoom, Math.Min(MaxZoom, value)); InvalidateArrange(); }
        }

        public PointLatLng FromLocalToLatLng(int x, int y)
        {
            return FromLocal(new Point(x, y), new Size(ActualWidth, ActualHeight));
        }

        internal void ShowMarkers()
        {
            foreach (GMapMarker m in shown)
            {
                m.Map = null;
            }
            shown.Clear();
            Children.Clear();
            foreach (GMapMarker m in Markers)
            {
                m.Map = this;
                shown.Add(m);
                if (m.Shape != null)
                {
                    Panel.SetZIndex(m.Shape, m.ZIndex);
                    Children.Add(m.Shape);
                }
            }
            InvalidateArrange();
        }

        private void Markers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowMarkers();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in Children)
            {
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }
            return new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                            double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (GMapMarker m in shown)
            {
                if (m.Shape != null)
                {
                    Point p = ToLocal(m.Position, finalSize);
                    m.Shape.Arrange(new Rect(new Point(p.X + m.Offset.X, p.Y + m.Offset.Y), m.Shape.DesiredSize));
                }
            }
            return finalSize;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!MouseWheelZoomEnabled || e.Delta == 0)
            {
                return;
            }
            // MousePositionWithoutCenter: the position under the mouse stays under the mouse.
            Size size = new Size(ActualWidth, ActualHeight);
            Point mouse = e.GetPosition(this);
            PointLatLng under = FromLocal(mouse, size);
            Zoom = Zoom + (e.Delta > 0 ? 1 : -1);
            Point p = Project(under, zoom);
            Position = Unproject(new Point(p.X - (mouse.X - size.Width / 2), p.Y - (mouse.Y - size.Height / 2)), zoom);
            e.Handled = true;
        }

        private Point ToLocal(PointLatLng point, Size size)
        {
            Point center = Project(position, zoom);
            Point p = Project(point, zoom);
            return new Point(p.X - center.X + size.Width / 2, p.Y - center.Y + size.Height / 2);
        }

        private PointLatLng FromLocal(Point local, Size size)
        {
            Point center = Project(position, zoom);
            return Unproject(new Point(center.X + local.X - size.Width / 2, center.Y + local.Y - size.Height / 2), zoom);
        }

        private static Point Project(PointLatLng point, double zoomLevel)
        {
            double mapSize = TileSize * Math.Pow(2, zoomLevel);
            double lat = Math.Max(-MaxLatitude, Math.Min(MaxLatitude, point.Lat));
            double sinLat = Math.Sin(lat * Math.PI / 180);
            double x = (point.Lng + 180) / 360 * mapSize;
            double y = (0.5 - Math.Log((1 + sinLat) / (1 - sinLat)) / (4 * Math.PI)) * mapSize;
            return new Point(x, y);
        }

        private static PointLatLng Unproject(Point pixel, double zoomLevel)
        {
            double mapSize = TileSize * Math.Pow(2, zoomLevel);
            double lng = pixel.X / mapSize * 360 - 180;
            double n = Math.PI - 2 * Math.PI * pixel.Y / mapSize;
            double lat = 180 / Math.PI * Math.Atan(Math.Sinh(n));
            return new PointLatLng(lat, lng);
        }
    }
}
