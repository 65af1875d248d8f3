using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.Phone.Calendar
{
    /// <summary>
    /// A month calendar: the month's days a week a row from <see cref="FirstDayOfWeek"/>, the day
    /// names above and the week numbers beside (<see cref="ShowWeekNumbers"/>); a day picked between
    /// <see cref="MinDate"/> and <see cref="MaxDate"/> becomes the <see cref="SelectedDate"/>.
    /// </summary>
    [TemplatePart(Name = DaysPresenterName, Type = typeof(C1CalendarPresenter))]
    [TemplatePart(Name = DaysOfWeekPresenterName, Type = typeof(DaysOfWeekPresenter))]
    [TemplatePart(Name = WeekNumbersPresenterName, Type = typeof(WeekNumbersPresenter))]
    [StyleTypedProperty(Property = "DaySlotStyle", StyleTargetType = typeof(DaySlotPresenter))]
    [StyleTypedProperty(Property = "DayOfWeekSlotStyle", StyleTargetType = typeof(DayOfWeekSlotPresenter))]
    public class C1Calendar : Control
    {
        private const string DaysPresenterName = "DaysPresenter";
        private const string DaysOfWeekPresenterName = "DaysOfWeekPresenter";
        private const string WeekNumbersPresenterName = "WeekNumbersPresenter";

        private C1CalendarPresenter _days;
        private DaysOfWeekPresenter _daysOfWeek;
        private WeekNumbersPresenter _weekNumbers;
        private bool _updating;

        public static readonly DependencyProperty SelectedDateProperty = Register("SelectedDate", typeof(DateTime?), null, OnSelectedDateChanged);
        public static readonly DependencyProperty DisplayDateProperty = Register("DisplayDate", typeof(DateTime), DateTime.Today, OnMonthChanged);
        public static readonly DependencyProperty MinDateProperty = Register("MinDate", typeof(DateTime), DateTime.MinValue, OnMonthChanged);
        public static readonly DependencyProperty MaxDateProperty = Register("MaxDate", typeof(DateTime), DateTime.MaxValue, OnMonthChanged);
        public static readonly DependencyProperty FirstDayOfWeekProperty = Register("FirstDayOfWeek", typeof(DayOfWeek), CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek, OnMonthChanged);
        public static readonly DependencyProperty WorkDaysProperty = Register("WorkDays", typeof(WorkDays), null, OnMonthChanged);
        public static readonly DependencyProperty MaxSelectionCountProperty = Register("MaxSelectionCount", typeof(int), 1, null);
        public static readonly DependencyProperty ShowMonthHeaderProperty = Register("ShowMonthHeader", typeof(bool), true, null);
        public static readonly DependencyProperty ShowWeekNumbersProperty = Register("ShowWeekNumbers", typeof(bool), false, OnMonthChanged);
        public static readonly DependencyProperty DaySlotStyleProperty = Register("DaySlotStyle", typeof(Style), null, null);
        public static readonly DependencyProperty DayOfWeekSlotStyleProperty = Register("DayOfWeekSlotStyle", typeof(Style), null, null);
        public static readonly DependencyProperty AdjacentDayBrushProperty = Register("AdjacentDayBrush", typeof(Brush), null, null);
        public static readonly DependencyProperty DaysOfWeekBorderBrushProperty = Register("DaysOfWeekBorderBrush", typeof(Brush), null, null);
        public static readonly DependencyProperty DisabledDayBrushProperty = Register("DisabledDayBrush", typeof(Brush), null, null);
        public static readonly DependencyProperty MonthHeaderBackgroundProperty = Register("MonthHeaderBackground", typeof(Brush), null, null);
        public static readonly DependencyProperty MonthHeaderForegroundProperty = Register("MonthHeaderForeground", typeof(Brush), null, null);
        public static readonly DependencyProperty SelectedDayBrushProperty = Register("SelectedDayBrush", typeof(Brush), null, null);
        public static readonly DependencyProperty TodayBrushProperty = Register("TodayBrush", typeof(Brush), null, null);
        public static readonly DependencyProperty WeekendBrushProperty = Register("WeekendBrush", typeof(Brush), null, null);
        public static readonly DependencyProperty MonthHeaderFontFamilyProperty = Register("MonthHeaderFontFamily", typeof(FontFamily), null, null);
        public static readonly DependencyProperty MonthHeaderFontSizeProperty = Register("MonthHeaderFontSize", typeof(double), 24.0, null);

        public C1Calendar()
        {
            DefaultStyleKey = typeof(C1Calendar);
            WorkDays = new WorkDays();
        }

        /// <summary>
        /// Shows an element for true and collapses it for false (the template's month header).
        /// </summary>
        public static readonly System.Windows.Data.IValueConverter VisibilityConverter = new BooleanToVisibilityConverter();

        private static DependencyProperty Register(string name, Type type, object defaultValue, PropertyChangedCallback changed)
        {
            return DependencyProperty.Register(name, type, typeof(C1Calendar), new PropertyMetadata(defaultValue, changed));
        }

        /// <summary>Gets or sets the selected day.</summary>
        public DateTime? SelectedDate { get { return (DateTime?)GetValue(SelectedDateProperty); } set { SetValue(SelectedDateProperty, value); } }
        /// <summary>Gets or sets a day of the month shown.</summary>
        public DateTime DisplayDate { get { return (DateTime)GetValue(DisplayDateProperty); } set { SetValue(DisplayDateProperty, value); } }
        /// <summary>Gets or sets the first day that can be selected.</summary>
        public DateTime MinDate { get { return (DateTime)GetValue(MinDateProperty); } set { SetValue(MinDateProperty, value); } }
        /// <summary>Gets or sets the last day that can be selected.</summary>
        public DateTime MaxDate { get { return (DateTime)GetValue(MaxDateProperty); } set { SetValue(MaxDateProperty, value); } }
        /// <summary>Gets or sets the day that starts each row.</summary>
        public DayOfWeek FirstDayOfWeek { get { return (DayOfWeek)GetValue(FirstDayOfWeekProperty); } set { SetValue(FirstDayOfWeekProperty, value); } }
        /// <summary>Gets or sets the work days; the others are weekend days.</summary>
        public WorkDays WorkDays { get { return (WorkDays)GetValue(WorkDaysProperty); } set { SetValue(WorkDaysProperty, value); } }
        /// <summary>Gets or sets how many days can be selected.</summary>
        public int MaxSelectionCount { get { return (int)GetValue(MaxSelectionCountProperty); } set { SetValue(MaxSelectionCountProperty, value); } }
        /// <summary>Gets or sets whether the month's name shows above the days.</summary>
        public bool ShowMonthHeader { get { return (bool)GetValue(ShowMonthHeaderProperty); } set { SetValue(ShowMonthHeaderProperty, value); } }
        /// <summary>Gets or sets whether the week numbers show beside the rows.</summary>
        public bool ShowWeekNumbers { get { return (bool)GetValue(ShowWeekNumbersProperty); } set { SetValue(ShowWeekNumbersProperty, value); } }
        /// <summary>Gets or sets the style of the days.</summary>
        public Style DaySlotStyle { get { return (Style)GetValue(DaySlotStyleProperty); } set { SetValue(DaySlotStyleProperty, value); } }
        /// <summary>Gets or sets the style of the day names.</summary>
        public Style DayOfWeekSlotStyle { get { return (Style)GetValue(DayOfWeekSlotStyleProperty); } set { SetValue(DayOfWeekSlotStyleProperty, value); } }
        /// <summary>Gets or sets the brush of the days of the months before and after.</summary>
        public Brush AdjacentDayBrush { get { return (Brush)GetValue(AdjacentDayBrushProperty); } set { SetValue(AdjacentDayBrushProperty, value); } }
        /// <summary>Gets or sets the brush of the line under the day names.</summary>
        public Brush DaysOfWeekBorderBrush { get { return (Brush)GetValue(DaysOfWeekBorderBrushProperty); } set { SetValue(DaysOfWeekBorderBrushProperty, value); } }
        /// <summary>Gets or sets the brush of the days that cannot be selected.</summary>
        public Brush DisabledDayBrush { get { return (Brush)GetValue(DisabledDayBrushProperty); } set { SetValue(DisabledDayBrushProperty, value); } }
        /// <summary>Gets or sets the background of the month's name.</summary>
        public Brush MonthHeaderBackground { get { return (Brush)GetValue(MonthHeaderBackgroundProperty); } set { SetValue(MonthHeaderBackgroundProperty, value); } }
        /// <summary>Gets or sets the foreground of the month's name.</summary>
        public Brush MonthHeaderForeground { get { return (Brush)GetValue(MonthHeaderForegroundProperty); } set { SetValue(MonthHeaderForegroundProperty, value); } }
        /// <summary>Gets or sets the brush of the selected day.</summary>
        public Brush SelectedDayBrush { get { return (Brush)GetValue(SelectedDayBrushProperty); } set { SetValue(SelectedDayBrushProperty, value); } }
        /// <summary>Gets or sets the brush of today.</summary>
        public Brush TodayBrush { get { return (Brush)GetValue(TodayBrushProperty); } set { SetValue(TodayBrushProperty, value); } }
        /// <summary>Gets or sets the brush of the weekend days.</summary>
        public Brush WeekendBrush { get { return (Brush)GetValue(WeekendBrushProperty); } set { SetValue(WeekendBrushProperty, value); } }
        /// <summary>Gets or sets the font of the month's name.</summary>
        public FontFamily MonthHeaderFontFamily { get { return (FontFamily)GetValue(MonthHeaderFontFamilyProperty); } set { SetValue(MonthHeaderFontFamilyProperty, value); } }
        /// <summary>Gets or sets the font size of the month's name.</summary>
        public double MonthHeaderFontSize { get { return (double)GetValue(MonthHeaderFontSizeProperty); } set { SetValue(MonthHeaderFontSizeProperty, value); } }

        /// <summary>
        /// Occurs when another day is selected.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<DateTime?>> SelectedDateChanged;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_days != null) _days.SelectionChanged -= OnDaySelected;
            _days = GetTemplateChild(DaysPresenterName) as C1CalendarPresenter;
            _daysOfWeek = GetTemplateChild(DaysOfWeekPresenterName) as DaysOfWeekPresenter;
            _weekNumbers = GetTemplateChild(WeekNumbersPresenterName) as WeekNumbersPresenter;
            if (_days != null) _days.SelectionChanged += OnDaySelected;
            UpdateMonth();
        }

        /// <summary>
        /// The days of the month view: six weeks from the first day of the week on or before the
        /// month's first day.
        /// </summary>
        internal IList<DateTime> GetDays()
        {
            var first = new DateTime(DisplayDate.Year, DisplayDate.Month, 1);
            int offset = ((int)first.DayOfWeek - (int)FirstDayOfWeek + 7) % 7;
            var start = first.AddDays(-offset);
            return Enumerable.Range(0, 42).Select(i => start.AddDays(i)).ToList();
        }

        private static void OnMonthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1Calendar)d).UpdateMonth();
        }

        private static void OnSelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var calendar = (C1Calendar)d;
            var date = (DateTime?)e.NewValue;
            if (date.HasValue && (date.Value.Date < calendar.MinDate.Date || date.Value.Date > calendar.MaxDate.Date))
            {
                calendar.SelectedDate = (DateTime?)e.OldValue;
                return;
            }
            if (date.HasValue && (date.Value.Year != calendar.DisplayDate.Year || date.Value.Month != calendar.DisplayDate.Month))
                calendar.DisplayDate = date.Value;
            else
                calendar.UpdateMonth();
            if (calendar.SelectedDateChanged != null)
                calendar.SelectedDateChanged(calendar, new PropertyChangedEventArgs<DateTime?> { OldValue = (DateTime?)e.OldValue, NewValue = date });
        }

        private void UpdateMonth()
        {
            var days = GetDays();
            _updating = true;
            if (_days != null)
            {
                _days.ItemsSource = days;
                _days.SelectedItem = SelectedDate.HasValue ? (object)SelectedDate.Value.Date : null;
            }
            if (_daysOfWeek != null)
            {
                var names = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames;
                _daysOfWeek.ItemsSource = Enumerable.Range(0, 7).Select(i => names[((int)FirstDayOfWeek + i) % 7]).ToList();
            }
            if (_weekNumbers != null)
            {
                var calendar = CultureInfo.CurrentCulture.Calendar;
                _weekNumbers.ItemsSource = Enumerable.Range(0, 6).Select(w => calendar.GetWeekOfYear(days[w * 7], CalendarWeekRule.FirstDay, FirstDayOfWeek)).ToList();
                _weekNumbers.Visibility = ShowWeekNumbers ? Visibility.Visible : Visibility.Collapsed;
            }
            _updating = false;
        }

        private void OnDaySelected(object sender, SelectionChangedEventArgs e)
        {
            if (_updating || !(_days.SelectedItem is DateTime)) return;
            var day = (DateTime)_days.SelectedItem;
            if (day < MinDate.Date || day > MaxDate.Date)
            {
                UpdateMonth();
                return;
            }
            SelectedDate = day;
        }
    }
}
