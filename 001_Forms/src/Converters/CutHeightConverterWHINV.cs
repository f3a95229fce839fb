/*
 * WPF binding converter that subtracts a fixed 60 from a double; only one-way conversion is
 * supported.
 */
using System;
using System.Windows.Data;

namespace IxroVio.Forms
{
    public class CutHeightConverterWHINV : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed double, or the cast throws; for example, 300 becomes 240.
            return ((double)value - 60);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
