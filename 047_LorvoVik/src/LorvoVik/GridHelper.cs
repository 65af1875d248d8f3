using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using LorvoVik.Options;

namespace LorvoVik
{
	/// <summary>
	/// What the program's list grids share: the font chosen in the options, selection, the
	/// context menu and tree keys.
	/// </summary>
	public static class GridHelper
	{
		public static void UpdateGridFont(C1FlexGrid grid)
		{
			ProgramOptions options = ProgramOptions.Instance;
			if (options == null)
				return;
			try
			{
				grid.Font = new Font(options.FontName, options.FontSize);
			}
			catch (System.ArgumentException)
			{
				grid.Font = new Font(ProgramOptions.c_DefFontName, ProgramOptions.c_DefFontSize);
			}
			grid.AutoSizeRows();
		}

		/// <summary>
		/// Before the context menu opens: a click on a row that is not selected selects that row alone.
		/// </summary>
		public static void ShowContextMenu(C1FlexGrid grid, ContextMenuStrip cms)
		{
			int row = grid.MouseRow;
			if (row >= grid.Rows.Fixed && row < grid.Rows.Count && !grid.Rows[row].Selected)
				grid.Select(row, grid.Cols.Fixed);
		}

		/// <summary>
		/// Left collapses the current node (or goes to its parent), Right expands it.
		/// </summary>
		public static void HandleTreeKeyDown(C1FlexGrid grid, KeyEventArgs e)
		{
			if (grid.Row < grid.Rows.Fixed || (e.KeyCode != Keys.Left && e.KeyCode != Keys.Right))
				return;
			Row row = grid.Rows[grid.Row];
			Node node = row.IsNode ? row.Node : null;
			if (e.KeyCode == Keys.Right && node != null && !node.Expanded)
				node.Expanded = true;
			else if (e.KeyCode == Keys.Left && node != null && node.Expanded)
				node.Expanded = false;
			else if (e.KeyCode == Keys.Left && row.Node != null && !row.IsNode)
				grid.Select(row.Node.Row.Index, grid.Col);
			else
				return;
			e.Handled = true;
		}

		public static bool CanSelectAll(C1FlexGrid grid)
		{
			return grid.Rows.Count > grid.Rows.Fixed;
		}

		public static bool CanCopy(C1FlexGrid grid)
		{
			return grid.Row >= grid.Rows.Fixed;
		}

		/// <summary>
		/// Selects every visible data row.
		/// </summary>
		public static void SelectAll(C1FlexGrid grid)
		{
			for (int r = grid.Rows.Fixed; r < grid.Rows.Count; r++)
				grid.Rows[r].Selected = grid.Rows[r].Visible;
		}
	}
}
