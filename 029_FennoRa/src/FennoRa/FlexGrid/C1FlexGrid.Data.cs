using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
    public partial class C1FlexGrid
    {
        #region ** fields

        ICollectionView _view;
        Type _itemType;
        PropertyInfo _childItemsProperty;
        string _childItemsPath;
        bool _syncingCurrent;
        IList _selectedItems;

        #endregion

        #region ** data source

        /// <summary>
        /// Identifies the <see cref="ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(C1FlexGrid),
            new PropertyMetadata(null, (d, e) => ((C1FlexGrid)d).OnItemsSourceChanged()));

        /// <summary>
        /// Gets or sets the collection whose items the grid shows, one per row. A collection that
        /// is not an <see cref="ICollectionView"/> is shown through its default view, which the
        /// grid sorts, groups and filters.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Occurs when the <see cref="ItemsSource"/> changes.
        /// </summary>
        public event EventHandler ItemsSourceChanged;

        /// <summary>
        /// Occurs after the rows were created again from the data source.
        /// </summary>
        public event EventHandler LoadedRows;

        /// <summary>
        /// Gets the view of the <see cref="ItemsSource"/> that the rows show (null when unbound).
        /// </summary>
        public ICollectionView CollectionView
        {
            get { return _view; }
        }

        /// <summary>
        /// Gets or sets the name of the property that holds each item's child items; when set,
        /// the grid shows the items as a tree (each item a <see cref="GroupRow"/> at its depth).
        /// </summary>
        public string ChildItemsPath
        {
            get { return _childItemsPath; }
            set
            {
                if (value != _childItemsPath)
                {
                    _childItemsPath = value;
                    UpdateChildItemsProperty();
                    if (_view != null)
                    {
                        LoadRows();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the data items of the selected rows.
        /// </summary>
        public IList SelectedItems
        {
            get { return _selectedItems ?? (_selectedItems = new SelectedItemList(this)); }
        }

        /// <summary>
        /// Gets or sets the data item of the selected row (setting it selects the row that shows it).
        /// </summary>
        public object SelectedItem
        {
            get
            {
                var row = Selection.Row;
                return row > -1 && row < Rows.Count ? Rows[row].DataItem : null;
            }
            set
            {
                var sel = Selection;
                if (value == null)
                {
                    Select(-1, sel.Column, -1, sel.Column2, false);
                    return;
                }
                for (int r = 0; r < Rows.Count; r++)
                {
                    if (object.Equals(Rows[r].DataItem, value))
                    {
                        Select(r, Math.Max(0, sel.Column), true);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether a change of the view comes from the grid committing an edit (the
        /// selection then stays where it is rather than following the view's current item).
        /// </summary>
        internal bool IsCommitting { get; set; }

        void OnItemsSourceChanged()
        {
            _editHandler.FinishEditing(true);
            if (_view != null)
            {
                _view.CollectionChanged -= OnViewCollectionChanged;
                _view.CurrentChanged -= OnViewCurrentChanged;
            }
            var source = ItemsSource;
            _view = source as ICollectionView ?? (source != null ? CollectionViewSource.GetDefaultView(source) : null);
            _itemType = GetItemType(source);
            UpdateChildItemsProperty();
            if (_view != null)
            {
                _view.CollectionChanged += OnViewCollectionChanged;
                _view.CurrentChanged += OnViewCurrentChanged;
            }
            if (AutoGenerateColumns)
            {
                GenerateColumns();
            }
            foreach (var col in Columns.ToList())
            {
                if (!col.AutoGenerated && col.Binding != null)
                {
                    BindColumn(col);
                }
            }
            LoadRows();
            if (ItemsSourceChanged != null)
            {
                ItemsSourceChanged(this, EventArgs.Empty);
            }
        }

        void OnViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            LoadRows();
        }

        void OnViewCurrentChanged(object sender, EventArgs e)
        {
            if (!IsCommitting)
            {
                SelectCurrentItem();
            }
        }

        // selects the row of the view's current item
        void SelectCurrentItem()
        {
            if (!_syncingCurrent && _view != null && _view.CurrentItem != null)
            {
                _syncingCurrent = true;
                try
                {
                    SelectedItem = _view.CurrentItem;
                }
                finally
                {
                    _syncingCurrent = false;
                }
            }
        }

        /// <summary>
        /// Called when the selection changes: the data items of the selected rows are read again,
        /// and the view's current item follows the selected row (unless the change came from it).
        /// </summary>
        internal void UpdateSelectedItems(bool fromView)
        {
            _selectedItems = null;
            var item = SelectedItem;
            if (!fromView && !_syncingCurrent && _view != null && item != null && !object.Equals(_view.CurrentItem, item))
            {
                _syncingCurrent = true;
                try
                {
                    _view.MoveCurrentTo(item);
                }
                catch (InvalidOperationException)
                {
                    // the view refuses to move while it adds or edits an item
                }
                finally
                {
                    _syncingCurrent = false;
                }
            }
        }

        static Type GetItemType(IEnumerable source)
        {
            if (source == null)
            {
                return null;
            }
            foreach (var itf in source.GetType().GetInterfaces())
            {
                if (itf.IsGenericType && itf.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                {
                    var t = itf.GetGenericArguments()[0];
                    if (t != typeof(object))
                    {
                        return t;
                    }
                }
            }
            var cv = source as ICollectionView;
            if (cv != null && cv.SourceCollection != null && cv.SourceCollection != source)
            {
                return GetItemType(cv.SourceCollection);
            }
            foreach (var item in source)
            {
                if (item != null)
                {
                    return item.GetType();
                }
            }
            return null;
        }

        #endregion

        #region ** columns

        /// <summary>
        /// Identifies the <see cref="AutoGenerateColumns"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoGenerateColumnsProperty =
            DependencyProperty.Register("AutoGenerateColumns", typeof(bool), typeof(C1FlexGrid), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets whether a column is created for each property of the items when the
        /// <see cref="ItemsSource"/> is set.
        /// </summary>
        public bool AutoGenerateColumns
        {
            get { return (bool)GetValue(AutoGenerateColumnsProperty); }
            set { SetValue(AutoGenerateColumnsProperty, value); }
        }

        // replaces the generated columns with one for each property of the items
        void GenerateColumns()
        {
            using (Columns.DeferNotifications())
            {
                for (int i = Columns.Count - 1; i >= 0; i--)
                {
                    if (Columns[i].AutoGenerated)
                    {
                        Columns.RemoveAt(i);
                    }
                }
                foreach (var cpi in GetItemProperties())
                {
                    if (cpi.Name == _childItemsPath)
                    {
                        continue;
                    }
                    var binding = new Binding(cpi.Name) { Mode = cpi.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay };
                    C1.Util.Util.SetBindingValidation(binding, true);
                    var col = new Column { ColumnName = cpi.Name, Binding = binding, AutoGenerated = true, IsReadOnly = cpi.IsReadOnly };
                    col.PropertyInfo = cpi.PropertyInfo;
                    col.DataType = cpi.PropertyType;
                    Columns.Add(col);
                }
            }
            DataAnnotations.ApplyAttributes(this);
        }

        // the properties of the items: from the source's item descriptors, or from the item type
        List<CustomPropertyInfo> GetItemProperties()
        {
            var list = new List<CustomPropertyInfo>();
            var typed = ItemsSource as ITypedList ?? (_view != null ? _view.SourceCollection as ITypedList : null);
            if (typed != null)
            {
                foreach (PropertyDescriptor pd in typed.GetItemProperties(null))
                {
                    list.Add(new CustomPropertyInfo(pd.Name, pd.PropertyType, pd.IsReadOnly));
                }
            }
            else if (_itemType != null)
            {
                foreach (var pi in _itemType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (pi.CanRead && pi.GetIndexParameters().Length == 0)
                    {
                        list.Add(new CustomPropertyInfo(pi));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Resolves the property that a column's binding path names on the items (a simple path).
        /// </summary>
        internal void BindColumn(Column col)
        {
            var path = col.Binding != null && col.Binding.Path != null ? col.Binding.Path.Path : null;
            if (_itemType != null && !string.IsNullOrEmpty(path) && path.IndexOfAny(new[] { '.', '[', '(' }) < 0)
            {
                col.PropertyInfo = _itemType.GetProperty(path);
            }
        }

        #endregion

        #region ** rows

        /// <summary>
        /// Creates the rows again from the view: one per item, with a <see cref="GroupRow"/> for
        /// each group of a grouped view (or each item of a tree), and the new-row template.
        /// </summary>
        void LoadRows()
        {
            var rows = Rows;
            using (rows.DeferNotifications())
            {
                rows.Clear();
                if (_view != null)
                {
                    if (_childItemsProperty != null)
                    {
                        AddTreeRows(_view, 0);
                    }
                    else if (_view.Groups != null && _view.Groups.Count > 0)
                    {
                        AddGroupRows(_view.Groups, 0);
                    }
                    else
                    {
                        foreach (var item in _view)
                        {
                            rows.Add(new BoundRow(item));
                        }
                    }
                }
                _addNewHandler.UpdateNewRowTemplate();
            }
            UpdateAggregates(null, true);
            _colHdrs.Invalidate(); // the headers show the view's sort

            // keep the selection on the view's current item, or within the rows
            var sel = Selection;
            if (!IsCommitting && _view != null && _view.CurrentItem != null)
            {
                SelectCurrentItem();
            }
            else if (sel.Row >= rows.Count)
            {
                Select(rows.Count - 1, sel.Column, false);
            }
#if !FENNORA
            if (KeepCurrentVisible)
            {
                ScrollIntoView(Selection.Row, Selection.Column);
            }
#endif
            if (LoadedRows != null)
            {
                LoadedRows(this, EventArgs.Empty);
            }
        }

        void AddGroupRows(IEnumerable groups, int level)
        {
            var pos = GroupRowPosition;
            foreach (CollectionViewGroup group in groups)
            {
                var gr = pos == GroupRowPosition.None ? null : new GroupRow { Group = group, Level = level };
                if (gr != null && pos == GroupRowPosition.AboveData)
                {
                    Rows.Add(gr);
                }
                if (group.IsBottomLevel)
                {
                    foreach (var item in group.Items)
                    {
                        Rows.Add(new BoundRow(item));
                    }
                }
                else
                {
                    AddGroupRows(group.Items, level + 1);
                }
                if (gr != null && pos == GroupRowPosition.BelowData)
                {
                    Rows.Add(gr);
                }
            }
        }

        void AddTreeRows(IEnumerable items, int level)
        {
            foreach (var item in items)
            {
                Rows.Add(new GroupRow { DataItem = item, Level = level, IsReadOnly = false });
                var children = _childItemsProperty.DeclaringType.IsInstanceOfType(item)
                    ? _childItemsProperty.GetValue(item, null) as IEnumerable
                    : null;
                if (children != null)
                {
                    AddTreeRows(children, level + 1);
                }
            }
        }

        void UpdateChildItemsProperty()
        {
            _childItemsProperty = _itemType != null && !string.IsNullOrEmpty(_childItemsPath)
                ? _itemType.GetProperty(_childItemsPath)
                : null;
        }

        /// <summary>
        /// Gets the property that holds the items' child items (null unless the grid shows a tree).
        /// </summary>
        internal PropertyInfo GetChildItemsPropertyInfo()
        {
            return _childItemsProperty;
        }

        #endregion

        #region ** groups

        /// <summary>
        /// Collapses the groups at and below a level, and expands the groups above it.
        /// </summary>
        public void CollapseGroupsToLevel(int level)
        {
            foreach (var gr in Rows.OfType<GroupRow>().ToList())
            {
                gr.IsCollapsed = gr.Level >= level;
            }
        }

        /// <summary>Occurs before a group row is collapsed or expanded.</summary>
        public event EventHandler<CellRangeEventArgs> GroupCollapsedChanging;
        /// <summary>Occurs after a group row was collapsed or expanded.</summary>
        public event EventHandler<CellRangeEventArgs> GroupCollapsedChanged;
        /// <summary>Raises <see cref="GroupCollapsedChanging"/>.</summary>
        protected internal virtual void OnGroupCollapsedChanging(CellRangeEventArgs e) { if (GroupCollapsedChanging != null) GroupCollapsedChanging(this, e); }
        /// <summary>Raises <see cref="GroupCollapsedChanged"/>.</summary>
        protected internal virtual void OnGroupCollapsedChanged(CellRangeEventArgs e) { if (GroupCollapsedChanged != null) GroupCollapsedChanged(this, e); }

        /// <summary>
        /// Occurs when a group row needs the value of a <see cref="Aggregate.Custom"/> aggregate.
        /// </summary>
        public event EventHandler<CustomAggregateEventArgs> CustomAggregate;
        /// <summary>Raises <see cref="CustomAggregate"/>.</summary>
        protected internal virtual void OnCustomAggregate(CustomAggregateEventArgs e) { if (CustomAggregate != null) CustomAggregate(this, e); }

        /// <summary>
        /// Computes the group rows' aggregates of a column (or of every column when
        /// <paramref name="allColumns"/> is true or <paramref name="col"/> is null); a column
        /// without an aggregate gets empty group cells.
        /// </summary>
        internal void UpdateAggregates(Column col, bool allColumns)
        {
            if (_childItemsProperty != null)
            {
                return; // tree rows show their items, not aggregates
            }
            foreach (var gr in Rows.OfType<GroupRow>())
            {
                var rng = gr.GetCellRange();
                foreach (var c in Columns)
                {
                    if (allColumns || col == null || c == col)
                    {
                        var index = c.Index;
                        var value = c.GroupAggregate == Aggregate.None
                            ? null
                            : (object)Tally.GetValue(this, c.GroupAggregate, new CellRange(rng.TopRow, index, rng.BottomRow, index));
                        if (!object.Equals(gr[c], value))
                        {
                            gr[c] = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets whether a cell counts in its group's aggregate: data rows do, group rows and the
        /// new-row template don't.
        /// </summary>
        internal bool IncludeInAggregate(Row row, Column col)
        {
            return !(row is GroupRow) && !(row is NewRowTemplate) && row.Visible;
        }

        #endregion

        #region ** sorting

        /// <summary>Occurs before the rows are sorted by a column (clicking its header).</summary>
        public event EventHandler<CellRangeEventArgs> SortingColumn;
        /// <summary>Occurs after the rows were sorted by a column.</summary>
        public event EventHandler<CellRangeEventArgs> SortedColumn;
        /// <summary>Raises <see cref="SortingColumn"/>.</summary>
        protected internal virtual void OnSortingColumn(CellRangeEventArgs e) { if (SortingColumn != null) SortingColumn(this, e); }
        /// <summary>Raises <see cref="SortedColumn"/>.</summary>
        protected internal virtual void OnSortedColumn(CellRangeEventArgs e) { if (SortedColumn != null) SortedColumn(this, e); }

        /// <summary>
        /// Gets the direction in which the view sorts by a column, or null when it doesn't.
        /// </summary>
        public ListSortDirection? GetColumnSort(int col)
        {
            var name = col > -1 && col < Columns.Count ? Columns[col].BoundPropertyName : null;
            if (_view != null && !string.IsNullOrEmpty(name))
            {
                foreach (var sd in _view.SortDescriptions)
                {
                    if (sd.PropertyName == name)
                    {
                        return sd.Direction;
                    }
                }
            }
            return null;
        }

        #endregion

        #region ** values

        /// <summary>
        /// Converts a value to a type (empty text to null for nullable types); returns false,
        /// leaving the value as it was, when it can't be converted.
        /// </summary>
        internal bool TryChangeType(ref object value, Type type)
        {
            if (type == null || type == typeof(object) || (value != null && type.IsInstanceOfType(value)))
            {
                return true;
            }
            var ut = GetUnderlyingType(type);
            var nullable = !type.IsValueType || ut != type;
            var s = value as string;
            if (value == null || (s != null && s.Length == 0 && nullable))
            {
                value = null;
                return nullable;
            }
            try
            {
                value = ut.IsEnum
                    ? (s != null ? Enum.Parse(ut, s, true) : Enum.ToObject(ut, value))
                    : Convert.ChangeType(value, ut, GetCultureInfo());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Converts an edited value to the data type of a column, or returns it as it was when it
        /// can't be converted.
        /// </summary>
        internal object StringToNumber(object value, int col)
        {
            var converted = value;
            return TryChangeType(ref converted, Columns[col].DataType) ? converted : value;
        }

        /// <summary>
        /// Gets whether a type (or the type of a nullable) is numeric.
        /// </summary>
        public static bool IsNumeric(Type type)
        {
            return type != null && GetUnderlyingType(type).IsNumeric();
        }

        /// <summary>
        /// Gets the type of a nullable type's values, or the type itself.
        /// </summary>
        public static Type GetUnderlyingType(Type type)
        {
            return type == null ? null : Nullable.GetUnderlyingType(type) ?? type;
        }

        #endregion
    }
}
