using System;
using System.Windows;
using System.Windows.Controls;
using C1.Phone;
using C1.Util;

namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Provides methods to create and dispose of <b>FrameworkElement</b> to be used as cells in
    /// a <see cref="C1FlexGrid"/> control.
    /// </summary>
    /// <remarks>
    /// <p>Use this class to provide <see cref="FrameworkElement"/> objects to
    /// serve as visual components in <see cref="C1FlexGrid"/> cells. This is useful for things
    /// like creating tristate checkboxes or multiline cells.</p>
    /// </remarks>
    public interface ICellFactory
    {
        /// <summary>
        /// Creates a cell element for the specified cell.
        /// </summary>
        /// <param name="grid">Grid that owns the cell.</param>
        /// <param name="cellType">Type of cell to create.</param>
        /// <param name="rng">Range to create the element for.</param>
        /// <returns>An element used to represent the cell.</returns>
        FrameworkElement CreateCell(C1FlexGrid grid, CellType cellType, CellRange rng);

        /// <summary>
        /// Creates an editor element for the specified cell.
        /// </summary>
        /// <param name="grid">Grid that owns the cell.</param>
        /// <param name="cellType">Type of cell to create.</param>
        /// <param name="rng">Range to create the element for.</param>
        /// <returns>
        /// An element used to represent the cell editor or null to use the
        /// default editor.
        /// </returns>
        /// <remarks>
        /// <p>The element returned must be a subclass of <see cref="Control"/>
        /// and support the <see cref="Control.IsTabStop"/> property.</p>
        /// <p>Additionally, the element may implement the
        /// <see cref="ICellEditor"/> interface to customize how values are
        /// retrieved from the editor and how the editor interacts with the
        /// grid.</p>
        /// </remarks>
        FrameworkElement CreateCellEditor(C1FlexGrid grid, CellType cellType, CellRange rng);

        /// <summary>
        /// Disposes of a cell element.
        /// </summary>
        /// <param name="grid">Grid that owns the cell.</param>    
        /// <param name="cellType">Type of cell to create.</param>
        /// <param name="cell">Cell element to dispose of.</param>
        void DisposeCell(C1FlexGrid grid, CellType cellType, FrameworkElement cell);
    }
}
