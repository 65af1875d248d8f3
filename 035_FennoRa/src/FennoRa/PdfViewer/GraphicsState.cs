/*
 * Keeps the current drawing state of a PDF content stream: brushes, stroke settings, color spaces,
 * the target Canvas, the transform Matrix and the path under construction. Path points are stored
 * as a flat list in which a point with NaN X starts a new subpath. The list becomes either XAML
 * path markup, a PathGeometry or a bounding RectangleGeometry. SetClippingPath nests a clipped
 * Canvas and makes it current, and ApplyTransforms folds Matrix into an element's render
 * transform.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FennoRa.PdfViewer;
using System.Windows.Shapes;

namespace FennoRa.PdfViewer
{
    /// <summary>
    /// Holds all graphics state changed by the content stream
    /// </summary>
    internal class GraphicsState
    {
        public SolidColorBrush Fill = PdfPageElement._brBlack;
        public SolidColorBrush Stroke = PdfPageElement._brBlack;
        public double StrokeThickness = 1;
        public PenLineJoin StrokeLineJoin = PenLineJoin.Bevel;
        public PenLineCap StrokeLineCap = PenLineCap.Flat;
        public double StrokeMiterLimit = 10;
        public DoubleCollection StrokeDashArray = new DoubleCollection();
        public ColorSpace FillColorSpace { get; set; } 
        public ColorSpace StrokeColorSpace { get; set; }
        public double StrokeDashOffset { get; set; }
        public Canvas Canvas;
        /// <summary>
        /// Current transformation, applied to clip geometry and, through ApplyTransforms, to drawn
        /// elements.
        /// </summary>
        public Matrix Matrix;
        /// <summary>
        /// Points of the path being built; a point with NaN X ends the current subpath.
        /// </summary>
        public List<Point> Path = new List<Point>();

        public GraphicsState Clone()
        {
            // MemberwiseClone is shallow, so Path gets its own copy so that points added later do
            // not reach the saved state; Canvas, brushes and StrokeDashArray stay shared.
            var result = (GraphicsState)MemberwiseClone();
            result.Path = new List<Point>(Path);
            return result;
        }

        public void SetClippingPath(FillRule rule)
        {
            var geometry = BuildGeometryProgrammatically(rule);
            // Clip geometry is in path coordinates, so it carries the current Matrix.
            geometry.Transform = new MatrixTransform() { Matrix = Matrix };
            var canvas = new Canvas();
            canvas.Clip = geometry;
            Canvas.Children.Add(canvas);
            // Later drawing goes into the clipped child; a state cloned before this call still
            // points at the outer canvas.
            Canvas = canvas;
        }

        public System.Windows.Shapes.Path BuildXamlPath(FillRule rule)
        {
            // build the geometry XAML string
            var sb = new StringBuilder("<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Data='");
            // "F1" selects the nonzero fill rule in path markup; without it the even-odd default
            // applies.
            if (rule == FillRule.Nonzero)
                sb.Append("F1 ");
            bool isStartSegment = true;
            foreach (var point in Path)
            {
                if (Double.IsNaN(point.X)) 
                    isStartSegment = true;
                else
                {
                    if (isStartSegment)
                    {
                        isStartSegment = false;
                        sb.Append('M');
                    }
                    else
                        sb.Append('L');
                    // Invariant culture keeps '.' as the decimal separator in any locale. For
                    // example, (0,0),(10,0),NaN,(5,5) gives "M0,0 L10,0 M5,5 ".
                    sb.Append(((float)point.X).ToString(CultureInfo.InvariantCulture));
                    sb.Append(',');
                    sb.Append(((float)point.Y).ToString(CultureInfo.InvariantCulture));
                    sb.Append(' ');
                }
            }
            sb.Append("' />");

            // return the path element from string
            return PlatformIndependent.C1LoadXaml<System.Windows.Shapes.Path>(sb.ToString());
        }

        public Geometry BuildGeometryProgrammatically(FillRule rule)
        {
            var pathGeometry = new PathGeometry() { FillRule = rule };

            bool isStartSegment = true;
            var figures = pathGeometry.Figures;
            PathFigure ctx = null;
            PolyLineSegment poly = null;
            for (int i = 0; i < Path.Count; i++)
            {
                Point point = Path[i];
                if (Double.IsNaN(point.X))
                    isStartSegment = true;
                else if (isStartSegment)
                {
                    // Each subpath becomes one figure whose first point is StartPoint and whose
                    // following points go into a single polyline segment.
                    isStartSegment = false;
                    ctx = new PathFigure();
                    ctx.StartPoint = point;
                    figures.Add(ctx);
                    poly = new PolyLineSegment();
                    ctx.Segments.Add(poly);
                }
                else
                    poly.Points.Add(point);
            }
            return pathGeometry;
        }

        internal Geometry BuildRectangleGeometryProgrammatically()
        {
            return new RectangleGeometry() { Rect = GetPointsRect(Path) };
        }

        internal Rect GetPointsRect(List<Point> points)
        {
            // NaN coordinates are skipped; if no point remains, Min throws
            // InvalidOperationException. For example, (1,2),(NaN,NaN),(4,0) gives Rect(1,0,3,2).
            var left = points.Where(p => !double.IsNaN(p.X)).Min(p => p.X);
            var top = points.Where(p => !double.IsNaN(p.Y)).Min(p => p.Y);
            var right = points.Where(p => !double.IsNaN(p.X)).Max(p => p.X);
            var bottom = points.Where(p => !double.IsNaN(p.Y)).Max(p => p.Y);
            return new Rect(left, top, right - left, bottom - top);
        }

    	public void ApplyTransforms(UIElement e, double? scale = null)
        {
            // care to work with existing transforms
            var mt = e.RenderTransform as MatrixTransform;
            // Starts from an existing MatrixTransform so earlier positioning is kept; any other
            // kind of render transform is replaced.
            var m = mt != null ? mt.Matrix : new Matrix();

            // apply the PDF transformations
            if (!Matrix.IsIdentity)
                m = Util.AppendMatrix(m, Matrix);

            if (scale != null)
            {
                // Horizontal scale is applied only when it differs from 1 by more than 3 percent,
                // e.g. 0.9 scales M11 by 0.9 but 1.02 does not.
                if (Math.Abs(1 - scale.Value) > 0.03)
                {
                    m.M11 *= (double)scale;
                }
                else if (Math.Abs(1 - scale.Value) <= 0.03 && e is TextBlock)
                {
                    var tb = e as TextBlock;
                    var width = tb.ActualWidth;
                    // A near-1 scale is still applied to very wide text blocks, 8000 units or
                    // more.
                    if (width >= 8000)
                    {
                        m.M11 *= (double)scale;
                    }
                }
            }

            e.RenderTransform = new MatrixTransform() { Matrix = m };
        }
    }
}
