using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Globalization;

namespace FennoRa.Schedule
{
	/// <summary>
	/// Encapsulates the converter from <see cref="ObservableCollection{T}"/> of strings to <see cref="string"/> and vice versa.
	/// </summary>
	public class ObservableCollectionStringConverter : TypeConverter
	{
		/// <summary>
		/// Determines whether this converter can convert an object of the given type to the type of this converter.
		/// </summary>
		/// <param name="context">A <see cref="ITypeDescriptorContext"/> that represents the context to conduct the conversion.</param>
		/// <param name="sourceType">A <see cref="Type"/> that represents the type you want to convert from.</param>
		/// <returns><strong>true</strong> if this converter can perform the conversion; otherwise, <strong>false</strong>.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Beyond what the base supports, only string sources are accepted.
			if (typeof(string).IsAssignableFrom(sourceType))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Determines whether this converter can convert the object to the specified type.
		/// </summary>
		/// <param name="context">A <see cref="ITypeDescriptorContext"/> that represents the context to conduct the conversion.</param>
		/// <param name="destinationType">A <see cref="Type"/> that represents the type you want to convert to.</param>
		/// <returns><strong>true</strong> if this converter can perform the conversion; otherwise, <strong>false</strong>.</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (typeof(string).IsAssignableFrom(destinationType))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Converts the specified value to the type of this converter.
		/// </summary>
		/// <param name="context">A <see cref="ITypeDescriptorContext"/> that represents the context to conduct the conversion.</param>
		/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture</param>
		/// <param name="value">The <see cref="Object"/> to convert to the type of this converter.</param>
		/// <returns>An <see cref="object"/> that represents the converted value.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Splits on both ';' and ',' and trims each part. Example: "a, b;c" gives ["a", "b",
			// "c"]. Empty parts are kept, so "a,,b" has three entries and "" has one empty entry.
			var text = value as string;
			if (text != null)
			{
				var splitted = text.Split(new[] { ';', ',' });
				var result = new ObservableCollection<string>();
				foreach (var s in splitted)
				{
					result.Add(s.Trim());
				}
				return result;
			}
			// Non-string values go to the base converter.
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts the given value object to the specified type, using the specified context and culture information.
		/// </summary>
		/// <param name="context">A <see cref="ITypeDescriptorContext"/> that represents the context to conduct the conversion.</param>
		/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture</param>
		/// <param name="value">The <see cref="Object"/> to convert to the type of this converter.</param>
		/// <param name="destinationType">The <see cref="Type"/> to convert the value parameter to.</param>
		/// <returns>An <see cref="object"/> that represents the converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Joins with ';' only, so "a, b" comes back as "a;b". An entry that contains ';' or
			// ',' splits into several entries on the next ConvertFrom. A value that is not an
			// ObservableCollection<string> gives null here instead of going to the base.
			if (typeof(string).IsAssignableFrom(destinationType))
			{
				var ownerCollection = value as ObservableCollection<string>;
				if (ownerCollection == null)
				{
					return null;
				}
				var result = new StringBuilder();
				for (int i = 0; i < ownerCollection.Count; i++)
				{
					if (i != 0)
					{
						result.Append(';');
					}
					result.Append(ownerCollection[i]);
				}
				return result.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
