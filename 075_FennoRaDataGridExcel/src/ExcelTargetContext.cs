/*
 * Carries mutable write-position state for an Excel export: target sheet, row and column offsets,
 * content indent and current group level.
 */
namespace FennoRa.DataGrid.Excel
{
	using XLSheet = global::FennoRa.Excel.XLSheet;

	internal class ExcelTargetContext
	{
		#region ** properties

		public int HorzOffset { get; set; }

		public int VertOffset { get; set; }

		public int ContentIndent { get; set; }

		public XLSheet Sheet { get; set; }

		public int GroupLevel { get; set; }

		#endregion

	}
}
