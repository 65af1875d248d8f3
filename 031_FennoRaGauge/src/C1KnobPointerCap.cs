using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Gauge
{
	/// <summary>
	/// Represents the cap that appears on the end of the incremental line of the knob.
	/// </summary>
	public class C1KnobPointerCap : C1RadialGaugePointerCap
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public C1KnobPointerCap()
		{
			// This replaces the base key so that the knob cap gets its own default template.
			this.DefaultStyleKey = typeof(C1KnobPointerCap);
		}
	}
}
