/*
 * Binding converter that returns the bound height minus 160; converting back is not supported and
 * throws.
 */
using System;
using System.Windows.Data;

namespace IxroVio.Forms.WHouse
{
    public class ROListHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Value must be a boxed double or the cast throws; for example, 600 becomes 440 and
            // 100 becomes -60.
            return (double)value - 160;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
