/*
 * Passes a boxed bool through a WPF binding unchanged, refusing any target type but bool;
 * converting back is not supported.
 */
namespace App
{
	using System;
	using System.Globalization;
	using System.Windows.Data;

	[ValueConversion(typeof(bool), typeof(bool))]
	public sealed class BooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (targetType != typeof(bool))
			{
				throw new InvalidOperationException(StringResources.Get(5216));
			}

			// Unboxing requires value to be a boxed bool, so null or a value of another type
			// throws here.
			return (bool)value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
