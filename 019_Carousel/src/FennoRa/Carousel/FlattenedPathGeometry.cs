using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace FennoRa.Carousel
{
    /// <summary>
    /// Represents a geometry composed of multiple <see cref="FlattenedFigure"/> objects.
    /// </summary>
    internal class FlattenedPathGeometry
    {
        /// <summary>
        /// A list of flattened figures comprising this geometry.
        /// </summary>
        FlattenedFigureCollection _flattenedFigures = new FlattenedFigureCollection();

        /// <summary>
        /// Initialize a new instance of <see cref="FlattenedPathGeometry"/>.
        /// </summary>
        /// <param name="geometry">The path geometry to flatten</param>
        public FlattenedPathGeometry(PathGeometry geometry)
        {
            // A null geometry leaves the figure list empty, and GetPointAtFractionLength then
            // fails on indexing.
            AddPathGeometry(geometry);
        }

        /// <summary>
        /// Flatten a path geometry.
        /// </summary>
        /// <param name="geometry">The geometry to flatten.</param>
        private void AddPathGeometry(PathGeometry geometry)
        {
            if (geometry == null)
                return;

            double totalLength = 0;

            // Rect.Union on a mutable struct field updates the field in place; the initial empty
            // Rect has no effect on the result.
            _bounds.Union(geometry.Bounds);

            foreach (PathFigure pathFigure in geometry.Figures)
            {
                FlattenedFigure flattenedFigure = new FlattenedFigure(pathFigure);
                _flattenedFigures.Add(flattenedFigure);
                totalLength += flattenedFigure.Length;
            }

            // Each figure gets its start and length as fractions of the total path. For example,
            // lengths 30 and 70 give offsets 0 and 0.3 and fraction lengths 0.3 and 0.7. If the
            // total length is 0, every fraction becomes NaN.
            double fractionOffset = 0;

            foreach (FlattenedFigure flattenedFigure in _flattenedFigures)
            {
                double fractionAtEndOfFigure = flattenedFigure.Length / totalLength;
                flattenedFigure.FractionOffset = fractionOffset;
                flattenedFigure.FractionLength = fractionAtEndOfFigure;
                fractionOffset = fractionOffset + fractionAtEndOfFigure;
            }
        }

        /// <summary>
        /// Gets a point along this geometry.
        /// </summary>
        /// <param name="progress">The measured distance ([0, 1]).</param>
        /// <param name="point">The point at the measured distance.</param>
        /// <param name="tangent">The tangent at the measured distance.</param>
        public void GetPointAtFractionLength(double progress, out Point point, out Point tangent)
        {
            // Input is clamped to [0, 1], so values outside that range snap to the ends of the
            // path.
            progress = GetNormalizedFractionLength(progress);

            // Find the figure based on the specified progress.
            FlattenedFigure searchFigure = new FlattenedFigure(null);
            // A probe holding only the offset to search for; a null figure flattens to nothing.
            searchFigure.FractionOffset = progress;

            // Search for the figure based on fractional offset.
            int figureIndex = _flattenedFigures.BinarySearch(searchFigure, FlattenedFigureOffsetComparer.Default);

            // If the value is not found, then the index of the next larger element
            // is returned (indicated by using a bitwise complement operator "~"), 
            // else the index of the matching element is returned
            if (figureIndex < 0)
            {
                // Use a bit-wise compliment operator to get the next larger element
                // and then we need to subtract one to get the figure
                figureIndex = ~figureIndex - 1;
            }

            // An exact match keeps its own index; otherwise the figure just before the insertion
            // point is taken. With offsets 0 and 0.3, a progress of 0.5 gives ~2 - 1 = 1, so the
            // second figure is used.
            FlattenedFigure figure = _flattenedFigures[figureIndex];

            // Rescales the progress to run within the figure; for example, (0.5 - 0.3) / 0.7 is
            // about 0.286.
            figure.GetPointAtFractionLength((progress - figure.FractionOffset) / figure.FractionLength,
                out point, out tangent);
        }

        /// <summary>
        /// Normalize a fraction length between 0 and 1.
        /// </summary>
        /// <param name="fractionLength">The fraction to clamp.</param>
        /// <returns>The clamped fraction.</returns>
        internal static double GetNormalizedFractionLength(double fractionLength)
        {
            if (fractionLength < 0)
            {
                return 0;
            }
            else if (fractionLength > 1.0)
            {
                return 1.0;
            }
            return fractionLength;
        }

        /// <summary>
        /// Gets a <see cref="Rect"/> that represents the bounding box of the geometry.
        /// </summary>
        public Rect Bounds
        {
            get { return _bounds; }
        }

        /// <summary>
        /// List of figures in this geometry.
        /// </summary>
        private class FlattenedFigureCollection : List<FlattenedFigure>
        {
        }

        /// <summary>
        /// The BinarySearch is only valid because figures are added in path order, so their offsets
        /// are already ascending.
        /// </summary>
        private class FlattenedFigureOffsetComparer : IComparer<FlattenedFigure>
        {
            public static readonly FlattenedFigureOffsetComparer Default = new FlattenedFigureOffsetComparer();

            /// <summary>
            /// Compare the figures by FractionOffset.
            /// </summary>
            public int Compare(FlattenedFigure x, FlattenedFigure y)
            {
                return x.FractionOffset.CompareTo(y.FractionOffset);
            }
        }
        Rect _bounds = Rect.Empty;
    }
}
