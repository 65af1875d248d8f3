/*
 * Geometry helpers for toolbar items with rounded borders: C1ToolbarStripItem checks IsEmpty on
 * the border's corner radius and, when any radius is set, clips its content presenter with the
 * path from ClipBorder.
 */
namespace FennoRa.Toolbar
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    internal static class Utils
    {
        /// <summary>
        /// Extension method; true only when all four radii are zero, so a single rounded corner
        /// makes the radius non-empty.
        /// </summary>
        public static bool IsEmpty(this CornerRadius cr)
        {
            return cr.BottomLeft == 0 && cr.BottomRight == 0 && cr.TopLeft == 0 && cr.TopRight == 0;
        }

        /// <summary>
        /// Traces a closed clockwise outline that starts on the left edge below the top-left
        /// corner. The left and top edges sit at 0, while the right and bottom edges are pulled in
        /// by the summed horizontal and vertical border thickness. Example: size 100×40, thickness
        /// 1, radius 4 gives (0,4), arc to (4,0), line to (94,0), arc to (98,4), line to (98,34),
        /// arc to (94,38), line to (4,38), arc to (0,34), then closing.
        /// </summary>
        public static Geometry ClipBorder(Size sz, Border bdr)
        {
            CornerRadius cornerRadius = bdr.CornerRadius;
            Thickness borderThickness = bdr.BorderThickness;
            PathGeometry geometry = new PathGeometry();
            PathFigure figure = new PathFigure();
 
            double topLeftRadius = cornerRadius.TopLeft;

            double x = 0;
            double y = 0;
            
            figure.StartPoint = new Point(x, topLeftRadius + y);

            // A zero radius adds no arc, leaving a square corner, since the next line starts from
            // the previous point.
            if (cornerRadius.TopLeft > 0)
            {
                figure.Segments.Add(new ArcSegment { Point = new Point(topLeftRadius + x, y), Size = new Size(topLeftRadius, topLeftRadius), SweepDirection = SweepDirection.Clockwise });            
            }

            double topRightRadius = cornerRadius.TopRight;
            double widthDeductor = borderThickness.Right + borderThickness.Left;
            double y2 = 0;
            figure.Segments.Add(new LineSegment { Point = new Point(sz.Width - topRightRadius - widthDeductor, y2) });

            if (cornerRadius.TopRight > 0)
            {
                figure.Segments.Add(new ArcSegment { Point = new Point(sz.Width - widthDeductor, topRightRadius + y2), Size = new Size(topRightRadius, topRightRadius), SweepDirection = SweepDirection.Clockwise });
            }

            double bottomRightRadius = cornerRadius.BottomRight;
            double widthDecuctor = borderThickness.Right + borderThickness.Left;
            double heightDeductor = borderThickness.Bottom + borderThickness.Top;
            figure.Segments.Add(new LineSegment { Point = new Point(sz.Width - widthDecuctor, sz.Height - bottomRightRadius - heightDeductor) });

            if (cornerRadius.BottomRight > 0)
            {
                figure.Segments.Add(new ArcSegment { Point = new Point(sz.Width - bottomRightRadius - widthDecuctor, sz.Height - heightDeductor), Size = new Size(bottomRightRadius, bottomRightRadius), SweepDirection = SweepDirection.Clockwise });
            }

            double bottomLeftRadius = cornerRadius.BottomLeft;
            double x3 = 0;
            double heightDecuctor = borderThickness.Bottom + borderThickness.Top;
            figure.Segments.Add(new LineSegment { Point = new Point(bottomLeftRadius - x3, sz.Height - heightDecuctor) });
            
            if (cornerRadius.BottomLeft > 0)
            {
                figure.Segments.Add(new ArcSegment { Point = new Point(x3, sz.Height - bottomLeftRadius - heightDecuctor), Size = new Size(bottomLeftRadius, bottomLeftRadius), SweepDirection = SweepDirection.Clockwise });
            }
            
            // Closing adds the final left-edge segment back to the start point.
            figure.IsClosed = true;
            geometry.Figures.Add(figure);
            
            return geometry;
        }
    }
}
