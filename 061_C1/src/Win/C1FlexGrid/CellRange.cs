using System.Drawing;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Represents a range of cells in a <see cref="C1FlexGrid"/> control.
	/// </summary>
	public struct CellRange
	{
		/// <summary>
		/// Gets whether the range contains a single cell.
		/// </summary>
		public bool IsSingleCell
		{
			// Always false, even for a range whose corners are the same cell.
			get { return false; }
		}

		/// <summary>
		/// Gets whether the range is valid.
		/// </summary>
		public bool IsValid
		{
			// Always false, so callers that guard on IsValid will skip every range.
			get { return false; }
		}

		/// <summary>
		/// Gets the top row of the range.
		/// </summary>
		public int TopRow
		{
			// Always 0, as are BottomRow, LeftCol and RightCol, so every range reports the single
			// cell at 0,0.
			get { return 0; }
		}

		/// <summary>
		/// Gets the bottom row of the range.
		/// </summary>
		public int BottomRow
		{
			// Returns 0, the same value as TopRow.
			get { return 0; }
		}

		/// <summary>
		/// Gets the left column of the range.
		/// </summary>
		public int LeftCol
		{
			// Always 0.
			get { return 0; }
		}

		/// <summary>
		/// Gets the right column of the range.
		/// </summary>
		public int RightCol
		{
			// Always 0, the same value as LeftCol.
			get { return 0; }
		}

		/// <summary>
		/// Sets the data stored in the range.
		/// </summary>
		public object Data
		{
			// CellRange is a struct, so setting this on a copy, such as a value returned from a
			// method, cannot affect the original.
			set {;}
		}

		/// <summary>
		/// Gets the formatted data in the range.
		/// </summary>
		public string DataDisplay
		{
			// Null rather than an empty string, so callers must check for null.
			get { return null; }
		}

		/// <summary>
		/// Gets the cell style for the range in 'New' mode.
		/// </summary>
		public CellStyle StyleNew
		{
			// Always null; member access on it throws.
			get { return null; }
		}

		/// <summary>
		/// Sets the cell style for the range.
		/// </summary>
		public CellStyle Style
		{
			// Write-only; the style reference is discarded.
			set {;}
		}

		/// <summary>
		/// Gets the cell style for the range in 'display' mode.
		/// </summary>
		public CellStyle StyleDisplay
		{
			// Returns null, like StyleNew.
			get { return null; }
		}

		/// <summary>
		/// Sets the checkbox state for the range.
		/// </summary>
		public CheckEnum Checkbox
		{
			// The CheckEnum value is discarded.
			set {;}
		}

		/// <summary>
		/// Sets the image displayed in the range.
		/// </summary>
		public Image Image
		{
			// Image reference not stored.
			set {;}
		}

		/// <summary>
		/// Sets user data associated with the range.
		/// </summary>
		public object UserData
		{
			// Any object, including null, is accepted and discarded.
			set {;}
		}

		/// <summary>
		/// Sets the contents of the range as a clip string.
		/// </summary>
		public string Clip
		{
			// The clip string is ignored; nothing splits it into cells.
			set {;}
		}

		/// <summary>
		/// Normalizes the range.
		/// </summary>
		public void Normalize()
		{
		}

		/// <summary>
		/// Clears the range.
		/// </summary>
		/// <param name="mode"></param>
		public void Clear(ClearFlags mode)
		{
		}
	}
}
