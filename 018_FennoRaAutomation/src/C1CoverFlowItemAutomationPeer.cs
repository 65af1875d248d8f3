namespace FennoRa.Automation
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Automation.Provider;

    /// <summary>
    /// Exposes <see cref="C1CoverFlowItem"/> types to UI automation.
    /// </summary>
    public class C1CoverFlowItemAutomationPeer : FrameworkElementAutomationPeer, ISelectionItemProvider, IInvokeProvider
    {
        #region ** fields

        /// <summary>
        /// Both owner fields are dynamic and are bound at run time, so member names must match the
        /// real controls.
        /// </summary>
        private dynamic _owner;
        /// <summary>
        /// Stays null until SetCoverFlow runs; Select and IsSelected depend on it and on the parent
        /// peer being set first.
        /// </summary>
        private dynamic _coverFlow;
        private C1CoverFlowAutomationPeer _coverFlowPeer;
        /// <summary>
        /// -1 marks an item whose parent has not assigned a position yet.
        /// </summary>
        private int _index = -1;

        #endregion

        #region ** ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1CoverFlowItemAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">
        /// The <see cref="C1CoverFlowItem"/> to associate with the <see cref="C1CoverFlowItemAutomationPeer"/>.
        /// </param>
        public C1CoverFlowItemAutomationPeer(FrameworkElement owner) 
            : base(owner)
        {
            this._owner = owner;
        }

        #endregion

        #region ** internal methods

        /// <summary>
        /// Set the cover flow.
        /// </summary>
        /// <param name="coverFlow">
        /// The cover flow object.
        /// </param>
        /// <param name="coverFlowPeer">
        /// The cover flow peer.
        /// </param>
        /// <param name="index">
        /// Index.
        /// </param>
        internal void SetCoverFlow(dynamic coverFlow, C1CoverFlowAutomationPeer coverFlowPeer, int index)
        {
            // Called again on each children refresh, so the stored index follows the item's
            // current position.
            this._coverFlow = coverFlow;
            this._coverFlowPeer = coverFlowPeer;
            this._index = index;
        }

        #endregion

        #region ** public properties

        /// <summary>
        /// Gets the <see cref="C1CoverFlowItem"/> item index
        /// in the <see cref="C1CoverFlowAutomationPeer"/> collection.
        /// </summary>
        internal int Index
        {
            get { return this._index; }
        }

        #endregion

        #region ** public methods

        /// <summary>
        /// Gets the control pattern that is associated with the specified
        /// <see cref="T:System.Windows.Automation.Peers.PatternInterface" />.
        /// </summary>
        /// <returns>
        /// The object that supports the specified pattern, or null if unsupported.
        /// </returns>
        /// <param name="patternInterface">
        /// A value from the <see cref="T:System.Windows.Automation.Peers.PatternInterface" /> enumeration.
        /// </param>
        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.SelectionItem)
            {
                return this;
            }

            // Invoke and SelectionItem both map to this peer, so activating an item has the same
            // effect as selecting it.
            if (patternInterface == PatternInterface.Invoke)
            {
                return this;
            }

            return base.GetPattern(patternInterface);
        }
        #endregion

        #region ** protected methods

        /// <summary>
        /// Gets the control type of the element that is associated with this automation peer.
        /// </summary>
        /// <returns>
        /// The control type.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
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
        /// Gets a value indicating whether the element that is associated with
        /// this automation peer is in the content view.
        /// </summary>
        /// <returns>
        /// Return the result.
        /// </returns>
        protected override bool IsContentElementCore()
        {
            return true;
        }
        #endregion

        #region ** ISelectionItemProvider interface impl

        /// <summary>
        /// Adds the current element to the collection of selected
        /// elements in a container that supports multiple selection.
        /// </summary>
        void ISelectionItemProvider.AddToSelection()
        {
            // With single selection, adding to the selection replaces the current item.
            this.Select();
        }

        /// <summary>
        /// Removes the current element from the collection of selected elements in
        /// a container that supports multiple selection.
        /// </summary>
        void ISelectionItemProvider.RemoveFromSelection()
        {
            // Removal is always refused, matching a container that must keep one item selected.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Deselects any selected items and then selects the current element.
        /// </summary>
        void ISelectionItemProvider.Select()
        {
            this.Select();
        }

        /// <summary>
        /// Gets a value indicating whether this item is selected.
        /// </summary>
        bool ISelectionItemProvider.IsSelected
        {
            // Asks the parent peer so the answer comes from the live SelectedIndex, not a cached
            // flag.
            get { return this._coverFlowPeer.IsSelected(this); }
        }

        /// <summary>
        /// Gets the UI element that implements <see cref="T:System.Windows.Automation.Provider.ISelectionProvider" />
        /// and acts as the container for the calling object.
        /// </summary>
        IRawElementProviderSimple ISelectionItemProvider.SelectionContainer
        {
            get { return this.ProviderFromPeer(this._coverFlowPeer); }
        }

        #endregion

        #region ** IInvokeProvider interface impl

        /// <summary>
        /// Sends a request to activate a control and initiate its single,
        /// unambiguous action.
        /// </summary>
        void IInvokeProvider.Invoke()
        {
            this.Select();
        }

        #endregion

        #region ** private methods

        /// <summary>
        /// Selects this item in the cover flow.
        /// </summary>
        private void Select()
        {
            // Setting SelectedIndex on the control is the only selection path; Select,
            // AddToSelection and Invoke all end here.
            this._coverFlow.SelectedIndex = this._index;
        }

        #endregion
    }
}
