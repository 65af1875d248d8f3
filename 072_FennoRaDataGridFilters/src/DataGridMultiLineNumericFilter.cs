/*
 * Multi-line filter for numeric columns, where each line is a DataGridMultiLineNumericItem holding
 * an operation and a double. It accepts a filter state only when every info in it is of Number
 * type. CreateNewItem builds a line, from an existing info or blank, and subscribes to its
 * PropertyChanged so any edit calls UpdateFilter; ReleaseItem removes that subscription. When a
 * line is shown it is bound to this filter's brushes and Format, and GetFilterInfoFromItem turns
 * each line back into a Number filter info.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;
using FennoRa;

namespace FennoRa.DataGrid.Filters
{
    /// <summary>
    /// MultiLine filter for numeric data
    /// </summary>
    public class DataGridMultiLineNumericFilter : DataGridMultiLineFilter
    {
        #region  constructors

        public DataGridMultiLineNumericFilter()
        {
            // "F0" is fixed-point with no decimals, so 3.7 displays as "4". Lines receive it
            // through the Format binding set in PrepareContainerForItemOverride.
            this.Format = "F0";
        }

        #endregion

        #region Implementation

        /// <summary>
        /// The filter type Numeric is set when every filter info item has the same type
        /// </summary>
        /// <param name="filterState"></param>
        /// <returns></returns>
        protected override bool CanSetFilter(DataGridFilterState filterState)
        {
            // All returns true for an empty FilterInfo, so a state with no entries is also
            // accepted.
            return filterState.FilterInfo.All(f => f.FilterType == DataGridFilterType.Number);
        }

        /// <summary>
        /// With no info the line keeps its defaults, Equals and 0.0.
        /// </summary>
        protected override object CreateNewItem(DataGridFilterInfo filterInfo = null)
        {
            DataGridMultiLineNumericItem line = new DataGridMultiLineNumericItem();

            if (filterInfo != null)
            {
                line.Operation = filterInfo.FilterOperation;
                line.Value = Convert.ToDouble(filterInfo.Value);
            }

            // The handler keeps a reference to this filter, so ReleaseItem must run for every line
            // created here to drop it.
            line.PropertyChanged += new PropertyChangedEventHandler(line_PropertyChanged);

            return line;
        }

        protected override void ReleaseItem(object item)
        {
            DataGridMultiLineNumericItem line = item as DataGridMultiLineNumericItem;
            // A new delegate with the same target and method still removes the original handler.
            // This expects only lines made by CreateNewItem; another type leaves line null.
            line.PropertyChanged -= new PropertyChangedEventHandler(line_PropertyChanged);
        }

        private void line_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Fires for both Value and Operation changes. The numeric item raises Value on every
            // assignment, so even re-entering the same number refilters.
            this.UpdateFilter();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // The base preparation runs first; the bindings below then go on the item itself,
            // which is the line control, not on element.
            base.PrepareContainerForItemOverride(element, item);

            if (item is DataGridMultiLineNumericItem)
            {
                DataGridMultiLineNumericItem listBoxItem = (item as DataGridMultiLineNumericItem);

                // Each binding links a line property to the same-named property of this filter, so
                // changing the filter's look restyles all lines.
                listBoxItem.SetBinding(Control.BackgroundProperty, this, x => x.Background);

                listBoxItem.SetBinding(Control.ForegroundProperty, this, x => x.Foreground);

                listBoxItem.SetBinding(Control.BorderBrushProperty, this, x => x.BorderBrush);

                listBoxItem.SetBinding(DataGridMultiLineItem.MouseOverBrushProperty, this, x => x.MouseOverBrush);

                listBoxItem.SetBinding(DataGridMultiLineItem.PressedBrushProperty, this, x => x.PressedBrush);

                listBoxItem.SetBinding(DataGridMultiLineItem.SelectedBackgroundProperty, this, x => x.SelectedBackground);

                listBoxItem.SetBinding(DataGridMultiLineItem.FocusBrushProperty, this, x => x.FocusBrush);

                listBoxItem.SetBinding(DataGridMultiLineItem.InputBackgroundProperty, this, x => x.InputBackground);

                listBoxItem.SetBinding(DataGridMultiLineItem.InputForegroundProperty, this, x => x.InputForeground);

                // Ties the line's Format to this filter's Format ("F0" unless changed).
                listBoxItem.SetBinding(DataGridMultiLineItem.FormatProperty, this, x => x.Format);
            }
        }

        /// <summary>
        /// Reverses CreateNewItem: a line with More and 10 yields an info with More, Number and a
        /// boxed 10.0. FilterType is always Number, which keeps CanSetFilter true for states built
        /// from these lines.
        /// </summary>
        protected override DataGridFilterInfo GetFilterInfoFromItem(object line)
        {
            DataGridMultiLineNumericItem item = line as DataGridMultiLineNumericItem;

            return new DataGridFilterInfo()
            {
                FilterOperation = item.Operation,
                FilterType = DataGridFilterType.Number,
                Value = (object)item.Value
            };
        }

        #endregion
    }
}
