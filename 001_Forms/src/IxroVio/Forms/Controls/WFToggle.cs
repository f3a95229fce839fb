using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// An on/off switch with its title; Checked turns with each click (before the click reaches the
    /// owner's MouseDown handler, which reads it), setCheck turns it by code
    /// </summary>
    public class WFToggle : UserControl
    {
        public bool Checked { get; set; }
        private readonly TextBlock title = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 4, 0) };
        private readonly Ellipse elips = new Ellipse { Width = 16, Height = 16 };

        public string Title
        {
            get { return title.Text; }
            set { title.Text = value; }
        }

        public WFToggle()
        {
            var track = new Border { Width = 40, Height = 20, CornerRadius = new CornerRadius(10), Background = "#3F3F3F".ToBrush(), Padding = new Thickness(2), Child = elips };
            var row = new StackPanel { Orientation = Orientation.Horizontal, Background = Brushes.Transparent, Cursor = Cursors.Hand };
            row.Children.Add(title);
            row.Children.Add(track);
            row.MouseDown += Row_MouseDown;
            Content = row;
            SetElipse();
        }

        private void SetElipse()
        {
            elips.HorizontalAlignment = Checked ? HorizontalAlignment.Right : HorizontalAlignment.Left;
            elips.Fill = Checked ? "#017FFB".ToBrush() : "#979797".ToBrush();
        }

        private void Row_MouseDown(object sender, MouseButtonEventArgs e)
        {
            setCheck();
        }

        public void setCheck()
        {
            Checked = !Checked;
            SetElipse();
        }
    }
}
