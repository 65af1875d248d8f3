using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Remoting.Messaging;
using Microsoft.CompactFramework.Design;
using C1.Win.C1FlexGrid.Util;

namespace C1.Win.C1FlexGrid 
{
	/// <summary>
	/// Represents a grid control.
	/// </summary>
	[DesignTimeVisible(true)]
	[Microsoft.CompactFramework.Design.ToolboxBitmap("typeof(C1.Win.C1FlexGrid.C1FlexGrid)")]
	[DesktopCompatible(true)]
	[DesignerAttribute("C1.Win.C1FlexGrid.Design.Designer,C1.CF.C1FlexGrid.3.Designer")]
	public class C1FlexGrid : C1FlexGridBase
	{
		/// <summary>
		/// Creates a new instance of the <see cref="C1FlexGrid"/> class.
		/// </summary>
		public C1FlexGrid() : base() 
		{; }

		/// <summary>
		/// Determines whether cells with the same contents should be merged.
		/// </summary>
        [
        Category("Behavior"),
        Description("Determines whether cells with the same contents should be merged."),
		Browsable(true)
        ]
		public AllowMergingEnum AllowMerging
		{
			// The AllowMergingEnum value chosen in the designer is discarded by this setter.
			set {;}
		}

		/// <summary>
		/// Sets or clears the checkbox flags for a cell.
		/// </summary>
		/// <param name="row">Row number</param>
		/// <param name="col">Column number</param>
		/// <param name="value">Defines the check state of the current cell.</param>
		public override void SetCellCheck(int row, int col, CheckEnum value) 
		{; }

		/// <summary>
		/// Invalidates a range of cells and causes it to be redrawn.
		/// </summary>
		/// <param name="range">A <see cref="CellRange"/> that specifies the range of cells to invalidate.</param>
		public override void Invalidate(CellRange range)
		{
		}

		/// <summary>
		/// Draws a row of cells.
		/// </summary>
		/// <param name="e">A PaintEventArgs containing graphics information.</param>
		/// <param name="row">Row to draw.</param>
		protected override void DrawRow(PaintEventArgs e, int row)
		{
		}
	}
}
