using System;
using System.Windows;
using System.Windows.Controls.Primitives;
namespace FennoRa.Schedule
{
	/// <summary>
	/// Represents a collection of resources that are used in <see cref="C1Scheduler"/>
	/// </summary>
	public class C1SchedulerResources : ThemeResources
	{
		#region Private Members

		private Style _oneDayStyle;
		private Style _workingWeekStyle;
		private Style _weekStyle;
		private Style _timeLineStyle;
		private Style _monthStyle;

		private DataTemplate _editAppointmentTemplate;
		private DataTemplate _editRecurrenceTemplate;
		private DataTemplate _showRemindersTemplate;
		private DataTemplate _selectFromListTemplate;

		private DataTemplate _intervalAppointmentTemplate;
		private DataTemplate _groupHeaderTemplate;
		private bool _isDefaulted;

		#endregion

		#region Generics

		/// <summary>
		/// Represents the default resources provided by the library.
		/// </summary>
		internal static ResourceDictionary DefaultTheme;

		/// <summary>
		/// Every instance falls back to this one dictionary, so a change to it reaches all
		/// schedulers in the application.
		/// </summary>
		static C1SchedulerResources()
		{
			//Load the default theme resources. Done in a static constructor since we only want to load the resource once per app.
			Uri uri = new Uri("/FennoRa.Schedule;component/themes/generic.xaml", UriKind.Relative);
			DefaultTheme = new ResourceDictionary() { Source = uri };
		}


		/// <summary>
		/// Initializes a new instance of the C1SchedulerResources class.
		/// </summary>
		public C1SchedulerResources()
		{
			//Start off with the library defaults
			this.Theme = C1SchedulerResources.DefaultTheme;
			//Load the global references to resources for convenience
			this.RefreshResources();
		}

		/// <summary>
		/// A null theme maps to the library default. _isDefaulted records whether the active theme
		/// is that default, so lookups can skip searching it twice.
		/// </summary>
		public override ResourceDictionary Theme
		{
			get
			{
				return base.Theme;
			}
			set
			{
				//Handle simple defaulting
				if (value == null)
				{
					value = C1SchedulerResources.DefaultTheme;
					this._isDefaulted = true;
				}
				else
				{
					this._isDefaulted = (value == C1SchedulerResources.DefaultTheme);
				}
				base.Theme = value;
			}
		}

		/// <summary>
		/// A key is looked up first in a custom theme, then through ThemeResources.TryFindResource,
		/// then in the library default. A resource that is present but holds null counts as missing
		/// and falls through.
		/// </summary>
		internal override object TryFindThemeResource(object key)
		{
			//If we're using a Theme, we need to search it before searching the default resources
			object result = null;
			if (!this._isDefaulted)
			{
				result = this.Theme[key];
			}
			//Return the result, or default to the library defaults if there were no resources/styles found
			return result ?? ThemeResources.TryFindResource(key) ?? C1SchedulerResources.DefaultTheme[key];
		}
		#endregion

		#region Object model


