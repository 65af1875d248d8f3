/*
 * Path markup strings are parsed with Geometry.Parse and made into a PathGeometry. A PathGeometry
 * is written back as the markup of its figures. Every other source or destination type is left to
 * the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;

namespace FennoRa.Carousel
{
    /// <summary>
    /// Converts path markup (as in "M0,0 L400,300") to a <see cref="PathGeometry"/> and back, so the
    /// carousel's path can be given as a string in XAML.
    /// </summary>
    public class PathGeometryConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var markup = value as string;
            // Geometry.Parse can give a geometry of another kind, so CreateFromGeometry turns it
            // into a PathGeometry whose figures can be walked and written back.
            return markup != null ? PathGeometry.CreateFromGeometry(Geometry.Parse(markup)) : base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var geometry = value as PathGeometry;
            if (destinationType == typeof(string) && geometry != null)
            {
                // The invariant culture writes numbers with a dot, so the text is the same
                // whatever the current culture is.
                return geometry.Figures.ToString(CultureInfo.InvariantCulture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
