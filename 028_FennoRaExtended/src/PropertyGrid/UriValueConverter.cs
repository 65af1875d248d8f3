using System;
using System.Globalization;
using System.Windows.Data;

namespace FennoRa.Extended.PropertyGrid
{
    /// <summary>
    /// Converts between a <see cref="Uri"/> property and the text of <see cref="UriEditor"/>;
    /// the text is made absolute as the property box does for its defaults. Empty text is null.
    /// </summary>
    internal class UriValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var uri = value as Uri;
            return uri == null ? string.Empty : uri.OriginalString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            return string.IsNullOrEmpty(text) ? null : Extensions.GetAbsoluteUri(text);
        }
    }
}
