using System.ComponentModel;
using System.Globalization;
#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// 字符串与对象之间的转换实现
    /// </summary>
    internal class StringToObjectConverter : StringTypeConverter
    {
        private bool _convertFromStringToString;

        /// <summary>
        /// 转换实例构造函数
        /// </summary>
        /// <param name="convertFromStringToString">从字符串转换时是否返回原文本</param>
        public StringToObjectConverter(bool convertFromStringToString)
        {
            // The flag is fixed for the lifetime of the converter, because nothing else assigns
            // it.
            this._convertFromStringToString = convertFromStringToString;
        }
        /// <summary>
        /// 根据设置返回原文本或空值
        /// </summary>
        public override object ConvertFromString(ITypeDescriptorContext context, CultureInfo culture, string text)
        {
            // When the flag is off, every input string converts to null, whatever its content.
            if(_convertFromStringToString==true)
            {
                return text;
            }
            return null;
        }
        /// <summary>
        /// 转换其他类型为字符类型
        /// </summary>
        public override string ConvertToString(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A null value yields an empty string rather than null, matching the empty string that
            // ConvertFrom substitutes for null.
            if (value != null)
            {
                return value.ToString();
            }
            return string.Empty;

        }
    }
}
