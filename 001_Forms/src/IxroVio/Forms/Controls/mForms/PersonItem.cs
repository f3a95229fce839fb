using IxroVio.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// A user in the board's lists of estimators, body techs and painters: the user's abbreviation in the
    /// user's colour, the name and the hours assigned; it is dragged onto a case to put the user on it
    /// </summary>
    public class PersonItem : UserControl
    {
        public Persons person;
        public string abbr;
        public Brush color;
        private readonly Label hrs = new Label { Foreground = Brushes.Gray, Padding = new Thickness(4, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };

        public PersonItem(Persons p, bool filtered)
        {
            person = p;
            abbr = p.abbr;
            color = p.color;
            var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
            row.Children.Add(new Border
            {
                Background = color ?? Brushes.Gray,
                CornerRadius = new CornerRadius(3),
                Padding = new Thickness(4, 1, 4, 1),
                Child = new TextBlock { Text = abbr, Foreground = Brushes.White }
            });
            row.Children.Add(new Label { Content = (p.name + " " + p.lname).Trim(), Padding = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
            row.Children.Add(hrs);
            Content = new Border { Child = row, Background = filtered ? "#333333".ToBrush() : Brushes.Transparent };
            Cursor = Cursors.Hand;
            MouseMove += PersonItem_MouseMove;
        }

        /// <summary>
        /// Shows the hours of the estimate lines assigned to the user
        /// </summary>
        public void SetHrs(double hours)
        {
            hrs.Content = hours > 0 ? hours.ToString("0.#") + " h" : "";
        }

        private void PersonItem_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragDrop.DoDragDrop(this, new DataObject(DataFormats.Locale, this), DragDropEffects.Copy);
            }
        }
    }
}
