using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// The search pad's switch that shows only the cases that wait; Checked turns with each click
    /// (before the click reaches the pad's MouseDown handler)
    /// </summary>
    public class WaitToggle : UserControl
    {
        public bool Checked { get; set; }
        private readonly Ellipse elips = new Ellipse { Width = 20, Height = 20 };
        private readonly Border track = new Border { Width = 50, Height = 24, CornerRadius = new CornerRadius(12), Background = "#3F3F3F".ToBrush() };

        public WaitToggle()
        {
            track.Child = elips;
            var row = new StackPanel { Orientation = Orientation.Horizontal, Background = Brushes.Transparent };
            row.Children.Add(new TextBlock { Text = "Wait", Foreground = "#979797".ToBrush(), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 4, 0) });
            row.Children.Add(track);
            row.MouseDown += Row_MouseDown;
            Content = row;
            SetElipse();
        }

        public void SetElipse()
        {
            elips.HorizontalAlignment = Checked ? HorizontalAlignment.Right : HorizontalAlignment.Left;
            elips.Fill = Checked ? "#017FFB".ToBrush() : "#979797".ToBrush();
        }

        private void Row_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Checked = !Checked;
            SetElipse();
        }
    }
}
