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

        private static double toRad = (System.Math.PI / 180);
        private static double toDeg = (180 / System.Math.PI);
    }
}
