/*
 * Builds and maintains one month's grid for a calendar: 42 day slots starting on the culture's
 * week start, one week-number slot per row, and month and year drop-downs. The owning C1Calendar
 * passed to the internal constructor supplies style, templates, panels and the calendar helper
 * through property propagators, plus a two-way binding on the selected date. RebuildSlots
 * regenerates the slots in one deferred batch and then queues RefreshSlots on the dispatcher.
 * RefreshSlots recomputes the month range, refreshes both drop-down lists and copies selected,
 * bolded and enabled state from the owner. A drop-down selection raises "SelectedValue" on a
 * DateTimeInfoCollection, which this item turns into a month offset for the owner's
 * SetCurrentMonth.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Automation.Peers;
using Media = System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Globalization;

using C1.Util.Localization;

namespace FennoRa.Schedule
{
   /// <summary>
   /// Represents a control that enables a user to select a month/year from
   /// specified range.
   /// </summary>
   [TemplatePart(Name = "PART_YearsComboBox", Type = typeof(ComboBox))]
   [TemplatePart(Name = "PART_MonthsComboBox", Type = typeof(ComboBox))]
   public class C1CalendarItem
 : CalendarBase, IDisposable
    {
        /// <summary>
        /// Identifies the <see cref="C1CalendarItem.C1Calendar"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty C1CalendarProperty = DependencyProperty.Register("C1Calendar", typeof(C1Calendar), typeof(C1CalendarItem), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="C1CalendarItem.GenerateAdjacentPreviousMonthDays"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GenerateAdjacentPreviousMonthDaysProperty =
            DependencyProperty.Register("GenerateAdjacentPreviousMonthDays", typeof(bool), typeof(C1CalendarItem), new PropertyMetadata(false, OnGenerateAdjacentDaysChanged));
        /// <summary>
        /// Identifies the <see cref="GenerateAdjacentNextMonthDays"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GenerateAdjacentNextMonthDaysProperty =
            DependencyProperty.Register("GenerateAdjacentNextMonthDays", typeof(bool), typeof(C1CalendarItem), new PropertyMetadata(false, OnGenerateAdjacentDaysChanged));
        /// <summary>
        /// Identifies the <see cref="ShowPreviousButton"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowPreviousButtonProperty =
            DependencyProperty.Register("ShowPreviousButton", typeof(bool), typeof(C1CalendarItem), new PropertyMetadata(true));
        /// <summary>
        /// Identifies the <see cref="ShowNextButton"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowNextButtonProperty =
            DependencyProperty.Register("ShowNextButton", typeof(bool), typeof(C1CalendarItem), new PropertyMetadata(true));
        /// <summary>
        /// Identifies the <see cref="MonthFullName"/> dependency property.
        /// </summary>
        private static readonly DependencyProperty MonthFullNameProperty =
            DependencyProperty.Register("MonthFullName", typeof(string), typeof(C1CalendarItem), new PropertyMetadata(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DateTime.Today.Month)));

        /// <summary>
        /// Cached peer; when the factory returns null it stays null, so the factory is asked again
        /// on every call.
        /// </summary>
        private AutomationPeer _peer;
        /// <summary>
        /// The deferrable collections are the mutable stores; the read-only wrappers built over
        /// them in the constructor are what the DaySlots and WeekNumbers properties expose.
        /// </summary>
        private readonly DeferrableObservableCollection<DaySlot> _daySlotsBase;
        private readonly ReadOnlyObservableCollection<DaySlot> _daySlots;
        private readonly DeferrableObservableCollection<WeekNumberSlot> _weekNumbersBase;
        private readonly ReadOnlyObservableCollection<WeekNumberSlot> _weekNumbers;

        /// <summary>
        /// Each propagator copies one property of the owner onto this item; all of them are
        /// disposed and nulled in Dispose.
        /// </summary>
        private PropertyPropagator _dayOfWeekSlotTemplatePropagator;
        private PropertyPropagator _daySlotTemplatePropagator;
        private PropertyPropagator _stylePropagator;
        private PropertyPropagator _daysPanelPropagator;
        private PropertyPropagator _daySlotStylePropagator;
        private PropertyPropagator _daysOfWeekPanelPropagator;
        private PropertyPropagator _dayOfWeekSlotStylePropagator;
        private PropertyPropagator _calHelperPropagator;

        /// <summary>
        /// First and last day of the displayed month, set by RebuildSlots and RefreshSlots. While
        /// the first is still DateTime.MinValue, DateTimeInfoCollection.Update does nothing, so
        /// both drop-down lists stay empty until the first rebuild.
        /// </summary>
        internal DateTime _firstMonthDate;
        internal DateTime _lastMonthDate;

        private DateTimeInfoCollection _months;
        private DateTimeInfoCollection _years;
        /// <summary>
        /// Six rows of seven days. A 31-day month preceded by up to six days of the prior month
        /// needs at most 37 cells, so every month fits.
        /// </summary>
        private const int _daySlotCount = 42;

        /// <summary>
        /// Set while RebuildSlots runs, so the month and year handlers don't navigate the owner in
        /// response to changes made during a rebuild.
        /// </summary>
        private bool _rebuildingSlots;
        internal C1CalendarItemPresenter _presenter;

        private ComboBox _cmbMonth;
        private ComboBox _cmbYear;
        private Panel _panelMonthYear;

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (_peer == null)
                _peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1CalendarItem));
            if (_peer == null)
                return base.OnCreateAutomationPeer();
            return _peer;
        }

        /// <summary>
        /// Gets a C1Calendar owning this C1CalendarItem.
        /// </summary>     
        [C1Category("Misc")]
        [C1Description("C1CalendarItem.C1Calendar", "Gets a C1Calendar owning this C1CalendarItem.")]
        public C1Calendar C1Calendar
        {
            get
            {
                return (C1Calendar)GetValue(C1CalendarProperty);
            }
        }

        /// <summary>
        /// Determines whether the previous month days should be displayed.
        /// </summary>
        [C1Description("C1CalendarItem.GenerateAdjacentPreviousMonthDays", "Determines whether the previous month days should be displayed.")]
        [C1Category("Behavior")]
        public bool GenerateAdjacentPreviousMonthDays
        {
            get { return (bool)GetValue(GenerateAdjacentPreviousMonthDaysProperty); }
            set { SetValue(GenerateAdjacentPreviousMonthDaysProperty, value); }
        }

        /// <summary>
        /// Shared by both adjacent-days properties. Toggling either one regenerates the whole grid,
        /// because it decides whether out-of-month cells carry a date.
        /// </summary>
        private static void OnGenerateAdjacentDaysChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1CalendarItem)d).RebuildSlots(true);
        }

        /// <summary>
        /// Determines whether the next month days should be displayed.
        /// </summary>
        [C1Description("C1CalendarItem.GenerateAdjacentNextMonthDays", "Determines whether the next month days should be displayed.")]
        [C1Category("Behavior")]
        public bool GenerateAdjacentNextMonthDays
        { 
            get { return (bool)GetValue(GenerateAdjacentNextMonthDaysProperty); }
            set { SetValue(GenerateAdjacentNextMonthDaysProperty, value); }
        }

        /// <summary>
        /// Determines whether to show the previous month navigation button.
        /// </summary>          
        [C1Category("Behavior")]
        [C1Description("C1CalendarItem.ShowPreviousButton", "Determines whether to show the previous month navigation button.")]
        [DefaultValue(true)]
        public bool ShowPreviousButton
        {
            get
            {
                return (bool)this.GetValue(ShowPreviousButtonProperty);
            }
            set
            {
                SetValue(ShowPreviousButtonProperty, value);
            }
        }

        [C1Category("DateTime")]
        [C1Description("C1CalendarItem.MonthFullName", "Gets a full name of a month currently represented by calendar taking into account current culture.")]
        public string MonthFullName
        {
            get
            {
                return (string)this.GetValue(MonthFullNameProperty);
            }
        }
       
        /// <summary>
        /// Determines whether to show the next month navigation button.
        /// </summary>
        [C1Description("C1CalendarItem.ShowNextButton", "Determines whether to show the next month navigation button.")]
        [DefaultValue(true)]
        [C1Category("Behavior")]
        public bool ShowNextButton
        {
            get
            {
                return (bool)this.GetValue(ShowNextButtonProperty);
            }
            set
            {
                SetValue(ShowNextButtonProperty, value);
            }
        }

        internal C1CalendarItem(C1Calendar owner)
        {
            // The default style key and local tab navigation are set before the owner is checked,
            // so they apply even when the constructor throws.
            this.DefaultStyleKey = typeof(C1CalendarItem);
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Local);
            if (owner == null)
                throw new ArgumentNullException("owner");

            _daySlotsBase = new DeferrableObservableCollection<DaySlot>();
            _daySlots = new ReadOnlyObservableCollection<DaySlot>(_daySlotsBase);

            _weekNumbersBase = new DeferrableObservableCollection<WeekNumberSlot>();
            _weekNumbers = new ReadOnlyObservableCollection<WeekNumberSlot>(_weekNumbersBase);

            // The months list steps one month and the years list twelve. Both are built here while
            // _firstMonthDate is still MinValue, so their Update calls return at once and the
            // lists start empty.
            _months = new DateTimeInfoCollection(this, 1);
            _years = new DateTimeInfoCollection(this, 12);
            _months.PropertyChanged += new PropertyChangedEventHandler(_months_PropertyChanged);
            _years.PropertyChanged += new PropertyChangedEventHandler(_years_PropertyChanged);

            // The owner must be stored before anything reads the C1Calendar property, for example
            // DropDownItemCount in DateTimeInfoCollection.Update.
            SetValue(C1CalendarProperty, owner);
            _calHelperPropagator = new PropertyPropagator(owner, C1CalendarItem.CalendarHelperProperty, "CalendarHelper", this, C1CalendarItem.CalendarHelperProperty);
            // Any local value is cleared first, so the two-way binding to the owner's SelectedDate
            // becomes the only source and writes flow back to the owner.
            ClearValue(SelectedDateProperty);
            Binding bSelectedDate = new Binding().From(owner, x => x.SelectedDate, null);
            bSelectedDate.Mode = BindingMode.TwoWay;
            BindingOperations.SetBinding(this, SelectedDateProperty, bSelectedDate);

            // The owner's MonthCalendarStyle becomes this item's Style. The remaining propagators
            // copy same-named CalendarBase properties one to one.
            this._stylePropagator = new PropertyPropagator(owner, C1Calendar.MonthCalendarStyleProperty, "MonthCalendarStyle",
                this, Control.StyleProperty);
            this._daysPanelPropagator = new PropertyPropagator(owner, CalendarBase.DaysPanelProperty, "DaysPanel",
                this, CalendarBase.DaysPanelProperty);
            this._daySlotTemplatePropagator = new PropertyPropagator(owner, CalendarBase.DaySlotTemplateProperty, "DaySlotTemplate",
                this, CalendarBase.DaySlotTemplateProperty);
            this._daySlotStylePropagator = new PropertyPropagator(owner, CalendarBase.DaySlotStyleProperty, "DaySlotStyle",
                this, CalendarBase.DaySlotStyleProperty);
            this._daysOfWeekPanelPropagator = new PropertyPropagator(owner, CalendarBase.DaysOfWeekPanelProperty, "DaysOfWeekPanel",
                this, CalendarBase.DaysOfWeekPanelProperty);
            this._dayOfWeekSlotTemplatePropagator = new PropertyPropagator(owner, CalendarBase.DayOfWeekSlotTemplateProperty, "DayOfWeekSlotTemplate",
                this, CalendarBase.DayOfWeekSlotTemplateProperty);           
            this._dayOfWeekSlotStylePropagator = new PropertyPropagator(owner, CalendarBase.DayOfWeekSlotStyleProperty, "DayOfWeekSlotStyle",
               this, CalendarBase.DayOfWeekSlotStyleProperty);
        }

        [Browsable(false)]
        public C1CalendarItem()
        {
        }       

        [Browsable(false)]
        public DateTimeInfoCollection Months
        {
            get
            {
                return _months;
            }
        }

        [Browsable(false)]
        public DateTimeInfoCollection Years
        {
            get
            {
                return _years;
            }
        }

        protected override bool SyncRepresentationToDateTime
        {
            get
            {
                return false;
            }
        }

        [Browsable(false)]
        internal ReadOnlyObservableCollection<DaySlot> DaySlots
        {
            get
            {
                return _daySlots;
            }
        }

        [Browsable(false)]
        internal ReadOnlyObservableCollection<WeekNumberSlot> WeekNumbers
        {
            get
            {
                return _weekNumbers;
            }
        }

        protected override void OnMonthChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnMonthChanged(e);
            // Keeps MonthFullName in step with every month change, not only with full rebuilds.
            this.UpdateMonthFullName((int)e.NewValue);
        }

        /// <summary>
        /// When no calendar helper is set, the name stays as it was. Its registered default is the
        /// current culture's name for the month that was current at type load.
        /// </summary>
        private void UpdateMonthFullName(int newMonth)
        {
            if (this.CalendarHelper != null)
            {
                SetValue(MonthFullNameProperty, this.CalendarHelper.Culture.DateTimeFormat.GetMonthName(newMonth));
            }
        }

        /// <summary>
        /// Returns without work until the item is initialized, or once it is disposed or has no
        /// calendar helper. Example with Sunday as week start: June 2024 begins on a Saturday, so
        /// cur walks back to May 26. lastDay is May 26 plus 42 days, which is July 7, so slots
        /// cover May 26 through July 6, exclusive of July 7.
        /// </summary>
        internal override void RebuildSlots(bool full)
        {
            if (!this.IsInitializedInternal || this.IsDisposed || this.CalendarHelper == null)
                return;

            // Reorders the drop-downs for the helper's culture before the slots are regenerated,
            // since that culture may have changed.
            this.HonorYearMonthPattern();
            this.UpdateMonthFullName(this.Month);

            this._rebuildingSlots = true;

            int y = this.Year;
            int m = this.Month;

            this._firstMonthDate = new DateTime(y, m, 1);
            this._lastMonthDate = new DateTime(y, m, DateTime.DaysInMonth(y, m));

            DateTime cur = this._firstMonthDate;
            DayOfWeek firstDay = this.CalendarHelper.WeekStart;
            System.Globalization.Calendar calendar = this.CalendarHelper.Culture.Calendar;
            CalendarWeekRule calendarWeekRule = this.CalendarHelper.Culture.DateTimeFormat.CalendarWeekRule;

            // go to week start
            while (cur.DayOfWeek != firstDay)
                cur = cur.AddDays(-1);

            DateTime lastDay = cur.AddDays(_daySlotCount);

            var generateAdjacentPreviousDays = this.GenerateAdjacentPreviousMonthDays;
            var generateAdjacentNextDays = this.GenerateAdjacentNextMonthDays;

            // Notifications are held back until EndUpdate, so bound views see one change instead
            // of 42. The finally block ends deferral even if building a slot throws.
            this._daySlotsBase.BeginUpdate();
            this._weekNumbersBase.BeginUpdate();

            try
            {
                _weekNumbersBase.Clear();
                _daySlotsBase.Clear();

                // generate days
                for (; cur < lastDay; cur = cur.AddDays(1))
                {
                    DaySlot dslot;
                    // Out-of-month cells become empty slots that keep only their weekday, unless
                    // the matching adjacent-days flag is on. In that case they get a full date
                    // like in-month cells.
                    if ((cur < this._firstMonthDate && !generateAdjacentPreviousDays) ||
                        (cur > this._lastMonthDate && !generateAdjacentNextDays))
                    {
                        dslot = new DaySlot(cur.DayOfWeek, this);
                    }
                    else
                    {
                        dslot = new DaySlot(cur, this);
                    }
                    this._daySlotsBase.Add(dslot);

                    // One week-number slot per row, created at each week-start cell. The flag
                    // marks rows that begin after the month's last day while next-month days are
                    // hidden, so such a row holds only empty cells.
                    if (cur.DayOfWeek == firstDay)
                    {
                        this._weekNumbersBase.Add(new WeekNumberSlot(cur, cur > this._lastMonthDate && !generateAdjacentNextDays, this));
                    }
                }
            }
            finally
            {
                this._weekNumbersBase.EndUpdate();
                this._daySlotsBase.EndUpdate();
            }

            // Selection, bold and enabled state are filled in later on the dispatcher. That
            // refresh also rebuilds the month and year lists for the new month.
            PlatformIndependent.C1BeginInvoke(this, () =>
            {
                this.RefreshSlots(true);
            });

            // Cleared right after queuing, so the queued refresh runs with the flag already off.
            this._rebuildingSlots = false;
            // Asks WPF to re-evaluate command CanExecute, so navigation commands reflect the new
            // month.
            CommandManager.InvalidateRequerySuggested();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _cmbMonth = this.GetTemplateChild("PART_MonthsComboBox") as ComboBox;
            _cmbYear = this.GetTemplateChild("PART_YearsComboBox") as ComboBox;
            // The two drop-downs are reordered by culture only when both exist and share the same
            // Panel parent.
            if (_cmbMonth != null && _cmbYear!=null)
            {
                var _panel = _cmbMonth.Parent as Panel;
                if (_cmbYear.Parent == _panel)
                {
                    _panelMonthYear = _panel;
                    HonorYearMonthPattern();
                }
            }

            if (_cmbMonth != null)
            {
                _cmbMonth.ItemsSource = _months.Collection;
                UpdateCmbMonth();
                // SelectedIndex is -1 while the selection is cleared, for example when the bound
                // list is rebuilt. Such events are ignored so they don't push a null into the
                // model.
                _cmbMonth.SelectionChanged += (sender, e) => { 
                    if (_cmbMonth.SelectedIndex != -1)
                        _months.SelectedValue = (DateTimeInfo)_cmbMonth.SelectedValue; 
                };
            }
            if (_cmbYear != null)
            {
                _cmbYear.ItemsSource = _years.Collection;
                UpdateCmbYear();
                _cmbYear.SelectionChanged += (sender, e) => { if (_cmbYear.SelectedIndex != -1) _years.SelectedValue = (DateTimeInfo)_cmbYear.SelectedValue; };
            }
        }

        /// <summary>
        /// Copies the model's selection into the combo box. A null selection leaves the combo box
        /// unchanged.
        /// </summary>
        private void UpdateCmbMonth()
        {
            if (_cmbMonth != null && _months.SelectedValue != null)
                _cmbMonth.SelectedValue = _months.SelectedValue;
        }

        /// <summary>
        /// Example: the grid shows March 2024 and the user picks January 2025. The offset is
        /// (2025-2024)*12 + 1 - 3 = 10, so the owner moves ten months ahead. A zero offset is
        /// skipped, and the combo box is resynced on any property change, including Update's
        /// all-properties notification.
        /// </summary>
        private void _months_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsInitializedInternal)
            {
                if (!_rebuildingSlots && e.PropertyName == "SelectedValue")
                {
                    DateTime selectedMonth = _months.SelectedValue.BaseDateTime;

                    int offset = (selectedMonth.Year - _firstMonthDate.Year) * 12 + selectedMonth.Month - _firstMonthDate.Month;
                    if (offset != 0)
                        this.C1Calendar.SetCurrentMonth(offset);
                }
                UpdateCmbMonth();
            }
        }

        private void UpdateCmbYear()
        {
            if (_cmbYear != null && _years.SelectedValue != null)
                _cmbYear.SelectedValue = _years.SelectedValue;
        }

        /// <summary>
        /// Year entries carry the current month, so picking one keeps the month and changes only
        /// the year. A value outside MinDate..MaxDate is clamped to the first day of the boundary
        /// month. Example: with MaxDate in August 2030, picking June 2031 goes to August 2030.
        /// </summary>
        private void _years_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsInitializedInternal)
            {
                if (!_rebuildingSlots && e.PropertyName == "SelectedValue")
                {
                    DateTime selectedMonth = _years.SelectedValue.BaseDateTime;
                    if (selectedMonth < this.MinDate)
                    {
                        selectedMonth = new DateTime(this.MinDate.Year, this.MinDate.Month, 1);
                    }
                    else if (selectedMonth > this.MaxDate)
                    {
                        selectedMonth = new DateTime(this.MaxDate.Year, this.MaxDate.Month, 1);
                    }
                    int offset = (selectedMonth.Year - _firstMonthDate.Year) * 12 + (selectedMonth.Month - _firstMonthDate.Month);
                    if (offset != 0)
                        this.C1Calendar.SetCurrentMonth(offset);
                }
                UpdateCmbYear();
            }
        }

        /// <summary>
        /// Compares the first 'y' in either case with the first capital 'M' in the culture's
        /// year-month pattern. For "MMMM yyyy" the indexes are 5 and 0, so month comes first. For
        /// "yyyy MMMM" they are 0 and 5, so year comes first. With no 'M' the index is -1, which
        /// selects month first; with no 'y', year first. The combo boxes are moved only when their
        /// current order disagrees, and each is aligned toward the other.
        /// </summary>
        private void HonorYearMonthPattern()
        {
            if (_panelMonthYear != null && CalendarHelper != null)
            {
                string pattern = CalendarHelper.Culture.DateTimeFormat.YearMonthPattern;
                if (pattern.IndexOf("y", StringComparison.OrdinalIgnoreCase) < pattern.IndexOf("M"))
                {
                    if (_panelMonthYear.Children.IndexOf(_cmbMonth) < _panelMonthYear.Children.IndexOf(_cmbYear))
                    {
                        _cmbMonth.HorizontalAlignment = HorizontalAlignment.Right;
                        _cmbYear.HorizontalAlignment = HorizontalAlignment.Left;
                        _panelMonthYear.Children.Remove(_cmbMonth);
                        _panelMonthYear.Children.Remove(_cmbYear);
                        _panelMonthYear.Children.Add(_cmbYear);
                        _panelMonthYear.Children.Add(_cmbMonth);
                    }
                }
                else
                {
                    if (_panelMonthYear.Children.IndexOf(_cmbYear) < _panelMonthYear.Children.IndexOf(_cmbMonth))
                    {
                        _cmbMonth.HorizontalAlignment = HorizontalAlignment.Left;
                        _cmbYear.HorizontalAlignment = HorizontalAlignment.Right;
                        _panelMonthYear.Children.Remove(_cmbMonth);
                        _panelMonthYear.Children.Remove(_cmbYear);
                        _panelMonthYear.Children.Add(_cmbMonth);
                        _panelMonthYear.Children.Add(_cmbYear);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the month range before UpdateMinMaxDateForMonthCalendar and the list updates,
        /// because both depend on Year and Month possibly changed since the slots were built.
        /// </summary>
        internal void RefreshSlots(bool updateMonthsYears)
        {
            if (this.IsDisposed)
                return;

            if (updateMonthsYears)
            {
                // update date range and month/year navigation for the current month
                int y = this.Year;
                int m = this.Month;

                this._firstMonthDate = new DateTime(y, m, 1);
                this._lastMonthDate = new DateTime(y, m, DateTime.DaysInMonth(y, m));

                this.C1Calendar.UpdateMinMaxDateForMonthCalendar(this);

                _months.Update();
                _years.Update();
            }

            // update dates
            int cnt = this._daySlotsBase.Count;
            for (int i = 0; i < cnt; i++)
            {
                DaySlot d = this._daySlotsBase[i];
                if (!d.Empty)
                {
                    DateTime date = d.Date.Value;
                    if (i - date.Day >= -1)
                    {
                        if (date.Month != this.Month || date.Year != this.Year)
                        {
                            RebuildSlots(true);
                            return;
                        }
                        break;
                    }
                }
            }

            // Selected and bolded flags are updated only when both owner collections exist.
            // Otherwise the slots keep their earlier flags.
            var selectedDates = this.C1Calendar.SelectedDates;
            var boldedDates = this.C1Calendar.BoldedDates;

            // update properties from calendar
            if (selectedDates != null && boldedDates != null)
            {
                for (int i = 0; i < cnt; i++)
                {
                    DaySlot d = this._daySlotsBase[i];
                    if (!d.Empty)
                    {
                        DateTime date = d.Date.Value;
                        d.SetIsSelected(selectedDates.Contains(date));
                        d.SetIsBolded(boldedDates.Contains(date));
                    }
                }
            }

            // A day is enabled only inside the owner's MinDate..MaxDate range, both ends
            // inclusive.
            DateTime minDate = this.C1Calendar.MinDate;
            DateTime maxDate = this.C1Calendar.MaxDate;

            for (int i = 0; i < cnt; i++)
            {
                DaySlot d = this._daySlotsBase[i];
                if (!d.Empty)
                {
                    DateTime date = d.Date.Value;
                    d.SetIsEnabled(date >= minDate && date <= maxDate);
                }
            }
        }

        #region IDisposable
        /// <summary>
        /// Standard dispose pattern. The finalizer is suppressed because all cleanup happens here.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // IsDisposed is set first, so repeated calls do nothing and later RebuildSlots or
                // RefreshSlots calls return at once.
                if (!this.IsDisposed)
                {
                    this.IsDisposed = true;
                    this.Loaded -= Calendar_Loaded;
                    // Unhooks the list handlers, so later list updates no longer navigate the
                    // owner.
                    this._months.PropertyChanged -= _months_PropertyChanged;
                    this._years.PropertyChanged -= _years_PropertyChanged;

                    DisposePropagator(ref this._calHelperPropagator);
                    DisposePropagator(ref this._stylePropagator);
                    DisposePropagator(ref this._daysPanelPropagator);
                    DisposePropagator(ref this._daySlotTemplatePropagator);
                    DisposePropagator(ref this._daySlotStylePropagator);
                    
                    DisposePropagator(ref this._daysOfWeekPanelPropagator);
					DisposePropagator(ref this._dayOfWeekSlotTemplatePropagator);
					DisposePropagator(ref this._dayOfWeekSlotStylePropagator); 
                    
                    // Clearing the helper also makes RebuildSlots and UpdateMonthFullName bail out
                    // if they are reached after disposal.
                    this.CalendarHelper = null;

                    if (this._presenter != null)
                    {
                        this._presenter.DetachFromCalendar(this);
                        this._presenter = null;
                    }

                    this.ClearValue(SelectedDateProperty);

                    // The owner reference is cleared last, after the selected-date binding that
                    // points at it is removed.
                    this.ClearValue(C1CalendarProperty);
                }
            }
        }

        /// <summary>
        /// Takes the field by reference so it can be set to null, which makes a second call a
        /// no-op.
        /// </summary>
        internal static void DisposePropagator(ref PropertyPropagator propagator)
        {
            if (propagator != null)
            {
                propagator.Dispose();
                propagator = null;
            }
        }
        #endregion

        #region Inner classes
        /// <summary>
        /// A window of first-of-month dates around the displayed month, spaced _step months apart:
        /// one for the month list, twelve for the year list. It holds up to DropDownItemCount
        /// entries and is clipped to the owner's MinDate and MaxDate. The entry equal to the
        /// displayed month becomes SelectedValue.
        /// </summary>
        public class DateTimeInfoCollection : INotifyPropertyChanged
        {
            private int _step = 1;
            private DateTimeInfo _selectedValue;
            private ObservableCollection<DateTimeInfo> _list = new ObservableCollection<DateTimeInfo>();
            private C1CalendarItem _owner;
            private ReadOnlyObservableCollection<DateTimeInfo> _collection;

            internal DateTimeInfoCollection(C1CalendarItem owner, int step)
            {
                _owner = owner;
                _step = step;

                this.Update();

                _collection = new ReadOnlyObservableCollection<DateTimeInfo>(_list);
            }

            /// <summary>
            /// Example for months with DropDownItemCount 12 (fim 6), June 2024 shown and wide
            /// limits: start is December 2023 and end is start plus 11 months, giving December 2023
            /// through November 2024. For years, start is June 2018 and end is plus 143 months (May
            /// 2030), giving June 2018 through June 2029, twelve entries.
            /// </summary>
            internal void Update()
            {
                // Returns before the list is cleared, so nothing is built until the owner's first
                // month date is set.
                if (this._owner._firstMonthDate == DateTime.MinValue)
                    return;

                // Cleared before the helper check, so a missing helper leaves an empty list.
                _list.Clear();

                CalendarHelper ch = this._owner.CalendarHelper;
                if (ch == null)
                    return;

                DateTime curDate = this._owner._firstMonthDate;
                DateTime minDate = this._owner.MinDate;
                DateTime maxDate = this._owner.MaxDate;
                int diy = this._owner.C1Calendar.DropDownItemCount;
                int fim = diy / 2;

                DateTime start;
                bool startBoundsRespected = false;

                // Fewer than fim steps remain between MinDate and the current month, so the window
                // starts at MinDate. For years it uses the current month, so entries stay on the
                // current month.
                if (minDate.AddMonths(_step * fim) > curDate)
                {
                    startBoundsRespected = true;
                    start = new DateTime(minDate.Year, _step == 12 ? curDate.Month : minDate.Month, 1);
                }
                else
                {
                    start = curDate.AddMonths(-_step * fim);
                }

                DateTime end;

                // Fewer than diy steps fit between start and MaxDate, so the window ends at
                // MaxDate. It is then moved back to keep diy entries, but never before MinDate.
                if (maxDate.AddMonths(-_step * diy) < start)
                {
                    end = new DateTime(maxDate.Year, _step == 12 ? curDate.Month : maxDate.Month, 1);

                    if (!startBoundsRespected)
                    {
                        if (minDate.AddMonths(_step * diy) > start)
                        {
                            start = new DateTime(minDate.Year, _step == 12 ? curDate.Month : minDate.Month, 1);
                        }
                        else
                        {
                            start = end.AddMonths(-_step * (diy - 1));
                        }
                    }
                }
                else
                {
                    // Subtracting one month leaves the end just short of the next step, so the
                    // loop below yields exactly diy entries.
                    end = start.AddMonths(_step * diy - 1);
                }

                for (; start <= end; start = start.AddMonths(_step))
                {
                    DateTimeInfo mi = new DateTimeInfo(start, ch);
                    _list.Add(mi);
                    // Dates are first-of-month values, so equality finds the displayed month when
                    // it falls on the window's step sequence.
                    if (start == curDate)
                        _selectedValue = mi;
                }

                // An empty property name signals that every property changed. The item's handlers
                // then resync the combo boxes but don't navigate, since the name is not
                // "SelectedValue".
                OnPropertyChanged(new PropertyChangedEventArgs(String.Empty));
            }         

            public DateTimeInfo SelectedValue
            {
                get
                {
                    return _selectedValue;
                }
                set
                {
                    // Ignores the current value and any value not in the present list. Only a real
                    // change raises "SelectedValue", which the item turns into navigation.
                    if (_selectedValue != value && _list.Contains(value))
                    {
                        _selectedValue = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("SelectedValue"));
                    }
                }
            }

            public ReadOnlyObservableCollection<DateTimeInfo> Collection
            {
                get
                {
                    return _collection;
                }
            }

            #region INotifyPropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged(PropertyChangedEventArgs args)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, args);
            }
            #endregion
        }

        #endregion

    }
}
