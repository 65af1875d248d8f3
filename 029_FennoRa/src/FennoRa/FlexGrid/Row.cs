using System;
using System.ComponentModel;
using System.Windows.Data;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
    /// <summary>
    /// Represents a row in a <see cref="C1FlexGrid"/>. A row bound to a data item reads and writes
    /// the item's properties through the columns' bindings; other values (unbound rows, header
    /// cells, group aggregates) are kept in the row itself.
    /// </summary>
    public class Row : RowCol
    {
        object _dataItem;
        UnboundRowStorage _values;

        /// <summary>
        /// Initializes a new instance of the <see cref="Row"/> class.
        /// </summary>
        public Row()
        {
        }

        /// <summary>
        /// Gets or sets the data item that the row shows.
        /// </summary>
        public object DataItem
        {
            get { return _dataItem; }
            set
            {
                if (_dataItem != value)
                {
                    _dataItem = value;
                    OnPropertyChanged("DataItem");
                }
            }
        }

        /// <summary>
        /// Gets or sets the height of the row (a negative value uses the collection's default size).
        /// </summary>
        public double Height
        {
            get { return Size; }
            set { Size = value; }
        }

        /// <summary>
        /// Gets the height of the row on the screen (0 while it is hidden).
        /// </summary>
        public double ActualHeight
        {
            get { return Rows == null ? Height : Rows.GetItemSize(Index); }
        }

        /// <summary>
        /// Gets the index of the row in its collection (-1 while it belongs to none).
        /// </summary>
        public int Index
        {
            get
            {
                if (Rows != null)
                {
                    Rows.Update();
                    return ItemIndex;
                }
                return -1;
            }
        }

        /// <summary>
        /// Gets the <see cref="C1FlexGrid"/> that owns the row.
        /// </summary>
        public override C1FlexGrid Grid
        {
            get { return Rows == null ? null : Rows.Grid; }
        }

        /// <summary>
        /// Gets the <see cref="GridPanel"/> that owns the row.
        /// </summary>
        public override GridPanel GridPanel
        {
            get { return Rows == null ? null : Rows.GridPanel; }
        }

        /// <summary>
        /// Gets or sets the value of the row's cell in a column.
        /// </summary>
        public object this[Column col]
        {
            get
            {
                if (IsBound(col))
                {
                    var pi = col.PropertyInfo;
                    if (pi != null && pi.DeclaringType.IsInstanceOfType(_dataItem) && pi.GetIndexParameters().Length == 0)
                    {
                        return pi.GetValue(_dataItem, null);
                    }
                    return col.Binding == null ? null : BindingEvaluator.Evaluate(new Binding { Path = col.Binding.Path }, _dataItem);
                }
                object value;
                return _values != null && _values.TryGetValue(col, out value) ? value : null;
            }
            set
            {
                bool changed;
                if (IsBound(col))
                {
                    var pi = col.PropertyInfo;
                    changed = pi != null && pi.CanWrite && pi.DeclaringType.IsInstanceOfType(_dataItem) &&
                        Grid.TryChangeType(ref value, pi.PropertyType);
                    if (changed)
                    {
                        pi.SetValue(_dataItem, value, null);
                    }
                }
                else
                {
                    if (_values == null)
                    {
                        _values = new UnboundRowStorage(this);
                    }
                    if (Rows == null)
                    {
                        _values[col] = value;
                        return;
                    }
                    changed = _values.SetValue(col, value);
                }
                if (changed && GridPanel != null)
                {
                    GridPanel.Invalidate(new CellRange(Index, col.Index));
                }
            }
        }

        /// <summary>
        /// Gets the value of the row's cell in a column, as stored.
        /// </summary>
        public object GetDataRaw(Column col)
        {
            return this[col];
        }

        /// <summary>
        /// Gets the text that the row's cell in a column shows: the value through the column's
        /// converter and format.
        /// </summary>
        public string GetDataFormatted(Column col)
        {
            var value = this[col];
            var grid = Grid;
            var ci = grid != null ? grid.GetCultureInfo() : System.Globalization.CultureInfo.CurrentCulture;
            var converter = col.ValueConverter;
            if (converter != null)
            {
                value = converter.Convert(value, typeof(string), col, ci);
            }
            var fmt = col.Format;
            var formattable = value as IFormattable;
            if (formattable != null && !string.IsNullOrEmpty(fmt))
            {
                return formattable.ToString(fmt, ci);
            }
            return value == null ? null : Convert.ToString(value, ci);
        }

        /// <summary>
        /// Gets the validation errors of the row's data item: for a column, or for the whole item
        /// when <paramref name="col"/> is null.
        /// </summary>
        public string GetErrors(Column col)
        {
            var dei = _dataItem as IDataErrorInfo;
            if (dei == null)
            {
                return null;
            }
            if (col == null)
            {
                return dei.Error;
            }
            var name = col.BoundPropertyName;
            return string.IsNullOrEmpty(name) ? null : dei[name];
        }

        /// <summary>
        /// Redraws the row's cells and header, so that they show its current errors.
        /// </summary>
        public void UpdateErrors()
        {
            var grid = Grid;
            if (grid != null && Index > -1)
            {
                grid.Cells.Invalidate(new CellRange(Index, -1));
                grid.RowHeaders.Invalidate(new CellRange(Index, -1));
            }
        }

        /// <summary>
        /// Notifies the owner collection that a property of this row has changed.
        /// </summary>
        protected override void OnPropertyChanged(string name)
        {
            if (Rows != null)
            {
                Rows.OnPropertyChanged(this, name);
            }
        }

        internal override void UpdateBrushes()
        {
            var grid = Grid;
            if (grid != null && GridPanel == grid.Cells)
            {
                CellRange r = grid.ViewRange;
                r.Row = r.Row2 = Index;
                if (grid.Columns.Frozen > 0)
                    r.Column = 0;
                grid.SelectionHandler.UpdateRangeBrushes(r);
            }
        }

        internal RowCollection Rows
        {
            get { return List as RowCollection; }
        }

        // cells of a data row in a data column come from the data item
        bool IsBound(Column col)
        {
            return _dataItem != null && (col.PropertyInfo != null || col.Binding != null) &&
                Rows != null && Rows.CellType == CellType.Cell &&
                col.Columns != null && col.Columns.CellType == CellType.Cell;
        }
    }
}
