using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace FennoRa.Chart3D
{
    /// <summary>
    /// Graham scan over 2D points, used to turn unordered band points into a convex outline.
    /// </summary>
    internal class GrahamConvexHull
    {
        private class PointToProcess : IComparable
        {
            public double X;
            public double Y;
            public double K;
            public double Distance;
            public PointToProcess(Point point)
            {
                X = point.X;
                Y = point.Y;
                K = 0;
                Distance = 0;
            }

            #region IComparable Members

            /// <summary>
            /// Sorts by slope K ascending, and for equal slopes the farther point first, so nearer
            /// collinear points are later dropped.
            /// </summary>
            public int CompareTo(object obj)
            {
                PointToProcess other = (PointToProcess)obj;

                if (K < other.K) return -1;
                if (K > other.K) return 1;

                if (Distance > other.Distance) return -1;
                if (Distance < other.Distance) return 1;

                return 0;
            }

            #endregion

            public Point ToPoint()
            {
                return new Point(X, Y);
            }
        }

        /// <summary>
        /// Removes only consecutive duplicate points before building the hull; repeats that are not
        /// adjacent remain.
        /// </summary>
        public static List<Point> FindHull(Point[] pts)
        {
            // find the hull.
            List<Point> final = new List<Point>();
            foreach (Point pt in pts)
            {
                if (final.Count == 0 || pt != final[final.Count - 1])
                {
                    final.Add(pt);
                }
            }
            return FindHull(final);
        }

        public static List<Point> FindHull(List<Point> points)
        {
            // Three or fewer points are returned unchanged, in input order, without hull
            // processing.
            if (points.Count <= 3)
            {
                return points;
            }

            List<PointToProcess> pointsToProcess = new List<PointToProcess>();

            // convert to processable points
            foreach (Point p in points)
            {
                pointsToProcess.Add(new PointToProcess(p));
            }

            // find the point with the minimum X value (then minimum Y), use that as our origin point.
            int index = 0;
            PointToProcess bottomPoint = pointsToProcess[0];
            for (int i = 1, count = pointsToProcess.Count; i < count; i++)
            {
                if (pointsToProcess[i].X < bottomPoint.X ||
                    (pointsToProcess[i].X == bottomPoint.X && pointsToProcess[i].Y < bottomPoint.Y))
                {
                    bottomPoint = pointsToProcess[i];
                    index = i;
                }
            }

            // remove the bottom pointpointsToProcess from the data set we still need to analyze.
            pointsToProcess.RemoveAt(index);

            // compute the hull.
            // for each pointpointsToProcess compute the k value as well as distance from the source pointpointsToProcess.
            for (int i = 0, count = pointsToProcess.Count; i < count; i++)
            {
                double dX = pointsToProcess[i].X - bottomPoint.X;
                double dY = pointsToProcess[i].Y - bottomPoint.Y;

                pointsToProcess[i].Distance = (dX * dX) + (dY * dY);
                // A vertical offset gets positive infinity so it sorts after every finite slope.
                pointsToProcess[i].K = dX == 0 ? double.PositiveInfinity : dY / dX;
            }

            pointsToProcess.Sort();

            // calc hull pointpointsToProcess.
            List<PointToProcess> pointsInHull = new List<PointToProcess>();
            pointsInHull.Add(bottomPoint);
            pointsInHull.Add(pointsToProcess[0]);

            pointsToProcess.RemoveAt(0);

            PointToProcess end1 = pointsInHull[1];
            PointToProcess end2 = pointsInHull[0];

            while (pointsToProcess.Count != 0)
            {
                PointToProcess pt0 = pointsToProcess[0];

                // Same slope as the last hull edge means collinear; it is dropped because the
                // farther one was taken first.
                if (pt0.K == end1.K)
                {
                    // we are removing a point with the same degree as the hull line. just ignore it.
                    pointsToProcess.RemoveAt(0);
                    continue;
                }


                // Testing if three points are listed in a counterclockwise order
                // http://algs4.cs.princeton.edu/91primitives/ is a great resource.

                // this is the final orientation of begin, mid, end.

                // that is if  0 > cross then counter clockwise
                double cross = (pt0.X - end2.X) * (end1.Y - pt0.Y) - (end1.X - pt0.X) * (pt0.Y - end2.Y);

                // Negative cross keeps the turn, so the point joins the hull; otherwise the last
                // hull point is popped and the test repeats.
                if (cross < 0)
                {
                    pointsInHull.Add(pt0);
                    pointsToProcess.RemoveAt(0);
                    end2 = end1;
                    end1 = pt0;
                }
                else if (pointsInHull.Count > 2)
                {
                    // remove the mid pointpointsToProcess from pointsInHull
                    pointsInHull.RemoveAt(pointsInHull.Count - 1);
                    end1 = end2;
                    end2 = pointsInHull[pointsInHull.Count - 2];
                }
                else
                {
                    // With only two hull points left there is nothing to pop, so the scan stops.
                    break;
                }
            }

            List<Point> final = new List<Point>();
            foreach (PointToProcess point in pointsInHull)
            {
                final.Add(point.ToPoint());
            }
            return final;
        }
    }
}
