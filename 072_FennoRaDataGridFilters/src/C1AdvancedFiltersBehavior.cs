/*
 * Replaces the default column filters of a C1DataGrid with composite filter panels chosen by
 * column type, and keeps their value lists in step with the grid's data. Setting the attached
 * property subscribes the behavior to the grid's FilterLoading and FilterOpened events. At
 * FilterLoading, a DataGridContentFilter wrapping a DataGridFilterList is built, filled with
 * typed, text and multi-value filters, and handed back to the grid. At FilterOpened, the
 * distinct-value lists of that panel are recomputed from the current data source. Every filter
 * control has its brushes bound to the grid's theme properties, so a theme change on the grid
 * reaches the open filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Markup;
using System.Linq.Expressions;
using FennoRa.DateTimeEditors;

namespace FennoRa.DataGrid.Filters
{
    /// <summary>
    /// Provides a set of advanced filters for the <see cref="FennoRa.DataGrid.C1DataGrid"/> control.
    /// </summary>
    public class C1AdvancedFiltersBehavior : DependencyObject
    {
        /// <summary>
        /// Gets or sets the attached advanced filters behavior.
        /// </summary>
        public static readonly DependencyProperty AdvancedFiltersBehaviorProperty = DependencyProperty.RegisterAttached(
            "AdvancedFiltersBehavior", typeof(C1AdvancedFiltersBehavior), typeof(C1AdvancedFiltersBehavior), new PropertyMetadata(null, (d, a) =>
                {
                    // When the behavior on a grid is replaced or cleared, the old instance must
                    // first drop its event handlers, or it would keep building filters alongside
                    // the new one.
                    if (a.OldValue != null)
                    {
                        var oldBehavior = (C1AdvancedFiltersBehavior)a.OldValue;
                        // Unsubscribing uses the AssociatedObject set when this instance was
                        // attached, so it must run before that field changes.
                        oldBehavior.OnDetaching();
                        oldBehavior.AssociatedObject = d as C1DataGrid;
                    }
                    // A null new value only detaches, which leaves the grid with its default
                    // filters.
                    if (a.NewValue != null)
                    {
                        var newBehavior = (C1AdvancedFiltersBehavior)a.NewValue;
                        // AssociatedObject has to be set before OnAttached, because OnAttached
                        // dereferences it. If the property is set on anything other than a
                        // C1DataGrid, the cast yields null and attaching throws.
                        newBehavior.AssociatedObject = d as C1DataGrid;
                        newBehavior.OnAttached();
                    }
                }));

        /// <summary>
        /// Gets or sets the associated <see cref="C1DataGrid"/> provided to behavior.
        /// </summary>
        private C1DataGrid AssociatedObject
        {
            // Holds a single grid. One behavior instance therefore serves one grid at a time, and
            // attaching the same instance to a second grid would overwrite this reference.
            get;
            set;
        }

        /// <summary>
        /// Called when the behavior is attached.
        /// </summary>
        private void OnAttached()
        {
            // FilterLoading builds each column's filter panel, and FilterOpened refreshes its
            // value lists. Both handlers read AssociatedObject, so it must already be set.
            AssociatedObject.FilterLoading += AssociatedObject_FilterLoading;
            AssociatedObject.FilterOpened += AssociatedObject_FilterOpened;
        }

        /// <summary>
        /// Called when the behavior is detached.
        /// </summary>
        private void OnDetaching()
        {
            // Removes exactly the two handlers added in OnAttached, so the grid no longer holds a
            // reference to this behavior through its events.
            AssociatedObject.FilterLoading -= AssociatedObject_FilterLoading;
            AssociatedObject.FilterOpened -= AssociatedObject_FilterOpened;
        }

        /// <summary>
        /// Gets the attached advanced filters behavior.
        /// </summary>
        /// <param name="obj">A <see cref="C1DataGrid"/>.</param>
        /// <returns>The attached <see cref="C1AdvancedFiltersBehavior"/>.</returns>
        public static C1AdvancedFiltersBehavior GetAdvancedFiltersBehavior(C1DataGrid obj)
        {
            // Static accessor used by XAML for the attached property. It returns null when no
            // behavior is set.
            return (C1AdvancedFiltersBehavior)obj.GetValue(AdvancedFiltersBehaviorProperty);
        }

        /// <summary>
        /// Sets the attached advanced filters behavior.
        /// </summary>
        /// <param name="obj">The <see cref="C1DataGrid"/>.</param>
        /// <param name="value">The <see cref="C1AdvancedFiltersBehavior"/>.</param>
        public static void SetAdvancedFiltersBehavior(C1DataGrid obj, C1AdvancedFiltersBehavior value)
        {
            // Setting this on a grid raises the property-changed callback above, which performs
            // the detach and attach.
            obj.SetValue(AdvancedFiltersBehaviorProperty, value);
        }

        /// <summary>
        /// Handles the <see cref="C1DataGrid.FilterOpened"/> event of the <see cref="AssociatedObject"/>.
        /// Updates the <see cref="IDataGridFilter"/> opened in <see cref="AssociatedObject"/>.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="DataGridColumnValueEventArgs{IDataGridFilter}"/> that contains the column to which the filter was opened and the filter object.</param>
        private void AssociatedObject_FilterOpened(object sender, DataGridColumnValueEventArgs<IDataGridFilter> e)
        {
            // Combo box columns are skipped because their value filter is bound to the column's
            // own ItemsSource rather than computed from the rows, so there is nothing to refresh.
            if (!(e.Column is DataGridComboBoxColumn))
            {
                // Only panels built by FilterLoading have this shape: a content filter whose
                // Content is a DataGridFilterList. Any other filter falls through the casts and is
                // left unchanged.
                var container = e.Value as DataGridContentFilter;
                if (container != null)
                {
                    var list = container.Content as DataGridFilterList;
                    if (list != null)
                    {
                        // Looks at every filter in the panel, although each branch of
                        // FilterLoading adds at most one multi-value filter.
                        foreach (var item in list.Items)
                        {
                            var valueFilter = item as DataGridMultiValueFilter;
                            if (valueFilter != null)
                            {
                                // Gives a new lazy sequence of distinct values, so the list
                                // reflects rows that were added, removed or edited after the
                                // filter was first loaded.
                                valueFilter.ItemsSource = GetColumnValues(e.Column);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the <see cref="C1DataGrid.FilterLoading"/> event of the source.
        /// Constructs a better suited <see cref="IDataGridFilter"/> object for source column and assigns it to
        /// <see cref="DataGridColumnEditableValueEventArgs{IDataGridFilter}.EditableValue"/> property.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="DataGridColumnEditableValueEventArgs{IDataGridFilter}"/> that contains the column of which the filter is loaded and the filter object.</param>
        private void AssociatedObject_FilterLoading(object sender, DataGridColumnEditableValueEventArgs<IDataGridFilter> e)
        {
            // The branches are tested in order, and the first matching column type wins. A column
            // type not listed here leaves e.Value untouched, and the grid keeps its default filter
            // for it.
            if (e.Column is DataGridNumericColumn)
            {
                var column = e.Column as DataGridNumericColumn;

                DataGridFilterList filtersContainer;
                DataGridContentFilter filter;
                // Creates the outer filter that is returned and the inner list that receives the
                // individual filters. Both are already bound to the grid's brushes.
                CreateContainer(out filtersContainer, out filter);

                var numericFilter = new DataGridMultiLineNumericFilter();
                // Copies the column's effective number format, so values are shown and entered in
                // that format.
                numericFilter.Format = column.GetActualFormat();
                // Each brush of the filter follows the matching grid property, so a later change
                // to the grid's theme also reaches the filter.
                numericFilter.SetBinding(DataGridMultiLineNumericFilter.BackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderBackground);
                numericFilter.SetBinding(DataGridMultiLineNumericFilter.ForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderForeground);
                numericFilter.SetBinding(DataGridMultiLineNumericFilter.BorderBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.BorderBrush);
                numericFilter.SetBinding(DataGridMultiLineNumericFilter.MouseOverBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.MouseOverBrush);
                numericFilter.SetBinding(DataGridMultiLineNumericFilter.PressedBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.PressedBrush);
                numericFilter.SetBinding(DataGridMultiLineNumericFilter.SelectedBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
                // The focus brush uses the grid's SelectedBackground, as it does in every other
                // filter built here.
                numericFilter.SetBinding(DataGridMultiLineNumericFilter.FocusBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
                numericFilter.SetBinding(DataGridMultiLineNumericFilter.InputBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.RowBackground);
                numericFilter.SetBinding(DataGridMultiLineNumericFilter.InputForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.RowForeground);
                // A plain text filter is offered alongside the numeric filter.
                var textFilter = new DataGridTextFilter();
                textFilter.SetBinding(DataGridTextFilter.BackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderBackground);
                textFilter.SetBinding(DataGridTextFilter.ForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderForeground);
                textFilter.SetBinding(DataGridTextFilter.BorderBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.BorderBrush);
                textFilter.SetBinding(DataGridTextFilter.MouseOverBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.MouseOverBrush);
                textFilter.SetBinding(DataGridTextFilter.PressedBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.PressedBrush);
                textFilter.SetBinding(DataGridTextFilter.SelectedBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
                textFilter.SetBinding(DataGridTextFilter.FocusBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
                textFilter.SetBinding(DataGridTextFilter.InputBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.RowBackground);
                textFilter.SetBinding(DataGridTextFilter.InputForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.RowForeground);

                var valueFilter = new DataGridMultiValueFilter();
                // Virtualization keeps the list cheap when a column has many distinct values.
                valueFilter.SetIsVirtualizing(true);
                // The items come from GetColumnValues as pairs. Key is the formatted display text
                // and Value is the raw cell value, which is used for matching.
                valueFilter.DisplayMemberPath = "Key";
                valueFilter.ValueMemberPath = "Value";
                // The value list is filled once here and filled again each time the filter opens.
                valueFilter.ItemsSource = GetColumnValues(column);
                // Binds the same grid brushes as the lambda form above, written here with string
                // property paths and the grid as the explicit source.
                valueFilter.SetBinding(DataGridMultiValueFilter.BackgroundProperty, new Binding("HeaderBackground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.ForegroundProperty, new Binding("HeaderForeground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.BorderBrushProperty, new Binding("BorderBrush") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.MouseOverBrushProperty, new Binding("MouseOverBrush") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.PressedBrushProperty, new Binding("PressedBrush") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.FocusBrushProperty, new Binding("SelectedBackground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.InputBackgroundProperty, new Binding("RowBackground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.InputForegroundProperty, new Binding("RowForeground") { Source = AssociatedObject });

                // The panel holds the numeric, text and value filters, in that order.
                filtersContainer.Items = new List<IDataGridFilterUnity>()
                {
                    numericFilter,
                    textFilter,
                    valueFilter
                };

                // Assigning e.Value replaces the filter the grid would otherwise use for this
                // column.
                e.Value = filter;
            }
            else if (e.Column is DataGridComboBoxColumn)
            {
                var column = e.Column as DataGridComboBoxColumn;

                DataGridFilterList filtersContainer;
                DataGridContentFilter filter;
                CreateContainer(out filtersContainer, out filter);

                // For combo box columns the value list shows the column's own choices, not values
                // collected from the rows.
                var valueFilter = new DataGridMultiValueFilter();
                valueFilter.SetIsVirtualizing(true);
                // The display path, value path and items are bound to the column. If the column's
                // lookup list or its paths change, the value filter follows them.
                valueFilter.SetBinding(DataGridMultiValueFilter.DisplayMemberPathProperty, new Binding("DisplayMemberPath") { Source = e.Column });
                valueFilter.SetBinding(DataGridMultiValueFilter.ValueMemberPathProperty, new Binding("SelectedValuePath") { Source = e.Column });
                valueFilter.SetBinding(DataGridMultiValueFilter.ItemsSourceProperty, new Binding("ItemsSource") { Source = e.Column });
                valueFilter.SetBinding(DataGridMultiValueFilter.BackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderBackground);
                valueFilter.SetBinding(DataGridMultiValueFilter.ForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderForeground);
                valueFilter.SetBinding(DataGridMultiValueFilter.BorderBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.BorderBrush);
                valueFilter.SetBinding(DataGridMultiValueFilter.MouseOverBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.MouseOverBrush);
                valueFilter.SetBinding(DataGridMultiValueFilter.PressedBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.PressedBrush);
                valueFilter.SetBinding(DataGridMultiValueFilter.FocusBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
                valueFilter.SetBinding(DataGridMultiValueFilter.InputBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.RowBackground);
                valueFilter.SetBinding(DataGridMultiValueFilter.InputForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.RowForeground);

                var comboFilter = new DataGridComboBoxTextFilter();
                // The text filter gets the same lookup source and paths. It can then presumably
                // match typed text against display names instead of stored keys, though its code
                // is not shown here.
                comboFilter.SetBinding(DataGridComboBoxTextFilter.ItemsSourceProperty, column, dg => dg.ItemsSource);
                comboFilter.SetBinding(DataGridComboBoxTextFilter.DisplayMemberPathProperty, column, dg => dg.DisplayMemberPath);
                comboFilter.SetBinding(DataGridComboBoxTextFilter.ValueMemberPathProperty, column, dg => dg.SelectedValuePath);
                comboFilter.SetBinding(DataGridComboBoxTextFilter.BackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderBackground);
                comboFilter.SetBinding(DataGridComboBoxTextFilter.ForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderForeground);
                comboFilter.SetBinding(DataGridComboBoxTextFilter.BorderBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.BorderBrush);
                comboFilter.SetBinding(DataGridComboBoxTextFilter.MouseOverBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.MouseOverBrush);
                comboFilter.SetBinding(DataGridComboBoxTextFilter.PressedBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.PressedBrush);
                comboFilter.SetBinding(DataGridComboBoxTextFilter.SelectedBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
                comboFilter.SetBinding(DataGridComboBoxTextFilter.FocusBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
                comboFilter.SetBinding(DataGridComboBoxTextFilter.InputBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.RowBackground);
                comboFilter.SetBinding(DataGridComboBoxTextFilter.InputForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.RowForeground);

                // Combo box columns get no separate plain text filter. They get only the
                // lookup-aware text filter and the value list.
                filtersContainer.Items = new List<IDataGridFilterUnity>()
                {
                    comboFilter,
                    valueFilter
                };

                e.Value = filter;
            }
            else if (e.Column is DataGridTextColumn)
            {
                // Text columns get a multi-line text filter plus a value list, and no separate
                // single-line text filter.
                DataGridFilterList filtersContainer;
                DataGridContentFilter filter;
                CreateContainer(out filtersContainer, out filter);

                var multilineFilter = new DataGridMultiLineTextFilter();
                multilineFilter.SetBinding(DataGridMultiLineTextFilter.BackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderBackground);
                multilineFilter.SetBinding(DataGridMultiLineTextFilter.ForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderForeground);
                multilineFilter.SetBinding(DataGridMultiLineTextFilter.BorderBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.BorderBrush);
                multilineFilter.SetBinding(DataGridMultiLineTextFilter.MouseOverBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.MouseOverBrush);
                multilineFilter.SetBinding(DataGridMultiLineTextFilter.PressedBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.PressedBrush);
                multilineFilter.SetBinding(DataGridMultiLineTextFilter.SelectedBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
                multilineFilter.SetBinding(DataGridMultiLineTextFilter.FocusBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
                multilineFilter.SetBinding(DataGridMultiLineTextFilter.InputBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.RowBackground);
                multilineFilter.SetBinding(DataGridMultiLineTextFilter.InputForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.RowForeground);
                var valueFilter = new DataGridMultiValueFilter();

                var column = e.Column as DataGridTextColumn;
                valueFilter.SetIsVirtualizing(true);
                valueFilter.DisplayMemberPath = "Key";
                valueFilter.ValueMemberPath = "Value";
                // Reads the column's values through its own converter, format and culture, because
                // a text column takes the bound-column path in GetColumnValues.
                valueFilter.ItemsSource = GetColumnValues(column);
                valueFilter.SetBinding(DataGridMultiValueFilter.BackgroundProperty, new Binding("HeaderBackground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.ForegroundProperty, new Binding("HeaderForeground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.BorderBrushProperty, new Binding("BorderBrush") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.MouseOverBrushProperty, new Binding("MouseOverBrush") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.PressedBrushProperty, new Binding("PressedBrush") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.FocusBrushProperty, new Binding("SelectedBackground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.InputBackgroundProperty, new Binding("RowBackground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.InputForegroundProperty, new Binding("RowForeground") { Source = AssociatedObject });

                filtersContainer.Items = new List<IDataGridFilterUnity>()
                {
                    multilineFilter,
                    valueFilter
                };

                e.Value = filter;
            }
            else if (e.Column is DataGridDateTimeColumn)
            {
                // Date-time columns get a date filter, a text filter and a value list.
                DataGridFilterList filtersContainer;
                DataGridContentFilter filter;
                CreateContainer(out filtersContainer, out filter);

                var column = e.Column as DataGridDateTimeColumn;
                var dateFilter = new DataGridMultiLineDateTimeFilter();
                // Only C1DatePickerFormat.Long maps to the long format. Every other value falls
                // back to the short format.
                dateFilter.DateFormat = column.DateFormat == C1DatePickerFormat.Long ? DatePickerFormat.Long : DatePickerFormat.Short;
                // The time format and first day of the week are copied once, at load time. Later
                // changes to these column properties do not reach an already-built filter.
                dateFilter.TimeFormat = column.TimeFormat;
                dateFilter.FirstDayOfWeek = column.FirstDayOfWeek;
                dateFilter.SetBinding(DataGridMultiLineDateTimeFilter.BackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderBackground);
                dateFilter.SetBinding(DataGridMultiLineDateTimeFilter.ForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderForeground);
                dateFilter.SetBinding(DataGridMultiLineDateTimeFilter.BorderBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.BorderBrush);
                dateFilter.SetBinding(DataGridMultiLineDateTimeFilter.MouseOverBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.MouseOverBrush);
                dateFilter.SetBinding(DataGridMultiLineDateTimeFilter.PressedBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.PressedBrush);
                dateFilter.SetBinding(DataGridMultiLineDateTimeFilter.SelectedBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
                dateFilter.SetBinding(DataGridMultiLineDateTimeFilter.FocusBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
                dateFilter.SetBinding(DataGridMultiLineDateTimeFilter.InputBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.RowBackground);
                dateFilter.SetBinding(DataGridMultiLineDateTimeFilter.InputForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.RowForeground);
                // A Date-only filter is used only when the column filters on a member other than
                // its binding path and edits dates. Otherwise Time edit mode maps to Time and every
                // other mode maps to DateTime, so dates and times stored in the column can be entered.
                if (column.Binding != null && column.ActualFilterMemberPath != column.Binding.Path.Path && column.EditMode == DataGridDateTimeColumnEditMode.Date)
                {
                    dateFilter.EditMode = C1DateTimePickerEditMode.Date;
                }
                else
                {
                    // For example, a Time column gets a Time editor. A Date column whose filter
                    // path equals its binding path gets a DateTime editor, not Date.
                    dateFilter.EditMode = column.EditMode == DataGridDateTimeColumnEditMode.Time ? C1DateTimePickerEditMode.Time : C1DateTimePickerEditMode.DateTime;
                }

                var textFilter = new DataGridTextFilter();
                textFilter.SetBinding(DataGridTextFilter.BackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderBackground);
                textFilter.SetBinding(DataGridTextFilter.ForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderForeground);
                textFilter.SetBinding(DataGridTextFilter.BorderBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.BorderBrush);
                textFilter.SetBinding(DataGridTextFilter.MouseOverBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.MouseOverBrush);
                textFilter.SetBinding(DataGridTextFilter.PressedBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.PressedBrush);
                textFilter.SetBinding(DataGridTextFilter.SelectedBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
                textFilter.SetBinding(DataGridTextFilter.FocusBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
                textFilter.SetBinding(DataGridTextFilter.InputBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.RowBackground);
                textFilter.SetBinding(DataGridTextFilter.InputForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.RowForeground);

                // The value list is built the same way as for numeric and text columns.
                var valueFilter = new DataGridMultiValueFilter();
                valueFilter.SetIsVirtualizing(true);
                valueFilter.DisplayMemberPath = "Key";
                valueFilter.ValueMemberPath = "Value";
                valueFilter.ItemsSource = GetColumnValues(column);
                valueFilter.SetBinding(DataGridMultiValueFilter.BackgroundProperty, new Binding("HeaderBackground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.ForegroundProperty, new Binding("HeaderForeground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.BorderBrushProperty, new Binding("BorderBrush") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.MouseOverBrushProperty, new Binding("MouseOverBrush") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.PressedBrushProperty, new Binding("PressedBrush") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.FocusBrushProperty, new Binding("SelectedBackground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.InputBackgroundProperty, new Binding("RowBackground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.InputForegroundProperty, new Binding("RowForeground") { Source = AssociatedObject });

                // The panel holds the date, text and value filters, in that order.
                filtersContainer.Items = new List<IDataGridFilterUnity>()
                {
                    dateFilter,
                    textFilter,
                    valueFilter
                };

                e.Value = filter;
            }
            else if (e.Column is DataGridCheckBoxColumn)
            {
                // Check box columns get a check box filter, a text filter and a value list.
                DataGridFilterList filtersContainer;
                DataGridContentFilter filter;
                CreateContainer(out filtersContainer, out filter);

                var column = e.Column as DataGridCheckBoxColumn;

                var boolFilter = new DataGridCheckBoxFilter();
                // A column that allows null gets a three-state filter, so rows whose value is null
                // can also be selected.
                boolFilter.IsThreeState = column.AllowNull;
                // Only three brushes are bound on the check box filter. It gets no hover, pressed,
                // selected, focus or input brushes.
                boolFilter.SetBinding(DataGridCheckBoxFilter.BackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderBackground);
                boolFilter.SetBinding(DataGridCheckBoxFilter.ForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderForeground);
                boolFilter.SetBinding(DataGridCheckBoxFilter.BorderBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.BorderBrush);

                var textFilter = new DataGridTextFilter();
                textFilter.SetBinding(DataGridTextFilter.BackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderBackground);
                textFilter.SetBinding(DataGridTextFilter.ForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderForeground);
                textFilter.SetBinding(DataGridTextFilter.BorderBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.BorderBrush);
                textFilter.SetBinding(DataGridTextFilter.MouseOverBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.MouseOverBrush);
                textFilter.SetBinding(DataGridTextFilter.PressedBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.PressedBrush);
                textFilter.SetBinding(DataGridTextFilter.SelectedBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
                textFilter.SetBinding(DataGridTextFilter.FocusBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
                textFilter.SetBinding(DataGridTextFilter.InputBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.RowBackground);
                textFilter.SetBinding(DataGridTextFilter.InputForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.RowForeground);

                var valueFilter = new DataGridMultiValueFilter();
                valueFilter.SetIsVirtualizing(true);
                valueFilter.DisplayMemberPath = "Key";
                valueFilter.ValueMemberPath = "Value";
                // A bool column usually gives at most three distinct entries: false, true and null
                // where null is present. They are sorted by the default comparer.
                valueFilter.ItemsSource = GetColumnValues(column);
                valueFilter.SetBinding(DataGridMultiValueFilter.BackgroundProperty, new Binding("HeaderBackground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.ForegroundProperty, new Binding("HeaderForeground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.BorderBrushProperty, new Binding("BorderBrush") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.MouseOverBrushProperty, new Binding("MouseOverBrush") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.PressedBrushProperty, new Binding("PressedBrush") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.FocusBrushProperty, new Binding("SelectedBackground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.InputBackgroundProperty, new Binding("RowBackground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.InputForegroundProperty, new Binding("RowForeground") { Source = AssociatedObject });

                filtersContainer.Items = new List<IDataGridFilterUnity>()
                {
                    boolFilter,
                    textFilter,
                    valueFilter
                };

                e.Value = filter;
            }
            else if (e.Column is DataGridTemplateColumn)
            {
                // Template columns have no typed editor, so only a text filter and a value list
                // are offered.
                DataGridFilterList filtersContainer;
                DataGridContentFilter filter;
                CreateContainer(out filtersContainer, out filter);

                var textFilter = new DataGridTextFilter();
                textFilter.SetBinding(DataGridTextFilter.BackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderBackground);
                textFilter.SetBinding(DataGridTextFilter.ForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderForeground);
                textFilter.SetBinding(DataGridTextFilter.BorderBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.BorderBrush);
                textFilter.SetBinding(DataGridTextFilter.MouseOverBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.MouseOverBrush);
                textFilter.SetBinding(DataGridTextFilter.PressedBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.PressedBrush);
                textFilter.SetBinding(DataGridTextFilter.SelectedBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
                textFilter.SetBinding(DataGridTextFilter.FocusBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
                textFilter.SetBinding(DataGridTextFilter.InputBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.RowBackground);
                textFilter.SetBinding(DataGridTextFilter.InputForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.RowForeground);

                var valueFilter = new DataGridMultiValueFilter();

                var column = e.Column as DataGridTemplateColumn;
                valueFilter.SetIsVirtualizing(true);
                valueFilter.DisplayMemberPath = "Key";
                valueFilter.ValueMemberPath = "Value";
                // A template column is not a DataGridBoundColumn, so its values are formatted with
                // a new DataGridBoundConverter, no format and the grid's language culture.
                valueFilter.ItemsSource = GetColumnValues(column);
                valueFilter.SetBinding(DataGridMultiValueFilter.BackgroundProperty, new Binding("HeaderBackground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.ForegroundProperty, new Binding("HeaderForeground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.BorderBrushProperty, new Binding("BorderBrush") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.MouseOverBrushProperty, new Binding("MouseOverBrush") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.PressedBrushProperty, new Binding("PressedBrush") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.FocusBrushProperty, new Binding("SelectedBackground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.InputBackgroundProperty, new Binding("RowBackground") { Source = AssociatedObject });
                valueFilter.SetBinding(DataGridMultiValueFilter.InputForegroundProperty, new Binding("RowForeground") { Source = AssociatedObject });

                filtersContainer.Items = new List<IDataGridFilterUnity>()
                {
                    textFilter,
                    valueFilter
                };

                // As in the other branches, the panel replaces the grid's default filter for this
                // column.
                e.Value = filter;
            }
        }

        /// <summary>
        /// Gets the values of the property which the column is bound to.
        /// </summary>
        /// <param name="column">The column whose values are collected.</param>
        private IEnumerable<KeyValuePair<string, object>> GetColumnValues(DataGridColumn column)
        {
            // Bound columns supply their own converter, format and culture, so the display text
            // follows the column's settings.
            if (column is DataGridBoundColumn)
            {
                var boundColumn = (DataGridBoundColumn)column;
                return GetColumnValues(column.ActualFilterMemberPath, boundColumn.DefaultConverter, boundColumn.GetActualFormat(), boundColumn.GetActualCulture());
            }
            // Other columns fall back to a fresh converter, an empty format and the culture
            // derived from the grid's Language.
            return GetColumnValues(column.ActualFilterMemberPath, new DataGridBoundConverter(), string.Empty, GetEquivalentCulture(AssociatedObject.Language));
        }

        /// <summary>
        /// Gets the values of the property which the column is bound to.
        /// </summary>
        /// <param name="propertyPath">A string containing the column's path.</param>
        /// <param name="format">The format used to display each value.</param>
        /// <param name="converter">The converter that turns each value into its display text.</param>
        /// <param name="culture">The culture used for the conversion.</param>
        private IEnumerable<KeyValuePair<string, object>> GetColumnValues(string propertyPath, IValueConverter converter, string format, CultureInfo culture)
        {
            // Reads the unfiltered SourceCollection, not the filtered view. The value list
            // therefore shows every value in the data, including values hidden by filters already
            // applied.
            var DataSource = AssociatedObject.DataSourceView.SourceCollection;
            // The lambda reads the value at the filter member path from each item, and Distinct
            // removes duplicates using the default equality of those values.
            var distinctValues = DataSource.Cast<object>().Select(o => C1DataGridFilterHelper.GetPropertyValue<object>(o, propertyPath)).Distinct();
            // The query runs only when the result is enumerated, and again on each enumeration.
            // OrderBy uses the default comparer, so the values must be comparable with one
            // another, and a null sorts first.
            foreach (var value in distinctValues.OrderBy(o => o))
            {
                // Each pair holds the converted text and the raw value. If the converter does not
                // return a string, the Key is null.
                yield return new KeyValuePair<string, object>(converter.Convert(value, typeof(string), format, culture) as string, value);
            }
        }

        /// <summary>
        /// Creates a container of regular filters.
        /// </summary>
        /// <param name="filtersContainer">The list that holds the individual filters.</param>
        /// <param name="filter">The filter that hosts the list.</param>
        private void CreateContainer(out DataGridFilterList filtersContainer, out DataGridContentFilter filter)
        {
            // The list and the content filter get the same seven grid-brush bindings. The focus
            // brush again maps to SelectedBackground.
            filtersContainer = new DataGridFilterList();
            filtersContainer.SetBinding(DataGridFilterList.BackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderBackground);
            filtersContainer.SetBinding(DataGridFilterList.ForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderForeground);
            filtersContainer.SetBinding(DataGridFilterList.BorderBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.BorderBrush);
            filtersContainer.SetBinding(DataGridFilterList.SelectedBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
            filtersContainer.SetBinding(DataGridFilterList.MouseOverBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.MouseOverBrush);
            filtersContainer.SetBinding(DataGridFilterList.PressedBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.PressedBrush);
            filtersContainer.SetBinding(DataGridFilterList.FocusBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
            // The list becomes the Content of the outer filter. This is the shape FilterOpened
            // relies on when it looks for value filters.
            filter = new DataGridContentFilter { Content = filtersContainer };
            filter.SetBinding(DataGridContentFilter.BackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderBackground);
            filter.SetBinding(DataGridContentFilter.ForegroundProperty, AssociatedObject, (C1DataGrid dg) => dg.HeaderForeground);
            filter.SetBinding(DataGridContentFilter.BorderBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.BorderBrush);
            filter.SetBinding(DataGridContentFilter.SelectedBackgroundProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
            filter.SetBinding(DataGridContentFilter.MouseOverBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.MouseOverBrush);
            filter.SetBinding(DataGridContentFilter.PressedBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.PressedBrush);
            filter.SetBinding(DataGridContentFilter.FocusBrushProperty, AssociatedObject, (C1DataGrid dg) => dg.SelectedBackground);
        }

        /// <summary>
        /// Turns the grid's XmlLanguage into a CultureInfo for formatting. It falls back to the
        /// current culture when the language is null or its tag cannot be turned into a culture.
        /// </summary>
        internal static CultureInfo GetEquivalentCulture(XmlLanguage lang)
        {
            // This is the default returned when no language is set.
            CultureInfo culture = CultureInfo.CurrentCulture;

            if (lang != null)
            {
                // An IETF tag that the CultureInfo constructor rejects throws. The empty catch
                // keeps the current culture instead of failing the value list.
                try
                {
                    culture = new CultureInfo(lang.IetfLanguageTag);
                }
                catch
                {
                }
            }
            // Never returns null. The result is either the culture for the language tag or
            // CultureInfo.CurrentCulture.
            return culture;
        }
    }
}
