/*
 * Gives a tab control a UI Automation peer that reports itself as a tab and serves the Selection
 * pattern itself, with one tab selectable at a time and a selection always required. Selection
 * queries read the owner's selected index and map it onto the tab item peers this class creates
 * for each item, so the order of those peers must match the control's item order.
 */
namespace FennoRa.Automation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Automation.Provider;
    using System.Windows;

    public class C1TabControlAutomationPeer : ItemsControlAutomationPeer, ISelectionProvider
    {

        /// <summary>
        /// Typed dynamic, so SelectedItem, SelectedIndex, IsEnabled and IsTabStop are bound at run
        /// time against the actual control type.
        /// </summary>
        private dynamic _owner;
        public C1TabControlAutomationPeer(ItemsControl owner) :base(owner)
        {
            this._owner = owner;
        }
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Tab;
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
        protected override bool IsKeyboardFocusableCore()
        {
            return this._owner.IsEnabled && this._owner.IsTabStop;
        }
        protected override Point GetClickablePointCore()
        {
            // NaN coordinates tell automation clients that the control itself has no point to
            // click.
            return new Point(double.NaN, double.NaN);
        }



        bool ISelectionProvider.CanSelectMultiple
        {
            get {return false ;}
        }

        bool ISelectionProvider.IsSelectionRequired
        {
            get{ return true;}
        }

        IRawElementProviderSimple[] ISelectionProvider.GetSelection()
        {
            // When nothing is selected the result is null rather than an empty array.
            if (this._owner.SelectedItem == null)
            {
                return null;
            }
            List<IRawElementProviderSimple> selection = new List<IRawElementProviderSimple>(1);
            AutomationPeer itemPeer = this.GetPeerForSelectedItem(this._owner.SelectedIndex);
            if (itemPeer != null)
            {
                IRawElementProviderSimple itemSimple = base.ProviderFromPeer(itemPeer);
                selection.Add(itemSimple);
            }
             return selection.ToArray();
        }

        private AutomationPeer GetPeerForSelectedItem(int index)
        {
            // Only tab item peers are counted, so other child peers do not shift the index. For
            // example, children [other, tab0, tab1] with index 1 give tab1. An index at or beyond
            // the tab peer count gives null, which leaves the selection empty.
            var children = this.GetChildrenCore();
            IList<AutomationPeer> items = new List<AutomationPeer>();
            foreach (var child in children)
            {
                if (child is  C1TabItemAutomationPeer)
                {
                    items.Add(child);
                }
            }
            if (index < items.Count)
            {
                return items[index];
            }
            return null;
        }

        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            return new C1TabItemAutomationPeer(item, this);
        }

    };

}
