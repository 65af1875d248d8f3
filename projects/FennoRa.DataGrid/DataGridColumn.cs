using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FennoRa.DataGrid
{
    /// <summary>
    /// A column of the grid: what its cells show and edit, and its header, width, sort, group and
    /// filter. The cells' content comes from the column through the row (a row may show other
    /// content in its cells, as the summary and filter rows do).
    /// </summary>
    public abstract class DataGridColumn : DependencyObject, INotifyPropertyChanged
    {
        #region dependency properties

        internal static DependencyProperty Register(string name, Type type, Type owner, object defaultValue, bool refreshCells)
        {
            return DependencyProperty.Register(name, type, owner, new PropertyMetadata(defaultValue, (d, e) => ((DataGridColumn)d).OnPropertyChanged(name, refreshCells)));
        }

        public static readonly DependencyProperty HeaderProperty = Register("Header", typeof(object), typeof(DataGridColumn), null, false);
        public static readonly DependencyProperty NameProperty = Register("Name", typeof(string), typeof(DataGridColumn), null, false);
        public static readonly DependencyProperty TagProperty = Register("Tag", typeof(object), typeof(DataGridColumn), null, false);
        public static readonly DependencyProperty WidthProperty = Register("Width", typeof(DataGridLength), typeof(DataGridColumn), DataGridLength.Auto, true);
        public static readonly DependencyProperty MinWidthProperty = Register("MinWidth", typeof(double), typeof(DataGridColumn), 20.0, true);
        public static readonly DependencyProperty MaxWidthProperty = Register("MaxWidth", typeof(double), typeof(DataGridColumn), double.PositiveInfinity, true);
        public static readonly DependencyProperty DisplayIndexProperty = DependencyProperty.Register("DisplayIndex", typeof(int), typeof(DataGridColumn), new PropertyMetadata(-1, (d, e) => ((DataGridColumn)d).OnDisplayIndexChanged((int)e.OldValue, (int)e.NewValue)));
        public static readonly DependencyProperty HorizontalAlignmentProperty = Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(DataGridColumn), HorizontalAlignment.Left, true);
        public static readonly DependencyProperty VerticalAlignmentProperty = Register("VerticalAlignment", typeof(VerticalAlignment), typeof(DataGridColumn), VerticalAlignment.Center, true);
        public static readonly DependencyProperty VisibilityProperty = Register("Visibility", typeof(Visibility), typeof(DataGridColumn), Visibility.Visible, true);
        public static readonly DependencyProperty IsReadOnlyProperty = Register("IsReadOnly", typeof(bool), typeof(DataGridColumn), false, false);
        public static readonly DependencyProperty IsSelectableProperty = Register("IsSelectable", typeof(bool), typeof(DataGridColumn), true, false);
        public static readonly DependencyProperty CanUserFilterProperty = Register("CanUserFilter", typeof(bool), typeof(DataGridColumn), true, false);
        public static readonly DependencyProperty CanUserMoveProperty = Register("CanUserMove", typeof(bool), typeof(DataGridColumn), true, false);
        public static readonly DependencyProperty CanUserResizeProperty = Register("CanUserResize", typeof(bool), typeof(DataGridColumn), true, false);
        public static readonly DependencyProperty CanUserSortProperty = Register("CanUserSort", typeof(bool), typeof(DataGridColumn), true, false);
        public static readonly DependencyProperty CanUserGroupProperty = Register("CanUserGroup", typeof(bool), typeof(DataGridColumn), true, false);
        public static readonly DependencyProperty CanUserResizeRowsProperty = Register("CanUserResizeRows", typeof(bool), typeof(DataGridColumn), true, false);
        public static readonly DependencyProperty EditOnSelectionProperty = Register("EditOnSelection", typeof(bool), typeof(DataGridColumn), false, false);
        public static readonly DependencyProperty FilterMemberPathProperty = Register("FilterMemberPath", typeof(string), typeof(DataGridColumn), null, false);
        public static readonly DependencyProperty SortMemberPathProperty = Register("SortMemberPath", typeof(string), typeof(DataGridColumn), null, false);
        public static readonly DependencyProperty GroupHeaderProperty = Register("GroupHeader", typeof(object), typeof(DataGridColumn), null, false);
        public static readonly DependencyProperty GroupConverterProperty = Register("GroupConverter", typeof(IValueConverter), typeof(DataGridColumn), null, false);
        public static readonly DependencyProperty GroupContentConverterProperty = Register("GroupContentConverter", typeof(IValueConverter), typeof(DataGridColumn), null, false);
        public static readonly DependencyProperty HeaderStyleProperty = Register("HeaderStyle", typeof(Style), typeof(DataGridColumn), null, true);
        public static readonly DependencyProperty CellStyleProperty = Register("CellStyle", typeof(Style), typeof(DataGridColumn), null, true);

        #endregion

        private DataGridFilterState _filterState;
        private IDataGridFilter _filter;
        private DataGridSortDirection _sortDirection;
        private DataGridSortDirection _groupDirection;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The grid the column belongs to (set when it is added to the grid's columns).</summary>
        public C1DataGrid DataGrid { get; internal set; }

        /// <summary>Whether the grid made the column for a property of its items.</summary>
        public bool IsAutoGenerated { get; internal set; }

        /// <summary>The column's position in the grid's Columns.</summary>
        public int Index
        {
            get { return DataGrid != null ? DataGrid.Columns.IndexOf(this) : -1; }
        }

        #region properties

        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }
        public object Tag { get { return GetValue(TagProperty); } set { SetValue(TagProperty, value); } }
        public DataGridLength Width { get { return (DataGridLength)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double MinWidth { get { return (double)GetValue(MinWidthProperty); } set { SetValue(MinWidthProperty, value); } }
        public double MaxWidth { get { return (double)GetValue(MaxWidthProperty); } set { SetValue(MaxWidthProperty, value); } }
        public int DisplayIndex { get { return (int)GetValue(DisplayIndexProperty); } set { SetValue(DisplayIndexProperty, value); } }
        public HorizontalAlignment HorizontalAlignment { get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); } set { SetValue(HorizontalAlignmentProperty, value); } }
        public VerticalAlignment VerticalAlignment { get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); } set { SetValue(VerticalAlignmentProperty, value); } }
        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        public bool IsSelectable { get { return (bool)GetValue(IsSelectableProperty); } set { SetValue(IsSelectableProperty, value); } }
        public bool CanUserFilter { get { return (bool)GetValue(CanUserFilterProperty); } set { SetValue(CanUserFilterProperty, value); } }
        public bool CanUserMove { get { return (bool)GetValue(CanUserMoveProperty); } set { SetValue(CanUserMoveProperty, value); } }
        public bool CanUserResize { get { return (bool)GetValue(CanUserResizeProperty); } set { SetValue(CanUserResizeProperty, value); } }
        public bool CanUserSort { get { return (bool)GetValue(CanUserSortProperty); } set { SetValue(CanUserSortProperty, value); } }
        public bool CanUserGroup { get { return (bool)GetValue(CanUserGroupProperty); } set { SetValue(CanUserGroupProperty, value); } }
        public bool CanUserResizeRows { get { return (bool)GetValue(CanUserResizeRowsProperty); } set { SetValue(CanUserResizeRowsProperty, value); } }
        /// <summary>Whether selecting a cell of the column starts editing it.</summary>
        public bool EditOnSelection { get { return (bool)GetValue(EditOnSelectionProperty); } set { SetValue(EditOnSelectionProperty, value); } }
        public string FilterMemberPath { get { return (string)GetValue(FilterMemberPathProperty); } set { SetValue(FilterMemberPathProperty, value); } }
        public string SortMemberPath { get { return (string)GetValue(SortMemberPathProperty); } set { SetValue(SortMemberPathProperty, value); } }
        /// <summary>What the grouping panel and the group rows show for the column (the header when not set).</summary>
        public object GroupHeader { get { return GetValue(GroupHeaderProperty); } set { SetValue(GroupHeaderProperty, value); } }
        /// <summary>Turns a cell value into the value its row is grouped by (a date into its month, for example).</summary>
        public IValueConverter GroupConverter { get { return (IValueConverter)GetValue(GroupConverterProperty); } set { SetValue(GroupConverterProperty, value); } }
        /// <summary>Turns a group's value into the text of its group row.</summary>
        public IValueConverter GroupContentConverter { get { return (IValueConverter)GetValue(GroupContentConverterProperty); } set { SetValue(GroupContentConverterProperty, value); } }
        public Style HeaderStyle { get { return (Style)GetValue(HeaderStyleProperty); } set { SetValue(HeaderStyleProperty, value); } }
        public Style CellStyle { get { return (Style)GetValue(CellStyleProperty); } set { SetValue(CellStyleProperty, value); } }

        /// <summary>The width the grid gave the column at the last layout.</summary>
        public double ActualWidth { get; internal set; }

        /// <summary>The widest content of the column measured so far (the width of an Auto column).</summary>
        internal double AutoWidth { get; set; }

        /// <summary>The left of the column in the scrolled area, at the last layout.</summary>
        public double HorizontalOffset { get; internal set; }

        /// <summary>The path of the items' property that the column's filter compares.</summary>
        public string ActualFilterMemberPath
        {
            get { return !string.IsNullOrEmpty(FilterMemberPath) ? FilterMemberPath : DefaultMemberPath ?? string.Empty; }
        }

        /// <summary>The path of the items' property that the column sorts and groups by.</summary>
        public string ActualSortMemberPath
        {
            get { return !string.IsNullOrEmpty(SortMemberPath) ? SortMemberPath : DefaultMemberPath ?? string.Empty; }
        }

        /// <summary>The path of the property that the column shows (a bound column's binding path).</summary>
        protected virtual string DefaultMemberPath
        {
            get { return null; }
        }

        /// <summary>
        /// The column's filter. Setting it (a grid's FilterBy, a filter's apply) filters the grid
        /// again.
        /// </summary>
        public DataGridFilterState FilterState
        {
            get { return _filterState; }
            set
            {
                if (_filterState == value)
                    return;
                _filterState = value;
                RaisePropertyChanged("FilterState");
                if (DataGrid != null)
                    DataGrid.OnColumnFilterStateChanged(this);
            }
        }

        /// <summary>The filter shown in the header's drop-down (the grid's for the kind of column until one is set or loaded).</summary>
        public IDataGridFilter Filter
        {
            get { return _filter; }
            set
            {
                if (_filter == value)
                    return;
                if (_filter != null && DataGrid != null)
                    _filter.FilterChanged -= DataGrid.OnColumnFilterChanged;
                _filter = value;
                if (_filter != null && DataGrid != null)
                    _filter.FilterChanged += DataGrid.OnColumnFilterChanged;
                RaisePropertyChanged("Filter");
            }
        }

        public DataGridSortDirection SortState
        {
            get { return _sortDirection; }
            set
            {
                if (_sortDirection == value)
                    return;
                if (DataGrid != null)
                    DataGrid.SortBy(this, value, true);
                else
                    SetSortState(value);
            }
        }

        public DataGridSortDirection GroupState
        {
            get { return _groupDirection; }
            set
            {
                if (_groupDirection == value)
                    return;
                if (DataGrid != null)
                    DataGrid.GroupBy(this, value, true);
                else
                    SetGroupState(value);
            }
        }

        internal void SetSortState(DataGridSortDirection direction)
        {
            _sortDirection = direction;
            RaisePropertyChanged("SortState");
        }

        internal void SetGroupState(DataGridSortDirection direction)
        {
            _groupDirection = direction;
            RaisePropertyChanged("GroupState");
        }

        #endregion

        #region values

        /// <summary>The value of the column's cell in a row (what the row holds there: a summary row has none).</summary>
        public object GetCellValue(DataGridRow row)
        {
            return row.GetCellValue(this);
        }

        /// <summary>The text of the column's cell in a row.</summary>
        public string GetCellText(DataGridRow row)
        {
            return row.GetCellText(this);
        }

        /// <summary>The text of the column's header.</summary>
        public string GetColumnText()
        {
            var header = Header;
            if (header == null)
                return Name ?? ActualSortMemberPath;
            var element = header as TextBlock;
            return element != null ? element.Text : Convert.ToString(header, CultureInfo.CurrentCulture);
        }

        /// <summary>The value the column shows for a data item.</summary>
        protected internal virtual object GetItemValue(object dataItem)
        {
            return C1DataGridFilterHelper.GetPropertyValue<object>(dataItem, ActualSortMemberPath);
        }

        /// <summary>The text the column shows for a data item.</summary>
        protected internal virtual string GetItemText(object dataItem)
        {
            return Convert.ToString(GetItemValue(dataItem), GetActualCulture());
        }

        /// <summary>The value the rows of the item are grouped by, through the GroupConverter.</summary>
        internal object GetGroupValue(object dataItem)
        {
            var value = GetItemValue(dataItem);
            var converter = GroupConverter;
            return converter != null ? converter.Convert(value, typeof(object), null, GetActualCulture()) : value;
        }

        /// <summary>The culture of the grid's language.</summary>
        public virtual CultureInfo GetActualCulture()
        {
            if (DataGrid != null && DataGrid.Language != null)
            {
                try
                {
                    return DataGrid.Language.GetSpecificCulture();
                }
                catch (InvalidOperationException)
                {
                }
            }
            return CultureInfo.CurrentCulture;
        }

        #endregion

        #region cells

        /// <summary>The key under which the grid keeps unused cell contents of the column for reuse.</summary>
        public virtual object GetCellContentRecyclingKey()
        {
            return GetType();
        }

        /// <summary>Makes the element that shows a cell of the column.</summary>
        public abstract FrameworkElement CreateCellContent(DataGridRow row);

        /// <summary>Points a (new or reused) cell element at a row's item.</summary>
        public abstract void BindCellContent(FrameworkElement cellContent, DataGridRow row);

        /// <summary>Releases a cell element from its row before it is kept for reuse.</summary>
        public virtual void UnbindCellContent(FrameworkElement cellContent, DataGridRow row)
        {
            cellContent.DataContext = null;
        }

        /// <summary>Makes the element that edits a cell, bound to the item; null when the column cannot edit.</summary>
        public virtual FrameworkElement CreateCellEditingContent(DataGridRow row)
        {
            return null;
        }

        /// <summary>
        /// Ends an edit: with commit, the editing element's value goes to the item; the result
        /// tells whether it did (a value the item refused leaves the edit open).
        /// </summary>
        public virtual bool EndEdit(FrameworkElement editingElement, bool commit)
        {
            if (commit && EditingProperty != null)
            {
                var expression = BindingOperations.GetBindingExpression(editingElement, EditingProperty);
                if (expression != null)
                {
                    expression.UpdateSource();
                    return !expression.HasError;
                }
            }
            return true;
        }

        /// <summary>The property of the editing element that is bound to the item.</summary>
        protected virtual DependencyProperty EditingProperty
        {
            get { return null; }
        }

        /// <summary>The filter the header shows for this kind of column.</summary>
        public virtual IDataGridFilter CreateFilter()
        {
            return new DataGridFilter { Content = new DataGridTextFilter() };
        }

        /// <summary>The style of the column's header (the column's, else the grid's).</summary>
        public Style GetColumnHeaderPresenterStyle()
        {
            return HeaderStyle ?? (DataGrid != null ? DataGrid.ColumnHeaderStyle : null);
        }

        /// <summary>
        /// Shows the column's cells, header or cell contents again in the loaded rows (after a
        /// change of what they show).
        /// </summary>
        public void Refresh(bool cellPresenters, bool headerPresenter, bool cellContent)
        {
            if (DataGrid != null)
                DataGrid.RefreshColumn(this, cellPresenters, headerPresenter, cellContent);
        }

        #endregion

        internal void OnPropertyChanged(string name, bool refreshCells)
        {
            RaisePropertyChanged(name);
            if (refreshCells && DataGrid != null)
                DataGrid.InvalidateLayoutOfParts();
        }

        private void OnDisplayIndexChanged(int oldIndex, int newIndex)
        {
            RaisePropertyChanged("DisplayIndex");
            if (DataGrid != null)
                DataGrid.OnColumnDisplayIndexChanged(this, oldIndex, newIndex);
        }

        protected void RaisePropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        public override string ToString()
        {
            return GetColumnText();
        }
    }

    /// <summary>The grid's columns, by position or by name.</summary>
    public class DataGridColumnCollection : ObservableCollection<DataGridColumn>
    {
        public DataGridColumn this[string name]
        {
            get { return this.FirstOrDefault(c => c.Name == name); }
        }
    }
}
