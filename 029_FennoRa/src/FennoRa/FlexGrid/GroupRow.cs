using System;
using System.Collections;
using System.Windows;
using System.Windows.Data;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
    /// <summary>
    /// Represents a <see cref="Row"/> that is used to present grouping
    /// information.
    /// </summary>
    /// <remarks>
    /// Normally group rows are are generated automatically based on grouping information reported by
    /// the <see cref="CollectionView"/> that is the grid's data source.
    /// <para>
    /// You can style the grid's group rows by using the <see cref="RowCol.HeaderFontFamily"/>, 
    /// <see cref="RowCol.HeaderBackground"/>, <see cref="RowCol.HeaderForeground"/>, and
    /// <see cref="RowCol.HeaderVerticalAlignment"/> properties.
    /// </para>
    /// </remarks>
    public class GroupRow : Row
    {
        CollectionViewGroup _groupData;
        int _level = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupRow"/> class.
        /// </summary>
        public GroupRow()
        {
            // Group rows start read-only. The setting can still be changed afterwards through
            // IsReadOnly.
            IsReadOnly = true;
        }
        /// <summary>
        /// Gets or sets the group data represented by this row.
        /// </summary>
        public CollectionViewGroup Group
        {
            get { return _groupData; }
            set { _groupData = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating the nesting level of this group row.
        /// </summary>
        public int Level
        {
            get { return _level; }
            set
            {
                if (value != _level)
                {
                    // Negative values are stored as 0. The -1 start value therefore only remains
                    // while Level has never been assigned.
                    _level = Math.Max(0, value);
                    OnPropertyChanged("Level");
                }
            }
        }
        /// <summary>
        /// Gets a value indicating whether this group row has children.
        /// </summary>
        public bool HasChildren
        {
            get
            {
                // Rows are brought up to date before neighbours are inspected, so Index reflects
                // the current order.
                if (Grid != null && Rows != null)
                {
                    // update just in case
                    Rows.Update();

                    // find first child row
                    bool aboveData = Grid.GroupRowPosition == GroupRowPosition.AboveData;
                    // A group row's content sits after it when group rows are above the data, and
                    // before it otherwise. The row at the edge of the collection has no neighbour
                    // on that side.
                    Row firstChild = (aboveData && Index < ((System.Collections.ObjectModel.Collection<Row>)Rows).Count - 1)
                        ? ((System.Collections.ObjectModel.Collection<Row>)Rows)[Index + 1]
                        : (!aboveData && Index > 0)
                        ? ((System.Collections.ObjectModel.Collection<Row>)Rows)[Index - 1]
                        : null;

                    // if there is a child row and it's not a group, or it has a higher level, this group has children
                    var group = firstChild as GroupRow;
                    // For example, a level 0 group followed by a data row or a level 1 group has
                    // children. A level 0 group followed by another level 0 group has none.
                    return firstChild != null && (group == null || group.Level > this.Level);
                }
                // other cases (grid not initialized yet for example)
                return true;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this group row is collapsed.
        /// </summary>
        public bool IsCollapsed
        {
            get { return GetFlag(RowColFlags.Collapsed); }
            set
            {
                // Ignored while the row belongs to no collection, so neither the flag nor the
                // events change.
                if (value != IsCollapsed && Rows != null)
                {
                    SetCollapsed(value);
                }
            }
        }
        internal void SetCollapsed(bool collapsed)
        {
            // A column of -1 makes the event range refer to the group row itself rather than to
            // one cell.
            CellRangeEventArgs e = new CellRangeEventArgs(Grid.Cells, new CellRange(Index, -1));
            RowCollection rows = Rows;
            C1FlexGrid g = Rows.Grid;
            // Handlers can cancel the change, and a pending cell edit must finish first. Otherwise
            // no flags are changed.
            g.OnGroupCollapsedChanging(e);
            if (!e.Cancel && g.FinishEditing())
            {
                // get range of rows to collapse/expand
                CellRange rng = GetCellRange();

                // collapse/expand all rows in the range
                using (rows.DeferNotifications())
                {
                    bool aboveData = g == null || g.GroupRowPosition == GroupRowPosition.AboveData;
                    // The group's own flag is set first, so nested groups checked below see a
                    // consistent state.
                    SetFlag(RowColFlags.Collapsed, collapsed);
                    if (aboveData)
                    {
                        // ParentCollapsed is set on every row below the group row within its
                        // range. When a nested group is itself collapsed, r jumps to the end of
                        // that group's range, so its content keeps its hidden state when the outer
                        // group expands.
                        for (int r = rng.TopRow + 1; r <= rng.BottomRow && r > -1 && r < ((System.Collections.ObjectModel.Collection<Row>)rows).Count; r++)
                        {
                            ((System.Collections.ObjectModel.Collection<Row>)rows)[r].SetFlag(RowColFlags.ParentCollapsed, collapsed);
                            GroupRow g2 = ((System.Collections.ObjectModel.Collection<Row>)rows)[r] as GroupRow;
                            if (g2 != null && g2.IsCollapsed)
                            {
                                CellRange rng2 = g2.GetCellRange();
                                r = rng2.BottomRow;
                            }
                        }
                    }
                    else
                    {
                        // Mirror of the loop above for group rows below their data. It walks
                        // upward and jumps to the top of a collapsed nested group's range.
                        for (int r = rng.BottomRow - 1; r >= rng.TopRow && r > -1 && r < ((System.Collections.ObjectModel.Collection<Row>)rows).Count; r--)
                        {
                            ((System.Collections.ObjectModel.Collection<Row>)rows)[r].SetFlag(RowColFlags.ParentCollapsed, collapsed);
                            GroupRow g2 = ((System.Collections.ObjectModel.Collection<Row>)rows)[r] as GroupRow;
                            if (g2 != null && g2.IsCollapsed)
                            {
                                CellRange rng2 = g2.GetCellRange();
                                r = rng2.TopRow;
                            }
                        }
                    }
                }
            }
            // The collection change and the Changed event are raised whether or not the change was
            // cancelled.
            rows.OnCollectionChanged();
            g.OnGroupCollapsedChanged(e);
        }
        /// <summary>
        /// Gets the cell range associated with this group row.
        /// </summary>
        /// <remarks>
        /// The <see cref="CellRange.TopRow"/> property indicates the index of the group row itself.
        /// </remarks>
        public CellRange GetCellRange()
        {
            RowCollection rows = Rows;
            int top = Index;
            int bottom = Index;
            bool aboveData = Grid == null || Grid.GroupRowPosition == GroupRowPosition.AboveData;
            if (aboveData)
            {
                // above data: find all rows below this row that have higher level numbers
                bottom = ((System.Collections.ObjectModel.Collection<Row>)rows).Count - 1;
                for (int r = top + 1; r <= bottom; r++)
                {
                    GroupRow g = ((System.Collections.ObjectModel.Collection<Row>)rows)[r] as GroupRow;
                    if (g != null && g.Level <= Level)
                    {
                        bottom = r - 1;
                        break;
                    }
                }
            }
            else
            {
                // below data: find all rows above this row that have higher level numbers
                top = 0;
                for (int r = bottom - 1; r >= top; r--)
                {
                    GroupRow g = ((System.Collections.ObjectModel.Collection<Row>)rows)[r] as GroupRow;
                    if (g != null && g.Level <= Level)
                    {
                        top = r + 1;
                        break;
                    }
                }
            }
            // return rows that belong to this group
            return new CellRange(top, 0, bottom, ((System.Collections.ObjectModel.Collection<Column>)Grid.Columns).Count -1);
        }
        /// <summary>
        /// Gets the data items associated with this group row.
        /// </summary>
        public IEnumerable GetDataItems()
        {
            CellRange rng = GetCellRange();
            // Only the rows inside this group's range contribute data items, including rows of
            // nested groups.
            return Rows.GetDataItems(rng);
        }
    }
}
