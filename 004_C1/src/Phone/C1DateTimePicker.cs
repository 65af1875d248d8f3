/*
 * Keeps one nullable date and time that a date selector and a time selector, both found in the
 * template, edit together. Every write to SelectedDate goes through OnSelectedDateChanged: it
 * clamps the value to MinDate..MaxDate, pushes it to the selectors and raises SelectedDateChanged.
 * The value is pushed for code changes as well as user changes. Each selector event merges its
 * part with the other part of the current value and writes the result back through SelectedDate.
 * Range changes re-clamp the value, and EditMode only decides which selector is visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace C1.Phone
{
    /// <summary>
    /// Edits a date, a time or both (<see cref="EditMode"/>) with a date selector and a time
    /// selector; the date stays between <see cref="MinDate"/> and <see cref="MaxDate"/>.
    /// </summary>
    [TemplatePart(Name = DateSelectorName, Type = typeof(C1DateSelector))]
    [TemplatePart(Name = TimeSelectorName, Type = typeof(C1TimeSelector))]
    public class C1DateTimePicker : Control
    {
        private const string DateSelectorName = "DateSelector";
        private const string TimeSelectorName = "TimeSelector";

        /// <summary>
        /// Stay null until the template supplies parts of these types, so every use checks them
        /// first.
        /// </summary>
        private C1DateSelector _dateSelector;
        private C1TimeSelector _timeSelector;

        /// <summary>
        /// Identifies the <see cref="SelectedDate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate",
            typeof(DateTime?), typeof(C1DateTimePicker), new PropertyMetadata(null, OnSelectedDateChanged));

        /// <summary>
        /// Identifies the <see cref="MinDate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinDateProperty = DependencyProperty.Register("MinDate",
            typeof(DateTime), typeof(C1DateTimePicker), new PropertyMetadata(new DateTime(1900, 1, 1), OnRangeChanged));

        /// <summary>
        /// Identifies the <see cref="MaxDate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxDateProperty = DependencyProperty.Register("MaxDate",
            typeof(DateTime), typeof(C1DateTimePicker), new PropertyMetadata(new DateTime(2099, 12, 31), OnRangeChanged));

        /// <summary>
        /// Identifies the <see cref="EditMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EditModeProperty = DependencyProperty.Register("EditMode",
            typeof(C1DateTimePickerEditMode), typeof(C1DateTimePicker), new PropertyMetadata(C1DateTimePickerEditMode.DateTime, (s, e) => ((C1DateTimePicker)s).UpdateSelectors()));

        public C1DateTimePicker()
        {
            DefaultStyleKey = typeof(C1DateTimePicker);
        }

        /// <summary>
        /// Gets or sets the selected date and time.
        /// </summary>
        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the earliest date that can be selected.
        /// </summary>
        public DateTime MinDate
        {
            get { return (DateTime)GetValue(MinDateProperty); }
            set { SetValue(MinDateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the latest date that can be selected.
        /// </summary>
        public DateTime MaxDate
        {
            get { return (DateTime)GetValue(MaxDateProperty); }
            set { SetValue(MaxDateProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the date, the time or both are edited.
        /// </summary>
        public C1DateTimePickerEditMode EditMode
        {
            get { return (C1DateTimePickerEditMode)GetValue(EditModeProperty); }
            set { SetValue(EditModeProperty, value); }
        }

        /// <summary>
        /// Occurs when the selected date or time changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<DateTime?>> SelectedDateChanged;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Unhooks the previous parts, so that a re-applied template does not leave old
            // selectors writing into this picker.
            if (_dateSelector != null) _dateSelector.SelectedDateChanged -= OnSelectorDateChanged;
            if (_timeSelector != null) _timeSelector.SelectedTimeChanged -= OnSelectorTimeChanged;
            _dateSelector = GetTemplateChild(DateSelectorName) as C1DateSelector;
            _timeSelector = GetTemplateChild(TimeSelectorName) as C1TimeSelector;
            if (_dateSelector != null) _dateSelector.SelectedDateChanged += OnSelectorDateChanged;
            if (_timeSelector != null) _timeSelector.SelectedTimeChanged += OnSelectorTimeChanged;
            UpdateSelectors();
        }

        private static void OnSelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (C1DateTimePicker)d;
            var value = (DateTime?)e.NewValue;
            // Clamp compares the full date and time, and the default MaxDate is at midnight. So
            // 10:30 on that last day is clamped back to 00:00.
            var clamped = picker.Clamp(value);
            if (clamped != value)
            {
                // Writing the clamped value runs this callback again with an in-range value, and
                // that run updates the selectors and raises the event. Returning here keeps the
                // event from firing twice or reporting the out-of-range value. The second run's
                // OldValue is the unclamped value, since the property briefly held it.
                picker.SelectedDate = clamped;
                return;
            }
            picker.UpdateSelectors();
            if (picker.SelectedDateChanged != null)
                picker.SelectedDateChanged(picker, new PropertyChangedEventArgs<DateTime?> { OldValue = (DateTime?)e.OldValue, NewValue = value });
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (C1DateTimePicker)d;
            // When clamping leaves the value unchanged, no callback runs. The explicit
            // UpdateSelectors below then passes the new range on to the date selector.
            picker.SelectedDate = picker.Clamp(picker.SelectedDate);
            picker.UpdateSelectors();
        }

        private DateTime? Clamp(DateTime? value)
        {
            // A null selection stays null, whatever the range.
            if (!value.HasValue) return null;
            if (value.Value < MinDate) return MinDate;
            if (value.Value > MaxDate) return MaxDate;
            return value;
        }

        private void UpdateSelectors()
        {
            if (_dateSelector != null)
            {
                // The range is set before the date because the date selector rebuilds its year
                // list from MinDate and MaxDate and picks the year index relative to MinDate. That
                // selector ignores its own list changes while it positions them, so pushing the
                // value here does not come back through OnSelectorDateChanged.
                _dateSelector.MinDate = MinDate;
                _dateSelector.MaxDate = MaxDate;
                _dateSelector.SelectedDate = SelectedDate;
                // Time mode hides the date selector, Date mode hides the time selector, and
                // DateTime shows both.
                _dateSelector.Visibility = EditMode != C1DateTimePickerEditMode.Time ? Visibility.Visible : Visibility.Collapsed;
            }
            if (_timeSelector != null)
            {
                _timeSelector.SelectedTime = SelectedDate.HasValue ? SelectedDate.Value.TimeOfDay : (TimeSpan?)null;
                _timeSelector.Visibility = EditMode != C1DateTimePickerEditMode.Date ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void OnSelectorDateChanged(object sender, PropertyChangedEventArgs<DateTime?> e)
        {
            if (!e.NewValue.HasValue) return;
            // The new day keeps the current time of day, so 10:30 stays 10:30. With no current
            // value the time is midnight.
            var time = SelectedDate.HasValue ? SelectedDate.Value.TimeOfDay : TimeSpan.Zero;
            SelectedDate = e.NewValue.Value.Date + time;
        }

        private void OnSelectorTimeChanged(object sender, PropertyChangedEventArgs<TimeSpan?> e)
        {
            if (!e.NewValue.HasValue) return;
            // With no current value the picked time is placed on today's date.
            var date = SelectedDate.HasValue ? SelectedDate.Value.Date : DateTime.Today;
            SelectedDate = date + e.NewValue.Value;
        }
    }
}
