using IxroVio.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// The tab of a person on a case card: the person's abbreviation in the person's colour
    /// </summary>
    public class NewPlate : UserControl, IDisposable
    {
        public Persons person;

        public NewPlate(string abbr, Brush color, Persons p, bool selected)
        {
            person = p;
            ToolTip = p == null ? abbr : (p.name + " " + p.lname).Trim();
            Content = new Border
            {
                Background = color ?? Brushes.Gray,
                BorderBrush = Brushes.White,
                BorderThickness = new Thickness(selected ? 1 : 0),
                CornerRadius = new CornerRadius(3),
                Margin = new Thickness(2),
                Padding = new Thickness(4, 1, 4, 1),
                Child = new TextBlock { Text = abbr, Foreground = Brushes.White }
            };
        }

        public void Dispose()
        {
            person = null;
            Content = null;
        }
    }

    /// <summary>
    /// The tab of a person just dropped on a case card; a NewPlate
    /// </summary>
    public class EstPlate : NewPlate
    {
        public EstPlate(string abbr, Brush color, Persons p, bool selected) : base(abbr, color, p, selected)
        {
        }
    }
}
