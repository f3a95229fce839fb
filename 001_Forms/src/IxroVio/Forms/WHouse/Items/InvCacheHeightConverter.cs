/*
 * A binding converter that returns the incoming double minus 70, so 500 becomes 430; converting
 * back is not supported.
 */
namespace IxroVio.Forms.WHouse.Items;

using System;
using System.Globalization;
using System.Windows.Data;

public class InvCacheHeightConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return (double)value - 70;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
