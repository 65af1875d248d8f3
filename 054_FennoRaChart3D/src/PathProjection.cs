/*
 * Stores a projected path geometry with stroke and fill brushes and a depth; each RenderElement
 * call wraps that geometry in a new WPF Path.
 */
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;

namespace FennoRa.Chart3D
{
    internal class PathProjection : Element3DProjection
    {
        private PathGeometry _data;
        private Brush _stroke;
        private Brush _fill;

        public PathProjection(PathGeometry data, Brush stroke, Brush fill, double z) : base(z)
        {
            _data = data;
            _stroke = stroke;
            _fill = fill;
        }

        public override UIElement RenderElement()
        {
            Path path = new Path();
            path.Data = _data;
            path.Stroke = _stroke;
            path.Fill = _fill;
            // Bevelled joins keep acute triangle corners from producing the long spikes a mitred
            // join would.
            path.StrokeLineJoin = PenLineJoin.Bevel;
            return path;
        }
    }
}
