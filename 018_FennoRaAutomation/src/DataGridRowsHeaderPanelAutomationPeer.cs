/*
 * Does for the row-header panel what the column-header peer does for columns: it reports a pane,
 * names it with a fallback, and caches its child peers. GetRowHeaderPeer offsets the requested
 * index by the grid's first visible row before indexing that cache.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;

namespace FennoRa.Automation
{
    public class DataGridRowsHeaderPanelAutomationPeer : FrameworkElementAutomationPeer
    {
        private object _owner;
        private IList<AutomationPeer> _children;
        /// <summary>
        /// Cleared once GetChildrenCore has stored a list; GetRowHeaderPeer then reuses that list
        /// without rebuilding it.
        /// </summary>
        private bool _childrenIsDirty = true;

        public DataGridRowsHeaderPanelAutomationPeer(FrameworkElement owner)
            : base(owner)
        {
            _owner = owner;
        }

        protected override string GetClassNameCore()
        {
            return "DataGridRowsHeaderPanel";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Pane;
        }

        /// <summary>
        /// Uses the first non-empty name from the base, then the labeling peer, then fixed text.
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
                    text = "Row headers panel";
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

        public AutomationPeer GetRowHeaderPeer(int index)
        {
            EnsureChildren();
            if (_children == null)
                return null;

            // FirstVisibleRow is read through dynamic member lookup at run time. For example, a
            // first visible row of 4 and an index of 1 give child 5; if only 5 peers are stored,
            // the method returns null.
            dynamic dataGrid = ((dynamic)_owner).DataGrid;
            dynamic firstVisibleRow = dataGrid.Viewport.FirstVisibleRow;

            if (firstVisibleRow + index < _children.Count)
                return _children[firstVisibleRow + index];

            return null;
        }

        private void EnsureChildren()
        {
            // Going through base.GetChildren fills the cache by way of the GetChildrenCore
            // override.
            if (_childrenIsDirty)
                base.GetChildren();
        }
    }
}
