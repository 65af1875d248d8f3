/*
 * Provides a grid row whose cells are text boxes for typing a filter per column, with its own row
 * header and cell content. Typing schedules UpdateFilter through DelayHelper after Delay, and
 * Enter applies it at once; both paths end in ApplyFilter, which turns the text into a filter
 * state and hands it to the grid. In the other direction, a change of a column's FilterState
 * rewrites that column's box from the state. Text boxes are recycled between columns, so
 * BindCellContent and UnbindCellContent must attach and detach handlers and the column Tag in
 * pairs.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace FennoRa.DataGrid.Filters
{
    public class DataGridFilterRow : DataGridRow
    {
        #region Dependency properties
        public static readonly DependencyProperty CellPaddingProperty = DependencyProperty.Register(
            "CellPadding",
            typeof(Thickness),
            typeof(DataGridFilterRow),
            new PropertyMetadata(new Thickness(2)));

        /// <summary>
        /// Debounce for typing, 300 ms by default; with null, typing alone never filters and only
        /// Enter does.
        /// </summary>
        public static readonly DependencyProperty DelayProperty = DependencyProperty.Register(
            "Delay",
            typeof(TimeSpan?),
            typeof(DataGridFilterRow),
            new PropertyMetadata(TimeSpan.FromMilliseconds(300)));

        public Thickness CellPadding
        {
            get
            {
                return (Thickness)GetValue(CellPaddingProperty);
            }
            set
            {
                SetValue(CellPaddingProperty, value);
            }
        }
        public TimeSpan? Delay
        {
            get
            {
                return (TimeSpan?)GetValue(DelayProperty);
            }
            set
            {
                SetValue(DelayProperty, value);
            }
        }

        /// <summary>
        /// Attached to columns rather than to the row, defaulting to Undefined.
        /// </summary>
        public static readonly DependencyProperty FilterOperationProperty =
           DependencyProperty.RegisterAttached("FilterOperation",
                                               typeof(DataGridFilterOperation),
                                               typeof(DataGridFilterRow),
                                                new PropertyMetadata(DataGridFilterOperation.Undefined));

        public static DataGridFilterOperation GetFilterOperation(DataGridColumn column)
        {
            return (DataGridFilterOperation)column.GetValue(FilterOperationProperty);
        }

        public static void SetFilterOperation(DataGridColumn column, DataGridFilterOperation value)
        {
            column.SetValue(FilterOperationProperty, value);
        }

        #endregion Dependency properties
        protected override void OnLoaded()
        {
            base.OnLoaded();

            IsEditable = false;
       
        }

        #region Overrides

        protected override string GetCellText(DataGridColumn column)
        {
            return GetCellValue(column) as string;
        }

        /// <summary>
        /// The value is the text derived from the column's current filter state; GetCellText only
        /// casts it, so a non-string result becomes null.
        /// </summary>
        protected override object GetCellValue(DataGridColumn column)
        {
            return DataGridTextFilterHelper.GetTextFromState(column);
        }

        protected override object GetRowHeaderPresenterRecyclingKey()
        {
            return typeof(DataGridFilterRowHeaderPresenter);
        }

        protected override DataGridRowHeaderPresenter CreateRowHeaderPresenter()
        {
            return new DataGridFilterRowHeaderPresenter();
        }

        protected override object GetRowPresenterRecyclingKey()
        {
            return typeof(DataGridFilterRow);
        }

        /// <summary>
        /// Every column returns the same key, so a text box can be reused for any column; this is
        /// why BindCellContent resets Tag, text and enabled state each time.
        /// </summary>
        protected override object GetCellContentRecyclingKey(DataGridColumn column)
        {
            return typeof(C1TextBoxBase);
        }

        protected override FrameworkElement CreateCellContent(DataGridColumn column)
        {
            return CreateTextBoxFilter(column);
        }

        private C1TextBoxBase CreateTextBoxFilter(DataGridColumn column)
        {
            C1TextBoxBase filterTextBox = new C1TextBoxBase();

            // Colours are bound to the grid's row, border, selection and mouse-over brushes, so
            // the filter boxes follow later changes to them.
            filterTextBox.SetBinding(C1TextBoxBase.BackgroundProperty, column.DataGrid, dg => dg.RowBackground);
            filterTextBox.SetBinding(C1TextBoxBase.ForegroundProperty, column.DataGrid, dg => dg.RowForeground);
            filterTextBox.SetBinding(C1TextBoxBase.BorderBrushProperty, column.DataGrid, dg => dg.BorderBrush);
            filterTextBox.SetBinding(C1TextBoxBase.FocusBrushProperty, column.DataGrid, dg => dg.SelectedBackground);
            filterTextBox.SetBinding(C1TextBoxBase.MouseOverBrushProperty, column.DataGrid, dg => dg.MouseOverBrush);
            // Tab order follows the column's DisplayIndex, so tabbing moves through the filters in
            // displayed column order.
            filterTextBox.SetBinding(C1TextBoxBase.TabIndexProperty, column, col => col.DisplayIndex);
            filterTextBox.Watermark = Resources.FennoRa_DataGrid_Filters.FilterRow_Watermark;
            // Tag carries the column to UpdateFilter; BindCellContent sets it again whenever the
            // box is reused.
            filterTextBox.Tag = column;
            filterTextBox.BorderThickness = new Thickness();
            filterTextBox.CornerRadius = new CornerRadius();

            return filterTextBox;
        }

        protected override void BindCellContent(FrameworkElement cellContent, DataGridColumn column)
        {
            C1TextBoxBase filterTextBox = (C1TextBoxBase)cellContent;

            filterTextBox.Margin = CellPadding;
            filterTextBox.Tag = column;

            // Disable filtering for specify columns
            if (string.IsNullOrEmpty(column.ActualFilterMemberPath) || !column.CanUserFilter)
            {
                filterTextBox.IsEnabled = false;
                filterTextBox.Text = "Not available";
            }
            else
            {
                filterTextBox.Text = "";
                filterTextBox.IsEnabled = true;
            }

            // Handlers are added on every bind and removed in UnbindCellContent; the column's
            // PropertyChanged subscription is what brings filter changes made elsewhere into the
            // box.
            filterTextBox.KeyDown += OnKeyDown;
            filterTextBox.TextChanged += OnTextChanged;
            column.PropertyChanged += OnColumnPropertyChanged;

            // UpdateText runs last and, when the box is not focused, replaces the text set above
            // with the text from the column's filter state.
            UpdateText(column, filterTextBox);
        }

        protected override void UnbindCellContent(FrameworkElement cellContent, DataGridColumn column)
        {
            C1TextBoxBase filterTextBox = (C1TextBoxBase)cellContent;

            column.PropertyChanged -= OnColumnPropertyChanged;
            filterTextBox.TextChanged -= OnTextChanged;
            filterTextBox.KeyDown -= OnKeyDown;
            // With Tag cleared, a delayed UpdateFilter that fires after unbinding finds no column
            // and does nothing.
            filterTextBox.Tag = null;

            filterTextBox.Text = "";

            // Focus moves to the grid so it does not stay on a box that is about to serve another
            // column.
            if (filterTextBox.IsFocused)
                DataGrid.Focus();
        }
        #endregion Overrides

        #region Event Handlers

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                UpdateFilter(sender as C1TextBoxBase);
            }
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // All boxes of this row share one timer, because DelayHelper keys on this row's
            // UpdateFilter delegate; an edit in another box within the delay replaces the pending
            // box, so only the last box edited is filtered when the timer fires.
            if (Delay != null)
                DelayHelper.ExecuteDelayed(UpdateFilter, Delay.Value, sender as C1TextBoxBase);
        }
        private void OnColumnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only FilterState changes matter, and only while the row has a presenter; the
            // column's cell may not be loaded, hence the null checks.
            if (e.PropertyName == "FilterState" && Presenter!=null)
            {
                var column = sender as DataGridColumn;
                var cellPresenter = Presenter[column];
                if (cellPresenter != null)
                {
                    var filterTextBox = cellPresenter.Content as C1TextBoxBase;
                    if (filterTextBox != null)
                        UpdateText(column, filterTextBox);
                }
            }
        }
        #endregion Event Handlers

        #region Private methods

        /// <summary>
        /// A focused box is left alone so filter changes do not overwrite what the user is typing.
        /// TextChanged is detached while the text is set, otherwise this programmatic change would
        /// schedule UpdateFilter again.
        /// </summary>
        private void UpdateText(DataGridColumn column, C1TextBoxBase filterTextBox)
        {
            if (!filterTextBox.IsFocused)
            {
                filterTextBox.TextChanged -= OnTextChanged;
                filterTextBox.Text = DataGridTextFilterHelper.GetTextFromState(column);
                filterTextBox.TextChanged += OnTextChanged;
            }
        }

        private void UpdateFilter(C1TextBoxBase filterTextBox)
        {
            var column = filterTextBox.Tag as DataGridColumn;

            // Skips boxes whose Tag was cleared on unbind and disabled boxes showing Not
            // available.
            if (column != null && filterTextBox.IsEnabled)
                ApplyFilter(column, filterTextBox.Text);
        }

        private static void ApplyFilter(DataGridColumn column, string text)
        {
            DataGridFilterState filterState = DataGridTextFilterHelper.BuildFilterState(column, text);
            try
            {
                // Only FilterBy sits in the try block, and an exception it throws is caught and
                // discarded; one from BuildFilterState still propagates.
                column.DataGrid.FilterBy(column, filterState, true);

            }
            catch
            { }
        }
        #endregion Private methods
    }
}
