using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace C1.Win.C1FlexGrid
{
	#region event args

    /// <summary>
    /// Defines a delegate type used to handle the <see cref="C1FlexGrid.BeforeMouseDown"/> method calls.
    /// </summary>
    /// <param name="sender">The source of the event</param>
    /// <param name="e">An <see cref="BeforeMouseDownEventArgs"/> that contains the event data.</param>
    public delegate void BeforeMouseDownEventHandler(object sender, BeforeMouseDownEventArgs e);
	/// <summary>
	/// Defines a delegate type used to handle the <see cref="C1FlexGrid.DragRowCol"/> event.
	/// </summary>
    /// <param name="sender">The source of the event</param>
    /// <param name="e">An <see cref="DragRowColEventArgs"/> that contains the event data.</param>
	public delegate void DragRowColEventHandler(object sender, DragRowColEventArgs e);
	/// <summary>
	/// Defines a delegate type used to handle the <see cref="C1FlexGrid.Error"/> event.
	/// </summary>
    /// <param name="sender">The source of the event</param>
    /// <param name="e">An <see cref="GridErrorEventArgs"/> that contains the event data.</param>
	public delegate void GridErrorEventHandler(object sender, GridErrorEventArgs e);
	/// <summary>
	/// Defines a delegate type used to handle the <see cref="C1FlexGrid.KeyEdit"/> event.
	/// </summary>
	public delegate void KeyEditEventHandler(object sender, KeyEditEventArgs e);
	/// <summary>
	/// Defines a delegate type used to handle the <see cref="C1FlexGrid.KeyPressEdit"/> event.
	/// </summary>
	public delegate void KeyPressEditEventHandler(object sender, KeyPressEditEventArgs e);
	/// <summary>
	/// Defines a delegate type used to handle the <see cref="C1FlexGrid.OwnerDrawCell"/> event.
	/// </summary>
	public delegate void OwnerDrawCellEventHandler(object sender, OwnerDrawCellEventArgs e);
	/// <summary>
	/// Defines a delegate type used to handle events that correspond to <see cref="C1.Win.C1FlexGrid.CellRange">ranges</see>.
	/// </summary>
	public delegate void RangeEventHandler(object sender, RangeEventArgs e);
	/// <summary>
	/// Defines a delegate type used to handle events that correspond to rows or columns.
	/// </summary>
	public delegate void RowColEventHandler(object sender, RowColEventArgs e);
	/// <summary>
	/// Defines a delegate type used to handle the <see cref="C1FlexGrid.SortColumn"/> and
    /// <see cref="C1FlexGrid.AfterSortColumn"/> events.
	/// </summary>
	public delegate void SortColEventHandler(object sender, SortColEventArgs e);
	/// <summary>
	/// Defines a delegate type used to handle the <see cref="C1FlexGrid.ValidateEdit"/> event.
	/// </summary>
	public delegate void ValidateEditEventHandler(object sender, ValidateEditEventArgs e);
	/// <summary>
	/// Defines a delegate type used to handle the <see cref="C1FlexGrid.GridChanged"/> event.
	/// </summary>
	public delegate void GridChangedEventHandler(object sender, GridChangedEventArgs e);

    #endregion
}
