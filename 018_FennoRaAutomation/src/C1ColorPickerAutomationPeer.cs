using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;


namespace FennoRa.Automation
{
    /// <summary>
    /// Represents user interface (UI) automation for the <see cref="FennoRa.C1ColorPicker"/> control.
    /// </summary>
    public class C1ColorPickerAutomationPeer : FrameworkElementAutomationPeer, IExpandCollapseProvider
    {
        /// <summary>
        /// Held as object and read through dynamic, so IsDropDownOpen is bound at run time on the
        /// owner's actual type. An owner without that property fails only when an automation client
        /// calls the pattern, not here.
        /// </summary>
        object _owner;
        /// <summary>
        /// Initializes a new instance of the <see cref="FennoRa.Automation.C1ColorPickerAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The <see cref="FennoRa.C1ColorPicker"/> that is associated with this <see cref="FennoRa.Automation.C1ColorPickerAutomationPeer"/>.</param>
        public C1ColorPickerAutomationPeer(FrameworkElement owner)
            : base(owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Gets the name of the class for the element that is associated with this automation peer.
        /// </summary>
        /// <returns>The name of the class. Similar to owner.GetType().Name.</returns>
        protected override string GetClassNameCore()
        {
            // Reports the runtime type name, so a subclass of the owner shows its own name.
            return (Owner).GetType().Name;
        }

        /// <summary>
        /// Gets an object that supports the specified control pattern of the element that is associated with this automation peer.
        /// </summary>
        /// <param name="patternInterface">An enumeration value that specifies the control pattern.</param>
        /// <returns>
        /// An object that supports the specified pattern, or null if unsupported.
        /// </returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // This peer serves only ExpandCollapse itself; every other pattern is left to the base
            // peer.
            if (patternInterface == PatternInterface.ExpandCollapse)
            {
                return this;
            }
            return base.GetPattern(patternInterface);
        }

        #region Implementation of the Collapse method

        void IExpandCollapseProvider.Collapse()
        {
            // While the control is disabled, automation clients get ElementNotEnabledException and
            // the drop-down state stays as it was.
            if (!IsEnabled())
            {
                throw new ElementNotEnabledException();
            }
            (_owner as dynamic).IsDropDownOpen = false;
        }

        #endregion

        #region Implementation of the Expand method

        void IExpandCollapseProvider.Expand()
        {
            if (!IsEnabled())
            {
                throw new ElementNotEnabledException();
            }
            (_owner as dynamic).IsDropDownOpen = true;
        }

        #endregion

        #region Implementation of properties

        ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState
        {
            get
            {
               // The state is read live from the owner at each call, so it follows changes made by
               // the mouse or by code.
               return (_owner as dynamic).IsDropDownOpen ? ExpandCollapseState.Expanded : ExpandCollapseState.Collapsed;
            }
        }
        #endregion
    }
}
