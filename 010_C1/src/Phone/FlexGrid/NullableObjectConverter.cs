#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
	using System;
	using System.ComponentModel;
	using System.Globalization;

	/// <summary>
	///	Represents a <see cref="Nullable{T}"/> type converter that allows for editing cells.
	/// </summary>
	public class NullableObjectConverter<T> : TypeConverter
	{
		/// <summary>
		/// Returns whether this converter can convert an object of the given type to the type of this converter.
		/// </summary>
		/// <param name="context">An object that provides a format context.</param>
		/// <param name="sourceType">A System.Type that represents the type from which you want to convert.</param>
		/// <returns>
		/// true if this object can perform the conversion; otherwise, false.
		/// </returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Only text is accepted, since ConvertFrom casts the value to string for enum and font
			// types.
			return sourceType == typeof(string);
		}

		/// <summary>
		/// Converts the given object to the type of this converter, using the specified context and culture information.
		/// </summary>
		/// <param name="context">An object that provides a format context.</param>
		/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
		/// <param name="value">The object to convert.</param>
		/// <returns>
		/// An object that represents the converted value.
		/// </returns>
		/// <exception cref="NotSupportedException">
		/// The conversion cannot be performed.
		/// </exception>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// A cleared cell stores an empty value.
			if (value == null || (value is string && ((string)value).Length == 0))
				return null;
			// Enum names match case-insensitively, so "red" parses for a Red member; an unknown
			// name throws rather than falling through to ChangeType.
			if (typeof(T).IsEnum)
				return Enum.Parse(typeof(T), (string)value, true);
			else if (typeof(T) == typeof(System.Windows.FontWeight))
			{
				// FontWeight and FontStyle are structs with no parse method, so the text is
				// matched against the public static property names on FontWeights and FontStyles.
				foreach (var prop in typeof(System.Windows.FontWeights).GetProperties())
				{
					if (string.Equals(prop.Name, (string)value, StringComparison.OrdinalIgnoreCase))
					{
						// The properties are static, so no instance is passed.
						return prop.GetValue(null, null);
					}
				}
			}
			else if (typeof(T) == typeof(System.Windows.FontStyle))
			{
				foreach (var prop in typeof(System.Windows.FontStyles).GetProperties())
				{
					if (string.Equals(prop.Name, (string)value, StringComparison.OrdinalIgnoreCase))
					{
						return prop.GetValue(null, null);
					}
				}
			}
			// Reached for other types and also when no font property name matched, so an unmatched
			// name ends up in ChangeType with the culture given.
			return Convert.ChangeType(value, typeof(T), culture);
		}
		/// <summary>
		/// Returns whether this converter can convert the object to the specified type, using the specified context.
		/// </summary>
		/// <param name="context">An object that provides a format context.</param>
		/// <param name="destinationType">A System.Type that represents the type to which you want to convert.</param>
		/// <returns>
		/// true if this converter can perform the conversion; otherwise, false.
		/// </returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return base.CanConvertTo(context, destinationType);
		}
		/// <summary>
		/// Converts the given value object to the specified type, using the specified context and culture information.
		/// </summary>
		/// <param name="context">An object that provides a format context.</param>
		/// <param name="culture">A <see cref="CultureInfo"/>. If null is passed, the current culture is assumed.</param>
		/// <param name="value">The object to convert.</param>
		/// <param name="destinationType">The <see cref="Type"/> to convert the value parameter to.</param>
		/// <returns>
		/// An object that represents the converted value.
		/// </returns>
		/// <exception cref="NotSupportedException">
		/// The conversion cannot be performed.
		/// </exception>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
