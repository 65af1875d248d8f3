using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;

namespace FennoRa.Automation
{
    /// <summary>
    /// Exposes the toggle button of a <see cref="FennoRa.Expander"/> to UI automation.
    /// </summary>
    public class C1ExpanderButtonAutomationPeer : ToggleButtonAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FennoRa.Automation.C1ExpanderButtonAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The associated <see cref="FennoRa.Expander"/>.</param>
        public C1ExpanderButtonAutomationPeer(ToggleButton owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Returns the class name for this control type.
        /// </summary>
        /// <returns>
        /// The string that contains the control type.
        /// </returns>
        protected override string GetClassNameCore()
        {
            // Reports the runtime type name of the toggle button. The expander peer finds this
            // peer by its type and drops it from its own children, so it stays hidden under that
            // peer.
            return (Owner).GetType().Name;
        }
    }
}
