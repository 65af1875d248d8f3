using System;

namespace C1.C1Schedule
{
	/// <summary>
	/// Provides data for events related to appointment.
	/// </summary>
	public class AppointmentEventArgs : EventArgs
	{
		private Appointment _appointment;

		/// <summary>
		/// Initializes a new instance of the <see cref="AppointmentEventArgs"/> class.
		/// </summary>
		/// <param name="appointment">The appointment.</param>
		public AppointmentEventArgs(Appointment appointment)
		{
			this._appointment = appointment;
		}

		/// <summary>
		/// Returns the appointment given to the constructor, which may be null.
		/// </summary>
		public Appointment Appointment
		{
			get
			{
				return _appointment;
			}
		}
	}

	/// <summary>
	/// Setting Cancel to true lets handlers ask for the action on Appointment to be stopped.
	/// </summary>
	public class CancelAppointmentEventArgs : System.ComponentModel.CancelEventArgs
	{
		private Appointment _appointment;

		public CancelAppointmentEventArgs(Appointment appointment)
		{
			this._appointment = appointment;
		}

		public Appointment Appointment
		{
			get
			{
				return _appointment;
			}
		}
	}
}
