/*
 * Gives a tree control a UI Automation peer that reports itself as a tree and serves the Selection
 * pattern itself, allowing several selected nodes or none at all.
 */
namespace FennoRa.Automation
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Automation.Provider;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public class C1TreeViewAutomationPeer : FrameworkElementAutomationPeer, ISelectionProvider
    {
        /// <summary>
        /// Held as dynamic so that SelectedItems is resolved at run time on the actual control.
        /// </summary>
        private dynamic _owner;
        public C1TreeViewAutomationPeer(FrameworkElement owner) :base(owner)
        {
            this._owner = owner;
        }
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Tree;
        }
        protected override string GetClassNameCore()
        {
            return this._owner.GetType().Name;
        }
        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.Selection)
            {
                return this;
            }
            return base.GetPattern(patternInterface);
        }

        bool ISelectionProvider.CanSelectMultiple
        {
            get{ return true;}
        }
        bool ISelectionProvider.IsSelectionRequired
        {
            get { return false; }
        }
        IRawElementProviderSimple[] ISelectionProvider.GetSelection()
        {
            List<IRawElementProviderSimple> selection = new List<IRawElementProviderSimple>();
            // The foreach casts each entry of the owner's SelectedItems to FrameworkElement.
            // Entries whose element has no automation peer are skipped, so the result can be
            // shorter than the selection, and an empty selection gives an empty array rather than
            // null.
            foreach (FrameworkElement element in this._owner.SelectedItems)
            {
                AutomationPeer peer = FrameworkElementAutomationPeer.FromElement(element);
                if (peer != null)
                {
                     IRawElementProviderSimple itemSimple = base.ProviderFromPeer(peer);
                    selection.Add(itemSimple);
                }
            }
            return selection.ToArray();
        }
    };
}
