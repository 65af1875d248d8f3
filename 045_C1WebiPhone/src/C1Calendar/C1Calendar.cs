using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Drawing.Design;
using System.Threading;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using ScriptControlDescriptor = System.Web.UI.ScriptControlDescriptor;
using ScriptDescriptor = System.Web.UI.ScriptDescriptor;
using ScriptReference = System.Web.UI.ScriptReference;
using System.Security.Permissions;
using System.Reflection;
using System.Collections.Specialized;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using System.Web;

namespace C1.Web.iPhone.C1Calendar
{
	/// <summary>
	/// Represents a Calendar control.
	/// </summary>
	[ToolboxData("<{0}:C1Calendar runat=server></{0}:C1Calendar>")]
	[ToolboxBitmap(typeof(C1Calendar), "C1Calendar.png")]

	[Designer(typeof(C1.Web.iPhone.Design.C1CalendarDesigner))]
	[ParseChildren(true)]
	[PersistChildren(false)]
	[DefaultProperty("DisplayDate")]
	[ControlValueProperty("DisplayDate")]
	[Localizable(true)]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[LicenseProvider(typeof(C1LicenseProvider))]
	public class C1Calendar : C1ThemeableControl, INamingContainer, IPostBackEventHandler, IPostBackDataHandler
	{
		#region ** fields
		private C1DateCollection _selectedDates;
		private C1DateCollection _disabledDates;
		private C1CalendarDayCollection _customDays;
		private C1CalendarDayTemplateCollection _dayTemplates;
		private JsonSerializableHelper json;

		private EventHandler _onSelectedDatesChanged;
		private EventHandler _onDisplayDateChanged;

		#endregion

		#region ** methods

		/// <summary>
		/// Returns a C1CalendarDay object for date specified.
		/// </summary>
		/// <param name="date">The date.</param>
		/// <returns>Returns existing day or new one.</returns>
		public C1CalendarDay GetCustomDay(DateTime date)
		{
			// The "as" cast yields null when the entry is not a C1CalendarDay, so callers must
			// allow for null.
			return CustomDays[date] as C1CalendarDay;
		}

		internal string GetDayClassName(DayState state, DateTime date)
		{
			string text = "Day";
			if ((state & DayState.WeekEnd) != 0)
			{
				text += " WeekEndDay";
			}
			if ((state & DayState.OtherMonth) != 0)
			{
				text += " OtherMonthDay";
			}
			if ((state & DayState.OutOfRange) != 0)
			{
				text += " OutOfRangeDay";
			}
			// A gap cell returns here, so it never gets the disabled, today, selected or custom
			// classes that follow.
			if ((state & DayState.Gap) != 0)
			{
				text += " Gap";
				return text;
			}
			if ((state & DayState.Disabled) != 0)
			{
				text += " DisabledDay";
			}
			if ((state & DayState.Today) != 0)
			{
				text += " Today";
			}
			if ((state & DayState.Selected) != 0)
			{
				text += " SelectedDay";
			}
			if ((state & DayState.Gap) != 0)
			{
				text += " Gap";
			}
			// Custom classes are added last, so a custom day's own ClassName comes after every
			// built-in class. A null day or an empty ClassName adds only "CustomDay".
			if ((state & DayState.Custom) != 0)
			{
				text += " CustomDay";
				C1CalendarDay c1CalendarDay = GetCustomDay(date);
				if (c1CalendarDay != null && !string.IsNullOrEmpty(c1CalendarDay.ClassName))
				{
					text = text + " " + c1CalendarDay.ClassName;
				}
			}
			return text;
		}

		/// <summary>
		/// A day is available only when it is none of other-month, out-of-range or disabled.
		/// Weekend, today, selected and custom flags do not affect the result.
		/// </summary>
		internal bool IsDayAvaliable(DayState state)
		{
			if ((state & DayState.OtherMonth) != 0)
			{
				return false;
			}
			if ((state & DayState.OutOfRange) != 0)
			{
				return false;
			}
			if ((state & DayState.Disabled) != 0)
			{
				return false;
			}
			return true;
		}

		#endregion

		#region ** constructor

		private ArrayList currentLogData = new ArrayList();
		private Assembly defAsm = Assembly.GetCallingAssembly();
		/// <summary>
		/// Initializes a new instance of the <see cref="C1Calendar"/> class.
		/// </summary>
		public C1Calendar()
			: base(HtmlTextWriterTag.Div)
		{
			// The license is checked before the JSON helper is created, so an unlicensed
			// construction fails before any state is set up.
			this.VerifyLicense();
			json = new JsonSerializableHelper(this, this);
		}
		#endregion

		#region ** properties

