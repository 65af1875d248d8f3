using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Text;
using FennoRa.Excel;
using FennoRa.DataGrid;
using FennoRa.DataGrid.Summaries;
using System;
using System.Linq;

namespace FennoRa.DataGrid.Excel
{
	// generates an Excel file from the source context
	internal class ExcelExporter : ExporterBase
	{
		internal static readonly DependencyProperty PropGridColumn_HorizontalAlignment = DataGridColumn.HorizontalAlignmentProperty;
		internal static readonly DependencyProperty PropGridColumn_VerticalAlignment = DataGridColumn.VerticalAlignmentProperty;
		internal static readonly DependencyProperty PropGridBoundColumn_TextWrapping = DataGridBoundColumn.TextWrappingProperty;
		internal static readonly DependencyProperty PropControl_Background = Control.BackgroundProperty;
		internal static readonly DependencyProperty PropControl_Foreground = Control.ForegroundProperty;
		internal static readonly DependencyProperty PropControl_FontFamily = Control.FontFamilyProperty;
		internal static readonly DependencyProperty PropControl_FontSize = Control.FontSizeProperty;
		internal static readonly DependencyProperty PropControl_FontStretch = Control.FontStretchProperty;
		internal static readonly DependencyProperty PropControl_FontStyle = Control.FontStyleProperty;
		internal static readonly DependencyProperty PropControl_FontWeight = Control.FontWeightProperty;
		internal static readonly DependencyProperty PropControl_VerticalAlignment = FrameworkElement.VerticalAlignmentProperty;
		internal static readonly DependencyProperty PropGrid_HorizontalGridLinesBrush = C1DataGrid.HorizontalGridLinesBrushProperty;
		internal static readonly DependencyProperty PropGrid_VerticalGridLinesBrush = C1DataGrid.VerticalGridLinesBrushProperty;

		private static readonly DependencyProperty[] _rowCellStyleProperties = new DependencyProperty[]{
			PropGridColumn_HorizontalAlignment, PropGridColumn_VerticalAlignment,
			PropControl_Background, PropControl_Foreground,
			PropControl_FontFamily, PropControl_FontSize, PropControl_FontStyle, PropControl_FontStretch, PropControl_FontWeight
		};
		/// <summary>
		/// Column headers read the same style properties as row cells.
		/// </summary>
		private static readonly DependencyProperty[] _columnHeaderStyleProperties = _rowCellStyleProperties;

		// lines color to add vs. background
		private static readonly Color DarkeningColor = Color.FromArgb(32, 0x00, 0x00, 0x00);

		// line style to use for grouping lines's thickness
		private const XLLineStyleEnum GridLineStyle = XLLineStyleEnum.Thin;

		public ExcelExporter(C1DataGrid dataGrid, ExcelSaveOptions options)
			: base(dataGrid, options)
		{
			_options = options;
			_substrateColor = GetSubstrateColor(SourceContext.SubstrateBrush);
		}

		protected override ExportSourceContext CreateSourceContext(C1DataGrid dataGrid, SaveOptions options)
		{
			return new ExcelSourceContext(dataGrid, (ExcelSaveOptions)options);
		}

		public ExcelSaveOptions Options
		{
			get
			{
				return _options;
			}
		}

		private Color SubstrateColor
		{
			get
			{
				return _substrateColor;
			}
		}

		// indicates whether it is acceptable to use the collapsible groups feature
		// basically we just combine the Options.CollapsibleGroups setting with whether there are any groups to export
		private bool EffectiveCollapsibleGroups
		{
			get
			{
				return Options.CollapsibleGroups && SourceContext.GroupCount > 0;
			}
		}
		
