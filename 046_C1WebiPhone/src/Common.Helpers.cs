/*
 * Server-side helpers for the mobile web controls: an alert script for unlicensed use, an HTML
 * version comment, a design-environment check, a modal bindings editor for the navigation list,
 * date arithmetic, and HTML rendering of a calendar's month grid. Rendering runs
 * RenderCalendarArea to RenderMonthView, which writes an optional title bar and weekday header and
 * then RenderMonthDays, which calls RenderDay for each cell. RenderDay asks GetDayFlags for a flag
 * set that drives the cell text, CSS class and daytype attribute. CalendarRenderer holds the month
 * bounds and grid start computed once by InitializeDates from the calendar's DisplayDate, so every
 * render step depends on that call having run first.
 */
using System;
using System.Web;
using System.Reflection;
using System.Security.Permissions;
using System.Web.UI;
using System.Globalization;
using System.ComponentModel;
using Microsoft.Win32;
using System.Resources;
using System.Diagnostics;
using System.Web.UI.WebControls;
using C1.Web.iPhone;


    internal class ClientScriptHelper
    {
        /// <summary>
        /// Registers the alert only on a first, non-callback request and only when unlicensed;
        /// ClientScriptManager keeps one block per type and key, so several controls of one type
        /// register the "Beta" script once per page.
        /// </summary>
        internal static void RegisterClientEvalAlert(bool isLicensed, Page page, WebControl control)
        {
            if (!page.IsPostBack && !page.IsCallback && !isLicensed)
            {
                page.ClientScript.RegisterClientScriptBlock(control.GetType(), "Beta", "alert(\"" + LocalizationHelper.GetString2("ClientEvalMessage") + "\");", true);
            }
        }

        /// <summary>
        /// In Android or iPhone mode it returns before writing anything, including the trailing
        /// line break; otherwise it always ends with a line break even when the comment is hidden.
        /// </summary>
        internal static void WriteVersionComment(HtmlTextWriter writer, bool hideComment)
        {
            if (Common.IsAndroid || Common.IsIPhoneMode )
            {
                return;
            }
            if (!hideComment)
            {
                string comment = string.Empty;
                try
                {
                    // The assembly's full name is split on both ',' and '=', so parts[0] is the
                    // simple name, parts[1] is " Version" and parts[2] is the version text.
                    string[] parts = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split(",=".ToCharArray());
                    comment = "<!-- " + parts[0] + ", " + parts[2] + "  http://www.vendor.example/ -->";
                }
                catch
                {
                    // Any failure while reading the assembly name falls back to a comment without
                    // name and version.
                    comment = "<!-- http://www.vendor.example/ -->";
                }
                writer.Write(comment);
            }
            writer.WriteLine();
        }
    }

internal class DevEnvDetector
{
	private static bool isDevEnv;

	/// <summary>
	/// Only a true result is cached; while the check fails, every call reads the file again, and
	/// all exceptions (for example a missing devenv.exe) leave the result false.
	/// </summary>
	public static bool IsDevEnvironment()
	{
		if (!DevEnvDetector.isDevEnv)
		{
			string path = AppDomain.CurrentDomain.BaseDirectory + "devenv.exe";
			try
			{
				FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(path);
				// The match is on the leading "9" of the FileVersion text of devenv.exe in the app
				// domain's base directory.
				if (versionInfo.FileVersion.StartsWith("9"))
				{
					DevEnvDetector.isDevEnv = true;
				}
			}
			catch
			{
			}
		}
		return DevEnvDetector.isDevEnv;
	}
}

