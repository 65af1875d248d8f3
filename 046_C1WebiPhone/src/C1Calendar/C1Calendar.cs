using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Web;
using System.Web.Handlers;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.Design.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Util;
using System.Web.Caching;
using C1.Web.iPhone;
using C1.Web.iPhone.Localization;
using System.Web.UI.WebControls.Expressions;
using System.Security.Permissions;
using System.Security;
using System.Web.Security;
using C1.Web.iPhone.Design;

#pragma warning disable 1591

namespace C1.Web.iPhone.C1Calendar
{
	/// <summary>
	/// Represents a calendar control.
	/// </summary>
	[PersistChildren(false)]
	[ToolboxData("<{0}:C1Calendar runat=server></{0}:C1Calendar>")]
	[ParseChildren(true)]
	[ControlValueProperty("DisplayDate")]
	[Designer(typeof(C1CalendarDesigner))]
	[DefaultProperty("DisplayDate")]
	[Localizable(true)]
	[System.Drawing.ToolboxBitmap(typeof(C1Calendar), "C1Calendar.png")]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[LicenseProvider(typeof(ProductLicenseProvider))]
	public class C1Calendar : C1ThemeableControl, INamingContainer, IPostBackEventHandler, IPostBackDataHandler
	{
		/// <summary>
		/// Initializes a new instance of the C1Calendar control.
		/// </summary>
		public C1Calendar()
			: base(HtmlTextWriterTag.Div)
		{
			// The license check runs before any state is set up.
			VerifyLicense();
			m_JsonDataHelper = new JsonSerializableHelper(this, this);
		}

		#region events
		private EventHandler _selectedDatesChanged;
		private EventHandler _displayDateChanged;

		/// <summary>
		/// Occurs when the selected date and/or date range is changed 
		/// on the client and the changes are sent to the server.
		/// </summary>
		[C1Description("C1Calendar.SelectedDatesChanged")]
		public event EventHandler SelectedDatesChanged
		{
			add { _selectedDatesChanged += value; }
			remove { _selectedDatesChanged -= value; }
		}

		/// <summary>
		/// Raises the SelectedDatesChanged event.
		/// </summary>
		public void OnSelectedDatesChanged(EventArgs e)
		{
			// With no subscribers, raising the event does nothing.
			if (_selectedDatesChanged != null)
				_selectedDatesChanged(this, e);
		}

		/// <summary>
		/// Occurs when the currently displayed month is changed
		/// by user and the change is sent to the server.
		/// </summary>
		[C1Description("C1Calendar.DisplayDateChanged")]
		public event EventHandler DisplayDateChanged
		{
			add { _displayDateChanged += value; }
			remove { _displayDateChanged -= value; }
		}

		/// <summary>
		/// Raises the DisplayDateChanged event.
		/// </summary>
		public void OnDisplayDateChanged(EventArgs e)
		{
			if (_displayDateChanged != null)
				_displayDateChanged(this, e);
		}
		#endregion

