using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace FennoRa.DataGrid
{
    /// <summary>A filter shown in a column header's drop-down: it builds the column's filter state.</summary>
    public interface IDataGridFilter
    {
        /// <summary>Raised when the user applies (Create) or clears (Clear) the filter.</summary>
        event EventHandler<PropertyChangedEventArgs<DataGridFilterState>> FilterChanged;

        void Clear();

        void Create();

        /// <summary>Shows a state (the column's current filter) in the filter.</summary>
        void Load(DataGridFilterState filterState);
    }

    /// <summary>
    /// A filter editor that can stand beside others in one filter (a list of alternatives): it
    /// shows and edits one state and tells when it changes.
    /// </summary>
    public interface IDataGridFilterUnity : INotifyPropertyChanged
    {
        DataGridFilterState Filter { get; set; }
    }

    /// <summary>A value that belongs to a column (a filter state of a column, for example).</summary>
    public class DataGridColumnValue<T>
    {
        public DataGridColumnValue(DataGridColumn column, T value)
        {
            Column = column;
            Value = value;
        }

        public DataGridColumn Column { get; private set; }

        public T Value { get; private set; }
    }

    public class DataGridColumnEventArgs : EventArgs
    {
        public DataGridColumnEventArgs(DataGridColumn column)
        {
            Column = column;
        }

        public DataGridColumn Column { get; private set; }
    }

    /// <summary>A value of a column that an event hands to its handlers.</summary>
    public class DataGridColumnValueEventArgs<T> : DataGridColumnEventArgs
    {
        internal T _value;

        public DataGridColumnValueEventArgs(DataGridColumn column, T value)
            : base(column)
        {
            _value = value;
        }

        public T Value
        {
            get { return _value; }
        }
    }

    /// <summary>A value of a column that the handlers may replace (the filter a column loads, for example).</summary>
    public class DataGridColumnEditableValueEventArgs<T> : DataGridColumnValueEventArgs<T>
    {
        public DataGridColumnEditableValueEventArgs(DataGridColumn column, T value)
            : base(column, value)
        {
        }

        public new T Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }

    public class DataGridRowEventArgs : EventArgs
    {
        public DataGridRowEventArgs(DataGridRow row)
        {
            Row = row;
        }

        public DataGridRow Row { get; private set; }
    }

    public class DataGridCellEventArgs : EventArgs
    {
        public DataGridCellEventArgs(DataGridCell cell)
        {
            Cell = cell;
        }

        public DataGridCell Cell { get; private set; }
    }

    /// <summary>
    /// Raised before the grid makes a row: a handler may hand in its own row (of a class derived
    /// from DataGridRow or DataGridGroupRow); when none is given the grid makes its own.
    /// </summary>
    public class DataGridCreatingRowEventArgs : EventArgs
    {
        public DataGridCreatingRowEventArgs(DataGridRowType type, object dataItem)
        {
            Type = type;
            DataItem = dataItem;
        }

        public DataGridRowType Type { get; private set; }

        public object DataItem { get; private set; }

        public DataGridRow Row { get; set; }
    }

    /// <summary>Raised for each column the grid makes for a property of the items; the handler may replace or cancel it.</summary>
    public class DataGridAutoGeneratingColumnEventArgs : CancelEventArgs
    {
        public DataGridAutoGeneratingColumnEventArgs(PropertyDescriptor property, DataGridColumn column)
        {
            Property = property;
            Column = column;
        }

        public PropertyDescriptor Property { get; private set; }

        public DataGridColumn Column { get; set; }
    }

    /// <summary>The rows that a change of the selection added and removed.</summary>
    public class DataGridSelectionChangedEventArgs : EventArgs
    {
        public DataGridSelectionChangedEventArgs(IList<DataGridRow> addedRows, IList<DataGridRow> removedRows)
        {
            AddedRows = addedRows;
            RemovedRows = removedRows;
        }

        public IList<DataGridRow> AddedRows { get; private set; }

        public IList<DataGridRow> RemovedRows { get; private set; }
    }

    /// <summary>Raised before an edit of a row is committed; a handler may cancel the commit.</summary>
    public class DataGridEditingRowEventArgs : CancelEventArgs
    {
        public DataGridEditingRowEventArgs(DataGridRow row)
        {
            Row = row;
        }

        public DataGridRow Row { get; private set; }
    }
}