		/// <summary>
		/// Gets or sets a value indicating whether the calendar is visible.
		/// </summary>
		[DefaultValue(true)]
		[C1Description("C1Calendar.DisplayVisible")]
		[Json(true, true, true)]
		public virtual bool DisplayVisible
		{
			get
			{
				// A missing ViewState entry means visible.
				return (this.ViewState["DisplayVisible"] == null || (bool)this.ViewState["DisplayVisible"]);
			}
			set
			{
				if (this.DisplayVisible != value)
				{
					this.ViewState["DisplayVisible"] = value;
					OnPropertyChanged("DisplayVisible");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the C1Calendar control should be enabled.
		/// </summary>
		[Themeable(false)]
		[DefaultValue(true)]
		[Bindable(true)]

		[Json(true, true, true)]
		public override bool Enabled
		{
			get { return base.Enabled; }
			set { base.Enabled = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to display days that belong to other month in a month view.
		/// </summary>
		[Json(true, true, true)]
		[DefaultValue(true)]
		[C1Category("Category.Appearance")]
		[C1Description("C1Calendar.ShowOtherMonthDays", "Determines whether to display days that belong to other month in a month view.")]
		[NotifyParentProperty(true)]
		public bool ShowOtherMonthDays
		{
			get
			{
				object obj = ViewState["ShowOtherMonthDays"];
				if (obj == null)
				{
					return true;
				}
				else return (bool)obj;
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
		/// Gets or sets a value that specifies how many day columns will be in the month view of the calendar.
		/// </summary>
		[Json(true, true, 7)]
		[DefaultValue(7)]
		[C1Category("Category.Layout")]
		[C1Description("C1Calendar.DayColumns")]
		[NotifyParentProperty(true)]
		public int DayColumns
		{
			get
			{
				object obj = ViewState["DayColumns"];
				if (obj == null)
				{
					return 7;
				}
				else
					return (int)obj;

			}
			set
			{
				if ((DayColumns != value))
				{
					// Zero or negative values throw, but only when the value differs from the
					// current one.
					if (value <= 0)
						throw new ArgumentOutOfRangeException();
					ViewState["DayColumns"] = value;
					OnPropertyChanged("DayColumns");
				}
			}

		}

		/// <summary>
		/// Gets or sets a value indicating whether a postback to the server automatically occurs when the user changes the selected date.
		/// </summary>
		[Json(true, true, false)]
		[DefaultValue(false)]
		[C1Category("Category.Behavior")]
		[C1Description("C1Calendar.AutoPostBackOnSelect")]
		public bool AutoPostBackOnSelect
		{
			get
			{
				object obj = ViewState["AutoPostBackOnSelect"];
				if (obj == null)
				{
					return false;
				}
				else
					return (bool)obj;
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
		/// Gets or sets a value indicating whether a postback to the server automatically occurs when the user changes month or year in a calendar.
		/// </summary>
		[Json(true, true, false)]
		[DefaultValue(false)]
		[C1Category("Category.Behavior")]
		[C1Description("C1Calendar.AutoPostBackOnNavigate")]
		public bool AutoPostBackOnNavigate
		{
			get
			{
				object obj = ViewState["AutoPostBackOnNavigate"];
				if (obj == null)
				{
					return false;
				}
				else return (bool)obj;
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
		/// Gets or sets a <see cref="CultureInfo"/> object which specifies culture-specific properties. By default, the calendar uses the current culture's information from the server. You can also explicitly set a property to change the culture information of the calendar.
		/// </summary>        
		[DefaultValue(typeof(CultureInfo), "en-US")]
		[C1Description("C1Calendar.CultureInfo")]
		[C1Category("Category.Localization")]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(CultureInfoConverter))]
		public CultureInfo CultureInfo
		{
			get
			{
				object def = ViewState["CultureInfo"];
				return (CultureInfo)def;
			}
			set
			{
				if (CultureInfo != value)
				{
					// Neutral cultures are rejected because they carry no specific date format.
					// Null is allowed and makes UsedCultureInfo fall back to the thread's current
					// culture.
					if (value != null && value.IsNeutralCulture)
					{
						throw new ArgumentException(Resources.C1Calendar_NeutralCultureIsNotSupported);
					}
					ViewState["CultureInfo"] = value;
					OnPropertyChanged("CultureInfo");
				}
			}
		}

		/// <summary>
		/// for internal use only
		/// </summary>
		[C1Description("C1Calendar.UsedCultureInfo")]
		public CultureInfo UsedCultureInfo
		{
			get
			{
				// A null CultureInfo here means the culture is resolved per request from the
				// current thread.
				if (CultureInfo == null)
				{
					return CultureInfo.CurrentCulture;
				}
				return CultureInfo;
			}
		}

		/// <summary>
		/// Gets or sets day-of-month disposition in the calendar.
		/// </summary>
		[Json(true, true, MonthDayFormat.NoPadding)]
		[DefaultValue(MonthDayFormat.NoPadding)]
		[C1Category("Category.Localization")]
		[C1Description("C1Calendar.MonthDayFormat")]
		[NotifyParentProperty(true)]
		public MonthDayFormat MonthDayFormat
		{
			get
			{
				object obj = ViewState["MonthDayFormat"];
				if (obj == null)
				{
					return MonthDayFormat.NoPadding;
				}
				else
					return (MonthDayFormat)obj;

			}
			set
			{
				// Unlike most setters, this one stores the value even when it is unchanged, and it
				// raises no OnPropertyChanged.
				ViewState["MonthDayFormat"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to display title on the Calendar control.
		/// </summary>
		[DefaultValue(true)]
		[C1Category("Category.Title")]
		[C1Description("C1Calendar.ShowCalendarTitle")]
		[NotifyParentProperty(true)]
		[Json(true, true, true)]
		public bool ShowCalendarTitle
		{
			get
			{
				object obj = ViewState["ShowCalendarTitle"];
				if (obj == null)
				{
					return true;
				}
				else return (bool)obj;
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
		/// Gets or sets the span title format.
		/// </summary>
		[DefaultValue("{0:MMMM yyyy}")]
		[TypeConverter("C1.Web.iPhone.Design.CalendarTitleConverter")]
		[Json(true, true, "{0:MMMM yyyy}")]
		[C1Description("C1Calendar.CalendarTitle")]
		[C1Category("Category.Title")]
		[NotifyParentProperty(true)]
		public string CalendarTitle
		{
			get
			{
				object obj = ViewState["CalendarTitle"];
				if (obj == null)
				{
					return "{0:MMMM yyyy}";
				}
				else return (string)obj;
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
		/// Gets or sets the month view title format.
		/// </summary>
		[TypeConverter("C1.Web.iPhone.Design.MonthViewTitleConverter")]
		[DefaultValue("{0:MMMM yyyy}")]
		[Json(true, true, "{0:MMMM yyyy}")]
		[C1Category("Category.Title")]
		[C1Description("C1Calendar.MonthViewTitle")]
		[NotifyParentProperty(true)]
		public string MonthViewTitle
		{
			get
			{
				object obj = ViewState["MonthViewTitle"];
				if (obj == null)
				{
					return "{0:MMMM yyyy}";
				}
				else return (string)obj;

			}
			set
			{
				// This stores the value without a change check and without OnPropertyChanged.
				ViewState["MonthViewTitle"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to display navigation panel on the Calendar control.
		/// </summary>
		[DefaultValue(true)]
		[C1Category("Category.MonthNavigation")]
		[C1Description("C1Calendar.ShowMonthNavigator")]
		[NotifyParentProperty(true)]
		[Json(true, true, true)]
		public bool ShowMonthNavigator
		{
			get
			{
				object obj = ViewState["ShowMonthNavigator"];
				if (obj == null)
				{
					return true;
				}
				else return (bool)obj;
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
		/// Gets or sets a number of months (or years) to display when next or previous button is clicked.
		/// </summary>
		[DefaultValue(1)]
		[Json(true, true, 1)]
		[C1Category("Category.MonthNavigation")]
		[C1Description("C1Calendar.NavigationStep")]
		[NotifyParentProperty(true)]
		public int NavigationStep
		{
			get
			{
				object obj = ViewState["NavigationStep"];
				if (obj == null)
				{
					return 1;
				}
				else
					return (int)obj;
			}
			set
			{
				if (NavigationStep != value)
				{
					// The step must be at least 1, and an equal value skips validation.
					if (value < 1)
						throw new ArgumentOutOfRangeException(Resources.C1Calendar_NavigationStepValueShouldBeGreater);
					ViewState["NavigationStep"] = value;
					OnPropertyChanged("NavigationStep");
				}
			}
		}

		/// <summary>
		/// Gets or sets the first day of the week.
		/// </summary>
		[DefaultValue(DayOfWeek.Sunday)]
		[Json(true)]
		[C1Category("Category.Dates")]
		[C1Description("C1Calendar.FirstDayOfWeek")]
		[NotifyParentProperty(true)]
		public DayOfWeek FirstDayOfWeek
		{
			get
			{
				// This is read-only and always follows the culture in use, so changing CultureInfo
				// changes the first day of the week.
				return UsedCultureInfo.DateTimeFormat.FirstDayOfWeek;
			}
		}

		/// <summary>
		/// Gets a collection of dates to disable.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[Json(true, true, null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[C1Category("Category.Dates")]
		[C1Description("C1Calendar.DisabledDates")]
		public C1DateCollection DisabledDates
		{
			get
			{
				if (_disabledDates == null)
				{
					_disabledDates = new C1DateCollection();
				}

				return _disabledDates;
			}
		}

		/// <summary>
		/// Specifies the highest date that can be selected on the Calendar control. By default, the highest date setting is 12/31/2099.
		/// </summary>
		[DefaultValue(typeof(DateTime), "12/31/2099")]
		[Json(true, true, null)]
		[C1Category("Category.Dates")]
		[C1Description("C1Calendar.MaxDate")]
		public DateTime MaxDate
		{
			get
			{
				object obj = ViewState["MaxDate"];
				if (obj == null)
				{
					// The default is written into ViewState on first read, so from then on it is
					// persisted like an explicit value.
					obj = new DateTime(2099, 12, 31);
					ViewState["MaxDate"] = obj;
				}
				return (DateTime)obj;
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
		/// Specifies the lowest date that can be selected on the Calendar control. By default, the lowest date setting is 1/1/1900.
		/// </summary>
		[DefaultValue(typeof(DateTime), "1/1/1900")]
		[Json(true, true, null)]
		[C1Category("Category.Dates")]
		[C1Description("C1Calendar.MinDate")]
		public DateTime MinDate
		{
			get
			{
				object obj = ViewState["MinDate"];
				if (obj == null)
				{
					// Like MaxDate, the default is stored on first read.
					obj = new DateTime(1900, 1, 1);
					ViewState["MinDate"] = obj;
				}
				return (DateTime)obj;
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
		/// A collection of <see cref="C1CalendarDay"/> objects that represent custom days in the month view.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Json(true, true, null)]
		[C1Category("Category.Templates")]
		[C1Description("C1Calendar.CustomDays")]
		public C1CalendarDayCollection CustomDays
		{
			get
			{
				if (_customDays == null)
				{
					_customDays = new C1CalendarDayCollection(this);
				}
				return _customDays;
			}
		}

		/// <summary>
		/// A collection of <see cref="C1CalendarDayTemplate"/> objects or one object.
		/// </summary>
		[DefaultValue(null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		[C1Category("Category.Templates")]
		[C1Description("C1Calendar.DayTemplates")]
		public C1CalendarDayTemplateCollection DayTemplates
		{
			get
			{
				if (_dayTemplates == null)
				{
					_dayTemplates = new C1CalendarDayTemplateCollection();
				}
				return _dayTemplates;
			}
		}

		/// <summary>
		/// Gets or sets the date that is displayed by default.
		/// </summary>
		[Json(true)]
		[Bindable(true, BindingDirection.TwoWay)]
		[C1Category("Category.MonthView")]
		[C1Description("C1Calendar.DisplayDate")]
		public DateTime DisplayDate
		{
			get
			{
				object obj = ViewState["DisplayDate"];
				if (obj != null)
				{
					return (DateTime)obj;
				}

				// DateTime.Today already has a zero time part, so the result is midnight of today.
				DateTime nd = DateTime.Today;
				return new DateTime(nd.Year, nd.Month, nd.Day);
			}
			set
			{
				if (this.DisplayDate != value)
				{
					ViewState["DisplayDate"] = value;
					OnPropertyChanged("DisplayDate");
				}
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether to display week days.
		/// </summary>
		[DefaultValue(true)]
		[C1Category("Category.MonthView")]
		[C1Description("C1Calendar.ShowWeekDays")]
		[Json(true, true, true)]
		public bool ShowWeekDays
		{
			get
			{
				object obj = ViewState["ShowWeekDays"];
				if (obj == null)
				{
					return true;
				}
				else return (bool)obj;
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
		/// Gets or sets the selected date. If multiple dates are selected, returns the first selected date.
		/// </summary>
		[DefaultValue(typeof(DateTime), "1900/1/1")]
		[C1Category("Category.Selection")]
		[C1Description("C1Calendar.SelectedDate")]
		[Bindable(true, BindingDirection.TwoWay)]
		public DateTime SelectedDate
		{
			get
			{
				// With no selection, this returns the same sentinel date that the setter treats as
				// "no selection".
				if (SelectedDates.Count == 0)
				{
					return new DateTime(1900, 1, 1);
				}

				return SelectedDates[0].Date;
			}
			set
			{
				if (SelectedDate != value)
				{
					// Assigning the sentinel value clears the selection without adding a date. Any
					// other value replaces the whole selection with that single date.
					SelectedDates.Clear();
					if (value != new DateTime(1900, 1, 1))
					{
						SelectedDates.Add(value);
					}
					OnPropertyChanged("SelectedDate");
				}
			}
		}

		/// <summary>
		/// Gets a collection of the selected dates.
		/// </summary>
		[DefaultValue(null)]
		[Json(true, true, null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[C1Category("Category.Selection")]
		[C1Description("C1Calendar.SelectedDates")]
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
		/// A collection of the weekday names.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Json(true)]
		public ArrayList DayNames
		{
			get
			{
				ArrayList ret = new ArrayList();
				DateTimeFormatInfo dtfi = UsedCultureInfo.DateTimeFormat;
				// The list is indexed by DayOfWeek, so index 0 is always Sunday, regardless of
				// FirstDayOfWeek.
				for (int i = 0; i < 7; i++)
				{
					DayOfWeek dt = (DayOfWeek)i;
					ret.Add(string.Format("{0}", dtfi.GetDayName(dt)));
				}
				return ret;
			}
		}

		/// <summary>
		/// A collection of the short weekday names.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Json(true)]
		[Browsable(false)]
		public string[] AbbreviatedDayNames
		{
			get
			{
				return UsedCultureInfo.DateTimeFormat.AbbreviatedDayNames;
			}
		}

		/// <summary>
		/// Gets a collection of month names.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Json(true, true, null)]
		public ArrayList MonthNames
		{
			get
			{
				ArrayList ret = new ArrayList();
				DateTimeFormatInfo dtfi = UsedCultureInfo.DateTimeFormat;
				for (int i = 0; i < 12; i++)
				{
					// GetMonthName is 1-based. Only months 1 to 12 are listed, so a thirteenth
					// month in some calendars is left out.
					ret.Add(string.Format("{0}", dtfi.GetMonthName(i + 1)));
				}
				return ret;
			}
		}

		/// <summary>
		/// Gets or sets the last date than was chosen.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Json(true, true, null)]
		public DateTime LastSelDate
		{
			get
			{
				object obj = ViewState["LastSelDate"];
				if (obj == null)
				{
					// The default is not stored here, unlike MinDate and MaxDate.
					obj = new DateTime(1900, 1, 1);
				}
				return (DateTime)obj;
			}
			set
			{
				ViewState["LastSelDate"] = value;
			}
		}
		#endregion

		#region ** property overrides

		/// <summary>
		/// Gets or sets the width of the Calendar control.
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
		/// Gets or sets the height of the Calendar control.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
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
		#endregion

		#region ** events

		/// <summary>
		/// Occurs when the selected date changes on the Calendar control.
		/// </summary>
		[C1Description("C1Calendar.SelectedDatesChanged")]
		public event EventHandler SelectedDatesChanged
		{
			add
			{
				// This is a lock-free add. If another thread replaces the handler between the read
				// and the compare-exchange, the loop retries with the newer value, so neither
				// subscription is lost.
				EventHandler t = _onSelectedDatesChanged;
				EventHandler a;
				do
				{
					a = t;
					EventHandler b = (EventHandler)Delegate.Combine(a, value);
					t = Interlocked.CompareExchange(ref _onSelectedDatesChanged, b, a);
				}
				while (t != a);
			}
			remove
			{
				// This is the same retry loop as add, but it removes the handler instead of
				// combining it.
				EventHandler t = _onSelectedDatesChanged;
				EventHandler a;
				do
				{
					a = t;
					EventHandler b = (EventHandler)Delegate.Remove(a, value);
					t = Interlocked.CompareExchange(ref _onSelectedDatesChanged, b, a);
				}
				while (t != a);
			}
		}

		/// <summary>
		/// Raises the <see cref="SelectedDatesChanged"/> event.
		/// </summary>
		/// <param name="e">The event data.</param>
		public void OnSelectedDatesChanged(EventArgs e)
		{
			if (_onSelectedDatesChanged != null)
				_onSelectedDatesChanged(this, e);
		}

		/// <summary>
		/// Occurs when the month or year is changed.
		/// </summary>
		[C1Description("C1Calendar.DisplayDateChanged")]
		public event EventHandler DisplayDateChanged
		{
			add
			{
				// This uses the same compare-exchange retry pattern as SelectedDatesChanged.
				EventHandler t = _onDisplayDateChanged;
				EventHandler a;
				do
				{
					a = t;
					EventHandler b = (EventHandler)Delegate.Combine(a, value);
					t = Interlocked.CompareExchange(ref _onDisplayDateChanged, b, a);
				}
				while (t != a);
			}
			remove
			{
				EventHandler t = _onDisplayDateChanged;
				EventHandler a;
				do
				{
					a = t;
					EventHandler b = (EventHandler)Delegate.Remove(a, value);
					t = Interlocked.CompareExchange(ref _onDisplayDateChanged, b, a);
				}
				while (t != a);
			}
		}
		/// <summary>
		/// Raises the <see cref="DisplayDateChanged"/> event.
		/// </summary>
		/// <param name="e">The event data.</param>
		public void OnDisplayDateChanged(EventArgs e)
		{
			if (_onDisplayDateChanged != null)
				_onDisplayDateChanged(this, e);
		}
		#endregion

		#region ** client-side events' properties

		/// <summary>
		/// Optional client-side <see cref="System.String"/> property. 
		/// Gets or sets the name of the client-side script function to handle the SelectionChanged event on the client.
		/// </summary>
		[DefaultValue("")]
		[C1Description("C1Calendar.OnClientSelectedDatesChanged")]
		[C1Category("Category.ClientSideEvents")]
		[Json(true, true, "")]
		[Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
		[Bindable(false)]
		[ClientSideHandlerArgs("calendar, selectionEventArgs")]
		[Layout(LayoutType.Behavior)]
		public string OnClientSelectedDatesChanged
		{
			get
			{
				if (this.ViewState["OnClientSelectedDatesChanged"] == null)
					return "";
				else
					return (string)this.ViewState["OnClientSelectedDatesChanged"];
			}
			set
			{
				if (OnClientSelectedDatesChanged != value)
				{
					// An empty string is stored as null, and the getter maps null back to "".
					this.ViewState["OnClientSelectedDatesChanged"] = ((value == string.Empty) ? null : value);
					OnPropertyChanged("OnClientSelectedDatesChanged");
				}
			}
		}

		/// <summary>
		/// Optional client-side <see cref="System.String"/> property. Gets or sets the name of the client-side script function to handle the SelectionChanged event on the client.
		/// </summary>
		[DefaultValue("")]
		[C1Description("C1Calendar.OnClientSelectionChanged")]
		[C1Category("Category.ClientSideEvents")]
		[Json(true, true, "")]
		[NotifyParentProperty(true)]
		[ClientSideHandlerArgs("calendar, selectionEventArgs")]
		[Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))]
		public string OnClientSelectionChanged
		{
			get
			{
				object obj = ViewState["OnClientSelectionChanged"];
				if (obj == null)
				{
					return "";
				}
				else return (string)obj;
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
		#endregion

		#region ** public

		/// <summary>
		/// Gets a list of predefined styles used in build-in visual styles.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string[] EmbeddedVisualStyles
		{
			get { return new string[] { "IPhone" }; }
		}
		#endregion

		#region ** private and internal

		/// <summary>
		/// Gets the values used to cache client-side resources.
		/// </summary>
		protected override void GetClientCacheVars(out List<string> imagesToCache, out string htmlToCache, out string hashKey)
		{
			hashKey = GetType().Name.ToLower();
			imagesToCache = null;
			// This sample markup with the selected and today classes is cached so the browser can
			// load the visual style's look for those states. The hash key is the lowercased type
			// name.
			htmlToCache = "<div class=\"C1Calendar_" + VisualStyle + "\"><div class=\"C1MonthView\"><div class=\"Day SelectedDay\">&nbsp;</div><div class=\"Day Today SelectedDay\">&nbsp;</div></div></div>";
		}
		/// <summary>
		/// Gets complete list of ScriptDescriptors that are used to create a Calendar control on the browser.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Collections.Generic.IEnumerable`1"/> that represents the ScriptDescriptors.
		/// The default is null.
		/// </returns>
		protected override List<ScriptDescriptor> GetScriptDescriptors()
		{
			List<ScriptDescriptor> descriptors = base.GetScriptDescriptors();

			ScriptControlDescriptor descriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1Calendar.C1Calendar", this.ClientID);

			descriptors.Add(descriptor);

			return descriptors;
		}

		/// <summary>
		/// Gets complete list of ScriptReferences that are used to create a Calendar control on the browser.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Collections.Generic.IEnumerable`1"/> that represents the ScriptReferences.
		/// The default is null.
		/// </returns>
		protected override List<ScriptReference> GetScriptReferences()
		{
			List<ScriptReference> refs = base.GetScriptReferences();
			refs.AddRange(C1Calendar.GetControlScriptReferences());
			return refs;
		}

		/// <summary>
		/// Gets the script references.
		/// </summary>
		/// <returns></returns>
		public static List<ScriptReference> GetControlScriptReferences()
		{
			List<ScriptReference> refs = new List<ScriptReference>();
			refs.AddRange(FrameworkStringConstants.GetStaticFrameworkDescriptors());

			ScriptReference reference = new ScriptReference(
					"C1.Web.iPhone.C1Calendar.Resources.C1CalendarClient.js", "C1.Web.iPhone.3");
			// With NotifyScriptLoaded set, the script reports its load to the AJAX script loader.
			reference.NotifyScriptLoaded = true;
			refs.Add(reference);

			return refs;
		}
		#endregion

		/// <summary>
		/// Only the arguments "Select" and "Navigate" raise events. Any other argument is ignored
		/// without error.
		/// </summary>
		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{

			switch (eventArgument)
			{
				case "Select":
					OnSelectedDatesChanged(EventArgs.Empty);
					break;
				case "Navigate":
					OnDisplayDateChanged(EventArgs.Empty);
					break;
			}
		}
		/// <summary>
		/// Each key is optional, and a missing or null key leaves that property unchanged.
		/// SelectedDates is replaced only when the value is an ArrayList. Each item must be a
		/// Hashtable whose "Date" entry is a DateTime, or the casts throw.
		/// </summary>
		internal void SetData(Hashtable data)
		{
			object sd = data["SelectedDates"];
			if (sd != null)
			{
				ArrayList sds = sd as ArrayList;
				if (sds != null)
				{
					SelectedDates.Clear();
					for (int i = 0; i < sds.Count; i++)
					{
						Hashtable h = (Hashtable)sds[i];
						SelectedDates.Add((DateTime)h["Date"]);
					}
				}
			}
			// This assigns through the property, so OnPropertyChanged fires only when the posted
			// date differs from the current one.
			sd = data["DisplayDate"];
			// The posted value is cast directly to DateTime, so a value of another type throws.
			if (sd != null)
			{
				DisplayDate = (DateTime)sd;
			}
			sd = data["LastSelDate"];
			if (sd != null)
			{
				this.LastSelDate = (DateTime)sd;
			}
		}

		/// <summary>
		/// The JSON posted by the client script is applied directly to the properties. Returning
		/// false means the page does not call RaisePostDataChangedEvent for this control.
		/// </summary>
		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			bool flag = false;
			Hashtable data = json.GetJsonData(postCollection);
			this.SetData(data);

			return flag;
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
			Console.WriteLine("RaisePostDataChangedEvent");
		}



		/// <summary>
		/// Event raised during the PreRender phase of the C1Calendar object's 
		/// life cycle after the object has been initialized and loaded with data.
		/// </summary>
		/// <param name="e">EventArgs object being passed to the event handler.</param>
		protected override void OnPreRender(EventArgs e)
		{
			ARM.RegisterARM(LicenseInfo, this.Page, this);

			base.OnPreRender(e);

			if (!IsDesignMode)
			{
				Common.AddStandardScripts(this, this.Page);

				ThemeHelper.RegisterRunTimeVisualStyle();

				CurrentScriptManager.RegisterScriptControl<C1Calendar>(this);

				// Register IPostBackEventHandler
				if (this.Page != null)
				{
					// If server proccessing required
					// for some client action then this 
					// control instance programmatically
					// register itself (with or without form post).

					this.Page.RegisterRequiresRaiseEvent((IPostBackEventHandler)this);
					// Both registrations are made so that the page calls LoadPostData and
					// RaisePostBackEvent for this control, even when no form field carries its
					// UniqueID.
					this.Page.RegisterRequiresPostBack(this);
				}
			}
		}

		/// <summary>
		/// <para>Overrides the <see cref="System.Web.UI.WebControls.WebControl.AddAttributesToRender"/> method.
		/// This method is called after the <see cref="System.Web.UI.WebControls.WebControl.EnsureID"/> method.
		/// </para>
		/// </summary>
		/// <param name="writer"><para>An <see cref="System.Web.UI.HtmlTextWriter"/> instance 
		/// that contains the rendered markup.</para></param>
		protected override void AddAttributesToRender(System.Web.UI.HtmlTextWriter writer)
		{
			// EnsureID gives the element a stable ClientID, which the script descriptor uses to
			// find it.
			this.EnsureID();
			// A hidden calendar is still rendered, with display:none, so client script can show it
			// later. The designer always shows it.
			if (!this.DisplayVisible && !IsDesignMode)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			}
			base.AddAttributesToRender(writer);
		}

		/// <summary>
		/// <para>Overrides the <see cref="System.Web.UI.WebControls.WebControl.RenderContents"/> method.
		/// This method renders the calendar content.
		/// </para>
		/// </summary>
		/// <param name="writer"><para>An <see cref="System.Web.UI.HtmlTextWriter"/> instance that contains 
		/// the rendered calendar markup.</para></param>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			C1CalendarRenderer cr = new C1CalendarRenderer(this);
			cr.RenderCalendar(writer);

			if (IsDesignMode)
			{
				ThemeHelper.RenderDesignTimeVisualStyle(writer);
			}
		}


		/// <summary>
		/// Renders the control to the specified HTML writer.
		/// </summary>
		/// <param name="writer">The output stream that renders HTML content on the client.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			// Outside the designer, an invisible control writes nothing, including no JSON field
			// and no scripts.
			if (!this.DesignMode && !this.Visible)
				return;

			if (Page != null)
			{
				Page.VerifyRenderingInServerForm(this);
			}

			ARM.RegisterStartupScript(writer, IsDesignMode);

			this.EnsureChildControls();
			// The computed class is swapped in only for base.Render and then restored. This way
			// the rendered tag gets the full class list, while the user's CssClass stays unchanged
			// in ViewState. For example, VisualStyle "IPhone" with CssClass "x" renders
			// "C1Calendar C1Calendar_IPhone x".
			string oldCssClass = this.CssClass;
			this.CssClass = this.GetControlCssClass();
			base.Render(writer);
			this.CssClass = oldCssClass;

			if (!IsDesignMode)
			{
				// The JSON state field is written after the control markup, so the client script
				// reads the same state the server rendered.
				json.RenderJsonDataField(writer);

				// Script descriptors are not registered during callbacks.
				if (Page != null && !Page.IsCallback)
				{
					CurrentScriptManager.RegisterScriptDescriptors(this);
				}
			}
		}

		/// <summary>
		/// This is a depth-first search that returns the first control whose ID matches. A null
		/// collection starts from this control's Controls.
		/// </summary>
		private Control RecursFindById(string id, ControlCollection coll)
		{
			if (coll == null)
				coll = Controls;
			foreach (Control control in coll)
			{
				if (control.ID == id)
					return control;

				if (control.Controls.Count > 0)
				{
					Control control2 = RecursFindById(id, control.Controls);
					if (control2 != null)
						return control2;
				}
			}
			return null;
		}

		/// <summary>
		/// Searches the child controls recursively for a control with the specified id.
		/// </summary>
		/// <param name="id">The id of the control to find.</param>
		/// <returns>The control found, or null.</returns>
		public override Control FindControl(string id)
		{
			// Child controls are created first, so that searching before rendering still finds
			// them.
			EnsureChildControls();
			return RecursFindById(id, Controls);
		}

		/// <summary>
		/// Gets CSS class used on client.
		/// </summary>
		/// <returns>Calendar control CSS class.</returns>
		protected virtual string GetControlCssClass()
		{
			string css = "C1Calendar C1Calendar";
			// An empty VisualStyle leaves the bare "C1Calendar" class twice, with no suffix.
			if (VisualStyle != "")
				css += "_" + VisualStyle;
			if (!string.IsNullOrEmpty(CssClass))
				css += " " + CssClass;
			return css;
		}

		internal bool IsClientTemplatesEnabled()
		{
			return true;
		}
		internal string GetRenderedTitle(bool isCalendarTitle, DateTime nd)
		{
			int dm;
			DateTime deClient;
			DateTime dend;
			object[] paramsOut;
			string re;
			try
			{
				dm = 1;
				deClient = DisplayDate;
				// dm is fixed at 1, so dend equals DisplayDate. The format arguments are {0} the
				// passed date, {1} DisplayDate, {2} the end date and {3} the month count. With the
				// default "{0:MMMM yyyy}", the title is the culture's month name and a four-digit
				// year.
				dend = deClient.AddMonths(dm - 1);
				paramsOut = new object[] { nd, deClient, dend, dm };
				// Formatting uses the calendar's culture, so month names follow UsedCultureInfo
				// rather than the thread's culture.
				re = string.Format(UsedCultureInfo.DateTimeFormat,
					(isCalendarTitle) ? (this.CalendarTitle) : (MonthViewTitle),
					paramsOut);
			}
			catch (FormatException)
			{
				// An invalid CalendarTitle or MonthViewTitle pattern surfaces here as a
				// FormatException with this message.
				throw new FormatException("TitleFormat is invalid.");
			}
			return re;
		}

		internal string GetControlHtml(string id)
		{
			// An unknown id yields an empty string rather than null.
			Control control = FindControl(id);
			if (control == null)
			{
				return string.Empty;
			}
			return RenderControlHtml(control);
		}

		internal string RenderControlHtml(Control control)
		{
			StringBuilder sb = new StringBuilder();
			StringWriter sw = new StringWriter(sb);
			HtmlTextWriter htw = new HtmlTextWriter(sw);
			control.RenderControl(htw);
			string html = sb.ToString();
			// Newlines written by the HtmlTextWriter are removed before encoding, so the HTML
			// comes out as a single line.
			html = html.Replace(htw.NewLine, "");
			return UTFSupport.EncodeString(html);
		}
	}
}
