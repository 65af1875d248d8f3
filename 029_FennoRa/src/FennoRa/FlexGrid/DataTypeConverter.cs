using System;
using System.ComponentModel;
using System.Globalization;

namespace FennoRa.FlexGrid
{
    /// <summary>
    /// Converts <see cref="Column.DataType"/> objects from and to strings.
    /// </summary>
    public class DataTypeConverter : TypeConverter
    {
        /// <summary>
        /// Overrides the <see cref="TypeConverter.CanConvertFrom(ITypeDescriptorContext, Type)"/> method.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        /// <summary>
        /// Overrides the <see cref="TypeConverter.ConvertFrom(ITypeDescriptorContext, CultureInfo, object)"/> method.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A non-string value throws on this cast. CanConvertFrom accepts only strings.
            var s = (string)value;
            // The name is first tried as given, case-insensitively. If that fails, a "System."
            // prefix is added, so "int32" or "datetime" resolve but C# aliases like "int" do not.
            // Null is returned instead of throwing when neither is found.
            var t = Type.GetType(s, throwOnError: false, ignoreCase: true);
            if (t == null)
            {
                // create complete type name: "System.XXX", case-insensitive
                t = Type.GetType("System." + s, throwOnError: false, ignoreCase: true);
            }
            return t;
        }
    }
}
