using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// The "loading" mark put in a grid while data loads (SetLoaderHelper)
    /// </summary>
    public class Loader : UserControl
    {
        public Loader()
        {
            var panel = new StackPanel() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            panel.Children.Add(new TextBlock() { Text = "Loading...", HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(4) });
            panel.Children.Add(new ProgressBar() { IsIndeterminate = true, Width = 120, Height = 6 });
            Content = panel;
        }
    }
}
