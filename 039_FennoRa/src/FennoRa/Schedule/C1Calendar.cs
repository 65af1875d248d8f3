/*
 * A month-view calendar control that shows MonthCount consecutive months, each as a C1CalendarItem
 * held in an internal observable collection. RebuildSlots creates or disposes items to match
 * MonthCount, and UpdateSlots assigns each one a month, keeping the whole block between the months
 * of MinDate and MaxDate. Mouse, keyboard and Today route selection through Select, which clamps
 * the request and applies a Select, Toggle or Extend command to the SelectedDates list and
 * SelectedDate. Batched edits are opened with BeginUpdate and closed by FinishSelection. Changes
 * to SelectedDates and BoldedDates come back through weak collection listeners into
 * ICollectionChangedListener.OnCollectionChanged. Slot work is skipped until a presenter has been
 * attached, which is what IsInitializedInternal reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FennoRa;
using C1.Util.Localization;

namespace FennoRa.Schedule
{
	// ------------------------------------------------------------------
	[StyleTypedProperty(Property = "MonthSlotStyle", StyleTargetType = typeof(MonthSlotPresenter))]
	[StyleTypedProperty(Property = "MonthCalendarStyle", StyleTargetType = typeof(C1CalendarItem))]
	public class C1Calendar : CalendarBase, ICollectionChangedListener
	{
		#region Automation

		/// <summary>
		/// Returns class-specific <see cref="AutomationPeer"/> subclass to be used by the Silverlight automation infrastructure.
		/// </summary>
		/// <returns>The class-specific subclass of <see cref="AutomationPeer"/>.</returns>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			// The peer is built once and cached. If the factory returns null, the field stays
			// null, so each later call tries the factory again and falls back to the base peer
			// meanwhile.
			if (_peer == null)
			{
				_peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1Calendar));
			}
			if (_peer == null)
			{
				return base.OnCreateAutomationPeer();
			}
			return _peer;
		}
		/// <summary>
		/// Cached automation peer for this control, filled on the first successful factory call.
		/// </summary>
		private AutomationPeer _peer;

		#endregion

		#region GenerateAdjacentMonthDays
		/// <summary>
		/// Gets or sets a value determining whether the C1Calendar should 
		/// generate adjacent month days.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Calendar.GenerateAdjacentMonthDays", "Determines whether the previous and next month days should be displayed.")]
		public bool GenerateAdjacentMonthDays
		{
			get { return (bool)this.GetValue(GenerateAdjacentMonthDaysProperty); }
			set { this.SetValue(GenerateAdjacentMonthDaysProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="GenerateAdjacentMonthDays"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty GenerateAdjacentMonthDaysProperty =
			DependencyProperty.Register("GenerateAdjacentMonthDays", typeof(bool), typeof(C1Calendar),
				new PropertyMetadata(false, new PropertyChangedCallback(OnGenerateAdjacentMonthDaysChanged)));

		/// <summary>
		/// Re-applies the flags to the existing items only. The first item gets the previous
		/// month's days and the last item gets the next month's days.
		/// </summary>
		static void OnGenerateAdjacentMonthDaysChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((C1Calendar)d).ApplyAdjacentMonthDays();
		}
		#endregion

		#region ShowWeekNumbers
		/// <summary>
		/// Gets or sets a value determining whether the C1Calendar should display week numbers.
		/// </summary>
		public bool ShowWeekNumbers
		{
			get { return (bool)this.GetValue(ShowWeekNumbersProperty); }
			set { this.SetValue(ShowWeekNumbersProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="ShowWeekNumbers"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowWeekNumbersProperty =
			DependencyProperty.Register("ShowWeekNumbers", typeof(bool), typeof(C1Calendar),
				new PropertyMetadata(false));
		#endregion

		#region MonthCount
		/// <summary>
		/// Gets or sets a number of months currently represented by the C1Calendar.
		/// </summary>
		/// <remarks>Setting new value causes C1Calendar slots to be rebuilt.</remarks>
		[C1Category("Layout")]
		[C1Description("C1Calendar.MonthCount", "Gets or sets a number of months currently represented by the calendar.")]
		public int MonthCount
		{
			get { return (int)this.GetValue(MonthCountProperty); }
			set { this.SetValue(MonthCountProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="MonthCount"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MonthCountProperty =
			DependencyProperty.Register("MonthCount", typeof(int), typeof(C1Calendar),
				new PropertyMetadata(1, new PropertyChangedCallback(OnMonthCountChanged)));

		/// <summary>
		/// InvalidateMonthCount returns false after writing a capped value. That write re-enters
		/// this callback with the valid value, which then returns true and rebuilds, so the slots
		/// are rebuilt only once and only for an allowed count.
		/// </summary>
		static void OnMonthCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1Calendar calendar = (C1Calendar)d;
			if (calendar.InvalidateMonthCount())
			{
				calendar.RebuildSlots(false);
			}
		}

		/// <summary>
		/// Counts the calendar months from MinDate's month to MaxDate's month inclusive, and caps
		/// only the upper end. For example, MinDate in January 2020 and MaxDate in March 2021 give
		/// 12*1 + 3 + 1 - 1 = 15. A requested count of 20 becomes 15, while a count of 4 passes
		/// unchanged.
		/// </summary>
		private int InvalidateMonthCount(int value)
		{
			int maxMonthCount = 12 * (MaxDate.Year - MinDate.Year) + MaxDate.Month + 1 - MinDate.Month;
			return Math.Min(value, maxMonthCount);
		}

		/// <summary>
		/// Returns true when MonthCount already fits the date range. Otherwise it stores the capped
		/// value and returns false, so callers know the property change callback has already
		/// handled the rebuild.
		/// </summary>
		private bool InvalidateMonthCount()
		{
			int monthCount = InvalidateMonthCount(MonthCount);
			if (MonthCount != monthCount)
			{
				SetValue(MonthCountProperty, monthCount);
				return false;
			}

			return true;
		}
		#endregion

		#region MonthCalendarStyle
		/// <summary>
		/// Gets or sets the Style applied to all children representing single month.
		/// </summary>
		[C1Category("View")]
		[C1Description("C1Calendar.MonthCalendarStyle", "Gets or sets a Style applied to each child C1CalendarItem representing a single month.")]
		public Style MonthCalendarStyle
		{
			get { return (Style)GetValue(MonthCalendarStyleProperty); }
			set { SetValue(MonthCalendarStyleProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="MonthCalendarStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MonthCalendarStyleProperty =
			DependencyProperty.Register("MonthCalendarStyle", typeof(Style), typeof(C1Calendar), new PropertyMetadata(null));
		#endregion

		#region MonthSlotStyle
		/// <summary>
		/// Gets or sets a Style applied to C1CalendarPresenter elements which is a root element 
		/// of a visual tree representing a single month in the C1Calendar.
		/// </summary>
		[C1Category("View")]
		[C1Description("C1Calendar.MonthSlotStyle", "Gets or sets a Style for C1CalendarPresenter elements which are the root elements of a visual tree representing a single month.")]
		public Style MonthSlotStyle
		{
			get { return (Style)GetValue(MonthSlotStyleProperty); }
			set { SetValue(MonthSlotStyleProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="MonthSlotStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MonthSlotStyleProperty =
			DependencyProperty.Register("MonthSlotStyle", typeof(Style), typeof(C1Calendar),
			new PropertyMetadata(null));
		#endregion

		#region MonthsPanel
		/// <summary>
		/// Gets or sets the ItemsPanelTemplate that defines the panel that lays out
		/// elements representing separate months in the C1Calendar. 
		/// </summary>
		[C1Category("View")]
		[C1Description("C1Calendar.MonthsPanel", "Gets or sets an ItemsPanelTemplate that defines the panel that lays out elements representing separate months.")]
		public ItemsPanelTemplate MonthsPanel
		{
			get { return (ItemsPanelTemplate)GetValue(MonthsPanelProperty); }
			set { SetValue(MonthsPanelProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="MonthsPanel"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MonthsPanelProperty =
			DependencyProperty.Register("MonthsPanel", typeof(ItemsPanelTemplate), typeof(C1Calendar), 
			new PropertyMetadata(null, new PropertyChangedCallback(OnMonthsPanelChanged)));

		static void OnMonthsPanelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((C1Calendar)d).OnMonthsPanelChanged(e);
		}

		/// <summary>
		/// A null template is never kept: SetDefaultPanel assigns the built-in grid instead. That
		/// assignment re-enters this method with a non-null value, briefly clearing _isDefaultPanel
		/// before SetDefaultPanel sets it back to true.
		/// </summary>
		private void OnMonthsPanelChanged(DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
			{
				SetDefaultPanel();
			}
			else
			{
				_isDefaultPanel = false;
				if (_presenter != null)
				{
					_presenter.Dirty();
				}
			}
		}

		/// <summary>
		/// Reports whether the months panel is the built-in uniform grid rather than one supplied
		/// by the user.
		/// </summary>
		internal bool IsDefaultPanel
		{
			get { return _isDefaultPanel; }
		}

		/// <summary>
		/// Builds the default panel template from inline XAML: a uniform grid aligned to the top
		/// left. The flag must be set after the property assignment, because that assignment runs
		/// OnMonthsPanelChanged, which sets it to false.
		/// </summary>
		private void SetDefaultPanel()
		{
			MonthsPanel = PlatformIndependent.C1LoadXaml<ItemsPanelTemplate>(@"
<ItemsPanelTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" xmlns:c1=""clr-namespace:FennoRa;assembly=FennoRa"">
	<c1:C1UniformGrid VerticalAlignment=""Top"" HorizontalAlignment=""Left""/>
</ItemsPanelTemplate>");
			// Set last so that it overrides the false written by the change callback above.
			_isDefaultPanel = true;
		}
		#endregion

		#region MonthWidth/Height
		/// <summary>
		/// Gets or sets the width of each individual calendar month. 
		/// </summary>
		[C1Category("Layout")]
		[C1Description("C1Calendar.MonthWidth", "Determines a width of each month slot of the calendar.")]
		public double MonthWidth
		{
			get { return (double)GetValue(MonthWidthProperty); }
			set { SetValue(MonthWidthProperty, value); }
		}
		
		/// <summary>
		/// Gets or sets the height of each individual calendar month. 
		/// </summary>
		[C1Category("Layout")]
		[C1Description("C1Calendar.MonthHeight", "Determines a height of each month slot of the calendar.")]
		public double MonthHeight
		{
			get { return (double)GetValue(MonthHeightProperty); }
			set { SetValue(MonthHeightProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="MonthWidth"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MonthWidthProperty =
			DependencyProperty.Register("MonthWidth", typeof(double), typeof(C1Calendar),
			new PropertyMetadata(186d, new PropertyChangedCallback(OnMonthSizeChanged)));
		/// <summary>
		/// Identifies the <see cref="MonthHeight"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MonthHeightProperty =
			DependencyProperty.Register("MonthHeight", typeof(double), typeof(C1Calendar),
				new PropertyMetadata(163d, new PropertyChangedCallback(OnMonthSizeChanged)));

		/// <summary>
		/// A size change only asks the presenter to update. The month items are not rebuilt.
		/// </summary>
		static void OnMonthSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((C1Calendar)d).UpdatePresenter();
		}
		#endregion

		#region SelectedDates
		/// <summary>
		/// Gets or sets the list of selected dates.
		/// </summary>
		[Browsable(false)]
		[C1Category("Behavior")]
		[C1Description("C1Calendar.SelectedDates", "Gets or sets the list of selected dates.")]
		public DateList SelectedDates
		{
			get { return (DateList)GetValue(SelectedDatesProperty); }
			set { SetValue(SelectedDatesProperty, value); }
		}
		// using a DependencyProperty as the backing store for SelectedDates.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty SelectedDatesProperty =
			DependencyProperty.Register("SelectedDates", typeof(DateList), typeof(C1Calendar), new PropertyMetadata(null, new PropertyChangedCallback(OnSelectedDatesChanged)));

		static void OnSelectedDatesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((C1Calendar)d).SelectedDatesChanged(e);
		}

		/// <summary>
		/// Moves the weak listener from the old list to the new one. Without the disconnect, edits
		/// to a list that has been replaced would still reach this calendar.
		/// </summary>
		private void SelectedDatesChanged(DependencyPropertyChangedEventArgs e)
		{
			if (e.OldValue != null && _selDatesListener != null)
			{
				_selDatesListener.Disconnect();
				_selDatesListener = null;
			}
			if (e.NewValue != null)
			{
				_selDatesListener = WeakCollectionChangedListener.CreateIfNecessary((DateList)e.NewValue, this);
			}
		}

		/// <summary>
		/// Guards against re-entry. The handler removes dates from SelectedDates, and each removal
		/// can raise another change notification that comes back here.
		/// </summary>
		private bool _updatingSelectionDates = false;
		private void _selectedDates_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (_updatingSelectionDates)
				return;
			_updatingSelectionDates = true;
			// The leading trim checks only the first date and stops at the first one that is in
			// range, so it relies on the list being in ascending order. The trailing pass below
			// scans every item and removes any date after MaxDate. For example, with MinDate on
			// the 5th, a list of 3rd, 4th and 6th loses the first two entries.
			if (SelectedDates.Count > 0 && SelectedDates[0] < MinDate)
			{
				for (int index = 0; index < SelectedDates.Count; )
				{
					if (SelectedDates[index] >= MinDate)
					{
						break;
					}
					SelectedDates.RemoveAt(index);
				}
			}
			if (SelectedDates.Count > 0 && SelectedDates[SelectedDates.Count - 1] > MaxDate)
			{
				for (int index = 0; index < SelectedDates.Count;)
				{
					if (SelectedDates[index] <= MaxDate)
						index++;
					else
						SelectedDates.RemoveAt(index);
				}
			}
			// Marks SelectedDates as the source of this change, so SetSelectionToDate returns
			// early when SelectedDate is reassigned and does not collapse the list to one date.
			// SelectedDate moves to the first listed date only when it is not already in the list.
			if (selectedDateGroupChangeInitiator == null)
			{
				selectedDateGroupChangeInitiator = SelectedDatesProperty;
				if (SelectedDates.Count > 0 && !SelectedDates.Contains(SelectedDate))
				{
					SelectedDate = SelectedDates[0];
				}
			}

			// Refreshes the month items, or rebuilds them if SelectedDate now falls outside the
			// displayed months.
			UpdateSelection(SelectedDate);

			// The marker is cleared only if this handler set it, so an outer change that started
			// from another property keeps its marker.
			if (selectedDateGroupChangeInitiator == SelectedDatesProperty)
				selectedDateGroupChangeInitiator = null;
			_updatingSelectionDates = false;
		}
		#endregion

		#region BoldedDates
		/// <summary>
		/// Gets or sets the list of bolded dates.
		/// </summary>
		[Browsable(false)]
		[C1Category("Behavior")]
		[C1Description("C1Calendar.BoldedDates", "Gets or sets the list of bolded dates.")]
		public DateList BoldedDates
		{
			get { return (DateList)GetValue(BoldedDatesProperty); }
			set { SetValue(BoldedDatesProperty, value); }
		}
		// using a DependencyProperty as the backing store for BoldedDates.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty BoldedDatesProperty =
			DependencyProperty.Register("BoldedDates", typeof(DateList), typeof(C1Calendar), new PropertyMetadata(null, new PropertyChangedCallback(OnBoldedDatesChanged)));

		/// <summary>
		/// Any edit to the bolded list refreshes every month item so the bold marks are redrawn.
		/// </summary>
		void _boldedDates_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			RefreshSlots();
		}

		static void OnBoldedDatesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((C1Calendar)d).BoldedDatesChanged(e);
		}

		/// <summary>
		/// Hooks the weak listener like SelectedDatesChanged does. The slots are refreshed only
		/// after a presenter is attached, because before that there are no month items to redraw.
		/// </summary>
		void BoldedDatesChanged(DependencyPropertyChangedEventArgs e)
		{
			if (e.OldValue != null && _bldDatesListener != null)
			{
				_bldDatesListener.Disconnect();
				_bldDatesListener = null;
			}
			if (e.NewValue != null)
			{
				_bldDatesListener = WeakCollectionChangedListener.CreateIfNecessary((DateList)e.NewValue, this);
			}
			if (IsInitializedInternal)
				RefreshSlots();
		}
		#endregion

		#region MaxSelectionCount
		/// <summary>
		/// Gets or sets the maximum number of days that can be selected in the control.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Calendar.MaxSelectionCount", "Gets or sets the maximum number of days that can be selected in the control.")]
		public int MaxSelectionCount
		{
			get { return (int)GetValue(MaxSelectionCountProperty); }
			set { SetValue(MaxSelectionCountProperty, value); }
		}
		// We can't use IsSelectionCountValid validation callback as the validation value can depend on MaxDate and MinDate. 
		// So we fix value by force
		static void OnMaxSelectionCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Values below 1 are rewritten to 1. That write re-enters this callback, and the outer
			// call then carries on with the corrected value. Dates are dropped from the end until
			// the count fits. For example, with 5 dates and a maximum of 3, indexes 4 and 3 are
			// removed.
			C1Calendar calendar = d as C1Calendar;
			if (calendar.MaxSelectionCount < 1)
				calendar.SetValue(MaxSelectionCountProperty, 1);

			if (calendar.SelectedDates != null && calendar.SelectedDates.Count > calendar.MaxSelectionCount)
			{
				for (int i = calendar.SelectedDates.Count - 1; i > calendar.MaxSelectionCount - 1; i-- )
				{
					calendar.SelectedDates.RemoveAt(i);
				}
			}

			calendar.RebuildSlots(false);
		}


		static bool IsValidMaxSelectionCount(object value)
		{
			int count = (int)value;
			return count >= 1;
		}

		/// <summary>
		/// Identifies the <see cref="MaxSelectionCount"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MaxSelectionCountProperty =
			DependencyProperty.Register("MaxSelectionCount", typeof(int), typeof(C1Calendar),
				new PropertyMetadata(1, new PropertyChangedCallback(OnMaxSelectionCountChanged)));
		#endregion

		#region DropDownItemCount
		/// <summary>
		/// Gets or sets the number of items in dropdown month/year selectors.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Calendar.DropDownItemCount", "Gets or sets the number of items in dropdown month/year selectors.")]
		public int DropDownItemCount
		{
			get { return (int)GetValue(DropDownItemCountProperty); }
			set { SetValue(DropDownItemCountProperty, value); }
		}
		// DropDownItemCount value under 1 is invalid
		static void OnDropDownItemCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// A value below 1 is forced to 1 through a re-entrant SetValue, and then the month
			// items are refreshed so their drop-downs use the new count.
			C1Calendar calendar = d as C1Calendar;
			if (calendar.DropDownItemCount < 1)
				calendar.SetValue(DropDownItemCountProperty, 1);
			calendar.RefreshSlots();
		}
		static bool IsValidDropDownItemCount(object value)
		{
			int count = (int)value;
			return count >= 1;
		}
		/// <summary>
		/// Identifies the <see cref="DropDownItemCount"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DropDownItemCountProperty =
			DependencyProperty.Register("DropDownItemCount", typeof(int), typeof(C1Calendar),
			new PropertyMetadata(7, new PropertyChangedCallback(OnDropDownItemCountChanged)));
		#endregion

		#region MonthHeaderBackground
		/// <summary>
		/// Gets or sets the brush used to draw background of the calendar's month header area.
		/// </summary>
		[C1Category("Brushes")]
		[C1Description("C1Calendar.MonthHeaderBackground", "Gets or sets a Brush object used to color month header.")]
		public Brush MonthHeaderBackground
		{
			get { return (Brush)GetValue(MonthHeaderBackgroundProperty); }
			set { SetValue(MonthHeaderBackgroundProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="MonthHeaderBackground"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MonthHeaderBackgroundProperty =
			DependencyProperty.Register("MonthHeaderBackground", typeof(Brush), typeof(C1Calendar),
			new PropertyMetadata(null));
		#endregion

		#region MonthHeaderForeground
		/// <summary>
		/// Gets or sets the brush used to color calendar's month header text.
		/// </summary>
		[C1Category("Brushes")]
		[C1Description("C1Calendar.MonthHeaderForeground", "Gets or sets a Brush object used to color month header text.")]
		public Brush MonthHeaderForeground
		{
			get { return (Brush)GetValue(MonthHeaderForegroundProperty); }
			set { SetValue(MonthHeaderForegroundProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="MonthHeaderForeground"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MonthHeaderForegroundProperty =
			DependencyProperty.Register("MonthHeaderForeground", typeof(Brush), typeof(C1Calendar),
			new PropertyMetadata(null));
		#endregion

		#region NavigationButtonBrush
		/// <summary>
		/// Gets or sets the brush used to color navigation buttons.
		/// </summary>
		[C1Category("Brushes")]
		[C1Description("C1Calendar.NavigationButtonBrush", "Gets or sets a Brush object used to color navigation buttons.")]
		public Brush NavigationButtonBrush
		{
			get { return (Brush)GetValue(NavigationButtonBrushProperty); }
			set { SetValue(NavigationButtonBrushProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="NavigationButtonBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty NavigationButtonBrushProperty =
			DependencyProperty.Register("NavigationButtonBrush", typeof(Brush), typeof(C1Calendar),
			new PropertyMetadata(null));
		#endregion

		#region DaysOfWeekBorderBrush
		/// <summary>
		/// Gets or sets the brush used to underline days of the week.
		/// </summary>
		[C1Category("Brushes")]
		[C1Description("C1Calendar.DaysOfWeekBorderBrush", "Gets or sets a Brush object used to underline days of week.")]
		public Brush DaysOfWeekBorderBrush
		{
			get { return (Brush)GetValue(DaysOfWeekBorderBrushProperty); }
			set { SetValue(DaysOfWeekBorderBrushProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="DaysOfWeekBorderBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DaysOfWeekBorderBrushProperty =
			DependencyProperty.Register("DaysOfWeekBorderBrush", typeof(Brush), typeof(C1Calendar),
			new PropertyMetadata(null));
		#endregion

		#region SelectedDayBrush
		/// <summary>
		/// Gets or sets the brush used to highlight the dates that are selected.
		/// </summary>
		[C1Category("Brushes")]
		[C1Description("C1Calendar.SelectedDayBrush", "Gets or sets a Brush object used to highlight selected dates.")]
		public Brush SelectedDayBrush
		{
			get { return (Brush)GetValue(SelectedDayBrushProperty); }
			set { SetValue(SelectedDayBrushProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="SelectedDayBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedDayBrushProperty =
			DependencyProperty.Register("SelectedDayBrush", typeof(Brush), typeof(C1Calendar),
			new PropertyMetadata(null));
		#endregion

		#region TodayBrush
		/// <summary>
		/// Gets or sets the brush used to highlight current date.
		/// </summary>
		[C1Category("Brushes")]
		[C1Description("C1Calendar.TodayBrush", "Gets or sets a Brush object used to highlight current date.")]
		public Brush TodayBrush
		{
			get { return (Brush)GetValue(TodayBrushProperty); }
			set { SetValue(TodayBrushProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="TodayBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TodayBrushProperty =
			DependencyProperty.Register("TodayBrush", typeof(Brush), typeof(C1Calendar),
			new PropertyMetadata(null));
		#endregion

		#region WeekendBrush
		/// <summary>
		/// Gets or sets the brush used to display weekends in calendar.
		/// </summary>
		[C1Category("Brushes")]
		[C1Description("C1Calendar.WeekendBrush", "Gets or sets a Brush object used to display weekends.")]
		public Brush WeekendBrush
		{
			get { return (Brush)GetValue(WeekendBrushProperty); }
			set { SetValue(WeekendBrushProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="WeekendBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty WeekendBrushProperty =
			DependencyProperty.Register("WeekendBrush", typeof(Brush), typeof(C1Calendar),
			new PropertyMetadata(null));
		#endregion

		#region AdjacentMonthDayBrush
		/// <summary>
		/// Gets or sets the brush used to highlight the dates that belong to the
		/// previous or next month.
		/// </summary>
		[C1Category("Brushes")]
		[C1Description("C1Calendar.AdjacentMonthDayBrush", "Gets or sets a Brush object used to display adjacent month days.")]
		public Brush AdjacentMonthDayBrush
		{
			get { return (Brush)GetValue(AdjacentMonthDayBrushProperty); }
			set { SetValue(AdjacentMonthDayBrushProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="AdjacentMonthDayBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AdjacentMonthDayBrushProperty =
			DependencyProperty.Register("AdjacentMonthDayBrush", typeof(Brush), typeof(C1Calendar),
			new PropertyMetadata(null));
		#endregion

		#region DisabledDayBrush
		/// <summary>
		/// Gets or sets the brush used to highlight the dates that are disabled.
		/// </summary>
		[C1Category("Brushes")]
		[C1Description("C1Calendar.DisabledDayBrush", "Gets or sets a Brush object used to display disabled days.")]
		public Brush DisabledDayBrush
		{
			get { return (Brush)GetValue(DisabledDayBrushProperty); }
			set { SetValue(DisabledDayBrushProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="DisabledDayBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DisabledDayBrushProperty =
			DependencyProperty.Register("DisabledDayBrush", typeof(Brush), typeof(C1Calendar),
			new PropertyMetadata(new SolidColorBrush(SystemColors.GrayTextColor)));
		#endregion

		#region MonthHeaderFont properties

		/// <summary>
		/// Gets or sets the font family used to draw month header text.
		/// </summary>
		[C1Category("Text")]
		[C1Description("C1Calendar.MonthHeaderFontFamily", "Gets or sets a FontFamily object used to display month header text.")]
		public FontFamily MonthHeaderFontFamily
		{
			get { return (FontFamily)GetValue(MonthHeaderFontFamilyProperty); }
			set { SetValue(MonthHeaderFontFamilyProperty, value); }
		}

		/// <summary>
		/// Gets or sets the size of the font used to draw month header text.
		/// </summary>
		[C1Category("Text")]
		[C1Description("C1Calendar.MonthHeaderFontSize", "Gets or sets a Double value determining month header font size.")]
		public double MonthHeaderFontSize
		{
			get { return (double)GetValue(MonthHeaderFontSizeProperty); }
			set { SetValue(MonthHeaderFontSizeProperty, value); }
		}

		/// <summary>
		/// Gets or sets the weight of the font used to draw calendar's month header text.
		/// </summary>
		[C1Category("Text")]
		[C1Description("C1Calendar.MonthHeaderFontWeight", "Gets or sets a FontWeight object used to display month header text.")]
		public FontWeight MonthHeaderFontWeight
		{
			get { return (FontWeight)GetValue(MonthHeaderFontWeightProperty); }
			set { SetValue(MonthHeaderFontWeightProperty, value); }
		}

	
	/// <summary>
	/// Identifies the <see cref="MonthHeaderFontFamily"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty MonthHeaderFontFamilyProperty =
			DependencyProperty.Register("MonthHeaderFontFamily", typeof(FontFamily), typeof(C1Calendar), new PropertyMetadata(null));
		
	/// <summary>
	/// Identifies the <see cref="MonthHeaderFontSize"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty MonthHeaderFontSizeProperty =
			DependencyProperty.Register("MonthHeaderFontSize", typeof(double), typeof(C1Calendar), new PropertyMetadata(11d));
		
	/// <summary>
	/// Identifies the <see cref="MonthHeaderFontWeight"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty MonthHeaderFontWeightProperty =
			DependencyProperty.Register("MonthHeaderFontWeight", typeof(FontWeight), typeof(C1Calendar), new PropertyMetadata(null));
	#endregion

		#region Commands

		/// <summary>
		/// Displays the previous month.
		/// </summary>
		public static readonly C1Command PreviousMonthCommand = new C1Command("PreviousMonth", typeof(C1Calendar));

		/// <summary>
		/// Displays the next month.
		/// </summary>
		public static readonly C1Command NextMonthCommand = new C1Command("NextMonth", typeof(C1Calendar));

		#region default command handlers

		/// <summary>
		/// The command may reach either the calendar or one of its month items. An item is mapped
		/// to its owning calendar, and any other target is ignored.
		/// </summary>
		static void OnCommand(object target, ExecutedRoutedEventArgs args)
		{
			C1Calendar cal = null;
			if (target is C1CalendarItem)
			{
				cal = ((C1CalendarItem)target).C1Calendar;
			}
			else
			{
				cal = target as C1Calendar;
			}
			if (cal == null)
				return;

			if (args.Command == PreviousMonthCommand)
			{
				cal.PreviousMonth();
			}
			else if (args.Command == NextMonthCommand)
			{
				cal.NextMonth();
			}
		}

		/// <summary>
		/// Only a C1Calendar sender can answer. For any other sender, CanExecute is left as it was.
		/// </summary>
		static void OnCanExecutePrev(object sender, CanExecuteRoutedEventArgs e)
		{
			C1Calendar cal = sender as C1Calendar;
			if (cal != null)
				cal.OnCanExecutePrev(e);
		}

		static void OnCanExecuteNext(object sender, CanExecuteRoutedEventArgs e)
		{
			C1Calendar cal = sender as C1Calendar;
			if (cal != null)
				cal.OnCanExecuteNext(e);
		}

		/// <summary>
		/// Previous is disabled when there are no month items, or when the first displayed month is
		/// MinDate's month. Only year and month are compared, so the day within MinDate does not
		/// matter.
		/// </summary>
		private void OnCanExecutePrev(CanExecuteRoutedEventArgs e)
		{
			if (_calendarItems.Count == 0)
			{
				e.CanExecute = false;
			}
			else
			{
				DateTime currentDate = _calendarItems[0]._firstMonthDate;
				if (currentDate.Year == MinDate.Year && currentDate.Month == MinDate.Month)
					e.CanExecute = false;
				else
					e.CanExecute = true;
			}
		}

		/// <summary>
		/// Next is disabled when there are no items, or when the last displayed month is MaxDate's
		/// month.
		/// </summary>
		private void OnCanExecuteNext(CanExecuteRoutedEventArgs e)
		{
			if (_calendarItems.Count == 0)
			{
				e.CanExecute = false;
			}
			else
			{
				DateTime currentDate = _calendarItems[_calendarItems.Count - 1]._firstMonthDate;
				if (currentDate.Year == MaxDate.Year && currentDate.Month == MaxDate.Month)
					e.CanExecute = false;
				else
					e.CanExecute = true;
			}
		}

		#endregion // default command handlers

		#endregion

		/// <summary>
		/// Class-level bindings make every instance handle both navigation commands without
		/// per-instance setup.
		/// </summary>
		static C1Calendar()
		{
			CommandManager.RegisterClassCommandBinding(typeof(C1Calendar),
				new CommandBinding(PreviousMonthCommand, OnCommand, OnCanExecutePrev));
			CommandManager.RegisterClassCommandBinding(typeof(C1Calendar),
				new CommandBinding(NextMonthCommand, OnCommand, OnCanExecuteNext));
		}

		/// <summary>
		/// True while the months panel is the one built by SetDefaultPanel.
		/// </summary>
		private bool _isDefaultPanel = true;

		/// <summary>
		/// Set from outside this class. Being non-null is what marks the control as initialized.
		/// </summary>
		internal C1CalendarPresenter _presenter;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Calendar"/> class.
		/// </summary>
		public C1Calendar()
		{
			// The default panel is set before the date lists are assigned. Assigning the lists
			// runs their change callbacks, which here only attach weak listeners, because
			// IsInitializedInternal is still false and no slot refresh happens.
			this.DefaultStyleKey = typeof(C1Calendar);
			InvalidateCalendarHelper();
			InvalidateTheme();
			SetDefaultPanel();

			BoldedDates = new DateList();
			SelectedDates = new DateList();
			_calendarItemsBase = new DeferrableObservableCollection<C1CalendarItem>();
			// Internal code reads items through the read-only wrapper. All additions and removals
			// go through _calendarItemsBase.
			_calendarItems = new ReadOnlyObservableCollection<C1CalendarItem>(_calendarItemsBase);
		}

		/// <summary>
		/// Until a presenter is attached, RebuildSlots, SetCurrentMonth, UpdateSelection and the
		/// collection listener do nothing.
		/// </summary>
		internal override bool IsInitializedInternal
		{
			get { return _presenter != null; }
		}

		protected override void Calendar_Loaded(object sender, RoutedEventArgs e)
		{
			InvalidateCalendarHelper();
			InvalidateTheme();
			// When SelectedDate has no local value and nothing is selected yet, the list is seeded
			// with SelectedDate.
			if (ReadLocalValue(SelectedDateProperty) == DependencyProperty.UnsetValue &&
				SelectedDates != null && SelectedDates.Count == 0)
				SetSelectionToDate();
		}

        /// <summary>
        /// Displays the previous month.
        /// </summary>
        public void PreviousMonth()
        {
			// Stops at MinDate's month. Otherwise it shifts the displayed months back by one.
			if (Year == MinDate.Year && Month == MinDate.Month)
				return;

			SetCurrentMonth(-1);
        }

        /// <summary>
        /// Displays the next month.
        /// </summary>
        public void NextMonth()
        {
			// Stops at MaxDate's month. Otherwise it shifts the displayed months forward by one.
			if (Year == MaxDate.Year && Month == MaxDate.Month)
				return;

			SetCurrentMonth(1);
        }

		/// <summary>
		/// Selects today's date in C1Calendar component.
		/// </summary>
		public void Today()
		{
			// Selects exactly one day, today. Select clamps it to MinDate or MaxDate if today lies
			// outside the range.
			_anchorDate = DateTime.Today;
			Select(_anchorDate.Value, SelectionCommand.Select, 1);
		}

		private readonly DeferrableObservableCollection<C1CalendarItem> _calendarItemsBase;
		private readonly ReadOnlyObservableCollection<C1CalendarItem> _calendarItems;
		internal ReadOnlyObservableCollection<C1CalendarItem> CalendarItems
		{
			get { return _calendarItems; }
		}

		/// <summary>
		/// Only the first item may show days of the previous month and only the last may show days
		/// of the next month, so the months in between do not repeat their neighbours' days.
		/// </summary>
		private void ApplyAdjacentMonthDays()
		{
			bool applyAdjacentDays = GenerateAdjacentMonthDays;
			int count = _calendarItemsBase.Count;
			for (int i = 0; i < count; i++)
			{
				var cbi = _calendarItemsBase[i];
				cbi.GenerateAdjacentPreviousMonthDays = applyAdjacentDays && i == 0;
				cbi.GenerateAdjacentNextMonthDays = applyAdjacentDays && i == count - 1;
			}
		}

		/// <summary>
		/// Anchor day recorded on mouse down, on Today and after a month shift.
		/// </summary>
		private DateTime? _anchorDate;
		/// <summary>
		/// While true, SetSelectionToDate returns at once, so writing Year and Month in
		/// SetCurrentMonth does not reset the selection through that path.
		/// </summary>
		private bool _settingCurrentMonth = false;
		/// <summary>
		/// Shifts the displayed months by increment. If SelectedDate is no longer visible, it also
		/// moves the calendar's Year and Month by the same amount and shifts the selection with
		/// MoveSelection. Focus is moved afterwards.
		/// </summary>
		internal void SetCurrentMonth(int increment)
		{
			if (!IsInitializedInternal)
				return;

			UpdateSlots(increment);

			// Checks whether SelectedDate falls outside the span from the first item's first day
			// to the last item's last day.
			if (SelectedDate > _calendarItems[_calendarItems.Count - 1]._lastMonthDate ||
				SelectedDate < _calendarItems[0]._firstMonthDate)
			{
				// Wraps the month across years. For example, Month 12 with increment 1 gives 13,
				// which becomes 1 with Year plus one. Month 1 with increment -1 gives 0, which
				// becomes 12 with Year minus one.
				int newMonth = Month + increment;
				int newYear = Year;
				while (newMonth > 12)
				{
					newMonth -= 12;
					newYear++;
				}
				while (newMonth < 1)
				{
					newMonth += 12;
					newYear--;
				}

				_settingCurrentMonth = true;
				Year = newYear;
				Month = newMonth;
				_settingCurrentMonth = false;

				selectedDateGroupChangeInitiator = MonthProperty;
				SetSelectionToDate();
				selectedDateGroupChangeInitiator = null;
				MoveSelection(increment);
				_anchorDate = SelectedDate;
			}

			// Focus is set through a deferred invoke, so it runs after the refreshed slots have
			// been processed, not inside this update.
			PlatformIndependent.C1BeginInvoke(this, () =>
			{
				SetFocusToDay(SelectedDate);
			});
		}

		/// <summary>
		/// Gives the item at index i a range shifted so its neighbours still fit inside the
		/// calendar's range. Its minimum is MinDate plus i months, and its maximum is MaxDate minus
		/// (MonthCount - 1 - i) months. For example, with three months and the range 1 Jan 2020 to
		/// 31 Dec 2020, item 0 gets 1 Jan to 31 Oct and item 2 gets 1 Mar to 31 Dec. A maximum that
		/// would fall before the minimum is pinned to the minimum.
		/// </summary>
		internal void UpdateMinMaxDateForMonthCalendar(C1CalendarItem cal)
		{
			if (_calendarItems.Contains(cal))
			{
				int index = _calendarItems.IndexOf(cal);
				cal.MinDate = MinDate.AddMonths(index);
				DateTime maxDate = MaxDate.AddMonths(index - MonthCount + 1);
				cal.MaxDate = maxDate > cal.MinDate ? maxDate : cal.MinDate;
			}
		}

		/// <summary>
		/// Passes true to each item, whereas UpdateSelection passes false when only the selection
		/// changed.
		/// </summary>
		private void RefreshSlots()
		{
			int count = _calendarItems.Count;
			for (int i = 0; i < count; i++)
			{
				_calendarItems[i].RefreshSlots(true);
			}
		}

		/// <summary>
		/// Asks each item's presenter in display order, and stops at the first one that accepts
		/// focus for the day. Items without a presenter are skipped.
		/// </summary>
		private void SetFocusToDay(DateTime day)
		{
			int count = _calendarItems.Count;
			for (int i = 0; i < count; i++)
			{
				var presenter = _calendarItems[i]._presenter;
				if (presenter != null && presenter.SetFocusToDay(day))
					break;
			}
		}

		private void UpdatePresenter()
		{
			if (_presenter != null)
			{
				_presenter.Update();
			}
		}

		/// <summary>
		/// MonthCount is capped before the base handler runs. SelectedDate is then pulled back to
		/// MaxDate if needed, the items are rebuilt, and commands are requeried so Next/Previous
		/// update their enabled state.
		/// </summary>
		protected override void OnMaxDateChanged(DependencyPropertyChangedEventArgs e)
		{
			InvalidateMonthCount();
			base.OnMaxDateChanged(e);
			if (SelectedDate > MaxDate)
			{
				SetValue(SelectedDateProperty, MaxDate);
			}
			RebuildSlots(false);
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// Same sequence as OnMaxDateChanged, but for the lower bound: a SelectedDate earlier than
		/// MinDate is moved up to MinDate.
		/// </summary>
		protected override void OnMinDateChanged(DependencyPropertyChangedEventArgs e)
		{
			InvalidateMonthCount();
			base.OnMinDateChanged(e);
			if (SelectedDate < MinDate)
			{
				SetValue(SelectedDateProperty, MinDate);
			}
			RebuildSlots(false);
			CommandManager.InvalidateRequerySuggested();
		}

		#region ObjectModel

		private bool _changingTheme = false;

		/// <summary>
		/// The flag stops re-entry if clearing Style leads back into this method. Style is cleared
		/// only when it has no local value, so a Style set by the user is never removed here.
		/// </summary>
		protected override void RefreshTheme(ResourceDictionary oldTheme, ResourceDictionary newTheme)
		{
			if (_changingTheme)
				return;
			_changingTheme = true;

			if (ReadLocalValue(StyleProperty) == DependencyProperty.UnsetValue)
				ClearValue(StyleProperty);

			_changingTheme = false;
		}

		/// <summary>
		/// The old presenter is detached from this calendar before the new template is applied.
		/// </summary>
		public override void OnApplyTemplate()
		{
			if (_presenter != null)
				_presenter.DetachFromCalendar(this);
			InvalidateCalendarHelper();
			base.OnApplyTemplate();
		}

		#endregion // ObjectModel

		/// <summary>
		/// With full false, existing items up to MonthCount are kept, extra ones are disposed from
		/// the end, and missing ones are appended. With full true, the target is 0, so every item
		/// is disposed and MonthCount new ones are created. For example, with 3 items and
		/// MonthCount 2, a partial rebuild disposes only the last item. UpdateSlots(0) then assigns
		/// months starting from Year and Month.
		/// </summary>
		internal override void RebuildSlots(bool full)
		{
			if (!IsInitializedInternal)
				return;

			int monthCount = MonthCount;
			int targetCount = full ? 0 : monthCount;

			// remove slots that are already disposed first
			for (int i = _calendarItemsBase.Count - 1; i >= 0; i--)
			{
				// Items that are already disposed are removed without calling Dispose again.
				if (_calendarItemsBase[i].IsDisposed)
					_calendarItemsBase.RemoveAt(i);
			}

			while (_calendarItemsBase.Count > targetCount)
			{
				int last = _calendarItemsBase.Count - 1;
				_calendarItemsBase[last].Dispose();
				_calendarItemsBase.RemoveAt(last);
			}
			while (_calendarItemsBase.Count < monthCount)
			{
				_calendarItemsBase.Add(new C1CalendarItem(this));
			}
			UpdateSlots(0);
		}

		// increment == 0 when called from rebuild slots.
		private void UpdateSlots(int increment)
		{
			int count = _calendarItemsBase.Count;
			// A rebuild starts at the calendar's own Year and Month. A shift starts from the first
			// item's month moved by increment.
			DateTime firstMonthDate = increment == 0 ? new DateTime(Year, Month, 1) : _calendarItemsBase[0]._firstMonthDate.AddMonths(increment);
			DateTime minMonthDate = new DateTime(MinDate.Year, MinDate.Month, 1);
			DateTime maxMonthDate = new DateTime(MaxDate.Year, MaxDate.Month, 1);
			DateTime lastMonthDate = firstMonthDate.AddMonths(count - 1);
			// Keeps the block inside the allowed months. For example, with 3 items, MaxDate in
			// December 2020 and a start in November 2020, the last month would be January 2021, so
			// the start moves back to October 2020. Otherwise a start before MinDate's month is
			// raised to that month.
			if (lastMonthDate > maxMonthDate)
			{
				firstMonthDate = maxMonthDate.AddMonths(1 - count);
			}
			else if (firstMonthDate < minMonthDate)
			{
				firstMonthDate = minMonthDate;
			}

			int year = firstMonthDate.Year;
			int month = firstMonthDate.Month;
			for (int i = 0; i < count; i++)
			{
				C1CalendarItem cal = _calendarItemsBase[i];
				cal.Year = year;
				cal.Month = month;
				// Each following item gets the next month, wrapping from December to January of
				// the next year.
				if (month == 12)
				{
					month = 1;
					year++;
				}
				else
				{
					month++;
				}
			}
			// After months are reassigned, the adjacent-day flags, slot contents, any pending
			// selection batch and the presenter are all brought up to date, in that order.
			ApplyAdjacentMonthDays();
			RefreshSlots();
			FinishSelection();
			UpdatePresenter();
		}

		/// <summary>
		/// Ends a drag and closes a batch update on SelectedDates opened by a mouse press or Shift
		/// navigation. It is called on mouse up, on Shift release and after every slot update.
		/// </summary>
		private void FinishSelection()
		{
			_leftButtonDown = false;
			if (SelectedDates != null && SelectedDates.InUpdate)
				SelectedDates.EndUpdate();
		}

		private bool _leftButtonDown = false;
		/// <summary>
		/// Ctrl takes priority over Shift: Ctrl toggles, Shift extends, and a plain click selects.
		/// daysNumber consecutive days from date are affected. The batch opened here stays open
		/// during the drag, because Select does not end it while the button is down.
		/// </summary>
		internal void DoMouseLeftButtonDown(DateTime date, int daysNumber)
		{
			_anchorDate = date;
			_leftButtonDown = true;
			SelectionCommand cmd = SelectionCommand.Select;
			if (KeyboardUtil.Ctrl)
				cmd = SelectionCommand.Toggle;
			else if (KeyboardUtil.Shift)
				cmd = SelectionCommand.Extend;
			if (!SelectedDates.InUpdate)
				SelectedDates.BeginUpdate();
			Select(date, cmd, daysNumber);
		}

		#region Event handling

		/// <summary>
		/// Releasing either Shift key closes the batch that Shift plus arrow keys opened in
		/// HandleKeyboardSelection.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
				FinishSelection();
			base.OnKeyUp(e);
		}

		/// <summary>
		/// The Windows key is treated the same as Ctrl.
		/// </summary>
		private static void GetMetaKeyState(out bool ctrl, out bool shift)
		{
			ctrl = (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
			ctrl |= (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;
			shift = (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
		}

		/// <summary>
		/// Under right-to-left flow, Left and Right are swapped so arrows move visually. All other
		/// keys pass through unchanged.
		/// </summary>
		private static Key GetLogicalKey(FlowDirection flowDirection, Key originalKey)
		{
			// we don't take RTL modifiers into account here because the app
			// can use LeftAlt + RightCtrl or some other unusual combination.
			Key key = originalKey;

			if (flowDirection == FlowDirection.RightToLeft)
			{
				// they are mirrored
				switch (originalKey)
				{
					case Key.Left:
						key = Key.Right;
						break;
					case Key.Right:
						key = Key.Left;
						break;
				}
			}
			return key;
		}

		/// <summary>
		/// Keyboard moves start from the focused slot. Up and Down move a week, Left and Right move
		/// a day, and Home goes to today. PageUp and PageDown change month without selecting. End
		/// is swallowed, and other keys are left unhandled. An empty slot marks the key as handled
		/// and does nothing else.
		/// </summary>
		internal void HandleKeyboardSelection(DaySlot slot, KeyEventArgs e)
		{
			if (slot.Empty)
			{
				e.Handled = true;
				return;
			}

			DateTime day = slot.Date.Value;
			SelectionCommand cmd = SelectionCommand.Select;

			bool ctrl, shift;
			GetMetaKeyState(out ctrl, out shift);
			// Ctrl is applied after Shift, so with both held the command is Toggle.
			if (shift)
				cmd = SelectionCommand.Extend;
			if (ctrl)
				cmd = SelectionCommand.Toggle;

			// Handle key
			Key key = GetLogicalKey(this.FlowDirection, e.Key);
			switch (key)
			{
				case Key.Up:
					day = day.AddDays(-7);
					e.Handled = true;
					break;
				case Key.Down:
					day = day.AddDays(7);
					e.Handled = true;
					break;
				case Key.Home:
					day = DateTime.Today;
					e.Handled = true;
					break;
				case Key.PageDown:
					NextMonth();
					e.Handled = true;
					return;
				case Key.PageUp:
					PreviousMonth();
					e.Handled = true;
					return;
				case Key.End:
					e.Handled = true;
					return;
				case Key.Left:
					day = day.AddDays(-1);
					e.Handled = true;
					break;
				case Key.Right:
					day = day.AddDays(1);
					e.Handled = true;
					break;
			}
			// Only handled keys that move to a day reach this point. The navigation keys returned
			// earlier.
			if (e.Handled)
			{
				// With Shift held, the batch stays open until Shift is released, so a run of arrow
				// presses extends one selection.
				if (shift && !SelectedDates.InUpdate)
					SelectedDates.BeginUpdate();
				Select(day, cmd, 1);
				// Focus moves in a deferred call to the first item whose presenter can focus the
				// new day, after the selection refresh has been processed.
				PlatformIndependent.C1BeginInvoke(this, new Action(delegate
				{
					foreach (C1CalendarItem cal in _calendarItems)
					{
						if (cal._presenter != null && cal._presenter.SetFocusToDay(day))
						{
							break;
						}
					}
				}));
				UpdatePresenter();
			}
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			FinishSelection();
			base.OnMouseLeftButtonUp(e);
		}

		/// <summary>
		/// Applies a selection command to daysNumber days starting at day. It first clamps the
		/// range to MinDate and MaxDate and caps it at MaxSelectionCount. Then it toggles, replaces
		/// or extends SelectedDates, and finally ends its own batch or refreshes the slots.
		/// </summary>
		private void Select(DateTime day, SelectionCommand cmd, int daysNumber)
		{
			bool needEndUpdate = false;

			// last comes from the unclamped start. For example, with day two days before MinDate
			// and daysNumber 7, last is MinDate + 4, so the range becomes 5 days starting at
			// MinDate's date. A range ending on or before MinDate becomes 1 day.
			DateTime last = day.AddDays(daysNumber - 1);
			if (day < MinDate)
			{
				if (last <= MinDate)
					daysNumber = 1;
				else
					daysNumber = last.Subtract(MinDate.Date).Days + 1;
				day = MinDate.Date;
			}
			else if (day > MaxDate)
			{
				day = MaxDate.Date;
			}
			// The count is trimmed so the range stops at MaxDate. A start after MaxDate was moved
			// to MaxDate above, which leaves one day.
			if (last > MaxDate)
			{
				daysNumber = MaxDate.Subtract(day).Days + 1;
			}

			// With a maximum of one, any command acts as a plain select, so SelectedDate is always
			// the single selected date.
			int maxCount = MaxSelectionCount;
			// This is the easiest way to ensure SelectedDate will be selected.
			if (maxCount == 1)
				cmd = SelectionCommand.Select;

			DateList list = SelectedDates;

			if (maxCount < daysNumber)
				daysNumber = maxCount;

			// Toggle opens a batch if none is open. needEndUpdate records that this call must
			// close it.
			if (cmd == SelectionCommand.Toggle)
			{
				if (!list.InUpdate)
				{
					needEndUpdate = true;
					list.BeginUpdate();
				}
				// Toggle removes the range if its first day is selected. If only part of a
				// multi-day range is selected, the range is added instead. For example, 7 days
				// with 3 selected are filled in rather than cleared.
				bool select = list.Contains(day);
				if (select && daysNumber > 1)
				{
					// toggle on range, only those days that actually selected should be cleared
					int checkSelection = 0;
					for (int i = 0; i < daysNumber; i++)
					{
						if (list.Contains(day.AddDays(i)))
							checkSelection += 1;
					}
					if (checkSelection > 0 && checkSelection < daysNumber) // like Excel
						select = false;
				}

				if (select)
				{
					for (int i = 0; i < daysNumber; i++)
						list.Remove(day.AddDays(i));
				}
				else
				{
					for (int i = 0; i < daysNumber; i++)
					{
						// Adding stops when the list reaches MaxSelectionCount, and dates already
						// present are skipped.
						if (list.Count == maxCount)
							break;
						DateTime d = day.AddDays(i);
						if (!list.Contains(d))
							list.Add(d);
					}
				}
			}
            // Select moves SelectedDate to day. Extend keeps SelectedDate and stretches the range
            // to include it. For example, with SelectedDate on the 10th and an extend to the 5th
            // for one day, last moves to the 10th, giving 6 days from the 5th to the 10th.
            if (cmd == SelectionCommand.Select || cmd == SelectionCommand.Extend)
            {
                DateTime first = day;
					last = day.AddDays(daysNumber - 1);
                if (cmd == SelectionCommand.Extend)
                {
                    if (SelectedDate < day)
                    {
                        first = SelectedDate;
                    }
                    else if (last < SelectedDate.AddDays(daysNumber - 1))
                    {
                        last = SelectedDate.AddDays(daysNumber - 1);
                    }
                }
                else
                {
                    if (SelectedDate != day)
                        SelectedDate = day;
                }
                daysNumber = last.Subtract(first).Days + 1;

                // Because || stops at the first true term, list[0] and list[daysNumber - 1] are
                // read only when the counts are equal, so the indexes are always in range.
                bool selChanged = daysNumber != list.Count || first != list[0] || last != list[daysNumber - 1];

					if (selChanged)
                {
						if (!list.InUpdate)
						{
							needEndUpdate = true;
							list.BeginUpdate();
						}
						// The list is rewritten as consecutive days from first, cut off at
						// MaxSelectionCount. An extended range longer than the maximum keeps its
						// earliest days.
						list.Clear();
						for (int i = 0; i < daysNumber; i++)
						{
							if (list.Count == maxCount)
								break;
							list.Insert(i, first.AddDays(i));
						}
                }
            }

			// A batch opened here is closed unless a drag is in progress. Otherwise, including
			// when a drag or Shift batch is still pending, the slots are refreshed directly so the
			// view follows the selection.
			if (!_leftButtonDown && needEndUpdate)
				list.EndUpdate();
			else
				UpdateSelection(SelectedDate);
		}

		/// <summary>
		/// A date outside the displayed months rebuilds the items around the calendar's Year and
		/// Month. Otherwise each item gets a light refresh. The loop uses MonthCount as the number
		/// of items.
		/// </summary>
		private void UpdateSelection(DateTime newDate)
		{
			if (IsInitializedInternal)
			{
				int monthCount = MonthCount;
				if (newDate < _calendarItems[0]._firstMonthDate || newDate > _calendarItems[monthCount - 1]._lastMonthDate)
				{
					RebuildSlots(false);
					return;
				}
				for (int i = 0; i < monthCount; i++)
				{
					_calendarItems[i].RefreshSlots(false);
				}
			}
		}

		/// <summary>
		/// Moves the selection along with a month shift. An empty list or a zero increment leaves
		/// it unchanged. A selection of whole weeks shifts by a whole number of weeks. Any other
		/// selection whose first date is no longer shown moves its first date by increment months
		/// and refills the rest as consecutive days.
		/// </summary>
		private void MoveSelection(int increment)
		{
			if (SelectedDates.Count == 0)
				return;

			DateTime selectedDatesMinDate = SelectedDates[0];

			if (increment == 0)
				return;

			bool needsEndUpdate = false;
			if (!SelectedDates.InUpdate)
			{
				needsEndUpdate = true;
				SelectedDates.BeginUpdate();
			}
			DateTime currentMinMonthDate = _calendarItems[0]._firstMonthDate;
			DateTime currentMaxMonthDate = _calendarItems[_calendarItems.Count - 1]._firstMonthDate.AddMonths(1).AddDays(-1d);
			if (SelectedDates.IsFullWeek(CalendarHelper.WeekStart))
			{
				if (selectedDatesMinDate == currentMinMonthDate)
					return;
				int itemcount = 0;
				if (selectedDatesMinDate < currentMinMonthDate)
				{
					// Shifts forward by whole weeks. For example, a week starting 4 Jan 2021 with
					// the view now starting 1 Feb 2021: 1 Jan to 1 Feb is 31 days, rounded down to
					// 28. The 4th plus 28 days is 1 Feb, which is outside January, so the offset
					// stays 28.
					itemcount = (currentMinMonthDate - new DateTime(selectedDatesMinDate.Year, selectedDatesMinDate.Month, 1)).Days;
					itemcount = itemcount - itemcount % 7;
					DateTime shiftedStart = selectedDatesMinDate.AddDays(itemcount);
					if (shiftedStart.Month == selectedDatesMinDate.Month)
						itemcount += 7;
				}
				else if (SelectedDates[SelectedDates.Count - 1] > currentMaxMonthDate)
				{
					if (_calendarItems.Count == 1)
					{
						itemcount = (currentMinMonthDate - new DateTime(selectedDatesMinDate.Year, selectedDatesMinDate.Month, 1)).Days;
					}
					else
					{
						DateTime lastSelected = SelectedDates[SelectedDates.Count - 1];
						itemcount = (currentMaxMonthDate - new DateTime(lastSelected.Year, lastSelected.Month, 1).AddMonths(1)).Days;
					}
					// When the selection lies after the displayed months, the offset is taken down
					// to whole weeks and one more week back. It is moved one week forward again if
					// the shifted start does not land in the month increment away from the
					// selection's start.
					itemcount = itemcount - itemcount % 7 - 7;
					DateTime shiftedStart = selectedDatesMinDate.AddDays(itemcount);
					if (shiftedStart.Month != selectedDatesMinDate.AddMonths(increment).Month)
						itemcount += 7;
				}
				for (int i = 0; i < SelectedDates.Count; i++)
				{
					SelectedDates[i] = SelectedDates[i].AddDays(itemcount);
				}
			}

			else if (selectedDatesMinDate < currentMinMonthDate || selectedDatesMinDate > currentMaxMonthDate)
			{
				// AddMonths keeps the day when it exists and clamps it otherwise. For example, [30
				// Jan 2021, 31 Jan 2021] moved by one month becomes [28 Feb 2021, 1 Mar 2021].
				SelectedDates[0] = selectedDatesMinDate.AddMonths(increment);
				for (int i = 1; i < SelectedDates.Count; i++)
				{
					SelectedDates[i] = SelectedDates[0].AddDays(i);
				}
			}
			if (needsEndUpdate)
				SelectedDates.EndUpdate();
		}

		/// <summary>
		/// Called when SelectedDate changes.
		/// </summary>
		protected override void SetSelectionToDate()
		{
			// Skipped while SetCurrentMonth writes Year and Month, and while a change started from
			// SelectedDates, Month or Year is being handled. This stops such changes from
			// collapsing a multi-day selection.
			if (_settingCurrentMonth)
				return;
			if (selectedDateGroupChangeInitiator == SelectedDatesProperty ||
				selectedDateGroupChangeInitiator == MonthProperty ||
				selectedDateGroupChangeInitiator == YearProperty)
			{
				return;
			}

			if (SelectedDates != null)
			{
				// Resets the list to the single SelectedDate when it is empty, holds several
				// dates, or holds one different date. The edit is wrapped in a batch unless one is
				// already open.
				if (SelectedDates.Count != 1 || (SelectedDates.Count == 1 && !SelectedDates.Contains(SelectedDate)))
				{
					bool iu = false;
					if (!SelectedDates.InUpdate)
					{
						SelectedDates.BeginUpdate();
						iu = true;
					}
					SelectedDates.Clear();
					SelectedDates.Add(SelectedDate);
					if (iu)
						SelectedDates.EndUpdate();
				}
			}
		}

		/// <summary>
		/// While dragging without Ctrl, a hit test from the root visual finds the slot under the
		/// pointer, and the selection is extended to it. A week-number slot extends by seven days
		/// from its date. Empty and adjacent-month day slots are ignored, and only the first
		/// matching slot is used.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (!KeyboardUtil.Ctrl && _leftButtonDown)
			{
				Point pos = e.GetPosition(Application.Current.RootVisual());
				IEnumerable<UIElement> elements = this.HitTest(pos);
				foreach (UIElement el in elements)
				{
					ContentPresenter slotpresenter = el as ContentPresenter;
					if (slotpresenter != null)
					{
						DaySlot daySlot = slotpresenter.DataContext as DaySlot;
						if (daySlot != null)
						{
							if (!daySlot.Empty && !daySlot.IsAdjacent)
							{
								Select(daySlot.Date.Value, SelectionCommand.Extend, 1);
								break;
							}
						}
						else
						{
							WeekNumberSlot weekNumerSlot = slotpresenter.DataContext as WeekNumberSlot;
							if (weekNumerSlot != null && !weekNumerSlot.IsEmpty)
							{
								Select(weekNumerSlot.Date, SelectionCommand.Extend, 7);
								break;
							}
						}
					}
				}
			}
			base.OnMouseMove(e);
		}

		#endregion

		#region ICollectionChangedListener Members

		/// <summary>
		/// Notifications are ignored until a presenter is attached. Otherwise they are dispatched
		/// by comparing the sender with the current BoldedDates and SelectedDates lists.
		/// </summary>
		void ICollectionChangedListener.OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (!IsInitializedInternal)
				return;
			if (BoldedDates.Equals(sender))
			{
				_boldedDates_CollectionChanged(sender, e);
				return;
			}
			if (SelectedDates.Equals(sender))
			{
				_selectedDates_CollectionChanged(sender, e);
				return;
			}
		}

		/// <summary>
		/// Kept so each listener can be disconnected when its list property is replaced.
		/// </summary>
		private WeakCollectionChangedListener _selDatesListener;
		private WeakCollectionChangedListener _bldDatesListener;
		#endregion
	}
}
