using System.Windows;
using System.Diagnostics.CodeAnalysis;

#if FENNORA
namespace FennoRa.Gauge
#else
namespace C1.Phone.Gauge
#endif
{
    /// <summary>
    /// Determines the axis in which direction the value is measured.
    /// </summary>
    public enum C1GaugeAxis
    {
        /// <summary>
        /// Value is represented by X axis.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704", Justification = "Cannot change name due compatibility issues.")]
        X,

        /// <summary>
        /// Value is represented by Y axis.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704", Justification = "Cannot change name due compatibility issues.")]
        Y,
    }

    /// <summary>
    /// Determines the alignment of the <see cref="Indicator"/>.
    /// </summary>
    public enum C1GaugeAlignment
    {
        /// <summary>
        /// Indicator will be closer to the center of the gauge than the tick.
        /// </summary>
        In,

        /// <summary>
        /// Indicator will be away from the center of the gauge than the tick.
        /// </summary>
        Out,

        /// <summary>
        /// Indicator will be centered with the tick.
        /// </summary>
        Center
    }

}
