/*
 * Converts a height to that height minus 130 for a WPF binding; converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace IxroVio.Forms.Controls.mForms
{
    public class NotPaidWinHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects a boxed double, e.g. 600.0 becomes 470.0.
            return (double)value - 130.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
