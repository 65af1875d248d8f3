using System.Windows.Controls;

namespace FennoRa.Gauge
{
	/// <summary>
	/// Represents the incremental line associated with a knob.
	/// </summary>
	public class C1KnobPointer : C1RadialGaugePointer
	{
		/// <summary>
		/// Default Constructor
		/// </summary>
		public C1KnobPointer()
		{
			// This replaces the key set by the base constructor, so a knob pointer uses its own
			// default style.
			this.DefaultStyleKey = typeof(C1KnobPointer);
		}
	}
}
