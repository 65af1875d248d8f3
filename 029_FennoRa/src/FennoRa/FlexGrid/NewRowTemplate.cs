using System.Windows;
using FennoRa;
using C1.Util;

namespace FennoRa.FlexGrid
{
    /// <summary>
    /// Represents a default template for new rows in the bound grid.
    /// </summary>
    public class NewRowTemplate : BoundRow
    {
        /// <summary>
        /// Only the grid can create this template; the base constructor receives null.
        /// </summary>
        internal NewRowTemplate() : base(null)
        {
        }
    }
}
