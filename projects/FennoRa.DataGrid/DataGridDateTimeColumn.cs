/*
 * Turns the column's date format, time format and edit mode into one display pattern, and into the
 * settings of a date-time picker used while a cell is edited. GetActualFormat uses an explicit
 * Format when one is set, and otherwise builds a pattern from the culture's DateTimeFormat
 * patterns. CreateCellEditingContent builds a new picker for each edit from the dependency
 * properties and binds its DateTime property to the row. EditingProperty names that same picker
 * property. CreateFilter chooses a date-only filter in Date mode and a date-time filter otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using FennoRa.DateTimeEditors;

namespace FennoRa.DataGrid
{
    /// <summary>
    /// A column of dates and times: shown in the date and time formats of the date-time editors,
    /// edited in the date-time picker of the date-time editors.
    /// </summary>
    public class DataGridDateTimeColumn : DataGridBoundColumn
    {
        public static readonly DependencyProperty DateFormatProperty = Register("DateFormat", typeof(C1DatePickerFormat), typeof(DataGridDateTimeColumn), C1DatePickerFormat.Short, true);
        public static readonly DependencyProperty TimeFormatProperty = Register("TimeFormat", typeof(C1TimeEditorFormat), typeof(DataGridDateTimeColumn), default(C1TimeEditorFormat), true);
        public static readonly DependencyProperty EditModeProperty = Register("EditMode", typeof(DataGridDateTimeColumnEditMode), typeof(DataGridDateTimeColumn), DataGridDateTimeColumnEditMode.Date, true);
        /// <summary>
        /// The default is read from CurrentCulture once, when the static field is initialised, so a
        /// later change of culture does not move it.
        /// </summary>
        public static readonly DependencyProperty FirstDayOfWeekProperty = Register("FirstDayOfWeek", typeof(DayOfWeek), typeof(DataGridDateTimeColumn), CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek, false);
        /// <summary>
        /// With MaxDate below, the default range is the whole DateTime range.
        /// </summary>
        public static readonly DependencyProperty MinDateProperty = Register("MinDate", typeof(DateTime), typeof(DataGridDateTimeColumn), DateTime.MinValue, false);
        public static readonly DependencyProperty MaxDateProperty = Register("MaxDate", typeof(DateTime), typeof(DataGridDateTimeColumn), DateTime.MaxValue, false);

        public C1DatePickerFormat DateFormat { get { return (C1DatePickerFormat)GetValue(DateFormatProperty); } set { SetValue(DateFormatProperty, value); } }
        public C1TimeEditorFormat TimeFormat { get { return (C1TimeEditorFormat)GetValue(TimeFormatProperty); } set { SetValue(TimeFormatProperty, value); } }
        /// <summary>What the column shows and edits: the date, the time, or both.</summary>
        public DataGridDateTimeColumnEditMode EditMode { get { return (DataGridDateTimeColumnEditMode)GetValue(EditModeProperty); } set { SetValue(EditModeProperty, value); } }
        public DayOfWeek FirstDayOfWeek { get { return (DayOfWeek)GetValue(FirstDayOfWeekProperty); } set { SetValue(FirstDayOfWeekProperty, value); } }
        public DateTime MinDate { get { return (DateTime)GetValue(MinDateProperty); } set { SetValue(MinDateProperty, value); } }
        public DateTime MaxDate { get { return (DateTime)GetValue(MaxDateProperty); } set { SetValue(MaxDateProperty, value); } }

        /// <summary>The column's format, else the one of its date and time formats for its edit mode ("d", "T", "D t"...).</summary>
        public override string GetActualFormat()
        {
            // An explicit Format wins over every mode and format choice below.
            if (!string.IsNullOrEmpty(Format))
                return Format;
            var info = GetActualCulture().DateTimeFormat;
            // Any DateFormat other than Long falls back to the short date pattern.
            string date = DateFormat == C1DatePickerFormat.Long ? info.LongDatePattern : info.ShortDatePattern;
            // Any TimeFormat other than LongTime falls back to the short time pattern.
            string time = TimeFormat == C1TimeEditorFormat.LongTime ? info.LongTimePattern : info.ShortTimePattern;
            switch (EditMode)
            {
                case DataGridDateTimeColumnEditMode.Time:
                    return time;
                case DataGridDateTimeColumnEditMode.DateTime:
                    // For example, with en-US short patterns the result is "M/d/yyyy" + " " +
                    // "h:mm tt" = "M/d/yyyy h:mm tt".
                    return date + " " + time;
                // Date mode and any other value not matched above show the date pattern only.
                default:
                    return date;
            }
        }

        /// <summary>The date-time picker of the date-time editors, with the column's formats, edit mode and range.</summary>
        public override FrameworkElement CreateCellEditingContent(DataGridRow row)
        {
            // The column's values are copied once here, so changing a column property later does
            // not reach a picker that is already open. The edit mode maps Date to Date, Time to
            // Time, and anything else to DateTime.
            var picker = new C1DateTimePicker
            {
                DateFormat = DateFormat,
                TimeFormat = TimeFormat,
                FirstDayOfWeek = FirstDayOfWeek,
                MinDate = MinDate,
                MaxDate = MaxDate,
                AllowNull = AllowNull,
                EditMode = EditMode == DataGridDateTimeColumnEditMode.Date ? DateTimeEditors.C1DateTimePickerEditMode.Date : EditMode == DataGridDateTimeColumnEditMode.Time ? DateTimeEditors.C1DateTimePickerEditMode.Time : DateTimeEditors.C1DateTimePickerEditMode.DateTime,
            };
            picker.SetBinding(C1DateTimePicker.DateTimeProperty, CreateBinding(row, false, true));
            return picker;
        }

        protected override DependencyProperty EditingProperty
        {
            // This must stay the same property that CreateCellEditingContent binds on the picker.
            get { return C1DateTimePicker.DateTimeProperty; }
        }

        public override IDataGridFilter CreateFilter()
        {
            // Only Date mode gets the date-only filter; Time and DateTime modes both get the
            // date-time filter.
            return new DataGridFilter { Content = EditMode == DataGridDateTimeColumnEditMode.Date ? new DataGridDateFilter() : new DataGridDateTimeFilter() };
        }
    }
}
