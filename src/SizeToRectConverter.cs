namespace App
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;

	/// <summary>
	/// Builds a rectangle of the bound size at a fixed origin.
	/// </summary>
	public sealed class SizeToRectConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// Expects at least two boxed doubles. Any other value, such as an unset binding, makes
			// this cast throw.
			double width = (double)values[Constants.cf2332df990d2895c17cbfab3e12a3c55(920)];
			double height = (double)values[Constants.cf2332df990d2895c17cbfab3e12a3c55(924)];
			// Only the size comes from the bindings, and the position is always the same constant.
			return new Rect(Constants.c267c565fd44ec3f7e16d787aa2df5730(928), Constants.c267c565fd44ec3f7e16d787aa2df5730(936), width, height);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			// One-way only, so ConvertBack always throws.
			throw SleeveHolder.cad48e2d1290b5e9d5feec09ef2620de1();
		}
	}
}
