/*
 * Draws one diagram bar whose height is h pixels, with a label and a colour chosen by height band.
 */
using IxroVio.Forms.Controls;
using System.Windows.Controls;

namespace IxroVio.Forms.Statistic.miniForms
{
    /// <summary>
    /// Логика взаимодействия для DiagramCol.xaml
    /// </summary>
    public partial class DiagramCol : ContentControl
    {
        public DiagramCol(string stat, long h)
        {
            InitializeComponent();
            brdr.Height = h;
            txt.Text = stat;
            // Below 80 the last brush wins, from 80 to 149 the middle brush is used, and above 150
            // the first brush is used. At exactly 150 none of these branches match, so the XAML
            // default stays.
            if (h > 150)
            {
                brdr.Background = "#FFEE4848".ToBrush();
            }
            if (h < 150)
            {
                brdr.Background = "#FFF7DB7B".ToBrush();
            }
            if (h < 80)
            {
                brdr.Background = "#FF48F577".ToBrush();
            }
        }
    }
}
