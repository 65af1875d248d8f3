using System;

using System.ComponentModel;

using System.Globalization;



namespace C1.C1Flash.Design

{

    /// <summary>

    /// GenericTypeConverter

    /// </summary>

	internal class GenericTypeConverter : ExpandableObjectConverter

	{

	    /// <summary>

	    /// Returns whether a value of the given source type can be converted; strings are not accepted.

	    /// </summary>

	    /// <param name="context">The <see cref="ITypeDescriptorContext" /> that provides a format context.</param>

	    /// <param name="sourceType">A <see cref="Type" /> that represents the type of source from which we are trying to convert from.</param>

	    /// <returns>

	    /// false for strings; otherwise the result of the base converter.

	    /// </returns>

		public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType)

		{

			// Strings are refused so the grid shows the bracketed name as read-only text; it
			// cannot be parsed back into an object.
			if (sourceType == typeof (string))

			{

				return false;

			}



		    return base.CanConvertFrom(context, sourceType);

		}

		
		/// <summary>

		/// Converts given value object to the destination type; strings show the short type name in brackets.

		/// </summary>

		/// <param name="context">The <see cref="ITypeDescriptorContext" /> that provides a format context.</param>

		/// <param name="culture">A <see cref="CultureInfo" />.</param>

		/// <param name="value">The <see cref="Object" /> to convert.</param>

		/// <param name="destinationType">The <see cref="Type" /> to convert the <paramref name="value" /> parameter to.</param>

		/// <returns>An <see cref="Object" /> that represents the converted value.</returns>

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)

		{

		    // This check comes before the value check, so a null destination throws even when the
		    // value is null.
		    if (destinationType == null)

		    {

		        throw new ArgumentNullException("destinationType");

		    }



		    if (destinationType.Equals(typeof (String)) && (value != null))

		    {

		        // The runtime type of the value is used, not the declared property type.
		        string typeName = value.GetType().ToString();

		        int n = typeName.LastIndexOf('.');



		        if (n != -1)

		        {

		            // For example, "C1.C1Flash.SlideDesigner.HBar" becomes "[HBar]".
		            return "[" + typeName.Substring(n + 1) + "]";

		        }



		        // A type name with no namespace is returned as is, without brackets.
		        return typeName;

		    }



		    return base.ConvertTo(context, culture, value, destinationType);

		}

	}

}
