using System;
using System.Windows.Controls;
using C1.Phone;
using C1.Util;

namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Provides methods to automatically compute merged ranges for cell elements to be used in
    /// a <see cref="C1FlexGrid"/> control.
    /// </summary>
    /// <remarks>
    /// <p>Use this class to automate the computation of merged <see cref="CellRange"/> elements in <see cref="C1FlexGrid"/> given a
    /// existing <see cref="CellRange"/> and a <see cref="CellType"/>.</p>
    /// </remarks>
    public interface IMergeManager
    {
        /// <summary>
        /// Returns an updated <see cref="CellRange"/> to represent the merged range.
        /// </summary>
        /// <param name="grid">Grid that owns the cell.</param>
        /// <param name="cellType">Type of cell to create.</param>
        /// <param name="rng">Range to create the element for.</param>
        /// <returns>An range relavent to the merging operation.</returns>
        CellRange GetMergedRange(C1FlexGrid grid, CellType cellType, CellRange rng);
    }
}
