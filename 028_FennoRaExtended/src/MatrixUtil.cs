using System;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Windows.Media;

#if PHONE
namespace C1.Phone.Extended
#else
namespace FennoRa.Extended
#endif
{
    internal static class MatrixUtil
    {
        /// <summary>
        /// Angles are in degrees. For example, 90 becomes π/2, giving cos 0 and sin 1.
        /// </summary>
        public static Matrix3D RotationX(double ang)
        {
            ang = (ang * Math.PI) / 180.0;
            double cos = System.Math.Cos(ang);
            double sin = System.Math.Sin(ang);
            return new Matrix3D(
                1, 0, 0, 0,
                0, cos, -sin, 0,
                0, sin, cos, 0,
                0, 0, 0, 1
            );
        }
        public static Matrix3D RotationY(double ang)
        {
            ang = (ang * Math.PI) / 180.0;
            double cos = System.Math.Cos(ang);
            double sin = System.Math.Sin(ang);
            return new Matrix3D(
                cos, 0, sin, 0,
                0, 1, 0, 0,
                -sin, 0, cos, 0,
                0, 0, 0, 1
            );
        }
        public static Matrix3D RotationZ(double ang)
        {
            ang = (ang * Math.PI) / 180.0;
            double cos = System.Math.Cos(ang);
            double sin = System.Math.Sin(ang);
            return new Matrix3D(
               cos, -sin, 0, 0,
               sin, cos, 0, 0,
               0, 0, 1, 0,
               0, 0, 0, 1
               );
        }

        public static Matrix3D Translation(double x, double y, double z)
        {
            // Translation sits in the bottom row, the row-vector convention used by Matrix3D.
            return new Matrix3D(
                1, 0, 0, 0,
                0, 1, 0, 0,
                0, 0, 1, 0,
                x, y, z, 1
            );
        }

        public static Matrix3D Scale(double x, double y, double z)
        {
            return new Matrix3D(
                x, 0, 0, 0,
                0, y, 0, 0,
                0, 0, z, 0,
                0, 0, 0, 1
            );
        }
        /// <summary>
        /// Reflects across the plane through the origin with normal (x, y, z). This holds only when
        /// the normal has unit length.
        /// </summary>
        public static Matrix3D Reflection(double x, double y, double z)
        {
            return new Matrix3D(
                1 - ((2 * x) * x), (-2 * x) * y, (-2 * x) * z, 0,
                (-2 * x) * y, 1 - ((2 * y) * y), (-2 * y) * z, 0,
                (-2 * x) * z, (-2 * y) * z, 1 - ((2 * z) * z), 0,
                0, 0, 0, 1
                );
        }
        /// <summary>
        /// fieldOfViewY is in radians, unlike the degree-based rotations above.
        /// </summary>
        public static Matrix3D PerspectiveFovRH(double fieldOfViewY,
                                        double aspectRatio,
                                        double zNearPlane, double zFarPlane)
        {
            double yscale = 1.0 / Math.Tan(fieldOfViewY / 2.0);
            double xscale = yscale / aspectRatio;
            double zProd = zNearPlane - zFarPlane;
            return new Matrix3D(
                    xscale, 0.0f, 0.0f, 0.0f,
                    0.0f, yscale, 0.0f, 0.0f,
                    0.0f, 0.0f, zFarPlane / zProd, -1.0f,
                    0.0f, 0.0f, zNearPlane * zFarPlane / zProd, 0.0f
                );
        }

        /// <summary>
        /// Moves the rotation center to the origin, rotates X then Y then Z, then moves back with
        /// the global offsets. Center X and Y are fractions of the size; center Z is absolute.
        /// </summary>
        public static Matrix3D ProjectionMatrix(PlaneProjection proj, Size size)
        {
            return
                Translation(proj.LocalOffsetX - proj.CenterOfRotationX * size.Width,
                                proj.LocalOffsetY - proj.CenterOfRotationY * size.Height,
                                proj.LocalOffsetZ - proj.CenterOfRotationZ) *
                    RotationX(proj.RotationX) *
                    RotationY(proj.RotationY) *
                    RotationZ(proj.RotationZ) *
                    Translation(proj.GlobalOffsetX + proj.CenterOfRotationX * size.Width,
                                proj.GlobalOffsetY + proj.CenterOfRotationY * size.Height,
                                proj.GlobalOffsetZ + proj.CenterOfRotationZ);
        }       
    }
}
