#if FENNORA
namespace FennoRa.Tile
#else
namespace C1.Phone.Tile
#endif
{
	using System;
	using System.Windows;
	using System.Windows.Data;
	using System.Globalization;

	/// <summary>
	/// Provides a binding converter that multiplies a numeric value by the converter parameter.
	/// </summary>
	public class MultiplyConverter : IValueConverter
	{
		#region IValueConverter Members

		/// <summary>
		/// Multiplies the value by the parameter.
		/// </summary>
		/// <param name="value">Numeric value to multiply</param>
		/// <param name="targetType">Binded target type</param>
		/// <param name="parameter">Binded target parameter. Parameter is parsed to the type of the value</param>
		/// <param name="culture">Culture information is ignored here</param>
		/// <returns>Multiplied value; the original value if it cannot be multiplied</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return GetConverted(value, parameter);
		}

		/// <summary>
		/// Not supported; always returns <see cref="DependencyProperty.UnsetValue"/>.
		/// </summary>
		/// <param name="value">Not used</param>
		/// <param name="targetType">Not used</param>
		/// <param name="parameter">Not used</param>
		/// <param name="culture">Not used</param>
		/// <returns>Not used</returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// The parameter string is parsed with the invariant culture into the same type as the
		/// value, so "1.5" is read with a dot on every culture; an integer value with a fractional
		/// parameter fails to parse and the value comes back unchanged.
		/// </summary>
		private static object GetConverted(object val, object parameter)
		{
			if (val == null)
			{
				return null;
			}
			try
			{
				if (val is float)
				{
					return (float)val * float.Parse(parameter.ToString(), CultureInfo.InvariantCulture);
				}
				else if (val is double)
				{
					// A NaN double yields the boxed int 0, not a double, so the target receives an
					// Int32 zero.
					if (double.IsNaN((double)val))
					{
						return 0;
					}
					else
					{
					return (double)val * double.Parse(parameter.ToString(), CultureInfo.InvariantCulture);
				}
				}
				else if (val is Int16)
				{
					// Int16 and UInt16 operands are promoted to int by C#, so the boxed result
					// here is an Int32, not the original type.
					return (Int16)val * Int16.Parse(parameter.ToString(), CultureInfo.InvariantCulture);
				}
				else if (val is Int32)
				{
					return (Int32)val * Int32.Parse(parameter.ToString(), CultureInfo.InvariantCulture);
				}
				else if (val is Int64)
				{
					return (Int64)val * Int64.Parse(parameter.ToString(), CultureInfo.InvariantCulture);
				}
				else if (val is UInt16)
				{
					return (UInt16)val * UInt16.Parse(parameter.ToString(), CultureInfo.InvariantCulture);
				}
				else if (val is UInt32)
				{
					return (UInt32)val * UInt32.Parse(parameter.ToString(), CultureInfo.InvariantCulture);
				}
				else if (val is decimal)
				{
					return (decimal)val * decimal.Parse(parameter.ToString(), CultureInfo.InvariantCulture);
				}
				// Types not listed, such as byte or UInt64, pass through unmultiplied.
				return val;
			}
			catch
			{
				// A null parameter, a parse failure or a checked overflow all end here and return
				// the input value untouched.
				return val;
			}
		}
		#endregion
	}
}
