/*
 * Turns a LinearGradientBrush into a solid brush of one of its stop colors; other brushes pass
 * through and non-brushes become null.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Data;

namespace FennoRa.Extended
{
    public class ReflectionBackgroundConverter : IValueConverter
    {
        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var brush = value as LinearGradientBrush;
            if (brush != null && brush.GradientStops.Count > 0)
            {
                var gsCollection = brush.GradientStops;
                // Stops are ranked by Offset times the vertical span: with StartPoint.Y 0 and
                // EndPoint.Y 1, stops at offsets 0 and 1 yield the color at offset 1.
                return new SolidColorBrush(gsCollection.OrderByDescending(g => g.Offset * (brush.EndPoint.Y - brush.StartPoint.Y)).First().Color);
            }
            return value as Brush;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
}