		public override void Export(Stream stream)
		{
			// Note: description of the parameters:
			// 1) The source context, SourceContext, has details about the grid's state (columns, grouping, etc) to export.
			// It also provides row navigation ability ("commands" over the rows collection, including sub-rows).
			// Some of its important properties:
			// - SourceContext.GroupCount returns the number of groups to export.
			// - SourceContext.MoveNext() subsequently moves to the next row to export (including group rows).
			// - SourceContext.CurrentAsGroupRow returns the current row if it is a group row or null.
			// - SourceContext.ExportColumns is the collection of columns to export with the current state (e.g. exluding empty or unexportable columns).
			// - SourceContext.ShowColumnHeaders indicates whether the grid state requires columns headers.
			//
			// 2) The target context, TargetContext, manages the current indentation level for grouping (left/upper corner of the exported data),
			// as the exported grid may either use built-in grouping facility (if provided by the particular export format
			// which is the case with Excel) or not (and hence to process the grouping "manually" in some way).
			// 
			// Processing workflow:
			// a) Process the SourceContext's rows and obtain the rows (incl. group rows) to export one by one.
			// 
			// b) For each row, check the kind of it; for group rows call GenerateGroupHeader/GenerateGroupFooter and
			// adjust the rows collection appropriately for correct non-overlapping nesting of groups; for regular rows
			// call GenerateRow.

			ExcelTargetContext targetContext = new ExcelTargetContext();

			int gridGroupCount = SourceContext.GroupCount;
			int excelGroupOffset = 0; // the Excel initial offset will be 0 columns regardless of the actual grouping

			// remember the group rows being processed as to detect their closing when appropriate
			Stack<DataGridGroupRow> groupRows = new Stack<DataGridGroupRow>();

			C1XLBook book = new C1XLBook();
			XLSheet sheet = book.Sheets[0];
			sheet.OutlinesBelow = Options.CollapseGroupsBelowDetail;

			// prepare target context; its offsets are unknown for column content, vert. offset for column header only, and
			// will be altered for group rows, rows, and page footer
			targetContext.HorzOffset = excelGroupOffset;
			targetContext.Sheet = sheet;

			GenerationStarted();

			GenerateDocumentHeader(targetContext);

			// Data and header cells start after one indentation column per grouping level, so with
			// two groups the first exported column lands in sheet column 2.
			targetContext.ContentIndent = gridGroupCount;
			GeneratePageHeader(targetContext);
			while (SourceContext.MoveNext())
			{
				if (SourceContext.CurrentAsGroupRow != null)
				{
					DataGridGroupRow groupRow = SourceContext.CurrentAsGroupRow;

					// Handle group footers:
					// 1) When a group row is encountered, close all previously opened subgroups that either have levels not less than
					//    that of the new group, or have other root group.
					// 2) When a non-group row (possibly nested in groups) is encountered, close all previously opened intervening groups.
					while (groupRows.Count > 0)
					{
						DataGridGroupRow prevGroup = groupRows.Peek();

						// A group at the same or a shallower level closes the group on top of the
						// stack; a deeper group is nested inside it and closes nothing.
						if (groupRow.Level <= prevGroup.Level)
						{
							// when this condition's is true, we're processing #1 of the above rules;
							// indentation level for the group footer must be as that of the group itself, minus 1
							targetContext.ContentIndent = prevGroup.Level;
							targetContext.GroupLevel = prevGroup.Level;

							GenerateGroupFooter(targetContext, prevGroup);

							groupRows.Pop();
						}

						// check if there's more to do
						if (groupRow.Level >= prevGroup.Level)
						{
							break;
						}
					}
					
					// Output the group header.
					groupRows.Push(groupRow); // remember the group row for footer
					targetContext.ContentIndent = groupRow.Level;
					targetContext.GroupLevel = groupRow.Level;

					GenerateGroupHeader(targetContext, groupRow);
				}
				else
				{
					DataGridRowType rowType = SourceContext.CurrentRow.Type;
					if (rowType == DataGridRowType.Item || rowType == DataGridRowType.Top || rowType == DataGridRowType.Bottom)
					{
						// Generate regular rows, skipping other types of rows (e.g. the new row placeholder).

						// Rows are nested into nested groups, so the target context's indentation level is the number of groups.
						targetContext.ContentIndent = gridGroupCount;

						GenerateRow(targetContext, SourceContext.CurrentRow);
					}
				}
			}

			// generate the rest of the document and save it
			targetContext.ContentIndent = gridGroupCount;
			GeneratePageFooter(targetContext);

			targetContext.ContentIndent = excelGroupOffset;
			GenerateDocumentFooter(targetContext);

			book.Save(stream, Options.NativeFileFormat);
		}

		// Not all settings of ExcelSaveOptions are supported correctly.
		// Adjust the settings to ensure the file is written properly.
		private void GenerationStarted()
		{
			// with variable row heights, row heights may not be kept
			_keepRowHeight = Options.KeepRowHeights && DataGrid.RowHeight.IsAbsolute;
		}

		#region Document generation

		private void GenerateDocumentHeader(ExcelTargetContext targetContext)
		{
		}

		private void GenerateDocumentFooter(ExcelTargetContext targetContext)
		{
		}

		#endregion Document generation

		#region Page generation

