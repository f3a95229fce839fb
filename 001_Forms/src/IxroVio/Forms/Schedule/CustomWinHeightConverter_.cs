/*
 * Converts a bound height by subtracting 25 from it, except that zero is passed through unchanged.
 */
using System;
using System.Windows.Data;

namespace IxroVio.Forms.Schedule
{
    public class CustomWinHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var val = (double)value;
            // Zero stays zero instead of becoming -25; for example, 300 becomes 275.
            if (val == 0)
                return val;
            else
                return val - 25;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
