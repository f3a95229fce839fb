/*
 * Binding converter that subtracts 150 from a double, so a bound height of 600 gives 450. The
 * value must be a boxed double or the cast throws, and converting back always throws
 * NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace IxroVio.Forms.CaseControls.MiniForms {
	public class CustomWinHeightConverter: IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (double)value - 150;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
