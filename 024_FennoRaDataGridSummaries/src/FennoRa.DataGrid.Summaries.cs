/*
 * Adds per-column summary cells to a C1DataGrid, both inside group header rows and in a standalone
 * summary row. Columns carry an attached AggregateFunctions collection of DataGridAggregate
 * subclasses, each of which computes one value over item rows. Setting the attached behavior on a
 * grid makes it build DataGridGroupWithSummaryRow for every group row. Both row types create one
 * StackPanel per column that has aggregates and fill it with one ContentPresenter per aggregate
 * from GetResult; GetResultText gives the plain-text form. Both rows call Refresh when their row
 * collection changes or any row edit is committed, so the values are recomputed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Collections.Generic;
using System.Windows.Data;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

internal class VersionInfo {
    internal const string Version = "20141.391";
}

namespace FennoRa.DataGrid.Summaries {
    /// <summary>
    /// Setting the GroupingWithSummariesBehavior attached property on a C1DataGrid to an instance
    /// of this class makes that grid build summary-capable group rows.
    /// </summary>
    public class C1GroupingWithSummariesBehavior : DependencyObject {
        public static readonly DependencyProperty GroupingWithSummariesBehaviorProperty =
            DependencyProperty.RegisterAttached("GroupingWithSummariesBehavior", typeof(C1GroupingWithSummariesBehavior), typeof(C1GroupingWithSummariesBehavior), new PropertyMetadata(null, (d, a) => {
                if (a.OldValue != null) {
                    var v = (C1GroupingWithSummariesBehavior)a.OldValue;
                    v.OnDetaching();
                    v.AssociatedObject = d as C1DataGrid;
                }
                if (a.NewValue != null) {
                    var v = (C1GroupingWithSummariesBehavior)a.NewValue;
                    v.AssociatedObject = d as C1DataGrid;
                    v.OnAttached();
                }
            }));

        public C1GroupingWithSummariesBehavior() {
        }

        /// <summary>
        /// Holds the grid this instance is hooked to; the property callback assigns it before
        /// OnAttached, which needs it non-null.
        /// </summary>
        private C1DataGrid AssociatedObject { get; set; }

        private void OnAttached() {
            AssociatedObject.CreatingRow += AssociatedObject_CreatingRow;
        }

        private void OnDetaching() {
            AssociatedObject.CreatingRow -= AssociatedObject_CreatingRow;
        }

        public static C1GroupingWithSummariesBehavior GetGroupingWithSummariesBehavior(C1DataGrid datagrid) {
            return (C1GroupingWithSummariesBehavior)datagrid.GetValue(GroupingWithSummariesBehaviorProperty);
        }

        public static void SetGroupingWithSummariesBehavior(C1DataGrid datagrid, C1GroupingWithSummariesBehavior value) {
            datagrid.SetValue(GroupingWithSummariesBehaviorProperty, value);
        }

        /// <summary>
        /// Only group rows are replaced; for other row types e.Row is left untouched, so item rows
        /// keep their normal behavior.
        /// </summary>
        private void AssociatedObject_CreatingRow(object sender, DataGridCreatingRowEventArgs e) {
            if (e.Type == DataGridRowType.Group) {
                e.Row = new DataGridGroupWithSummaryRow();
            }
        }
    }

    /// <summary>
    /// Base for summary functions: subclasses implement Compute, and the base turns the result into
    /// display content (GetResult) or plain text (GetResultText) using ResultTemplate or
    /// ResultFormat.
    /// </summary>
    public abstract class DataGridAggregate : DependencyObject {
        public DataTemplate ResultTemplate {
            get { return (DataTemplate)GetValue(ResultTemplateProperty); }
            set { SetValue(ResultTemplateProperty, value); }
        }

        public string ResultFormat {
            get { return (string)GetValue(AggregateFormatProperty); }
            set { SetValue(AggregateFormatProperty, value); }
        }

        public static DataGridAggregatesCollection GetAggregateFunctions(DataGridColumn column) {
            return (DataGridAggregatesCollection)column.GetValue(AggregateFunctionsProperty);
        }

        public static void SetAggregateFunctions(DataGridColumn column, DataGridAggregatesCollection aggregates) {
            column.SetValue(AggregateFunctionsProperty, aggregates);
        }

        /// <summary>
        /// Lists the aggregates a column's summary cells show. When the collection is replaced, or
        /// items are added to or removed from the new collection, column.Refresh rebuilds the
        /// cells. The callback casts d to DataGridColumn, so the property belongs on columns.
        /// </summary>
        public static readonly DependencyProperty AggregateFunctionsProperty =
            DependencyProperty.RegisterAttached("AggregateFunctions", typeof(DataGridAggregatesCollection), typeof(DataGridAggregate), new PropertyMetadata((d, a) => {
                DataGridColumn column = d as DataGridColumn;
                var oldValue = a.OldValue as DataGridAggregatesCollection;
                var collectionChangeHandler = new NotifyCollectionChangedEventHandler((s, e) => {
                    column.Refresh(true, false, true);
                });
                if (oldValue != null) {
                    oldValue.CollectionChanged -= collectionChangeHandler;
                }
                var newValue = a.NewValue as DataGridAggregatesCollection;
                if (newValue != null) {
                    newValue.CollectionChanged += collectionChangeHandler;
                }
                column.Refresh(true, false, true);
            }));

        public static readonly DependencyProperty ResultTemplateProperty =
            DependencyProperty.Register("ResultTemplate", typeof(DataTemplate), typeof(DataGridAggregate), new PropertyMetadata(null));

        /// <summary>
        /// The field name differs from the registered name "ResultFormat"; the default "{0}" shows
        /// the computed value as is.
        /// </summary>
        public static readonly DependencyProperty AggregateFormatProperty =
            DependencyProperty.Register("ResultFormat", typeof(string), typeof(DataGridAggregate), new PropertyMetadata("{0}"));

        /// <summary>
        /// Every aggregate shown here forwards recursive into rows.AsEnumerable as its group-row
        /// predicate; both summary rows in this file pass true.
        /// </summary>
        public abstract object Compute(DataGridRowCollection rows, DataGridColumn column, bool recursive);

        ///<summary>
        /// Returns ContentPresenter instance with Content property equal to result of 
        /// calculations of aggregate function
        ///</summary>
        ///<param name="rows">Target rows</param>
        ///<param name="column">Target column</param>
        ///<returns>ContentPresenter instance</returns>
        public virtual ContentPresenter GetResult(DataGridRowCollection rows, DataGridColumn column, bool recursive) {
            ContentPresenter presenter = new ContentPresenter();
            object computedValue = Compute(rows, column, recursive);
            // An explicit ResultTemplate wins; otherwise a template is built from ResultFormat on
            // each call, and its "{0}" binds to the Content set below. For "Sum: {0}" the cell
            // reads "Sum: " followed by the value.
            presenter.ContentTemplate = ResultTemplate ?? GetDataTemplateFromString(ResultFormat);
            presenter.Content = computedValue;
            return presenter;
        }

        ///<summary>
        /// Returns string representation of restul of calcthlations of aggregate function
        ///</summary>
        ///<param name="rows">Target rows</param>
        ///<param name="column">Target column</param>
        ///<returns>String representation of result of calculation</returns>
        public virtual string GetResultText(DataGridRowCollection rows, DataGridColumn column, bool recursive) {
            // Any exception, from Compute or from string.Format with a format such as "{1}" that
            // refers past the single argument, yields an empty string so text extraction does not
            // fail.
            try {
                var result = Compute(rows, column, recursive);
                return string.Format(ResultFormat, result);
            }
            catch {
                return "";
            }
        }

        /// <summary>
        /// Builds a DataTemplate whose TextBlock holds one Run per literal segment and one Run
        /// bound to the data context for each "{0}". "Sum: {0}" becomes &lt;Run Text="Sum:
        /// "/&gt;&lt;Run Text="{Binding}"/&gt;.
        /// </summary>
        public static DataTemplate GetDataTemplateFromString(string stringFormat) {
            // look for escaped braces here
            var checkString = stringFormat.Replace("{{", "__").ReplaceFromRight("}}", "__");

            int index = 0;
            string xaml = "";
            // find the positions of all arg indicators in the specified format
            int pos;
            // Each pass emits the literal text before the next "{0}" and then a binding Run; the
            // pass that finds none (pos == -1) emits the remaining tail and ends the loop. Only
            // the exact token "{0}" is matched, so items like "{0:N2}" stay literal text.
            do {
                // look for the next specification      
                pos = checkString.IndexOf("{0}", index);
                string literal = "";

                if (pos >= 0) {
                    // extract the "literal" portion of the template string
                    literal = stringFormat.Substring(index, pos - index);
                    // Skips the three characters of "{0}" so the next search starts after it; for
                    // "Sum: {0}" index becomes 8 and the final tail is empty.
                    index = pos + 3;
                }
                else {
                    literal = stringFormat.Substring(index);
                }

                if (literal.Length > 0) {
                    // unescape any escaped braces and add the literal to the result
                    literal = literal.Replace("{{", "{").Replace("}}", "}");
                    // XText.ToString escapes &, < and > for XML, and double quotes are escaped by
                    // hand because the text goes inside a double-quoted attribute.
                    string escaped = new System.Xml.Linq.XText(literal).ToString().Replace("\"", "&quot;");
                    // XAML reads an attribute value starting with "{" as a markup extension; the
                    // "{}" prefix is the XAML escape that keeps the rest literal.
                    if (literal.StartsWith("{", StringComparison.Ordinal)) {
                        escaped = "{}" + escaped;
                    }
                    xaml += String.Format("<Run Text=\"{0}\"/>", escaped);
                }

                if (pos >= 0) {
                    xaml += "<Run Text=\"{Binding}\"/>";
                }
            }
            while (pos >= 0);

            // The parsed result is cast with as, so anything that is not a DataTemplate comes back
            // as null.
            return XamlReader.Parse("<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">" +
            "<TextBlock>" +
            xaml +
            "</TextBlock>"
            + "</DataTemplate>") as DataTemplate;
        }
    }

    /// <summary>
    /// For aggregates whose result has the column's own type or is numeric, the value is first
    /// passed through the column's converter, format and culture, so the summary matches how the
    /// column displays its cells.
    /// </summary>
    public abstract class DataGridAggregateWithFormat : DataGridAggregate {
        public override ContentPresenter GetResult(DataGridRowCollection rows, DataGridColumn column, bool recursive) {
            ContentPresenter presenter = new ContentPresenter();
            object computedValue = Compute(rows, column, recursive);
            // The converter is the bound column's binding converter when it has one, else a new
            // DataGridNumericConverter. The format is the bound column's Format, else null. The
            // culture is the binding's ConverterCulture, else the current culture. The converter's
            // output for target type string becomes Content, so a ResultFormat like "Total {0}"
            // wraps already formatted text.
            IValueConverter converter = column is DataGridBoundColumn && (column as DataGridBoundColumn).Binding.Converter != null ? (column as DataGridBoundColumn).Binding.Converter : new DataGridNumericConverter();
            string format = column is DataGridBoundColumn ? (column as DataGridBoundColumn).Format : null;
            CultureInfo culture = column is DataGridBoundColumn && (column as DataGridBoundColumn).Binding.ConverterCulture != null ? (column as DataGridBoundColumn).Binding.ConverterCulture : CultureInfo.CurrentCulture;
            presenter.ContentTemplate = ResultTemplate ?? DataGridAggregate.GetDataTemplateFromString(ResultFormat);
            presenter.Content = converter.Convert(computedValue, typeof(string), format, culture);
            return presenter;
        }
    }

    /// <summary>
    /// Aggregate function that performs sum of a column
    /// </summary>
    public class DataGridAggregateSum : DataGridAggregateWithFormat {
        public override object Compute(DataGridRowCollection rows, DataGridColumn column, bool recursive) {
            double result = 0;
            foreach (var r in rows.AsEnumerable(row => row.Type == DataGridRowType.Item, groupRow => recursive)) {
                try {
                    var res = Convert.ToDouble(column.GetCellValue(r));
                    if (!Double.IsNaN(res) && !Double.IsInfinity(res)) {
                        result += res;
                    }
                }
                catch (Exception) { }
            }
            return result;
        }
    }

    /// <summary>
    /// Aggregate function that performs average of a collumn
    /// </summary>
    public class DataGridAggregateAvg : DataGridAggregateWithFormat {
        public override object Compute(DataGridRowCollection rows, DataGridColumn column, bool recursive) {
            double result = 0;
            double count = 0;
            foreach (var r in rows.AsEnumerable(row => row.Type == DataGridRowType.Item, groupRow => recursive)) {
                try {
                    // Only accepted values add to count. For 2, "x" and 4 the result is 6 / 2 = 3.
                    var res = Convert.ToDouble(column.GetCellValue(r));
                    if (!Double.IsNaN(res) && !Double.IsInfinity(res)) {
                        result += res;
                        count++;
                    }
                }
                catch (Exception) { }
            }
            // With no accepted values the result is NaN instead of a division by zero.
            return count > 0 ? result / count : Double.NaN;
        }
    }

    /// <summary>
    /// Aggregate function that counts cell amount
    /// </summary>
    public class DataGridAggregateCount : DataGridAggregate {
        public override object Compute(DataGridRowCollection rows, DataGridColumn column, bool recursive) {
            // Counts item rows whatever their cells hold, so null or empty cells are counted too;
            // the column is not read.
            return rows.AsEnumerable(row => row.Type == DataGridRowType.Item, groupRow => recursive).Count();
        }
    }

    /// <summary>
    /// Aggregate function that counts distinct values of a column
    /// </summary>
    public class DataGridAggregateDistinct : DataGridAggregate {
        public override object Compute(DataGridRowCollection rows, DataGridColumn column, bool recursive) {
            List<object> values = new List<object>();
            foreach (var r in rows.AsEnumerable(row => row.Type == DataGridRowType.Item, groupRow => recursive)) {
                try {
                    var value = column.GetCellValue(r);
                    // Only IComparable values are counted, so null is not. Duplicates are found by
                    // a linear scan with CompareTo == 0, so the cost grows with rows times
                    // distinct values. For 1, 1, 2, null the result is 2. If CompareTo throws
                    // between different types, the catch drops that row's value.
                    if (value is IComparable) {
                        bool found = false;
                        foreach (var v in values) {
                            if (((IComparable)value).CompareTo(v) == 0) {
                                found = true;
                                break;
                            }
                        }
                        if (!found) {
                            values.Add(value);
                        }
                    }
                }
                catch (Exception) { }
            }
            return values.Count;
        }
    }

    /// <summary>
    /// Aggregate function that calculates minimum value of a column
    /// </summary>
    public class DataGridAggregateMin : DataGridAggregateWithFormat {
        public override object Compute(DataGridRowCollection rows, DataGridColumn column, bool recursive) {
            object result = null;
            // The first IComparable value becomes the candidate, and a later one replaces it only
            // when it compares smaller. No comparable values give null. A value whose CompareTo
            // throws against the candidate, such as a string against an int, is skipped.
            foreach (var r in rows.AsEnumerable(row => row.Type == DataGridRowType.Item, groupRow => recursive)) {
                try {
                    var res = column.GetCellValue(r);
                    if (res is IComparable) {
                        if (result == null || ((IComparable)res).CompareTo(result) < 0) {
                            result = res;
                        }
                    }
                }
                catch (Exception) { }
            }
            return result;
        }
    }

    /// <summary>
    /// Aggregate function that calculates maximum value of a column
    /// </summary>
    public class DataGridAggregateMax : DataGridAggregateWithFormat {
        public override object Compute(DataGridRowCollection rows, DataGridColumn column, bool recursive) {
            object result = null;
            // The mirror of the minimum: a later IComparable value replaces the candidate only
            // when it compares larger, and no comparable values give null.
            foreach (var r in rows.AsEnumerable(row => row.Type == DataGridRowType.Item, groupRow => recursive)) {
                try {
                    var res = column.GetCellValue(r);
                    if (res is IComparable) {
                        if (result == null || ((IComparable)res).CompareTo(result) > 0) {
                            result = res;
                        }
                    }
                }
                catch (Exception) { }
            }
            return result;
        }
    }

    internal static class StringExtension {
        /// <summary>
        /// Reverses value, replaces, then reverses back, so matches are paired from the right end:
        /// "}}}" becomes "}__", not "__}". Only value is reversed, not oldValue, so this acts as a
        /// right-to-left replace only for a palindromic oldValue such as "}}".
        /// </summary>
        public static string ReplaceFromRight(this string value, string oldValue, string newValue) {
            return new string(
                    new string(value.ToArray().Reverse().ToArray()).Replace(oldValue, newValue)
                .ToArray().Reverse().ToArray());
        }

    }

    /// <summary>
    /// Being observable, adding or removing aggregates raises CollectionChanged, which the
    /// AggregateFunctions callback turns into a column refresh.
    /// </summary>
    public class DataGridAggregatesCollection : ObservableCollection<DataGridAggregate> { }

    /// <summary>
    /// Grouped row, draws sumamries instead of cells
    /// </summary>
    public class DataGridGroupWithSummaryRow : DataGridGroupRow {
        /// <summary>
        /// Ensures the row and edit handlers are attached once, even though BindRowPresenter can
        /// run again for recycled presenters. It is reset on unload so the next bind attaches them
        /// again.
        /// </summary>
        private bool _isListening;

        public DataGridGroupWithSummaryRow() : base() { }

        protected internal override void OnLoaded() {
            base.OnLoaded();
            // Uses the read-only cell style loaded by DataGridSummaryRow's static constructor; it
            // is null if that resource failed to load.
            base.CellStyle = DataGridSummaryRow.CELL_STYLE;
        }

        protected internal override void OnUnloaded() {
            FinalizeListeners();
        }

        private void InitializeListeners() {
            if (!_isListening) {
                _isListening = true;
                Rows.CollectionChanged += OnRowsChanged;
                DataGrid.CommittedRowEdit += DataGrid_CommittedRowEdit;
            }
        }

        private void FinalizeListeners() {
            if (_isListening) {
                Rows.CollectionChanged -= OnRowsChanged;
                DataGrid.CommittedRowEdit -= DataGrid_CommittedRowEdit;
                _isListening = false;
            }
        }

        /// <summary>
        /// Honors GroupRowHeight only when it is set locally on the grid. ReadLocalValue ignores
        /// styled or default values, which yield Auto.
        /// </summary>
        protected override DataGridLength DefaultHeight {
            get {
                if (DataGrid != null) {
                    var value = DataGrid.ReadLocalValue(C1DataGrid.GroupRowHeightProperty);
                    if (value == DependencyProperty.UnsetValue) {
                        return DataGridLength.Auto;
                    }
                    return (DataGridLength)value;
                }
                return DataGridLength.Auto;
            }
        }

        void DataGrid_CommittedRowEdit(object sender, DataGridRowEventArgs e) {
            // Any committed edit anywhere in the grid refreshes this row, because the edited value
            // may belong to this group.
            Refresh(true, true, true);
        }

        void OnRowsChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // Adding, removing or moving rows in this group changes its aggregates, so the row is
            // refreshed.
            Refresh(true, true, true);
        }

        protected internal override object GetRowPresenterRecyclingKey() {
            // Keying on the presenter type means presenters are reused only among rows that create
            // this same presenter type.
            return typeof(DataGridGroupWithSummaryRowPresenter);
        }

        protected internal override DataGridRowPresenter CreateRowPresenter() {
            return new DataGridGroupWithSummaryRowPresenter();
        }

        protected internal override void BindRowPresenter(DataGridRowPresenter presenter) {
            base.BindRowPresenter(presenter);
            // Listeners are attached when a presenter is bound rather than on load, and are
            // removed in OnUnloaded.
            InitializeListeners();
        }

        /// <summary>
        /// A summary cell exists only for bound columns with at least one aggregate. GetFreeSpace
        /// relies on the other columns having no cell presenter to measure the leading empty
        /// columns.
        /// </summary>
        protected internal override bool HasCellPresenter(DataGridColumn column) {
            var aggregates = DataGridAggregate.GetAggregateFunctions(column);
            if (aggregates != null && aggregates.Count > 0 && column is DataGridBoundColumn) {
                return true;
            }
            return false;
        }

        protected internal override object GetCellContentRecyclingKey(DataGridColumn column) {
            // Every summary cell is a StackPanel holding one presenter per aggregate, so a shared
            // key lets panels be reused across columns.
            return typeof(StackPanel);
        }

        protected internal override FrameworkElement CreateCellContent(DataGridColumn column) {
            return new StackPanel();
        }

        protected internal override void BindCellContent(FrameworkElement cellContent, DataGridColumn column) {
            StackPanel stackPanel = (StackPanel)cellContent;
            stackPanel.VerticalAlignment = column.VerticalAlignment;
            SetComputedValue(column, stackPanel);
        }

        private void SetComputedValue(DataGridColumn column, StackPanel stackPanel) {
            DataGridAggregatesCollection aggregates = DataGridAggregate.GetAggregateFunctions(column);
            DataGridBoundColumn boundColumn = column as DataGridBoundColumn;
            // A recycled panel may still hold another column's presenters, so it is cleared first.
            // boundColumn is non-null here because HasCellPresenter admits only bound columns.
            stackPanel.Children.Clear();
            foreach (var aggregateFunction in aggregates) {
                // Aggregates run over this group's Rows, including nested groups.
                ContentPresenter presenter = aggregateFunction.GetResult(Rows, boundColumn, true);
                presenter.HorizontalAlignment = column.HorizontalAlignment;
                stackPanel.Children.Add(presenter);
            }
        }

        /// <summary>
        /// Joins each aggregate's text with a carriage return, so Sum and Avg give "7.5\r3". The
        /// separator is added only after non-empty text: results "" and "3" give "3".
        /// </summary>
        protected internal override String GetCellText(DataGridColumn column) {
            string result = "";
            if (this.HasCellPresenter(column)) {
                var aggregates = DataGridAggregate.GetAggregateFunctions(column);
                foreach (var aggregate in aggregates) {
                    var value = aggregate.GetResultText(Rows, column, true);
                    if (!String.IsNullOrEmpty(result)) {
                        result += "\r";
                    }
                    result += value;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Presenter for summary group rows. It exposes LeadingMargin, a dependency property recomputed
    /// after every grid layout pass and available for binding in its default style, keyed by this
    /// type.
    /// </summary>
    public class DataGridGroupWithSummaryRowPresenter : DataGridGroupRowPresenter {
        public static readonly DependencyProperty LeadingMarginProperty =
             DependencyProperty.Register("LeadingMargin", typeof(Thickness), typeof(DataGridGroupWithSummaryRowPresenter), new PropertyMetadata(default(Thickness)));

        public DataGridGroupWithSummaryRowPresenter() {
            DefaultStyleKey = typeof(DataGridGroupWithSummaryRowPresenter);
        }

        public Thickness LeadingMargin {
            get { return (Thickness)GetValue(LeadingMarginProperty); }
            set { SetValue(LeadingMarginProperty, value); }
        }

        protected internal override void Load() {
            base.Load();
            // The LayoutUpdated subscription lasts from Load to Unload, so scrolling and column
            // resizing update the margin.
            DataGrid.LayoutUpdated += DataGrid_LayoutUpdated;
        }

        protected internal override void Unload() {
            DataGrid.LayoutUpdated -= DataGrid_LayoutUpdated;
            base.Unload();
        }

        void DataGrid_LayoutUpdated(object sender, EventArgs e) {
            UpdateLeadingMargin();
        }

        private void UpdateLeadingMargin() {
            // Left is the indentation, Level × IndentWidth. Right is viewport width minus leading
            // column width minus free space: with a viewport of 600, a leading width of 40 and
            // free space of 110, it is 450, leaving 150 on the left side.
            LeadingMargin = new Thickness(Row.Level * DataGrid.IndentWidth, 0, DataGrid.Viewport.Size.Width - GetRenderLeadingColumnWidth() - GetFreeSpace(), 0);
        }

        private double GetFreeSpace() {
            // Walks visible columns in display order until one has a summary cell, adding up the
            // width of the empty ones. The first column counts only its visible part. If it sits
            // at offset 100 with width 80 and the view is scrolled by 120, it adds 60; a following
            // 50-wide column without aggregates brings the total to 110.
            if (DataGrid.Viewport.FirstVisibleColumn >= 0 && DataGrid.Viewport.LastVisibleColumn >= 0) {
                // calculate free space in row between visible columns except first visible column with render
                double result = 0;
                for (int i = DataGrid.Viewport.FirstVisibleColumn; i <= DataGrid.Viewport.LastVisibleColumn; i++) {
                    // Columns are looked up by DisplayIndex because viewport indices follow
                    // display order, not collection order.
                    DataGridColumn column = DataGrid.Columns.First(c => c.DisplayIndex == i);
                    if (Row.HasCellPresenter(column)) break;
                    if (i == DataGrid.Viewport.FirstVisibleColumn) {
                        result = column.HorizontalOffset + column.ActualWidth - DataGrid.Viewport.HorizontalOffset;
                    } else {
                        result += column.ActualWidth;
                    }
                }
                return result;
            }
            return 0;
        }

        private double GetRenderLeadingColumnWidth() {
            // Without grouping there is no leading column, so nothing is reserved.
            if (DataGrid.GroupedColumns.Length == 0) {
                return 0;
            }
            DataGridLength desiredWidth = DataGrid.LeadingColumnWidth;
            if (desiredWidth.IsAbsolute) {
                return DataGrid.LeadingColumnWidth.Value;
            }
            // A non-absolute leading width is taken as one indent per grouped column: 2 grouped
            // columns with IndentWidth 20 give 40.
            return DataGrid.GroupedColumns.Length * DataGrid.IndentWidth;
        }
    }

    /// <summary>
    /// Standalone row that summarizes every row of the collection it belongs to (ParentCollection).
    /// It is not editable and shows a cell only for columns with aggregates.
    /// </summary>
    public class DataGridSummaryRow : DataGridRow {
        internal static Style CELL_STYLE;
        internal static Style ROW_STYLE;
        /// <summary>
        /// Loads both styles once from generic.xaml. Any failure is swallowed and leaves them null,
        /// so rows then keep the grid's default styles.
        /// </summary>
        static DataGridSummaryRow() {
            try {
                ResourceDictionary resource = new ResourceDictionary();
                resource.Source = new Uri("/FennoRa.DataGrid.Summaries;component/themes/generic.xaml", UriKind.Relative);
                CELL_STYLE = resource["ReadOnlyCell"] as Style;
                ROW_STYLE = resource["SummaryRow"] as Style;
            }
            catch { }
        }

        public DataGridSummaryRow()
            : base() {
        }

        protected internal override void OnLoaded() {
            base.OnLoaded();
            IsEditable = false;
            ShowVerticalFreezingSeparator = false;
            // Styles are applied only at run time and only when none is set, so styles the user
            // assigned are kept.
            if (!DesignerProperties.GetIsInDesignMode(this.DataGrid)) {
                if (this.CellStyle == null) {
                    this.CellStyle = CELL_STYLE;
                }
                if (this.RowStyle == null) {
                    this.RowStyle = ROW_STYLE;
                }
            }
            // These subscriptions are paired with the removals in OnUnloaded.
            ParentCollection.CollectionChanged += ParentCollection_CollectionChanged;
            this.DataGrid.CommittedRowEdit += DataGrid_CommittedRowEdit;
        }

        protected internal override void OnUnloaded() {
            ParentCollection.CollectionChanged -= ParentCollection_CollectionChanged;
            this.DataGrid.CommittedRowEdit -= DataGrid_CommittedRowEdit;
        }

        protected override DataGridLength DefaultHeight {
            get {
                return DataGridLength.Auto;
            }
        }


        /// <summary>
        /// Recycling key of DataGridSummaryRow presenters
        /// </summary>
        /// <returns>Key of type DataGridSummaryRow</returns>
        internal protected override object GetRowPresenterRecyclingKey() {
            return typeof(DataGridSummaryRow);
        }

        /// <summary>
        /// Overrides to return custom row presenter
        /// </summary>
        internal protected override DataGridRowPresenter CreateRowPresenter() {
            return new DataGridSelectableRowPresenter();
        }

        /// <summary>
        /// Unlike the group row, this does not require a bound column. For other columns
        /// DataGridAggregateWithFormat falls back to DataGridNumericConverter, a null format and
        /// the current culture.
        /// </summary>
        internal protected override bool HasCellPresenter(DataGridColumn column) {
            var aggregates = DataGridAggregate.GetAggregateFunctions(column);
            if (aggregates != null && aggregates.Count > 0) {
                return true;
            }
            return false;
        }

        internal protected override object GetCellContentRecyclingKey(DataGridColumn column) {
            return typeof(StackPanel);
        }

        internal protected override FrameworkElement CreateCellContent(DataGridColumn column) {
            return new StackPanel();
        }

        internal protected override void BindCellContent(FrameworkElement cellContent, DataGridColumn column) {
            StackPanel stackPanel = (StackPanel)cellContent;
            stackPanel.VerticalAlignment = column.VerticalAlignment;
            SetComputedValue(column, stackPanel);
        }

        internal protected override string GetCellText(DataGridColumn column) {
            string result = "";
            if (this.HasCellPresenter(column)) {
                var aggregates = DataGridAggregate.GetAggregateFunctions(column);
                foreach (var aggregate in aggregates) {
                    // Aggregates run over the whole ParentCollection with recursion, so rows
                    // inside groups are included.
                    var value = aggregate.GetResultText(this.ParentCollection, column, true);
                    if (!String.IsNullOrEmpty(result)) {
                        result += "\r";
                    }
                    result += value;
                }
            }
            return result;
        }

        private void DataGrid_CommittedRowEdit(object sender, DataGridRowEventArgs e) {
            Refresh(true, true, true);
        }

        private void ParentCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            Refresh(true, true, true);
        }

        private void SetComputedValue(DataGridColumn column, StackPanel stackPanel) {
            DataGridAggregatesCollection aggregates = DataGridAggregate.GetAggregateFunctions(column);
            // The panel may be recycled from another column, so old presenters are removed before
            // each aggregate adds its own.
            stackPanel.Children.Clear();
            foreach (var aggregateFunction in aggregates) {
                ContentPresenter presenter = aggregateFunction.GetResult(this.ParentCollection, column, true);
                presenter.HorizontalAlignment = column.HorizontalAlignment;
                stackPanel.Children.Add(presenter);
            }
        }
    }
}
