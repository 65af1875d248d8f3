using System;
using System.Drawing;
using System.ComponentModel.Design; 
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Provides information for the GridChanged event.
	/// </summary>
	public class GridChangedEventArgs : EventArgs
	{
		/// <summary>Initializes a new instance of the <see cref="GridChangedEventArgs"/>.</summary>
		public GridChangedEventArgs() : base() 
		{}
	}
	
	/// <summary>
	/// Provides information for the BeforeMouseDown event.
	/// </summary>
	public class BeforeMouseDownEventArgs : EventArgs
	{
		/// <summary>Initializes a new instance of the <see cref="BeforeMouseDownEventArgs"/>.</summary>
		public BeforeMouseDownEventArgs() : base() 
		{}
	}
	
	/// <summary>
	/// Provides information for the DragRowCol event.
	/// </summary>
	public class DragRowColEventArgs : EventArgs
	{
		/// <summary>Initializes a new instance of the <see cref="DragRowColEventArgs"/>.</summary>
		public DragRowColEventArgs() : base() 
		{}
	}
	
	/// <summary>
	/// Provides information for the SortCol event.
	/// </summary>
	public class SortColEventArgs : EventArgs
	{
		/// <summary>Initializes a new instance of the <see cref="SortColEventArgs"/>.</summary>
		public SortColEventArgs() : base() 
		{}
	}
	
	/// <summary>
	/// Provides information for the RowColChange and RowColChanged events.
	/// </summary>
	public class RowColEventArgs : EventArgs
	{
		/// <summary>Initializes a new instance of the <see cref="RowColEventArgs"/>.</summary>
		public RowColEventArgs() : base() 
		{}
	}

	/// <summary>
	/// Provides information for the AfterScroll and BeforeScroll events.
	/// </summary>
	public class RangeEventArgs : EventArgs
	{
		/// <summary>Initializes a new instance of the <see cref="RangeEventArgs"/> class.</summary>
		public RangeEventArgs() : base() 
		{}
	}

	/// <summary>
	/// Provides information for the ValidateEdit event.
	/// </summary>
	public class ValidateEditEventArgs : EventArgs
	{
		/// <summary>Initializes a new instance of the <see cref="ValidateEditEventArgs"/> class.</summary>
		public ValidateEditEventArgs() : base() 
		{}
	}

	/// <summary>
	/// Provides information for the KeyDownEdit and KeyUpEdit events.
	/// </summary>
	public class KeyEditEventArgs : EventArgs
	{
		/// <summary>Initializes a new instance of the <see cref="KeyEditEventArgs"/> class.</summary>
		public KeyEditEventArgs() : base() 
		{}
	}

	/// <summary>
	/// Provides information for the KeyPressEdit event.
	/// </summary>
	public class KeyPressEditEventArgs : EventArgs
	{
		/// <summary>Initializes a new instance of the <see cref="KeyPressEditEventArgs"/> class.</summary>
		public KeyPressEditEventArgs() : base() 
		{}
	}
 
	/// <summary>
	/// Provides information for the Error event.
	/// </summary>
	public class GridErrorEventArgs : EventArgs
	{
		/// <summary>Initializes a new instance of the <see cref="GridErrorEventArgs"/> class.</summary>
		public GridErrorEventArgs() : base() 
		{}
	}

	/// <summary>
	/// Provides information for the OwnerDrawCell event.
	/// </summary>
	/// <remarks>
	/// <para>To replace the text to be displayed with custom text, set the property
	/// <see cref="Text"/>.</para>
	/// <para>To replace the image to be displayed with a custom image, set the property
	/// <see cref="Image"/>.</para>
	/// <para>To change the visual appearance of a specific cell you can also set the style via the
	/// <see cref="Style"/> property.</para>
	/// </remarks>
	public class OwnerDrawCellEventArgs : EventArgs
	{
		/// <summary>
		/// Text to replace output.
		/// </summary>
		public string Text 
		{ 
			// write-only (compact) property
			set { ;} 
		}

		/// <summary>
		/// The image to replace output.
		/// </summary>
		public Image Image 
		{ 
			// write-only (compact) property
			set { ;} 
		}

		/// <summary>
		/// The style to use to draw the cell.
		/// </summary>
		public CellStyle Style 
		{ 
			// write-only (compact) property
			set { ;} 
		}

		/// <summary>
		/// Draws cell using the given <see cref="DrawCellFlags"/>.
		/// </summary>
		/// <param name="flags">Flags to determine drawing style.</param>
		public void DrawCell(DrawCellFlags flags)
		{
		}

		/// <summary>
		/// Draws the cell using current graphics settings.
		/// </summary>
		public void DrawCell()
		{
		}
	}
}
