/*
 * Shows a week's accumulated hours as a label and as a bar up to 90 high, scaled against a weekly
 * maximum. Each call to AddHrs adds to summ and redraws the label, the height and the colour.
 */
using IxroVio.Forms.Controls;

using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Schedule.NewScheduling
{
    /// <summary>
    /// Логика взаимодействия для MWeekHours.xaml
    /// </summary>
    public partial class MWeekHours : UserControl
    {
        public double summ;
        public MWeekHours(double _max = 200)
        {
            InitializeComponent();
            max = _max;
        }

        private double max = 200;

        public void AddHrs(double v)
        {
            MFact.Background = "#FF048B04".ToBrush();
            // A zero or negative value adds nothing, but the label, height and colour are still
            // redrawn.
            if (v > 0)
                summ += v;

            Hrs.Content = summ.ToString("F2");
            // The height is proportional: max 200 and summ 50 give 22.5. At or above max the bar
            // stays at 90.
            if (summ < max)
            {
                MFact.Height = (90.0 / max) * summ;
            }
            else
                MFact.Height = 90;
            if (max > 0)
            {
                double percentWH = (summ / max) * 100;
                // Up to 90% stays green, above 90% turns yellow and above 100% turns red; the
                // checks run in order, so the last match wins.
                if (percentWH > 80)
                {
                    MFact.Background = "#FF048B04".ToBrush();
                }
                if (percentWH > 90)
                {
                    MFact.Background = "#FFDAAA06".ToBrush();
                }
                if (percentWH > 100)
                {
                    MFact.Background = "#FFB62B02".ToBrush();
                }
            }
        }
    }
}
