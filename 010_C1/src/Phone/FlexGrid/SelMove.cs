/*
 * Internal set of selection moves: single steps, pages, ends and cell-by-cell steps.
 */
namespace C1.Phone.FlexGrid
{
    // direction to move selection
    internal enum SelMove
    {
        None,
        Next,
        Previous,
        NextPage,
        PreviousPage,
        Home,
        End,
        NextCell,
        PreviousCell
    }
}
