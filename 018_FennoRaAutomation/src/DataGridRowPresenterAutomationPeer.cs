using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;

namespace FennoRa.Automation
{
    /// <summary>
    /// Exposes <see cref="DataGridRowPresenter"/> types to UI Automation.
    /// </summary>
    public class DataGridRowPresenterAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Declared dynamic so Row, Row.Index, DataGrid and Viewport are bound at run time; a
        /// member that is missing there throws only when it is reached.
        /// </summary>
        private dynamic _owner;
        System.Collections.Generic.IList<AutomationPeer> _children;
        /// <summary>
        /// Starts true so the first GetCellPeer call builds the child list before indexing it.
        /// </summary>
        bool _childrenIsDirty = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:DataGridRowPresenterAutomationPeer"/>
        /// class.
        /// </summary>
        /// <param name="owner">The <see cref="T:DataGridRowPresenter"/> that is associated
        /// with this <see cref="T:DataGridRowPresenterAutomationPeer" />.</param>
        public DataGridRowPresenterAutomationPeer(FrameworkElement owner) : base(owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Gets the name of the control.
        /// </summary>
        /// <returns>The name of the control.</returns>
        protected override string GetClassNameCore()
        {
            return "DataGridRowPresenter";
        }

        /// <summary>
        /// Gets the control type for the control.
        /// </summary>
        /// <returns>The control type.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.DataItem;
        }

        /// <summary>
        /// Gets the name for the control.
        /// </summary>
        /// <returns>The name for the control.</returns>
        protected override string GetNameCore()
        {
            string name = base.GetNameCore();
            if (String.IsNullOrEmpty(name))
            {
                // The base implementation didn't produce anything, so
                // check the base implementation of GetLabeledByCore.
                AutomationPeer labeledBy = GetLabeledByCore();
                if (labeledBy != null)
                {
                    name = labeledBy.GetName();
                }

                // Falls back to the row index only when neither the base name nor the labeling
                // peer gave a non-empty name; with no Row the name stays empty or null.
                if (String.IsNullOrEmpty(name) && _owner.Row != null)
                {
                    name = String.Format("Row {0}", _owner.Row.Index);
                }
            }

            return name;
        }

        /// <summary>
        /// Gets all of the child automation peers.
        /// </summary>
        protected override System.Collections.Generic.List<AutomationPeer> GetChildrenCore()
        {
            System.Collections.Generic.List<AutomationPeer> list = base.GetChildrenCore();
            _children = list;
            _childrenIsDirty = false;

            return list;
        }

        public DataGridCellPresenterAutomationPeer GetCellPeer(int index)
        {
            EnsureChildren();
            var dataGrid = _owner.DataGrid;
            var firstVisibleColumnIndex = dataGrid.Viewport.FirstVisibleColumn;
            // Children are indexed from the first visible column, so with FirstVisibleColumn 2 and
            // index 1 this reads child 3. An index past the end returns null, but a sum below zero
            // is not checked.
            if (firstVisibleColumnIndex + index < this._children.Count)
            {
                // The cast throws if the child at that position is not a
                // DataGridCellPresenterAutomationPeer.
                return (DataGridCellPresenterAutomationPeer)_children[firstVisibleColumnIndex + index];
            }
            else
            {
                return null;
            }
        }

        private void EnsureChildren()
        {
            if (_childrenIsDirty)
            {
                // The public GetChildren calls back into GetChildrenCore, which fills _children
                // and clears _childrenIsDirty; the cache is refreshed only while the flag is set.
                base.GetChildren();
            }
        }
    }
}
