using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IxroVio.Data.GMapData
{
    /// <summary>
    /// The pin a map marker shows (GMapMarker.Shape): 30 x 60 with its tip at the bottom middle, as the callers'
    /// Offset (-15, -60) places it; the address is its tooltip and the number of the schedule item stands in its head
    /// </summary>
    public class GMapWMarker : Grid
    {
        private readonly TextBlock number = new TextBlock
        {
            Foreground = Brushes.White,
            FontWeight = FontWeights.Bold,
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 7, 0, 0)
        };
        private int index;

        public string Address { get; }

        /// <summary>
        /// The number of the schedule item the marker stands for (0: none shown)
        /// </summary>
        public int Index
        {
            get { return index; }
            set
            {
                index = value;
                number.Text = value > 0 ? value.ToString() : "";
            }
        }

        public GMapWMarker(string address)
        {
            Address = address ?? "";
            Width = 30;
            Height = 60;
            Children.Add(new Path
            {
                Data = Geometry.Parse("M15,60 L3,24 A14,14 0 1 1 27,24 Z"),
                Fill = new SolidColorBrush(Color.FromRgb(0xFA, 0x52, 0x7A)),
                Stroke = Brushes.White,
                StrokeThickness = 1.5
            });
            Children.Add(number);
            if (Address.Length > 0)
            {
                ToolTip = Address;
            }
        }
    }
}
