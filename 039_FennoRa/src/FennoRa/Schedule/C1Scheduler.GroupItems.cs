using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;

using C1.Util.Licensing;
using C1.Util.Localization;
using C1.C1Schedule;
using FennoRa.Schedule.Resources;

namespace FennoRa.Schedule
{
	#region C1Scheduler

	/// <summary>
	/// This class represents scheduler control.
	/// </summary>
	public partial class C1Scheduler
	{
		#region Dependency Properties

		/// <summary>
		/// Gets or sets format string used to display month name in a day headers of a Month view.
		/// </summary>
		/// <remarks>
		/// Any valid format string can be used. For example, "%M" - minimally formatted numeric
		/// value of a month, "MMM" - abbreviated name and etc.
		/// </remarks>
		[C1Category("Calendar")]
		[C1Description("C1Scheduler.MonthViewDayHeaderMonthFormat", "Gets or sets format string used to display month name in a day headers of a Month view.")]
		[DefaultValue("MMMM")]
		public string MonthViewDayHeaderMonthFormat
		{
			get
			{
				return (string)GetValue(MonthViewDayHeaderMonthFormatProperty);
			}
			set
			{
				SetValue(MonthViewDayHeaderMonthFormatProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets format string used to display day name in a day headers of a Month view.
		/// </summary>
		/// <remarks>
		/// Any valid one or two symbol format string can be used. For example, "%d" - minimally 
		/// formatted numeric value of a day of a month, "dd" - day of month formatted with leading zeros if needed.
		/// </remarks>
		[C1Category("Calendar")]
		[C1Description("C1Scheduler.MonthViewDayHeaderDayFormat", "Gets or sets format string used to display day name in a day headers of a Month view.")]
		[DefaultValue("%d")]
		public string MonthViewDayHeaderDayFormat
		{
			get
			{
				return (string)GetValue(MonthViewDayHeaderDayFormatProperty);
			}
			set
			{
				SetValue(MonthViewDayHeaderDayFormatProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets format string used to display day names in a Month view header.
		/// </summary>
		/// <remarks>
		/// Any valid format string can be used.
		/// </remarks>
		[C1Category("Calendar")]
		[C1Description("C1Scheduler.MonthViewHeaderFormat", "Gets or sets format string used to display day names in a Month view header.")]
		[DefaultValue("dddd")]
		public string MonthViewHeaderFormat
		{
			get
			{
				return (string)GetValue(MonthViewHeaderFormatProperty);
			}
			set
			{
				SetValue(MonthViewHeaderFormatProperty, value);
			}
		}
		
		/// <summary>
		/// Gets or sets time format string used to display time ruler.
		/// </summary>
		/// <remarks>
		/// Any valid format string can be used. If empty or contains invalid format, system time format is used.
		/// </remarks>
		[C1Category("Calendar")]
		[C1Description("C1Scheduler.TimeFormat", "Gets or sets time format string used to display time ruler.")]
		[DefaultValue("")]
		public string TimeFormat
		{
			get
			{
				return (string)GetValue(TimeFormatProperty);
			}
			set
			{
				SetValue(TimeFormatProperty, value);
			}
		}
		
		/// <summary>
		/// Gets or sets the 'Previous Appointment' navigation pane text.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1Scheduler.PreviousAppointmentText", "The 'Previous Appointment' navigation pane text.")]
		public string PreviousAppointmentText
		{
			get { return (string)GetValue(PreviousAppointmentTextProperty); }
			set { SetValue(PreviousAppointmentTextProperty, value); }
		}
		/// <summary>
		/// Determines whether the PreviousAppointmentText property should be persisted.
		/// </summary>
		/// <returns><b>True</b> if the property should be persisted and <b>False</b> otherwise.</returns>
		/// <remarks>
		/// This method was introduced in support for compatibility with .NET and can be invoked from generated code only.
		/// Do not use or override this method.
		/// </remarks>
		protected internal bool ShouldSerializePreviousAppointmentText()
		{
			// Only a locally set, non-empty value is persisted. Values that come from the default
			// or from a style are not.
			if (ReadLocalValue(PreviousAppointmentTextProperty) == DependencyProperty.UnsetValue)
				return false;
			return !string.IsNullOrEmpty(PreviousAppointmentText);
		}
	

		private static void OnPrevNextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1Scheduler c = d as C1Scheduler;
			// The flags record whether the current text equals the localized default string.
			if (e.Property == PreviousAppointmentTextProperty)
				c._defaultPrevText = (c.PreviousAppointmentText == C1_Schedule_MiscStrings.PreviousAppointment);
			else
				c._defaultNextText = (c.NextAppointmentText == C1_Schedule_MiscStrings.NextAppointment);

			// Null or empty text is replaced by the localized default. That SetValue re-enters
			// this callback with a non-empty value, which sets the matching flag to true.
			if (String.IsNullOrEmpty((string)e.NewValue))
			{
				if (e.Property == PreviousAppointmentTextProperty)
					c.SetValue(PreviousAppointmentTextProperty, C1_Schedule_MiscStrings.PreviousAppointment);
				else
					c.SetValue(NextAppointmentTextProperty, C1_Schedule_MiscStrings.NextAppointment);
			}
		}

		/// <summary>
		/// Gets or sets the 'Next Appointment' navigation pane text.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1Scheduler.NextAppointmentText", "The 'Next Appointment' navigation pane text.")]
		public string NextAppointmentText
		{
			get { return (string)GetValue(NextAppointmentTextProperty); }
			set { SetValue(NextAppointmentTextProperty, value); }
		}
		/// <summary>
		/// Determines whether the NextAppointmentText property should be persisted.
		/// </summary>
		/// <returns><b>True</b> if the property should be persisted and <b>False</b> otherwise.</returns>
		/// <remarks>
		/// This method was introduced in support for compatibility with .NET and can be invoked from generated code only.
		/// Do not use or override this method.
		/// </remarks>
		protected internal bool ShouldSerializeNextAppointmentText()
		{
			if (ReadLocalValue(NextAppointmentTextProperty) == DependencyProperty.UnsetValue)
				return false;
			return !string.IsNullOrEmpty(NextAppointmentText);
		}


		/// <summary>
		/// Gets or sets the default value for the <see cref="SchedulerGroupItem.Name" /> property.
		/// </summary>
		[C1Description("C1Scheduler.EmptyGroupName", "Gets or sets the default value for the SchedulerGroupItem.Name property.")]
		[C1Category("Appearance")]
		public string EmptyGroupName
		{
			get { return (string)GetValue(EmptyGroupNameProperty); }
			set { SetValue(EmptyGroupNameProperty, value); }
		}
		/// <summary>
		/// Determines whether the EmptyGroupName property should be persisted.
		/// </summary>
		/// <returns><b>True</b> if the property should be persisted and <b>False</b> otherwise.</returns>
		/// <remarks>
		/// This method was introduced in support for compatibility with .NET and can be invoked from generated code only.
		/// Do not use or override this method.
		/// </remarks>
		protected internal bool ShouldSerializeEmptyGroupName()
		{
			if (ReadLocalValue(EmptyGroupNameProperty) == DependencyProperty.UnsetValue)
				return false;
			return !string.IsNullOrEmpty(EmptyGroupName);
		}

		private static void OnEmptyGroupNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1Scheduler c = d as C1Scheduler;
			// As with the navigation texts, an empty name reverts to the localized default, and
			// the flag tracks whether the default is in use.
			c._defaultEmptyGroupName = (c.EmptyGroupName == C1_Schedule_MiscStrings.EmptyGroupName);
			if (String.IsNullOrEmpty((string)e.NewValue))
				c.SetValue(EmptyGroupNameProperty, C1_Schedule_MiscStrings.EmptyGroupName);
		}

		#endregion Dependency Properties

		#region Comparers

		/// <summary>
		/// Gets or sets comparer object used to compare appointments.
		/// </summary>
		/// <remarks>
		/// If not specified, the appointments are compared using Start and Subject properties.
		/// </remarks>
		[Browsable(false)]
		public Comparison<Appointment> AppointmentComparison
		{
			get
			{
				// The default comparison is created lazily. Assigning null restores it on the next
				// get.
				if (_appointmentComparison == null)
				{
					_appointmentComparison = new Comparison<Appointment>(this.Compare);
				}
				return _appointmentComparison;
			}
			set
			{
				_appointmentComparison = value;
			}
		}

		/// <summary>
		/// Compares two <see cref="Appointment"/> objects.
		/// </summary>
		/// <param name="x">First appointment to compare.</param>
		/// <param name="y">Second appointment to compare.</param>
		/// <returns>Zero if x == y; value less then zero if x&lt;y; value greater then zero if x&gt;y.</returns>
		public int Compare(Appointment x, Appointment y)
		{
			// Appointments are ordered by Start. Ties are broken by Subject, compared
			// case-insensitively in the calendar's culture.
			int res = x.Start.CompareTo(y.Start);
			if (res == 0)
				res = string.Compare(x.Subject, y.Subject, this.CalendarHelper.Culture, CompareOptions.IgnoreCase);
			return res;
		}

		/// <summary>
		/// Gets or sets comparer object used to compare statuses.
		/// </summary>
		/// <remarks>
		/// If not specified, the statuses are compared using the StatusType property.
		/// </remarks>
		[Browsable(false)]
		public Comparison<Status> StatusComparison
		{
			get
			{
				if (_statusComparison == null)
				{
					_statusComparison = new Comparison<Status>(this.Compare);
				}
				return _statusComparison;
			}
			set
			{
				_statusComparison = value;
			}
		}

		/// <summary>
		/// Compares two <see cref="Status"/> objects.
		/// </summary>
		/// <param name="x">First status to compare.</param>
		/// <param name="y">Second status to compare.</param>
		/// <returns>Zero if x == y; value less then zero if x&lt;y; value greater then zero if x&gt;y.</returns>
		public int Compare(Status x, Status y)
		{
			// A null status is ordered as Free.
			int t1 = (x == null) ? (int)StatusTypeEnum.Free : (int)x.StatusType;
			int t2 = (y == null) ? (int)StatusTypeEnum.Free : (int)y.StatusType;
			return t1.CompareTo(t2);
		}

		#endregion Comparers

		#region Drag/Drop support

		/// <summary>
		/// Gets or sets a value indicating whether to disable drag and drop operations.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Scheduler.IsDragDropDisabled", "Disables drag and drop operations.")]
		[DefaultValue(false)]
		public bool IsDragDropDisabled
		{
			get { return (bool)GetValue(IsDragDropDisabledProperty); }
			set { SetValue(IsDragDropDisabledProperty, value); }
		}
		#endregion

		#region In-place editing support

		/// <summary>
		/// Gets or sets a value indicating whether to disable in-place editing.
		/// </summary>
		[C1Description("C1Scheduler.IsInPlaceEditingDisabled", "Disables in-place editing.")]
		[DefaultValue(false)]
		[C1Category("Behavior")]
		public bool IsInPlaceEditingDisabled
		{
			get { return (bool)GetValue(IsInPlaceEditingDisabledProperty); }
			set { SetValue(IsInPlaceEditingDisabledProperty, value); }
		}
		#endregion

		#region WorkTime Support

		/// <summary>
		/// Gets or sets a value indicating whether control shows working time only.
		/// </summary>
		/// <remarks>If a <see cref="C1Scheduler.VisualIntervalScale"/> interval is less than day, <b>ShowWorkTimeOnly</b> specifies which part of the day is visible: the work time or the whole day.</remarks>
		[C1Category("Behavior")]
		[C1Description("C1Scheduler.ShowWorkTimeOnly", "Determines whether control shows working time only.")]
		public bool ShowWorkTimeOnly
		{
			get { return (bool)GetValue(ShowWorkTimeOnlyProperty); }
			set { SetValue(ShowWorkTimeOnlyProperty, value); }
		}

		private static void OnShowWorkTimeOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((C1Scheduler)d).OnShowWorkTimeChanged();
		}

		private void OnShowWorkTimeChanged()
		{
			// Work-time-only affects only sub-day scales, and it is skipped during a batch update.
			if (!_isUpdating)
				if (VisualIntervalScale.Days < 1)
					this.RebuildVisualIntervals(false);
		}
		#endregion

	}
	#endregion


	
	#region SchedulerGroupItem
	/// <summary>
	///  Represents a logical item of a <see cref="C1Scheduler"/>.
	/// </summary>
	/// <remarks>Scheduler groups are used to group appointment intervals by a specified criteria including the default criteria disabled.
	/// You can assign a <c>Background</c> color to a specific SchedulerGroupItem element.</remarks>
	public class SchedulerGroupItem : DependencyObject
	{
		#region fields

		private readonly PagedCollectionView _visualIntervalsView;
		private readonly VisualIntervalCollection _visualIntervals;
		private readonly VisualIntervalCollection _visualIntervalGroups;

		private C1Scheduler _scheduler;
		private BaseObject _owner;
		private PropertyPropagator _backgroundPropagator;
		private PropertyPropagator _defaultNamePropagator;
		private bool _isCustomBackground;
		private bool _settingDefaultBackground;

		private static List<Color> _defaultColors;
		private bool _isChecked = true;
		private bool _isTotal;

		#endregion

		#region Construction

		/// <summary>
		/// A null owner means the empty or total group. Its DisplayName then follows the
		/// scheduler's EmptyGroupName through a propagator, while Name keeps the value it had at
		/// construction.
		/// </summary>
		internal SchedulerGroupItem(C1Scheduler scheduler, C1.C1Schedule.BaseObject owner)
		{
			_scheduler = scheduler;
			_owner = owner;

			if (_owner != null)
			{
				Name = _owner.Text;
				DisplayName = _owner.MenuCaption;
				_owner.PropertyChanged += new PropertyChangedEventHandler(owner_PropertyChanged);
			}
			else
			{
				Name = 
				DisplayName = _scheduler.EmptyGroupName;
				_defaultNamePropagator = new PropertyPropagator(_scheduler, C1Scheduler.EmptyGroupNameProperty, "EmptyGroupName", this, DisplayNameProperty);
			}
			// If the owner has no MenuCaption, its Text is shown instead.
			if (string.IsNullOrEmpty(DisplayName))
				DisplayName = Name;

			// _isChecked already starts true, so this setter call changes nothing. It must stay
			// that way, because the interval collections are created only below and the setter
			// touches them when the value changes.
			this.IsChecked = true;

			_visualIntervals = new VisualIntervalCollection();
			_visualIntervalGroups = new VisualIntervalCollection();
			_visualIntervalsView = new PagedCollectionView(_visualIntervals);
		}

		internal static SchedulerGroupItem CreateTotalGroup(C1Scheduler scheduler)
		{
			// _isTotal is set after the constructor has run, so nothing in the constructor can
			// depend on it.
			return new SchedulerGroupItem(scheduler, null) { _isTotal = true };
		}

		#endregion

		#region Getter properties

		#region HasVisibleAppointments

		/// <summary>
		/// Identifies the HasVisibleAppointments dependency property.
		/// </summary>
		public static readonly DependencyProperty HasVisibleAppointmentsProperty = DependencyProperty.Register(
			"HasVisibleAppointments",
			typeof(bool),
			typeof(SchedulerGroupItem),
			new PropertyMetadata(false));

		/// <summary>
		/// Gets a value indicating that this SchedulerGroupItem contains visible appointments.
		/// </summary>
		[Browsable(false)]
		public bool HasVisibleAppointments
		{
			get { return (bool)GetValue(HasVisibleAppointmentsProperty); }
		}
		#endregion

		#region IsSelected

		/// <summary>
		/// Identifies the IsSelected dependency property.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
			"IsSelected",
			typeof(bool),
			typeof(SchedulerGroupItem),
			new PropertyMetadata(false, OnIsSelectedChanged));

		/// <summary>
		/// Gets or sets a value indicating whether this SchedulerGroupItem is selected.
		/// </summary>
		/// <remarks>Selected column's content is highlighted.</remarks>
		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((SchedulerGroupItem)d).OnIsSelectedChanged();
		}

		private void OnIsSelectedChanged()
		{
			if (IsSelected)
			{
				// Selection is single: selecting this item deselects the previous one. That
				// deselection re-enters the callback but does nothing, because only true is
				// handled.
				if(Scheduler.SelectedGroupItem != null)
					Scheduler.SelectedGroupItem.IsSelected = false;
				Scheduler.SelectedGroupItem = this;
			}
		}
		#endregion


		#region ShowPreviousButton
		/// <summary>
		/// Identifies the ShowPreviousButton dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowPreviousButtonProperty = DependencyProperty.Register(
			"ShowPreviousButton",
			typeof(bool),
			typeof(SchedulerGroupItem),
			new PropertyMetadata(true));

