using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using FennoRa;
using C1.Util;

namespace FennoRa.FlexGrid
{
    /// <summary>
    /// Contains a collection of <see cref="Row"/> objects.
    /// </summary>
    /// <remarks>
    /// <para>You may access rows by index, but it is recommended that you use the
    /// <see cref="GetDataItems"/> method instead. The
    /// <see cref="GetDataItems"/> method ignores rows that are part
    /// of the flex grid but are not directly derived from the data source.
    /// These rows include <see cref="GroupRow"/> rows, and the current
    /// <see cref="NewRowTemplate"/> (if any).</para>
    /// </remarks>
    public class RowCollection : RowColCollection<Row>
    {
        internal RowCollection(GridPanel panel, int defaultSize) : base(panel, defaultSize) {}
        /// <summary>
        /// Gets the business/data objects associated with rows in a given range.
        /// </summary>
        /// <param name="rng">Row range whose data items are needed.</param>
        /// <returns>A list of data objects associated with the given rows.</returns>
        /// <remarks>
        /// This method is used to retrieve the data items associated with a
        /// selected range (usually in order to delete rows or copy data to the
        /// clipboard).
        /// 
        /// Unlike using the <see cref="Item"/> property to access the rows directly,
        /// this method ignores <see cref="GroupRow"/> rows, which have no data items
        /// associated with them.
        /// </remarks>
        public IEnumerable GetDataItems(CellRange rng)
        {
            // Both ends are inclusive. Iteration is deferred, so rows are read when enumerated,
            // not when the method is called. Only GroupRow is skipped: rows such as a new-row
            // template are still yielded, and their DataItem may be null.
            for (int r = rng.TopRow; r <= rng.BottomRow; r++)
            {
                Row row = this[r];
                if (!(row is GroupRow))
                {
                    yield return row.DataItem;
                }
            }
        }

        /// <summary>
        /// Gets a collection with all the row selected, even when the <see cref="C1FlexGrid.SelectionMode"/> is not
        /// <see cref="SelectionMode.ListBox" />.
        /// </summary>
        public List<Row> Selected
        {
            get
            {
                // Reads the grid's Rows rather than this collection. A new list is built on every
                // access.
                var rows = Grid.Rows;
                var rng = Grid.Selection;
                bool listBox = Grid.SelectionMode == SelectionMode.ListBox;

                var list = new List<Row>();
                for (int r = 0; r < rows.Count; r++)
                {
                    // In ListBox mode only the per-row Selected flag counts. In other modes, rows
                    // inside the selection range are added too, without duplicates.
                    if (rows[r].Selected || (!listBox && rng.ContainsRow(r)))
                    {
                        list.Add(rows[r]);
                    }
                }
                return list;
            }
        }
    }
}
