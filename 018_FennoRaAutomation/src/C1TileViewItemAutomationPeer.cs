/*
 * Exposes a tile item to UI Automation as a pane named by its header, with selection,
 * expand/collapse and scroll-item support. All three patterns act on one shared value, the parent
 * tile view's maximized item. Selecting, expanding or scrolling into view makes this item the
 * maximized one, while removing from selection or collapsing clears it. Selected and expanded both
 * mean this item is the one currently maximized.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Automation;

namespace FennoRa.Automation
{
    public class C1TileViewItemAutomationPeer : FrameworkElementAutomationPeer, ISelectionItemProvider, IExpandCollapseProvider, IScrollItemProvider
    {
        /// <summary>
        /// Held as dynamic, so Header and TileView are resolved at run time; an owner lacking them
        /// fails only when a member that uses them is called.
        /// </summary>
        dynamic _owner;

        public C1TileViewItemAutomationPeer(FrameworkElement owner)
            : base(owner)
        {
            _owner = owner;
        }

        protected override string GetNameCore()
        {
            return Convert.ToString(_owner.Header);
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Pane;
        }

        protected override string GetClassNameCore()
        {
            return _owner.GetType().Name;
        }

        /// <summary>
        /// Returning this for each supported pattern sends clients to the explicit interface
        /// members below; every other pattern goes to the base peer.
        /// </summary>
        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.SelectionItem)
                return this;
            if (patternInterface == PatternInterface.ExpandCollapse)
                return this;
            if (patternInterface == PatternInterface.ScrollItem)
                return this;
            return base.GetPattern(patternInterface);
        }

        void IScrollItemProvider.ScrollIntoView()
        {
            _owner.TileView.MaximizedItem = _owner;
        }

        void ISelectionItemProvider.AddToSelection()
        {
            _owner.TileView.MaximizedItem = _owner;
        }

        void ISelectionItemProvider.RemoveFromSelection()
        {
            // Clears the maximized item whichever tile currently holds it.
            _owner.TileView.MaximizedItem = null;
        }

        void ISelectionItemProvider.Select()
        {
            _owner.TileView.MaximizedItem = _owner;
        }

        bool ISelectionItemProvider.IsSelected
        {
            get { return (_owner.TileView.MaximizedItem == _owner); }
        }

        IRawElementProviderSimple ISelectionItemProvider.SelectionContainer
        {
            get
            {
                AutomationPeer peer = FrameworkElementAutomationPeer.FromElement(_owner.TileView);
                // Yields null when the tile view has no automation peer.
                return peer == null ? null : base.ProviderFromPeer(peer);
            }
        }

        void IExpandCollapseProvider.Collapse()
        {
            // Only expand and collapse check the enabled state; the selection and scroll members
            // do not.
            if (!IsEnabled()) throw new ElementNotEnabledException();

            _owner.TileView.MaximizedItem = null;
        }

        void IExpandCollapseProvider.Expand()
        {
            if (!IsEnabled()) throw new ElementNotEnabledException();
            _owner.TileView.MaximizedItem = _owner;
        }

        ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState
        {
            get
            {
                // No maximized item, or a different one, reports Collapsed; only the Collapsed and
                // Expanded states are ever reported.
                if (_owner.TileView.MaximizedItem != _owner)
                    return ExpandCollapseState.Collapsed;
                
                return ExpandCollapseState.Expanded;
            }
        }
    }
}
