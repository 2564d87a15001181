/*
 * Formats an int for display with a single resource format string; ConvertBack ignores its input
 * and returns a fixed number.
 */
namespace App
{
	using System;
	using System.Globalization;
	using System.Windows.Data;

	[ValueConversion(typeof(int), typeof(string))]
	public sealed class CompactNumberConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return string.Format(StringResources.Get(5273), (int)value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Constants.GetInt32(860);
		}
	}
}
