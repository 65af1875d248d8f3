/*
 * Dialog content that asks whether a recurring appointment action, either open or remove as set by
 * a constructor flag, applies to one occurrence or to the whole series. Setting Appointment fills
 * the title, the message and the radio-button captions from resources. When the control loads, it
 * finds its enclosing C1Window and focuses the occurrence choice. OK, Cancel and Escape close that
 * window, and only OK sets DialogResult. The caller reads IsOccurrence after the window closes.
 */
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using C1.C1Schedule;
using FennoRa.Schedule.Resources;

namespace FennoRa.Schedule
{
	public partial class RecChoiceControl : UserControl
	{
		// fields
		private Appointment _appointment;
		/// <summary>
		/// Starts as the scheduler passed to the constructor. Setting Appointment may replace it
		/// with the appointment's own scheduler.
		/// </summary>
		private C1Scheduler _owner;
		private bool _remove;
		private ContentControl _parentWindow;

		// ctor
		public RecChoiceControl(C1Scheduler owner, Appointment appointment, bool remove)
		{
			_owner = owner;
			_remove = remove;

			// This must run before Appointment is assigned, because the setter writes to the radio
			// buttons that it creates.
			InitializeComponent();
			Appointment = appointment;
		}


		private void root_Loaded(object sender, RoutedEventArgs e)
		{
			// The ancestor is looked up once the control has loaded, when its visual parents
			// exist. If there is no C1Window ancestor this stays null, and the button handlers
			// then do nothing.
			_parentWindow = (ContentControl)VTreeHelper.GetParentOfType(this, typeof(C1Window));
			openOccurRB.Focus();
		}

		// Appointment property
		public Appointment Appointment
		{
			get
			{
				return _appointment;
			}

			set
			{
				// A null value is ignored and keeps the current appointment. Assigning the same
				// appointment again skips rebuilding the text.
				if (value == null)
					return;
				if (_appointment != value)
				{
					_appointment = value;
					// An appointment that belongs to a collection takes its scheduler from its own
					// storage chain, which overrides the owner given to the constructor.
					if (_appointment.ParentCollection != null)
						_owner = _appointment.ParentCollection.ParentStorage.ScheduleStorage.Scheduler;
					string message = null;
					string title = null;
					System.Globalization.CultureInfo culture = null;
					if(_owner != null)
						culture = _owner.CalendarHelper.Culture;
					if (_remove)
					{
						title = C1_Schedule_RecChoice.RemoveTitle;
						message = C1_Schedule_RecChoice.RemoveSeriesMessage;
						openOccurRB.Content = C1_Schedule_RecChoice.RemoveThisOccurrence;
						openSeriesRB.Content = C1_Schedule_RecChoice.RemoveTheSeries;
					}
					else
					{
						title = C1_Schedule_RecChoice.OpenTitle;
						message = C1_Schedule_RecChoice.OpenSeriesMessage;
						openOccurRB.Content = C1_Schedule_RecChoice.OpenThisOccurrence;
						openSeriesRB.Content = C1_Schedule_RecChoice.OpenTheSeries;
					}
					string subject = _appointment != null ? _appointment.Subject : "";
					// The message resource is used as a format string, and the subject fills its
					// {0} placeholder.
					this.SetValue(MessageProperty, string.Format(message, subject));
					this.SetValue(TitleProperty, title);
				}
			}
		}

		public string Message
		{
			get
			{
				return (string)GetValue(MessageProperty);
			}
		}

		public string Title
		{
			get
			{
				return (string)GetValue(TitleProperty);
			}
		}

		public bool IsOccurrence
		{
			get
			{
				// True when the occurrence button is checked. Otherwise the series button is the
				// chosen option.
				return openOccurRB.IsChecked.Value;
			}
		}

		/// <summary>
		/// Message and Title have read-only wrappers. They change only through SetValue in the
		/// Appointment setter and default to an empty string.
		/// </summary>
		public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(RecChoiceControl), new PropertyMetadata(""));

		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(RecChoiceControl), new PropertyMetadata(""));

		/// <summary>
		/// OK sets DialogResult and closes the window, while Cancel closes it without setting it.
		/// </summary>
		private void PART_DialogOkButton_Click(object sender, RoutedEventArgs e)
		{
			if (_parentWindow != null)
			{
				((C1Window)_parentWindow).DialogResult = MessageBoxResult.OK;
				((C1Window)_parentWindow).Close();
			}
		}

		private void PART_DialogCancelButton_Click(object sender, RoutedEventArgs e)
		{
			if (_parentWindow != null)
			{
				((C1Window)_parentWindow).Close();
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Escape reuses the Cancel handler, which ignores its event arguments, so passing null
			// is harmless. Base key handling still runs afterwards.
			if (e.Key == Key.Escape)
				PART_DialogCancelButton_Click(this, null);
			base.OnKeyDown(e);
		}



	}
}
