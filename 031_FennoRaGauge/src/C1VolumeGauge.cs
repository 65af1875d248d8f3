#if FENNORA
namespace FennoRa.Gauge
#else
namespace C1.Phone.Gauge
#endif
{
	/// <summary>
	/// Represents a knob that has tick marks positioned evenly around it.
	/// </summary>
	public class C1VolumeGauge : C1RadialGauge
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public C1VolumeGauge()
		{
			// This key selects the volume gauge template over the C1RadialGauge one.
			this.DefaultStyleKey = typeof(C1VolumeGauge);
		}
	}
}
