using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace FennoRa.DataGrid
{
    /// <summary>
    /// A row of the grid: a data item's row, a group's header row, the new row, or a row of the
    /// grid's TopRows and BottomRows (summary and filter rows). The row decides what its presenter
    /// and its cells are; the grid loads a presenter for it while it is in view.
    /// </summary>
    public class DataGridRow : DependencyObject
    {
        public static readonly DependencyProperty HeightProperty = Register("Height", typeof(DataGridLength), DataGridLength.Auto);
        public static readonly DependencyProperty VisibilityProperty = Register("Visibility", typeof(Visibility), Visibility.Visible);
        public static readonly DependencyProperty DetailsVisibilityProperty = Register("DetailsVisibility", typeof(Visibility), Visibility.Collapsed);
        public static readonly DependencyProperty CanUserResizeProperty = Register("CanUserResize", typeof(bool), true);
        public static readonly DependencyProperty CanUserToggleDetailsProperty = Register("CanUserToggleDetails", typeof(bool), true);
        public static readonly DependencyProperty IsSelectableProperty = Register("IsSelectable", typeof(bool), true);
        public static readonly DependencyProperty IsEditableProperty = Register("IsEditable", typeof(bool), true);
        public static readonly DependencyProperty ShowVerticalFreezingSeparatorProperty = Register("ShowVerticalFreezingSeparator", typeof(bool), true);
        public static readonly DependencyProperty CellStyleProperty = Register("CellStyle", typeof(Style), null);
        public static readonly DependencyProperty RowStyleProperty = Register("RowStyle", typeof(Style), null);

        private static DependencyProperty Register(string name, Type type, object defaultValue)
        {
            return DependencyProperty.Register(name, type, typeof(DataGridRow), new PropertyMetadata(defaultValue, (d, e) => ((DataGridRow)d).Refresh(true, true, false)));
        }

        private readonly ObservableCollection<DataGridRowError> _errors = new ObservableCollection<DataGridRowError>();

        public DataGridRow()
        {
        }

        #region what the grid sets

        public C1DataGrid DataGrid { get; internal set; }

        /// <summary>The item of an item row; the group's value for a group row.</summary>
        public object DataItem { get; internal set; }

        public DataGridRowType Type { get; internal set; }

        /// <summary>The position of the row in the grid's Rows.</summary>
        public int Index { get; internal set; }

        /// <summary>The position of an item row among the item rows of its group (its alternation).</summary>
        public int LocalIndex { get; internal set; }

        /// <summary>The number of groups the row is in (a group row: the groups above it).</summary>
        public int Level { get; internal set; }

        /// <summary>The rows the row belongs to: its group's rows, else the grid's.</summary>
        public DataGridRowCollection ParentCollection { get; internal set; }

        /// <summary>The group row whose group holds the row, or null.</summary>
        public DataGridGroupRow ParentGroup { get; internal set; }

        /// <summary>The presenter of the row while it is in view, else null.</summary>
        public DataGridRowPresenter Presenter { get; internal set; }

        public DataGridRowHeaderPresenter HeaderPresenter { get; internal set; }

        /// <summary>The height of the row at the last layout (with its details).</summary>
        public double ActualHeight { get; internal set; }

        /// <summary>The height of the row's cells at the last layout.</summary>
        public double ActualHeightWithoutDetails { get; internal set; }

        public bool IsLoaded { get; private set; }

        #endregion

        #region properties

        /// <summary>The row's height; the row's default (the grid's RowHeight) when not set.</summary>
        public DataGridLength Height { get { return (DataGridLength)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public Visibility DetailsVisibility { get { return (Visibility)GetValue(DetailsVisibilityProperty); } set { SetValue(DetailsVisibilityProperty, value); } }
        public bool CanUserResize { get { return (bool)GetValue(CanUserResizeProperty); } set { SetValue(CanUserResizeProperty, value); } }
        public bool CanUserToggleDetails { get { return (bool)GetValue(CanUserToggleDetailsProperty); } set { SetValue(CanUserToggleDetailsProperty, value); } }
        public bool IsSelectable { get { return (bool)GetValue(IsSelectableProperty); } set { SetValue(IsSelectableProperty, value); } }
        /// <summary>Whether the cells of the row can be edited.</summary>
        public bool IsEditable { get { return (bool)GetValue(IsEditableProperty); } set { SetValue(IsEditableProperty, value); } }
        public bool ShowVerticalFreezingSeparator { get { return (bool)GetValue(ShowVerticalFreezingSeparatorProperty); } set { SetValue(ShowVerticalFreezingSeparatorProperty, value); } }
        /// <summary>The style of the row's cell presenters (before the column's and the grid's).</summary>
        public Style CellStyle { get { return (Style)GetValue(CellStyleProperty); } set { SetValue(CellStyleProperty, value); } }
        /// <summary>The style of the row's presenter (before the grid's).</summary>
        public Style RowStyle { get { return (Style)GetValue(RowStyleProperty); } set { SetValue(RowStyleProperty, value); } }

        /// <summary>The validation errors of the row, each naming its columns.</summary>
        public ObservableCollection<DataGridRowError> Errors
        {
            get { return _errors; }
        }

        /// <summary>Whether the row is selected.</summary>
        public bool IsSelected
        {
            get { return DataGrid != null && DataGrid.Selection.IsSelected(this); }
        }

        /// <summary>Whether the row is shown: visible, and every group above it expanded.</summary>
        public bool IsVisible
        {
            get
            {
                if (Visibility != Visibility.Visible)
                    return false;
                for (var group = ParentGroup; group != null; group = group.ParentGroup)
                {
                    if (group.IsCollapsed || group.Visibility != Visibility.Visible)
                        return false;
                }
                return true;
            }
        }

        /// <summary>The height the row takes when its own is not set.</summary>
        protected virtual DataGridLength DefaultHeight
        {
            get { return DataGrid != null ? DataGrid.RowHeight : DataGridLength.Auto; }
        }

        /// <summary>The height the row takes: its own, else its default.</summary>
        public DataGridLength ActualHeightSetting
        {
            get { return ReadLocalValue(HeightProperty) != DependencyProperty.UnsetValue ? Height : DefaultHeight; }
        }

        #endregion

        #region life

        internal void Load(C1DataGrid dataGrid)
        {
            DataGrid = dataGrid;
            if (!IsLoaded)
            {
                IsLoaded = true;
                OnLoaded();
            }
        }

        internal void Unload()
        {
            if (IsLoaded)
            {
                IsLoaded = false;
                OnUnloaded();
            }
        }

        /// <summary>Called when the row joins the grid's rows.</summary>
        protected internal virtual void OnLoaded()
        {
        }

        /// <summary>Called when the row leaves the grid's rows.</summary>
        protected internal virtual void OnUnloaded()
        {
        }

        #endregion

        #region presenters

        /// <summary>The key under which the grid keeps unused presenters of this kind of row for reuse.</summary>
        protected internal virtual object GetRowPresenterRecyclingKey()
        {
            return typeof(DataGridRowPresenter);
        }

        protected internal virtual DataGridRowPresenter CreateRowPresenter()
        {
            return new DataGridRowPresenter();
        }

        /// <summary>Points a (new or reused) presenter at the row.</summary>
        protected internal virtual void BindRowPresenter(DataGridRowPresenter presenter)
        {
            presenter.Row = this;
            presenter.DataContext = DataItem;
            var style = GetRowPresenterStyle();
            if (style != null)
                presenter.Style = style;
            else
                presenter.ClearValue(FrameworkElement.StyleProperty);
        }

        protected internal virtual void UnbindRowPresenter(DataGridRowPresenter presenter)
        {
            presenter.Row = null;
            presenter.DataContext = null;
        }

        protected internal virtual object GetRowHeaderPresenterRecyclingKey()
        {
            return typeof(DataGridRowHeaderPresenter);
        }

        protected internal virtual DataGridRowHeaderPresenter CreateRowHeaderPresenter()
        {
            return new DataGridRowHeaderPresenter();
        }

        /// <summary>Whether the row shows a cell in a column (a group row shows none).</summary>
        protected internal virtual bool HasCellPresenter(DataGridColumn column)
        {
            return true;
        }

        protected internal virtual object GetCellContentRecyclingKey(DataGridColumn column)
        {
            return column.GetCellContentRecyclingKey();
        }

        protected internal virtual FrameworkElement CreateCellContent(DataGridColumn column)
        {
            return column.CreateCellContent(this);
        }

        protected internal virtual void BindCellContent(FrameworkElement cellContent, DataGridColumn column)
        {
            column.BindCellContent(cellContent, this);
        }

        protected internal virtual void UnbindCellContent(FrameworkElement cellContent, DataGridColumn column)
        {
            column.UnbindCellContent(cellContent, this);
        }

        /// <summary>The text of the row's cell in a column (what copying and the filters read).</summary>
        protected internal virtual string GetCellText(DataGridColumn column)
        {
            return DataItem != null && Type != DataGridRowType.Group ? column.GetItemText(DataItem) : string.Empty;
        }

        /// <summary>The value of the row's cell in a column.</summary>
        protected internal virtual object GetCellValue(DataGridColumn column)
        {
            return DataItem != null && Type != DataGridRowType.Group ? column.GetItemValue(DataItem) : null;
        }

        /// <summary>The style of the row's cells in a column: the row's, the column's, else the grid's.</summary>
        public Style GetCellPresenterStyle(DataGridColumn column)
        {
            return CellStyle ?? column.CellStyle ?? (DataGrid != null ? DataGrid.CellStyle : null);
        }

        /// <summary>The style of the row's presenter: the row's, else the grid's.</summary>
        public Style GetRowPresenterStyle()
        {
            return RowStyle ?? (DataGrid != null ? DataGrid.RowStyle : null);
        }

        /// <summary>
        /// Shows the row again while it is in view: its presenter bound anew, its cells made
        /// anew, or the content of its cells bound anew.
        /// </summary>
        public void Refresh(bool rowPresenter, bool cellPresenters, bool cellContent)
        {
            var presenter = Presenter;
            if (presenter == null)
                return;
            if (rowPresenter)
            {
                UnbindRowPresenter(presenter);
                BindRowPresenter(presenter);
            }
            if (cellPresenters)
                presenter.ClearCells();
            else if (cellContent)
                presenter.RebindCells(null);
            presenter.InvalidateMeasure();
        }

        #endregion

        public override string ToString()
        {
            return DataItem != null ? DataItem.ToString() : Type.ToString();
        }
    }

    /// <summary>
    /// The header row of a group: the rows of the group (its sub-groups' rows included) follow it
    /// in the grid's rows and stand in its <see cref="Rows"/>.
    /// </summary>
    public class DataGridGroupRow : DataGridRow
    {
        private readonly DataGridRowCollection _rows = new DataGridRowCollection();
        private bool _isCollapsed;

        public DataGridGroupRow()
        {
            Type = DataGridRowType.Group;
        }

        /// <summary>The rows of the group, with its sub-groups' rows, in order.</summary>
        public DataGridRowCollection Rows
        {
            get { return _rows; }
        }

        /// <summary>The column whose values make the group.</summary>
        public DataGridColumn Column { get; internal set; }

        /// <summary>Whether the group's rows are hidden.</summary>
        public bool IsCollapsed
        {
            get { return _isCollapsed; }
            set
            {
                if (_isCollapsed == value)
                    return;
                _isCollapsed = value;
                if (DataGrid != null)
                    DataGrid.OnGroupToggled(this);
            }
        }

        /// <summary>The text of the group row: the column's group header, the group's value and its count.</summary>
        public string GetGroupText()
        {
            if (Column == null)
                return Convert.ToString(DataItem);
            object value = DataItem;
            var converter = Column.GroupContentConverter;
            if (converter != null)
                value = converter.Convert(value, typeof(string), null, Column.GetActualCulture());
            else if (Column is DataGridComboBoxColumn)
            {
                var item = ((DataGridComboBoxColumn)Column).FindItem(value);
                if (item != null)
                    value = C1DataGridFilterHelper.GetPropertyValue<object>(item, ((DataGridComboBoxColumn)Column).DisplayMemberPath);
            }
            var header = Column.GroupHeader ?? Column.GetColumnText();
            return string.Format(Column.GetActualCulture(), "{0}: {1} ({2})", header, value, Rows.AsEnumerable(r => r.Type == DataGridRowType.Item, g => true).Count());
        }

        protected override DataGridLength DefaultHeight
        {
            get { return DataGrid != null ? DataGrid.GroupRowHeight : DataGridLength.Auto; }
        }

        protected internal override object GetRowPresenterRecyclingKey()
        {
            return typeof(DataGridGroupRowPresenter);
        }

        protected internal override DataGridRowPresenter CreateRowPresenter()
        {
            return new DataGridGroupRowPresenter();
        }

        protected internal override bool HasCellPresenter(DataGridColumn column)
        {
            return false;
        }
    }

    /// <summary>
    /// Rows of the grid or of a group, in the order they are shown; a group's rows stand right
    /// after its group row.
    /// </summary>
    public class DataGridRowCollection : ObservableCollection<DataGridRow>
    {
        /// <summary>
        /// The rows that pass a test, going down into the rows of the groups that pass the
        /// second test and skipping over those of the others.
        /// </summary>
        public IEnumerable<DataGridRow> AsEnumerable(Func<DataGridRow, bool> predicate, Func<DataGridGroupRow, bool> enterGroup)
        {
            for (int i = 0; i < Count; i++)
            {
                var row = this[i];
                if (predicate(row))
                    yield return row;
                var group = row as DataGridGroupRow;
                if (group != null && !enterGroup(group))
                    i += group.Rows.Count;
            }
        }

        /// <summary>Puts new rows in place of all the rows, with one notification.</summary>
        internal void Reset(IList<DataGridRow> rows)
        {
            Items.Clear();
            foreach (var row in rows)
                Items.Add(row);
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>A validation error of a row, naming the columns it concerns.</summary>
    public class DataGridRowError
    {
        public string Message { get; set; }

        /// <summary>The names of the columns the error concerns (written in XAML as a list separated by commas).</summary>
        public string ColumnNames { get; set; }
    }

    /// <summary>A cell: a row and a column.</summary>
    public class DataGridCell
    {
        public DataGridCell(DataGridRow row, DataGridColumn column)
        {
            Row = row;
            Column = column;
        }

        public DataGridRow Row { get; private set; }

        public DataGridColumn Column { get; private set; }

        /// <summary>The presenter of the cell while it is in view, else null.</summary>
        public DataGridCellPresenter Presenter
        {
            get { return Row.Presenter != null ? Row.Presenter[Column] : null; }
        }

        public string Text
        {
            get { return Row.GetCellText(Column); }
        }

        public object Value
        {
            get { return Row.GetCellValue(Column); }
        }

        public override bool Equals(object obj)
        {
            var cell = obj as DataGridCell;
            return cell != null && cell.Row == Row && cell.Column == Column;
        }

        public override int GetHashCode()
        {
            return Row.GetHashCode() ^ Column.GetHashCode();
        }
    }
}
