using System;
using System.ComponentModel;
using System.Globalization;

namespace FennoRa.DateTimeEditors
{
    /// <summary>
    /// Converts a date and time from and to text in the invariant culture, so that XAML attribute
    /// values read the same in every culture.
    /// </summary>
    public class DateTimeTypeConverter : TypeConverter
    {
        /// <summary>Text can be converted.</summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>Text can be produced.</summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        /// <summary>Reads a date and time written in the invariant culture.</summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
            if (s != null)
                return DateTime.Parse(s.Trim(), CultureInfo.InvariantCulture);
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>Writes a date and time in the invariant culture (the time only when it is not midnight).</summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is DateTime)
            {
                DateTime date = (DateTime)value;
                return date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
