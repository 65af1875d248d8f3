#if FENNORA
namespace FennoRa.Gauge
#else
namespace C1.Phone.Gauge
#endif
{
	/// <summary>
	/// Represents a radial gauge resembling a speedometer.
	/// </summary>
	public class C1SpeedometerGauge : C1RadialGauge
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public C1SpeedometerGauge()
		{
			// This key selects the speedometer template over the C1RadialGauge one.
			this.DefaultStyleKey = typeof(C1SpeedometerGauge);
		}
	}
}
