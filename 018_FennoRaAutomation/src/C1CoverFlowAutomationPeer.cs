namespace FennoRa.Automation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Automation.Peers;
    using System.Windows.Automation.Provider;

    /// <summary>
    /// Exposes <see cref="C1CoverFlow"/> types to UI automation.
    /// </summary>
    public class C1CoverFlowAutomationPeer : FrameworkElementAutomationPeer, ISelectionProvider
    {
        #region ** fields

        /// <summary>
        /// Held as dynamic so SelectedIndex, Items and GetType are resolved at run time by the
        /// dynamic binder; a missing member surfaces as a binder exception on first use, not at
        /// compile time.
        /// </summary>
        private dynamic _owner;

        #endregion

        #region ** ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1CoverFlowAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">
        /// The <see cref="C1CoverFlow"/> to associate with the <see cref="C1CoverFlowAutomationPeer"/>.
        /// </param>
        public C1CoverFlowAutomationPeer(FrameworkElement owner) 
            : base(owner)
        {
            this._owner = owner;
        }

        #endregion

        #region ** public methods

        /// <summary>
        /// Determines whether the item of the given peer is the selected one.
        /// </summary>
        /// <param name="peer">
        /// Item peer.
        /// </param>
        /// <returns>
        /// True if the item is selected.
        /// </returns>
        internal bool IsSelected(C1CoverFlowItemAutomationPeer peer)
        {
            // Selection is decided by position alone, so this depends on the index assigned in
            // GetChildrenCore matching the position in the owner's Items.
            return this._owner.SelectedIndex == peer.Index;
        }

        /// <summary>
        /// Gets the control pattern that is associated with the specified
        /// <see cref="T:System.Windows.Automation.Peers.PatternInterface" />.
        /// </summary>
        /// <param name="patternInterface">
        /// Pattern interface.
        /// </param>
        /// <returns>
        /// The object that supports the specified pattern, or null if unsupported.
        /// </returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // Only the Selection pattern is added here; every other pattern request falls through
            // to the base peer.
            if (patternInterface == PatternInterface.Selection)
            {
                return this;
            }

            return base.GetPattern(patternInterface);
        }
        #endregion

        #region ** protected methods

        /// <summary>
        /// Gets the collection of child elements of the
        /// <see cref="C1CoverFlowAutomationPeer" />.
        /// </summary>
        /// <returns>
        /// Return the result.
        /// </returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            // Non-item peers are dropped so the list holds only item peers, and each survivor's
            // index is its position among them, which Select and IsSelected later compare with
            // SelectedIndex.
            List<AutomationPeer> children = base.GetChildrenCore();
            if (children != null)
            {
                int i = 0;
                // The counter advances only when an item is kept, because RemoveAt shifts the next
                // element into slot i; with children A, X, B the X is removed and B gets index 1.
                while (i < children.Count)
                {
                    if (!(children[i] is C1CoverFlowItemAutomationPeer))
                    {
                        children.RemoveAt(i);
                    }
                    else
                    {
                        C1CoverFlowItemAutomationPeer coverFlowItem = (C1CoverFlowItemAutomationPeer)children[i];
                        // Items learn their owner, parent peer and index only here, so an item
                        // peer used before its parent's children are fetched still has index -1
                        // and no cover flow.
                        coverFlowItem.SetCoverFlow(this._owner, this, i);
                        i++;
                    }
                }
            }

            return children;
        }

        /// <summary>
        /// Gets the control type of the element that is associated with this automation peer.
        /// </summary>
        /// <returns>
        /// The control type.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Reported as Custom, so tools learn the selection behaviour from the patterns rather
            // than the control type.
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Gets the class name.
        /// </summary>
        /// <returns>
        /// Return the result.
        /// </returns>
        protected override string GetClassNameCore()
        {
           return this._owner.GetType().Name;
        }

        /// <summary>
        /// Gets a value indicating whether the element that is associated
        /// with this automation peer is in the content view.
        /// </summary>
        /// <returns>
        /// Return the result.
        /// </returns>
        protected override bool IsContentElementCore()
        {
            // Counted as content so the browser shows up in the content view used by screen
            // readers.
            return true;
        }

        #endregion

        #region ** ISelectionProvider interface impl

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Windows.Automation.Provider.ISelectionProvider" />
        /// control enables multiple selections.
        /// </summary>
        bool ISelectionProvider.CanSelectMultiple
        {
            // A single current item, so tools must not offer multi-select.
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Windows.Automation.Provider.ISelectionProvider" />
        /// control requires at least one item to be selected. 
        /// </summary>
        bool ISelectionProvider.IsSelectionRequired
        {
            // Declared as always having a selection, although GetSelection returns an empty array
            // when SelectedIndex is negative.
            get { return true; }
        }

        /// <summary>
        /// Gets a collection of <see cref="T:System.Windows.Automation.Provider.IRawElementProviderSimple" /> provider
        /// that represent the selection.
        /// </summary>
        /// <returns>
        /// A collection of the selection.
        /// </returns>
        IRawElementProviderSimple[] ISelectionProvider.GetSelection()
        {
            // Capacity 1 because at most one item can be selected.
            List<IRawElementProviderSimple> coverFlowItems = new List<IRawElementProviderSimple>(1);

            AutomationPeer helperPeer = this.GetPeerForSelectedItem();

            // Null when nothing is selected or the selected element has no peer; the result is
            // then an empty array, never one holding null.
            if (helperPeer != null)
            {
                IRawElementProviderSimple selectedPeer = this.ProviderFromPeer(helperPeer);
                coverFlowItems.Add(selectedPeer);
            }

            return coverFlowItems.ToArray();
        }

        /// <summary>
        /// Get the peer for selected item.
        /// </summary>
        /// <returns>
        /// Return the result.
        /// </returns>
        private AutomationPeer GetPeerForSelectedItem()
        {
            AutomationPeer peer = null;

            int selectedIndex = this._owner.SelectedIndex;

            // A negative SelectedIndex means no selection and is not used as an index.
            if (selectedIndex >= 0)
            {
                // Items[selectedIndex] is used as the element when it is a UI element; otherwise the
                // generated container for that index is used, when there is one.
                object item = this._owner.Items[selectedIndex];
                UIElement element = item as UIElement;
                if (element == null)
                {
                    ItemsControl itemsControl = this.Owner as ItemsControl;
                    if (itemsControl != null)
                    {
                        element = itemsControl.ItemContainerGenerator.ContainerFromIndex(selectedIndex) as UIElement;
                    }
                }

                if (element != null)
                {
                    peer = FrameworkElementAutomationPeer.FromElement(element);
                }
            }

            return peer;
        }

        #endregion
    }
}
