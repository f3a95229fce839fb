/*
 * One-way WPF value converter that returns the bound double minus 100, so 600 becomes 500; the
 * input must be a boxed double, and converting back always throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    public class PexHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)value - 100;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
