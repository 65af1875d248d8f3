using System;
using System.Globalization;
using System.Windows;
using System.Windows.Browser;

namespace FennoRa.Extended
{
    /// <summary>
    /// Measures HTML content in the hosting page, for <see cref="C1HtmlHost"/>.
    /// </summary>
    internal static class DomUtil
    {
        /// <summary>
        /// Lays the element out at the given width (no width when it is infinite) and returns the
        /// size the page gives it; NaN where the page reports none.
        /// </summary>
        internal static Size Measure(HtmlElement element, double width)
        {
            string oldWidth = element.GetStyleAttribute("width");
            if (!double.IsInfinity(width) && !double.IsNaN(width))
            {
                element.SetStyleAttribute("width", width.ToString(CultureInfo.InvariantCulture) + "px");
            }
            var size = new Size(ToDouble(element.GetProperty("offsetWidth")), ToDouble(element.GetProperty("offsetHeight")));
            element.SetStyleAttribute("width", oldWidth ?? string.Empty);
            return size;
        }

        private static double ToDouble(object value)
        {
            double result;
            return value != null && double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out result) && result >= 0 ? result : double.NaN;
        }
    }
}
