using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace FennoRa.Extended.PropertyGrid
{
    /// <summary>
    /// Converts between a property value of the given type and the text of
    /// <see cref="StringEditor"/>, through the type's <see cref="TypeConverter"/>. Empty text
    /// stands for null.
    /// </summary>
    internal class StringValueConverter : IValueConverter
    {
        private readonly Type _type;

        public StringValueConverter(Type type)
        {
            _type = type;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Source -> Target: the value as text.
            if (value == null)
                return string.Empty;
            if (value is string)
                return value;
            return TypeDescriptor.GetConverter(value.GetType()).ConvertToString(null, culture, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Target -> Source: the text as a value of the property's type; text the type cannot
            // read throws, and the binding shows it as an error.
            var text = value as string;
            if (_type == typeof(string) || _type == typeof(object))
                return text;
            if (string.IsNullOrEmpty(text))
                return null;
            var converter = TypeDescriptor.GetConverter(_type);
            if (converter.CanConvertFrom(typeof(string)))
                return converter.ConvertFromString(null, culture, text);
            return System.Convert.ChangeType(text, _type, culture);
        }
    }
}
