/*
 * Specializes the multi-line filter editor for date-and-time values, where each edit line is a
 * DataGridMultiLineDateTimeItem holding an operation and a DateTime. The base class calls this
 * type to create, release and read back its lines, while the combination items between the lines
 * stay with the base. When a line's container is prepared, the brushes, Format and picker settings
 * (date format, time format, edit mode, first day of week) are set on it from this filter through
 * SetBinding. Any property change on a line rebuilds the filter state through UpdateFilter.
 */
using System;
using System.Linq;
using System.Windows;
using FennoRa.DateTimeEditors;
using System.ComponentModel;

namespace FennoRa.DataGrid.Filters
{
    public class DataGridMultiLineDateTimeFilter : DataGridMultiLineFilter
    {
        /// <summary>
        /// Gets or sets the DateFormat used for DateTimePicker.
        /// </summary>
        public System.Windows.Controls.DatePickerFormat DateFormat
        {
            get
            {
                return this._dateFormat;
            }
            set
            {
                this._dateFormat = value;
                RaisePropertyChanged("DateFormat");
            }
        }

        /// <summary>
        /// Gets or sets the TimeFormat used for DateTimePicker.
        /// </summary>
        public C1TimeEditorFormat TimeFormat
        {
            get
            {
                return this._timeFormat;
            }
            set
            {
                this._timeFormat = value;
                RaisePropertyChanged("TimeFormat");
            }
        }

        /// <summary>
        /// Gets or sets the Edit Mode used for DateTimePicker.
        /// </summary>
        public C1DateTimePickerEditMode EditMode
        {
            get
            {
                return this._editMode;
            }
            set
            {
                this._editMode = value;
                RaisePropertyChanged("EditMode");
            }
        }

        /// <summary>
        /// Gets or sets the first day of week.
        /// </summary>
        public DayOfWeek FirstDayOfWeek
        {
            get
            {
                return _firstDayOfWeek;
            }
            set
            {
                _firstDayOfWeek = value;
                RaisePropertyChanged("FirstDayOfWeek");
            }
        }

        /// <summary>
        /// Field initializers run before the base constructor, so these defaults are already in
        /// place when the base constructor's SetFilter(null) calls CreateNewItem on this type.
        /// </summary>
        private System.Windows.Controls.DatePickerFormat _dateFormat = System.Windows.Controls.DatePickerFormat.Short;
        private C1TimeEditorFormat _timeFormat;
        private C1DateTimePickerEditMode _editMode = C1DateTimePickerEditMode.DateTime;
        /// <summary>
        /// Read once per instance from the format returned by
        /// C1TimeEditor.GetCurrentDateTimeFormat, and then changed only through this property's
        /// setter.
        /// </summary>
        private DayOfWeek _firstDayOfWeek = FennoRa.DateTimeEditors.C1TimeEditor.GetCurrentDateTimeFormat().FirstDayOfWeek;

        /// <summary>
        /// Accepts a state only when every entry is of DateTime type, so a state that mixes types
        /// makes the base SetFilter fall back to one empty line. An empty list would pass this
        /// check, but the base has already rejected it by its Count check.
        /// </summary>
        protected override bool CanSetFilter(DataGridFilterState filterState)
        {
            return filterState.FilterInfo.All(f => f.FilterType == DataGridFilterType.DateTime);
        }

        /// <summary>
        /// Called with no argument for a fresh empty line, and with an entry when the base rebuilds
        /// lines from a state. Either way the line is subscribed, so later edits refresh the
        /// filter.
        /// </summary>
        protected override object CreateNewItem(DataGridFilterInfo filterInfo = null)
        {
            DataGridMultiLineDateTimeItem line = new DataGridMultiLineDateTimeItem();
            if (filterInfo != null)
            {
                line.Operation = filterInfo.FilterOperation;
                // Convert.ToDateTime turns a null Value into DateTime.MinValue, parses a string by
                // the current culture, and throws for a value it cannot convert.
                line.Value = Convert.ToDateTime(filterInfo.Value);
            }
            line.PropertyChanged += line_PropertyChanged;
            return line;
        }

