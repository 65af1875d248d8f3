using System;
using System.ComponentModel;
using System.Linq;
using System.Globalization;
using System.Windows;

namespace FennoRa.RichTextBox.Documents
{
    /// <summary>
    /// 转换<see cref="C1Length"/>到一个表示该长度的文本形式。
    /// </summary>
    public class C1LengthConverter : TypeConverter
    {
        /// <summary>
        ///  返回一个值是否可以将指定的类型转化为另一种类型。
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> that provides a format context.
        /// </param>
        /// <param name="sourceType">
        /// A <see cref="Type"/> that represents the type you wish to convert from.
        /// </param>
        /// <returns>
        /// <c>true</c> if this converter can perform the conversion; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Checked with IsAssignableFrom, so a source type of object also counts as
            // convertible.
            return (sourceType.IsAssignableFrom(typeof(string)) || sourceType.IsAssignableFrom(typeof(C1Length)));
        }

        /// <summary>
        /// 返回一个值是否可以将指定的类型转化为另一种类型。
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> that provides a format context.
        /// </param>
        /// <param name="destinationType">
        /// A <see cref="Type"/> that represents the type you wish to convert to.
        /// </param>
        /// <returns>
        /// <c>true</c> if this converter can perform the conversion; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Only destination types that can hold a string count, as ConvertTo produces strings.
            return (destinationType.IsAssignableFrom(typeof(string)));
        }

        /// <summary>
        /// 转换一个文本包含数组类型到<see cref="C1Length"/>。
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> that provides a format context.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/> that specifies the culture to represent the number.
        /// </param>
        /// <param name="value">
        /// The <b>object</b> to convert.
        /// </param>
        /// <returns>
        /// An <see cref="C1Length"/> that represents the converted dimension.
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value != null)
            {
                // Any object is converted through its text, so a C1Length passed in round-trips
                // through ToString.
                string unitString = value.ToString().Trim();
                double unitValue;

                if (unitString.EndsWith("%"))
                {
                    // The percent sign is trimmed before parsing, so "25%" becomes a percent
                    // length of 25.
                    if (double.TryParse(unitString.TrimEnd('%'), NumberStyles.Float | NumberStyles.AllowThousands, culture, out unitValue))
                    {
                        return new C1Length(unitValue, C1LengthUnitType.Percent);
                    }
                }
                // Text that fails as a percent falls through to this check and then to Auto, so
                // "abc%" yields Auto.
                if (double.TryParse(unitString, NumberStyles.Float | NumberStyles.AllowThousands, culture, out unitValue))
                {
                    return new C1Length(unitValue);
                }
            }
            // Null, "Auto" and any text that cannot be parsed all become Auto.
            return C1Length.Auto;
        }

        /// <summary>
        /// 转换一个<see cref="C1Length"/> 到另一种类型。经常被转化为值为<see cref="String"/> 。
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> that provides a format context.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/> that specifies the culture to represent the number.
        /// </param>
        /// <param name="value">
        /// The <b>object</b> to convert.
        /// </param>
        /// <param name="destinationType">
        /// A <see cref="Type"/> that represents the type you wish to convert to.
        /// </param>
        /// <returns>
        /// 代表<see cref="Type"/> <c>destinationType</c>.
        /// </returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value != null && destinationType.IsAssignableFrom(typeof(string)))
            {
                // Uses C1Length.ToString, which gives for example "Auto", "12" or "50%".
                return value.ToString();
            }
            return null;
        }
    }
}
