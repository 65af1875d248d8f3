using System;
using System.Windows;
using System.Windows.Data;

namespace FennoRa.FlexGrid
{
    /// <summary>
    /// Provides support for grid cell factories. A cell factory is an object that is
    /// capable of providing elements to be hosted inside a <see cref="GridPanel"/> in a
    /// <see cref="C1FlexGrid"/> control.
    /// </summary>
    public interface ICellFactory
    {
        /// <summary>
        /// Creates a <see cref="FrameworkElement"/> to host an element (non-edit mode).
        /// </summary>
        /// <param name="grid">The grid in which the cell/element will be hosted.</param>
        /// <param name="cellType">Type of cell to create.</param>
        /// <param name="rng">Range of grid cells associated with the element.</param>
        /// <returns>A <see cref="FrameworkElement"/> suitable to be added as a child of a <see cref="GridPanel"/>.</returns>
        FrameworkElement CreateCell(C1FlexGrid grid, CellType cellType, CellRange rng);

        /// <summary>
        /// Creates a <see cref="FrameworkElement"/> to host an element in edit mode.
        /// </summary>
        /// <param name="grid">The grid in which the cell/element will be hosted.</param>
        /// <param name="cellType">Type of cell to create.</param>
        /// <param name="rng">Range of grid cells associated with the element.</param>
        /// <returns>A <see cref="FrameworkElement"/> suitable to be added as a child of a <see cref="GridPanel"/>.</returns>
        FrameworkElement CreateCellEditor(C1FlexGrid grid, CellType cellType, CellRange rng);

        /// <summary>
        /// Disposes of an element created by this factory.
        /// </summary>
        /// <param name="grid">The grid that owns the element/cell.</param>
        /// <param name="cellType">Type of cell to dispose of.</param>
        /// <param name="cell">The <see cref="FrameworkElement"/> that conatins the element/cell.</param>
        void DisposeCell(C1FlexGrid grid, CellType cellType, FrameworkElement cell);
    }
    /// <summary>
    /// Provides custom value conversion for cell editing, along with the list of values
    /// that may be offered to the user.
    /// </summary>
    public interface IEditValueConverter : IValueConverter
    {
        /// <summary>
        /// Gets the collection of values that can be shown in a combo template.
        /// </summary>
        System.Collections.ICollection Values { get; }
        /// <summary>
        /// Gets whether the combo template be editable by the user or restricted to the fixed list.
        /// </summary>
        bool Exclusive { get; }
    }
    /// <summary>
    /// Provides custom merging of grid cells.
    /// </summary>
    public interface IMergeManager
    {
        /// <summary>
        /// Gets the range of cells that should be merged starting from the specified row and column
        /// indices.
        /// </summary>
        /// <param name="grid">The grid is affected.</param>
        /// <param name="cellType">Type of cell that is affected.</param>
        /// <param name="rng">The range of cells that should be merged.</param>
        /// <returns>A <see cref="CellRange"/> object that defines the merged range.</returns>
        CellRange GetMergedRange(C1FlexGrid grid, CellType cellType, CellRange rng);
    }
}
