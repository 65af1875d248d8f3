/*
 * Works out which neighbouring cells merge with a given cell in one of the grid's panels. The
 * public GetMergedRange maps the cell type to a panel and returns the editor's range when that
 * range contains the request. It passes the remaining requests to the private overload. That
 * overload skips the new-row template and the row being added, and confines the search to the
 * frozen area when the cell is frozen. It widens group rows across empty non-aggregate columns,
 * and otherwise grows the range vertically and then horizontally over cells with equal formatted
 * values.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Data;

namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Provides methods for retrieving merged ranges in the specified <see cref="C1FlexGrid"/> control.
    /// </summary>
    /// <remarks>
    /// The <see cref="IMergeManager.GetMergedRange"/> method defines which (if any) cells will be merged with the specified source cell range.
    /// </remarks>
    public class MergeManager : IMergeManager
    {
        /// <summary>
        /// Gets a <see cref="CellRange"/> that specifies the cells to merge with the specified cell range.
        /// </summary>
        /// <param name="grid">Source <see cref="C1FlexGrid"/> control.</param>
        /// <param name="cellType">Source cell range type.</param>
        /// <param name="rng">Cell range to merge.</param>
        /// <returns>A <see cref="CellRange"/> that specifies the cells to merge with the specified cell range.</returns>
        public virtual CellRange GetMergedRange(C1FlexGrid grid, CellType cellType, CellRange rng)
        {
            // make sure merge request is in range
            GridPanel panel = null;
            switch (cellType)
            {
                case CellType.ColumnHeader:
                    panel = grid.ColumnHeaders;
                    break;
                case CellType.RowHeader:
                    panel = grid.RowHeaders;
                    break;
                case CellType.TopLeft:
                    panel = grid.TopLeftCells;
                    break;
                case CellType.Cell:
                    var editor = grid.ActiveEditor;
                    // While an editor is open, a request inside the editor's range returns that
                    // range, so the merged area does not change under the editor.
                    if (editor != null)
                    {
                        // keep the range being edited as it is
                        if (grid.EditorRange.Contains(rng)) return grid.EditorRange;
                    }

                    // Data cells are returned unmerged whenever GetChildItemsPropertyInfo returns
                    // a value.
                    if (grid.GetChildItemsPropertyInfo() != null)
                    {
                        return rng;
                    }

                    panel = grid.Cells;
                    break;
                // Any other cell type is returned unchanged.
                default:
                    return rng;
            }

            return GetMergedRange(grid, panel, rng);
        }

        private CellRange GetMergedRange(C1FlexGrid grid, GridPanel panel, CellRange rng)
        {
            int row = rng.Row;
            int col = rng.Column;

            // save stuff
            var rows = panel.Rows;
            var cols = panel.Columns;
            // The view range bounds both scans, so cells outside it are not merged.
            var vr = panel.ViewRange;
            var currentRow = rows[row];
            
            // don't merge new row template
            if (currentRow is C1.Phone.FlexGrid.NewRowTemplate)
                return rng;

            // don't merge new item row
            var ecv = grid.CollectionView as IEditableCollectionView;
            var newItem = ecv != null ? ecv.CurrentAddItem : null;
            if (newItem != null && newItem.Equals(currentRow.DataItem))
                return rng;
            
            // For a frozen column the search is limited to the frozen columns; with Frozen = 2 and
            // Count = 5 that is columns 0 to 1. The IsFrozen checks in the loops below also keep
            // frozen and scrolling cells from merging.
            bool frozenColumns = cols.IsFrozen(rng.Column);
            if (frozenColumns)
            {
                vr.Column = 0;
                vr.Column2 = Math.Min(cols.Frozen - 1, cols.Count - 1);
            }

            // Rows follow the same rule as columns.
            bool frozenRows = rows.IsFrozen(rng.Row);
            if (frozenRows)
            {
                vr.Row = 0;
                vr.Row2 = Math.Min(rows.Frozen - 1, rows.Count - 1);
            }

            // merge with autoaggregate items
            if (currentRow is GroupRow)
            {
                // Grow left while the column to the left has no aggregate and the same frozen
                // state, and the cell at the current left edge holds null.
                while (rng.Column > 0 && cols[rng.Column - 1].GroupAggregate == Aggregate.None && cols.IsFrozen(rng.Column - 1) == frozenColumns)
                {
                    if (panel[row, rng.Column] == null)
                        rng.Column = rng.Column - 1;
                    else
                        break;
                }

                // Grow right while the current right column and the next one have no aggregate,
                // the next one shares the frozen state and its cell holds null.
                while (rng.Column2 < panel.Columns.Count - 1 && cols[rng.Column2].GroupAggregate == Aggregate.None
                        && cols[rng.Column2 + 1].GroupAggregate == Aggregate.None && cols.IsFrozen(rng.Column2 + 1) == frozenColumns
                        && panel[row, rng.Column2 + 1] == null)
                {
                    rng.Column2 = rng.Column2 + 1;
                }

                return rng;
            }
            
            if (cols[col].AllowMerging)
            {
                bool isBool = C1FlexGrid.GetUnderlyingType(cols[col].DataType) == typeof(bool);
                object value = panel.GetDataFormatted(row, col);

                // Bool columns merge on any value, including null; other columns need a non-null,
                // non-empty formatted value.
                if (isBool || (value != null && !object.Equals(value, string.Empty)))
                {
                    // merge vertically
                    for (int r = row - 1; r >= vr.TopRow && rows.IsFrozen(r) == frozenRows; r--)
                    {
                        // Group rows and the row being added end the run, as does the first
                        // formatted value that differs.
                        Row dataRow = rows[r];
                        if (dataRow is GroupRow || (newItem != null && newItem.Equals(dataRow.DataItem)))
                        {
                            break;
                        }
                        var v = panel.GetDataFormatted(r, col);
                        if (!object.Equals(value, v)) break;
                        rng.Row = r;
                    }
                    for (int r = row + 1; r <= vr.BottomRow && rows.IsFrozen(r) == frozenRows; r++)
                    {
                        Row dataRow = rows[r];
                        if (dataRow is GroupRow || (newItem != null && newItem.Equals(dataRow.DataItem)))
                        {
                            break;
                        }
                        var v = panel.GetDataFormatted(r, col);
                        if (!object.Equals(value, v)) break;
                        // Example: if only rows 3 to 5 show "A" and the request is row 4, the
                        // upward scan sets Row to 3 and this scan sets Row2 to 5.
                        rng.Row2 = r;
                    }
                }
            }

            // merge horizontally
            if (rng.IsSingleCell && currentRow.AllowMerging)
            {
                // Horizontal merging only happens when no vertical merge took place and the row
                // allows merging; it uses the same equal-value test along the row.
                object value = panel.GetDataFormatted(rng.Row, rng.Column);
                if (value != null && !object.Equals(value, string.Empty))
                {
                    for (int c = col - 1; c >= vr.LeftColumn && cols.IsFrozen(c) == frozenColumns; c--)
                    {
                        var v = panel.GetDataFormatted(row, c);
                        if (!object.Equals(value, v)) break;
                        rng.Column = c;
                    }
                    for (int c = col + 1; c <= vr.RightColumn && cols.IsFrozen(c) == frozenColumns; c++)
                    {
                        var v = panel.GetDataFormatted(row, c);
                        if (!object.Equals(value, v)) break;
                        rng.Column2 = c;
                    }
                }
            }

            // The range comes back unchanged when no rule applied.
            return rng;
        }
    }
}
