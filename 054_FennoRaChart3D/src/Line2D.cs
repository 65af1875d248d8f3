using System.Windows;

namespace FennoRa.Chart3D
{
    /// <summary>
    /// A contour segment across a facet, projected on the screen; its ID tells which facet edges it
    /// joins, which the facet's band fill reads.
    /// </summary>
    internal class Line2D
    {
        public Point Point1 { get; set; }
        public Point Point2 { get; set; }
        public int ID { get; set; }
    }
}