        /// <summary>
        /// Undoes the subscription made in CreateNewItem, so a line the base removes no longer
        /// calls UpdateFilter.
        /// </summary>
        protected override void ReleaseItem(object item)
        {
            DataGridMultiLineDateTimeItem line = item as DataGridMultiLineDateTimeItem;
            line.PropertyChanged -= line_PropertyChanged;
        }

        /// <summary>
        /// A change to any property of a line, not just Operation or Value, rebuilds the whole
        /// state from all lines and raises Filter.
        /// </summary>
        void line_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateFilter();
        }

        /// <summary>
        /// Combination items are not DateTime items, so they skip the block below and get only the
        /// base handling.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (item is DataGridMultiLineDateTimeItem)
            {
                DataGridMultiLineDateTimeItem line = item as DataGridMultiLineDateTimeItem;
                line.SetBinding<DataGridMultiLineDateTimeFilter>(BackgroundProperty, this, x => x.Background);
                line.SetBinding<DataGridMultiLineDateTimeFilter>(ForegroundProperty, this, x => x.Foreground);
                line.SetBinding<DataGridMultiLineDateTimeFilter>(BorderBrushProperty, this, x => x.BorderBrush);
                line.SetBinding<DataGridMultiLineDateTimeFilter>(DataGridMultiLineDateTimeItem.MouseOverBrushProperty, this, x => x.MouseOverBrush);
                line.SetBinding<DataGridMultiLineDateTimeFilter>(DataGridMultiLineDateTimeItem.PressedBrushProperty, this, x => x.PressedBrush);
                line.SetBinding<DataGridMultiLineDateTimeFilter>(DataGridMultiLineDateTimeItem.SelectedBackgroundProperty, this, x => x.SelectedBackground);
                line.SetBinding<DataGridMultiLineDateTimeFilter>(DataGridMultiLineDateTimeItem.FocusBrushProperty, this, x => x.FocusBrush);
                line.SetBinding<DataGridMultiLineDateTimeFilter>(DataGridMultiLineDateTimeItem.InputBackgroundProperty, this, x => x.InputBackground);
                line.SetBinding<DataGridMultiLineDateTimeFilter>(DataGridMultiLineDateTimeItem.InputForegroundProperty, this, x => x.InputForeground);
                line.SetBinding<DataGridMultiLineDateTimeFilter>(DataGridMultiLineDateTimeItem.FormatProperty, this, x => x.Format);
                line.SetBinding<DataGridMultiLineDateTimeFilter>(DataGridMultiLineDateTimeItem.DateFormatProperty  , this, x => x.DateFormat);
                line.SetBinding<DataGridMultiLineDateTimeFilter>(DataGridMultiLineDateTimeItem.TimeFormatProperty, this, x => x.TimeFormat);
                line.SetBinding<DataGridMultiLineDateTimeFilter>(DataGridMultiLineDateTimeItem.EditModeProperty, this, x => x.EditMode);
                line.SetBinding<DataGridMultiLineDateTimeFilter>(DataGridMultiLineDateTimeItem.FirstDayOfWeekProperty, this, x => x.FirstDayOfWeek);
            }
        }

        /// <summary>
        /// FilterCombination is left unset here, because the base GetFilter fills it in from the
        /// combination item that comes before this line.
        /// </summary>
        protected override DataGridFilterInfo GetFilterInfoFromItem(object line)
        {
            DataGridMultiLineDateTimeItem item = line as DataGridMultiLineDateTimeItem;
            return new DataGridFilterInfo()
            {
                FilterOperation = item.Operation,
                FilterType = DataGridFilterType.DateTime,
                Value = item.Value
            };
        }
    }

}
