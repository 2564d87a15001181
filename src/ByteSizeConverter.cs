/*
 * Formats a long byte count as text for a WPF binding. A suffix table is filled once from string
 * resources, and FormatSize divides the count by a power of two chosen from its logarithm, then
 * pairs the result with the matching suffix.
 */
namespace App
{
	using System;
	using System.Globalization;
	using System.Windows.Data;

	[ValueConversion(typeof(long), typeof(string))]
	public sealed class ByteSizeConverter : IValueConverter
	{
		static readonly string[] suffixes;

		static ByteSizeConverter()
		{
			string[] names = new string[Constants.GetInt32(820)];
			names[Constants.GetInt32(824)] = StringResources.Get(5173);
			names[Constants.GetInt32(828)] = StringResources.Get(5176);
			names[Constants.GetInt32(832)] = StringResources.Get(5181);
			names[Constants.GetInt32(836)] = StringResources.Get(5186);
			names[Constants.GetInt32(840)] = StringResources.Get(5191);
			names[Constants.GetInt32(844)] = StringResources.Get(5196);
			names[Constants.GetInt32(848)] = StringResources.Get(5201);
			names[Constants.GetInt32(852)] = StringResources.Get(5206);
			names[Constants.GetInt32(856)] = StringResources.Get(5211);
			suffixes = names;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return FormatSize((long)value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Constants.GetInt32(784);
		}

		static string FormatSize(long bytes)
		{
			// A negative count is formatted as its absolute value behind a resource prefix, by
			// recursing once on the negated value.
			if (bytes < Constants.GetInt32(788))
			{
				return StringResources.Get(5121) + FormatSize(-bytes);
			}

			if (bytes == Constants.GetInt32(792))
			{
				return StringResources.Get(5124);
			}

			// Truncating the logarithm toward zero gives the suffix index, and the same index sets
			// the shift of the divisor below, so the scaled number and its suffix come from one
			// magnitude.
			int magnitude = (int)Math.Log(bytes, Constants.GetDouble(796));
			decimal scaled = (decimal)bytes / ((long)Constants.GetInt32(804) << (magnitude * Constants.GetInt32(808) & Constants.GetInt32(812)));

			// The magnitude picks one of two format strings for the scaled value.
			if (magnitude > Constants.GetInt32(816))
			{
				return string.Format(StringResources.Get(5131), scaled, suffixes[magnitude]);
			}

			return string.Format(StringResources.Get(5152), scaled, suffixes[magnitude]);
		}
	}
}
