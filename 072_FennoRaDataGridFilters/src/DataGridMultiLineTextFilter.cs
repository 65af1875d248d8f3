namespace FennoRa.DataGrid.Filters
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using FennoRa;

    ///<summary>
    /// Row style filter designed for applying multiple text filter operators.
    ///</summary>
    public class DataGridMultiLineTextFilter : DataGridMultiLineFilter
    {
        /// <summary>
        /// Called from base class DataGridColumnFilter to set current filter state.
        /// </summary>
        /// <param name="filterState">The currently applied filter from other filter lines.</param>
        /// <returns>True if the row style filter can be applied, false otherwise.</returns>
        protected override bool CanSetFilter(DataGridFilterState filterState)
        {
            // all applied filters must be text
            return filterState.FilterInfo
                .All(f => f.FilterType == DataGridFilterType.Text);
        }

        /// <summary>
        /// Creates a new item for the filter line.
        /// </summary>
        /// <param name="filterInfo">Optional filter information, used for filters restoration.</param>
        protected override object CreateNewItem(DataGridFilterInfo filterInfo = null)
        {
            var line = new DataGridMultiLineTextItem();

            // we should repopulate item on filters restoration
            if (filterInfo != null)
            {
                // Properties are filled in before the PropertyChanged subscription below, so
                // restoring a line does not call UpdateFilter for each restored property.
                line.Operation = filterInfo.FilterOperation;
                // Convert.ToString turns a null saved value into an empty string, which matches
                // the default value of a new line.
                line.Value = Convert.ToString(filterInfo.Value);
            }

            // subscribe to the property change to for filter update
            line.PropertyChanged += this.line_PropertyChanged;
            
            // Every item returned here is subscribed. ReleaseItem must run for it so that edits on
            // a discarded line no longer re-apply the filter.
            return line;
        }

        /// <summary>
        /// Unsubscribes from item events when filter item is no longer bound to the filter UI.
        /// </summary>
        /// <param name="item">Filter item to release.</param>
        protected override void ReleaseItem(object item)
        {
            // This expects an item made by CreateNewItem. The cast result is used without a check.
            var line = item as DataGridMultiLineTextItem;

            // unsubscribe from the property change notification
            line.PropertyChanged -= this.line_PropertyChanged;
        }

        /// <summary>
        /// Invoked when one of the filter line properties is changed.
        /// </summary>
        /// <param name="sender">Changed filter line.</param>
        /// <param name="e">Event arguments.</param>
        private void line_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // update filter source
            UpdateFilter();
        }

        /// <summary>
        /// Prepares an element that is used to represent the specified item.
        /// </summary>
        /// <param name="element">Element that is used to represent item.</param>
        /// <param name="item">Element data to represent.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // prepare container base class way
            base.PrepareContainerForItemOverride(element, item);

            // we should bind to DataGridColumnFilter properties for filter UI customizing
            if (item is DataGridMultiLineTextItem)
            {
                var line = item as DataGridMultiLineTextItem;

                // Each line's brushes and Format are bound to this filter's matching properties,
                // so restyling the filter restyles all existing lines as well.
                line.SetBinding<DataGridMultiLineTextFilter>(Control.BackgroundProperty, this, x => x.Background);
                line.SetBinding<DataGridMultiLineTextFilter>(Control.ForegroundProperty, this, x => x.Foreground);
                line.SetBinding<DataGridMultiLineTextFilter>(Control.BorderBrushProperty, this, x => x.BorderBrush);
                line.SetBinding<DataGridMultiLineTextFilter>(DataGridMultiLineItem.MouseOverBrushProperty, this, x => x.MouseOverBrush);
                line.SetBinding<DataGridMultiLineTextFilter>(DataGridMultiLineItem.PressedBrushProperty, this, x => x.PressedBrush);
                line.SetBinding<DataGridMultiLineTextFilter>(DataGridMultiLineItem.SelectedBackgroundProperty, this, x => x.SelectedBackground);
                line.SetBinding<DataGridMultiLineTextFilter>(DataGridMultiLineItem.FocusBrushProperty, this, x => x.FocusBrush);
                line.SetBinding<DataGridMultiLineTextFilter>(DataGridMultiLineItem.InputBackgroundProperty, this, x => x.InputBackground);
                line.SetBinding<DataGridMultiLineTextFilter>(DataGridMultiLineItem.InputForegroundProperty, this, x => x.InputForeground);
                line.SetBinding<DataGridMultiLineTextFilter>(DataGridMultiLineItem.FormatProperty, this, x => x.Format);
            }
        }

        /// <summary>
        /// Gets filter information from filter line.
        /// </summary>
        /// <param name="line">Filter line to get filter info from.</param>
        /// <returns>The <see cref="DataGridFilterInfo"/> object containing filter data from the associated filter line.</returns>
        protected override DataGridFilterInfo GetFilterInfoFromItem(object line)
        {
            // This has the same precondition as ReleaseItem: the line must be a
            // DataGridMultiLineTextItem.
            var textLine = line as DataGridMultiLineTextItem;
            // Marking the info as Text keeps the saved state acceptable to CanSetFilter when it is
            // restored later.
            return new DataGridFilterInfo()
                {
                    FilterOperation = textLine.Operation,
                    FilterType = DataGridFilterType.Text,
                    Value = textLine.Value
                };
        }
    }
}
