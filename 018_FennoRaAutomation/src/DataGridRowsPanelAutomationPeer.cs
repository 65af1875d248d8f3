using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using FennoRa.DataGrid;
using System.Windows;

namespace FennoRa.Automation
{
    /// <summary>
    /// Represents the <see cref="IRawElementProviderSimple"/> control for the DataGridRowsPanel. 
    /// </summary>
    public class DataGridRowsPanelAutomationPeer : FrameworkElementAutomationPeer
    {
        private object _owner;
        private IList<AutomationPeer> _children;
        private bool _childrenIsDirty = true; 

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridRowsPanelAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The associated <see cref="FrameworkElement"/>.</param>
        public DataGridRowsPanelAutomationPeer(FrameworkElement owner)
            : base(owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Returns the name for the class. Used in accessibility.
        /// </summary>
        /// <returns>The string "DataGridRowsPanel".</returns>
        protected override string GetClassNameCore()
        {
            return "DataGridRowsPanel";
        }

        /// <summary>
        /// Gets a value indicating whether the object that is associated with this <see cref="DataGridRowsPanelAutomationPeer"/> 
        /// is understood by the end user as interactive.
        /// </summary>
        /// <returns>The <see cref="AutomationControlType"/> control.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Pane;
        }

        /// <summary>
        /// Gets the system-defined name of the <see cref="AutomationPeer"/>.
        /// </summary>
        /// <returns>The name of the element.</returns>
        protected override string GetNameCore()
        {
            // Falls back first to the labeling element's name, then to a fixed text, so a screen
            // reader never gets an empty name.
            string s = base.GetNameCore();
            if (string.IsNullOrEmpty(s))
            {
                var name = GetLabeledByCore();
                if (name != null)
                {
                    s = name.GetName();
                }

                if (string.IsNullOrEmpty(s))
                {
                    s = "Rows panel";
                }
            }

            return s;
        }

        /// <summary>
        /// Gets the collection of child elements of the <see cref="DataGridRowsPanelAutomationPeer"/>.
        /// </summary>
        /// <returns>A list of child elements.</returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            // The base list is kept as the cache that GetRowPeer indexes, and the flag is cleared
            // so later lookups reuse it.
            var list =  base.GetChildrenCore();
            _children = list;
            _childrenIsDirty = false; 
            return list; 
        }

        /// <summary>
        /// Returns a <see cref="DataGridRowPresenterAutomationPeer"/> for a given index of the current <see cref="DataGridRowsPanel"/>.
        /// </summary>
        /// <param name="index">The index of the required row.</param>
        /// <returns>A <see cref="DataGridRowPresenterAutomationPeer"/> for the required row.</returns>
        public DataGridRowPresenterAutomationPeer GetRowPeer(int index)
        {
            EnsureChildren();

            // FirstVisibleRow is read at run time through dynamic, so a missing member or a
            // non-numeric value fails only when this line runs. The child list is indexed from the
            // first visible row, so a row index of 0 maps to that row: with FirstVisibleRow 5,
            // index 2 reads child 7.
            dynamic offset = ((dynamic)_owner).DataGrid.Viewport.FirstVisibleRow;
            // Only the upper bound is checked, so a sum at or past the child count returns null
            // instead of throwing.
            if (_children != null && offset + index < _children.Count)
            {
                // The element is converted to the row peer type at run time, so a child of another
                // peer type fails here.
                return _children[offset + index];
            }
            return null;
        }

        /// <summary>
        /// Returns a <see cref="DataGridCellPresenterAutomationPeer"/> for a given index of the current <see cref="DataGridRowsPanel"/>.
        /// </summary>
        /// <param name="rowIdex">The index of the required row.</param>
        /// <param name="columnIndex">The index of the required column.</param>
        /// <returns>A <see cref="DataGridCellPresenterAutomationPeer"/> for the required cell.</returns>
        public DataGridCellPresenterAutomationPeer GetCellPeer(int rowIdex, int columnIndex)
        {
            var rowPeer = GetRowPeer(rowIdex);
            if (rowPeer != null)
            {
                // A row that is not shown yields null here rather than a call on a missing peer.
                return rowPeer.GetCellPeer(columnIndex);
            }
            return null;
        }


        /// <summary>
        /// The cached list is filled only while the dirty flag is set, and GetChildren leads back
        /// to GetChildrenCore, which clears that flag.
        /// </summary>
        private void EnsureChildren()
        {
            if (_childrenIsDirty)
            {
                GetChildren(); 
            }
        }
    }
}
