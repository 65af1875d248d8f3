#region Using Directives
using System;
using System.Windows.Automation.Peers;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
#endregion

namespace FennoRa.Automation
{
    /// <summary>
    /// Provides a Automation support for the C1FlexComboBox control so that it can be
    /// plugged the in-box UI Automation system, enabling client/server applications that perform
    /// client assistance to drive the application.
    /// </summary>
    public class C1FlexComboBoxAutomationPeer : FrameworkElementAutomationPeer, IExpandCollapseProvider, ISelectionProvider
    {
        /// <summary>
        /// Held as dynamic so members such as IsDroppedDown, ListBox and SelectedIndex resolve at
        /// run time; a missing member throws only when it is first used, not at compile time.
        /// </summary>
        private dynamic _owner;

        /// <summary>
        /// Creates a new instance of the C1FlexComboBoxAutomationPeer class.
        /// </summary>
        public C1FlexComboBoxAutomationPeer(FrameworkElement owner)
            :base(owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Returns the specific control pattern that is implemented by the element associated 
        /// with this AutomationPeer.
        /// </summary>
        /// <param name="patternInterface">The pattern interface to return.</param>
        /// <returns>Returns the object that supports the pattern, or null if the pattern is not 
        /// supported.</returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.ExpandCollapse)
            {
                // The peer itself serves both the expand/collapse and the selection patterns.
                return this;
            }
            else if (patternInterface == PatternInterface.Selection)
            {
                return this;
            }
            else
            {
                return base.GetPattern(patternInterface);
            }
        }

        /// <summary>
        /// Gets the string that describes the class of the element associated with this 
        /// AutomationPeer.
        /// </summary>
        protected override string GetClassNameCore()
        {
            return "C1FlexComboBox";
        }

        /// <summary>
        /// Gets the control type for the element associated to this AutomationPeer.
        /// </summary>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.ComboBox;
        }

        /// <summary>
        /// Gets the collection of child elements of the System.Windows.UIElement that
        /// are associated with this System.Windows.Automation.Peers.UIElementAutomationPeer.
        /// </summary>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            // Children are the inner list box's item peers, so the order of the children follows
            // the list order and an index from SelectedIndex can be used on them directly.
            if (_owner.ListBox == null)
                return null;
            AutomationPeer peer = FrameworkElementAutomationPeer.CreatePeerForElement(_owner.ListBox);
            if (peer != null)
                return peer.GetChildren();

            // Null means no children when no peer can be created for the list box.
            return null;

        }

        void IExpandCollapseProvider.Collapse()
        {
            // Both Expand and Collapse refuse to act on a disabled control, as the UI Automation
            // pattern expects.
            if (!IsEnabled())
            {
                throw new ElementNotEnabledException();
            }

            _owner.IsDroppedDown = false;

        }

        void IExpandCollapseProvider.Expand()
        {
            if (!IsEnabled())
            {
                throw new ElementNotEnabledException();
            }

            _owner.IsDroppedDown = true;

        }

        ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState
        {
            get
            {
                if (_owner.IsDroppedDown)
                    return ExpandCollapseState.Expanded;
                return ExpandCollapseState.Collapsed;
            }
        }

        bool ISelectionProvider.CanSelectMultiple
        {
            // Single selection only, so GetSelection returns at most one element.
            get { return false; }
        }

        bool ISelectionProvider.IsSelectionRequired
        {
            get { return false; }
        }

        IRawElementProviderSimple[] ISelectionProvider.GetSelection()
        {
            // Returns null rather than an empty array when nothing is selected or no list box
            // exists yet.
            if (_owner.ListBox == null || _owner.ListBox.SelectedItem == null)
                return null;

            List<IRawElementProviderSimple> selection = new List<IRawElementProviderSimple>(1);
            // SelectedIndex is cast to int because a dynamic result must be typed before the
            // private lookup can take it.
            SelectorItemAutomationPeer peer = GetPeerForSelectedItem((int)_owner.SelectedIndex);

            if (peer != null)
            {
                IRawElementProviderSimple provider = ProviderFromPeer(peer);
                selection.Add(provider);
            }

            // The array is empty, not null, when the selected index has no matching item peer.
            return selection.ToArray();
        }

        private SelectorItemAutomationPeer GetPeerForSelectedItem(int index)
        {
            IList<AutomationPeer> items = this.GetChildrenCore();
            // Only the upper bound is checked; a negative index or a null child list is not
            // guarded here.
            if (index < items.Count)
            {
                return items[index] as SelectorItemAutomationPeer;
            }
            return null;
        }
    }
}
