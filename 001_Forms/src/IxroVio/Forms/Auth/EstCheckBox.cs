using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IxroVio.Forms.Auth
{
    /// <summary>
    /// The check box of the estimating screens: white text on the dark panels; one with no content shows its Tag
    /// (the role or option it stands for)
    /// </summary>
    public class EstCheckBox : CheckBox
    {
        public EstCheckBox()
        {
            Foreground = Brushes.White;
            VerticalContentAlignment = VerticalAlignment.Center;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == TagProperty && (Content == null || Equals(Content, e.OldValue)))
                Content = e.NewValue;
        }
    }
}
