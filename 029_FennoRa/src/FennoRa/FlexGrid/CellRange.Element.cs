using System.Windows;
using System.Windows.Controls;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
    public partial struct CellRange
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CellRange"/> structure with the cells that
        /// an element of a <see cref="GridPanel"/> covers (its Grid.Row, Grid.Column and span values).
        /// </summary>
        public CellRange(UIElement e)
            : this(Grid.GetRow(e), Grid.GetColumn(e),
                   Grid.GetRow(e) + Grid.GetRowSpan(e) - 1, Grid.GetColumn(e) + Grid.GetColumnSpan(e) - 1)
        {
        }
    }
}
