using System.Windows;
using System.Windows.Media.Media3D;

namespace FennoRa.Chart3D
{
    /// <summary>
    /// A face of the view's cube: its four corners in the cube's space and, once the view has
    /// projected it (<see cref="View3D.GetFarPlanes"/>), on the screen.
    /// </summary>
    internal class Plane
    {
        public Plane(PlaneType type, Point3D[] points)
        {
            Type = type;
            Points = points;
        }

        public PlaneType Type { get; private set; }
        public Point3D[] Points { get; private set; }
        public Point[] Points2D { get; set; }
    }
}
