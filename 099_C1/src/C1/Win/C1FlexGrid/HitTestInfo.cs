using System;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Windows.Forms;
using C1.Win.C1FlexGrid.Util.Styles;
using System.ComponentModel.Design;
#if LT2005
using System.Windows.Forms.Design;
#endif

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// The HitTestInfo structure represents information about an x-y location
	/// in a <see cref="C1FlexGrid"/> control.
	/// </summary>
	public struct HitTestInfo
	{
		/// <summary>
		/// Returns the zero-based row index for the cell at the specified coordinates,
		/// or -1 if the coordinates are not within the control's grid area.
		/// </summary>
		public readonly int Row;

		/// <summary>
		/// Returns the zero-based column index for the cell at the specified coordinates,
		/// or -1 if the coordinates are not within the control's grid area.
		/// </summary>
		public readonly int Column;

		/// <summary>
		/// Gets the coordinates given to the <see cref="C1FlexGrid.HitTest(int,int)"/> method.
		/// </summary>
		public readonly int X;
		/// <summary>
		/// Gets the coordinates given to the <see cref="C1FlexGrid.HitTest(int,int)"/> method.
		/// </summary>
		public readonly int Y;

		/// <summary>
		/// Gets the <see cref="C1.Win.C1FlexGrid.HitTestTypeEnum"/> value that describes what area of the control the mouse is positioned over.
		/// </summary>
		public readonly HitTestTypeEnum Type;

		internal HitTestInfo(int x, int y, int row, int col, HitTestTypeEnum type)
		{
			Row = (row < 0 ? -1 : row);
			Column = (col < 0 ? -1 : col);
			X = x;
			Y = y;
			Type = type;
		}
	}
}
