using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls.Primitives;


namespace FennoRa.Automation
{
    /// <summary>
    /// Exposes <see cref="FennoRa.Expander"/> types to UI automation.
    /// </summary>
    public class C1ExpanderAutomationPeer : FrameworkElementAutomationPeer, IExpandCollapseProvider
    {
        /// <summary>
        /// Declared dynamic, so IsExpanded and IsExpandable are resolved on the owner's type only
        /// when they are used. A missing member throws then, not at construction.
        /// </summary>
        private readonly dynamic _expander;

        /// <summary>
        /// Initializes a new instance of the <see cref="FennoRa.Automation.C1ExpanderAutomationPeer"/> class.
        /// </summary>
        /// <param name="expander">The <see cref="FennoRa.Expander"/> for which to create the automation peer.</param>
        public C1ExpanderAutomationPeer(FrameworkElement expander)
            : base(expander)
        {
            _expander = expander;
        }

        /// <summary>
        /// Causes the content area of the <see cref="FennoRa.Expander"/> to expand.
        /// </summary>
        void IExpandCollapseProvider.Expand()
        {
            // No enabled check is made here, so the value is set whatever the control's enabled
            // state.
            _expander.IsExpanded = true;
        }

        /// <summary>
        /// Causes the content area of the <see cref="FennoRa.Expander"/> to collapse.
        /// </summary>
        void IExpandCollapseProvider.Collapse()
        {
            _expander.IsExpanded = false;
        }

        /// <summary>
        /// Gets a value that indicates the expand collapse state of the <see cref="FennoRa.Expander"/>.
        /// </summary>
        ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState
        {
            get
            {
                // IsExpandable is checked first, so an expander that cannot expand reports
                // LeafNode even when IsExpanded is true.
                if (!_expander.IsExpandable)
                    return ExpandCollapseState.LeafNode;

                return _expander.IsExpanded ? ExpandCollapseState.Expanded : ExpandCollapseState.Collapsed;
            }
        }

        #region Overrides

        /// <summary>
        /// Gets an object that supports the specified control pattern of the element that is associated with this automation peer. This method is called by  <see cref="M:System.Windows.Automation.Peers.AutomationPeer.GetPattern(System.Windows.Automation.Peers.PatternInterface)"/>.
        /// </summary>
        /// <returns>
        /// An object that supports the specified pattern, or null if the specified pattern is not supported.
        /// </returns>
        /// <param name="patternInterface">An enumeration value that specifies the control pattern to return.</param>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // Unlike the color picker peer, patterns other than ExpandCollapse return null and do
            // not fall back to the base peer.
            return patternInterface == PatternInterface.ExpandCollapse ? this : null;
        }

        /// <summary>
        /// Returns the control type for the element that is associated with this automation peer. This method is called by  <see cref="M:System.Windows.Automation.Peers.AutomationPeer.GetAutomationControlType"/>.
        /// </summary>
        /// <returns>
        /// The enumeration value that specifies the control type.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Reported as Group, so the expander appears as a container for its content.
            return AutomationControlType.Group;
        }

        /// <summary>
        /// Returns the class name for this control type. This method is called by <see cref="M:System.Windows.Automation.Peers.AutomationPeer.GetClassName"/>.
        /// </summary>
        /// <returns>
        /// The string that contains the control type.
        /// </returns>
        protected override string GetClassNameCore()
        {
            return (Owner).GetType().Name;
        }

        /// <summary>
        /// Gets a collection of the child elements automation peer of the element that is associated with this automation peer.
        /// </summary>
        /// <returns>List of child elements automation peer.</returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            // Remove ToggleButtonAutomation Peer
            var children = base.GetChildrenCore();

            if (children != null)
            {
                // The index advances only when nothing is removed, because RemoveAt shifts the
                // next peer into slot i. For [button, button, text], i stays 0 for both removals,
                // then moves to 1 past the text, leaving just [text].
                for (int i = 0; i < children.Count; )
                    if (children[i] is C1ExpanderButtonAutomationPeer)
                    {
                        children.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
            }
            // Returns null unchanged when the base peer has no child list.
            return children;
        }
        #endregion overrides
    }
}	
