using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace C1.Phone.Gauge.Primitives
{
    /// <summary>
    /// An ellipse that the gauges' templates draw their faces with: it fills the space it is given
    /// (a unit circle stretched to the element's size), inside its outline.
    /// </summary>
    public class C1Ellipse : Shape
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1Ellipse"/> class.
        /// </summary>
        public C1Ellipse()
        {
            Stretch = Stretch.Fill;
        }

        /// <summary>
        /// Gets the geometry of the ellipse, before it is stretched to the element's size.
        /// </summary>
        protected override Geometry DefiningGeometry
        {
            get { return new EllipseGeometry(new Rect(0, 0, 1, 1)); }
        }
    }
}
