/*
 * Shows one day's schedule items both as a list and as numbered markers on a map, where each list
 * entry and its marker carry the same Guid. The constructor configures the map and subscribes to
 * the shared WFEventManager instance, and the Unloaded handler removes that subscription. A
 * LatLonClick event raised by a ScheduleItem recenters the map on it. Generate marks the company
 * address and loads today's items, ClickButton(101) reloads for MDate, and address searches keep a
 * single search marker in currentMarker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using IxroVio.Data;
using IxroVio.EvenManager;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using GMapData = IxroVio.Data.GMapData;

namespace IxroVio.Forms.Schedule
{
    /// <summary>
    /// Lógica de interacción para SMapFLow.xaml
    /// </summary>
    public partial class SMapFLow : UserControl
    {
        /// <summary>
        /// Same WFEventManager.Instance that is subscribed to in the constructor and unsubscribed
        /// from in UserControl_Unloaded.
        /// </summary>
        public WFEventManager _event;
        public DateTime MDate = DateTime.Today;
        /// <summary>
        /// The single address-search marker; each search removes the previous one before adding its
        /// own.
        /// </summary>
        private GMapMarker currentMarker = null;

        public SMapFLow()
        {
            InitializeComponent();
            
            GMap.NET.GMaps.Instance.Mode = GMap.NET.AccessMode.ServerOnly;
            MAP.MapProvider = GMap.NET.MapProviders.GMapProviders.GoogleMap;

            MAP.MinZoom = 8;
            MAP.MaxZoom = 25;

            MAP.MouseWheelZoomEnabled = true;
            MAP.MouseWheelZoomType = GMap.NET.MouseWheelZoomType.MousePositionWithoutCenter;

            MAP.Position = new GMap.NET.PointLatLng(28.000000, -81.0000);
            MAP.Zoom = 11;

            MAP.ShowCenter = false;

            _event = WFEventManager.Instance;
            _event.RiseAction += new WFEventManager.EventAction(RiseEvent);
        }

        void RiseEvent(object sender, Events ev, object data)
        {
            if (ev == Events.LatLonClick)
                if (sender is ScheduleItem)
                    SetLocation((ScheduleItem)sender);
        }

        /// <summary>
        /// An item with lat or lon equal to 0 leaves the view unchanged, e.g. lat 0 with any lon
        /// does not move the map.
        /// </summary>
        void SetLocation(ScheduleItem sender)
        {
            if(sender.lat != 0 && sender.lon != 0)
            {
                MAP.Position = new GMap.NET.PointLatLng(sender.lat, sender.lon);
                MAP.Zoom = 18;
            }
        }

        public void SetBucketFilterVoid(int id)
        {

        }

        /// <summary>
        /// Loads items from date up to date plus 24 hours, after clearing the list and markers so a
        /// reload does not duplicate them.
        /// </summary>
        public async void LoadScItem(DateTime date)
        {
            // Clearing also drops the search marker from the map, but currentMarker still points
            // to it, so the next search finds no match and simply adds its new marker.
            MAP.Markers.Clear();
            CaseList.Children.Clear();

            List<IxroVio.Data.ScheduleItem> made = await IxroVio.Data.DataReader.GetScheduleItems(date, date.AddHours(24), 1);

            // The loop counts from 1 so the shown index starts at 1: three items become 1, 2 and
            // 3, read from made[0], made[1] and made[2].
            for (int i = 1; i <= made.Count; i++)
                SetSchItem(made[i - 1], i);
        }

        void SetSchItem(ScheduleItem item, int index)
        {
            IxroVio.Forms.Schedule.MSItem ms = new MSItem(item);
            ms.Index = index;
            ms.guid = Guid.NewGuid();

            CaseList.Children.Add(ms);
            GMapMarker gm = new GMapMarker(new PointLatLng(item.lat, item.lon));
            GMapData.GMapWMarker shape = new GMapData.GMapWMarker(item.address);
            shape.Index = index;
            gm.Shape = (UIElement)shape;
            // Shifts the shape 15 px left and 60 px up from the coordinate's screen point.
            gm.Offset = new System.Windows.Point(-15,-60);
            gm.ZIndex = int.MaxValue;
            // The marker's Tag holds the same Guid as the list entry, which links the two.
            gm.Tag = ms.guid;

            MAP.Markers.Add(gm);
        }

        public async void Generate()
        {
            SearchAddressLatLon(SessionInfo.Instance.CompanyInfo.Addr);
            LoadScItem(DateTime.Today);
        }

        private void BtnColapse_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        public void ClickButton(int type)
        {
            if(type == 101)
            {
                LoadScItem(MDate);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SearchAddressLatLon();
        }

        private async void SearchAddressLatLon()
        {
            // Null or empty text becomes "" before the lookup.
            string addr = !String.IsNullOrEmpty(AddText.Text) ? AddText.Text.Trim() : "";

            GMapData.GMapAddrObj go = await IxroVio.Data.DataReader.GetLatLonAddr((string)addr);
            MAP.Position = new GMap.NET.PointLatLng(go.lat, go.lon);
            MAP.Zoom = 18;

            // Uses reference equality, so nothing is removed when currentMarker is null or was
            // already cleared by LoadScItem.
            GMapMarker existing = MAP.Markers.FirstOrDefault(i => i == currentMarker);
            if (existing != null)
                MAP.Markers.Remove(existing);

            currentMarker = new GMapMarker(new PointLatLng(go.lat, go.lon));
            currentMarker.Shape = (UIElement)new GMapData.GMapWMarker(addr);
            currentMarker.Offset = new System.Windows.Point(-15, -60);
            currentMarker.ZIndex = int.MaxValue;

            MAP.Markers.Add(currentMarker);
        }

        /// <summary>
        /// Works like the parameterless overload but takes the address directly, which lets
        /// Generate mark the company address.
        /// </summary>
        private async void SearchAddressLatLon(string addr)
        {
            GMapData.GMapAddrObj go = await IxroVio.Data.DataReader.GetLatLonAddr(addr);
            MAP.Position = new GMap.NET.PointLatLng(go.lat, go.lon);
            MAP.Zoom = 18;

            GMapMarker existing = MAP.Markers.FirstOrDefault(i => i == currentMarker);
            if (existing != null)
                MAP.Markers.Remove(existing);

            currentMarker = new GMapMarker(new PointLatLng(go.lat, go.lon));
            currentMarker.Shape = (UIElement)new GMapData.GMapWMarker(addr);
            currentMarker.Offset = new System.Windows.Point(-15, -60);
            currentMarker.ZIndex = int.MaxValue;

            MAP.Markers.Add(currentMarker);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removal works with a new delegate instance because delegates compare equal when they
            // share the same target and method.
            _event.RiseAction -= new WFEventManager.EventAction(RiseEvent);
        }
    }

    /// <summary>
    /// Returns a height 30 less than the bound value, e.g. 400 becomes 370, but passes 0 through
    /// unchanged. The value must be a boxed double or the cast throws.
    /// </summary>
    public class SMapFlowHeightConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double height = (double)value;

            if (height == 0)
                return height;
            else
                return height - 30;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
