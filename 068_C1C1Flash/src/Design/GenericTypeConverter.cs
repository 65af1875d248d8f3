/*
 * An expandable converter that refuses conversion from strings and displays an object as its short
 * type name in brackets.
 */
namespace C1.C1Flash.Design
{
	using System;
	using System.ComponentModel;
	using System.Globalization;

	internal class GenericTypeConverter : ExpandableObjectConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return false;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			string typeName;
			int lastDot;
			int length;
			if (destinationType == null)
			{
				throw new ArgumentNullException("destinationType");
			}
			if (destinationType.Equals(typeof(string)) && value != null)
			{
				typeName = value.GetType().ToString();
				if (typeName != null)
				{
					lastDot = typeName.LastIndexOf('.');
					// A type name with no dot is returned as it is, without brackets.
					if (lastDot == -1)
					{
						return typeName;
					}
					length = typeName.Length - (lastDot + 1);
					// For example, "A.B.Widget" gives lastDot 3 and length 10-4 = 6, so the result
					// is "[Widget]".
					return "[".Insert("[".Length, typeName.Substring(lastDot + 1, length)) + "]";
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
