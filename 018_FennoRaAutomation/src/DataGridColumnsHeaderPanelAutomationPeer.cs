/*
 * Exposes a column-header panel to UI Automation as a pane and keeps the child peers it reports.
 * GetChildrenCore stores each child list it builds. GetColumnHeaderPeer fills that store on first
 * use, then shifts the caller's index by the grid's first visible column to pick a header peer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;

namespace FennoRa.Automation
{
    public class DataGridColumnsHeaderPanelAutomationPeer : FrameworkElementAutomationPeer
    {
        private object _owner;
        private IList<AutomationPeer> _children;
        /// <summary>
        /// Starts true and is cleared by GetChildrenCore; while it is false, EnsureChildren leaves
        /// the stored list as it is.
        /// </summary>
        private bool _childrenIsDirty = true;

        public DataGridColumnsHeaderPanelAutomationPeer(FrameworkElement owner)
            : base(owner)
        {
            _owner = owner;
        }

        protected override string GetClassNameCore()
        {
            return "DataGridColumnsHeaderPanel";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Pane;
        }

        /// <summary>
        /// Tries three sources in turn: the base name, then the labeling peer's name, then fixed
        /// text, so the pane never reports an empty name.
        /// </summary>
        protected override string GetNameCore()
        {
            string text = base.GetNameCore();
            if (string.IsNullOrEmpty(text))
            {
                AutomationPeer peer = this.GetLabeledByCore();
                if (peer != null)
                    text = peer.GetName();

                if (string.IsNullOrEmpty(text))
                    text = "Column headers panel";
            }

            return text;
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            List<AutomationPeer> children = base.GetChildrenCore();
            _children = children;
            _childrenIsDirty = false;
            return children;
        }

        public AutomationPeer GetColumnHeaderPeer(int index)
        {
            EnsureChildren();
            if (_children == null)
                return null;

            // DataGrid, Viewport and FirstVisibleColumn are resolved at run time through dynamic,
            // so a missing member throws a binder exception here. For example, a first visible
            // column of 3 and an index of 2 select child 5, which is returned only if the list
            // holds more than 5 peers.
            dynamic dataGrid = ((dynamic)_owner).DataGrid;
            dynamic firstVisibleColumn = dataGrid.Viewport.FirstVisibleColumn;

            if (firstVisibleColumn + index < _children.Count)
                return _children[firstVisibleColumn + index];

            return null;
        }

        private void EnsureChildren()
        {
            // base.GetChildren leads to the GetChildrenCore override, which stores the list and
            // clears the flag.
            if (_childrenIsDirty)
                base.GetChildren();
        }
    }
}
