using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Gauge
{
	/// <summary>
	/// Represents the region of the C1Knob that the user can click to
	/// change the value of the C1Knob.
	/// </summary>
	public class C1RegionKnob : C1Knob
	{
		/// <summary>
		/// Gets or sets the style for the cap.
		/// </summary>
		/// <value>The style for the cap.</value>
		public Style PointerCapStyle
		{
			// This hides the base member with the same name and passes through to it, so both read
			// and write the same value.
			get { return base.PointerCapStyle; }
			set { base.PointerCapStyle = value; }
		}

		/// <summary>
		/// Default Constructor
		/// </summary>
		public C1RegionKnob()
		{
			// This selects the region knob's own default style instead of the C1Knob one.
			this.DefaultStyleKey = typeof(C1RegionKnob);
		}
	}
}