		private void GeneratePageHeader(ExcelTargetContext targetContext)
		{
			// setup frozen rows and columns for Excel
			int frozenRows = DataGrid.FrozenTopRowsCount;
			if (SourceContext.ShowColumnHeaders)
				++frozenRows; // make room for the column header

			// Excel counts frozen rows from the top of the sheet, so the current vertical offset
			// is added; with one frozen grid row plus the header at offset 0 this freezes two
			// rows.
			if (frozenRows > 0)
				targetContext.Sheet.Rows.Frozen = frozenRows + targetContext.VertOffset;

			if (DataGrid.FrozenColumnCount > 0)
				targetContext.Sheet.Columns.Frozen = targetContext.HorzOffset + SourceContext.GroupCount + DataGrid.FrozenColumnCount;

			if (!SourceContext.ShowColumnHeaders)
				return; // no more upcoming headers

			// prepare excel columns and their header cells
			int offset = targetContext.HorzOffset + targetContext.ContentIndent;

			for (int i = 0; i < SourceContext.ExportColumns.Count; i++)
			{
				int colIdx = offset + i;
				ExportColumn exportColumn = SourceContext.ExportColumns[i];
				DataGridColumn gridColumn = exportColumn.GridColumn;
				XLColumn column = targetContext.Sheet.Columns[colIdx];

				// Zero or unmeasured widths keep Excel's default width.
				if (Options.KeepColumnWidths && gridColumn.ActualWidth > 0)
					column.Width = PixelsToTwips(gridColumn.ActualWidth);

				// setup header text
				XLCell header = targetContext.Sheet[targetContext.VertOffset, colIdx];
				header.Value = exportColumn.GetHeaderText();
				header.Style = CreateExcelColumnHeaderStyle(targetContext, i);
			}
			// fill with substrate color the top rows to the left of grid columns
			FillCells(targetContext.Sheet, targetContext.VertOffset, targetContext.VertOffset, targetContext.HorzOffset, offset - 1, SubstrateColor, true, true, true);

			// give some width to indentation columns
			int indentColumnWidth = PixelsToTwips(Math.Max(1, DataGrid.IndentWidth));
			for (int i = targetContext.HorzOffset; i < offset; i++)
			{
				targetContext.Sheet.Columns[i].Width = indentColumnWidth;
			}
			
			targetContext.Sheet.Rows[targetContext.VertOffset].Height = PixelsToTwips(Math.Max(0, DataGrid.ColumnHeaderHeight));

			// Detail and group rows start on the row after the header; without the increment the
			// first data row would overwrite the headers.
			++targetContext.VertOffset;
		}

		private void GeneratePageFooter(ExcelTargetContext targetContext)
		{
		}

		#endregion Page generation

		#region Group generation
		
		private void GenerateGroupHeader(ExcelTargetContext targetContext, DataGridGroupRow groupRow)
		{
			// output the row: group header, then all the columns (or just the aggregates, if any)
			int offset = targetContext.HorzOffset + targetContext.ContentIndent;
			XLRow excelRow = targetContext.Sheet.Rows[targetContext.VertOffset];
			XLCell cell = targetContext.Sheet[targetContext.VertOffset, offset];
				
			string groupHeader = groupRow.GetGroupText();
			// if the grouping get empty (e.g. when the group criterion doesn't return anything)
			// use the raw data value instead
			if (String.IsNullOrEmpty(groupHeader))
			{
				groupHeader = groupRow.DataItem != null ? groupRow.DataItem.ToString() : "";
			}
			cell.Value = groupHeader;

			// Aggregates are placed from column GroupCount on, the same start as the data columns
			// because ContentIndent equals GroupCount for rows.
			FillAggregateValue(targetContext, SourceContext.GroupCount, groupRow, SourceContext.ExportColumns);

			cell.Style = CreateExcelRowCellStyle(targetContext, groupRow, 0);

			FillCells(targetContext.Sheet, targetContext.VertOffset, targetContext.VertOffset, targetContext.HorzOffset, offset - 1, SubstrateColor);
			// The darkened band covers from the caption up to the last data column, drawn as one
			// outlined block.
			FillCells(targetContext.Sheet, targetContext.VertOffset, targetContext.VertOffset, offset, targetContext.HorzOffset + SourceContext.GroupCount + SourceContext.ExportColumns.Count - 1, ExportUtils.BlendColors(SubstrateColor, DarkeningColor), false, SourceContext.ShowHorzGridLines, true);
			
			if (EffectiveCollapsibleGroups)
			{
				excelRow.OutlineLevel = targetContext.GroupLevel;
				AdjustCollapsibleGroupingVisibility(excelRow);
			}

			++targetContext.VertOffset;
		}

