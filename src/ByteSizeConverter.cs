namespace App
{
	using System;
	using System.Globalization;
	using System.Windows.Data;

	[ValueConversion(typeof(long), typeof(string))]
	public sealed class ByteSizeConverter : IValueConverter
	{
		/// <summary>
		/// Display unit names, indexed by the magnitude computed in FormatSize, so its length has
		/// to cover every magnitude a long can produce.
		/// </summary>
		static readonly string[] suffixes;

		/// <summary>
		/// Fills the suffix table once, before any conversion runs, so FormatSize never sees an
		/// unfilled slot.
		/// </summary>
		static ByteSizeConverter()
		{
			string[] names = new string[Constants.cf2332df990d2895c17cbfab3e12a3c55(820)];
			names[Constants.cf2332df990d2895c17cbfab3e12a3c55(824)] = StringResources.cd82bf9dbb904a41108159e40a30b4fb1(5173);
			names[Constants.cf2332df990d2895c17cbfab3e12a3c55(828)] = StringResources.cd82bf9dbb904a41108159e40a30b4fb1(5176);
			names[Constants.cf2332df990d2895c17cbfab3e12a3c55(832)] = StringResources.cd82bf9dbb904a41108159e40a30b4fb1(5181);
			names[Constants.cf2332df990d2895c17cbfab3e12a3c55(836)] = StringResources.cd82bf9dbb904a41108159e40a30b4fb1(5186);
			names[Constants.cf2332df990d2895c17cbfab3e12a3c55(840)] = StringResources.cd82bf9dbb904a41108159e40a30b4fb1(5191);
			names[Constants.cf2332df990d2895c17cbfab3e12a3c55(844)] = StringResources.cd82bf9dbb904a41108159e40a30b4fb1(5196);
			names[Constants.cf2332df990d2895c17cbfab3e12a3c55(848)] = StringResources.cd82bf9dbb904a41108159e40a30b4fb1(5201);
			names[Constants.cf2332df990d2895c17cbfab3e12a3c55(852)] = StringResources.cd82bf9dbb904a41108159e40a30b4fb1(5206);
			names[Constants.cf2332df990d2895c17cbfab3e12a3c55(856)] = StringResources.cd82bf9dbb904a41108159e40a30b4fb1(5211);
			suffixes = names;
		}

		/// <summary>
		/// The value is unboxed straight to long, so a boxed int or any other type throws
		/// InvalidCastException instead of being converted.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return FormatSize((long)value);
		}

		/// <summary>
		/// One-way converter: the display string is never parsed back, and the same constant is
		/// returned whatever the input.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Constants.cf2332df990d2895c17cbfab3e12a3c55(784);
		}

		static string FormatSize(long bytes)
		{
			// Negative sizes are formatted by recursing on the absolute value and adding a prefix,
			// so the unit logic below only handles non-negative input.
			if (bytes < Constants.cf2332df990d2895c17cbfab3e12a3c55(788))
			{
				return Holder127.cad48e2d1290b5e9d5feec09ef2620de1(StringResources.cd82bf9dbb904a41108159e40a30b4fb1(5121), FormatSize(-bytes));
			}

			// Zero gets its own fixed string and skips the magnitude calculation below.
			if (bytes == Constants.cf2332df990d2895c17cbfab3e12a3c55(792))
			{
				return StringResources.cd82bf9dbb904a41108159e40a30b4fb1(5124);
			}

			// Magnitude picks both the suffix index and the shift for the divisor, so it has to
			// stay within the bounds of the suffix table.
			int magnitude = (int)WindowHolder.cad48e2d1290b5e9d5feec09ef2620de1(bytes, Constants.c267c565fd44ec3f7e16d787aa2df5730(796));
			// The divisor is 1 shifted left by a multiple of the magnitude, and the division is
			// done in decimal so the scaled value keeps its fraction.
			decimal scaled = c0d3ffb427e86b03a39ddbbc3954f9420.cad48e2d1290b5e9d5feec09ef2620de1(cb216f3d41c89b553b50ae107b8455d16.cad48e2d1290b5e9d5feec09ef2620de1(bytes), cb216f3d41c89b553b50ae107b8455d16.cad48e2d1290b5e9d5feec09ef2620de1((long)Constants.cf2332df990d2895c17cbfab3e12a3c55(804) << (magnitude * Constants.cf2332df990d2895c17cbfab3e12a3c55(808) & Constants.cf2332df990d2895c17cbfab3e12a3c55(812))));

			// Magnitudes above the threshold use a different format string from the smaller units.
			if (magnitude > Constants.cf2332df990d2895c17cbfab3e12a3c55(816))
			{
				return c8c9b060e69bd13f60f9b023a9b21fcd9.cad48e2d1290b5e9d5feec09ef2620de1(StringResources.cd82bf9dbb904a41108159e40a30b4fb1(5131), (object)scaled, suffixes[magnitude]);
			}

			return c8c9b060e69bd13f60f9b023a9b21fcd9.cad48e2d1290b5e9d5feec09ef2620de1(StringResources.cd82bf9dbb904a41108159e40a30b4fb1(5152), (object)scaled, suffixes[magnitude]);
		}
	}
}
