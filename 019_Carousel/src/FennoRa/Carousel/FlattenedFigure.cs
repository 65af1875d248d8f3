using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace FennoRa.Carousel
{
    /// <summary>Per-figure measurement data.</summary>
    internal class FlattenedFigure
    {
        /// <summary>
        /// Initialize a new instance of <see cref="FlattenedFigure"/>.
        /// </summary>
        /// <param name="pathFigure">The <see cref="PathFigure"/> to flatten.</param>
        public FlattenedFigure(PathFigure pathFigure)
        {
            // A null figure gives an empty point list with Length 0; this is how the search probe
            // is built.
            AddPathFigure(pathFigure);
        }

        /// <summary>
        /// Flatten a <see cref="PathFigure"/>.
        /// </summary>
        /// <param name="pathFigure">The <see cref="PathFigure"/> to flatten.</param>
        private void AddPathFigure(PathFigure pathFigure)
        {
            if (pathFigure == null)
                return;

            // The start point is stored first with offset 0; each later point stores the running
            // distance along the figure.
            _segments.Add(pathFigure.StartPoint);
            Point previousSegmentEndPoint = pathFigure.StartPoint;

            foreach (PathSegment segment in pathFigure.Segments)
            {
                if (segment is LineSegment)
                {
                    LineSegment lineSegment = segment as LineSegment;
                    _segments.Add(lineSegment.Point);
                    previousSegmentEndPoint = lineSegment.Point;
                }
                else if (segment is PolyLineSegment)
                {
                    PointCollection points = (segment as PolyLineSegment).Points;
                    foreach (Point point in points)
                    {
                        _segments.Add(point);
                        previousSegmentEndPoint = point;
                    }
                }
                else if (segment is QuadraticBezierSegment)
                {
                    QuadraticBezierSegment quadraticBezierSegment = segment as QuadraticBezierSegment;
                    // Approximate the quadratic bezier with lines.
                    FlattenQuadraticBezier(previousSegmentEndPoint, quadraticBezierSegment.Point1, quadraticBezierSegment.Point2);
                    previousSegmentEndPoint = quadraticBezierSegment.Point2;
                }
                else if (segment is PolyQuadraticBezierSegment)
                {
                    PointCollection points = (segment as PolyQuadraticBezierSegment).Points;
                    // Points come in pairs (control point, end point). An odd count makes points[i
                    // + 1] go out of range.
                    for (int i = 0; i < points.Count; i += 2)
                    {
                        // Approximate the quadratic bezier with lines.
                        FlattenQuadraticBezier(previousSegmentEndPoint, points[i], points[i + 1]);
                        previousSegmentEndPoint = points[i + 1];
                    }
                }
                else if (segment is BezierSegment)
                {
                    BezierSegment bezierSegment = segment as BezierSegment;
                    FlattenBezier(previousSegmentEndPoint, bezierSegment.Point1, bezierSegment.Point2, bezierSegment.Point3);
                    previousSegmentEndPoint = bezierSegment.Point3;
                }
                else if (segment is PolyBezierSegment)
                {
                    PointCollection points = (segment as PolyBezierSegment).Points;
                    // Points come in triples (two control points, end point); a count that is not
                    // a multiple of 3 makes the indexing go out of range.
                    for (int i = 0; i < points.Count; i += 3)
                    {
                        FlattenBezier(previousSegmentEndPoint, points[i], points[i + 1], points[i + 2]);
                        previousSegmentEndPoint = points[i + 2];
                    }
                }
                else if (segment is ArcSegment)
                {
                    ArcSegment arcSegment = (ArcSegment)segment;
                    FlattenArc(previousSegmentEndPoint, arcSegment.Point, arcSegment.Size.Width, arcSegment.Size.Height,
                        arcSegment.RotationAngle, arcSegment.IsLargeArc, (arcSegment.SweepDirection == SweepDirection.Counterclockwise), 1.0);
                    previousSegmentEndPoint = arcSegment.Point;
                }
                else
                {
                    // Any other segment type stops flattening with an exception instead of being
                    // skipped silently.
                    throw new NotImplementedException(string.Format("PathSegment == {0} has not been implemented", segment.GetType().Name));
                }
            }

            // A closed figure adds its start point again, so the closing edge counts toward
            // Length.
            if (pathFigure.IsClosed)
            {
                _segments.Add(pathFigure.StartPoint);
            }
        }

        private void FlattenQuadraticBezier(Point pt0, Point pt1, Point pt2)
        {
            // About one step per unit of control-polygon length; for example, a polygon length of
            // 10.7 gives 10 steps. Below length 2 no points are added, and the curve is replaced
            // by a straight line to the next point added.
            int numSegments = (int)(GetLineLength(pt0, pt1) + GetLineLength(pt1, pt2));

            for (int i = 1; i < numSegments; i++)
            {
                // t runs from 1/(n-1) up to 1, so the last point added is exactly pt2 and pt0 is
                // not repeated.
                double t = i / (numSegments - 1.0);
                double x = (1 - t) * (1 - t) * pt0.X + 2 * t * (1 - t) * pt1.X + t * t * pt2.X;
                double y = (1 - t) * (1 - t) * pt0.Y + 2 * t * (1 - t) * pt1.Y + t * t * pt2.Y;
                _segments.Add(new Point(x, y));
            }
        }

        private void FlattenBezier(Point pt0, Point pt1, Point pt2, Point pt3)
        {
            // Same sampling rule as the quadratic case, using the cubic control-polygon length.
            int numSegments = (int)(GetLineLength(pt0, pt1) + GetLineLength(pt1, pt2) + GetLineLength(pt2, pt3));

            for (int i = 1; i < numSegments; i++)
            {
                double t = i / (numSegments - 1.0);
                double x = (1 - t) * (1 - t) * (1 - t) * pt0.X + 3 * t * (1 - t) * (1 - t) * pt1.X + 3 * t * t * (1 - t) * pt2.X + t * t * t * pt3.X;
                double y = (1 - t) * (1 - t) * (1 - t) * pt0.Y + 3 * t * (1 - t) * (1 - t) * pt1.Y + 3 * t * t * (1 - t) * pt2.Y + t * t * t * pt3.Y;
                _segments.Add(new Point(x, y));
            }
        }

        private void FlattenArc(Point pt1, Point pt2, double radiusX, double radiusY, double angleRotation, bool isLargeArc, bool isCounterclockwise, double tolerance)
        {
            // Get the point in a space where the ellipse is is a circle at the origin with the specified
            // rotation, and then subdivide the arc into enough segments such that the error between them
            // and the circle is less than the specified tolerance.
            TransformGroup transform = new TransformGroup();
            RotateTransform rotateTransform = new RotateTransform();
            rotateTransform.Angle = -angleRotation;
            transform.Children.Add(rotateTransform);

            ScaleTransform scaleTransform = new ScaleTransform();
            // Scales x by radiusY/radiusX so that the ellipse becomes a circle of radius radiusY.
            // A radiusX of 0 makes the scale infinite or NaN.
            scaleTransform.ScaleX = (radiusY / radiusX);
            scaleTransform.ScaleY = 1;
            transform.Children.Add(scaleTransform);

            // From here on, pt1 and pt2 are in the circle space; points are mapped back using the
            // inverse transform.
            pt1 = transform.Transform(pt1);
            pt2 = transform.Transform(pt2);

            // Determine the midpoint of the two points
            Point midpoint = new Point((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);

            // From the midpoint, go in the direction that is perpendicular to the line connecting
            // the two endpoints to the circle center
            Point offset = new Point(pt2.X - pt1.X, pt2.Y - pt1.Y);
            double halfLength = GetLineLength(new Point(0, 0), offset) / 2;

            // find the offset direction - use the cross product of the segment offset to
            // determine what direction from the midpoint we need to go
            Point offsetDirection;

            // Picks which side of the chord the center lies on, from the large-arc and sweep
            // flags.
            if (isLargeArc == isCounterclockwise)
            {
                offsetDirection = new Point(-offset.Y, offset.X);
            }
            else
            {
                offsetDirection = new Point(offset.Y, -offset.X);
            }

            // normalize
            double length = GetLineLength(new Point(0, 0), offsetDirection);
            offsetDirection.X /= length;
            offsetDirection.Y /= length;

            // find the circle center, which is along the vector in the direction of the offset from
            // the midpoint.  We know that the length from the chord to the midpoint is the distance
            // from the circle center along the offset as well (i.e. we can make a right triangle
            // between the midpoint, circle center, and either pt1 or pt2).
            //
            // Once we know one of the legs of the right triangle and the length of the hypotenuse
            // (radius, in this case, since we transformed the ellipse into a circle), we can find
            // the length of the opposite side with the Pythagorean theorem.
            if (halfLength > radiusY)
            {
                radiusX *= halfLength / radiusY;
                radiusY = halfLength;
            }
            double offsetDistance = Math.Sqrt(radiusY * radiusY - halfLength * halfLength);
            Point circleCenter = new Point(midpoint.X + offsetDistance * offsetDirection.X,
                                           midpoint.Y + offsetDistance * offsetDirection.Y);

            // now find the angle between circleCenter->pt1 and circleCenter->pt2
            double a1 = Math.Atan2(pt1.Y - circleCenter.Y, pt1.X - circleCenter.X);
            double a2 = Math.Atan2(pt2.Y - circleCenter.Y, pt2.X - circleCenter.X);
            // Moves one angle by 2*PI so that the span from a1 to a2 is over PI for a large arc
            // and under PI otherwise.
            if (isLargeArc == (Math.Abs(a2 - a1) < Math.PI))
            {
                if (a1 < a2)
                {
                    a1 += 2 * Math.PI;
                }
                else
                {
                    a2 += 2 * Math.PI;
                }
            }

            GeneralTransform backTransform = transform.Inverse;

            // Step count grows with the arc's share of a full turn; a full circle with radii 10
            // and 10 gives 80 steps. The step count is at least 1.
            int numSegments = Math.Max(1, (int)(4 * (radiusX + radiusY) * Math.Abs(a2 - a1) / (2 * Math.PI) / tolerance));

            for (int i = 0; i <= numSegments; i++)
            {
                // Interpolates linearly from a1 (i = 0) to a2 (i = numSegments). The i = 0 point
                // repeats the previous end point and adds an offset of zero length.
                double a = (i * a2 + (numSegments - i) * a1) / numSegments;
                double x = circleCenter.X + radiusY * Math.Cos(a);
                double y = circleCenter.Y + radiusY * Math.Sin(a);

                Point pt = backTransform.Transform(new Point(x, y));
                _segments.Add(pt);
            }
        }

        public static double GetLineLength(Point pt1, Point pt2)
        {
            double deltaX = pt2.X - pt1.X;
            double deltaY = pt2.Y - pt1.Y;
            return Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
        }

        /// <summary>
        /// Gets the length of the figure.
        /// </summary>
        public double Length
        {
            get
            {
                if (_segments.Count < 2)
                {
                    return 0;
                }

                // The offset of the last point is the accumulated polyline length.
                return _segments[_segments.Count - 1].Offset;
            }
        }

        /// <summary>
        /// Gets a point along this figure.
        /// </summary>
        /// <param name="progress">The measured distance ([0, 1]).</param>
        /// <param name="point">The point at the measured distance.</param>
        /// <param name="tangent">The tangent at the measured distance.</param>
        public void GetPointAtFractionLength(double progress, out Point point, out Point tangent)
        {
            // Out-of-range progress or an empty figure returns (0,0) for both point and tangent
            // instead of throwing.
            if (progress < 0 || progress > 1.0 || Length == 0)
            {
                point = new Point();
                tangent = new Point();
                return;
            }

            double fractionOffset = (progress * Length);

            // Use a binary search to find the points where fractionLength fits.
            int startBoundIndex = 0;
            int endBoundIndex = _segments.Count - 1;

            // Narrows down to adjacent points with start.Offset <= target < end.Offset; at
            // progress 1 it ends on the last pair.
            while (endBoundIndex - startBoundIndex > 1)
            {
                int middleIndex = (endBoundIndex + startBoundIndex) / 2;
                if (fractionOffset < _segments[middleIndex].Offset)
                {
                    endBoundIndex = middleIndex;
                }
                else
                {
                    startBoundIndex = middleIndex;
                }
            }

            Point startPoint = _segments[startBoundIndex].Point;
            Point endPoint = _segments[endBoundIndex].Point;
            double startOffset = _segments[startBoundIndex].Offset;
            double endOffset = _segments[endBoundIndex].Offset;

            // Linear interpolation between the two points by distance. Zero-length pairs from
            // repeated points give the end point.
            point = (endOffset == startOffset) ? endPoint : new Point(
                ((endOffset - fractionOffset) * startPoint.X +
                (fractionOffset - startOffset) * endPoint.X) / (endOffset - startOffset),
                ((endOffset - fractionOffset) * startPoint.Y +
                (fractionOffset - startOffset) * endPoint.Y) / (endOffset - startOffset));

            // The tangent is the chord of the bracketing segment and is not normalized, so its
            // length depends on how the curve was sampled.
            tangent = new Point(endPoint.X - startPoint.X, endPoint.Y - startPoint.Y);
        }


        /// <summary>
        /// Represents a single point in a flattened figure.
        /// </summary>
        private struct FlattenedSegment
        {
            public readonly double Offset;
            public readonly Point Point;

            public FlattenedSegment(double offset, Point point)
            {
                Offset = offset;
                Point = point;
            }
        }

        /// <summary>
        /// A collection of <see cref="FlattenedSegment"/> that make up the <see cref="FlattenedFigure" />.
        /// </summary>
        private class FlattenedSegmentCollection : List<FlattenedSegment>
        {
            /// <summary>
            /// Adds the specified <see cref="Point"/> to this collection, where the Offset of the
            /// <see cref="FlattenedSegment" /> is calculated by the length of this segment + the length of
            /// previous segments.
            /// </summary>
            /// <param name="point"></param>
            public void Add(Point point)
            {
                if (Count == 0)
                {
                    Add(new FlattenedSegment(0, point));
                    return;
                }

                FlattenedSegment previousSegment = this[Count - 1];
                double lineLength = FlattenedFigure.GetLineLength(point, previousSegment.Point);
                // The offset is cumulative, so offsets never decrease, which the binary search in
                // GetPointAtFractionLength relies on.
                Add(new FlattenedSegment(previousSegment.Offset + lineLength, point));
            }
        }

        /// <summary>
        /// Gets the normalized FractionOffset of the specified figure in the full geometry.
        /// </summary>
        public double FractionOffset { get; set; }

        /// <summary>
        /// Gets the normalized FractionLength of the specified figure in the full geometry.
        /// </summary>
        public double FractionLength { get; set; }

        /// <summary>
        /// A list of the segments comprising the flattened figure.
        /// </summary>
        FlattenedSegmentCollection _segments = new FlattenedSegmentCollection();
    }
}
