using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

#if FENNORA
namespace FennoRa.Gauge
#else
namespace C1.Phone.Gauge
#endif
{
    /// <summary>
    /// Helper class which creates various geometries.
    /// </summary>
    public static class GeometryHelper
    {
        /// <summary>
        /// Create ring geometry.
        /// </summary>
        /// <param name="center">The center of the ring.</param>
        /// <param name="radiusIn">Inner radius of the ring.</param>
        /// <param name="width">Width of the ring.</param>
        /// <returns>Ring geometry.</returns>
        public static Geometry CreateRing(Point center, double radiusIn, double width)
        {
            // EvenOdd leaves the area inside both circles unfilled, so the inner ellipse cuts the
            // hole; with width 0 the ring has no filled area.
            var ringGeometry = new GeometryGroup { FillRule = FillRule.EvenOdd };
            ringGeometry.Children.Add(new EllipseGeometry() { Center = center, RadiusX = radiusIn + width, RadiusY = radiusIn + width });
            ringGeometry.Children.Add(new EllipseGeometry() { Center = center, RadiusX = radiusIn, RadiusY = radiusIn });
            return ringGeometry;
        }

        /// <summary>
        /// Create trapezoid geometry.
        /// </summary>
        /// <param name="baseStart">Start point of base segment.</param>
        /// <param name="baseEnd">End point of base segment.</param>
        /// <param name="topStart">Start point of top segment.</param>
        /// <param name="topEnd">End point of top segment.</param>
        /// <returns>Trapezoid geometry.</returns>
        public static Geometry CreateTrapezoid(Point baseStart, Point baseEnd, Point topStart, Point topEnd)
        {
            var trapezoidGeometry = new PathGeometry();
            // IsClosed adds the fourth edge from topStart back to baseStart, so points go base,
            // then top in reverse.
            var path = new PathFigure { StartPoint = baseStart, IsFilled = true, IsClosed = true };
            path.Segments.Add(new LineSegment { Point = baseEnd });
            path.Segments.Add(new LineSegment { Point = topEnd });
            path.Segments.Add(new LineSegment { Point = topStart });
            trapezoidGeometry.Figures.Add(path);

            return trapezoidGeometry;
        }

        internal static Geometry CreatePartialRing(PointCollection innerPoints, PointCollection outerPoints)
        {
            // Fewer than three points cannot make even one cubic Bezier curve after the start
            // point.
            if (innerPoints.Count < 3)
            {
                throw new ArgumentOutOfRangeException("innerPoints", "innerPoints should have at least three elements.");
            }

            if (outerPoints.Count < 3)
            {
                throw new ArgumentOutOfRangeException("outerPoints", "outerPoints should have at least three elements.");
            }

            var ringPartGeometry = new PathFigure()
                {
                    IsClosed = true,
                    StartPoint = innerPoints[0],
                    IsFilled = true
                };
            // Straight edge from the inner edge's start to the outer edge's start; the outer
            // curves then begin where this line ends.
            ringPartGeometry.Segments.Add(new LineSegment() { Point = outerPoints[0] });
            foreach (var b in CreateBezierSegments(outerPoints, false))
            {
                ringPartGeometry.Segments.Add(b);
            }

            // Straight edge joining the outer edge's end to the inner edge's end, which is where
            // the reversed inner curves begin.
            ringPartGeometry.Segments.Add(new LineSegment() { Point = innerPoints[innerPoints.Count - 1] });
            foreach (var b in CreateBezierSegments(innerPoints, true))
            {
                ringPartGeometry.Segments.Add(b);
            }
            
            return ringPartGeometry.ToGeometry();
        }

        private static List<PathSegment> CreateBezierSegments(PointCollection points, bool reversed)
        {
            var list = new List<PathSegment>();

            if (reversed)
            {
                // Reversing lets the inner edge be traced from its last point back to its first,
                // so the outline runs out along the outer edge and back along the inner one
                // without crossing itself.
                return CreateBezierSegments(points.Reverse().ToPointCollection(), false);
            }

            // A PolyBezierSegment reads points in groups of three (two controls, one end), so 9
            // keeps each chunk whole; with 20 points the chunks are 9, 9 and 2, and the last
            // chunk's spare points form no full curve.
            if (points.Count > 9)
            {
                list.Add(new PolyBezierSegment() { Points = points.Take(9).ToPointCollection() });
                list.AddRange(CreateBezierSegments(points.Skip(9).ToPointCollection(), false));
            }
            else
            {
                list.Add(new PolyBezierSegment() { Points = points });
            }

            return list;
        }

        private static Geometry ToGeometry(this PathFigure figure)
        {
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            return geometry;
        }

        private static PointCollection ToPointCollection(this IEnumerable<Point> points)
        {
            var collection = new PointCollection();
            foreach (Point point in points)
            {
                collection.Add(point);
            }

            return collection;
        }
    }
}
