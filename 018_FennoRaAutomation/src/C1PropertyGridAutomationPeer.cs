namespace FennoRa.Automation
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Automation.Peers;

    /// <summary>
    /// Exposes <see cref="C1PropertyGrid"/> types to UI automation.
    /// </summary>
    public class C1PropertyGridAutomationPeer : FrameworkElementAutomationPeer
    {
        #region ** fields

        /// <summary>
        /// Kept as dynamic only to read the runtime type name for the class name.
        /// </summary>
        private dynamic _owner;

        #endregion

        #region ** ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1PropertyGridAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">
        /// The <see cref="C1PropertyGrid"/> to associate with the <see cref="C1PropertyGridAutomationPeer"/>.
        /// </param>
        public C1PropertyGridAutomationPeer(FrameworkElement owner)
            : base(owner)
        {
            this._owner = owner;
        }

        #endregion

        #region ** protected methods

        /// <summary>
        /// Gets the collection of child elements of the <see cref="C1PropertyGridAutomationPeer"/>.
        /// </summary>
        /// <returns>
        /// The collection of child elements.
        /// </returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            // Children are passed through unfiltered, so the editor's inner elements are exposed
            // as the base peer finds them.
            return base.GetChildrenCore();
        }

        /// <summary>
        /// Gets the control type of the element that is associated with this automation peer.
        /// </summary>
        /// <returns>
        /// The control type.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Reported as a plain Pane so tools treat the editor as a container with no patterns
            // of its own.
            return AutomationControlType.Pane;
        }

        /// <summary>
        /// Gets the class name.
        /// </summary>
        /// <returns>
        /// Return the class name.
        /// </returns>
        protected override string GetClassNameCore()
        {
            // Uses the runtime type name, so a derived control reports its own class name.
            return this._owner.GetType().Name;
        }

        /// <summary>
        /// Gets a value indicating whether the element that is associated with this
        /// automation peer is in the content view.
        /// </summary>
        /// <returns>
        /// Return the result.
        /// </returns>
        protected override bool IsContentElementCore()
        {
            // Counted as content so the editor appears in the content view.
            return true;
        }
        #endregion
    }
}
