using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;				// Canvas
using System.Windows.Data;
using System.Collections.Specialized;			// NotifyCollectionChangedEventArgs

namespace FennoRa.FlexGrid
{
    /// <summary>
    /// Manages cell merging behavior.
    /// </summary>
    /// <remarks>
    /// Classes that derive from this class can override the default 
    /// cell merging behavior in several ways.
    /// </remarks>
    public class MergeManager : IMergeManager
    {
        //=============================================================================================
        #region ** IMergeManager

        /// <summary>
        /// Determines the maximum cell range that can be merged with a given cell.
        /// </summary>
        /// <param name="grid"><see cref="C1FlexGrid"/> that contains the cells.</param>
        /// <param name="cellType">Type of the cells to merge.</param>
        /// <param name="rng">A <see cref="CellRange"/> that identifies the cell whose merged range is needed.</param>
        /// <returns>A <see cref="CellRange"/> with the merged range.</returns>
        /// <remarks>
        /// <para>This method is called by the <see cref="C1FlexGrid"/> class whenever it needs to 
        /// determine whether a specific cell is merged or not. The parameter tells the cell 
        /// whose merging state is needed. 
        /// </para>
        /// <para>The method can return this cell or a larger range formed by adding cells around the specified one.
        /// For example, <see cref="MergeManager"/> returns a range with a single cell, but 
        /// <see cref="AllMergeManager"/> determines the maximum range that contains cells 
        /// with the same value as the specified cell.
        /// </para>
        /// </remarks>
        public virtual CellRange GetMergedRange(C1FlexGrid grid, CellType cellType, CellRange rng)
        {
        	// The editor range wins over data-driven merging so the cell being edited keeps the
        	// exact extent the editor covers.
        	FrameworkElement editor;
            switch (cellType)
            {
                case CellType.Cell:
		                if (((editor = grid.ActiveEditor) != null) &&
		                    grid.EditorRange.Contains(rng))
                        	return grid.EditorRange;
		                // Hierarchical data (child items property present) is never merged; the
		                // cell comes back unchanged.
		                if (grid.GetChildItemsPropertyInfo() != null)
		                    return rng;
                    return GetMergedRange(grid, grid.Cells, rng);
                case CellType.ColumnHeader:
                    return GetMergedRange(grid, grid.ColumnHeaders, rng);
                case CellType.RowHeader:
                    return GetMergedRange(grid, grid.RowHeaders, rng);
                case CellType.TopLeft:
                    return GetMergedRange(grid, grid.TopLeftCells, rng);
            }
            return rng;
        }
        /// <summary>
        /// Expands rng first vertically by column merging, then horizontally only if still a single
        /// cell. Merging never crosses a frozen/scrolling boundary and stays inside the view range.
        /// </summary>
        private CellRange GetMergedRange(C1FlexGrid grid, GridPanel panel, CellRange rng)
        {
        		int i = rng.Row;
            int j = rng.Column;
            
        		RowCollection rows = panel.Rows;
            ColumnCollection columns = panel.Columns;
            CellRange viewrange = panel.ViewRange;
            Row row = panel.Rows[i];

            // The new-row template and the item currently being added are never merged, so their
            // cells stay individually editable.
            if (row is NewRowTemplate)
                return rng;

            IEditableCollectionView iv = grid.CollectionView as IEditableCollectionView;
            var addedItem = iv != null ? iv.CurrentAddItem : null;
            if ((addedItem != null) && (object.Equals(addedItem, row.DataItem)))
                return rng;

            // For a frozen cell the search area is the frozen block instead of the scrolled view
            // range, e.g. Frozen = 2 gives columns 0..1.
            bool frozenCol = columns.IsFrozen(rng.Column);
            if (frozenCol)
            {
                viewrange.Column = 0;
                // Math.Min guards against Frozen exceeding the column count.
                viewrange.Column2 = Math.Min(columns.Frozen - 1, columns.Count - 1);
            }

            bool frozenRow = rows.IsFrozen(rng.Row);
            if (frozenRow)
            {
                viewrange.Row = 0;
                viewrange.Row2 = Math.Min(rows.Frozen - 1, rows.Count - 1);
            }

            // group rows: merge empty cells into the non-empty cell on their left
		        if (row is GroupRow)
		        {
					// Walks left while the neighbour has no aggregate, is on the same frozen side
					// and the current cell is empty; a group row's result always returns here
					// without value merging.
					while (rng.Column > 0)
	                {
	                    if (columns[rng.Column - 1].GroupAggregate != Aggregate.None)
	                        break;

	                    if (columns.IsFrozen(rng.Column - 1) != frozenCol)
	                        break;

	                    // stop if cell is not empty
	                    if (panel[i, rng.Column] != null)
	                        break;

	                    // extend
	                    rng.Column--;
	                }
	                // Stops before or at any aggregate column, so aggregate values always keep a
	                // cell of their own.
	                while (rng.Column2 < panel.Columns.Count - 1)
	                {
	                    if (panel.Columns[rng.Column2].GroupAggregate != Aggregate.None ||
	                        panel.Columns[rng.Column2 + 1].GroupAggregate != Aggregate.None)
	                        break;

	                    if (columns.IsFrozen(rng.Column2 + 1) != frozenCol)
	                        break;

	                    // stop if cell is not empty
	                    if (panel[i, rng.Column2 + 1] != null)
	                        break;

	                    // extend
	                    rng.Column2++;
	                }
                    return rng;
                }

            // merge only real data rows.
            if (columns[j].AllowMerging)
            {
            		// Boolean columns merge even when the formatted value is null or empty; other
            		// types need a non-empty formatted value.
            		bool boolean = (C1FlexGrid.GetUnderlyingType(columns[j].DataType) == typeof(bool));
	                object value = panel.GetDataFormatted(i, j);

            		if (boolean || (value != null && !object.Equals(value, string.Empty)))
            		{
	            	// Upward scan stops at the first frozen-state change, group row, added item or
	            	// differing formatted value.
	            	for (int r = i - 1; r >= viewrange.TopRow; r--)
	                {
	                	if (rows.IsFrozen(r) != frozenRow) break;

	                	if (rows[r] is GroupRow ||
	                	    ((addedItem != null) &&
	                         object.Equals(rows[r].DataItem, addedItem)))
	                    	break;

	                    object v = panel.GetDataFormatted(r, j);
	                    if (!object.Equals(value, v)) break;

	                    rng.Row = r;
	                }
	                // Same rules as the upward scan, extending Row2 downward.
	                for (int r = i + 1; r <= viewrange.BottomRow; r++)
	                {
	                	if (rows.IsFrozen(r) != frozenRow) break;

	                	if (rows[r] is GroupRow ||
	                	    ((addedItem != null) &&
	                         object.Equals(rows[r].DataItem, addedItem)))
	                    	break;

	                    object v = panel.GetDataFormatted(r, j);
	                    if (!object.Equals(value, v)) break;

	                    rng.Row2 = r;
	                }
            		}
            }

            // merge across columns when the row allows it.
            if (rng.IsSingleCell && row.AllowMerging)
            {
                object value = panel.GetDataFormatted(rng.Row, rng.Column);
	            if (value != null && !object.Equals(value, string.Empty))
	            {
                for (int c = j - 1; c >= viewrange.LeftColumn; c--)
                {
                    if (columns.IsFrozen(c) != frozenCol) break;

                    object v = panel.GetDataFormatted(i, c);
                    if (!object.Equals(value, v)) break;

                    rng.Column = c;
                }

                for (int c = j + 1; c <= viewrange.RightColumn; c++)
                {
                    if (columns.IsFrozen(c) != frozenCol) break;

                    object v = panel.GetDataFormatted(i, c);
                    if (!object.Equals(value, v)) break;

                    rng.Column2 = c;
                }
            }
            }
            return rng;
        }

        #endregion
    }
}
