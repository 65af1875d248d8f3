using System;
using System.Globalization;
using System.Windows.Markup;
using System.ComponentModel;

namespace C1.Phone.RichTextBox.Documents
{
    /// <summary>
    /// Convert the <see cref="C1TableColumn"/> <see cref="C1Length"/>.
    /// </summary>
    public class C1LengthConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object of one type to the <see cref="C1Length"/> type of this converter.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceType">A <see cref="Type"/> that represents the type you want to convert from.</param>
        /// <returns><c>true</c> if this converter can perform the conversion; otherwise, <c>false</c>.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // sourceType is the receiver of IsAssignableFrom, so object also passes, because a
            // string is assignable to object.
            return (sourceType.IsAssignableFrom(typeof(string)) || sourceType.IsAssignableFrom(typeof(C1Length)));
        }

        /// <summary>
        /// Returns whether this converter can convert an object of the <see cref="C1Length"/> 
        ///    type of the converter to another type.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="destinationType">A <see cref="Type"/> that represents the type you want to convert from.</param>
        /// <returns><c>true</c> if this converter can perform the conversion; otherwise, <c>false</c>.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // The same check direction as ConvertTo: string itself or any base of it, such
            // as object, passes.
            return (destinationType.IsAssignableFrom(typeof(string)));
        }

        /// <summary>
        ///     Converts the given value to the type of this converter. 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="value">The <see cref="object"/> to convert.</param>
        /// <param name="culture">The <see cref="System.Globalization.CultureInfo"/> to use as the current culture.</param>
        /// <returns>An <see cref="object"/> that represents the converted value.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value != null)
            {
                // The value is read through ToString, so a C1Length is parsed again from its text
                // form.
                var text = value.ToString().Trim();

                double d;

                // A trailing % makes a percent length, e.g. "25%" gives 25 percent. TryParse gets
                // the given culture, which decides the decimal separator.
                if (text.EndsWith("%"))
                    if (double.TryParse(text.TrimEnd('%'), NumberStyles.Float | NumberStyles.AllowThousands, culture, out d))
                        return new C1Length(d, C1LengthUnitType.Percent);

                // A plain number such as "120" becomes a length with the default unit. A text like
                // "abc%" also fails here and falls through.
                if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, culture, out d))
                    return new C1Length(d);
            }

            // Null, empty or unparseable input yields Auto rather than an exception.
            return C1Length.Auto;
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">The <see cref="System.Windows.Markup.IValueSerializerContext"/> object.</param>
        /// <param name="culture">The <see cref="System.Globalization.CultureInfo"/> to use as the current culture.</param>
        /// <param name="value">The <see cref="object"/> to convert.</param>
        /// <param name="destinationType">A <see cref="Type"/> that represents the type you want to convert from.</param>
        /// <returns>An <see cref="object"/> that represents the converted value.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only string, or a base type such as object, is handled as the destination, and the
            // result is the value's ToString. Any other target, or a null value, gives null.
            if (value != null && destinationType.IsAssignableFrom(typeof(string)))
            {
                return value.ToString();
            }

            return null;
        }
    }
}