internal class NavigationListBindingsEditor : System.Drawing.Design.UITypeEditor
	{
		public NavigationListBindingsEditor()
		{
		}

		/// <summary>
		/// The form is created if absent, then disposed and cleared before returning, so each call
		/// works on a fresh form. With a site, the dialog is shown through IUIService, and a site
		/// without that service yields None without showing anything; without a site the form shows
		/// itself. Returns true only for DialogResult.OK.
		/// </summary>
		public static bool ShowBindingsDialog(object component)
		{
			if (NavigationListBindingsEditor.editorForm == null)
			{
				NavigationListBindingsEditor.editorForm = new C1.Web.iPhone.Design.C1NavigationListBindingsEditorForm();
			}
			NavigationListBindingsEditor.editorForm.SetComponent(component);
			System.Windows.Forms.DialogResult dialogResult;
			// The component must implement IComponent, or this cast throws.
			System.IServiceProvider site = ((System.ComponentModel.IComponent)component).Site;
			if (site != null)
			{
				System.Windows.Forms.Design.IUIService iUIService = (System.Windows.Forms.Design.IUIService)site.GetService(typeof(System.Windows.Forms.Design.IUIService));
				if (iUIService != null)
				{
					dialogResult = iUIService.ShowDialog(NavigationListBindingsEditor.editorForm);
				}
				else
				{
					dialogResult = System.Windows.Forms.DialogResult.None;
				}
			}
			else
			{
				dialogResult = NavigationListBindingsEditor.editorForm.ShowDialog();
			}
			NavigationListBindingsEditor.editorForm.Dispose();
			NavigationListBindingsEditor.editorForm = null;
			return dialogResult == System.Windows.Forms.DialogResult.OK;
		}

		/// <summary>
		/// context.Instance must be a C1NavigationList; the list's DataBindings collection is
		/// returned whatever the dialog result was.
		/// </summary>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			C1.Web.iPhone.C1NavigationList.C1NavigationList c1NavigationList = (C1.Web.iPhone.C1NavigationList.C1NavigationList)context.Instance;
			NavigationListBindingsEditor.ShowBindingsDialog(c1NavigationList);
			return c1NavigationList.DataBindings;
		}

		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.Modal;
		}

		private static C1.Web.iPhone.Design.C1NavigationListBindingsEditorForm editorForm;
	}

internal class DateUtil
		{
                    public static DateTime AddDays(DateTime date, int count)
				{
					return date.AddDays(count);
				}

			public static System.DateTime AddMonths(System.DateTime date, int count)
			{
				return date.AddMonths(count);
			}

			public static System.DateTime AddYears(System.DateTime date, int count)
			{
				return date.AddYears(count);
			}

			public static System.DateTime StripTime(System.DateTime date)
			{
				return new System.DateTime(date.Year, date.Month, date.Day);
			}

			public static long ToTicks(System.DateTime date)
			{
				return date.Ticks;
			}

			public static bool IsSameDay(System.DateTime first, System.DateTime second)
			{
				return first.Year == second.Year && first.Month == second.Month && first.Day == second.Day;
			}

			public static bool IsSameMonth(System.DateTime first, System.DateTime second)
			{
				return first.Year == second.Year && first.Month == second.Month;
			}

			/// <summary>
			/// Goes to the first of the month, adds one month and steps back one day: February 2024
			/// gives 1 March, then 29 February, so 29.
			/// </summary>
			public static int GetDaysInMonth(System.DateTime date)
			{
				System.DateTime dateTime = new System.DateTime(date.Year, date.Month, 1);
				dateTime = dateTime.AddMonths(1);
				dateTime = dateTime.AddDays(-1.0);
				return dateTime.Day;
			}

			/// <summary>
			/// Steps back (day - first + 7) % 7 days from the date's midnight. A Wednesday (3) with
			/// Monday (1) first goes back 2 days; with Sunday (0) first it goes back 3; a date
			/// already on the first day stays put.
			/// </summary>
			public static System.DateTime GetStartOfWeek(System.DateTime date, System.DayOfWeek firstDayOfWeek)
			{
				System.DateTime dateTime = new System.DateTime(date.Year, date.Month, date.Day);
				dateTime = dateTime.AddDays(-(((int)date.DayOfWeek - (int)firstDayOfWeek + 7) % 7));
				return dateTime;
			}

			public static int GetDayOfYear(System.DateTime date)
			{
				return date.DayOfYear;
			}

			/// <summary>
			/// Numbers are not padded: 5 March 2024 becomes "2024_3_5".
			/// </summary>
			public static string FormatDateKey(System.DateTime date)
			{
				object[] keyParts = new object[]
				{
					date.Year,
					"_",
					date.Month,
					"_",
					date.Day
				};
				return string.Concat(keyParts);
			}

			/// <summary>
			/// Expects "year,month,day" with at least three comma-separated invariant integers;
			/// fewer parts throw IndexOutOfRangeException and non-numeric parts throw
			/// FormatException.
			/// </summary>
			internal static System.DateTime ParseDateKey(string key)
			{
				string[] array = key.Split(new char[]
				{
					','
				});
				return new System.DateTime(int.Parse(array[0], CultureInfo.InvariantCulture), int.Parse(array[1], CultureInfo.InvariantCulture), int.Parse(array[2], CultureInfo.InvariantCulture));
			}
        }

