#if FENNORA
namespace FennoRa.Gauge
#else
namespace C1.Phone.Gauge
#endif
{
    /// <summary>
    /// Defines values which specify why layout needs to be updated.
    /// </summary>
    public enum UpdateLayoutReason
    {
        /// <summary>
        /// Appearance of some of the visual elements has changed.
        /// This affects only to indicator layout.
        /// </summary>
        AppearanceChanged,

        /// <summary>
        /// Definition has changed so we need to create some visual elements.
        /// This affects tick, range and tick label layout.
        /// </summary>
        DefinitionChanged,

        /// <summary>
        /// Template has changed.
        /// This affects both indicator and tick layout.
        /// </summary>
        TemplateChanged
    }
}
