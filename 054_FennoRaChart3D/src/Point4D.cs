using System.Windows.Media.Media3D;

namespace FennoRa.Chart3D
{
    /// <summary>
    /// A point of a surface: its place in data space (X, Y, Z) and the value (C) that colours it and
    /// that its contour levels follow; a plain value, as the chart's ranges copy and widen it.
    /// </summary>
    public struct Point4D
    {
        internal double _x;
        internal double _y;
        internal double _z;
        internal double _c;

        public Point4D(double x, double y, double z, double c)
        {
            _x = x;
            _y = y;
            _z = z;
            _c = c;
        }

        public double X { get { return _x; } set { _x = value; } }
        public double Y { get { return _y; } set { _y = value; } }
        public double Z { get { return _z; } set { _z = value; } }
        /// <summary>The contour value.</summary>
        public double C { get { return _c; } set { _c = value; } }

        /// <summary>The point's place, without its contour value.</summary>
        public static implicit operator Point3D(Point4D point)
        {
            return new Point3D(point._x, point._y, point._z);
        }
    }
}
