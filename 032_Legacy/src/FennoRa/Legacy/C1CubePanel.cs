using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;

namespace FennoRa.Legacy
{
    /// <summary>
    /// Represents 3D Panel that render children in the form of cube.
    /// </summary>
    public class C1CubePanel : Panel
    {
        private const double MyEpsilon = 0.0000001;
        private const double DegreesToRadians = Math.PI / 180.0;
        private const double RadiansToDegrees = 180.0 / Math.PI;
        private static readonly Point3D[] _cubePoints;
        private Rect _bounds = new Rect();

        private static readonly Dictionary<CubeFace, int[]> _cubeFaces;
        static C1CubePanel()
        {
            // Y grows downward to match screen coordinates. The front face lies at z = −1.
            _cubePoints = new[] { 
                new Point3D(-1, -1, -1),    // 0: front upper left
                new Point3D(+1, -1, -1),    // 1: front upper right
                new Point3D(+1, +1, -1),    // 2: front lower right
                new Point3D(-1, +1, -1),    // 3: front lower left
 
                new Point3D(-1, -1, +1),    // 4: back upper left
                new Point3D(+1, -1, +1),    // 5: back upper right
                new Point3D(+1, +1, +1),    // 6: back lower right
                new Point3D(-1, +1, +1),    // 7: back lower left
            };
            // The corners are listed in order a, b, c, where a is where the child's top-left
            // lands, b its top-right and c its bottom-right. This order sets both the face's
            // visibility winding and the child's orientation on it.
            _cubeFaces = new Dictionary<CubeFace, int[]> { 
                {CubeFace.Front, new[] {0, 1, 2}},
                {CubeFace.Left, new[] {4, 0, 3}},
                {CubeFace.Top , new[] {4,5,1}},
                {CubeFace.Back, new[] {5,4,7}},
                {CubeFace.Right, new[] {1,5,6}},
                {CubeFace.Bottom, new[] {3,2,6}}
            };

            RotationXProperty = DependencyProperty.Register("RotationX", typeof(double), typeof(C1CubePanel),
                new PropertyMetadata(OnRotationXPropertyChanged));
            RotationYProperty = DependencyProperty.Register("RotationY", typeof(double), typeof(C1CubePanel),
                new PropertyMetadata(OnRotationYPropertyChanged));
            RotationZProperty = DependencyProperty.Register("RotationZ", typeof(double), typeof(C1CubePanel),
                new PropertyMetadata(OnRotationZPropertyChanged));
        }

        /// <summary>
        /// Can be used to get bounds for C1CubePanel.
        /// </summary>
        public Rect GetBounds()
        {
            // Set only in ArrangeOverride, so this is an empty Rect until the first arrange.
            return _bounds;
        }

        /// <summary>
        /// Performs incremental rotation of 3D cube.
        /// </summary>
        /// <param name="rotationX">Degrees, how much to rotate along X axis.</param>
        /// <param name="rotationY">Degrees, how much to rotate along Y axis.</param>
        /// <param name="rotationZ">Degrees, how much to rotate along Z axis.</param>
        public void Rotate(double rotationX, double rotationY, double rotationZ)
        {
            Quaternion q1 = EulerToQuaternion(RotationX * DegreesToRadians,
                RotationY * DegreesToRadians,
                RotationZ * DegreesToRadians);
            Quaternion q2 = EulerToQuaternion(rotationX * DegreesToRadians,
                rotationY * DegreesToRadians,
                rotationZ * DegreesToRadians);

            double rotx, roty, rotz;
            // The increment q2 is multiplied on the left of the current orientation q1. The result
            // is split back into angles, so the three properties always hold the combined
            // orientation, not a sum of angles.
            QuaternionToEuler(q2 * q1, out rotx, out roty, out rotz);
            RotationX = rotx * RadiansToDegrees;
            RotationY = roty * RadiansToDegrees;
            RotationZ = rotz * RadiansToDegrees;
        }

        #region DependencyProperties

        /// <summary>
        /// Identifies the RotationX dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationXProperty;

        /// <summary>
        /// Gets or sets degrees to rotate along X axis.
        /// </summary>
        public double RotationX
        {
            get { return (double)GetValue(RotationXProperty); }
            set { SetValue(RotationXProperty, value); }
        }

        private static void OnRotationXPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cube = d as C1CubePanel;
            var oldValue = (double)e.OldValue;
            var newValue = (double)e.NewValue;

