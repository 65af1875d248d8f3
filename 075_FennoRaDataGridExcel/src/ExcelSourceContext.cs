/*
 * Specializes the export source for Excel: it types Options as ExcelSaveOptions and removes image
 * columns from the exported column set.
 */
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.DataGrid.Excel
{
	internal class ExcelSourceContext : ExportSourceContext
	{
		public ExcelSourceContext(C1DataGrid dataGrid, ExcelSaveOptions options)
			: base(dataGrid, options)
		{ }

		public new ExcelSaveOptions Options
		{
			get { return (ExcelSaveOptions)base.Options; }
		}

		protected override ExportColumn CreateExportColumnIfShould(DataGridColumn column)
		{
			if (column is DataGridImageColumn) return null;
			return base.CreateExportColumnIfShould(column);
		}
	}
}
