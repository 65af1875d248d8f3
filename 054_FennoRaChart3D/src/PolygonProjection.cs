/*
 * Stores projected polygon points with stroke and fill brushes and a depth; each RenderElement
 * call builds a new WPF Polygon from those points with bevelled joins, as PathProjection does for
 * paths.
 */
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;

namespace FennoRa.Chart3D
{
    internal class PolygonProjection : Element3DProjection
    {
        private PointCollection _pts;
        private Brush _stroke;
        private Brush _fill;

        public PolygonProjection(PointCollection pts, Brush stroke, Brush fill, double z) : base(z)
        {
            _pts = pts;
            _stroke = stroke;
            _fill = fill;
        }

        public override UIElement RenderElement()
        {
            Polygon path = new Polygon();
            path.Points = _pts;
            path.Stroke = _stroke;
            path.Fill = _fill;
            path.StrokeLineJoin = PenLineJoin.Bevel;
            return path;
        }
    }
}