		private void GenerateGroupFooter(ExcelTargetContext targetContext, DataGridGroupRow groupRow)
		{
			// Only levels above the innermost get a spacer row; with three groups, footers for
			// levels 0 and 1 write a row, level 2 writes nothing and VertOffset is unchanged.
			if (EffectiveCollapsibleGroups && targetContext.GroupLevel < SourceContext.GroupCount - 1)
			{
				XLRow excelRow = targetContext.Sheet.Rows[targetContext.VertOffset];

				// leveling spacer rows shall nest into outer groups rather than the current level
				excelRow.OutlineLevel = targetContext.GroupLevel + 1;
				FillCells(targetContext.Sheet, targetContext.VertOffset, targetContext.VertOffset, targetContext.HorzOffset, targetContext.HorzOffset + SourceContext.GroupCount + SourceContext.ExportColumns.Count - 1, SubstrateColor);

				// avoid the Blank header in the Group level column
				targetContext.Sheet[targetContext.VertOffset, 0].Value = "";

				AdjustCollapsibleGroupingVisibility(excelRow);

				++targetContext.VertOffset;
			}
		}

		#endregion Group generation

		#region Row generation

		private void GenerateRow(ExcelTargetContext targetContext, DataGridRow row)
		{
			// output the row: all the columns (and the aggregates, if any)
			int offset = targetContext.HorzOffset + targetContext.ContentIndent;
			XLRow excelRow = targetContext.Sheet.Rows[targetContext.VertOffset];

			if (_keepRowHeight)
			{
				// Details are excluded so the row height matches the data row alone.
				excelRow.Height = PixelsToTwips(row.ActualHeightWithoutDetails);
			}

			// output each column's value in the row
			for (int i = 0; i < SourceContext.ExportColumns.Count; i++)
			{
				ExportColumn exportColumn = SourceContext.ExportColumns[i];
				XLCell cell = targetContext.Sheet[targetContext.VertOffset, offset + i];

				object value = GetAdjustedCellValue(exportColumn.GetValue(row));
				WriteableBitmap wb = value as WriteableBitmap;
				// images are not exported
				if (wb != null)
				{
					// Bitmaps are written as empty cells.
					cell.Value = null;
				}
				else
				{
					cell.Value = value;
				}

				cell.Style = CreateExcelRowCellStyle(targetContext, row, i);

				string format = GetFormat(exportColumn.GridColumn);
				if (format != null)
				{
					// The column uses a format for displaying data; try to find an appropriate format for Excel,
					// so that cell values are written using the specified format.
					Type valueType = format != null && !ExportUtils.IsAnyNull(value) ? value.GetType() : null;
					string xlFormat = null;

					if (typeof(DateTime).Equals(valueType) || !String.IsNullOrEmpty(format))
						xlFormat = XLStyle.FormatDotNetToXL(format, valueType, SourceContext.Culture);
					if (!String.IsNullOrEmpty(xlFormat))
					{
						// A null style is replaced before the format is assigned, since Format
						// needs a style object.
						if (cell.Style == null)
							cell.Style = new XLStyle(targetContext.Sheet.Book);
						cell.Style.Format = xlFormat;
					}
				}
			}

			// in summary rows add aggregates 
			if (row is Summaries.DataGridSummaryRow)
				FillAggregateValue(targetContext, offset, row, SourceContext.ExportColumns);

			FillCells(targetContext.Sheet, targetContext.VertOffset, targetContext.VertOffset, targetContext.HorzOffset, offset - 1, SubstrateColor);

			if (EffectiveCollapsibleGroups)
			{
				// group rows will nest one level deeper
				excelRow.OutlineLevel = targetContext.GroupLevel + 1;
				AdjustCollapsibleGroupingVisibility(excelRow);
			}

			++targetContext.VertOffset;
		}

		#endregion Row generation

		#region Style generation

		// gets the resultant style to fill a row cell
		private XLStyle CreateExcelRowCellStyle(ExcelTargetContext targetContext, DataGridRow row, int columnIdx)
		{
			return CreateExcelRowCellStyle(targetContext, row, columnIdx, false);
		}