		/// <summary>
		/// Gets or sets a value indicating whether this column(s) have appointments to the left and should there be an arrow to jump to the previous appointment.
		/// </summary>
		public bool ShowPreviousButton
		{
			get { return (bool)GetValue(ShowPreviousButtonProperty); }
			set { SetValue(ShowPreviousButtonProperty, value); }
		}

		#endregion

		#region ShowNextButton
		/// <summary>
		/// Identifies the ShowNextButton dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowNextButtonProperty = DependencyProperty.Register(
			"ShowNextButton",
			typeof(bool),
			typeof(SchedulerGroupItem),
			new PropertyMetadata(true));
		/// <summary>
		/// Gets or sets a value indicating whether this column(s) have appointments to the right and should there be an arrow to jump to the next appointment.
		/// </summary>
		public bool ShowNextButton
		{
			get { return (bool)GetValue(ShowNextButtonProperty); }
			set { SetValue(ShowNextButtonProperty, value); }
		}
		#endregion

		#region Scheduler
		/// <summary>
		///  Gets a reference to a <see cref="C1Scheduler"/> object which is a host for a particular SchedulerGroupItem .
		/// </summary>
		public C1Scheduler Scheduler
		{
			get { return _scheduler; }
		}
		#endregion

		#region Owner
		/// <summary>
		/// Gets a reference to a <see cref="C1Schedule.BaseObject"/> object associated with this instance.
		/// </summary>
		/// <remarks>
		/// Used to access object identifier when you fill the component items and group items automatically, for example, 
		/// from C1Schedule.Categories.Items.CategoryBase collection.
		/// </remarks>
		public BaseObject Owner
		{
			get { return _owner; }
		}
		#endregion

