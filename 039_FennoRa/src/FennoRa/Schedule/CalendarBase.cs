using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using FennoRa.DateTimeEditors;
using C1.Util.Localization;
using FennoRa.Schedule.Resources;


namespace FennoRa.Schedule
{
  /// <summary>
  /// This class is the basis of the calendar controls. Its instances
  /// can not be declared directly but only via subclasses.
  /// </summary>
  [StyleTypedProperty(Property = "DayOfWeekSlotStyle", StyleTargetType = typeof(DayOfWeekSlotPresenter))]
  [StyleTypedProperty(Property = "DaySlotStyle", StyleTargetType = typeof(DaySlotPresenter))]
  public abstract class CalendarBase : Control
  {
    #region Dependency properties

    /// <summary>
    /// Identifies the Theme dependency property.
    /// </summary>
    public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register(
            nameof(Theme),
            typeof(ResourceDictionary),
            typeof(CalendarBase),
            new PropertyMetadata(null, OnThemeChanged));

    /// <summary>
    /// Identifies the Year dependency property.
    /// </summary>
    public static readonly DependencyProperty YearProperty = DependencyProperty.Register(
						nameof(Year),
             typeof(int), 
             typeof(CalendarBase),
             new PropertyMetadata(DateTime.Today.Year, OnYearChanged));

    /// <summary>
    /// Identifies the Month dependency property.
    /// </summary>
    public static readonly DependencyProperty MonthProperty = DependencyProperty.Register(
						nameof(Month),
        typeof(int), typeof(CalendarBase),
        new PropertyMetadata(DateTime.Today.Month, OnMonthChanged));

    /// <summary>
    /// Identifies the SelectedDate dependency property.
    /// </summary>
    public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register(
						nameof(SelectedDate),
             typeof(DateTime),
             typeof(CalendarBase),
             new PropertyMetadata(DateTime.Today.Date, OnSelectedDateChanged));

    /// <summary>
    /// Identifies the MinDate dependency property.
    /// </summary>
    public static readonly DependencyProperty MinDateProperty = DependencyProperty.Register(
						nameof(MinDate),
        typeof(DateTime), 
        typeof(CalendarBase),
        new PropertyMetadata(new DateTime(1753, 1, 1), OnMinDateChanged));

    /// <summary>
    /// Identifies the MaxDate dependency property.
    /// </summary>
    public static readonly DependencyProperty MaxDateProperty = DependencyProperty.Register(
						nameof(MaxDate),
              typeof(DateTime),
              typeof(CalendarBase),
              new PropertyMetadata(new DateTime(9998, 12, 31), OnMaxDateChanged));

    /// <summary>
    /// Identifies the CalendarHelper dependency property.
    /// </summary>
    public static readonly DependencyProperty CalendarHelperProperty = DependencyProperty.Register(
						nameof(CalendarHelper),
             typeof(CalendarHelper),
             typeof(CalendarBase),
             new PropertyMetadata(null, OnCalendarHelperChanged));

    #endregion

    /// <summary>
    /// Identifies the DaysPanel dependency property.
    /// </summary>
    public static readonly DependencyProperty DaysPanelProperty = DependencyProperty.Register(
						nameof(DaysPanel),
             typeof(ItemsPanelTemplate),
             typeof(CalendarBase),
             new PropertyMetadata(null));

    /// <summary>
    /// Identifies the DaySlotTemplate dependency property.
    /// </summary>
    public static readonly DependencyProperty DaySlotTemplateProperty = DependencyProperty.Register(
						nameof(DaySlotTemplate),
             typeof(DataTemplate),
             typeof(CalendarBase),
             new PropertyMetadata(null));

    /// <summary>
    /// Identifies the DaySlotStyle dependency property.
    /// </summary>
    public static readonly DependencyProperty DaySlotStyleProperty = DependencyProperty.Register(
						nameof(DaySlotStyle),
             typeof(Style),
             typeof(CalendarBase),
             new PropertyMetadata(null, null));

    /// <summary>
    /// Identifies the DaysOfWeekPanel dependency property.
    /// </summary>
    public static readonly DependencyProperty DaysOfWeekPanelProperty = DependencyProperty.Register(
						nameof(DaysOfWeekPanel),
             typeof(ItemsPanelTemplate),
             typeof(CalendarBase),
             new PropertyMetadata(null));