		// the purpose of this function is that of getting the resultant property bag to fill the data row;
		// we then convert the standard keys to "XL equivalents" (if any)
		private XLStyle CreateExcelRowCellStyle(ExcelTargetContext targetContext, DataGridRow row, int columnIdx, bool isAggregate)
		{
			// This method creates a custom dictionary to represent the properties to be set in the style,
			// and then converts the dictionary to Excel format.
			
			ExportColumn exportColumn = SourceContext.ExportColumns[columnIdx];
			DataGridColumn gridColumn = exportColumn.GridColumn;
			DataGridBoundColumn bdColumn = gridColumn as DataGridBoundColumn;

			// Alternation follows the row's local index, so odd rows take the alternating
			// foreground and background.
			bool alt = row.LocalIndex % 2 == 1;
			bool isGroupRow = row is DataGridGroupRow;

			Style cellPresenterStyle = null;
			Style rowPresenterStyle = null;
			if (isGroupRow)
			{
				cellPresenterStyle = row.RowStyle;
			}
			else
			{
				cellPresenterStyle = row.GetCellPresenterStyle(gridColumn);
				rowPresenterStyle = row.GetRowPresenterStyle();
			}

			// 1) settings that have a default value may only be imposed on explicit Style (else the Grid's value will be used)
			var cellStyleProps = ExportUtils.GetStyleProperties(_rowCellStyleProperties, cellPresenterStyle);

			// 2) default settings, least important
			var defaultProps = new Dictionary<DependencyProperty, object>(); // least important (default)
			if (isGroupRow && !isAggregate) // the group presenter has the caption
			{
				defaultProps[PropGridColumn_HorizontalAlignment] = HorizontalAlignment.Left;
				defaultProps[PropGridColumn_VerticalAlignment] = VerticalAlignment.Center;
			}
			else // non-group rows or aggregates
			{
				defaultProps[PropGridColumn_HorizontalAlignment] = gridColumn.HorizontalAlignment;
				defaultProps[PropGridColumn_VerticalAlignment] = gridColumn.VerticalAlignment;
			}
			if (bdColumn != null)
				defaultProps[PropGridBoundColumn_TextWrapping] = bdColumn.TextWrapping;

			// 3) grid-specific color settings
			var gridColorProps = new Dictionary<DependencyProperty, object>();
			if (!isGroupRow)
			{
				gridColorProps[PropControl_Foreground] = alt ? DataGrid.AlternatingRowForeground : DataGrid.RowForeground;

				if (SourceContext.ShowHorzGridLines)
					gridColorProps[PropGrid_HorizontalGridLinesBrush] = DataGrid.HorizontalGridLinesBrush;
				if (SourceContext.ShowVertGridLines)
					gridColorProps[PropGrid_VerticalGridLinesBrush] = DataGrid.VerticalGridLinesBrush;
			}

			// 4) regular grid font settings are applicable too (which are otherwise overridden by style settings)
			ExportUtils.AddFontPropertiesToBag(DataGrid, gridColorProps);

			// merge all generated bags, less important to more important
			var mergedProps = ExportUtils.MergePropertyBags(gridColorProps, defaultProps, cellStyleProps);

			// backColor is a strange property; we need to merge styled/non-styled backgrounds and blend them with substrate
			Brush backBrush = null;

			// A background set in the row presenter style wins; only without it does the grid's
			// header, row or alternating background apply.
			if (!isGroupRow && !ExportUtils.TryGetStyleValue<Brush>(PropControl_Background, rowPresenterStyle, out backBrush))
			{
				if (row.Type == DataGridRowType.Top || row.Type == DataGridRowType.Bottom)
					backBrush = DataGrid.HeaderBackground;
				else
					backBrush = alt ? DataGrid.AlternatingRowBackground : DataGrid.RowBackground;
			}
			Color bkgWinColor = SubstrateColor;
			if (backBrush != null)
			{
				Color? c = ExportUtils.BrushToColor(backBrush);
				if (c != null)
					bkgWinColor = ExportUtils.BlendColors(bkgWinColor, (Color)c); // base by substrate
			}

			// key and value for background
			Color? cellWinColor = null;
			object key;
			if (cellStyleProps.TryGetValue(PropControl_Background, out key))
			{
				Brush backBrushCell = key as Brush;
				if (backBrushCell != null)
				{
					cellWinColor = ExportUtils.BrushToColor(backBrushCell);
				}
			}
			if (!isGroupRow) // custom background brushes don't have any effect on groups
				mergedProps[PropControl_Background] = (cellWinColor != null) ? ExportUtils.BlendColors(bkgWinColor, (Color)cellWinColor) : bkgWinColor;

			// create the export style if bag is not empty
			if (mergedProps.Count > 0)
			{
				XLStyle style = new XLStyle(targetContext.Sheet.Book);
				InitExcelStyleFromStandardBag(style, mergedProps);
				return style;
			}

			return null;
		}

