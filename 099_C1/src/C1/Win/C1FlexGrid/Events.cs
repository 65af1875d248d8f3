namespace C1.Win.C1FlexGrid
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using C1.Win.C1FlexGrid.Util.Styles;

	#region BeforeMouseDownEventArgs class
	/// <summary>
	/// Represents the method that will handle the <see cref="C1FlexGrid.BeforeMouseDown"/> event.
	/// </summary>
	public class BeforeMouseDownEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the state of the mouse buttons.
		/// </summary>
		public readonly MouseButtons	Button;

		/// <summary>
		/// Gets the number of times the mouse button was pressed and released.
		/// </summary>
		public readonly int				Clicks;

		/// <summary>
		/// Gets the x-coordinate of a mouse click, in pixels.
		/// </summary>
		public readonly int				X;

		/// <summary>
		/// Gets the y-coordinate of a mouse click, in pixels.
		/// </summary>
		public readonly int				Y;

		/// <summary>
		/// Gets a signed count of the number of detents the mouse wheel has rotated.
		/// </summary>
		public readonly int				Delta;

		/// <summary>
		/// Gets or sets a value indicating whether the current action will be canceled.
		/// </summary>
		public bool						Cancel;

		/// <summary>
		/// Copies the button, click count, position and wheel delta from the mouse arguments.
		/// </summary>
		internal BeforeMouseDownEventArgs(MouseEventArgs e)
		{
			Button = e.Button;
			Clicks = e.Clicks;
			X = e.X;
			Y = e.Y;
			Delta = e.Delta;
			// Cancel starts as false; a handler sets it to true to stop the default mouse action.
			Cancel = false;
		}
	}
	#endregion

	#region DragRowColEventArgs class
	/// <summary>
	/// Represents the method that will handle the row and column drag and drop events.
	/// </summary>
	public class DragRowColEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the position of a row or column being moved.
		/// </summary>
		public readonly int	Row, Col;

		/// <summary>
		/// Gets or sets the position to which a row or column is being moved.
		/// </summary>
		public int Position;

		/// <summary>
		/// Gets or sets a value indicating whether the move should be canceled.
		/// </summary>
		public bool Cancel;

		internal DragRowColEventArgs(int row, int col, int position)
		{
			this.Row = row;
			this.Col = col;
			this.Position = position;
			// Cancel starts as false; a handler may also change Position to send the row or column
			// somewhere else.
			this.Cancel = false;
		}
	}
	#endregion

	#region SortColEventArgs class
	/// <summary>
	/// Represents the method that will handle the <see cref="C1FlexGrid.BeforeSort"/> 
	/// and <see cref="C1FlexGrid.AfterSort"/> events.
	/// </summary>
	public class SortColEventArgs : EventArgs
	{
		/// <summary>
		/// Gets a column being sorted.
		/// </summary>
		public readonly int 		Col;

		/// <summary>
		/// Gets or sets a flags structure with sorting options.
		/// Combine values with the OR bitwise operator.
		/// </summary>
		public SortFlags 			Order;

		/// <summary>
		/// Gets or sets a value indicating whether the current action will be canceled.
		/// </summary>
		public bool					Cancel;

		/// <summary>
		/// Gets or sets a value indicating whether the grid should sort the column or if the users
		/// provided a custom sort method for that column.
		/// </summary>
		public bool					Handled;

		internal SortColEventArgs(int col, SortFlags order)
		{
			Col = col;
			Order = order;
			// Both flags start as false; setting Handled means the handler sorted the column
			// itself.
			Cancel = Handled = false;
		}
	}
	#endregion

	#region  RowColEventArgs class
	/// <summary>
	/// Represents the method that will handle row and column events.
	/// </summary>
	public class RowColEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the row being entered or exited.
		/// </summary>
		public readonly int Row;

		/// <summary>
		/// Gets the column being entered or exited.
		/// </summary>
		public readonly int Col;

		/// <summary>
		/// Gets or sets a value indicating whether the current action will be canceled.
		/// </summary>
		public bool			Cancel;

		internal RowColEventArgs(int row, int col)
		{
			this.Row = row;
			this.Col = col;
			// Cancel starts as false; a handler sets it to true to block entering or leaving the
			// cell.
			Cancel = false;
		}
	}
	#endregion

	#region RangeEventArgs class
	/// <summary>
	/// Represents the method that will handle the <see cref="C1FlexGrid.BeforeSelChange"/>
	/// and <see cref="C1FlexGrid.AfterSelChange"/> events.
	/// </summary>
	public class RangeEventArgs : EventArgs
	{
	/// <summary>
	/// Gets a <see cref="CellRange"/> object that represents the original, current selection.
	/// </summary>
		public readonly CellRange	OldRange;

		/// <summary>
		/// Gets a <see cref="CellRange"/> object that represents the new, future selection.
		/// </summary>
		public readonly CellRange	NewRange;

		/// <summary>
		/// Gets or sets a value indicating whether the selection should change.
		/// </summary>
		public bool					Cancel;

		internal RangeEventArgs(CellRange rgOld, CellRange rgNew)
		{
			OldRange = rgOld;
			NewRange = rgNew;
			// Cancel starts as false; setting it to true keeps OldRange as the selection.
			Cancel = false;
		}
	}
	#endregion

	#region KeyEditEventArgs class
	/// <summary>
	/// Represents the method that will handle the <see cref="C1FlexGrid.KeyDownEdit"/> 
	/// and <see cref="C1FlexGrid.KeyUpEdit"/> events.
	/// </summary>
	public class KeyEditEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the row of the cell being edited.
		/// </summary>
		public readonly int Row;

		/// <summary>
		/// Gets the column of the cell being edited.
		/// </summary>
		public readonly int Col;

		/// <summary>
		/// Gets the value of a key that was pressed.
		/// </summary>
		public readonly int KeyValue;

		/// <summary>
		/// Gets the value of a key code that was pressed.
		/// </summary>
		public readonly Keys KeyCode;

		/// <summary>
		/// Gets the value of a key data that was pressed.
		/// </summary>
		public readonly Keys KeyData;

		/// <summary>
		/// Gets a value that combines all of the possible modifier flags.
		/// </summary>
		public readonly Keys Modifiers;

		/// <summary>
		/// Gets a value that indicates whether the ALT key was pressed.
		/// </summary>
		public readonly bool Alt;

		/// <summary>
		/// Gets a value that indicates whether the CTRL key was pressed.
		/// </summary>
		public readonly bool Control;

		/// <summary>
		/// Gets a value that indicates whether the SHIFT key was pressed.
		/// </summary>
		public readonly bool Shift;

		/// <summary>
		/// Gets or sets a value indicating whether the event has been handled.
		/// </summary>
		public bool Handled;

		internal KeyEditEventArgs(int row, int col, KeyEventArgs e)
		{
			this.Row = row;
			this.Col = col;
			this.Alt = e.Alt;
			this.Shift = e.Shift;
			this.Control = e.Control;
			this.KeyCode = e.KeyCode;
			this.KeyData = e.KeyData;
			this.KeyValue = e.KeyValue;
			this.Modifiers = e.Modifiers;
			// Handled starts as false; the editors return as soon as the view reports the key as
			// handled.
			this.Handled = false;
		}
	}
	#endregion

	#region KeyPressEditEventArgs class
	/// <summary>
	/// Represents the method that will handle the <see cref="C1FlexGrid.KeyPressEdit"/> event.
	/// </summary>
	public class KeyPressEditEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the row of the cell being edited.
		/// </summary>
		public readonly int			Row;

		/// <summary>
		/// Gets the column of the cell being edited.
		/// </summary>
		public readonly int			Col;

		/// <summary>
		/// Gets or sets the character corresponding to the key pressed.
		/// </summary>
		public char					KeyChar;

		/// <summary>
		/// Gets or sets a value indicating whether the event has been handled.
		/// </summary>
		public bool					Handled;

		internal KeyPressEditEventArgs(int row, int col, KeyPressEventArgs e)
		{
			this.Row = row;
			this.Col = col;
			this.KeyChar = e.KeyChar;
			// KeyChar can be changed by a handler; Handled set to true stops further handling of
			// the key.
			this.Handled = false;
		}
	}
	#endregion

	#region ValidateEditEventArgs class
	/// <summary>
	/// Represents the method that will handle the <see cref="C1FlexGrid.ValidateEdit"/> event.
	/// </summary>
	public class ValidateEditEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the row being edited.
		/// </summary>
		public readonly int			Row;

		/// <summary>
		/// Gets the column being edited.
		/// </summary>
		public readonly int			Col;


		/// <summary>
		/// Gets the state of the check box.
		/// </summary>
		public readonly CheckEnum	Checkbox;
		
		/// <summary>
		/// Gets or sets a value indicating whether the validation will be canceled.
		/// </summary>
		public bool					Cancel;

		internal ValidateEditEventArgs(int row, int col, CheckEnum check)
		{
			this.Row = row;
			this.Col = col;
			this.Checkbox = check;
			// Cancel starts as false; setting it to true rejects the value and keeps the editor
			// open.
			this.Cancel = false;
		}
	}
	#endregion

	#region GridErrorEventArgs class
	/// <summary>
	/// Represents the method that will handle the <see cref="C1FlexGrid.Error"/> event.
	/// </summary>
	public class GridErrorEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the index of the row to which the exception applies.
		/// </summary>
		public readonly int			Row;

		/// <summary>
		/// Gets the index of the column to which the exception applies.
		/// </summary>
		public readonly int			Col;

		/// <summary>
		/// Gets an exception that occurred.
		/// </summary>
		public readonly Exception	Exception;

		/// <summary>
		/// Gets or sets a value indicating whether the error should be raised. The
		/// default value for this property is <b>false</b>.
		/// </summary>
		public bool					Handled;

		internal GridErrorEventArgs(int row, int col, Exception exception, bool handled)
		{
			this.Row = row;
			this.Col = col;
			this.Exception = exception;
			// The caller chooses the initial Handled value, so it is not always false.
			this.Handled = handled;
		}
	}
	#endregion

	#region OwnerDrawCellEventArgs
	/// <summary>
	/// Represents the method that will handle the <see cref="C1FlexGrid.OwnerDrawCell"/>,
	/// <see cref="C1FlexGrid.DrawCell"/>, and <see cref="C1FlexGrid.DrawCellTooltip"/> events.
	/// </summary>
	public class OwnerDrawCellEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the Graphics object used to draw a cell.
		/// </summary>
		public readonly Graphics	Graphics;

		/// <summary>
		/// Gets the index of the row being drawn.
		/// </summary>
		public readonly int			Row;

		/// <summary>
		/// Gets the index of the column being drawn.
		/// </summary>
		public readonly int			Col;

		/// <summary>
		/// Gets the Rectangle that represents the bounding rectangle of a cell being 
		/// drawn in pixels.
		/// </summary>
		public readonly Rectangle	Bounds;

		/// <summary>
		/// Gets or sets a value indicating whether the method handled the event.
		/// The default value is <b>false</b>.
		/// </summary>
		public bool					Handled;

		internal C1FlexGridBase		_view;
		internal string				_text;
		internal Image				_image;
		internal CellStyle			_cellStyle;
		/// <summary>
		/// Set when a handler changes Text, Image or Style.
		/// </summary>
		internal bool				_dirty;

		//need of DrawCellEventArgs' constructor
		//(Optimized by calculating attributes beforehand)
		internal OwnerDrawCellEventArgs(
			C1FlexGridBase view,
			Graphics g,
			int row,
			int col,
			CellStyle s,
			Rectangle rc,
			string text,
			Image img)
		{
			_view = view;
			this.Graphics = g;
			this.Row = row;
			this.Col = col;
			this.Bounds = rc;
			this.Handled = false;
			_cellStyle = s;
			_text = text;
			_image = img;
			_dirty = false;
		}

		/// <summary>
		/// Gets or sets the text displayed in this cell.
		/// </summary>
		public string Text
		{
			get {return _text;}
			// Setting any of the three drawing properties marks the arguments as changed.
			set {_text = value;_dirty=true;}
		}

		/// <summary>
		/// Gets or sets the image of the cell. 
		/// </summary>
		/// <remarks>
		/// This property overrides the <see cref="CellImage"/> property of the grid. The
		/// default value is <b>null</b>
		/// </remarks>
		public Image Image
		{
			get {return _image;}
			set {_image = value; _dirty = true;}
		}

		/// <summary>
		/// Gets or sets the style used to draw this cell.
		/// </summary>
		public CellStyle Style
		{
			get {return _cellStyle;}
			set {_cellStyle = value;_dirty=true;}
		}

		/// <summary>
		/// Draws the cell with given flags.
		/// </summary>
		/// <param name="flags">Flags specifying drawing options.</param>
		/// <remarks>
		/// If the event handler has changed the style or the parent of the style,
		/// the original style is restored after the call to this method.
		/// </remarks>
		public void DrawCell(DrawCellFlags flags)
		{
			// Retain the current properties of the style.
			Style _cs = _cellStyle._style;
			bool restoreBack = false;
			//See if there is any change in the style or its parent. If so save it and reset it.
			C1.Win.C1FlexGrid.Util.Styles.Style _localStyle = _view.GetStyleDisplay(Row, this.Col);
			C1.Win.C1FlexGrid.Util.Styles.Style _parentStyle = _cs.GetParent();
			// The style's parent is swapped only when the display style is neither the style
			// itself nor its current parent; otherwise drawing uses the style as it is.
			if(
				(	(!_localStyle.Equals(_cs)) && (!_localStyle.Equals(_parentStyle))	) 
				)
			{
				restoreBack = true;
				// The display style becomes a temporary parent, so values the handler did not set
				// come from the cell's display style.
				_cs.SetParent(_localStyle,false);
			}
			this._view.DrawCellBase(
				this.Graphics,
				this.Row,
				this.Col,
				_cs,
				this.Bounds,
				this.Text,
				this.Image,
				flags);
			// Handled is set after drawing so the grid does not draw the cell a second time.
			this.Handled = true;
			//Restore the Style properties.
			if(restoreBack == true)
			{
				// The original parent is put back after drawing so the shared style is left as it
				// was.
				_cs.SetParent(_parentStyle, false);
			}			
		}

		/// <summary>
		/// Draws the cell.
		/// </summary>
		/// <remarks>
		/// If the event handler has changed the style or the parent of the style,
		/// the original style is restored after the call to this method.
		/// </remarks>
		public void DrawCell()
		{
			this.DrawCell(DrawCellFlags.All);
		}
	}
	#endregion
}
