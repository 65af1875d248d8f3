using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
	/// <summary>
	/// Provides a type converter to convert a <see cref="char"/> to and from common data types.
	/// </summary>
	public class CharConverter : TypeConverter
	{
		// Methods
		/// <summary>
		/// Returns whether this converter can convert an object of the given type to 
		/// the type of this converter, using the specified context.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// True for string, char and any type either can be assigned to, such as object.
			return sourceType.IsAssignableFrom(typeof(string)) || sourceType.IsAssignableFrom(typeof(char));
		}

		/// <summary>
		/// Returns whether this converter can convert the object to the specified type, using the specified context.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType.IsAssignableFrom(typeof(char));
		}

		/// <summary>
		/// Attempts to convert a specified object to a <see cref="char"/>.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value != null)
			{
				var str = value.ToString();
				if (str.Length > 0)
				{
					// Only the first character is kept, so "abc" yields 'a'.
					return str[0];
				}
			}
			// Null or empty input yields null rather than a char.
			return null;
		}

		/// <summary>
		/// Attempts to convert an <see cref="char"/> to the specified type.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// A value converts only to string or a type string assigns to. Every other target
			// yields null.
			if (value != null && destinationType.IsAssignableFrom(typeof(string)))
			{
				return value.ToString();
			}
			return null;
		}
	}
}