		// see comments for CreateExcelRowCellStyle()
		private XLStyle CreateExcelColumnHeaderStyle(ExcelTargetContext targetContext, int columnIdx)
		{
			// NOTE: the resulting style should contain all the style settings provided by the source grid,
			// while providing the default settings for the unspecified properties.

			ExportColumn exportColumn = SourceContext.ExportColumns[columnIdx];
			DataGridColumn gridColumn = exportColumn.GridColumn;

			Style cellPresenterStyle = gridColumn.GetColumnHeaderPresenterStyle();

			var gridBindings = new Dictionary<DependencyProperty, object>(5); // least important (default)
			ExportUtils.AddFontPropertiesToBag(DataGrid, gridBindings);
			gridBindings[PropGrid_HorizontalGridLinesBrush] = DataGrid.HorizontalGridLinesBrush;
			gridBindings[PropGrid_VerticalGridLinesBrush] = DataGrid.VerticalGridLinesBrush;
			gridBindings[PropControl_VerticalAlignment] = VerticalAlignment.Center;
			gridBindings[PropControl_Foreground] = DataGrid.Foreground;

			// no explicit bindings since they come with the Style if present
			var cellStyleProps = ExportUtils.GetStyleProperties(_columnHeaderStyleProperties, cellPresenterStyle);

			var mergedProps = ExportUtils.MergePropertyBags(gridBindings, cellStyleProps);
			
			// background is blended with the substrate color
			Color winBackgroundColor = SubstrateColor;
			object key;
			if (mergedProps.TryGetValue(PropControl_Background, out key))
			{
				Brush backBrushCell = key as Brush;
				if (backBrushCell != null)
				{
					Color? c = ExportUtils.BrushToColor(backBrushCell);
					if (c != null)
						winBackgroundColor = ExportUtils.BlendColors(winBackgroundColor, ((Color)c)); // base by content
				}
			}
			mergedProps[PropControl_Background] = winBackgroundColor; // override what it might be in initial bindings

			// convert and set explicitly
			XLStyle style = new XLStyle(targetContext.Sheet.Book);
			InitExcelStyleFromStandardBag(style, mergedProps);
			return style;
		}

		private static void InitExcelStyleFromStandardBag(XLStyle style, Dictionary<DependencyProperty, object> propertyBag)
		{
			if (style == null || propertyBag == null)
				return;

			// process font params
			FontFamily fontFamily = null;
			double? fontSize = null;
			FontStretch? fontStretch = null;
			FontStyle? fontStyle = null;
			FontWeight? fontWeight = null;

			foreach (var item in propertyBag)
			{
				DependencyProperty prop = item.Key;
				object propVal = item.Value;

				if (prop == PropGridColumn_HorizontalAlignment)
				{
					if (propVal is HorizontalAlignment)
						style.AlignHorz = GetExcelHorzAlignment((HorizontalAlignment)propVal);
				}
				else if (prop == PropGridColumn_VerticalAlignment)
				{
					if (propVal is VerticalAlignment)
						style.AlignVert = GetExcelVertAlignment((VerticalAlignment)propVal);
				}
				else if (prop == PropGridBoundColumn_TextWrapping)
				{
					if (propVal is TextWrapping)
						style.WordWrap = GetWordWrap((TextWrapping)propVal);
				}
				else if (prop == PropControl_Background)
				{
					// prop value is expected to be a Color value (possibly specified by a brush)
					Color? color = GetWinFormsColorFromBrushOrColor(propVal);
					if (color != null)
						style.BackColor = (Color)color;
				}
				else if (prop == PropControl_Foreground)
				{
					Color? color = GetWinFormsColorFromBrushOrColor(propVal);
					if (color != null)
						style.ForeColor = (Color)color;
				}
				else if (prop == PropGrid_HorizontalGridLinesBrush)
				{
					Color? color = GetWinFormsColorFromBrushOrColor(propVal);
					if (color != null)
					{
						style.BorderColorTop = (Color)color;
						style.BorderColorBottom = (Color)color;
					}
			
					// Border line styles are set even when the brush has no single colour, so grid
					// lines still appear in the default colour.
					style.BorderTop = GridLineStyle;
					style.BorderBottom = GridLineStyle;
				}
				else if (prop == PropGrid_VerticalGridLinesBrush)
				{
					Color? color = GetWinFormsColorFromBrushOrColor(propVal);
					if (color != null)
					{
						style.BorderColorLeft = (Color)color;
						style.BorderColorRight = (Color)color;
					}

					style.BorderLeft = GridLineStyle;
					style.BorderRight = GridLineStyle;
				}
				else if (prop == PropControl_FontFamily)
				{
					fontFamily = propVal as FontFamily;
				}
				else if (prop == PropControl_FontSize)
				{
					fontSize = ExportUtils.ToNullable<double>(propVal);
				}
				else if (prop == PropControl_FontStretch)
				{
					fontStretch = ExportUtils.ToNullable<FontStretch>(propVal);
				}
				else if (prop == PropControl_FontStyle)
				{
					fontStyle = ExportUtils.ToNullable<FontStyle>(propVal);
				}
				else if (prop == PropControl_FontWeight)
				{
					fontWeight = ExportUtils.ToNullable<FontWeight>(propVal);
				}
			}

			// A font is only built when both family and size are known; the other attributes are
			// optional.
			if (fontFamily != null && fontSize != null)
				style.Font = ExportUtils.GetExcelFont(fontFamily, (double)fontSize, fontStretch, fontStyle, fontWeight, style.ForeColor);
		}

