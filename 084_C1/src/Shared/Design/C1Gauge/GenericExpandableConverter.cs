using System;
using System.ComponentModel;
using System.Globalization;
using C1.Win.C1Gauge;

namespace C1.Shared.Design.C1Gauge
{
	/// <summary>
	/// Provides a limited implementation of the <see cref="TypeConverter"/> that allows sub-properties of a 
	/// property to be displayed and edited from the property browser.
	/// </summary>
	internal class GenericExpandableConverter : ExpandableObjectConverter
	{
		/// <summary>
		/// Converts the specified value object to the specified destination type. 
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> object that provides 
		/// a format context that can be used to extract additional information about the environment from
		/// which  this converter is being invoked.</param>
		/// <param name="culture">A <see cref="CultureInfo"/>. that indicates the culture to use 
		/// when performing the conversion.</param>
		/// <param name="value">The object to convert.</param>
		/// <param name="destinationType">The type to convert the object to.</param>
		/// <returns>If successful, the converted representation of the input object; otherwise, an exception is thrown.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, 
			object value, Type destinationType)
		{
			if (destinationType == null)
			{
				throw new ArgumentNullException("destinationType");
			}
			// A null value skips this branch and falls through to the base conversion.
			if (destinationType.Equals(typeof(String)) && value != null)
			{
				// create string description from value
				string type = value.GetType().ToString();
				// Shows only the short type name: "C1.Win.C1Gauge.GaugeBrush" is shown as
				// "GaugeBrush". A name with no dot gives LastIndexOf -1, so the whole name is
				// kept.
				return type.Substring(type.LastIndexOf('.') + 1);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
