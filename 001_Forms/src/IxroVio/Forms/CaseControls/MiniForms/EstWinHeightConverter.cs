/*
 * One-way value converter that returns the bound double minus 100, e.g. 600 becomes 500; the value
 * must be a boxed double or the cast throws, and converting back throws NotSupportedException.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    public class EstWinHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (double)value - 100;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
