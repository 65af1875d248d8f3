using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

#if PHONE
namespace C1.Phone.Chart
#else
namespace FennoRa.Chart
#endif
{
    /// <summary>
    /// The shape that draws one value (a bar, a slice, a symbol) or one series (its lines) of a
    /// chart; the chart view gives it its geometry.
    /// </summary>
    public class PlotElement : Shape
    {
        /// <summary>
        /// Where a label stands relative to its point; set on the root of a point label template.
        /// </summary>
        public static readonly DependencyProperty LabelAlignmentProperty = DependencyProperty.RegisterAttached("LabelAlignment", typeof(LabelAlignment), typeof(PlotElement), new PropertyMetadata(LabelAlignment.Auto));

        /// <summary>
        /// How far a label is moved from where its alignment puts it.
        /// </summary>
        public static readonly DependencyProperty LabelOffsetProperty = DependencyProperty.RegisterAttached("LabelOffset", typeof(Point), typeof(PlotElement), new PropertyMetadata(new Point()));

        private Geometry _geometry = Geometry.Empty;

        public static LabelAlignment GetLabelAlignment(DependencyObject obj) { return (LabelAlignment)obj.GetValue(LabelAlignmentProperty); }
        public static void SetLabelAlignment(DependencyObject obj, LabelAlignment value) { obj.SetValue(LabelAlignmentProperty, value); }
        public static Point GetLabelOffset(DependencyObject obj) { return (Point)obj.GetValue(LabelOffsetProperty); }
        public static void SetLabelOffset(DependencyObject obj, Point value) { obj.SetValue(LabelOffsetProperty, value); }

        /// <summary>The point that the element shows, or null for a whole series.</summary>
        public DataPoint DataPoint { get; internal set; }

        internal Geometry Geometry
        {
            get { return _geometry; }
            set { _geometry = value ?? Geometry.Empty; InvalidateVisual(); }
        }

        protected override Geometry DefiningGeometry
        {
            get { return _geometry; }
        }
    }

    /// <summary>A bar or column.</summary>
    public class Bar : PlotElement { }

    /// <summary>The lines that join the points of a series (and, for an area chart, the area under them).</summary>
    public class Lines : PlotElement { }

    /// <summary>A slice of a pie.</summary>
    public class Pie : PlotElement { }

    /// <summary>A high-low-open-close mark.</summary>
    public class HLOC : PlotElement { }

    /// <summary>A high-low bar.</summary>
    public class HLBar : PlotElement { }

    /// <summary>The symbol of a data point: a round dot unless a kind of symbol draws otherwise.</summary>
    public class Symbol : PlotElement
    {
        /// <summary>The symbol's outline around a centre, for a symbol of the given size.</summary>
        internal virtual Geometry CreateGeometry(Point center, double size)
        {
            return new EllipseGeometry(center, size / 2, size / 2);
        }

        /// <summary>A regular polygon (or a star, with every other vertex drawn in) around the centre.</summary>
        internal static Geometry Polygon(Point center, double radius, int vertices, double innerRadius)
        {
            var figure = new PathFigure { IsClosed = true, IsFilled = true };
            int count = innerRadius > 0 ? vertices * 2 : vertices;
            for (int i = 0; i < count; i++)
            {
                double r = innerRadius > 0 && i % 2 == 1 ? innerRadius : radius;
                double a = -Math.PI / 2 + 2 * Math.PI * i / count;
                var p = new Point(center.X + r * Math.Cos(a), center.Y + r * Math.Sin(a));
                if (i == 0)
                    figure.StartPoint = p;
                else
                    figure.Segments.Add(new LineSegment(p, true));
            }
            return new PathGeometry(new[] { figure });
        }
    }

    /// <summary>A square symbol.</summary>
    public class BoxSymbol : Symbol
    {
        internal override Geometry CreateGeometry(Point center, double size)
        {
            return new RectangleGeometry(new Rect(center.X - size / 2, center.Y - size / 2, size, size));
        }
    }

    /// <summary>A round symbol.</summary>
    public class DotSymbol : Symbol { }

    /// <summary>A triangle symbol.</summary>
    public class RPolygon : Symbol
    {
        internal override Geometry CreateGeometry(Point center, double size)
        {
            return Polygon(center, size / 2, 3, 0);
        }
    }

    /// <summary>A five-pointed star symbol.</summary>
    public class Star : Symbol
    {
        internal override Geometry CreateGeometry(Point center, double size)
        {
            return Polygon(center, size / 2, 5, size / 5);
        }
    }
}