internal class CalendarRenderer
	{
		private C1.Web.iPhone.C1Calendar.C1Calendar calendar;

		internal System.DateTime gridStart;

		/// <summary>
		/// Set while rendering rows, it holds the day after the last cell written.
		/// </summary>
		internal System.DateTime lastRenderedDay;

		internal System.DateTime monthStart;

		internal System.DateTime monthEnd;

		/// <summary>
		/// The date fields are computed here once; if DisplayDate or FirstDayOfWeek changes
		/// afterwards, InitializeDates must be called again before rendering.
		/// </summary>
		public CalendarRenderer(C1.Web.iPhone.C1Calendar.C1Calendar calendar)
		{
			this.calendar = calendar;
			this.InitializeDates();
		}

		internal void RenderCalendarArea(System.Web.UI.HtmlTextWriter writer)
		{
			writer.AddAttribute("class", "C1CalendarArea");
			writer.RenderBeginTag("div");
			writer.AddAttribute("id", this.calendar.ClientID + "_MonthContainer");
			writer.RenderBeginTag("div");
			this.RenderMonthContainer(writer);
			writer.RenderEndTag();
			writer.RenderEndTag();
		}

		public void InitializeDates()
		{
			System.DateTime displayDate = this.calendar.DisplayDate;
			int daysInMonth = DateUtil.GetDaysInMonth(displayDate);
			this.monthStart = new System.DateTime(displayDate.Year, displayDate.Month, 1);
			// monthEnd is midnight of the last day, e.g. 31 March for a March display date.
			this.monthEnd = DateUtil.AddDays(this.monthStart, daysInMonth - 1);
			this.gridStart = DateUtil.GetStartOfWeek(this.monthStart, this.calendar.FirstDayOfWeek);
		}

			internal void RenderTitleBar(System.Web.UI.HtmlTextWriter writer)
			{
				writer.AddAttribute("class", "C1TitleBarContent");
				writer.RenderBeginTag("div");
				if (this.calendar.ShowMonthNavigator)
				{
					this.RenderNavButton("Previous", writer);
				}
				writer.AddAttribute("class", "C1TextNode");
				// The title span is still written when hidden, because the bar may exist only for
				// the navigator buttons.
				if (!this.calendar.ShowCalendarTitle)
				{
					writer.AddStyleAttribute("display", "none");
				}
				writer.RenderBeginTag("span");
				writer.Write(this.calendar.GetCalendarTitle(true, this.calendar.DisplayDate));
				writer.RenderEndTag();
				if (this.calendar.ShowMonthNavigator)
				{
					this.RenderNavButton("Next", writer);
				}
				writer.RenderEndTag();
			}

		/// <summary>
		/// The id uses the calendar's ID, not its ClientID, while the handler is named from
		/// direction, e.g. "Previous" gives class "C1Link C1PreviousButton" and calls
		/// onPreviousNavButtonClick(). Handlers are attached only when the calendar is enabled.
		/// </summary>
		internal void RenderNavButton(string direction, System.Web.UI.HtmlTextWriter writer)
		{
			writer.AddAttribute("id", this.calendar.ID + "_" + direction);
			writer.AddAttribute("class", "C1Link C1" + direction + "Button");
			if (this.calendar.Enabled)
			{
				if (Common.IsIPhoneMode)
				{
                    writer.AddAttribute("ontouchstart", this.calendar.ClientObjectID + ".on" + direction + "NavButtonClick()");
				}
				else
				{
                    writer.AddAttribute(HtmlTextWriterAttribute.Onclick, this.calendar.ClientObjectID + ".on" + direction + "NavButtonClick()");
				}
			}
			writer.RenderBeginTag("a");
			writer.Write("&#160;");
			writer.RenderEndTag();
		}

		private void RenderMonthContainer(System.Web.UI.HtmlTextWriter writer)
		{
			this.RenderMonthView(writer);
		}

		internal void RenderDay(System.Web.UI.HtmlTextWriter writer, System.DateTime date, bool isFirstInRow, bool isLastInRow)
		{
			int day = date.Day;
			string content = day.ToString();
			// ZeroPadding only pads single digits: 5 becomes "05", 15 stays "15".
			if (this.calendar.MonthDayFormat == C1.Web.iPhone.C1Calendar.MonthDayFormat.ZeroPadding && content.Length == 1)
			{
				content = "0" + content;
			}
			BitFlags dayFlags = this.GetDayFlags(date);
			// The Fifth flag comes from GetDayFlags when a custom day exists; only a non-empty
			// template replaces the number, after UTFSupport decoding.
			if ((dayFlags & BitFlags.Fifth) != BitFlags.None)
			{
				C1.Web.iPhone.C1Calendar.C1CalendarDay customDay = this.calendar.GetCustomDay(date);
				if (customDay != null && !string.IsNullOrEmpty(customDay.Template))
				{
					content = customDay.Template;
					content = C1.Web.iPhone.UTFSupport.DecodeString(content);
				}
			}
			// The Eighth flag wins over any template and leaves an empty-looking cell.
			if ((dayFlags & BitFlags.Eighth) != BitFlags.None)
			{
				content = "&#160;";
			}
			// The raw flag value is passed on cast to DayState, so flag bits and DayState values
			// must stay in step.
			string cssClass = this.calendar.GetDayClassAttribute((C1.Web.iPhone.C1Calendar.DayState)dayFlags, date);
			if (isFirstInRow)
			{
				cssClass += " C1FirstInRow";
			}
			if (isLastInRow)
			{
				cssClass += " C1LastInRow";
			}
			writer.AddAttribute("daytype", ((int)dayFlags).ToString());
			// The month is written zero-based: 5 March 2024 becomes "2024,2,5".
			string dateValue = string.Concat(new object[]
			{
				date.Year,
				",",
				date.Month - 1,
				",",
				date.Day
			});
			writer.AddAttribute("date", dateValue);
			writer.AddAttribute("class", cssClass);
			bool clickable = true;
			if (this.calendar.Enabled && clickable)
			{
				// iPhone mode binds the touchstart event instead of click, here and for the
				// navigation buttons.
				if (Common.IsIPhoneMode)
				{
					writer.AddAttribute("ontouchstart", this.calendar.ClientObjectID + ".onDayClicked(this, event)");
				}
				else
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Onclick, this.calendar.ClientObjectID + ".onDayClicked(this, event)");
				}
			}
			writer.RenderBeginTag("div");
			writer.AddAttribute("class", "C1TextNode");
			writer.RenderBeginTag("div");
			writer.Write(content);
			writer.RenderEndTag();
			writer.RenderEndTag();
		}

		private void RenderMonthView(System.Web.UI.HtmlTextWriter writer)
		{
			System.DateTime displayDate = this.calendar.DisplayDate;
			int dayColumns = this.calendar.DayColumns;
			writer.AddAttribute("class", "C1MonthView");
			writer.RenderBeginTag("div");
			if (this.calendar.ShowCalendarTitle || this.calendar.ShowWeekDays || this.calendar.ShowMonthNavigator)
			{
				writer.AddAttribute("class", "C1MonthViewTitleBar");
				writer.RenderBeginTag("div");
				if (this.calendar.ShowCalendarTitle || this.calendar.ShowMonthNavigator)
				{
					this.RenderTitleBar(writer);
				}
				if (this.calendar.ShowWeekDays)
				{
					writer.AddAttribute("class", "C1WeekDaysContainer");
					writer.RenderBeginTag("div");
					System.DayOfWeek dayOfWeek = this.gridStart.DayOfWeek;
					System.DateTime currentDay = this.gridStart;
					// The header has DayColumns cells starting at gridStart's weekday and wrapping
					// through the seven abbreviated names, which are indexed by DayOfWeek with
					// Sunday at 0.
					for (int i = 0; i < this.calendar.DayColumns; i++)
					{
						string dayName = this.calendar.AbbreviatedDayNames[(int)dayOfWeek];
						writer.AddAttribute("class", "C1WeekDay");
						writer.AddAttribute("abbr", "abbrText");
						writer.AddAttribute("scope", "col");
						writer.RenderBeginTag("div");
						writer.Write(dayName);
						writer.RenderEndTag();
						dayOfWeek = (System.DayOfWeek)(((int)dayOfWeek + 1) % 7);
						currentDay = DateUtil.AddDays(currentDay, 1);
					}
					writer.RenderEndTag();
				}
				writer.RenderEndTag();
			}
			writer.AddStyleAttribute("overflow", "hidden");
			writer.AddStyleAttribute("position", "relative");
			// The swap container starts at a zero translate with overflow hidden, so its contents
			// can be shifted by a transform without showing outside it.
			writer.AddStyleAttribute("-webkit-transform", "translate(0px, 0px)");
			writer.AddAttribute("class", "C1MonthSwapContainer");
			writer.RenderBeginTag("div");
			this.RenderMonthDays(writer);
			writer.RenderEndTag();
			writer.RenderEndTag();
		}

		internal void RenderMonthDays(System.Web.UI.HtmlTextWriter writer)
		{
			writer.AddStyleAttribute("width", "100%");
			writer.AddAttribute("class", "C1MonthDaysContainer");
			writer.RenderBeginTag("div");
			System.DateTime currentDay = this.gridStart;
			System.DateTime firstOfMonth = this.monthStart;
			int rowCount = 0;
			// The test runs only at the start of a row, so the last row can run into the next
			// month. March 2024 with Sunday first starts at 25 February; the row starting 31 March
			// still belongs to March and is written, and the loop stops at 7 April, giving six
			// rows.
			while (currentDay.Ticks <= firstOfMonth.Ticks || currentDay.Month == firstOfMonth.Month)
			{
				writer.AddAttribute("class", "C1Row");
				writer.AddStyleAttribute("float", "none");
				writer.AddStyleAttribute("clear", "both");
				writer.RenderBeginTag("div");
				int dayColumns = this.calendar.DayColumns;
				// Each row holds DayColumns cells, so rows line up with weeks only when that is 7.
				for (int i = 0; i < dayColumns; i++)
				{
					this.RenderDay(writer, currentDay, i == 0, i == dayColumns - 1);
					this.lastRenderedDay = (currentDay = DateUtil.AddDays(currentDay, 1));
				}
				writer.RenderEndTag();
				rowCount++;
			}
			writer.RenderEndTag();
		}

			internal void RenderDayPlaceholder(System.Web.UI.HtmlTextWriter writer, C1.Web.iPhone.C1Calendar.C1Calendar owner, System.DateTime date)
			{
			}

		internal BitFlags GetDayFlags(System.DateTime date)
		{
			BitFlags flags = BitFlags.None;
			System.DayOfWeek dayOfWeek = date.DayOfWeek;
			bool isWeekend = dayOfWeek == System.DayOfWeek.Saturday || dayOfWeek == System.DayOfWeek.Sunday;
			bool isOutOfRange = date.Ticks < this.calendar.MinDate.Ticks || date.Ticks > this.calendar.MaxDate.Ticks;
			// Grid dates are midnights, so comparing ticks against monthStart and monthEnd marks
			// every date outside the displayed month.
			bool isOtherMonth = date.Ticks < this.monthStart.Ticks || date.Ticks > this.monthEnd.Ticks;
			bool isDisabled = this.calendar.DisabledDates.Contains(date);
			bool isSelected = this.calendar.SelectedDates.Contains(date);
			// "Today" is the server's local date from DateTime.Now, compared by year, month and
			// day.
			DateTime now = System.DateTime.Now;
			bool isToday = DateUtil.IsSameDay(date, now);
			bool isCustom = this.calendar.GetCustomDay(date) != null;
			if (isWeekend)
			{
				flags |= BitFlags.First;
			}
			if (isToday)
			{
				flags |= BitFlags.Fourth;
			}
			if (isDisabled)
			{
				flags |= BitFlags.Sixth;
			}
			if (isOtherMonth)
			{
				flags |= BitFlags.Second;
			}
			if (isOutOfRange)
			{
				flags |= BitFlags.Third;
			}
			if (isSelected)
			{
				flags |= BitFlags.Seventh;
			}
			if (isCustom)
			{
				flags |= BitFlags.Fifth;
			}
			bool otherMonthDaysAllowed = true;
			// Other-month days get the Eighth flag when ShowOtherMonthDays is off, which makes
			// RenderDay blank their text while they still take a grid cell.
			if (isOtherMonth)
			{
				if (!this.calendar.ShowOtherMonthDays || !otherMonthDaysAllowed)
				{
					flags |= BitFlags.Eighth;
				}
			}
			return flags;
		}

	}
