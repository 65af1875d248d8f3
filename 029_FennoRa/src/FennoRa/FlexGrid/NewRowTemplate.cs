using System.Windows;
#if FENNORA
using FennoRa;
#endif
using C1.Util;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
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