		#region Name

		/// <summary>
		/// Gets a name string associated with this SchedulerGroupItem instance.
		/// </summary>
		/// <remarks>
		/// Used internally to find a corresponding item in a Scheduler Items collection or vice-versa.
		/// </remarks>
		public string Name
		{
			get;
			private set;
		}
		#endregion

		#region DisplayName

		/// <summary>
		/// Identifies the DisplayName dependency property.
		/// </summary>
		public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register(
			"DisplayName",
			typeof(string),
			typeof(SchedulerGroupItem),
			new PropertyMetadata(string.Empty));

		/// <summary>
		/// Gets or sets the display name for this SchedulerGroupItem.
		/// </summary>
		/// <remarks>
		/// Used to get/set text for cell header of a <see cref="C1Scheduler"/>.
		/// </remarks>
		public string DisplayName
		{
			get { return (string)GetValue(DisplayNameProperty); }
			set { SetValue(DisplayNameProperty, value); }
		}
		#endregion

		#region Background

		/// <summary>
		/// Identifies the Background dependency property.
		/// </summary>
		public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(
			"Background",
			typeof(Brush),
			typeof(SchedulerGroupItem),
			new PropertyMetadata(null, OnBackgroundChanged));

		/// <summary>
		/// Gets or sets the background color of a column associated with this SchedulerGroupItem instance.
		/// </summary>
		/// <remarks>
		/// If the background of this SchedulerGroupItem instance is not explicitly set, it uses the color of the owner object
		/// or, if the owner has no color, one of the predefined default colors.
		/// This background is assigned to a column when a scheduler should show a corresponding logical item.
		/// </remarks>
		public Brush Background
		{
			get { return (Brush)GetValue(BackgroundProperty); }
			set { SetValue(BackgroundProperty, value); }
		}

