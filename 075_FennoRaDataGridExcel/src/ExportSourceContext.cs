/*
 * Takes a snapshot of a C1DataGrid's export-relevant settings and walks its rows as a forward-only
 * cursor. The constructor reads culture, background, header and grid line visibility once, then
 * builds the ordered list of exported columns. Callers then call MoveNext and, after each true
 * result, read CurrentRow, CurrentAsGroupRow and CurrentRowIndex.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Globalization;

namespace FennoRa.DataGrid.Excel
{
	internal class ExportSourceContext
	{
		readonly C1DataGrid _dataGrid;
		readonly SaveOptions _options;
		readonly ExportColumnCollection _exportColumns;
		readonly int _groupCount;
		readonly Stack<int> _levelIndices = new Stack<int>();
		DataGridRow _currentRow;
		readonly Brush _substrateBrush;
		readonly bool _showColumnHeaders;
		readonly bool _showVertGridLines, _showHorzGridLines;
		readonly CultureInfo _culture;

		public ExportSourceContext(C1DataGrid dataGrid, SaveOptions options)
		{
			_dataGrid = dataGrid;
			_options = options;
			_culture = new CultureInfo(dataGrid.Language.IetfLanguageTag);
			_exportColumns = new ExportColumnCollection();
			_groupCount = dataGrid.GroupedColumns.Length;
			// A null Background falls back to a white SolidColorBrush, so SubstrateBrush is never
			// null.
			_substrateBrush = dataGrid.Background ?? new SolidColorBrush(Colors.White);

			var visibilityValue = dataGrid.HeadersVisibility;
			_showColumnHeaders = (visibilityValue == DataGridHeadersVisibility.All ||
				visibilityValue == DataGridHeadersVisibility.Column);
			var gridLinesValue = dataGrid.GridLinesVisibility;
			_showHorzGridLines = (gridLinesValue == DataGridGridLinesVisibility.All ||
				gridLinesValue == DataGridGridLinesVisibility.Horizontal);
			_showVertGridLines = (gridLinesValue == DataGridGridLinesVisibility.All ||
				gridLinesValue == DataGridGridLinesVisibility.Vertical);

			FillExportColumns();
			// An index of -1 places the cursor before the first row, so the first MoveNext lands
			// on row 0.
			CurrentRowIndex = -1;
		}

		#region Properties

		public C1DataGrid DataGrid
		{
			get { return _dataGrid; }
		}

		public SaveOptions Options
		{
			get { return _options; }
		}

		public CultureInfo Culture
		{
			get { return _culture; }
		}

		public ExportColumnCollection ExportColumns
		{
			get { return _exportColumns; }
		}

		public int GroupCount
		{
			get { return _groupCount; }
		}

		public Brush SubstrateBrush
		{
			get { return _substrateBrush; }
		}

		public bool ShowColumnHeaders
		{
			get { return _showColumnHeaders; }
		}

		public bool ShowVertGridLines
		{
			get { return _showVertGridLines; }
		}

		public bool ShowHorzGridLines
		{
			get { return _showHorzGridLines; }
		}

		public DataGridRow CurrentRow
		{
			get { return _currentRow; }
			private set
			{
				_currentRow = value;
				// Kept in step with CurrentRow. It is null whenever the current row is not a group
				// row or the cursor is past the end.
				CurrentAsGroupRow = value as DataGridGroupRow;
			}
		}

		public DataGridGroupRow CurrentAsGroupRow { get; private set; }

		public int CurrentRowIndex { get; private set; }

		#endregion

		/// <summary>
		/// Advances over DataGrid.Rows in index order. After the last row it clears CurrentRow and
		/// returns false, and further calls keep raising the index. Example: with 3 rows, the calls
		/// return true at indexes 0, 1 and 2, and false at 3.
		/// </summary>
		public bool MoveNext()
		{
			CurrentRowIndex++;
			if (CurrentRowIndex < DataGrid.Rows.Count)
			{
				CurrentRow = DataGrid.Rows[CurrentRowIndex];
				return true;
			}
			CurrentRow = null;
			return false;
		}

		#region ** Export column builder

		/// <summary>
		/// Hidden or collapsed columns are skipped. Returning null leaves a column out of the
		/// export.
		/// </summary>
		protected virtual ExportColumn CreateExportColumnIfShould(DataGridColumn column)
		{
			if (column.Visibility != Visibility.Visible) return null;

			var accessor = ColumnValueAccessorFactory.CreateAccessor(column);
			if (accessor == null) return null;

			return new ExportColumn(column, accessor);
		}

		private void FillExportColumns()
		{
			_exportColumns.Clear();
			// Sorting a copy leaves the grid's own Columns collection untouched. List.Sort is not
			// stable, so columns with equal DisplayIndex may come out in any order.
			var dataGridColumns = new List<DataGridColumn>(DataGrid.Columns);
			dataGridColumns.Sort(CompareColumnOrder);
			foreach (var gridColumn in dataGridColumns)
			{
				var exportColumn = CreateExportColumnIfShould(gridColumn);
				if (exportColumn != null)
					_exportColumns.Add(exportColumn);
			}
		}

		private static int CompareColumnOrder(DataGridColumn x, DataGridColumn y)
		{
			return x.DisplayIndex - y.DisplayIndex;
		}

		private enum IteratorState
		{
			NotStarted,
			Started,
			Finished
		}

		#endregion
	}
}
