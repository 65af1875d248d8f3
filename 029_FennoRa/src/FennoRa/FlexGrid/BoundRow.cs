#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
    /// <summary>
    /// Represents a row in a 
    /// <see cref="FennoRa.FlexGrid.C1FlexGrid"/> control that is based
    /// on a data item.
    /// </summary>
    /// <remarks>
    /// You don't normally use instances of <see cref="T:BoundRow"/> to access
    /// grid data. Instead, you use the <see cref="P:FennoRa.FlexGrid.GridPanel.Item(System.Int32,System.Int32)"/> 
    /// property to read and write data values directly from and to the grid.
    /// Instances of the <see cref="T:BoundRow"/> class are interesting because they
    /// can be used to get information about rows such as the associated data
    /// item, the index of the row, and the grid rendering properties (font, 
    /// header text, color, etc).
    /// </remarks>
    public class BoundRow : Row
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BoundRow"/> class.
        /// </summary>
        /// <param name="dataItem">Item to which this row is bound.</param>
        public BoundRow(object dataItem)
        {
            // The item passed here is the row's data item. BoundRow adds no other state or
            // behaviour to Row.
            DataItem = dataItem;
        }
    }
}
