/*
 * Holds the settings for an Excel export of a C1DataGrid and creates the ExcelExporter that uses
 * them. The settings are plain fields with defaults: column widths and collapsing groups below
 * detail start on, while row heights and collapsible groups start off.
 */
namespace FennoRa.DataGrid.Excel
{
	public enum ExcelFileFormat { Xlsx = 0 }

	public enum FileFormat { Xlsx = 0 }

	public class ExcelSaveOptions : SaveOptions
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ExcelSaveOptions() { }

		#region ** Properties

		private ExcelFileFormat _fileFormat;
		bool _keepColumnWidths = true;
		bool _keepRowHeights;
		bool _collapsibleGroups;
		int _collapsedGroupLevel;
		bool _collapseGroupsBelowDetail = true;

		public ExcelFileFormat FileFormat
		{
			get { return _fileFormat; }
			set { _fileFormat = value; }
		}

		public bool KeepColumnWidths
		{
			get { return _keepColumnWidths; }
			set { _keepColumnWidths = value; }
		}

		public bool KeepRowHeights
		{
			get { return _keepRowHeights; }
			set { _keepRowHeights = value; }
		}

		public bool CollapsibleGroups
		{
			get { return _collapsibleGroups; }
			set { _collapsibleGroups = value; }
		}

		public int CollapsedGroupLevel
		{
			get { return _collapsedGroupLevel; }
			set { _collapsedGroupLevel = value; }
		}

		public bool CollapseGroupsBelowDetail
		{
			get { return _collapseGroupsBelowDetail; }
			set { _collapseGroupsBelowDetail = value; }
		}

		#endregion

		#region ** internal implementation

		/// <summary>
		/// Always reports Xlsx, whatever FileFormat is set to, since Xlsx is the only value either
		/// enum defines.
		/// </summary>
		internal FennoRa.Excel.FileFormat NativeFileFormat
		{
			get { return FennoRa.Excel.FileFormat.Xlsx; }
		}

		/// <summary>
		/// Hands this same options instance, not a copy, to the new exporter.
		/// </summary>
		internal override ExporterBase CreateExporter(C1DataGrid dataGrid)
		{
			return new ExcelExporter(dataGrid, this);
		}

		#endregion
	}
}