    /// <summary>
    /// Identifies the DayOfWeekSlotTemplate dependency property.
    /// </summary>
    public static readonly DependencyProperty DayOfWeekSlotTemplateProperty = DependencyProperty.Register(
						nameof(DayOfWeekSlotTemplate),
             typeof(DataTemplate),
             typeof(CalendarBase),
             new PropertyMetadata(null));

    /// <summary>
    /// Identifies the DayOfWeekSlotStyle dependency property.
    /// </summary>
    public static readonly DependencyProperty DayOfWeekSlotStyleProperty = DependencyProperty.Register(
						nameof(DayOfWeekSlotStyle),
             typeof(Style),
             typeof(CalendarBase),
             new PropertyMetadata(null));

    #region Private fieds

    private C1CalendarResources calendarResources = new C1CalendarResources();

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="CalendarBase"/> class.
    /// </summary>
    protected CalendarBase()
    {
      // Every subclass gets the CalendarBase default style unless it assigns its own key after
      // this constructor.
      DefaultStyleKey = typeof(CalendarBase);
      LayoutUpdated += CalendarBase_LayoutUpdated;
      Loaded += Calendar_Loaded;
    }

    /// <summary>
    /// Is invoked when the calendar is loaded.
    /// </summary>
    /// <param name="sender">The calendar</param>
    /// <param name="e">Event arguments</param>
    protected virtual void Calendar_Loaded(object sender, RoutedEventArgs e)
    {
    }

    #region Theming

    /// <summary>
    /// Gets a ResourceDictionary object containing calendar theme resources.
    /// </summary>
    [C1Category("Appearance")]
    [C1Description("CalendarBase.Theme", "Gets a ResourceDictionary object containing calendar theme resources.")]
    public ResourceDictionary Theme
    {
      get
      {
        return (ResourceDictionary)GetValue(ThemeProperty);
      }
      set
      {
        SetValue(ThemeProperty, value);
      }
    }

    private static void OnThemeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((CalendarBase)d).OnThemeChanged(e);
    }

    private void OnThemeChanged(DependencyPropertyChangedEventArgs e)
    {
      // Runs first so that a null Theme is replaced by the default. That SetValue re-enters this
      // callback, which applies the default theme.
      InvalidateTheme();

      ResourceDictionary oldTheme = (ResourceDictionary)e.OldValue;
      // Reads Theme rather than e.NewValue so that it sees any default just stored. When the
      // nested pass has already applied the same theme, this pass stops here.
      if (Theme == null || oldTheme == Theme)
      {
        return;
      }

      InvalidateStyles();
      RefreshTheme(oldTheme, Theme);
    }

    /// <summary>
    /// Is invoked when a new theme is applied.
    /// </summary>
    /// <param name="oldTheme">Previous theme.</param>
    /// <param name="newTheme">New theme.</param>
    protected virtual void RefreshTheme(ResourceDictionary oldTheme, ResourceDictionary newTheme)
    {
    }

    /// <summary>
    /// Applies the default theme if no theme is set.
    /// </summary>
    protected void InvalidateTheme()
    {
      if (Theme == null)
      {
        SetValue(ThemeProperty, C1SchedulerResources.DefaultTheme);
      }
    }

    private void InvalidateStyles()
    {
      // The resources must receive the theme before DaySlotStyle is read from them. A DaySlotStyle
      // set earlier is replaced on every theme change; DayOfWeekSlotStyle is not touched.
      calendarResources.Theme = Theme;
      DaySlotStyle = calendarResources.DaySlotStyle;
    }

    #endregion

    #region 'date-time' properties

    /// <summary>
    /// Gets or sets a year component of the <see cref="SelectedDate"/> property.
    /// </summary>
    [Browsable(false)]
    [C1Category("DateTime")]
    [C1Description("CalendarBase.Year", "Gets or sets a year component of the SelectedDate property.")]
    public int Year
    {
      get
      {
        return (int)GetValue(YearProperty);
      }
      set
      {
        SetValue(YearProperty, value);
      }
    }

