/*
 * Stores a projected line segment with its stroke brush and inherited depth; each RenderElement
 * call builds a new WPF Line from the stored endpoints, so one projection can be rendered more
 * than once.
 */
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;

namespace FennoRa.Chart3D
{
    internal class LineProjection : Element3DProjection
    {
        double _x1, _y1, _x2, _y2;
        Brush _stroke;

        public LineProjection(double x1, double y1, double x2, double y2, double z, Brush stroke) : base(z)
        {
            _x1 = x1;
            _y1 = y1;
            _x2 = x2;
            _y2 = y2;
            _stroke = stroke;
        }

        public override UIElement RenderElement()
        {
            Line line = new Line();
            line.X1 = _x1;
            line.Y1 = _y1;
            line.X2 = _x2;
            line.Y2 = _y2;
            line.Stroke = _stroke;
            return line;
        }
    }
}
