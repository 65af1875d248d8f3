using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FennoRa.Extended.PropertyGrid
{
    /// <summary>
    /// Converts between an <see cref="ImageSource"/> property and the address typed in
    /// <see cref="ImageSourceEditor"/>, as the property group does for several objects.
    /// </summary>
    internal class ImageSourceValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var bitmap = value as BitmapImage;
            if (bitmap != null)
                return bitmap.UriSource == null ? string.Empty : bitmap.UriSource.OriginalString;
            return value == null ? string.Empty : value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            return string.IsNullOrEmpty(text) ? null : new BitmapImage(Extensions.GetAbsoluteUri(text));
        }
    }
}
