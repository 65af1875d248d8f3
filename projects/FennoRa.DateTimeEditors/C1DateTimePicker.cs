using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FennoRa.DateTimeEditors
{
    /// <summary>
    /// Edits a date and a time: a <see cref="C1DatePicker"/> for the date and a <see cref="C1TimeEditor"/>
    /// for the time of <see cref="DateTime"/>; <see cref="EditMode"/> tells which of them show.
    /// </summary>
    [TemplatePart(Name = "PART_Date", Type = typeof(C1DatePicker))]
    [TemplatePart(Name = "PART_Time", Type = typeof(C1TimeEditor))]
    public class C1DateTimePicker : Control
    {
        private C1DatePicker _date;
        private C1TimeEditor _time;
        private bool _updating;

        static C1DateTimePicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1DateTimePicker), new FrameworkPropertyMetadata(typeof(C1DateTimePicker)));
        }

        /// <summary>Identifies <see cref="Watermark"/>.</summary>
        public static readonly DependencyProperty WatermarkProperty = C1TimeEditor.WatermarkProperty.AddOwner(typeof(C1DateTimePicker));
        /// <summary>Identifies <see cref="IsReadOnly"/>.</summary>
        public static readonly DependencyProperty IsReadOnlyProperty = C1TimeEditor.IsReadOnlyProperty.AddOwner(typeof(C1DateTimePicker));
        /// <summary>Identifies <see cref="AllowNull"/>.</summary>
        public static readonly DependencyProperty AllowNullProperty = C1TimeEditor.AllowNullProperty.AddOwner(typeof(C1DateTimePicker));
        /// <summary>Identifies <see cref="ValidationDecoratorStyle"/>.</summary>
        public static readonly DependencyProperty ValidationDecoratorStyleProperty = C1TimeEditor.ValidationDecoratorStyleProperty.AddOwner(typeof(C1DateTimePicker));
        /// <summary>Identifies <see cref="FocusCuesVisibility"/>.</summary>
        public static readonly DependencyProperty FocusCuesVisibilityProperty = C1TimeEditor.FocusCuesVisibilityProperty.AddOwner(typeof(C1DateTimePicker));
        /// <summary>Identifies <see cref="DisabledCuesVisibility"/>.</summary>
        public static readonly DependencyProperty DisabledCuesVisibilityProperty = C1TimeEditor.DisabledCuesVisibilityProperty.AddOwner(typeof(C1DateTimePicker));
        /// <summary>Identifies <see cref="SelectionBackground"/>.</summary>
        public static readonly DependencyProperty SelectionBackgroundProperty = C1TimeEditor.SelectionBackgroundProperty.AddOwner(typeof(C1DateTimePicker));
        /// <summary>Identifies <see cref="SelectionForeground"/>.</summary>
        public static readonly DependencyProperty SelectionForegroundProperty = C1TimeEditor.SelectionForegroundProperty.AddOwner(typeof(C1DateTimePicker));
        /// <summary>Identifies <see cref="CaretBrush"/>.</summary>
        public static readonly DependencyProperty CaretBrushProperty = C1TimeEditor.CaretBrushProperty.AddOwner(typeof(C1DateTimePicker));
        /// <summary>Identifies <see cref="MouseOverBrush"/>.</summary>
        public static readonly DependencyProperty MouseOverBrushProperty = C1TimeEditor.MouseOverBrushProperty.AddOwner(typeof(C1DateTimePicker));
        /// <summary>Identifies <see cref="FocusBrush"/>.</summary>
        public static readonly DependencyProperty FocusBrushProperty = C1TimeEditor.FocusBrushProperty.AddOwner(typeof(C1DateTimePicker));
        /// <summary>Identifies <see cref="PressedBrush"/>.</summary>
        public static readonly DependencyProperty PressedBrushProperty = C1TimeEditor.PressedBrushProperty.AddOwner(typeof(C1DateTimePicker));
        /// <summary>Identifies <see cref="ButtonBackground"/>.</summary>
        public static readonly DependencyProperty ButtonBackgroundProperty = C1TimeEditor.ButtonBackgroundProperty.AddOwner(typeof(C1DateTimePicker));
        /// <summary>Identifies <see cref="ButtonForeground"/>.</summary>
        public static readonly DependencyProperty ButtonForegroundProperty = C1TimeEditor.ButtonForegroundProperty.AddOwner(typeof(C1DateTimePicker));
        /// <summary>Gets or sets what is shown while there is no value.</summary>
        public object Watermark { get { return GetValue(WatermarkProperty); } set { SetValue(WatermarkProperty, value); } }
        /// <summary>Gets or sets whether the value can be changed by the user.</summary>
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        /// <summary>Gets or sets whether the value may be cleared.</summary>
        public bool AllowNull { get { return (bool)GetValue(AllowNullProperty); } set { SetValue(AllowNullProperty, value); } }
        /// <summary>Gets or sets the style of the validation decorator.</summary>
        public Style ValidationDecoratorStyle { get { return (Style)GetValue(ValidationDecoratorStyleProperty); } set { SetValue(ValidationDecoratorStyleProperty, value); } }
        /// <summary>Gets or sets whether the focus cues show.</summary>
        public Visibility FocusCuesVisibility { get { return (Visibility)GetValue(FocusCuesVisibilityProperty); } set { SetValue(FocusCuesVisibilityProperty, value); } }
        /// <summary>Gets or sets whether the disabled cues show.</summary>
        public Visibility DisabledCuesVisibility { get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); } set { SetValue(DisabledCuesVisibilityProperty, value); } }
        /// <summary>Gets or sets the background of selected text.</summary>
        public Brush SelectionBackground { get { return (Brush)GetValue(SelectionBackgroundProperty); } set { SetValue(SelectionBackgroundProperty, value); } }
        /// <summary>Gets or sets the foreground of selected text.</summary>
        public Brush SelectionForeground { get { return (Brush)GetValue(SelectionForegroundProperty); } set { SetValue(SelectionForegroundProperty, value); } }
        /// <summary>Gets or sets the brush of the caret.</summary>
        public Brush CaretBrush { get { return (Brush)GetValue(CaretBrushProperty); } set { SetValue(CaretBrushProperty, value); } }
        /// <summary>Gets or sets the brush shown under the mouse.</summary>
        public Brush MouseOverBrush { get { return (Brush)GetValue(MouseOverBrushProperty); } set { SetValue(MouseOverBrushProperty, value); } }
        /// <summary>Gets or sets the brush of the focus cue.</summary>
        public Brush FocusBrush { get { return (Brush)GetValue(FocusBrushProperty); } set { SetValue(FocusBrushProperty, value); } }
        /// <summary>Gets or sets the brush of a pressed button.</summary>
        public Brush PressedBrush { get { return (Brush)GetValue(PressedBrushProperty); } set { SetValue(PressedBrushProperty, value); } }
        /// <summary>Gets or sets the background of the buttons.</summary>
        public Brush ButtonBackground { get { return (Brush)GetValue(ButtonBackgroundProperty); } set { SetValue(ButtonBackgroundProperty, value); } }
        /// <summary>Gets or sets the foreground of the buttons.</summary>
        public Brush ButtonForeground { get { return (Brush)GetValue(ButtonForegroundProperty); } set { SetValue(ButtonForegroundProperty, value); } }

        /// <summary>Identifies <see cref="DateTime"/>.</summary>
        public static readonly DependencyProperty DateTimeProperty = DependencyProperty.Register("DateTime", typeof(DateTime?), typeof(C1DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPartsChanged, CoerceDateTime));
        /// <summary>Identifies <see cref="EditMode"/>.</summary>
        public static readonly DependencyProperty EditModeProperty = C1TimeEditor.Register<C1DateTimePickerEditMode>("EditMode", typeof(C1DateTimePicker), C1DateTimePickerEditMode.DateTime, OnPartsChanged);
        /// <summary>Identifies <see cref="MinDate"/>.</summary>
        public static readonly DependencyProperty MinDateProperty = C1TimeEditor.Register<DateTime>("MinDate", typeof(C1DateTimePicker), new DateTime(1900, 1, 1), OnRangeChanged);
        /// <summary>Identifies <see cref="MaxDate"/>.</summary>
        public static readonly DependencyProperty MaxDateProperty = C1TimeEditor.Register<DateTime>("MaxDate", typeof(C1DateTimePicker), new DateTime(2099, 12, 31), OnRangeChanged);
        /// <summary>Identifies <see cref="FirstDayOfWeek"/>.</summary>
        public static readonly DependencyProperty FirstDayOfWeekProperty = C1TimeEditor.Register<DayOfWeek>("FirstDayOfWeek", typeof(C1DateTimePicker), C1TimeEditor.GetCurrentDateTimeFormat().FirstDayOfWeek, OnPartsChanged);
        /// <summary>Identifies <see cref="DateFormat"/>.</summary>
        public static readonly DependencyProperty DateFormatProperty = C1TimeEditor.Register<C1DatePickerFormat>("DateFormat", typeof(C1DateTimePicker), C1DatePickerFormat.Short, OnPartsChanged);
        /// <summary>Identifies <see cref="TimeFormat"/>.</summary>
        public static readonly DependencyProperty TimeFormatProperty = C1TimeEditor.Register<C1TimeEditorFormat>("TimeFormat", typeof(C1DateTimePicker), C1TimeEditorFormat.ShortTime, OnPartsChanged);
        /// <summary>Identifies <see cref="DateWatermark"/>.</summary>
        public static readonly DependencyProperty DateWatermarkProperty = C1TimeEditor.Register<object>("DateWatermark", typeof(C1DateTimePicker), null);
        /// <summary>Identifies <see cref="TimeWatermark"/>.</summary>
        public static readonly DependencyProperty TimeWatermarkProperty = C1TimeEditor.Register<object>("TimeWatermark", typeof(C1DateTimePicker), null);

        /// <summary>Gets or sets the date and time; null when there is none.</summary>
        public DateTime? DateTime { get { return (DateTime?)GetValue(DateTimeProperty); } set { SetValue(DateTimeProperty, value); } }
        /// <summary>Gets or sets which parts are edited.</summary>
        public C1DateTimePickerEditMode EditMode { get { return (C1DateTimePickerEditMode)GetValue(EditModeProperty); } set { SetValue(EditModeProperty, value); } }
        /// <summary>Gets or sets the earliest date.</summary>
        public DateTime MinDate { get { return (DateTime)GetValue(MinDateProperty); } set { SetValue(MinDateProperty, value); } }
        /// <summary>Gets or sets the latest date.</summary>
        public DateTime MaxDate { get { return (DateTime)GetValue(MaxDateProperty); } set { SetValue(MaxDateProperty, value); } }
        /// <summary>Gets or sets the first day of the week of the calendar.</summary>
        public DayOfWeek FirstDayOfWeek { get { return (DayOfWeek)GetValue(FirstDayOfWeekProperty); } set { SetValue(FirstDayOfWeekProperty, value); } }
        /// <summary>Gets or sets how the date is shown.</summary>
        public C1DatePickerFormat DateFormat { get { return (C1DatePickerFormat)GetValue(DateFormatProperty); } set { SetValue(DateFormatProperty, value); } }
        /// <summary>Gets or sets how the time is shown.</summary>
        public C1TimeEditorFormat TimeFormat { get { return (C1TimeEditorFormat)GetValue(TimeFormatProperty); } set { SetValue(TimeFormatProperty, value); } }
        /// <summary>Gets or sets what the date part shows while there is no date.</summary>
        public object DateWatermark { get { return GetValue(DateWatermarkProperty); } set { SetValue(DateWatermarkProperty, value); } }
        /// <summary>Gets or sets what the time part shows while there is no time.</summary>
        public object TimeWatermark { get { return GetValue(TimeWatermarkProperty); } set { SetValue(TimeWatermarkProperty, value); } }

        private static object CoerceDateTime(DependencyObject d, object value)
        {
            C1DateTimePicker picker = (C1DateTimePicker)d;
            DateTime? date = (DateTime?)value;
            if (date == null)
                return value;
            if (date.Value < picker.MinDate)
                return picker.MinDate;
            if (date.Value > picker.MaxDate.Date.AddDays(1).AddTicks(-1))
                return picker.MaxDate.Date.AddDays(1).AddTicks(-1);
            return value;
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(DateTimeProperty);
            ((C1DateTimePicker)d).UpdateParts();
        }

        private static void OnPartsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1DateTimePicker)d).UpdateParts();
        }

        /// <summary>
        /// Takes the date and time parts of the template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (_date != null)
                _date.SelectedDateChanged -= Date_SelectedDateChanged;
            if (_time != null)
                DependencyPropertyDescriptor.FromProperty(C1TimeEditor.ValueProperty, typeof(C1TimeEditor)).RemoveValueChanged(_time, Time_Changed);
            base.OnApplyTemplate();
            _date = GetTemplateChild("PART_Date") as C1DatePicker;
            _time = GetTemplateChild("PART_Time") as C1TimeEditor;
            UpdateParts();
            if (_date != null)
                _date.SelectedDateChanged += Date_SelectedDateChanged;
            if (_time != null)
                DependencyPropertyDescriptor.FromProperty(C1TimeEditor.ValueProperty, typeof(C1TimeEditor)).AddValueChanged(_time, Time_Changed);
        }

        private void UpdateParts()
        {
            if (_updating)
                return;
            _updating = true;
            try
            {
                DateTime? value = DateTime;
                if (_date != null)
                {
                    _date.Visibility = EditMode == C1DateTimePickerEditMode.Time ? Visibility.Collapsed : Visibility.Visible;
                    _date.DisplayDateStart = MinDate;
                    _date.DisplayDateEnd = MaxDate;
                    _date.FirstDayOfWeek = FirstDayOfWeek;
                    _date.SelectedDateFormat = DateFormat == C1DatePickerFormat.Long ? DatePickerFormat.Long : DatePickerFormat.Short;
                    _date.SelectedDate = value.HasValue ? value.Value.Date : (DateTime?)null;
                }
                if (_time != null)
                {
                    _time.Visibility = EditMode == C1DateTimePickerEditMode.Date ? Visibility.Collapsed : Visibility.Visible;
                    _time.Format = TimeFormat;
                    _time.AllowNull = true;
                    _time.Value = value.HasValue ? value.Value.TimeOfDay : (TimeSpan?)null;
                }
            }
            finally
            {
                _updating = false;
            }
        }

        private void Date_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            FromParts();
        }

        private void Time_Changed(object sender, EventArgs e)
        {
            FromParts();
        }

        /// <summary>
        /// Joins the date of the date part and the time of the time part.
        /// </summary>
        private void FromParts()
        {
            if (_updating)
                return;
            DateTime? date = _date != null && EditMode != C1DateTimePickerEditMode.Time ? _date.SelectedDate : (DateTime?)null;
            TimeSpan? time = _time != null && EditMode != C1DateTimePickerEditMode.Date ? _time.Value : null;
            DateTime? current = DateTime;
            if (date == null && EditMode == C1DateTimePickerEditMode.Time && time != null)
                date = current.HasValue ? current.Value.Date : System.DateTime.Today;
            if (date == null)
            {
                if (AllowNull)
                    DateTime = null;
                else
                    UpdateParts();
                return;
            }
            if (time == null)
                time = current.HasValue && EditMode != C1DateTimePickerEditMode.Date ? current.Value.TimeOfDay : TimeSpan.Zero;
            DateTime = date.Value.Date + time.Value;
        }
    }
}
