/*
 * Holds the drawing state used while rendering PDF content and resolves link annotations into
 * navigation targets. GraphicsState gathers path points, with NaN entries separating sub-paths,
 * and turns them into WPF-style geometry either by parsing generated path markup or by building a
 * PathGeometry directly. Clipping nests a new child Canvas under the current one and draws into it
 * from then on, so a state saved before the clip still points at the outer canvas.
 * NavigateLinkEventArgs reads an annotation's /A action or /Dest entry to find a URI, a target
 * page index and a vertical offset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using C1.C1Zip;

namespace C1.Phone.PdfViewer
{
    /// <summary>
    /// Represents the current fill/stroke parameters in effect while drawing PDF content.
    /// </summary>
    /// <remarks>
    /// It is cloned so it can be saved and restored.
    /// </remarks>
    internal class GraphicsState
    {
        public SolidColorBrush Fill = PdfPageElement._brBlack;
        public SolidColorBrush Stroke = PdfPageElement._brBlack;

        public double StrokeThickness = 1;
        public ColorSpace FillColorSpace { get; set; }
        public ColorSpace StrokeColorSpace { get; set; }

        public PenLineCap StrokeLineCap;
        public PenLineJoin StrokeLineJoin = PenLineJoin.Bevel;
        public double StrokeMiterLimit = 10;
        /// <summary>
        /// MemberwiseClone in Clone copies only this reference, so a clone and its original share
        /// one DoubleCollection, unlike Path.
        /// </summary>
        public DoubleCollection StrokeDashArray = new DoubleCollection();
        public double StrokeDashOffset { get; set; }

        /// <summary>
        /// The container that drawing goes into; SetClippingPath replaces it with a clipped child,
        /// and restoring a saved clone brings back the outer canvas.
        /// </summary>
        public Canvas Canvas;
        public Matrix Matrix;

        // Current path.
        // Separate sub-path are separated by NaN's.
        public List<Point> Path = new List<Point>();

        /// <summary>
        /// Clone this state so it can be stored and restored (i.e. "q" and "Q" commands).
        /// </summary>
        public GraphicsState Clone()
        {
            GraphicsState gs = (GraphicsState)MemberwiseClone();
            // The point list is copied so that building a path after saving does not change the
            // saved state's path.
            gs.Path = new List<Point>(Path);
            return gs;
        }
        public void SetClippingPath(FillRule rule)
        {
            var geom = BuildGeometryProgrammatically(rule);
            // The clip uses the current Matrix, so it lines up with shapes drawn under the same
            // transform.
            geom.Transform = new MatrixTransform() { Matrix = Matrix };
            var clipChild = new Canvas();
            clipChild.Clip = geom;
            Canvas.Children.Add(clipChild);
            Canvas = clipChild;     // future drawing is clipped
        }
        public System.Windows.Shapes.Path BuildXamlPath(FillRule rule)
        {
            var sb = new StringBuilder("<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Data='");
            // In path markup "F1" selects the nonzero fill rule; without it the markup's default,
            // even-odd, applies.
            if (rule == FillRule.Nonzero)
            {
                sb.Append("F1 ");
            }

            bool moveTo = true;
            foreach (var pt in Path)
            {
                // A NaN X ends the sub-path, so the next real point starts with M instead of L.
                if (Double.IsNaN(pt.X))
                {
                    moveTo = true;
                    continue;
                }

                if (moveTo)
                {
                    moveTo = false; // for next point in a continuing line
                    sb.Append('M');
                }
                else
                {
                    sb.Append('L');
                }

                // Invariant culture keeps '.' as the decimal mark, so 1.5 is never written as
                // "1,5", which the markup would read as two numbers.
                sb.Append(((float)pt.X).ToString(System.Globalization.CultureInfo.InvariantCulture));
                sb.Append(',');
                sb.Append(((float)pt.Y).ToString(System.Globalization.CultureInfo.InvariantCulture));
                sb.Append(' ');
            }

            sb.Append("' />");
            return PlatformIndependent.C1LoadXaml<System.Windows.Shapes.Path>(sb.ToString());
        }
        public Geometry BuildGeometryProgrammatically(FillRule rule)
        {
            var geom = new PathGeometry();

            geom.FillRule = rule;
            bool moveTo = true;
            var figures = geom.Figures;
            PathFigure figure = null;
            PolyLineSegment seg = null;
            for (int i = 0; i < Path.Count; i++)
            {
                var pt = Path[i];
                if (Double.IsNaN(pt.X))
                {
                    moveTo = true;
                    continue;
                }

                if (moveTo) // first point in line (i.e. sub-path)
                {
                    moveTo = false; // for next point in a continuing line

                    figure = new PathFigure(); // a new figure for each sub-path
                    // The start point is cast to int, so (10.7, 3.2) becomes (10, 3), while later
                    // points keep their fractions.
                    figure.StartPoint = new Point((int)pt.X, (int)pt.Y);

                    figures.Add(figure);
                    seg = new PolyLineSegment();
                    figure.Segments.Add(seg);
                    continue;
                }
                else
                {   // same figure, so keep using PolyLine
                    // seg was set when this sub-path started, so it is never null here.
                    seg.Points.Add(pt);
                    continue;
                }
            }
            return geom;
        }
        /// <summary>
        /// Gives the bounding box of the real points; for (0,0), NaN, (4,2) it is Rect(0,0,4,2). If
        /// no real points exist, Min throws InvalidOperationException.
        /// </summary>
        internal Geometry BuildRectangleGeometryProgrammatically()
        {
            // bounding rectangle of the path points
            double minX = Path.Where(p => !Double.IsNaN(p.X)).Min(p => p.X);
            double minY = Path.Where(p => !Double.IsNaN(p.Y)).Min(p => p.Y);

            double maxX = Path.Where(p => !Double.IsNaN(p.X)).Max(p => p.X);
            double maxY = Path.Where(p => !Double.IsNaN(p.Y)).Max(p => p.Y);

            var geom = new RectangleGeometry();
            geom.Rect = new Rect(minX, minY, maxX - minX, maxY - minY);
            return geom;
        }

        public void ApplyTransforms(UIElement e)
        {
            var t = e.RenderTransform as MatrixTransform;
            // An identity matrix leaves the element's transform untouched. Otherwise the state
            // matrix is combined with any existing MatrixTransform, and a transform of another
            // type is replaced.
            if (!Matrix.IsIdentity)
            {
                var m = t == null ? new Matrix() : t.Matrix;
                m = Util.AppendMatrix(m, Matrix);
                e.RenderTransform = new MatrixTransform() { Matrix = m };
            }
        }
    }

    internal class NavigateLinkEventArgs : EventArgs
    {
        internal NavigateLinkEventArgs(Dictionary<string, object> annot, List<PdfPage> pages)
        {
            // -1 means no matching page was found.
            PageIndex = -1;
            Dictionary<string, object> dict = null;

            object obja;
            // /A can hold an inline dictionary or an indirect PdfObject, and both are handled.
            annot.TryGetValue("/A", out obja);
            if (obja != null)
            {
                if (obja is Dictionary<string, object>)
                {
                    dict = obja as Dictionary<string, object>;
                }
                else if (obja is PdfObject)
                {
                    dict = ((PdfObject)obja).Dictionary;
                }

                if (dict != null)
                {
                    object obj;
                    if (dict.TryGetValue("/URI", out obj) && obj is byte[])
                    {
                        // The URI bytes are decoded and then unquoted.
                        Uri = PdfParser.UnquoteString(PdfEncoding.GetString((byte[])obj));
                    }
                    if (dict.TryGetValue("/D", out obj) && obj is List<object>)
                    {
                        SetDestination(annot, (List<object>)obj, pages);
                    }
                }
            }

            object objd;
            // /Dest is read after /A, so when both name a page, /Dest's page index wins.
            annot.TryGetValue("/Dest", out objd);
            if (objd != null) 
            {
                // A destination that is not a list turns into null here, and SetDestination
                // ignores it.
                SetDestination(annot, objd as List<object>, pages);
            }
        }

        /// <summary>
        /// Finds the page whose PdfObject equals dest[0]. dest[3] is the top coordinate of an
        /// explicit destination such as [page /XYZ left top zoom].
        /// </summary>
        private void SetDestination(Dictionary<string, object> annot, List<object> dest, List<PdfPage> pages)
        {
            if (dest != null && dest.Count > 0)
            {
                var po = dest[0] as PdfObject;

                for (int i = 0; i < pages.Count; i++)
                {
                    if (pages[i].PdfObject.Equals(po))
                    {
                        PageIndex = i;
                        double top = 0.0;
                        if (dest.Count > 3 && dest[3] != null)
                        {
                            Double.TryParse(dest[3].ToString(), out top);
                        }
                        // A missing, unparsable or zero top leaves TopOffset unchanged.
                        if (top == 0.0)
                        {
                            break;
                        }
                        // PDF y counts up from the bottom, so height minus top gives the distance
                        // from the page top. For example, height 792 and top 700 give 92, which is
                        // then scaled by DPI.
                        TopOffset = (pages[i].PageRectangle.Height - top) * PlatformIndependent.DPI;
                        break;
                    }
                }
            }
        }

        public string Uri { get; set; }
        public int PageIndex { get; set; }
        public double TopOffset { get; set; }
    }
}
