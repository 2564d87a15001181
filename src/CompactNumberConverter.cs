namespace App
{
	using System;
	using System.Globalization;
	using System.Windows.Data;

	[ValueConversion(typeof(int), typeof(string))]
	public sealed class CompactNumberConverter : IValueConverter
	{
		/// <summary>
		/// The value is unboxed as int, so a long or any other boxed type throws
		/// InvalidCastException.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The int is formatted with a fixed format string from the resources.
			return InstanceHolder29.cad48e2d1290b5e9d5feec09ef2620de1((object)(int)value, StringResources.cd82bf9dbb904a41108159e40a30b4fb1(5273));
		}

		/// <summary>
		/// One-way only: returns a constant, never the parsed number.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Constants.cf2332df990d2895c17cbfab3e12a3c55(860);
		}
	}
}