    private static void OnYearChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((CalendarBase)d).OnYearChanged(e);
    }

    private void OnYearChanged(DependencyPropertyChangedEventArgs e)
    {
      // Clamping works by storing the value again from the change callback. The nested callback
      // receives the in-range value and does the syncing, so this pass returns without it.
      int newValue = (int)CoerceYear(e.NewValue);
      if (newValue != (int)e.NewValue)
      {
        SetValue(YearProperty, newValue);
        return;
      }

      UpdateSelectedDateGroup(e.Property, e.NewValue);
    }

    private object CoerceYear(object baseValue)
    {
      // Year is held within MinDate.Year..MaxDate.Year. With the default MinDate, a Year of 1700
      // becomes 1753.
      if ((int)baseValue < MinDate.Year)
      {
        return MinDate.Year;
      }
      if ((int)baseValue > MaxDate.Year)
      {
        return MaxDate.Year;
      }
      return baseValue;
    }

    /// <summary>
    /// Gets or sets a month component of the <see cref="SelectedDate"/> property.
    /// </summary>
    [Browsable(false)]
    [C1Category("DateTime")]
    [C1Description("CalendarBase.Month", "Gets or sets a month component of the SelectedDate property.")]
    public int Month
    {
      get
      {
        return (int)GetValue(MonthProperty);
      }
      set
      {
        SetValue(MonthProperty, value);
      }
    }

    private static void OnMonthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((CalendarBase)d).OnMonthChanged(e);
    }

    /// <summary>
    /// Is invoked when <see cref="Month"/> changes.
    /// </summary>
    /// <param name="e">Event data.</param>
    protected virtual void OnMonthChanged(DependencyPropertyChangedEventArgs e)
    {
      int newValue = (int)CoerceMonth(e.NewValue);
      if (newValue != (int)e.NewValue)
      {
        SetValue(MonthProperty, newValue);
        return;
      }

      UpdateSelectedDateGroup(e.Property, e.NewValue);
    }

    private object CoerceMonth(object baseValue)
    {
      // The candidate date uses the current Year and the selected day, trimmed to the month's
      // length. For example, with MinDate 2010-03-15, Year 2010, day 10 and month 1, the candidate
      // is 2010-01-10, which is before MinDate, so the result is 3. Months outside 1..12 throw in
      // DaysInMonth.
      var newValue = GetNewDateTime(Year, (int)baseValue, SelectedDate.Day);
      if (newValue < MinDate)
      {
        return MinDate.Month;
      }
      if (newValue > MaxDate)
      {
        return MaxDate.Month;
      }
      return baseValue;
    }

    /// <summary>
    /// Gets or sets the currently selected date.
    /// </summary>
    [Browsable(false)]
    [C1Category("DateTime")]
    [C1Description("CalendarBase.SelectedDate", "Gets or sets the currently selected date.")]
    public DateTime SelectedDate
    {
      get
      {
        return (DateTime)GetValue(SelectedDateProperty);
      }
      set
      {
				SetValue(SelectedDateProperty, value);
      }
    }

    private static void OnSelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((CalendarBase)d).OnSelectedDateChanged(e);
    }

    private void OnSelectedDateChanged(DependencyPropertyChangedEventArgs e)
    {
			// Besides clamping, any time of day is stripped, so the value differs and is stored
			// again. For example, 2011-05-04 14:30 is stored again as 2011-05-04 00:00.
			DateTime? newValue = (DateTime?)CoerceSelectedDate(e.NewValue);

      if (newValue != (DateTime?)e.NewValue)
      {
        SetValue(SelectedDateProperty, newValue);
        return;
      }

      UpdateSelectedDateGroup(e.Property, e.NewValue);
      // Called after the group is synced, so Month and Year already match the new date when sync
      // is on.
      SetSelectionToDate();
      // Raised only in the pass that kept the value. When the value was clamped or had its time
      // stripped, that is the nested pass, and OldValue is the value originally assigned.
      OnSelectedDateChanged(new DateTimePropertyChangeEventArgs(SelectedDateProperty, (DateTime)e.OldValue, (DateTime)e.NewValue));
    }

    private object CoerceSelectedDate(object baseValue)
    {
			var newValue = ((DateTime)baseValue).Date;
      if (newValue < MinDate.Date)
      {
        return MinDate.Date;
      }
      if (newValue > MaxDate.Date)
      {
        return MaxDate.Date;
      }
      return newValue;
    }

    /// <summary>
    /// Gets or sets the minimum allowable date.
    /// </summary>
    [TypeConverter(typeof(DateTimeTypeConverter))]
    [C1Category("Calendar")]
    [C1Description("CalendarBase.MinDate", "Gets or sets the minimum allowable date.")]
    public DateTime MinDate
    {
      get
      {
        return (DateTime)GetValue(MinDateProperty);
      }
      set
      {
        SetValue(MinDateProperty, value);
      }
    }

    private static void OnMinDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((CalendarBase)d).OnMinDateChanged(e);
    }

    /// <summary>
    /// Is invoked when <see cref="MinDate"/> changes.
    /// </summary>
    /// <param name="e">Event data.</param>
    protected virtual void OnMinDateChanged(DependencyPropertyChangedEventArgs e)
    {
      CoerceMinDate(e.NewValue);
    }

    private object CoerceMinDate(object baseValue)
    {
      // Only validates; the value is not changed. A MinDate later than MaxDate throws
      // ArgumentException. Equal dates are allowed.
      if ((DateTime)baseValue > MaxDate)
      {
        ThrowMinMax();
      }
      return baseValue;
    }

    /// <summary>
    /// Gets or sets the maximum allowable date.
    /// </summary>
    [TypeConverter(typeof(DateTimeTypeConverter))]
    [C1Category("Calendar")]
    [C1Description("CalendarBase.MaxDate", "Gets or sets the maximum allowable date.")]
    public DateTime MaxDate
    {
      get
      {
        return (DateTime)GetValue(MaxDateProperty);
      }
      set
      {
        SetValue(MaxDateProperty, value);
      }
    }

    private static void OnMaxDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((CalendarBase)d).OnMaxDateChanged(e);
    }

    /// <summary>
    /// Is invoked when <see cref="MaxDate"/> changes.
    /// </summary>
    /// <param name="e">Event data.</param>
    protected virtual void OnMaxDateChanged(DependencyPropertyChangedEventArgs e)
    {
      CoerceMaxDate(e.NewValue);
    }

    private object CoerceMaxDate(object baseValue)
    {
      // A MaxDate earlier than MinDate throws ArgumentException. Equal dates are allowed.
      if ((DateTime)baseValue < MinDate)
      {
        ThrowMinMax();
      }
      return baseValue;
    }

    /// <summary>
    /// Gets or sets the <see cref="CalendarHelper"/> object which provides calendar-dependant properties.
    /// </summary>
    [C1Category("Calendar")]
    [C1Description("CalendarBase.CalendarHelper", "Gets or sets the CalendarHelper object which provides calendar-dependant properties.")]
    public CalendarHelper CalendarHelper
    {
      get
      {
        return (CalendarHelper)GetValue(CalendarHelperProperty);
      }
      set
      {
        SetValue(CalendarHelperProperty, value);
      }
    }

    private static void OnCalendarHelperChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((CalendarBase)d).OnCalendarHelperChanged(e);
    }

    private void OnCalendarHelperChanged(DependencyPropertyChangedEventArgs e)
    {
      var oldValue = e.OldValue as CalendarHelper;
      // The old helper is unsubscribed so its changes stop rebuilding this calendar. A
      // C1CalendarItem leaves the old helper active; other calendars deactivate it.
      if (oldValue != null)
      {
        var culture = oldValue.Culture;
        if (!(this is C1CalendarItem))
        {
          oldValue.Deactivate();
        }
        oldValue.PropertyChanged -= CalendarHelper_PropertyChanged;
      }

      // After disposal, no handler is attached and no default helper is created.
      if (IsDisposed)
      {
        return;
      }

      if (CalendarHelper == null)
      {
        // The default helper set here re-enters this callback, which subscribes to it and rebuilds
        // the slots.
        InvalidateCalendarHelper();
        return;
      }

      if (CalendarHelper != null)
      {
        CalendarHelper.PropertyChanged += CalendarHelper_PropertyChanged;
        RebuildSlots(true);
      }
    }

    /// <summary>
    /// Creates a default <see cref="CalendarHelper"/> if none is set or bound.
    /// </summary>
    protected void InvalidateCalendarHelper()
    {
      // A binding that currently yields null is left alone. A local SetValue would replace the
      // binding.
      if (CalendarHelper == null && GetBindingExpression(CalendarHelperProperty) == null)
      {
        SetValue(CalendarHelperProperty, new CalendarHelper());
      }
    }

    #endregion

    #region 'view' properties

    /// <summary>
    /// Gets or sets an ItemsPanelTemplate that defines the panel that lays out elements representing days of a month.
    /// </summary>
    [C1Category("View")]
    [C1Description("CalendarBase.DaysPanel", "An ItemsPanelTemplate that defines the panel that lays out elements representing days of a month.")]
    public ItemsPanelTemplate DaysPanel
    {
      get { return (ItemsPanelTemplate)GetValue(DaysPanelProperty); }
      set { SetValue(DaysPanelProperty, value); }
    }

    /// <summary>
    /// Gets or sets a DataTemplate that defines a UI representation of a single day of a month.
    /// </summary>
    [C1Category("View")]
    [C1Description("CalendarBase.DaySlotTemplate", "A DataTemplate that defines a UI representation of a single day of a month.")]
    public DataTemplate DaySlotTemplate
    {
      get { return (DataTemplate)GetValue(DaySlotTemplateProperty); }
      set { SetValue(DaySlotTemplateProperty, value); }
    }

    /// <summary>
    /// Gets or sets a Style for DaySlotPresenter elements which are the root elements of a visual tree representing a single day of a month.
    /// </summary>
    [C1Category("View")]
    [C1Description("CalendarBase.DaySlotStyle", "A Style for DaySlotPresenter elements which are the root elements of a visual tree representing a single day of a month.")]
    public Style DaySlotStyle
    {
      get { return (Style)GetValue(DaySlotStyleProperty); }
      set { SetValue(DaySlotStyleProperty, value); }
    }

    /// <summary>
    /// Gets or sets an ItemsPanelTemplate that defines the panel that lays out elements representing days of week.
    /// </summary>
    [C1Category("View")]
    [C1Description("CalendarBase.DaysOfWeekPanel", "An ItemsPanelTemplate that defines the panel that lays out elements representing days of week.")]
    public ItemsPanelTemplate DaysOfWeekPanel
    {
      get { return (ItemsPanelTemplate)GetValue(DaysOfWeekPanelProperty); }
      set { SetValue(DaysOfWeekPanelProperty, value); }
    }

    /// <summary>
    /// Gets or sets a DataTemplate that defines a UI representation of a single day of week.
    /// </summary>
    [C1Category("View")]
    [C1Description("CalendarBase.DayOfWeekSlotTemplate", "A DataTemplate that defines a UI representation of a single day of week.")]
    public DataTemplate DayOfWeekSlotTemplate
    {
      get { return (DataTemplate)GetValue(DayOfWeekSlotTemplateProperty); }
      set { SetValue(DayOfWeekSlotTemplateProperty, value); }
    }

    /// <summary>
    /// Gets or sets a Style for DayOfWeekSlotPresenter elements which are the root elements of a visual tree representing a single day of week.
    /// </summary>
    [C1Category("View")]
    [C1Description("CalendarBase.DayOfWeekSlotStyle", "A Style for DayOfWeekSlotPresenter elements which are the root elements of a visual tree representing a single day of week.")]
    public Style DayOfWeekSlotStyle
    {
      get { return (Style)GetValue(DayOfWeekSlotStyleProperty); }
      set { SetValue(DayOfWeekSlotStyleProperty, value); }
    }
    #endregion

    /// <summary>
    /// Occurs when the <see cref="SelectedDate"/> property value has been changed.
    /// </summary>
    [C1Category("Action")]
    [C1Description("CalendarBase.SelectedDateChanged", "Occurs when the SelectedDate property value has been changed.")]
    public event EventHandler<DateTimePropertyChangeEventArgs> SelectedDateChanged;

    private void OnSelectedDateChanged(DateTimePropertyChangeEventArgs e)
    {
      if (SelectedDateChanged != null)
      {
        SelectedDateChanged(this, e);
      }
    }

    #region internal API

    /// <summary>
    /// Is invoked when control template has been applied and all its parts are not null.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // Set before RebuildSlots so that the rebuild and the LayoutUpdated handler see the template
      // as applied.
      IsInitializedInternal = true;
      RebuildSlots(false);
    }

    private void CalendarBase_LayoutUpdated(object sender, EventArgs e)
    {
      // Runs on every layout pass once the template is applied, so the work done here is repeated
      // often.
      if (IsInitializedInternal && CalendarHelper != null)
      {
        CalendarHelper.InvalidateCulture(this);
      }
    }

		/// <summary>
		/// Gets a value indicating if the calendar representation should display the same date that it is selected.
		/// </summary>
    protected virtual bool SyncRepresentationToDateTime
    {
			get
			{
				return true;
			}
    }

		/// <summary>
		/// Gets a value indicating whether the control has been initialized and applied its template.
		/// </summary>
    internal virtual bool IsInitializedInternal { get; private set; }

    /// <summary>
    /// Gets a value indicating whether the control is in the process of being disposed.
    /// </summary>
    protected internal bool IsDisposed { get; protected set; }

    /// <summary>
    /// Gets DateTime associated with specified point of the calendar.
    /// </summary>
    /// <param name="calendar">The calendar instance.</param>
    /// <param name="location">Point relative to the calendar.</param>
    /// <returns>DateTime object if there was succeed to determine the value.</returns>
    public static DateTime? GetDateTimeAtPoint(CalendarBase calendar, Point location)
    {
			// The first DaySlotPresenter found among the hit elements wins. Null is returned when
			// the point is over no day slot.
			foreach (var element in calendar.HitTest(location))
      {
        if (element is DaySlotPresenter)
        {
          return ((DaySlotPresenter)element).Date;
        }
      }
      return null;
    }

    /// <summary>
    /// The property which initiated the current change of the selected date group.
    /// </summary>
    protected DependencyProperty selectedDateGroupChangeInitiator;

    /// <summary>
    /// Re-entrancy guard for the Year, Month and SelectedDate group. The first property to change
    /// is recorded as the initiator, and the nested calls caused by the setters below return at
    /// once. The exception is an initiator of C1Calendar.SelectedDatesProperty: while it is set,
    /// every nested call goes through, and this method never clears it.
    /// </summary>
    private void UpdateSelectedDateGroup(DependencyProperty property, object newValue)
    {
      if (selectedDateGroupChangeInitiator == null)
      {
        selectedDateGroupChangeInitiator = property;
      }
      else if (selectedDateGroupChangeInitiator != C1Calendar.SelectedDatesProperty)
      {
        return;
      }

      try
      {
				// SelectedDate has been changed.
        if (property == SelectedDateProperty || property == C1Calendar.SelectedDatesProperty)
        {
          var newDate = (DateTime)newValue;
          if (SyncRepresentationToDateTime)
          {
						// the selected date has been changed --> Month and Year should be updated if they don't match
            if (Month != newDate.Month)
            {
              Month = newDate.Month;
            }
            if (Year != newDate.Year)
            {
              Year = newDate.Year;
            }
          }
          else
          {
            var newDateTime = newDate.Date;
            if (SelectedDate != newDateTime)
            {
              SelectedDate = newDateTime;
            }
          }
        }
				// Year or Month has been changed.
				// Updating the SelectedDate value.
        else if(SyncRepresentationToDateTime)
        {
          var year = Year;
          var month = Month;
          var newDateTime = GetNewDateTime(year, month, SelectedDate.Day);
          if (SelectedDate != newDateTime)
          {
            SelectedDate = newDateTime;
          }
        }
      }
      finally
      {
        // Only an initiator this method may own is reset. A C1Calendar.SelectedDatesProperty
        // initiator stays in place after the method returns.
        if (selectedDateGroupChangeInitiator != C1Calendar.SelectedDatesProperty)
        {
          selectedDateGroupChangeInitiator = null;
        }
      }
    }

    /// <summary>
    /// Must be overriden by subclasses to look for SelectedDate (DateTime) value within the calendar range and if success set the state of the calendar appropriatelly.
    /// </summary>
    protected virtual void SetSelectionToDate()
    {
    }

    internal static DateTime GetNewDateTime(int year, int month, int day)
    {
      // Trims the day to the month's length. (2011, 2, 31) gives 2011-02-28 and (2012, 2, 31)
      // gives 2012-02-29. A month outside 1..12 or a year outside 1..9999 throws
      // ArgumentOutOfRangeException.
      day = Math.Min(day, DateTime.DaysInMonth(year, month));
      return new DateTime(year, month, day);
    }

    internal void ThrowMinMax()
    {
      throw new ArgumentException(Schedule.Resources.C1_Schedule_Exceptions.MinMaxDateValidationFailed);
    }

    private void CalendarHelper_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (CalendarHelper != null)
      {
        RebuildSlots(true);
      }
    }

    internal virtual void RebuildSlots(bool full) { }

    internal DayOfWeek[] GetOrderedWeekDays()
    {
      if (CalendarHelper != null)
      {
        return DateTimeUtils.GetOrderedWeekDays(CalendarHelper.WeekStart);
      }
      // Without a helper, weeks start on Monday.
      return DateTimeUtils.GetOrderedWeekDays(DayOfWeek.Monday);
    }

    #endregion
  }
}
