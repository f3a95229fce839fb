using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// The picture viewer's (ImageFlow) switch that shows the picture's colors inverted; Checked turns with each click
    /// (before the click reaches the viewer's MouseDown handler), setCheck turns it by code
    /// </summary>
    public class InversionToggle : UserControl
    {
        public bool Checked { get; set; }
        private readonly Ellipse elips = new Ellipse { Width = 20, Height = 20 };
        private readonly Border track = new Border { Width = 50, Height = 24, CornerRadius = new CornerRadius(12), Background = "#3F3F3F".ToBrush() };

        public InversionToggle()
        {
            track.Child = elips;
            var row = new StackPanel { Orientation = Orientation.Horizontal, Background = Brushes.Transparent };
            row.Children.Add(new TextBlock { Text = "Invert", Foreground = "#979797".ToBrush(), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 4, 0) });
            row.Children.Add(track);
            Content = row;
            PreviewMouseDown += (s, e) => setCheck();
            SetElipse();
        }

        public void setCheck()
        {
            Checked = !Checked;
            SetElipse();
        }

        private void SetElipse()
        {
            elips.HorizontalAlignment = Checked ? HorizontalAlignment.Right : HorizontalAlignment.Left;
            elips.Fill = Checked ? "#017FFB".ToBrush() : "#979797".ToBrush();
        }
    }
}
