#if FENNORA
namespace FennoRa.Gauge
#else
namespace C1.Phone.Gauge
#endif
{
    /// <summary>
    /// Defines values which determine the way in which binding set to <see cref="Range.Value"/> behaves.
    /// </summary>
    public enum RangeValueBinding
    {
        /// <summary>
        /// No value is synced and binding will not be created.
        /// </summary>
        None,

        /// <summary>
        /// Beginning of the range (<see cref="Range.From"/> value) is bound to a given value.
        /// </summary>
        From,

        /// <summary>
        /// End of the range (<see cref="Range.To"/> value) is bound to a given value.
        /// </summary>
        To
    }
}