		#region public properties
		/// <summary>
		/// Gets or sets the value indicating whether Display None should be applied to the control.
		/// </summary>
		[C1Description("C1Calendar.DisplayVisible")]
		[DefaultValue(true)]
		[Json(true, true, true)]
		public virtual bool DisplayVisible
		{
			get
			{
				// A missing entry counts as true, so the calendar shows by default.
				return (ViewState["DisplayVisible"] == null || (bool)ViewState["DisplayVisible"]);
			}
			set
			{
				if (DisplayVisible != value)
				{
					ViewState["DisplayVisible"] = value;
					OnPropertyChanged("DisplayVisible");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the control is enabled.
		/// </summary>
		[DefaultValue(true)]
		[Json(true, true, true)]
		[Bindable(true)]
		[Themeable(false)]
		public override bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				base.Enabled = value;
			}
		}
		
		/// <summary>
		/// Determines whether to display days that belong to other month in a month view.
		/// </summary>
		[C1Description("C1Calendar.ShowOtherMonthDays", "Determines whether to display days that belong to other month in a month view.")]
		[DefaultValue(true)]
		[Json(true, true, true)]
		[NotifyParentProperty(true)]
		[C1Category("Category.Appearance")]
		public bool ShowOtherMonthDays
		{
			get
			{
				object result = ViewState["ShowOtherMonthDays"];
				return (result == null) ? true : (bool)result;
			}
			set
			{
				if (ShowOtherMonthDays != value)
				{
					ViewState["ShowOtherMonthDays"] = value;
					OnPropertyChanged("ShowOtherMonthDays");
				}
			}
		}

		/// <summary>
		/// Determines the number of day columns used to display dates in the month view.
		/// </summary>
		[C1Description("C1Calendar.DayColumns")]
		[DefaultValue(7)]
		[Json(true, true, 7)]
		[NotifyParentProperty(true)]
		[C1Category("Category.Layout")]
		public int DayColumns
		{
			get
			{
				object result = ViewState["DayColumns"];
				return (result == null) ? 7 : (int)result;
			}
			set
			{
				if (DayColumns != value)
				{
					// Zero and negative values are rejected. Because the check sits inside the
					// change test, assigning the current value never throws.
					if (value <= 0)
						throw new ArgumentOutOfRangeException();

					ViewState["DayColumns"] = value;
					OnPropertyChanged("DayColumns");
				}
			}
		}

		/// <summary>
		/// Determines whether a postback automatically occurs when a user selects an date in the calendar.
		/// </summary>
		[C1Description("C1Calendar.AutoPostBackOnSelect")]
		[DefaultValue(false)]
		[Json(true, true, false)]
		[C1Category("Category.Behavior")]
		public bool AutoPostBackOnSelect
		{
			get
			{
				object result = ViewState["AutoPostBackOnSelect"];
				return (result == null) ? false : (bool)result;
			}
			set
			{
				if (AutoPostBackOnSelect != value)
				{
					ViewState["AutoPostBackOnSelect"] = value;
					OnPropertyChanged("AutoPostBackOnSelect");
				}
			}
		}

		/// <summary>
		/// Determines whether a postback automatically occurs when a user navigates the calendar.
		/// </summary>
		[C1Description("C1Calendar.AutoPostBackOnNavigate")]
		[DefaultValue(false)]
		[Json(true, true, false)]
		[C1Category("Category.Behavior")]
		public bool AutoPostBackOnNavigate
		{
			get
			{
				object result = ViewState["AutoPostBackOnNavigate"];
				return (result == null) ? false : (bool)result;
			}
			set
			{
				if (AutoPostBackOnNavigate != value)
				{
					ViewState["AutoPostBackOnNavigate"] = value;
					OnPropertyChanged("AutoPostBackOnNavigate");
				}
			}
		}

		/// <summary>
		/// Gets or sets the culture information used in date formatting. It also determines the date display in the client side.
		/// </summary>
		/// <remarks>
		/// Neutral cultures are not supported and throws an exception while setting this property.
		/// </remarks>
		[C1Description("C1Calendar.CultureInfo")]
		[DefaultValue(typeof(System.Globalization.CultureInfo), "en-US")]
		[TypeConverter(typeof(System.ComponentModel.CultureInfoConverter))]
		[C1Category("Category.Localization")]
		[NotifyParentProperty(true)]
		public System.Globalization.CultureInfo CultureInfo
		{
			get
			{
				// Returns null when nothing has been set. UsedCultureInfo then falls back to the
				// thread's current culture.
				return (System.Globalization.CultureInfo)ViewState["CultureInfo"];
			}
			set
			{
				if (CultureInfo != value)
				{
					// Null is accepted and means "use the current culture". Only neutral cultures
					// are rejected.
					if ((value != null) && (value.IsNeutralCulture))
						throw new ArgumentException(C1Localizer.GetString("C1Calendar.NeutralCultureIsNotSupported"));

					ViewState["CultureInfo"] = value;
					OnPropertyChanged("CultureInfo");
				}
			}
		}

		/// <summary>
		/// Represents a culture used in formatting the control dates.
		/// </summary>
		[C1Description("C1Calendar.UsedCultureInfo")]
		public System.Globalization.CultureInfo UsedCultureInfo
		{
			get
			{
				// Every name, title and first-day value the control produces is formatted with
				// this culture.
				return (CultureInfo == null) ? System.Globalization.CultureInfo.CurrentCulture : CultureInfo;
			}
		}

		/// <summary>
		/// Determines whether or not to display the month number in the 
		/// day cell within the month navigator.
		/// </summary>
		[C1Description("C1Calendar.MonthDayFormat")]
		[DefaultValue(MonthDayFormat.NoPadding)]
		[Json(true, true, MonthDayFormat.NoPadding)]
		[C1Category("Category.Localization")]
		[NotifyParentProperty(true)]
		public MonthDayFormat MonthDayFormat
		{
			get
			{
				object result = ViewState["MonthDayFormat"];
				return (result == null) ? MonthDayFormat.NoPadding : (MonthDayFormat)result;
			}
			set
			{
				// Unlike most properties here, this setter skips the change test and raises no
				// OnPropertyChanged.
				ViewState["MonthDayFormat"] = value;
			}
		}

		/// <summary>
		/// Determines whether to display the calendar title.
		/// </summary>
		[C1Description("C1Calendar.ShowCalendarTitle")]
		[DefaultValue(true)]
		[Json(true, true, true)]
		[NotifyParentProperty(true)]
		[C1Category("Category.Title")]
		public bool ShowCalendarTitle
		{
			get
			{
				object result = ViewState["ShowCalendarTitle"];
				return (result == null) ? true : (bool)result;
			}
			set
			{
				if (ShowCalendarTitle != value)
				{
					ViewState["ShowCalendarTitle"] = value;
					OnPropertyChanged("ShowCalendarTitle");
				}
			}
		}

		/// <summary>
		/// Determines the display format of the calendar title.
		/// By default the calendar title has the following format: "{0:MMMM yyyy}". 
		/// {0} is a placeholder for the start date of the calendar. You can use 
		/// any DateTime format you want for this string.
		/// </summary>
		[C1Description("C1Calendar.CalendarTitle")]
		[TypeConverter("C1.Web.iPhone.Design.CalendarTitleConverter")] 
		[DefaultValue("{0:MMMM yyyy}")]
		[Json(true, true, "{0:MMMM yyyy}")]
		[NotifyParentProperty(true)]
		[C1Category("Category.Title")]
		public string CalendarTitle
		{
			get
			{
				object result = ViewState["CalendarTitle"];
				return (result == null) ? ("{0:MMMM yyyy}") : (string)result;
			}
			set
			{
				if (CalendarTitle != value)
				{
					ViewState["CalendarTitle"] = value;
					OnPropertyChanged("CalendarTitle");
				}
			}
		}

		/// <summary>
		/// Determines the display format of the month view title of the C1rCalendar.
		/// By default the month view has the following format: "{0:MMMM yyyy}". 
		/// {0} is a placeholder for the start date of the calendar. You can use 
		/// any DateTime format you want for this string.
		/// </summary>
		[C1Description("C1Calendar.MonthViewTitle")]
		[TypeConverter("C1.Web.iPhone.Design.MonthViewTitleConverter")]
		[DefaultValue("{0:MMMM yyyy}")]
		[Json(true, true, "{0:MMMM yyyy}")]
		[NotifyParentProperty(true)]
		[C1Category("Category.Title")]
		public string MonthViewTitle
		{
			get
			{
				object result = ViewState["MonthViewTitle"];
				return (result == null) ? ("{0:MMMM yyyy}") : (string)result;
			}
			set
			{
				// This setter raises no OnPropertyChanged, unlike CalendarTitle.
				ViewState["MonthViewTitle"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to display month navigator in the C1Calendar.
		/// </summary>
		[C1Description("C1Calendar.ShowMonthNavigator")]
		[DefaultValue(true)]
		[Json(true, true, true)]
		[NotifyParentProperty(true)]
		[C1Category("Category.MonthNavigation")]
		public bool ShowMonthNavigator
		{
			get
			{
				object result = ViewState["ShowMonthNavigator"];
				return (result == null) ? true : (bool)result;
			}
			set
			{
				if (ShowMonthNavigator != value)
				{
					ViewState["ShowMonthNavigator"] = value;
					OnPropertyChanged("ShowMonthNavigator");
				}
			}
		}

		/// <summary>
		/// Gets or sets the number of months to move back or forth when the next or previous navigation control is clicked or tapped in the C1Calendar.
		/// </summary>
		[C1Description("C1Calendar.NavigationStep")]
		[DefaultValue(1)]
		[Json(true, true, 1)]
		[NotifyParentProperty(true)]
		[C1Category("Category.MonthNavigation")]
		public int NavigationStep
		{
			get
			{
				object result = ViewState["NavigationStep"];
				return (result == null) ? 1 : (int)result;
			}
			set
			{
				if (NavigationStep != value)
				{
					// Values below 1 are rejected. As with DayColumns, assigning the current value
					// skips the check.
					if (value < 1)
						throw new ArgumentOutOfRangeException(C1Localizer.GetString("C1Calendar.NavigationStepValueShouldBeGreater"));

					ViewState["NavigationStep"] = value;
					OnPropertyChanged("NavigationStep");
				}
			}
		}

		/// <summary>
		/// Gets the first day of the week for the current culture.
		/// </summary>
		[C1Description("C1Calendar.FirstDayOfWeek")]
		[DefaultValue(DayOfWeek.Sunday)]
		[Json(true)]
		[NotifyParentProperty(true)]
		[C1Category("Category.Dates")]
		public DayOfWeek FirstDayOfWeek
		{
			get
			{
				// This is read-only and follows the used culture. Changing CultureInfo is the only
				// way to change it.
				return UsedCultureInfo.DateTimeFormat.FirstDayOfWeek;
			}
		}

		/// <summary>
		/// Gets a collection of dates that cannot be selected.
		/// </summary>
		[C1Description("C1Calendar.DisabledDates")]
		[Json(true, true, null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[C1Category("Category.Dates")]
		public C1DateCollection DisabledDates
		{
			get
			{
				// The collection is created on first access, so this getter never returns null.
				if (_disabledDates == null)
						_disabledDates = new C1DateCollection();
				return _disabledDates;
			}
		}

		/// <summary>
		/// Gets or sets the maximum date.
		/// </summary>
		[C1Description("C1Calendar.MaxDate")]
		[DefaultValue(typeof(System.DateTime), "12/31/2099")]
		[Json(true, true, null)]
		[C1Category("Category.Dates")]
		public System.DateTime MaxDate
		{
			get
			{
				object d = ViewState["MaxDate"];
				// The default is written into ViewState on first read. After that the value is
				// stored, even if it was never set explicitly.
				if (d == null)
				{
					d = new DateTime(2099, 12, 31);
					ViewState["MaxDate"] = d;
				}

				return (DateTime)d;
			}
			set
			{
				if (MaxDate != value)
				{
					ViewState["MaxDate"] = value;
					OnPropertyChanged("MaxDate");
				}
			}
		}

		/// <summary>
		/// Gets or sets the minimum date.
		/// </summary>
		[C1Description("C1Calendar.MinDate")]
		[DefaultValue(typeof(System.DateTime), "1/1/1900")]
		[Json(true, true, null)]
		[C1Category("Category.Dates")]
		public System.DateTime MinDate
		{
			get
			{
				object d = ViewState["MinDate"];
				// Same as MaxDate: the first read stores the 1900-01-01 default in ViewState.
				if (d == null)
				{
					d = new DateTime(1900, 1, 1);
					ViewState["MinDate"] = d;
				}

				return (DateTime)d;
			}
			set
			{
				if (MinDate != value)
				{
					ViewState["MinDate"] = value;
					OnPropertyChanged("MinDate");
				}
			}
		}

		/// <summary>
		/// Gets a collection of days whose content is completely customized by the server-side developer.
		/// </summary>
		[C1Description("C1Calendar.CustomDays")]
		[Json(true, true, null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[C1Category("Category.Templates")]
		public C1CalendarDayCollection CustomDays
		{
			get
			{
				if (_customDays == null)
					_customDays = new C1CalendarDayCollection(this);
				return _customDays;
			}
		}

		/// <summary>
		/// Gets a collection of weekday templates that can be set  
		/// to render customized markup for certain day of week 
		/// in a month view. If not set, the default server-side 
		/// day will be rendered.
		/// </summary>
		[C1Description("C1Calendar.DayTemplates")]
		[DefaultValue((string)null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[C1Category("Category.Templates")]
		public C1CalendarDayTemplateCollection DayTemplates
		{
			get
			{
				if (_dayTemplates == null)
					_dayTemplates = new C1CalendarDayTemplateCollection();
				return _dayTemplates;
			}
		}

		/// <summary>
		/// Gets or sets the date-time the C1Calendar should display.
		/// </summary>
		[Json(true)]
		[C1Description("C1Calendar.DisplayDate")]
		[Bindable(true, BindingDirection.TwoWay)]
		[C1Category("Category.MonthView")]
		public System.DateTime DisplayDate
		{
			get
			{
				object result = ViewState["DisplayDate"];
				// When DisplayDate has never been set, it is not stored. Each read returns today's
				// date at midnight, so the value changes across a date boundary.
				if (result == null)
				{
					DateTime dt = System.DateTime.Today;
					return new System.DateTime(dt.Year, dt.Month, dt.Day);
				}
				return (DateTime)result;
			}
			set
			{
				if (DisplayDate != value)
				{
					ViewState["DisplayDate"] = value;
					OnPropertyChanged("DisplayDate");
				}
			}
		}

     
		/// <summary>
		/// Gets or sets the value indicating whether the WeekDays row should be visible in the month view.
		/// </summary>
		[C1Description("C1Calendar.ShowWeekDays")]
		[DefaultValue(true)]
		[Json(true, true, true)]
		[C1Category("Category.MonthView")]
		public bool ShowWeekDays
		{
			get
			{
				object result = ViewState["ShowWeekDays"];
				return (result == null) ? true : (bool)result;
			}
			set
			{
				if (ShowWeekDays != value)
				{
					ViewState["ShowWeekDays"] = value;
					OnPropertyChanged("ShowWeekDays");
				}
			}
		}

		/// <summary>
		/// Gets or sets the selected date. If the selection mode is set 
		/// to "MultipleDays", the SelectedDate property contains the 
		/// first selected date. If nothing is selected, the property 
		/// is set to DateTime.MinValue (1/1/1900).
		/// </summary>
		[C1Description("C1Calendar.SelectedDate")]
		[DefaultValue(typeof(System.DateTime), "1900/1/1")]
		[Bindable(true, BindingDirection.TwoWay)]
		[C1Category("Category.Selection")]
		public System.DateTime SelectedDate
		{
			get
			{
				// 1900-01-01 is the "nothing selected" value. Only the first selected date counts,
				// and its time of day is dropped by .Date.
				if (SelectedDates.Count == 0)
					return new System.DateTime(1900, 1, 1);
				return SelectedDates[0].Date; ;
			}
			set
			{
				if (SelectedDate != value)
				{
					// Setting any value replaces the whole selection. Setting 1900-01-01 leaves it
					// empty.
					SelectedDates.Clear();
					if (value != new System.DateTime(1900, 1, 1))
						SelectedDates.Add(value);

					OnPropertyChanged("SelectedDate");
				}
			}
		}

		/// <summary>
		/// Gets a collection of selected dates.
		/// </summary>
		[C1Description("C1Calendar.SelectedDates")]
		[Json(true, true, null)]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[C1Category("Category.Selection")]
		public C1DateCollection SelectedDates
		{
			get
			{ 
				if (_selectedDates == null)
				{
					_selectedDates = new C1DateCollection();
				}
				return _selectedDates;
			}
		}

		/// <summary>
		/// Gets the collection of day names formatted with the control culture.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Json(true)]
		public System.Collections.ArrayList DayNames
		{
			get
			{
				System.Collections.ArrayList days = new System.Collections.ArrayList();
				System.Globalization.DateTimeFormatInfo phi = UsedCultureInfo.DateTimeFormat;
				// The index follows the DayOfWeek values, so entry 0 is Sunday and entry 6 is
				// Saturday. This order does not depend on FirstDayOfWeek.
				for (int i = 0; i < 7; i++)
				{
					System.DayOfWeek dayName = (DayOfWeek)i;
					days.Add(String.Format("{0}", phi.GetDayName(dayName)));
				}
				return days;
			}
		}

		/// <summary>
		/// Gets a collection of abbreviated day names (Su, Mo, Tu, We, Th, Fr, Sa)
		/// in the order of the week starting from FirstDayOfWeek formatted with 
		/// the culture set for the control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Json(true)]
		public string[] AbbreviatedDayNames
		{
			get
			{
				// DateTimeFormatInfo returns this array Sunday-first, whatever the culture's first
				// day of the week.
				return UsedCultureInfo.DateTimeFormat.AbbreviatedDayNames;
			}
		}

		/// <summary>
		/// Gets the collection of month names formatted with the control culture.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Json(true, true, null)]
		public System.Collections.ArrayList MonthNames
		{
			get
			{
				System.Collections.ArrayList days = new System.Collections.ArrayList();
				System.Globalization.DateTimeFormatInfo phi = UsedCultureInfo.DateTimeFormat;
				for (int i = 0; i < 12; i++)
				{
					// GetMonthName is 1-based, so entries 0 to 11 hold months 1 to 12. A
					// thirteenth month of some calendars is not included.
					days.Add(String.Format("{0}", phi.GetMonthName(i + 1)));
				}
				return days;
			}
		}

		/// <summary>
		/// Gets or sets the date of last user selected content cell.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Json(true, true, null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.DateTime LastSelDate
		{
			get
			{
				object result = ViewState["LastSelDate"];
				if (result == null)
					result = new System.DateTime(1900, 1, 1);

				return (System.DateTime)result;
			}
			set
			{
				ViewState["LastSelDate"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the width of the control. This property is for internal usage only.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Unit Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				base.Width = value;
			}
		}

		/// <summary>
		/// Gets or sets the height of the control. This property is for internal usage only.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Unit Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
			}
		}
		#endregion public properties
		#region client-side Event Attributes

		/// <summary>
		/// A string containing the name of the JavaScript function
		/// to be invoked when the value of the SelectedDate(s) 
		/// property changes. The first argument is a reference 
		/// to the calendar and the second argument is 
		/// of a SelectedDatesChangingEventArgs type.
		/// </summary>
		[Json(true, true, "")]
		[C1Description("C1Calendar.OnClientSelectedDatesChanged")]		
		[Bindable(false)]
		[DefaultValue("")]
		[Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
		[C1Category("Category.ClientSideEvents")]
		[ClientSideHandlerArgs("calendar, selectionEventArgs")]
		[Layout(LayoutType.Behavior)]
		public string OnClientSelectedDatesChanged
		{
			get
			{
				return (ViewState["OnClientSelectedDatesChanged"] == null) ? "" : (string)ViewState["OnClientSelectedDatesChanged"];
			}
			set
			{
				if (OnClientSelectedDatesChanged != value)
				{
					// An empty string is stored as null, and the getter maps null back to "".
					// Either form therefore reads as "".
					ViewState["OnClientSelectedDatesChanged"] = (value == String.Empty) ? null : value;
					OnPropertyChanged("OnClientSelectedDatesChanged");
				}
			}
		}
 
		/// <summary>
		/// A string containing the name of the JavaScript function
		/// to be invoked when the value of the SelectedDate property
		/// changes. The first argument is a reference to the calendar.
		/// </summary>
		[Json(true, true, "")]
		[C1Description("C1Calendar.OnClientSelectionChanged")]
		[DefaultValue("")]
		[Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
		[C1Category("Category.ClientSideEvents")]
		[NotifyParentProperty(true)]
		[ClientSideHandlerArgs("calendar, selectionEventArgs")]
		public string OnClientSelectionChanged
		{
			get
			{
				object result = ViewState["OnClientSelectionChanged"];
				return (result == null) ? "" : (string)result;
			}
			set
			{
				if (OnClientSelectionChanged != value)
				{
					ViewState["OnClientSelectionChanged"] = value;
					OnPropertyChanged("OnClientSelectionChanged");
				}
			}
		}

		/// <summary>
		/// Gets the list of embedded visual styles.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string[] EmbeddedVisualStyles
		{
			get 
			{
				return new string[1] { "IPhone" };
			}
		}
		#endregion client-side Event Attributes
		#region member functions
        #region Client-Side script convention

		/// <summary>
		/// Fills imagesToCache and htmlToCache and returns
		/// cache hash key.
		/// </summary>
		/// <param name="imagesToCache">List of all images required by widget.</param>
		/// <param name="htmlToCache">Start rendering code of widget which can be cached on client.</param>
		/// <param name="hashKey">Cache hash key of images and HTML.</param>
		protected override void GetClientCacheVars(out List<string> imagesToCache, out string htmlToCache, out string hashKey)
		{
			// The key is the lower-cased runtime type name, for example "c1calendar". A derived
			// control gets its own key.
			hashKey = GetType().Name.ToLower();
			imagesToCache = null;
			htmlToCache = "" +
				"<div class=\"C1Calendar_" + VisualStyle + "\">" +
				"<div class=\"C1MonthView\">" + 
				"<div class=\"Day SelectedDay\">&nbsp;</div>" +
				"<div class=\"Day Today SelectedDay\">&nbsp;</div>" + 
				"</div></div>";
		}

        /// <summary>
        /// Returns array of script descriptors which represents client-side widget initialization.
        /// </summary>
        /// <returns></returns>
        protected override List<ScriptDescriptor> GetScriptDescriptors()
        {
            List<ScriptDescriptor> scriptDescriptors = base.GetScriptDescriptors();
            // This client type name must match the type defined in the embedded
            // C1CalendarClient.js, or $find returns nothing for this control.
            ScriptControlDescriptor scriptControlDescriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1Calendar.C1Calendar", ClientID);
            scriptDescriptors.Add(scriptControlDescriptor);
            return scriptDescriptors;
        }

        /// <summary>
        /// Returns array of script resources required by widget.
        /// </summary>
        /// <returns></returns>
        protected override List<ScriptReference> GetScriptReferences()
        {
            List<ScriptReference> scriptReferences = base.GetScriptReferences();
            // Derived controls reuse GetControlScriptReferences, so scripts added there reach
            // every subclass.
            scriptReferences.AddRange(GetControlScriptReferences());
            return scriptReferences;
        }

        /// <summary>
        /// Returns array of all script resources required by widget and all widgets
        /// which are inherited from it.
        /// </summary>
        /// <returns></returns>
        public static List<ScriptReference> GetControlScriptReferences()
        {
            List<ScriptReference> scriptReferences = new List<ScriptReference>();
            scriptReferences.AddRange(FrameworkStringConstants.GetPSReferences());
            // The resource is looked up by this embedded name in this named assembly. Renaming
            // either one breaks script loading.
            ScriptReference scriptReference = new ScriptReference("C1.Web.iPhone.C1Calendar.Resources.C1CalendarClient.js", "C1.Web.iPhone.4");
            scriptReferences.Add(scriptReference);
            return scriptReferences;
        }
        #endregion
        #region IPostBackEventHandler Members
		/// <exclude/>
		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			// Only "Select" and "Navigate" raise events. Any other argument, including null or
			// empty, is ignored.
			switch (eventArgument)
			{
				case "Select":
					OnSelectedDatesChanged(System.EventArgs.Empty);
					break;
				case "Navigate":
					OnDisplayDateChanged(System.EventArgs.Empty);
					break;
			}
		}
		#endregion

		#region IPostBackDataHandler Members

		internal void UpdateModelProperties(System.Collections.Hashtable jsonData)
		{
			// The selection is replaced only when an ArrayList is posted. An empty list clears
			// every selected date, and a missing key leaves the selection as it was. Each element
			// must be a Hashtable whose "Date" entry is a DateTime, or the cast throws.
			object val = jsonData["SelectedDates"];
			if (val != null)
			{
				ArrayList list = val as ArrayList;
				if (list != null)
				{
					SelectedDates.Clear();
					for (int i = 0; i < list.Count; i++)
					{
						Hashtable data = (Hashtable)list[i];
						SelectedDates.Add((DateTime)data["Date"]);
					}
				}
			}

			val = jsonData["DisplayDate"];
			if (val != null)
			{
				// This goes through the DisplayDate setter, so OnPropertyChanged fires only when
				// the posted value differs.
				DisplayDate = (DateTime)val;
			}

			val = jsonData["LastSelDate"];
			if (val != null)
			{
				// LastSelDate has no change check and raises no notification.
				LastSelDate = (DateTime)val;
			}
		}
		/// <exclude/>
		bool IPostBackDataHandler.LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
		{
			// This always returns false, so the page never calls RaisePostDataChangedEvent for
			// this control. Server-side change events come only through RaisePostBackEvent.
			bool bRet = false;
			Hashtable jsonData = m_JsonDataHelper.GetJsonData(postCollection);
			UpdateModelProperties(jsonData);
			return bRet;
		}
		/// <exclude/>
		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
			System.Console.WriteLine("RaisePostDataChangedEvent");
		}
		#endregion

		#region OnPreRender(), AddAttributesToRender(), RenderContents(), Render()
		/// <summary>
		/// On Pre Render.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			ClientScriptHelper.RegisterClientEvalAlert(LicenseVerified, Page, this);

			base.OnPreRender(e);
			if (!IsDesignMode)
			{
				Common.RenderSpecialIPhoneMetas(this, Page);
                ThemeHelper.RegisterRunTimeVisualStyle();
                CurrentScriptManager.RegisterScriptControl(this);
				if (Page != null)
				{
					// Registering for both calls means the page runs LoadPostData and
					// RaisePostBackEvent for this control on every postback. This holds even when
					// no posted field or event target names it.
					Page.RegisterRequiresRaiseEvent(this);
					Page.RegisterRequiresPostBack(this);
				}
			}
		}
		#region AddAttributesToRender, RenderContents, Render

		/// <summary>
		/// Adds HTML attributes and styles that need to be rendered to the specified
		/// System.Web.UI.HtmlTextWriter.
		/// </summary>
		/// <param name="writer">
		/// An System.Web.UI.HtmlTextWriter that represents the output stream to render
		/// HTML content on the client.
		/// </param>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			// The ID is fixed before attributes are written, so ClientID is stable for $find and
			// for the script descriptor.
			EnsureID();
			// Display:none applies only at run time, so a hidden calendar still appears on the
			// design surface.
			if (!DisplayVisible && !IsDesignMode)
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			base.AddAttributesToRender(writer);
		}

		/// <summary>
		/// Outputs content into HTML writer at design-time
		/// and run-time, when widget is rendered on server side.
		/// </summary>
		/// <param name="writer">HTML writer</param>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			CalendarRenderer renderer = new CalendarRenderer(this);
			renderer.RenderCalendarArea(writer);
			// Design-time style markup is written after the calendar contents and only inside the
			// designer.
			if (IsDesignMode)
				ThemeHelper.RenderDesignTimeVisualStyle(writer);
		}

		/// <summary>
		/// Sends server control content to a provided <see cref="T:HtmlTextWriter" /> object, which writes the content to be rendered on the client.
		/// </summary>
		/// <param name="writer">The output stream that renders HTML content on the client.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			// Outside design mode, an invisible calendar writes nothing at all. That includes the
			// JSON data field, so nothing is posted back for it.
			if (!DesignMode && !Visible) return;
			if (Page != null)
				Page.VerifyRenderingInServerForm(this);
			ClientScriptHelper.WriteVersionComment(writer, IsDesignMode);
			EnsureChildControls();
			// The composed class is set only for the duration of base.Render and then put back.
			// GetControlCssClass appends the current CssClass, so leaving the composed value in
			// place would make each later render nest the prefix again.
			string savedCssClass = CssClass;
			CssClass = GetControlCssClass();
			base.Render(writer);
			CssClass = savedCssClass;
			if (!IsDesignMode)
			{
				// The hidden JSON field is written after the control markup and only at run time.
				// LoadPostData reads this same field back through GetJsonData on the next
				// postback.
				m_JsonDataHelper.RenderJsonDataField(writer);
				// During a callback, no script descriptors are registered. Only full requests set
				// up the client object.
				if (Page != null && !Page.IsCallback)
				{
					CurrentScriptManager.RegisterScriptDescriptors(this);
				}
			}
		}
		#endregion
		#endregion

		#region FindControl method
		/// <summary>
		/// This is a depth-first search that returns the first control whose ID matches. Unlike the
		/// base FindControl, it descends into nested naming containers. A null collection means the
		/// search starts at this control's own children.
		/// </summary>
		private Control GetControl(string id, System.Web.UI.ControlCollection c)
		{
			if (c == null)
				c = Controls;
			foreach (Control control in c)
			{
				if (control.ID == id)
				{
					return control;
				}
				else if (control.Controls.Count > 0)
				{
					Control ctrl = GetControl(id, control.Controls);
					if (ctrl != null)
						return ctrl;
				}
			}
			return null;
		}

		/// <summary>
		/// Searches the naming container for a server control with the specified 
		/// <paramref name="id"/> parameter and returns a reference to the server control if found.
		/// </summary>
		/// <param name="id">The identifier for the control to be found.</param>
		/// <returns>The specified control, or a null reference (Nothing in Visual Basic) 
		/// if the control is not found.</returns>
		public override System.Web.UI.Control FindControl(string id)
		{
			// Child controls must exist before the search, or templated content would not be
			// found.
			EnsureChildControls();
			return GetControl(id, this.Controls);
		}
		#endregion
		protected virtual string GetControlCssClass()
		{
			// With VisualStyle "IPhone" and CssClass "x", this gives "C1Calendar C1Calendar_IPhone
			// x". An empty VisualStyle leaves "C1Calendar C1Calendar".
			string result = "C1Calendar C1Calendar";
			if (VisualStyle != "")
				result += "_" + VisualStyle;
			if (!String.IsNullOrEmpty(CssClass))
				result += " " + CssClass;
			return result;
		}

		internal bool useCssClass()
		{
			return true;
		}
		#region Data Access

		internal string GetCalendarTitle(bool isCalendarTitle, System.DateTime startDate)
		{
			try
			{
				DateTime endingDate;
				int MonthToShow = 1;

				DateTime visibleDate = DisplayDate;
				// With one month shown, the ending date is the display date itself.
				endingDate = visibleDate.AddMonths(MonthToShow - 1);
				object[] a = { startDate, visibleDate, endingDate, MonthToShow };

				// Format arguments are {0} the start date, {1} DisplayDate, {2} the ending date
				// and {3} the month count. With MonthToShow fixed at 1, {2} always equals {1} and
				// {3} is always 1. For example, the default "{0:MMMM yyyy}" under en-US prints the
				// full month name, a space and the four-digit year of startDate.
				return string.Format(UsedCultureInfo.DateTimeFormat, isCalendarTitle ? CalendarTitle : MonthViewTitle, a);
			}
			catch (FormatException)
			{
				// Any FormatException from a bad title pattern surfaces with this fixed message,
				// and the original exception is not attached. For example, "{4}" fails because
				// only four arguments, 0 to 3, exist.
				throw new FormatException("TitleFormat is invalid.");
			}
		}

		/// <summary>
		/// Gets the script expression of the client object, for inline handlers.
		/// </summary>
		internal string ClientObjectID
		{
			// For a ClientID of "Calendar1", this gives "$find('Calendar1')".
			get { return "$find('" + ClientID + "')"; }
		}

		internal string GetChildControlContent(string id)
		{
			Control control = this.FindControl(id);
			// A missing child yields an empty string rather than null.
			return (control == null) ? "" : GetControlContent(control);
		}

		internal string GetControlContent(Control control)
		{
			System.Text.StringBuilder SB = new System.Text.StringBuilder();
			System.IO.StringWriter tw = new System.IO.StringWriter(SB);
			System.Web.UI.HtmlTextWriter writer = new System.Web.UI.HtmlTextWriter(tw);
			control.RenderControl(writer);
			string renderedcontent = SB.ToString();
			// Writer newlines are removed before encoding, so the result is a single line.
			renderedcontent = renderedcontent.Replace(writer.NewLine, "");
			return UTFSupport.EncodeString(renderedcontent);
		}
        #endregion
        #endregion
        #region Fields
        private C1DateCollection _selectedDates;
		private C1DateCollection _disabledDates;
		private C1CalendarDayCollection _customDays;
		private C1CalendarDayTemplateCollection _dayTemplates;

		JsonSerializableHelper m_JsonDataHelper;
		private System.Collections.ArrayList m_dateTimeCulture = new System.Collections.ArrayList();
		private Assembly m_calledAssembly = Assembly.GetCallingAssembly();
		#endregion Fields

		#region internal Methods
		#region internal_LoadViewState

		internal bool IsValidDate(DayState dayState)
		{
			// A day is selectable only if it has none of the OtherMonth, OutOfRange or Disabled
			// flags. Any other flags, such as Today or Selected, do not affect the result.
			if ((dayState & DayState.OtherMonth) != 0)
				return false;
			if ((dayState & DayState.OutOfRange) != 0)
				return false;
			if ((dayState & DayState.Disabled) != 0)
				return false;
			return true;
		}


		internal string GetDayClassAttribute(DayState dayState, DateTime date)
		{
			string result = "Day";
			if ((dayState & DayState.WeekEnd) != 0) result += " WeekEndDay";
			if ((dayState & DayState.OtherMonth) != 0) result += " OtherMonthDay";
			if ((dayState & DayState.OutOfRange) != 0) result += " OutOfRangeDay";
			// A gap cell keeps only the week-end, other-month and out-of-range classes. It returns
			// before the disabled, today, selected and custom classes are added.
			if ((dayState & DayState.Gap) != 0)
			{
				result += " Gap";
				return result;
			}

			if ((dayState & DayState.Disabled) != 0) result += " DisabledDay";
			if ((dayState & DayState.Today) != 0) result += " Today";
			if ((dayState & DayState.Selected) != 0) result += " SelectedDay";
			if ((dayState & DayState.Gap) != 0) result += " Gap";

			if ((dayState & DayState.CustomDay) != 0)
			{
				result += " CustomDay";

				// A CustomDay flag whose date has no entry, or whose entry has an empty ClassName,
				// gets only the "CustomDay" marker class.
				C1CalendarDay day = GetCustomDay(date);

				if (day != null && !string.IsNullOrEmpty(day.ClassName))
				{
					result += " " + day.ClassName;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the custom day defined for the specified date.
		/// </summary>
		/// <param name="date">The date to look up.</param>
		/// <returns>The matching custom day, or null.</returns>
		public C1CalendarDay GetCustomDay(DateTime date)
		{
			return CustomDays[date];
		}
		
		#endregion internal_LoadViewState
		#endregion
	}
}