		private static void OnBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SchedulerGroupItem g = d as SchedulerGroupItem;
			// Any Background change not made by the default-colour code is taken as custom, and
			// owner colour updates stop.
			if (!g._settingDefaultBackground)
				g._isCustomBackground = true;
		}
		#endregion

		#region IsChecked

		/// <summary>
		/// Gets or sets a value indicating whether to show data for this SchedulerGroupItem instance.
		/// </summary>
		public bool IsChecked
		{
			get { return _isChecked; }
			set
			{
				if (_isChecked != value)
				{
					_isChecked = value;
					SchedulerGroupItemCollection visGI = _scheduler.VisibleGroupItems;
					if (_isChecked)
					{
						SchedulerGroupItemCollection groupItems = _scheduler.GroupItems;
						int index = groupItems.IndexOf(this);
						if ((visGI.Count < _scheduler.GroupPageSize) ||
							(index >= groupItems.IndexOf(visGI[0])) ||
							(index < groupItems.IndexOf(visGI[visGI.Count - 1])))
						{
							//update only if new group is visible
							_scheduler.UpdateVisibleGroups();
						}
					}
					else if (visGI.Contains(this))
					{
						// Unchecking a visible group clears and disposes its intervals first.
						// BeginUpdate leaves both collections in update mode until EndUpdate is
						// called.
						if (_visualIntervals.Count > 0)
							this.BeginUpdate();
						_scheduler.UpdateVisibleGroups();
					}
					// Navigation availability is recomputed after every check-state change,
					// whether or not the visible groups were rebuilt.
					_scheduler.UpdateCanNavigate();
				}
			}
		}
		#endregion

		#region Tag

		/// <summary>
		/// Identifies the Tag dependency property.
		/// </summary>
		public static readonly DependencyProperty TagProperty =
			DependencyProperty.Register(
			"Tag", typeof(object), typeof(SchedulerGroupItem), new PropertyMetadata(null));

		/// <summary>
		/// Gets or sets arbitraty XAML value associated with an object.
		/// </summary>
		public object Tag
		{
			get { return GetValue(TagProperty); }
			set { SetValue(TagProperty, value); }
		}
		#endregion

		#region VisualIntervals

		/// <summary>
		/// Gets a collection of VisualInterval objects that represent schedule periods.
		/// </summary>
		[Browsable(false)]
		public VisualIntervalCollection VisualIntervals
		{
			get { return _visualIntervals; }
		}
		#endregion

		#region VisualIntervalGroups

		/// <summary>
		/// Gets a collection of VisualInterval objects that represent schedule periods.
		/// </summary>
		[Browsable(false)]
		public VisualIntervalCollection VisualIntervalGroups
		{
			get { return _visualIntervalGroups; }
		}
		#endregion

		#region VisibleVisualIntervals

		/// <summary>
		/// Gets a collection view over the VisualInterval objects of this SchedulerGroupItem.
		/// </summary>
		[Browsable(false)]
		public PagedCollectionView VisualIntervalsView
		{
			get { return _visualIntervalsView; }
		}
		#endregion

		#endregion Getter properties


		#region Public Members

		#region ToString method

		/// <summary>
		/// Converts the object to string representation.
		/// </summary>
		/// <returns>String representation of the object.</returns>
		public override string ToString()
		{
			return DisplayName;
		}
		#endregion
		#endregion Public Members

		#region Implementation

		internal void BeginUpdate()
		{
			// The InUpdate checks raise each counter at most once however often this is called, so
			// a single EndUpdate releases it.
			if (!_visualIntervals.InUpdate) _visualIntervals.BeginUpdate();
			if (!_visualIntervalGroups.InUpdate) _visualIntervalGroups.BeginUpdate();

			// Intervals are disposed before Clear. Clear only raises a deferred notification while
			// the update is open.
			for (int i = _visualIntervalGroups.Count - 1; i >= 0; i--)
				_visualIntervalGroups[i].Dispose();
			_visualIntervalGroups.Clear();

			for (int i = _visualIntervals.Count - 1; i >= 0; i--)
				_visualIntervals[i].Dispose();
			_visualIntervals.Clear();
		}

		internal void EndUpdate()
		{
			// If anything changed during the update, each collection raises a single Reset here.
			_visualIntervals.EndUpdate();
			_visualIntervalGroups.EndUpdate();
		}

		internal void Dispose()
		{
			// BeginUpdate is used here to dispose and clear all intervals. The collections are
			// left in update mode because the item is being torn down.
			this.BeginUpdate();
			if (_backgroundPropagator != null)
				_backgroundPropagator.Dispose();
			if (_defaultNamePropagator != null)
				_defaultNamePropagator.Dispose();
			if (this._owner != null)
			{
				// Unsubscribing stops the owner from holding a reference to this item through its
				// event. A new delegate removes the handler because delegates compare by target
				// and method.
				this._owner.PropertyChanged -= new PropertyChangedEventHandler(owner_PropertyChanged);
				this._owner = null;
			}
			this._scheduler = null;
		}

		internal void RebuildVisualIntervals()
		{
			// rebuild intervals collections
			this.InvalidateBackground();

			// DeferRefresh keeps the paged view from refreshing on every Add. It refreshes once
			// when the using block is disposed.
			using (IDisposable disp = _visualIntervalsView.DeferRefresh())
			{
				DateTime end = _scheduler.VisualEndTime;
				TimeSpan scale = _scheduler.VisualIntervalScale;
				CalendarInfo info = _scheduler.CalendarHelper.Info;
				DateList visibleDates = _scheduler.VisibleDates;
				// Work-time filtering applies only to sub-day scales, and only when start and end
				// times differ. Equal times fall through to the branch that shows every interval.
				if (_scheduler.ShowWorkTimeOnly && scale.TotalDays < 1 && info.StartDayTime != info.EndDayTime)
				{
					// Show only working intervals
					TimeSpan workStart = new TimeSpan(info.StartDayTime.Hours, 0, 0);
					// note: round up minutes
					TimeSpan ed = info.EndDayTime;
					// Minutes are dropped from the start and rounded up on the end, so work time
					// covers whole hours: 8:30–17:30 becomes 8:00–18:00, while 9:00–17:00 stays as
					// it is. The Days part of EndDayTime is kept.
					TimeSpan workEnd = new TimeSpan(ed.Days, (ed.Minutes > 0) ? ed.Hours + 1 : ed.Hours, 0, 0);
					// The loop moves forward only through dtNext or the jump to the next midnight,
					// so VisualIntervalScale must be positive or it never ends.
					for (DateTime dt = _scheduler.VisualStartTime; dt < end; )
					{
						// On a date not in VisibleDates, the loop jumps to midnight of the next
						// day, so intervals restart aligned to the day rather than to the previous
						// step.
						if (!visibleDates.Contains(dt.Date))
							dt = dt.Date.AddDays(1);
						else
						{
							DateTime dtNext = dt + scale;
							if (!IsWorkingInterval(dt, dtNext, workStart, workEnd))
								dt = dtNext;
							else
							{
								// The last interval is clipped to VisualEndTime. With an end of
								// 17:45, a start of 17:30 and a 30-minute scale, it gets 15
								// minutes.
								_visualIntervals.Add(new VisualInterval(_scheduler, this, dt, dtNext > end ? end.Subtract(dt) : scale));
								dt = dtNext;
							}
						}
					}
				}
				else
				{
					// Add all intervals: clip ones that exceed "end"
					for (DateTime dt = _scheduler.VisualStartTime; dt < end; )
					{
						if (!visibleDates.Contains(dt.Date))
							dt = dt.Date.AddDays(1);
						else
						{
							DateTime dtNext = dt + scale;
							_visualIntervals.Add(new VisualInterval(_scheduler, this, dt, dtNext > end ? end.Subtract(dt) : scale));
							dt = dtNext;
						}
					}
				}
			}
		}

		private static bool IsWorkingInterval(DateTime start, DateTime end, TimeSpan startDayTime, TimeSpan endDayTime)
		{
			TimeSpan t = start.TimeOfDay;
			// When the end is after the start, only the interval's start time is tested, so with
			// work time 8:00–18:00 a 17:30–18:30 slot is kept. Otherwise the window wraps past
			// midnight: with 22:00–6:00, a slot is kept if it starts at or after 22:00 or ends at
			// or before 6:00.
			return (endDayTime > startDayTime) ?
				(t >= startDayTime && t < endDayTime) :
				(t >= startDayTime || end.TimeOfDay <= endDayTime);
		}

		private void InvalidateBackground()
		{
			if (this.Background == null)
			{
				// The flag stops OnBackgroundChanged from marking these automatic assignments as a
				// user-set background.
				this._settingDefaultBackground = true;
				if (this._owner != null)
				{
					// An owner colour equal to PlatformIndependenceHelper.GetColor(0u) does not
					// count as a colour, and a default palette entry is used instead.
					if (!this._owner.Color.Equals(PlatformIndependenceHelper.GetColor(0u)))
						this.Background = new SolidColorBrush(this._owner.Color);
					else if (this.Scheduler.ShowEmptyGroupItem)
						this.Background = new SolidColorBrush(_defaultColors[this._scheduler.GroupItems.IndexOf(this) % 11 + 1]);
					else
						this.Background = new SolidColorBrush(_defaultColors[this._scheduler.GroupItems.IndexOf(this) % 12]);
				}
				else if (this.Background == null)
				{
					// A group with no owner copies the scheduler's Background and then follows its
					// later changes through the propagator.
					this.Background = this._scheduler.Background;
					_backgroundPropagator = new PropertyPropagator(_scheduler, Control.BackgroundProperty, "Background", this, BackgroundProperty);
				}
				this._settingDefaultBackground = false;
			}
		}

		/// <summary>
		/// The palette must keep 12 entries. InvalidateBackground indexes it with % 12 and % 11 +
		/// 1.
		/// </summary>
		static SchedulerGroupItem()
		{
			_defaultColors = new List<Color>();
			_defaultColors.Add(Color.FromArgb(255, 218, 186, 198));
			_defaultColors.Add(Color.FromArgb(255, 194, 212, 232));
			_defaultColors.Add(Color.FromArgb(255, 220, 236, 201));
			_defaultColors.Add(Color.FromArgb(255, 201, 225, 209));
			_defaultColors.Add(Color.FromArgb(255, 207, 218, 232));
			_defaultColors.Add(Color.FromArgb(255, 179, 220, 220));
			_defaultColors.Add(Color.FromArgb(255, 214, 179, 179));
			_defaultColors.Add(Color.FromArgb(255, 228, 228, 200));
			_defaultColors.Add(Color.FromArgb(255, 196, 183, 222));
			_defaultColors.Add(Color.FromArgb(255, 206, 192, 165));
			_defaultColors.Add(Color.FromArgb(255, 177, 205, 195));
			_defaultColors.Add(Color.FromArgb(255, 156, 191, 208));
		}
		#endregion

		#region Event Handlers


		private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Owner colour changes are applied only until a Background is set explicitly. After
			// that the user's brush is never replaced here.
			if (!this._isCustomBackground)
			{
				this._settingDefaultBackground = true;
				if (!this._owner.Color.Equals(PlatformIndependenceHelper.GetColor(0u)))
					this.Background = new SolidColorBrush(this._owner.Color);
				this._settingDefaultBackground = false;
			}
		}



		#endregion

		#region Visual Intervals Support

		internal bool AddAppointmentToIntervals(Appointment app)
		{
			// The total group accepts every appointment. Other groups take only the members for
			// the current GroupBy.
			if (!_isTotal)
			{
				if (!app.IsGroupMember(this.Owner, this._scheduler.GroupBy))
					return false;
			}
			bool result = false;
			DateTime end = app.End;
			// A zero-length appointment would match no interval in the range lookup. Adding one
			// second, for example 10:00–10:00 becoming 10:00–10:00:01, places it in the interval
			// that contains its start.
			if (app.Duration.Ticks == 0)
				end = end.AddSeconds(1);

			List<VisualInterval> list = this._visualIntervals[app.Start, end];

			int count = list.Count;
			for (int i = 0; i < count; i++)
			{
				// AddAppointment is called before the "||", so every interval receives the
				// appointment. The result is true if any interval accepted it.
				result = ((VisualInterval)list[i]).AddAppointment(app) || result;
			}
			return result;
		}

		internal bool RemoveAppointmentFromIntervals(Appointment app)
		{
			bool result = false;
			int count = this._visualIntervals.Count;

			for (int i = 0; i < count; i++)
			{
				VisualInterval interval = this._visualIntervals[i];
				if (interval.HasAppointments)
					result = interval.RemoveAppointment(app) || result;
			}
			return result;

		}

		#endregion
	}

	#endregion SchedulerGroupItem

	#region DeferrableObservableCollection

	/// <summary>
	/// Represents an observable system.Collections.ObjectModel-style
	/// collection that supports cumulative change notifications when
	/// performing batch edits.
	/// </summary>
	/// <typeparam name="T">The type of elements in the collection.</typeparam>
	public class DeferrableObservableCollection<T> : ObservableCollection<T>
	{
		#region Constructors

		/// <summary>
		/// Instantiates a new instance of the DeferrableObservableCollection{T}
		/// class.
		/// </summary>
		public DeferrableObservableCollection()
			: base()
		{
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Begins an update transaction.
		/// </summary>
		public void BeginUpdate()
		{
			// Updates nest: notifications stay suppressed until every BeginUpdate has a matching
			// EndUpdate.
			this._updateCounter++;
		}

		/// <summary>
		/// Ends an update transaction.
		/// </summary>
		public void EndUpdate()
		{
			// An unmatched EndUpdate is ignored instead of driving the counter below zero.
			if (this._updateCounter > 0)
			{
				this._updateCounter--;

				// Individual changes made during the update are collapsed into Count and indexer
				// notifications plus one Reset.
				if (this._updateCounter == 0 && this._hasDeferredChanges)
				{
					this._hasDeferredChanges = false;
					base.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
					base.OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
					base.OnCollectionChanged(
						new NotifyCollectionChangedEventArgs(
							NotifyCollectionChangedAction.Reset));
				}
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets a value determining if the collection is currently in
		/// the middle of an update.
		/// </summary>
		public bool InUpdate
		{
			get { return this._updateCounter > 0; }
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Forwards notification through to any listeners only if
		/// no update is left in progress.
		/// </summary>
		/// <param name="e">Details about the collection change.</param>
		protected override void OnCollectionChanged(
			NotifyCollectionChangedEventArgs e)
		{
			// While an update is open, notifications are dropped and only recorded as pending.
			if (this._updateCounter > 0)
			{
				this._hasDeferredChanges = true;
				return;
			}
			base.OnCollectionChanged(e);
		}

		/// <summary>
		/// Forwards property changes through to any listeners only if
		/// no update is left in progress.
		/// </summary>
		/// <param name="e">Details about the change.</param>
		protected override void OnPropertyChanged(
			PropertyChangedEventArgs e)
		{
			if (this._updateCounter > 0)
			{
				this._hasDeferredChanges = true;
				return;
			}
			base.OnPropertyChanged(e);
		}
		
		#endregion

		#region Private Fields

		private int _updateCounter;
		private bool _hasDeferredChanges;
		
		#endregion

		#region Constants

		private const string IndexerName = "Item[]";

		#endregion
	}
	#endregion

	#region SchedulerGroupItemCollection
	/// <summary>
	/// Represents a strongly typed collection of <see cref="SchedulerGroupItem"/> objects.
	/// </summary>
	public class SchedulerGroupItemCollection : DeferrableObservableCollection<SchedulerGroupItem>
	{
		/// <summary>
		/// Gets a SchedulerGroupItem object by it's index.
		/// </summary>
		/// <param name="index">Zero-based position of SchedulerGroupItem to retrieve.</param>
		/// <returns>SchedulerGroupItem object by the specified index.</returns>
		/// <remarks>If the specified index is bigger then the collection's count, the method returns null.</remarks>
		public SchedulerGroupItem this[int index]
		{
			get
			{
				// An index past the end returns null instead of throwing. Negative indexes still
				// reach the base indexer.
				if (index >= this.Count)
					return null;
				return base[index];
			}
		}

		/// <summary>
		/// Gets a SchedulerGroupItem object by its associated <see cref="BaseObject"/> object.
		/// </summary>
		/// <param name="owner">BaseObject object associated with a SchedulerGroupItem.</param>
		/// <returns>SchedulerGroupItem object by the specified owner.</returns>
		/// <remarks>If there is no SchedulerGroupItem associates with the specified owner, the method returns null.</remarks>
		public SchedulerGroupItem this[Object owner]
		{
			get
			{
				foreach (SchedulerGroupItem gI in this.Items)
					if ((object)gI.Owner == owner)
						return gI;
				return null;
			}
		}
	}
	#endregion

	#region GroupToSeparatorVisibilityConverter

	/// <summary>
	/// Value converter that determines the visibility of a separator following a <see cref="SchedulerGroupItem"/>.
	/// </summary>
	public class GroupToSeparatorVisibilityConverter : IValueConverter
	{
#pragma warning disable 1591 // no documentation for public members

		// Define converter's default instance.
		/// <summary>
		/// Static instance of the Group to Separator Visibility Converter
		/// </summary>
		public static readonly GroupToSeparatorVisibilityConverter Default =
			new GroupToSeparatorVisibilityConverter();

		#region IValueConverter Members

		public GroupToSeparatorVisibilityConverter()
		{
		}

		/// <summary>
		/// Converts a SchedulerGroupItem to the visibility of the separator after it.
		/// </summary>
		/// <param name="value">SchedulerGroupItem value to translate.</param>
		/// <param name="targetType">Type of translated object.</param>
		/// <param name="parameter">Additional converter parameter.</param>
		/// <param name="culture">Current culture.</param>
		/// <returns>Collapsed for the last visible group item, otherwise Visible.</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			SchedulerGroupItem g = value as SchedulerGroupItem;
			if (g != null)
			{
				SchedulerGroupItemCollection vgI = g.Scheduler.VisibleGroupItems;
				// The last visible item gets no separator. If the visible collection is empty,
				// IndexOf returns -1, which equals Count - 1, so the result is Collapsed. An item
				// outside a non-empty visible collection gets Visible.
				if (vgI.IndexOf(g) != vgI.Count - 1)
					return Visibility.Visible;
				else
					return Visibility.Collapsed;
			}
			// Values that are not group items always get a separator.
			return Visibility.Visible;
		}

		/// <summary>
		/// Back conversion is not supported.
		/// </summary>
		/// <param name="value">Visibility value to translate.</param>
		/// <param name="targetType">Type of translated object.</param>
		/// <param name="parameter">Additional converter parameter.</param>
		/// <param name="culture">Current culture.</param>
		/// <returns>Translated object.</returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The converter works one way only.
			throw new NotSupportedException();
		}

#pragma warning restore 1591 // no documentation for public members

		#endregion
	}
	#endregion


}