            // Layout is redone only when the angle really changes.
            if (newValue != oldValue)
            {
                cube.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Identifies the RotationY dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationYProperty;

        /// <summary>
        /// Gets or sets degrees to rotate along Y axis.
        /// </summary>
        public double RotationY
        {
            get { return (double)GetValue(RotationYProperty); }
            set { SetValue(RotationYProperty, value); }
        }

        private static void OnRotationYPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cube = d as C1CubePanel;
            var oldValue = (double)e.OldValue;
            var newValue = (double)e.NewValue;

            if (newValue != oldValue)
            {
                cube.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Identifies the RotationZ dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationZProperty;

        /// <summary>
        /// Gets or sets degrees to rotate along Z axis.
        /// </summary>
        public double RotationZ
        {
            get { return (double)GetValue(RotationZProperty); }
            set { SetValue(RotationZProperty, value); }
        }

        private static void OnRotationZPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cube = d as C1CubePanel;
            var oldValue = (double)e.OldValue;
            var newValue = (double)e.NewValue;

            if (newValue != oldValue)
            {
                cube.InvalidateMeasure();
            }
        }

        #endregion

        #region Measurement and layout

        /// <summary>
        /// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the <see cref="T:System.Windows.FrameworkElement"/>-derived class.
        /// </summary>
        /// <param name="availableSize">The available size that parent can give to the child. Infinity can be specified as a value to indicate that the container will size to whatever content is available.</param>
        /// <returns>
        /// The size that this <see cref="T:System.Windows.FrameworkElement"/> determines it needs during layout, based on its calculations of the allocated sizes for child elements.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // With no children the panel takes no space.
            if (Children.Count == 0)
            {
                return new Size();
            }
            // Children are measured in a square of the smaller available side.
            double size = Math.Min(availableSize.Width, availableSize.Height);
            availableSize = new Size(size, size);
            double bigSide = 0;

            foreach (UIElement c in Children)
            {
                c.Measure(availableSize);
                bigSide = Math.Max(bigSide, Math.Max(c.DesiredSize.Width, c.DesiredSize.Height));
            }
            // The result is square and never larger than the available square, even if a child
            // asks for more.
            bigSide = Math.Min(size, bigSide);
            return new Size(bigSide, bigSide);
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement"/> derived class.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>
        /// The actual size that is used after the element is arranged in layout.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Rotated corners can fall outside 0..size. For example, size 200 turned 45° about Z
            // puts the front corners at distance 100·√2 ≈ 141 from the centre, so the bounds run
            // from about −41 to 241.
            double size = Math.Min(finalSize.Width, finalSize.Height);
            Point[] cp = pointsTransform(_cubePoints, size);
            _bounds.X = cp.Min(p => p.X);
            _bounds.Y = cp.Min(p => p.Y);
            _bounds.Width = cp.Max(p => p.X) - _bounds.X;
            _bounds.Height = cp.Max(p => p.Y) - _bounds.Y;

            foreach (CubeFace face in _cubeFaces.Keys)
            {
                int[] fp = _cubeFaces[face];
                Point a = cp[fp[0]];
                Point b = cp[fp[1]];
                Point c = cp[fp[2]];
                // Every child attached to a hidden face is collapsed and not arranged this pass.
                if (!pointsIsVisible(a, b, c))
                {
                    foreach (UIElement child in Children)
                    {
                        if (C1Cube.GetFace(child) == face)
                        {
                            child.Visibility = Visibility.Collapsed;
                        }
                    }
                    continue;
                }
                Matrix m = faceTransform(a, b, c, size);
                foreach (UIElement child in Children)
                {
                    if (C1Cube.GetFace(child) == face)
                    {
                        child.Visibility = Visibility.Visible;
                        // Replaces any RenderTransform the child already had, on every arrange.
                        child.RenderTransform = new MatrixTransform { Matrix = m };
                        // Each child is laid out as the full square, and the transform alone
                        // places it on its face.
                        child.Arrange(new Rect(0, 0, size, size));
                    }
                }
            }

            return new Size(size, size);
        }

        private Point[] pointsTransform(Point3D[] tripoints, double size)
        {
            double q11, q12, q13, q21, q22, q23;
            Quaternion q = EulerToQuaternion(RotationX * DegreesToRadians,
                RotationY * DegreesToRadians,
                RotationZ * DegreesToRadians);
            // Only the first two rows of the rotation matrix are built. The projection is
            // orthographic, so depth is dropped and back faces are found by winding alone.
            q11 = q.w * q.w + q.x * q.x - q.y * q.y - q.z * q.z;
            q12 = 2 * q.x * q.y - 2 * q.w * q.z;
            q13 = 2 * q.x * q.z + 2 * q.w * q.y;
            q21 = 2 * q.x * q.y + 2 * q.w * q.z;
            q22 = q.w * q.w - q.x * q.x + q.y * q.y - q.z * q.z;
            q23 = 2 * q.y * q.z - 2 * q.w * q.x;
            // Cube coordinates −1..1 are scaled by half the size and shifted by half the size.
            // With size 200, corner (−1,−1) lands at (0,0) and (1,1) at (200,200) when unrotated.
            size /= 2;
            Func<Point3D, Point> transform = point =>
            {
                double x = point.x * size;
                double y = point.y * size;
                double z = point.z * size;
                double rrx = q11 * x + q12 * y + q13 * z;
                double rry = q21 * x + q22 * y + q23 * z;
                return new Point(rrx + size, rry + size);
            };

            return tripoints.Select(transform).ToArray();
        }