		private void FillAggregateValue(ExcelTargetContext targetContext, int columnOffset, DataGridRow gridRow, ExportColumnCollection columnCollection)
		{
			XLSheet sheet = targetContext.Sheet;
			int vertOffset = targetContext.VertOffset;

			// do this only with group rows or summary rows
			var groupRow = gridRow as DataGridGroupRow;
			var summaryRow = gridRow as Summaries.DataGridSummaryRow; 
			if (groupRow == null && summaryRow == null)
			{
				return;
			}
			// group aggregates only work when grouping with summaries behavior is in effect
			if (groupRow != null && Summaries.C1GroupingWithSummariesBehavior.GetGroupingWithSummariesBehavior(DataGrid) == null)
			{
				return;
			}

			for (int i = 0; i < columnCollection.Count; i++)
			{
				var gridColumn = columnCollection[i].GridColumn;
				Summaries.DataGridAggregatesCollection aggrCol = Summaries.DataGridAggregate.GetAggregateFunctions(gridColumn);
				if (aggrCol != null)
				{
					StringBuilder sb = new StringBuilder();
					// produce the RTF text for the cell value
					foreach (Summaries.DataGridAggregate funcs in aggrCol)
					{
						// Group rows aggregate their own rows; summary rows aggregate the whole
						// collection they belong to.
						var aggr = GetAdjustedCellValue(funcs.Compute(groupRow != null ? groupRow.Rows : summaryRow.ParentCollection, gridColumn, true));
						string format = GetFormat(gridColumn);
						if (aggr == null)
						{
							sb.Append(string.Empty);
						}
						else if (format == null || aggr is string)
						{
							sb.Append(aggr.ToString());
						}
						else
						{
							try
							{
								var result = string.Format("{0:" + format + "}", aggr);
								if (!string.IsNullOrEmpty(funcs.ResultFormat))
									result = EscapeRtf(string.Format(funcs.ResultFormat, result));
								sb.Append(result);
							}
							catch
							{
								sb.Append(aggr.ToString());
							}
						}
						// Each aggregate ends with an RTF paragraph mark, so several aggregates
						// stack in one cell.
						sb.Append("\\par").AppendLine();
					}

					// The RTF header is added only when something was written.
					if (sb.Length > 0)
					{
						sb.Insert(0, @"{\rtf1\pard ");
						sb.Append("}");
					}

					string rtf = sb.ToString();

					XLCell cell = sheet[vertOffset, columnOffset + i];
					cell.Style = CreateExcelRowCellStyle(targetContext, gridRow, i, true);
					// Word wrap is forced so stacked aggregate lines stay visible.
					cell.Style.WordWrap = true;
					// set the cell value
					cell.Value = rtf;
				}
			}
		}

		private void FillCells(XLSheet sheet, int fromRow, int toRow, int fromCol, int toCol, Color backColor)
		{
			FillCells(sheet, fromRow, toRow, fromCol, toCol, backColor, false, false, false);
		}

		// fills the specified range by the provided background color, and optionally, with vert./horz. grid lines
		private void FillCells(XLSheet sheet, int fromRow, int toRow, int fromCol, int toCol, Color backColor, bool vertGridLines, bool horzGridLines, bool outline)
		{
			Color colorBg = backColor;
			Color? colorVert = vertGridLines ? GetWinFormsColorFromBrushOrColor(SourceContext.DataGrid.VerticalGridLinesBrush) : null;
			Color? colorHorz = horzGridLines ? GetWinFormsColorFromBrushOrColor(SourceContext.DataGrid.HorizontalGridLinesBrush) : null;

			for (int row = fromRow; row <= toRow; row++)
			{
				for (int col = fromCol; col <= toCol; col++)
				{
					XLCell cell = sheet[row, col];
					if (cell.Style == null)
						cell.Style = new XLStyle(sheet.Book);

					cell.Style.BackColor = colorBg;

					if (colorVert != null)
					{
						// With outline set, borders are drawn only on the edges of the range,
						// giving a box instead of a grid.
						if (!outline || col == fromCol)
						{
							cell.Style.BorderLeft = GridLineStyle;
							cell.Style.BorderColorLeft = (Color)colorVert;
						}
						if (!outline || col == toCol)
						{
							cell.Style.BorderRight = GridLineStyle;
							cell.Style.BorderColorRight = (Color)colorVert;
						}
					}
					if (colorHorz != null)
					{
						if (!outline || row == fromRow)
						{
							cell.Style.BorderTop = GridLineStyle;
							cell.Style.BorderColorTop = (Color)colorHorz;
						}
						if (!outline || row == toRow)
						{
							cell.Style.BorderBottom = GridLineStyle;
							cell.Style.BorderColorBottom = (Color)colorHorz;
						}
					}
				}
			}
		}

