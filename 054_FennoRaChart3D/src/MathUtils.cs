using System;

namespace FennoRa.Chart3D
{
    internal static class MathUtils
    {
        /// <summary>
        /// Extension method; 180 degrees gives PI radians.
        /// </summary>
        public static double ToRadians(this double angle)
        {
            return angle * toRad;
        }

        /// <summary>
        /// Extension method; PI radians gives 180 degrees.
        /// </summary>
        public static double ToDegrees(this double angle)
        {
            return angle * toDeg;
        }

        /// <summary>
        /// Extension method; the projected point on the screen (its X and Y).
        /// </summary>
        public static System.Windows.Point To2D(this System.Windows.Media.Media3D.Point3D point)
        {
            return new System.Windows.Point(point.X, point.Y);
        }

        /// <summary>
        /// Extension method; true when a coordinate is not a number (a projection of an undefined value).
        /// </summary>
        public static bool IsNaN(this System.Windows.Media.Media3D.Point3D point)
        {
            return double.IsNaN(point.X) || double.IsNaN(point.Y) || double.IsNaN(point.Z);
        }

        private static double toRad = (System.Math.PI / 180);
        private static double toDeg = (180 / System.Math.PI);
    }
}