        private static Matrix faceTransform(Point a, Point b, Point c, double size)
        {
            // Affine map of the child's square onto the face: local (0,0) goes to a, (size,0) to
            // b, and (size,size) to c. There is no perspective, so each face is drawn as a
            // parallelogram.
            return new Matrix { 
                OffsetX = a.X,
                OffsetY = a.Y,
                M11 = (b.X - a.X) / size,
                M12 = (b.Y - a.Y) / size,
                M21 = (c.X - b.X) / size,
                M22 = (c.Y - b.Y) / size
            };
        }

        private static bool pointsIsVisible(Point a, Point b, Point c)
        {
            // Face culling by winding. This is the z of the 2D cross product of a→b and a→c, and
            // it is positive when a, b, c run clockwise on screen, where y points down. Unrotated
            // front (0,1,2): (2·2 − 0·2) = 4, so it is shown. Back (5,4,7): −4, so it is hidden.
            // Faces seen edge-on, with a value at or below MyEpsilon, are hidden too.
            return ((b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X)) > MyEpsilon;
        }

        private struct Point3D
        {
            public Point3D(double x1, double y1, double z1)
            {
                x = x1;
                y = y1;
                z = z1;
            }

            public double x;
            public double y;
            public double z;
        }

        private struct Quaternion
        {
            public static Quaternion operator *(Quaternion q1, Quaternion q2)
            {
                Quaternion q;

                q.w = q1.w * q2.w - q1.x * q2.x - q1.y * q2.y - q1.z * q2.z;
                q.x = q1.x * q2.w + q1.w * q2.x + q1.y * q2.z - q1.z * q2.y;
                q.y = q1.w * q2.y - q1.x * q2.z + q1.y * q2.w + q1.z * q2.x;
                q.z = q1.w * q2.z + q1.x * q2.y - q1.y * q2.x + q1.z * q2.w;

                return (q);
            }

            public double x;
            public double y;
            public double z;
            public double w;
        }

        #endregion

        #region Rotation math

        private static Quaternion EulerToQuaternion(double rotx, double roty, double rotz)
        {
            double cosz = Math.Cos(rotz / 2.0);
            double cosy = Math.Cos(roty / 2.0);
            double cosx = Math.Cos(rotx / 2.0);
            double sinz = Math.Sin(rotz / 2.0);
            double siny = Math.Sin(roty / 2.0);
            double sinx = Math.Sin(rotx / 2.0);

            Quaternion result;
            result.w = cosz * cosy * cosx - sinz * siny * sinx;
            result.x = sinz * siny * cosx + cosz * cosy * sinx;
            result.y = sinz * cosy * cosx + cosz * siny * sinx;
            result.z = cosz * siny * cosx - sinz * cosy * sinx;
            return result;
        }

        private static void QuaternionToEuler(Quaternion q1, out double rotx, out double roty, out double rotz)
        {
            // A test near ±0.5 means the Y angle is within about 0.4° of ±90°, where the Atan2
            // forms below break down. X is then forced to 0 and the whole twist is folded into Z.
            double test = q1.x * q1.y + q1.z * q1.w;
            if (test > +0.49999)
            {
                // singularity at north pole
                rotz = 2.0 * Math.Atan2(q1.x, q1.w);
                roty = +Math.PI / 2.0;
                rotx = 0;
                return;
            }
            if (test < -0.49999)
            {
                // singularity at south pole
                rotz = -2.0 * Math.Atan2(q1.x, q1.w);
                roty = -Math.PI / 2.0;
                rotx = 0;
                return;
            }

            double sqx = q1.x * q1.x;
            double sqy = q1.y * q1.y;
            double sqz = q1.z * q1.z;

            rotz = Math.Atan2(2 * q1.y * q1.w - 2 * q1.x * q1.z, 1 - 2 * sqy - 2 * sqz);
            // Here |test| < 0.49999, so 2·test stays inside the domain of Asin.
            roty = Math.Asin(2 * test);
            rotx = Math.Atan2(2 * q1.x * q1.w - 2 * q1.y * q1.z, 1 - 2 * sqx - 2 * sqz);
        }
        #endregion
    }
}
