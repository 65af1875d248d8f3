#if FENNORA
namespace FennoRa.Gauge
#else
namespace C1.Phone.Gauge
#endif
{
    /// <summary>
    /// The bounds of a gauge's logical space where decorators may go: the locations across the
    /// scale and the widths of ranges.
    /// </summary>
    public class C1GaugeDimension
    {
        public double MinLocation { get; set; }

        public double MaxLocation { get; set; }

        public double MinWidth { get; set; }

        public double MaxWidth { get; set; }
    }
}
