using System;
using System.ComponentModel;
using System.Globalization;

namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Provides a type converter to convert System.Type objects to and from various other representations.
    /// This class extends the standard TypeConverter so it works with both Silverlight and WPF platforms.
    /// </summary>
    public class DataTypeConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="sourceType">A<see cref="Type"/> that represents the type you want to convert from.</param>
        /// <returns>True if this converter can perform the conversion, false otherwise.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only type names given as strings are accepted. Other source types cause the base
            // converter to be used.
            return sourceType == typeof(string);
        }

        /// <summary>
        /// Converts the given value to a <see cref="Type"/>.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="culture">The culture to use in the conversion.</param>
        /// <param name="value">A <see cref="String"/> with the name of a data type.</param>
        /// <returns>An instance of <see cref="Type"/> that corresponds to the string passed.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string name = (string) value;
            // The lookup is case-insensitive and does not throw. A short name such as "int32"
            // fails here and is retried with the System prefix.
            Type type = Type.GetType(name, false, true);
            if (type == null)
            {
                type = Type.GetType("System." + name, false, true);
            }
            // The result can be null when neither name resolves. A value that is not a string
            // throws on the cast.
            return type;
        }
    }
}