		/// <summary>
		/// Takes a snapshot of the resources. The getters return these cached fields, and the Theme
		/// setter does not call this method, so after changing Theme this must run again or the old
		/// styles stay in use. A missing key or a resource of the wrong type leaves the field null
		/// because of the "as" casts.
		/// </summary>
		public override void RefreshResources()
		{
			//UI
			this._oneDayStyle = TryFindComponentResourceKey(typeof(C1Scheduler), "OneDayStyle") as Style;
			this._workingWeekStyle = TryFindComponentResourceKey(typeof(C1Scheduler), "WorkingWeekStyle") as Style;
			this._weekStyle = TryFindComponentResourceKey(typeof(C1Scheduler), "WeekStyle") as Style;
			this._timeLineStyle = TryFindComponentResourceKey(typeof(C1Scheduler), "TimeLineStyle") as Style;
			this._monthStyle = TryFindComponentResourceKey(typeof(C1Scheduler), "MonthStyle") as Style;

			this._editAppointmentTemplate = TryFindComponentResourceKey(typeof(C1Scheduler), "EditAppointmentTemplate") as DataTemplate;
			this._editRecurrenceTemplate = TryFindComponentResourceKey(typeof(C1Scheduler), "EditRecurrenceTemplate") as DataTemplate;
			this._showRemindersTemplate = TryFindComponentResourceKey(typeof(C1Scheduler), "ShowRemindersTemplate") as DataTemplate;
			this._selectFromListTemplate = TryFindComponentResourceKey(typeof(C1Scheduler), "SelectFromListTemplate") as DataTemplate;

			this._intervalAppointmentTemplate = base.TryFindComponentResourceKey(typeof(C1Scheduler), "IntervalAppointmentTemplate") as DataTemplate;
			this._groupHeaderTemplate = base.TryFindComponentResourceKey(typeof(C1Scheduler), "GroupHeaderTemplate") as DataTemplate;
		}

		#region the members of <see cref="Theme"/>
		//UI
		#region OneDayStyle
		/// <summary>
		/// Gets the style of the one day view.
		/// </summary>
		public Style OneDayStyle
		{
			get
			{
				return this._oneDayStyle;
			}
		}
		#endregion

		#region WorkingWeekStyle
		/// <summary>
		/// Gets the style of the working week view.
		/// </summary>
		public Style WorkingWeekStyle
		{
			get
			{
				return this._workingWeekStyle;
			}
		}
		#endregion

		#region WeekStyle
		/// <summary>
		/// Gets the style of the week view.
		/// </summary>
		public Style WeekStyle
		{
			get
			{
				return this._weekStyle;
			}
		}
		#endregion

		#region TimeLineStyle
		/// <summary>
		/// Gets the style of the timeline view.
		/// </summary>
		public Style TimeLineStyle
		{
			get
			{
				return this._timeLineStyle;
			}
		}
		#endregion

		#region MonthStyle
		/// <summary>
		/// Gets the style of the month view.
		/// </summary>
		public Style MonthStyle
		{
			get
			{
				return this._monthStyle;
			}
		}
		#endregion

		#region AppointmentTemplate
		/// <summary>
		/// Gets the DataTemplate for the appointment.
		/// </summary>
		public DataTemplate EditAppointmentTemplate
		{
			get
			{
				return this._editAppointmentTemplate;
			}
		}
		#endregion

		#region RecurrenceTemplate
		/// <summary>
		/// Gets the DataTemplate for the recurrence.
		/// </summary>
		public DataTemplate EditRecurrenceTemplate
		{
			get
			{
				return this._editRecurrenceTemplate;
			}
		}
		#endregion

		#region ShowRemindersTemplate
		/// <summary>
		/// Gets the DataTemplate for the reminders.
		/// </summary>
		public DataTemplate ShowRemindersTemplate
		{
			get
			{
				return this._showRemindersTemplate;
			}
		}
		#endregion

		#region SelectFromListTemplate
		/// <summary>
		/// Gets the DataTemplate for the SelectFromList.
		/// </summary>
		public DataTemplate SelectFromListTemplate
		{
			get
			{
				return this._selectFromListTemplate;
			}
		}
		#endregion

		#region IntervalAppointmentTemplate

		/// <summary>
		/// Gets the DataTemplate for the <see cref="IntervalAppointment"/>.
		/// </summary>
		public DataTemplate IntervalAppointmentTemplate
		{
			get
			{
				return this._intervalAppointmentTemplate;
			}
		}

		#endregion

		#region GroupHeaderTemplate

		/// <summary>
		/// Gets the DataTemplate for the header of the <see cref="VisualIntervalGroup"/>.
		/// </summary>
		public DataTemplate GroupHeaderTemplate
		{
			get
			{
				return this._groupHeaderTemplate;
			}
		}

		#endregion

		#endregion

		#endregion
	}
}
