/*
 * Shows a GMap.NET map in its own window and lets the user look up an address and pin it. The
 * constructor sets the zoom range, starting view and Google map provider. Button_Click runs an
 * asynchronous lookup through DataReader.GetLatLonAddr, then recentres the map and replaces any
 * earlier marker with one labelled marker. Ellipse_MouseDown and Grid_MouseDown give title-bar
 * buttons and window dragging, keyed on each Grid's Tag.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GMap.NET;
using IxroVio.Data;
using IxroVio.EvenManager;
using GMapData = IxroVio.Data.GMapData;

namespace IxroVio.Forms.Schedule
{
    /// <summary>
    /// Interaction logic for GMapWindow.xaml
    /// </summary>
    public partial class GMapWindow : Window
    {
        public GMapWindow() {
            InitializeComponent();

            // ServerAndCache fetches tiles from the provider and also stores them in the local
            // tile cache.
            GMaps.Instance.Mode = AccessMode.ServerAndCache;
            Gmap.MinZoom = 8;
            Gmap.MaxZoom = 25;
            Gmap.MouseWheelZoomEnabled = true;
            Gmap.MouseWheelZoomType = MouseWheelZoomType.MousePositionWithoutCenter;
            // The map starts at latitude 28, longitude -81 at zoom 11, which lies inside the 8 to
            // 25 range set above.
            Gmap.Position = new PointLatLng(28, -81);
            Gmap.Zoom = 11;
            Gmap.ShowCenter = false;
            Gmap.MapProvider = GMap.NET.MapProviders.GMapProviders.GoogleMap;
        }

        /// <summary>
        /// Handles the Click event of the Ellipse control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e) {
            try {
                int tag = 0;
                if (sender is System.Windows.Controls.Grid) {
                    int tagInt = 0;
                    // If the Grid's Tag is missing or not a number, tag stays 0 and matches no
                    // case. A null Tag throws here, and the empty catch swallows it.
                    int.TryParse(((System.Windows.Controls.Grid)sender).Tag.ToString(), out tagInt);
                    tag = tagInt;
                }

                switch (tag) {
                    case 1:
                        MClose();
                        break;
                    case 2: // maximize
                        WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
                        break;
                    case 3: // minimize
                        WindowState = WindowState == WindowState.Minimized ? WindowState.Normal : WindowState.Minimized;
                        break;
                }
            }
            catch { }
        }

        private void CloseEvent() {
            Close();
        }

        public void MClose() {
            Close();
     }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e) {
            // A double left click toggles between maximized and normal. The same press then also
            // reaches DragMove below, which WPF allows only while the left button is held.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2) {
                if (WindowState == WindowState.Normal) {
                    WindowState = System.Windows.WindowState.Maximized;
                }
                else {
                    WindowState = WindowState.Normal;
                }
            }

            if (e.ChangedButton == MouseButton.Left) {
                DragMove();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            SearchAddressLatLon();
        }

        /// <summary>
        /// Searches the address lat lon.
        /// </summary>
        private async void SearchAddressLatLon() {
            // A blank box sends an empty string to the lookup, not null.
            string addr = !string.IsNullOrEmpty(AddText.Text) ? AddText.Text.Trim() : "";

            // After the await, the code runs on the UI thread again, so it can change the map
            // directly. Because the method is async void, exceptions from the lookup never reach
            // Button_Click.
            GMapData.GMapAddrObj obj = await DataReader.GetLatLonAddr(addr);

            Gmap.Position = new PointLatLng(obj.lat, obj.lon);
            Gmap.Zoom = 18f;

            // Clearing first leaves exactly one search marker on the map after each lookup.
            Gmap.Markers.Clear();

            GMap.NET.WindowsPresentation.GMapMarker mapMarkerN = new GMap.NET.WindowsPresentation.GMapMarker(new PointLatLng(obj.lat, obj.lon));

            mapMarkerN.Shape = new GMapData.GMapWMarker(addr);
            // The shape is drawn 15 px left and 60 px up from the point. An int.MaxValue ZIndex
            // keeps it above other markers.
            mapMarkerN.Offset = new Point(-15, -60);
            mapMarkerN.ZIndex = int.MaxValue;
            Gmap.Markers.Add(mapMarkerN);
        }

        // управление картой

        private void Gmap_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
        }
    }
}
