using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using C1.C1Schedule;
using C1.Util.Localization;
using System.ComponentModel;
using System.Collections.Specialized;
using FennoRa.Data;
using System.Globalization;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;
using System.Text;
using FennoRa.Schedule;
using FennoRa.DateTimeEditors;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Represents the calendar helper which contains the calendar configuration of the <see cref="C1Scheduler"/> control.
    /// </summary>
    public class CalendarHelper : DependencyObject, INotifyPropertyChanged
    {
        #region fields

        /// <summary>
        /// Backing store for every setting here. SetOwner replaces it with the scheduler storage's
        /// Info, so the Holidays and WeekendExceptions wrappers must be rebuilt whenever it
        /// changes.
        /// </summary>
        CalendarInfo _info;

        /// <summary>
        /// Names are filled into this internal list and exposed only through the read-only wrapper
        /// below, so consumers can observe the names but not edit them.
        /// </summary>
        readonly DeferrableObservableCollection<string> _fullMonthNamesInternal;
        readonly ReadOnlyObservableCollection<string> _fullMonthNames;

        readonly DeferrableObservableCollection<string> _fullDayNamesInternal;
        readonly ReadOnlyObservableCollection<string> _fullDayNames;

        /// <summary>
        /// Public mirror of _info.Holidays. Adds and removes made here are copied into _info by
        /// _holidays_CollectionChanged.
        /// </summary>
        ObservableCollection<DateTime> _holidays;
        ObservableCollection<DateTime> _weekendExceptions;

        #endregion

        #region events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        [C1Description("CalendarHelper.PropertyChanged", "Fired when the property of CalendarHelper object was changed.")]
        public event PropertyChangedEventHandler PropertyChanged;

        internal void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        #region consruction/deconstruction

        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarHelper"/> class.
        /// </summary>
        public CalendarHelper()
            : this(new CalendarInfo())
        {
        }

        /// <summary>
        /// Order matters. The culture must be on _info before CultureChanged fills the name lists,
        /// and the wrappers are built from whatever _info already holds.
        /// </summary>
        internal CalendarHelper(CalendarInfo info)
        {
            _info = info;
            _fullMonthNamesInternal = new DeferrableObservableCollection<string>();
            _fullMonthNames = new ReadOnlyObservableCollection<string>(_fullMonthNamesInternal);

            _fullDayNamesInternal = new DeferrableObservableCollection<string>();
            _fullDayNames = new ReadOnlyObservableCollection<string>(_fullDayNamesInternal);

            // Assigned on _info directly rather than through Culture, so no PropertyChanged is
            // raised during construction. The names are built explicitly by CultureChanged below.
            _info.CultureInfo = CultureInfo.CurrentUICulture;
            // The property default is null, so this always runs OnWorkDaysChanged, which writes
            // the same list back into _info.WorkDays.
            SetValue(WorkDaysProperty, _info.WorkDays);
            newHolidays();
            newWeekendExceptions();
            CultureChanged();
        }

        /// <summary>
        /// Builds a fresh collection copied from _info.Holidays and subscribes to it. Callers must
        /// unsubscribe the previous instance first, or its edits keep flowing into _info.
        /// </summary>
        void newHolidays()
        {
            _holidays = new ObservableCollection<DateTime>();
            foreach (DateTime item in _info.Holidays)
                _holidays.Add(item);
            _holidays.CollectionChanged += new NotifyCollectionChangedEventHandler(_holidays_CollectionChanged);
        }

        void newWeekendExceptions()
        {
            _weekendExceptions = new ObservableCollection<DateTime>();
            foreach (DateTime item in _info.WeekendExceptions)
                _weekendExceptions.Add(item);
            _weekendExceptions.CollectionChanged += new NotifyCollectionChangedEventHandler(_weekendExceptions_CollectionChanged);
        }

        /// <summary>
        /// Removing a newly created delegate works because delegates compare equal by target and
        /// method.
        /// </summary>
        internal void Deactivate()
        {
            if (_holidays != null)
                _holidays.CollectionChanged -= new NotifyCollectionChangedEventHandler(_holidays_CollectionChanged);
            if (_weekendExceptions != null)
                _weekendExceptions.CollectionChanged -= new NotifyCollectionChangedEventHandler(_weekendExceptions_CollectionChanged);
        }

        #endregion

        #region object model

        internal CultureInfo Culture
        {
            get { return _info.CultureInfo; }
            // The value is stored even when unchanged. The reference comparison only decides
            // whether names are rebuilt and PropertyChanged is raised.
            private set
            {
                CultureInfo oldValue = Culture;

                _info.CultureInfo = value;
                if (oldValue != value)
                {
                    CultureChanged();
                    OnPropertyChanged("Culture");
                }
            }
        }

        /// <summary>
        /// Equals compares cultures by value, so an equal culture from a different instance causes
        /// no rebuild.
        /// </summary>
        internal void InvalidateCulture(FrameworkElement element)
        {
            CultureInfo newCulture = DateTimeUtils.GetCulture(element);
            if (!Culture.Equals(newCulture))
                Culture = newCulture;
        }

        /// <summary>
        /// Gets or sets the first working day for the week.
        /// </summary>
        /// <value>The Sunday day by default.</value>
        [TypeConverter(typeof(DayOfWeekConverter))]
        [C1Description("CalendarHelper.WeekStart", "The first working day of the week.")]
        public DayOfWeek WeekStart
        {
            get { return _info.WeekStart; }
            set
            {
                if (_info.WeekStart != value)
                {
                    _info.WeekStart = value;
                    OnPropertyChanged("WeekStart");
                }
            }
        }

        /// <summary>
        /// Identifies the <see cref="WorkDays"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WorkDaysProperty = DependencyProperty.Register(
            "WorkDays", typeof(WorkDays), typeof(CalendarHelper), new PropertyMetadata(null, OnWorkDaysChanged));

        static void OnWorkDaysChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CalendarHelper)d).OnWorkDaysChanged(e);
        }

        void OnWorkDaysChanged(DependencyPropertyChangedEventArgs e)
        {
            // The dependency property is the source of truth. This keeps _info in step with it,
            // whether the value comes from a binding, a style or the setter.
            _info.WorkDays = (WorkDays)e.NewValue;
            OnPropertyChanged("WorkDays");
        }

        /// <summary>
        /// Gets or sets the working days of the week.
        /// </summary>
        /// <value>Monday through Friday by default.</value>
        [C1Description("CalendarHelper.WorkDays", "The list of working days of a week.")]
        [TypeConverter(typeof(WorkDaysConverter))]
        public WorkDays WorkDays
        {
            get { return (WorkDays)GetValue(WorkDaysProperty); }
            set { SetValue(WorkDaysProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value indicating whether there're any work day in a week.
        /// </summary>
        [DefaultValue(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool NoWorkingDays
        {
            // Clearing the list in place leaves the dependency property value unchanged, so
            // OnWorkDaysChanged does not run. The notification is raised here instead.
            get { return WorkDays.Count == 0; }
            set
            {
                if (value)
                {
                    WorkDays.Clear();
                    OnPropertyChanged("WorkDays");
                }
            }
        }

        /// <summary>
        /// Gets or sets the start time of the working day.
        /// </summary>
        /// <value>8 AM by default.</value>
        [C1Description("CalendarHelper.StartDayTime", "The start time of the working day.")]
        public TimeSpan StartDayTime
        {
            get { return _info.StartDayTime; }
            set
            {
                if (_info.StartDayTime != value)
                {
                    _info.StartDayTime = value;
                    OnPropertyChanged("StartDayTime");
                }
            }
        }

        /// <summary>
        /// Gets or sets the end time of the working day.
        /// </summary>
        /// <value>5 PM by default.</value>
        [C1Description("CalendarHelper.EndDayTime", "The end time of the working day.")]
        public TimeSpan EndDayTime
        {
            get { return _info.EndDayTime; }
            set
            {
                if (_info.EndDayTime != value)
                {
                    _info.EndDayTime = value;
                    OnPropertyChanged("EndDayTime");
                }
            }
        }

        /// <summary>
        /// Gets or sets the value specifying the kind of DateTime 
        /// (UTC, Local or Unspecified) the Scheduler deals with.
        /// </summary>
        /// <value>The value of the dependency property is Unspecified by default.</value>
        [C1Description("CalendarHelper.DateTimeKind", "DateTime kind.")]
        [DefaultValue(DateTimeKind.Unspecified)]
        public DateTimeKind DateTimeKind
        {
            get { return _info.DateTimeKind; }
            set
            {
                if (_info.DateTimeKind != value)
                {
                    _info.DateTimeKind = value;
                    OnPropertyChanged("DateTimeKind");
                }
            }
        }


        [C1Description("CalendarHelper.FirstDate", "The minimum date allowed.")]
        internal DateTime FirstDate
        {
            get { return _info.FirstDate; }
            set
            {
                // Only the date part is stored and compared. For example, 10:30 and 14:00 on the
                // day already stored raise no change.
                if (_info.FirstDate != value.Date)
                {
                    _info.FirstDate = value.Date;
                    OnPropertyChanged("FirstDate");
                }
            }
        }


        [C1Description("CalendarHelper.LastDate", "The maximum date allowed.")]
        internal DateTime LastDate
        {
            get { return _info.LastDate; }
            set
            {
                if (_info.LastDate != value.Date)
                {
                    _info.LastDate = value.Date;
                    OnPropertyChanged("LastDate");
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="CalendarInfo"/> object that provides typical and custom calendar-related information.
        /// </summary>
        [C1Description("CalendarHelper.Info", "The CalendarInfo object.")]
        public CalendarInfo Info
        {
            get { return _info; }
        }

        /// <summary>
        /// Gets or sets (if accessible) a collection of holidays to be used in calculations.
        /// </summary>
        [C1Description("CalendarHelper.Holidays", "The list of holidays.")]
        public ObservableCollection<DateTime> Holidays
        {
            get { return _holidays; }
            // The old wrapper is unsubscribed before _info is refilled, so later edits to it no
            // longer reach _info. The getter afterwards returns a new collection holding copies of
            // the values, not the assigned instance. Edits to the assigned collection are not
            // mirrored.
            set
            {
                _holidays.CollectionChanged -= new NotifyCollectionChangedEventHandler(_holidays_CollectionChanged);
                _info.Holidays.Clear();
                _info.Holidays.AddRange(value);
                newHolidays();
                OnPropertyChanged("Holidays");
            }
        }

        /// <summary>
        /// Gets a list of working days on weekends.
        /// They will be skipped in the functions that calculate 
        /// business days between dates or add a number of business days to a date.
        /// </summary>
        /// <value>The empty list by default.</value>
        [C1Description("CalendarHelper.WeekendExceptions", "The list of working weekend days.")]
        public ObservableCollection<DateTime> WeekendExceptions
        {
            get { return _weekendExceptions; }
            set
            {
                _weekendExceptions.CollectionChanged -= new NotifyCollectionChangedEventHandler(_weekendExceptions_CollectionChanged);
                _info.WeekendExceptions.Clear();
                _info.WeekendExceptions.AddRange(value);
                newWeekendExceptions();
                OnPropertyChanged("WeekendExceptions");
            }
        }

        /// <summary>
        /// Gets month names (read-only).
        /// </summary>
        public ReadOnlyObservableCollection<string> FullMonthNames
        {
            get { return _fullMonthNames; }
        }

        /// <summary>
        /// Gets the weekday names (read-only).
        /// </summary>
        public ReadOnlyObservableCollection<string> FullDayNames
        {
            get { return _fullDayNames; }
        }

        /// <summary>
        /// Adopts the scheduler storage's Info as the backing store, first copying the current
        /// settings into it unless it is already the same object. Deactivate runs first so the old
        /// wrappers stop writing into the old Info.
        /// </summary>
        internal void SetOwner(object value)
        {
            Deactivate();

            C1Scheduler locator = value as C1Scheduler;
            if (locator != null && locator.DataStorage.Info != _info)
                locator.DataStorage.Info.CopyFrom(_info);
            if (locator != null)
                _info = locator.DataStorage.Info;

            newHolidays();
            OnPropertyChanged("Holidays");

            newWeekendExceptions();
            OnPropertyChanged("WeekendExceptions");
        }

        #endregion

        #region handling p.c.

        /// <summary>
        /// Only Add and Remove are mirrored into _info. Other actions still raise PropertyChanged
        /// but leave _info as it was.
        /// </summary>
        void _weekendExceptions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (DateTime d in e.NewItems)
                        _info.WeekendExceptions.Add(d);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (DateTime d in e.OldItems)
                        _info.WeekendExceptions.Remove(d);
                    break;
            }
            OnPropertyChanged("WeekendExceptions");
        }

        /// <summary>
        /// Only Add and Remove are mirrored into _info. Other actions still raise PropertyChanged
        /// but leave _info as it was.
        /// </summary>
        void _holidays_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (DateTime d in e.NewItems)
                        _info.Holidays.Add(d);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (DateTime d in e.OldItems)
                        _info.Holidays.Remove(d);
                    break;
            }
            OnPropertyChanged("Holidays");
        }

        #endregion

        #region implementation

        /// <summary>
        /// Names come from the Gregorian variant of the culture. MonthNames always has 13 entries,
        /// so the loop stops at the calendar's month count. For a 12-month year that is entries 0
        /// to 11, leaving out the empty 13th name.
        /// </summary>
        void CultureChanged()
        {
            CultureInfo ciNeutral = DateTimeUtils.GetGregorianCulture(Culture);
            var calendar = ciNeutral.Calendar;
            int monthsCount = calendar.GetMonthsInYear(calendar.GetYear(DateTime.Today));

            // The clear and the refill are bracketed in one update so observers see the list
            // rebuilt as a batch rather than item by item.
            _fullMonthNamesInternal.BeginUpdate();
            _fullMonthNamesInternal.Clear();
            string[] monthNames = ciNeutral.DateTimeFormat.MonthNames;
            for (int i = 0; i < monthsCount; ++i)
                _fullMonthNamesInternal.Add(monthNames[i]);
            _fullMonthNamesInternal.EndUpdate();

            _fullDayNamesInternal.BeginUpdate();
            _fullDayNamesInternal.Clear();
            // Day names follow the order of DayOfWeekConverter.AllWeekDays, not the culture's
            // first day of week or WeekStart.
            foreach (DayOfWeek day in DayOfWeekConverter.AllWeekDays)
                _fullDayNamesInternal.Add(CalendarInfo.GetDayOfWeekName(day, ciNeutral));
            _fullDayNamesInternal.EndUpdate();
        }

        #endregion
    }


    /// <summary>
    /// Represents a converter that converts <see cref="String"/> to and from <see cref="WorkDays"/>.
    /// </summary>
    public class WorkDaysConverter : TypeConverter
    {
        /// <summary>
        /// Gets a value indicating whether this converter can convert an object in the specified
        /// source type to native type of the converter using the context.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            return false;
        }

        /// <summary>
        /// Converts the given object to native type of the converter.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
                return FromString((string)value); ;
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using
        /// the specified context.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType != typeof(string))
                return false;
            return true;
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context
        /// and culture information.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
                return ToString((WorkDays)value);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Parses a comma-separated list with the invariant culture, trimming each entry. Repeated
        /// days are dropped, keeping first-seen order. For example, "Monday, Friday, Monday" gives
        /// Monday, Friday. s must not be null, or Split throws.
        /// </summary>
        internal static WorkDays FromString(string s)
        {
            WorkDays result = new WorkDays();
            DayOfWeekConverter doConverter = new DayOfWeekConverter();
            char[] charSeparator = new char[] { ',' };
            CultureInfo ci = CultureInfo.InvariantCulture;

            string[] days = s.Split(charSeparator);
            foreach (string day in days)
            {
                DayOfWeek dow = (DayOfWeek)doConverter.ConvertFrom(null, ci, day.Trim());
                if (result.Contains(dow) == false)
                    result.Add(dow);
            }

            return result;
        }
        /// <summary>
        /// Writes the days comma-separated with no spaces, in list order, so the output parses back
        /// with FromString. An empty list gives an empty string.
        /// </summary>
        internal static string ToString(WorkDays days)
        {
            char charSeparator = ',';
            DayOfWeekConverter doConverter = new DayOfWeekConverter();
            CultureInfo ci = CultureInfo.InvariantCulture;

            StringBuilder sb = new StringBuilder();
            foreach (DayOfWeek dow in days)
            {
                sb.Append(doConverter.ConvertTo(null, ci, dow, typeof(string)));
                sb.Append(charSeparator);
            }
            // Drops the separator appended after the last day.
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);

            return sb.ToString();
        }
    }
}
