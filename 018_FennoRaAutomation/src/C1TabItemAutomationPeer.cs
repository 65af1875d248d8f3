using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Windows = System.Windows;
using System.Windows.Controls;

namespace FennoRa.Automation
{
    /// <summary>
    /// Provides a class that implements UI Automation support  
    /// for tab items.
    /// </summary>
    public class C1TabItemAutomationPeer :
        ItemAutomationPeer,
        ISelectionItemProvider,
        IScrollItemProvider
    {
        /// <summary>
        /// Both members are dynamic so that members such as Header, IsSelected and
        /// ItemContainerGenerator are resolved at run time, without referencing the concrete tab
        /// types.
        /// </summary>
        private dynamic _ownerContainer;
        private dynamic _owner
        {
            get { return _ownerContainer ?? (_ownerContainer = _parent.ItemContainerGenerator.ContainerFromItem(Item)); }
            set { _ownerContainer = value; }
        }
        private dynamic _parent;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1TabItemAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The provider.</param>
        /// <param name="parent">The parent item provider.</param>
        public C1TabItemAutomationPeer(object owner, ItemsControlAutomationPeer parent)
            : base(owner, parent)
        {
            _parent = parent.Owner;
            // The peer is created for the data item, but the properties read here live on the
            // generated container, so it is looked up through the parent's ItemContainerGenerator;
            // this returns null if no container has been generated yet.
            _owner = _parent.ItemContainerGenerator.ContainerFromItem(owner);
        }

    #region AutomationPeer overrides

        /// <summary>
        /// When overridden in a derived class, gets an
        /// <see cref="System.Windows.Automation.Peers.AutomationControlType"/>
        /// that indicates the type of control that
        /// the current <see cref="System.Windows.Automation.Peers.AutomationPeer"/>
        /// represents.
        /// </summary>
        /// <returns>
        /// An <see cref="System.Windows.Automation.Peers.AutomationControlType"/>
        /// that indicates the type of control that
        /// the current <see cref="System.Windows.Automation.Peers.AutomationPeer"/>
        /// represents.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.TabItem;
        }

        /// <summary>
        /// When overridden in a derived class,
        /// gets a string that describes the
        /// type of control the current
        /// <see cref="System.Windows.Automation.Peers.AutomationPeer"/>
        /// represents. In most cases, returning the class
        /// name is an acceptable implementation.
        /// </summary>
        /// <returns>
        /// The type name.
        /// </returns>
        protected override string GetClassNameCore()
        {
            // Reports the runtime type name of the container rather than the peer's own class
            // name.
            return _owner.GetType().Name;
        }

        /// <summary>
        /// Returns the control pattern that is associated with the specified
        /// <see cref="System.Windows.Automation.Peers.PatternInterface"/>.
        /// </summary>
        /// <param name="patternInterface">Specifies the pattern to be returned.</param>
        /// <returns>
        /// The object that implements the specified pattern, or null
        /// if the specified pattern is not implemented by this peer.
        /// </returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // One object serves both patterns, so this peer is returned for SelectionItem and
            // ScrollItem and every other pattern goes to the base class.
            if (patternInterface == PatternInterface.SelectionItem)
                return this;
            if (patternInterface == PatternInterface.ScrollItem)
                return this;
            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// When overridden in a derived class, is called by
        /// <see cref="M:System.Windows.Automation.Peers.AutomationPeer.GetName"/>.
        /// </summary>
        /// <returns>
        /// The text label of the element that is associated with this automation peer.
        /// </returns>
        protected override string GetNameCore()
        {
            // Header is converted to text, whatever its type.
            object header = _owner.Header;
            return header != null ? header.ToString() : null;
        }

        /// <summary>
        /// When overridden in a derived class, is called by
        /// <see cref="M:System.Windows.Automation.Peers.AutomationPeer.IsKeyboardFocusable"/>.
        /// </summary>
        /// <returns>
        /// True if the element is focusable by the keyboard; otherwise false.
        /// </returns>
        protected override bool IsKeyboardFocusableCore()
        {
            // A disabled or missing parent makes every tab unfocusable, whatever the tab's own
            // IsEnabled and IsTabStop say.
            if (_parent == null || !_parent.IsEnabled)
                return false;
            return _owner.IsEnabled &&
                   _owner.IsTabStop;
        }
    #endregion

    #region ISelectionItemProvider members

        /// <summary>
        /// AddToSelection and Select do the same thing, because only one tab is treated as
        /// selected.
        /// </summary>
        void ISelectionItemProvider.AddToSelection()
        {
            Select();
        }

        /// <summary>
        /// Removing from selection clears IsSelected on this tab only; no other tab is selected in
        /// its place.
        /// </summary>
        void ISelectionItemProvider.RemoveFromSelection()
        {
            Select(false);
        }

        void ISelectionItemProvider.Select()
        {
            Select();
        }

        bool ISelectionItemProvider.IsSelected
        {
            get
            {
                return _owner.IsSelected;
            }
        }

        IRawElementProviderSimple ISelectionItemProvider.SelectionContainer
        {
            get
            {
                FrameworkElementAutomationPeer peer = FrameworkElementAutomationPeer.FromElement(TabControlParent);
                return peer == null ? null : ProviderFromPeer(peer);
            }
        }

        private void Select(bool value = true)
        {
            _owner.IsSelected = value;
        }
    #endregion

    #region IScrollItemProvider members

        void IScrollItemProvider.ScrollIntoView()
        {
           TabControlParent.ScrollIntoView(_owner);
        }
    #endregion

        /// <summary>
        /// The selection container and the scroll target come from the container's visual Parent,
        /// which is expected to expose ScrollIntoView.
        /// </summary>
        private dynamic TabControlParent
        {
            get
            {
                return _owner.Parent;
            }
        }
    }
}
