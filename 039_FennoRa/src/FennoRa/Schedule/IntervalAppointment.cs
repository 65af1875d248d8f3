using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;
using System.Collections.Specialized;

namespace FennoRa.Schedule
{
	/// <summary>
	/// Represents appointment in the <see cref="VisualInterval"/>.
	/// </summary>
	public class IntervalAppointment : DependencyObject
	{
		#region Ctor
		/// <summary>
		/// Both arguments are required. interval.Scheduler is dereferenced without a null check, so
		/// it must already be set. A wrapper created for the appointment the scheduler already has
		/// selected starts out marked as selected.
		/// </summary>
		internal IntervalAppointment(VisualInterval interval, C1.C1Schedule.Appointment appointment)
		{
			if (interval == null)
			{
				throw new ArgumentNullException("interval");
			}
			if (appointment == null)
			{
				throw new ArgumentNullException("appointment");
			}

			_interval = interval;
			_appointment = appointment;

			if(interval.Scheduler.SelectedAppointment == appointment)
			{
				IsSelectedAppointment = true;
			}
		}
		#endregion

		#region Public Properties

		#region Interval
		readonly VisualInterval _interval;
		/// <summary>
		/// Gets the <see cref="VisualInterval"/>.
		/// </summary>
		public VisualInterval Interval
		{
			get
			{
				return _interval;
			}
		}
		#endregion

		#region Appointment
		readonly C1.C1Schedule.Appointment _appointment;
		/// <summary>
		/// Gets the <see cref="C1.C1Schedule.Appointment"/>.
		/// </summary>
		public C1.C1Schedule.Appointment Appointment
		{
			get
			{
				return _appointment;
			}
		}
		#endregion

		#region IsSelected
		/// <summary>
		/// Identifies the <see cref="IsSelected"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty =

			DependencyProperty.Register("IsSelected", typeof(bool), typeof(IntervalAppointment),
			new PropertyMetadata(false, OnIsSelectedChanged));

		/// <summary>
		/// Gets or sets a value indicating whether this instance of <see cref="IntervalAppointment"/> is selected.
		/// </summary>
		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		/// <summary>
		/// Pushes the change to the scheduler's SelectedIntervalAppointment. On deselect it clears
		/// that value only if it still points at this wrapper, so a stale wrapper cannot clear a
		/// newer selection. Without a scheduler, it mirrors the value straight into
		/// IsSelectedAppointment. The two callbacks stop after one hop because a dependency
		/// property does not raise its changed callback when set to its current value.
		/// </summary>
		private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			IntervalAppointment value = (IntervalAppointment)d;

			bool isSelected = (bool)e.NewValue;
			VisualInterval interval = value._interval;
			bool isGoodSchedulerLink = false;

			if (interval != null)
			{
				C1Scheduler sch = interval.Scheduler;
				if (sch != null)
				{
					isGoodSchedulerLink = true;

					if (isSelected)
					{
						if (sch.SelectedIntervalAppointment != value)
						{
							sch.SelectedIntervalAppointment = value;
						}
					}
					else
					{
						if (sch.SelectedIntervalAppointment == value)
						{
							sch.SelectedIntervalAppointment = null;
						}
					}
				}
			}

			if (!isGoodSchedulerLink)
			{
				value.IsSelectedAppointment = isSelected;
			}
		}
		#endregion

		#region IsSelectedAppointment

		/// <summary>
		/// Identifies the <see cref="IsSelectedAppointment"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsSelectedAppointmentProperty =

			DependencyProperty.Register("IsSelectedAppointment", typeof(bool), typeof(IntervalAppointment),
			new PropertyMetadata(false, OnIsSelectedAppointmentChanged));

		/// <summary>
		/// Gets or sets a value indicating whether this instance of <see cref="IntervalAppointment"/> is selected.
		/// This dependency property is set to true simultaneously with <see cref="IsSelected"/>.
		/// </summary>
		public bool IsSelectedAppointment
		{
			get { return (bool)GetValue(IsSelectedAppointmentProperty); }
			set { SetValue(IsSelectedAppointmentProperty, value); }
		}

		/// <summary>
		/// Same pattern, but keyed on the underlying Appointment. Every wrapper of one appointment,
		/// one per interval it spans, therefore shares the scheduler-level selection.
		/// </summary>
		private static void OnIsSelectedAppointmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			IntervalAppointment value = (IntervalAppointment)d;

			bool isSelected = (bool)e.NewValue;
			VisualInterval interval = value._interval;
			bool isGoodSchedulerLink = false;

			if (interval != null)
			{
				C1Scheduler sch = interval.Scheduler;
				if (sch != null)
				{
					isGoodSchedulerLink = true;

					if (isSelected)
					{
						if (sch.SelectedAppointment != value.Appointment)
						{
							sch.SelectedAppointment = value.Appointment;
						}
					}
					else
					{
						if (sch.SelectedAppointment == value.Appointment)
						{
							sch.SelectedAppointment = null;
						}
					}
				}
			}

			if (!isGoodSchedulerLink)
			{
				value.IsSelected = isSelected;
			}
		}
		#endregion

		#endregion

	}//IntervalAppointment

	/// <summary>
	/// Represents appointments collection in the <see cref="VisualInterval"/>.
	/// </summary>
	public class IntervalAppointmentCollection : ReadOnlyObservableCollection<IntervalAppointment>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="IntervalAppointmentCollection"/> class.
		/// </summary>
		/// <param name="list"><see cref="ObservableCollection{IntervalAppointment}"/> data source.</param>
		public IntervalAppointmentCollection(ObservableCollection<IntervalAppointment> list) :
			base(list)
		{
		}

		#region HasItems
		/// <summary>
		/// Gets a value indicating whether this instance contains items.
		/// </summary>
		public bool HasItems
		{
			get
			{
				return Count > 0;
			}
		}
		#endregion

		/// <summary>
		/// Matches on the wrapped appointment, not on the wrapper.
		/// </summary>
		internal bool Contains(C1.C1Schedule.Appointment appointment)
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				if (this[i].Appointment == appointment)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Overrides OnCollectionChanged.
		/// </summary>
		/// <param name="args">NotifyCollectionChangedEventArgs instance</param>
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
		{
			base.OnCollectionChanged(args);
			// HasItems is raised on every change, including changes that leave it unchanged, so
			// bindings to it always re-read.
			OnPropertyChanged(new PropertyChangedEventArgs("HasItems"));
		}
	}//IntervalAppointmentCollection
}
