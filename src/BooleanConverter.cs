namespace App
{
	using System;
	using System.Globalization;
	using System.Windows.Data;

	/// <summary>
	/// Pass-through converter that lets a bool binding go through a converter slot unchanged.
	/// </summary>
	[ValueConversion(typeof(bool), typeof(bool))]
	public sealed class BooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only a bool target type is accepted, and any other target throws.
			if (InstanceHolder043.cad48e2d1290b5e9d5feec09ef2620de1(targetType, InstanceHolder02.cad48e2d1290b5e9d5feec09ef2620de1(typeof(bool).TypeHandle)))
			{
				throw Holder130.cad48e2d1290b5e9d5feec09ef2620de1(StringResources.cd82bf9dbb904a41108159e40a30b4fb1(5216));
			}

			// A value that is not a boxed bool throws InvalidCastException here.
			return (bool)value;
		}

		/// <summary>
		/// One-way only, so ConvertBack always throws.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw c8c4e91b8c657915bc56c33ba280f44d8.cad48e2d1290b5e9d5feec09ef2620de1();
		}
	}
}
