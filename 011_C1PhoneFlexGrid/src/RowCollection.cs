using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Represents a collection of <see cref="Row"/> objects in a <see cref="C1FlexGrid"/> control.
    /// </summary>
    public class RowCollection : RowColCollection<Row>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RowCollection"/> class.
        /// </summary>
        /// <param name="panel">Parent panel object.</param>
        /// <param name="defaultSize">Default row coordinate.</param>
        internal RowCollection(GridPanel panel, int defaultSize) : base(panel, defaultSize)
        {
        }

        //--------------------------------------------------------------------------
        #region ** object model

        /// <summary>
        /// Returns a sequence of objects bound to the rows within a given range.
        /// </summary>
        /// <param name="rng">A <see cref="CellRange"/> object.</param>
        /// <returns>A sequence of objects.</returns>
        public IEnumerable GetDataItems(CellRange rng)
        {
            // The range is walked inclusively. The caller must keep it inside the collection.
            for (int r = rng.TopRow; r <= rng.BottomRow; r++)
            {
                var row = this[r];
                // Group rows are skipped, so the sequence can be shorter than the range.
                if (!(row is GroupRow))
                {
                    yield return row.DataItem;
                }
            }
        }

        /// <summary>
        /// Returns a list of selected <see cref="Row"/> objects.
        /// </summary>
        public List<Row> Selected
        {
            get 
            {
                var rows = Grid.Rows;
                var rng = Grid.Selection;
                var mode = Grid.SelectionMode;
                var list = new List<Row>();
                for (int r = 0; r < rows.Count; r++)
                {
                    // In ListBox mode only the rows flagged as Selected count. In other modes,
                    // rows inside the current selection range count as well.
                    if (rows[r].Selected || (mode != SelectionMode.ListBox && rng.ContainsRow(r)))
                    {
                        list.Add(rows[r]);
                    }
                }
                return list;
            }
        }
        #endregion
    }
}