		#endregion Style generation

		#region Generic helpers

		private object GetAdjustedCellValue(object value)
		{
			if (ExportUtils.IsAnyNull(value))
				return null; // do not waste time
			else if (value is string || value is bool || value is DateTime || FennoRa.Extensions.IsNumeric(value.GetType()))
				return value; // recommended by Excel
			else
				return value.ToString(); // convert non-string/bool/number values to text for better interaction with Excel
		}

		private string GetFormat(DataGridColumn column)
		{
			DataGridBoundColumn bdColumn = column as DataGridBoundColumn;
			if (bdColumn != null)
			{
				if (!String.IsNullOrEmpty(bdColumn.Format))
					return bdColumn.Format;
				else
					return null;
				}
			else
				return null;
		}

		private void AdjustCollapsibleGroupingVisibility(XLRow row)
		{
			// hide/display groups nested too deep
			if (!EffectiveCollapsibleGroups || Options.CollapsedGroupLevel < 0)
				return;
			// Rows deeper than CollapsedGroupLevel are hidden; a negative level disables
			// collapsing entirely.
			if (row.OutlineLevel > Options.CollapsedGroupLevel)
			{
				// the group must be collapsed
				row.Visible = false;
				// Only rows that are themselves group headers, below the innermost level, get the
				// collapsed marker.
				if (row.OutlineLevel < SourceContext.GroupCount)
					row.Collapsed = true;
			}
		}

		private int EffectiveRowHeightTw(XLSheet sheet, int rowIdx)
		{
			int height = sheet.Rows[rowIdx].Height;
			return height >= 0 ? height : sheet.DefaultRowHeight;
		}

		private int EffectiveColumnWidth(XLSheet sheet, int colIdx)
		{
			int width = sheet.Columns[colIdx].Width;
			return width >= 0 ? width : sheet.DefaultColumnWidth;
		}

		#endregion generic helpers

		#region UOM helpers

		// utilities for dealing with UOM and their conversions

		private static int PixelsToTwips(double pixels)
		{
			return (int)ExportUtils.PixelsToTwips(pixels);
		}

		private static XLAlignHorzEnum GetExcelHorzAlignment(HorizontalAlignment alignment)
		{
			switch (alignment)
			{
				case HorizontalAlignment.Left:
					return XLAlignHorzEnum.Left;
				case HorizontalAlignment.Right:
					return XLAlignHorzEnum.Right;
				// Stretch has no Excel equivalent and is mapped to Center.
				default: //HorizontalAlignment.Center, HorizontalAlignment.Stretch
					return XLAlignHorzEnum.Center;
			}
		}

		private static XLAlignVertEnum GetExcelVertAlignment(VerticalAlignment alignment)
		{
			switch (alignment)
			{
				case VerticalAlignment.Bottom:
					return XLAlignVertEnum.Bottom;
				case VerticalAlignment.Center:
					return XLAlignVertEnum.Center;
				case VerticalAlignment.Stretch:
					// Stretch maps to Justify, the closest fill-like vertical alignment.
					return XLAlignVertEnum.Justify;
				default:// VerticalAlignment.Top:
					return XLAlignVertEnum.Top;
			}
		}

		// this method accepts either Brush or Color values, extracting (only) colors from them
		private static Color? GetWinFormsColorFromBrushOrColor(object brushOrColor)
		{
			Brush brush = brushOrColor as Brush;
			if (brush != null)
			{
				return ExportUtils.BrushToColor(brush);
			}
			else if (brushOrColor is Color)
			{
				return (Color)brushOrColor;
			}

			return null;
		}

		// gets color from a brush, defaulting to White if null brush or complex brush is provided
		private static Color GetSubstrateColor(Brush brush)
		{
			Color? color = ExportUtils.BrushToColor(brush);
			// Falls back to white when the brush has no single colour.
			return (color != null) ? (Color)color : Colors.White;
		}

		// returns whether word wrap shall be done, as per the specified TextWrapping value
		private static bool GetWordWrap(TextWrapping textWrapping)
		{
			switch (textWrapping)
			{
				case TextWrapping.NoWrap:
					return false;
				default: // TextWrapping.Wrap
					return true;
			}
		}

		private static string EscapeRtf(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return s;
			}

			StringBuilder builder = new StringBuilder(s.Length);
			foreach (char chr in s)
			{
				// Backslash and both braces are the characters RTF treats as syntax.
				if ("\\{}".Contains(chr))
				{
					builder.Append('\\');
				}
				builder.Append(chr);
			}
			return builder.ToString();
		}
		#endregion UOM helpers

		private readonly Color _substrateColor;
		private readonly ExcelSaveOptions _options;
		private bool _keepRowHeight;
	}
}
