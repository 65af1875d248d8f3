using System.Windows.Media.Media3D;

namespace FennoRa.Chart3D
{
    /// <summary>
    /// The matrices of the chart's view, for points as rows (the first matrix of a product applies
    /// first): scale, translation, the rotation of the view, and the orthographic projection whose
    /// depth grows away from the viewer.
    /// </summary>
    internal static class Matrix3DHelper
    {
        public static Point3D Transform(Matrix3D matrix, Point3D point)
        {
            return matrix.Transform(point);
        }

        public static Matrix3D CreateScale(double x, double y, double z)
        {
            return new Matrix3D(x, 0, 0, 0, 0, y, 0, 0, 0, 0, z, 0, 0, 0, 0, 1);
        }

        public static Matrix3D CreateTranslation(double x, double y, double z)
        {
            return new Matrix3D(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, x, y, z, 1);
        }

        /// <summary>
        /// Turns the data about its Z axis by the azimuth, then about the X axis by the elevation
        /// (radians): at an elevation of π/2 the Z axis points up the screen (whose Y runs down) and
        /// the view looks along Y; beyond it the view looks down on the XY plane.
        /// </summary>
        public static Matrix3D CreateElevationAzimuth(double elevation, double azimuth)
        {
            double ca = System.Math.Cos(azimuth), sa = System.Math.Sin(azimuth);
            double ce = System.Math.Cos(elevation), se = System.Math.Sin(elevation);
            var rz = new Matrix3D(ca, sa, 0, 0, -sa, ca, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
            var rx = new Matrix3D(1, 0, 0, 0, 0, ce, se, 0, 0, -se, ce, 0, 0, 0, 0, 1);
            return rz * rx;
        }

        /// <summary>
        /// Maps a box of the given width and height about the origin onto [-1, 1] and the depths
        /// from <paramref name="zNear"/> to <paramref name="zFar"/> onto [0, 1].
        /// </summary>
        public static Matrix3D CreateOrthographic(double width, double height, double zNear, double zFar)
        {
            return new Matrix3D(2 / width, 0, 0, 0, 0, 2 / height, 0, 0, 0, 0, 1 / (zFar - zNear), 0, 0, 0, zNear / (zNear - zFar), 1);
        }
    }
}
