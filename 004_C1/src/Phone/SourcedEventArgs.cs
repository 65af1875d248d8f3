using System;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
	/// <summary>
	/// Extension of the <see cref="EventArgs"/> class to include a Source object.
	/// Provides data for the <see cref="C1.Phone.C1Keyboard.Closed"/> event.
	/// </summary>
	public class SourcedEventArgs : EventArgs
	{
		/// <summary>
		/// Gets or sets the Source object.
		/// </summary>
		public object Source { get; set; }
	}
}
