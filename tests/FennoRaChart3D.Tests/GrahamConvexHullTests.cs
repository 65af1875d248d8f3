/*
 * FindHull must drop the interior point (1, 1) and return the square's four corners in order,
 * without changing the list it was given.
 */
using System.Collections.Generic;
using System.Windows;
using Xunit;

namespace FennoRaChart3D.Tests
{
    public class GrahamConvexHullTests
    {
        [Fact]
        public void HullOfAListLeavesTheListAsItWas()
        {
            var points = new List<Point> { new Point(0, 0), new Point(2, 0), new Point(1, 1), new Point(2, 2), new Point(0, 2) };
            // The copy taken before the call is compared with the list afterwards.
            var given = new List<Point>(points);

            List<Point> hull = FennoRa.Chart3D.GrahamConvexHull.FindHull(points);

            Assert.Equal(given, points);
            Assert.Equal(new[] { new Point(0, 0), new Point(2, 0), new Point(2, 2), new Point(0, 2) }, hull);
        }
    }
}
