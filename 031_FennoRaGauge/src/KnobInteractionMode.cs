using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Gauge
{
    /// <summary>
    /// Specifies the interaction mode of the knob.
    /// </summary>
    public enum KnobInteractionMode
    {
        /// <summary>
        /// User can set pointer value only by dragging it.
        /// </summary>
        Drag,

        /// <summary>
        /// User can set pointer value only by clicking.
        /// </summary>
        Click,

        /// <summary>
        /// User can set pointer value by dragging and clicking.
        /// </summary>
        ClickOrDrag
    }
}
