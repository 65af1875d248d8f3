/*
 * Builds the per-column readers that pull cell values from grid rows. ColumnValueAccessorFactory
 * picks an accessor by column type, and ExportColumn pairs a grid column with that accessor.
 * ExportColumnCollection keeps the columns in the order they are added. Reads go through
 * ColumnValueAccessor.ReadValue, which turns any failure into a null cell.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;

namespace FennoRa.DataGrid.Excel
{
	internal static class ColumnValueAccessorFactory
	{
		/// <summary>
		/// Combo box columns are read as their displayed text, so the export shows the visible item
		/// rather than the bound key. Image columns get the converter-aware reader, and all other
		/// columns return the raw cell value.
		/// </summary>
		public static ColumnValueAccessor CreateAccessor(DataGridColumn column)
		{
			if (column is DataGridComboBoxColumn) return new CellTextColumnValueAccessor(column);
			var imageColumn = column as DataGridImageColumn;
			if (imageColumn != null) return new ImageColumnValueAccessor(imageColumn);
			return new CellValueColumnValueAccessor(column);
		}
	}

	internal abstract class ColumnValueAccessor : DependencyObject
	{
		readonly DataGridColumn _column;

		public ColumnValueAccessor(DataGridColumn column)
		{
			_column = column;
		}

		public DataGridColumn Column { get { return _column; } }

		public object ReadValue(DataGridRow row)
		{
			// Any exception from the grid read is swallowed, so one unreadable cell becomes null
			// instead of stopping the export.
			try
			{
				return ReadValueImpl(row);
			}
			catch { return null; }
		}
		protected abstract object ReadValueImpl(DataGridRow row);
	}

	internal abstract class BoundColumnValueAccessor : ColumnValueAccessor
	{
		readonly DataGridBoundColumn _column;

		public BoundColumnValueAccessor(DataGridBoundColumn column) : base(column)
		{
			_column = column;
		}

		public new DataGridBoundColumn Column { get { return _column; } }
	}

	internal class CellTextColumnValueAccessor : ColumnValueAccessor
	{
		public CellTextColumnValueAccessor(DataGridColumn column) : base(column) { }
		protected override object ReadValueImpl(DataGridRow row)
		{
			return Column.GetCellText(row);
		}
	}

	internal class CellValueColumnValueAccessor : ColumnValueAccessor
	{
		public CellValueColumnValueAccessor(DataGridColumn column) : base(column) { }
		protected override object ReadValueImpl(DataGridRow row)
		{
			return Column.GetCellValue(row);
		}
	}

	internal class DummyColumnValueAccessor : ColumnValueAccessor
	{
		public DummyColumnValueAccessor(DataGridColumn column) : base(column) { }
		protected override object ReadValueImpl(DataGridRow row)
		{
			return null;
		}
	}

	internal class ImageColumnValueAccessor : BoundColumnValueAccessor
	{
		public ImageColumnValueAccessor(DataGridImageColumn column) : base(column) { }

		/// <summary>
		/// Runs the binding's converter on the raw value, asking for an ImageSource and using the
		/// current thread culture. Without a binding or converter, the raw cell value is returned
		/// unchanged.
		/// </summary>
		protected override object ReadValueImpl(DataGridRow row)
		{
			var value = Column.GetCellValue(row);
			var binding = Column.Binding;
			if (binding != null && binding.Converter != null)
			{
				value = binding.Converter.Convert(value, typeof(ImageSource), binding.ConverterParameter, System.Globalization.CultureInfo.CurrentCulture);
			}
			return value;
		}
	}

	internal class ExportColumn
	{
		readonly DataGridColumn _gridColumn;
		readonly ColumnValueAccessor _valueAccessor;

		public ExportColumn(DataGridColumn gridColumn, ColumnValueAccessor valueAccessor)
		{
			_gridColumn = gridColumn;
			_valueAccessor = valueAccessor;
		}

		public DataGridColumn GridColumn { get { return _gridColumn; } }
		private ColumnValueAccessor ValueAccessor { get { return _valueAccessor; } }

		public object GetValue(DataGridRow row)
		{
			return ValueAccessor.ReadValue(row);
		}

		/// <summary>
		/// Header text comes from the grid column, independently of the value accessor.
		/// </summary>
		public string GetHeaderText()
		{
			return GridColumn.GetColumnText();
		}
	}

	internal class ExportColumnCollection : List<ExportColumn>
	{}
}
