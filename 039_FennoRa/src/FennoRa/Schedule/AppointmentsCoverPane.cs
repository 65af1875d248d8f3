using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using C1.C1Schedule;
using C1.Util.Localization;

namespace FennoRa.Schedule
{
	/// <summary>
	/// The CoverElementsPane to display Appoinments over other UI elements.
	/// </summary>
	public class AppointmentsCoverPane : CoverElementsPane
	{
		#region Attached properties and properties

		/// <summary>
		/// Attached filter that a pane element carries; IsPaneAppointment decides from it which
		/// appointments the pane shows. Defaults to All.
		/// </summary>
		public static readonly DependencyProperty AppointmentFilterProperty = DependencyProperty.RegisterAttached(
			"AppointmentFilter", typeof(AppointmentFilterEnum), typeof(AppointmentsCoverPane), new PropertyMetadata(AppointmentFilterEnum.All));

		/// <summary>
		/// Attached flag read by drag and drop code through GetKeepTimesAtDrop; it defaults to
		/// false.
		/// </summary>
		public static readonly DependencyProperty KeepTimesAtDropProperty = DependencyProperty.RegisterAttached(
			"KeepTimesAtDrop", typeof(bool), typeof(AppointmentsCoverPane), new PropertyMetadata(false));

		[C1Category("View")]
		[C1Description("C1Scheduler.IntervalAppointmentTemplate", "Gets or sets a DataTemplate that defines a UI representation of an IntervalAppointment object.")]
		public DataTemplate IntervalAppointmentTemplate
		{
			get { return (DataTemplate)GetValue(IntervalAppointmentTemplateProperty); }
			set { SetValue(IntervalAppointmentTemplateProperty, value); }
		}
		/// <summary>
		/// When set, CoverElementChunk.InitUIandData uses this template in preference to the host's
		/// chunk template.
		/// </summary>
		public static readonly DependencyProperty IntervalAppointmentTemplateProperty = DependencyProperty.Register(
		    "IntervalAppointmentTemplate",
		    typeof(DataTemplate),
		    typeof(AppointmentsCoverPane),
		    new PropertyMetadata((PropertyChangedCallback)null));

		#endregion Attached properties and properties

		#region .ctors

		/// <summary>
		/// Creates new instance of the AppointmentsCoverPane.
		/// </summary>
		public AppointmentsCoverPane()
		{
			// Simple layout skips the canvas hit test in IsPaneElementInternal, so every element
			// that passes the name and data checks is attended.
			UseSimpleLayout = true;
		}

		#endregion .ctors

		#region Methods

		/// <summary>
		/// When overridden in the derived class returns type of the content for which pane is defined.
		/// </summary>
		/// <returns>The System.Type of the content for which pane is defined.</returns>
		public override object ContentKind
		{
			// Fixed to IntervalAppointment; the setter ignores assigned values so the pane kind
			// cannot change.
			get
			{
				return typeof(IntervalAppointment);
			}
			set
			{
				// does nothing
			}
		}


		/// <summary>
		/// Appointment filter keeps only items that are not all-day or multi-day, Event keeps only
		/// those that are, and All or any other value keeps everything.
		/// </summary>
		public virtual bool IsPaneAppointment(Appointment appointment, AppointmentFilterEnum filter)
		{
			switch ( filter )
			{
				case AppointmentFilterEnum.Appointment:
					if (!appointment.IsAllDayOrMultiDay)
						return true;
					break;
				case AppointmentFilterEnum.Event:
					if (appointment.IsAllDayOrMultiDay)
						return true;
					break;
				default:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Hook for derived panes; the base does nothing.
		/// </summary>
		public virtual void InitializeAppointment(Appointment appointment)
		{
		}

		public static AppointmentFilterEnum GetAppointmentFilter(FrameworkElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			return (AppointmentFilterEnum)element.GetValue(AppointmentFilterProperty);
		}
		public static void SetAppointmentFilter(FrameworkElement element, AppointmentFilterEnum value)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			element.SetValue(AppointmentFilterProperty, value);
		}

		public static bool GetKeepTimesAtDrop(FrameworkElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			return (bool)element.GetValue(KeepTimesAtDropProperty);
		}
		public static void SetKeepTimesAtDrop(FrameworkElement element, bool value)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			element.SetValue(KeepTimesAtDropProperty, value);
		}

		/// <summary>
		/// Gets or sets whether to check pane elements overlap when CoverElementsPane is seeking for elements to attend.
		/// </summary>
		/// <remarks>
		/// In the default CoverElementsPane implementaion whether CoverElementsPane will attend element depends of
		/// whether this element overlaps a canvas, which contains all pane elements. When UseSimpleLayout is <b>True</b> this logic
		/// will be skipped and all elements will be attended to the pane.
		/// </remarks>
		public bool UseSimpleLayout { get; set; }

		/// <summary>
		/// Determines whether the specified element is a pane element.
		/// </summary>
		/// <param name="element">The element to determine.</param>
		/// <returns>Return true if the specified element is pane element, otherwise returns false.</returns>
		protected override bool IsPaneElementInternal(FrameworkElement element)
		{
			// name is wrong
			String pnm = GetPaneName(element);
			// An element without a pane name is accepted by any pane; one with a name must match
			// this pane's Name.
			if (!String.IsNullOrEmpty(pnm) && !pnm.Equals(Name))
				return false;

			// data is wrong
			VisualInterval iapt = element.DataContext as VisualInterval;
			// Only elements bound to a VisualInterval of the same owner belong here.
			if (iapt == null || iapt.Owner != Owner)
				return false;

			if (!UseSimpleLayout)
			{
				// not enough place
				Canvas cnv = ElementsCanvas;
				// TransformToVisual throws when the element and canvas are not in the same visual
				// tree, which is taken as the owner unloading.
				try
				{
					GeneralTransform transform = element.TransformToVisual(cnv);
					Point p = transform.Transform(probePoint);
					// The probe point must fall inside the canvas bounds, edges included, or the
					// element is not attended.
					if (p.X < 0 || p.X > cnv.ActualWidth ||
						p.Y < 0 || p.Y > cnv.ActualHeight)
						return false;
				}
				catch
				{
					// mark owner unloading
					_isAboutToUnload = true;
					// give up
					return false;
				}
			}

			// resorting is needed
			if (iapt.StartTime < _lastStart)
				_needSort = true;

			// it's ok
			return true;
		}

		/// <summary>
		/// The method is base for getting lane size. It finds the lane for the specified element (as dataContext) and
		/// then returns the lane size. 
		/// </summary>
		protected override double GetLaneSize(SizingType sizingType, object dataContext, double availableSpace, int totalLanes)
		{
			// workaround for Appointment and ExtendedSingle sizing type at ScheduleView.Day and less timescale
			if (sizingType == SizingType.ExtendedSingle)
			{
				C1Scheduler s = Host as C1Scheduler;
				// Only for scales shorter than one day, where all-day or multi-day appointments
				// are given a fixed lane size instead of extended single.
				if (s != null && s.VisualIntervalScale.TotalDays < 1)
				{
					IntervalAppointment ia = dataContext as IntervalAppointment;
					if (ia != null && ia.Appointment.IsAllDayOrMultiDay)
					{
						sizingType = SizingType.Fixed;
					}
				}
			}

			// standard logic
			return base.GetLaneSize(sizingType, dataContext, availableSpace, totalLanes);
		}

		#endregion Methods
	}
}
