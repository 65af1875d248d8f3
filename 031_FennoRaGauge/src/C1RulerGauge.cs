#if FENNORA
namespace FennoRa.Gauge
#else
namespace C1.Phone.Gauge
#endif
{
	/// <summary>
	/// Represents a linear gauge resembling a ruler.
	/// </summary>
	public class C1RulerGauge : C1LinearGauge
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public C1RulerGauge()
		{
			// This key selects the ruler's default template over the C1LinearGauge one.
			this.DefaultStyleKey = typeof(C1RulerGauge);
		}
	}
}
