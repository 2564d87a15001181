/*
 * Builds a Rect from a width and a height supplied by a multi-binding, with its origin fixed by
 * constants; converting back is not supported.
 */
namespace App
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;

	public sealed class SizeToRectConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// Both entries must be boxed doubles, since any other type throws when unboxed.
			double width = (double)values[Constants.GetInt32(920)];
			double height = (double)values[Constants.GetInt32(924)];
			return new Rect(Constants.GetDouble(928), Constants.GetDouble(936), width, height);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
