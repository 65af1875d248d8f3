using System;
using System.ComponentModel;
using System.Globalization;
#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// 字符串与其他类型之间转换的抽象基类
    /// </summary>
    internal abstract class StringTypeConverter : TypeConverter
    {
        /// <summary>
        /// 检查是否可以从指定类型转换（仅支持字符串）
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // A null source type throws instead of returning false, so callers must pass a real
            // type.
            if (sourceType == null)
            {
                throw new ArgumentNullException("sourceType");
            }

            // Both checks name the same type, because string is the C# alias of System.String.
            // Only string sources are accepted.
            return (sourceType == typeof(System.String) || sourceType == typeof(string));
        }
        /// <summary>
        /// 检查是否可以转换至指定类型（仅支持字符串）
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Only string is accepted as a target. A null destination type returns false instead
            // of throwing.
            return (destinationType == typeof(System.String) || destinationType == typeof(System.String));
        }
        /// <summary>
        /// 文本转换重写，从字符转换至其他类型
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A null value reaches ConvertFromString as an empty string, so subclasses never
            // receive null through this path.
            return this.ConvertFromString(context, culture, ((value == null) ? string.Empty : value.ToString()));
        }
        /// <summary>
        /// 从其他类型至字符的类型转换
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if(destinationType !=typeof(System.String))
            {
                return new ArgumentNullException("Only supports string ");
            }

            return this.ConvertToString(context, culture, value);
        }
        /// <summary>
        /// 从字符转换至其他类型
        /// </summary>
        public abstract object ConvertFromString(ITypeDescriptorContext context, CultureInfo culture, string text);

        /// <summary>
        /// 从其他类型至字符转换
        /// </summary>
        public abstract string ConvertToString(ITypeDescriptorContext context, CultureInfo culture, object value);

    }
}
