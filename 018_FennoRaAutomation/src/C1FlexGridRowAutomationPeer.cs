/*
 * Exposes one row of a C1FlexGrid panel to UI Automation, reaching the grid, its rows and its hit
 * testing through dynamic calls. The peer keeps its row index and row object, builds one cell peer
 * per column found among the panel's visual children, and caches them so that later queries reuse
 * the same peers. Scroll item is offered for every row, selection only on the cells panel, and
 * expand/collapse only for group rows. The bounding rectangle and scrolling both locate things by
 * hit testing at points given relative to the grid's own rectangle.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Media;

namespace FennoRa.Automation
{
    /// <summary>
    /// Represents <see cref="C1FlexGrid"/> row automation object.
    /// </summary>
    public class C1FlexGridRowAutomationPeer : C1FlexGridPartAutomationPeer, IExpandCollapseProvider, IScrollItemProvider, ISelectionItemProvider
    {
        private readonly int _row;
        private readonly dynamic _rowObj;
        /// <summary>
        /// Cell peers keyed by column index; entries are added but never removed, so each column
        /// keeps the same peer across calls.
        /// </summary>
        private Dictionary<int, AutomationPeer> _cellPeers = new Dictionary<int, AutomationPeer>();

        /// <summary>
        /// Initializes a new instance of the <see cref="C1FlexGridRowAutomationPeer"/> class.
        /// </summary>
        /// <param name="grid">Owner's grid.</param>
        /// <param name="panel">Grid cells panel</param>
        /// <param name="row">Row index.</param>
        public C1FlexGridRowAutomationPeer(dynamic grid, dynamic panel, int row)
            : base((object)grid, (object)panel)
        {
            _row = row;
            // The row object is read once here, while the selection members look the row up again
            // in Grid.Rows by _row on every call.
            _rowObj = grid.Rows[row];
        }

        private bool IsGroupRow
        {
            get
            {
                object x = _rowObj;
                // Only the runtime type's simple name is compared, so a type derived from GroupRow
                // under another name does not count as a group row.
                return x.GetType().Name.Equals("GroupRow");
            }
        }


        internal C1FlexGridCellAutomationPeer GetCellPeer(int column)
        {
            EnsureCellPeers();
            // Returns null when no visual child of the panel sits in this row at that column.
            return _cellPeers.ContainsKey(column) ? (C1FlexGridCellAutomationPeer)_cellPeers[column] : null;
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            EnsureCellPeers();
            var result = new List<AutomationPeer>();
            result.AddRange(_cellPeers.Values);
            return result;
        }

        /// <summary>
        /// Patterns not handled here fall through to the base peer.
        /// </summary>
        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.ScrollItem)
            {
                return this;
            }
            else if (patternInterface == PatternInterface.SelectionItem && PanelPeer.IsCells)
            {
                return this;
            }
            else if (patternInterface == PatternInterface.ExpandCollapse && this.IsGroupRow)
            {
                return this;
            }

            return base.GetPattern(patternInterface);
        }

        protected override string GetNameCore()
        {
            return string.Format("Row {0}", _row);
        }

        protected override string GetLocalizedControlTypeCore()
        {
            return "C1FlexGridRow";
        }

        protected override Rect GetBoundingRectangleCore()
        {
            var result = PanelPeer.GetBoundingRectangle();
            var gridRect = GridPeer.GetBoundingRectangle();

            // On the cells panel the height starts at zero and the code probes downward from the
            // panel's top-left corner in grid coordinates. Each probe that misses this row moves
            // down by the height of the row it hit. For example, if a probe hits this row with
            // Rect.Y 40 and Height 20, the result becomes the panel Y plus 40, with height 20. If
            // no probe matches before reaching the grid height, the panel rectangle comes back
            // with zero height.
            if (PanelPeer.IsCells)
            {
                result.Height = 0;

                var clickPosition = new Point(result.X - gridRect.X, result.Y - gridRect.Y);
                do
                {
                    dynamic hitTestResult = Grid.HitTest(clickPosition);
                    if (hitTestResult.Panel == Panel && hitTestResult.Row == _row)
                    {
                        result.Y = result.Y + (double)hitTestResult.Rect.Y;
                        result.Height = (double)hitTestResult.Rect.Height;
                        break;
                    }

                    if (hitTestResult.Rect == Rect.Empty)
                    {
                        // default(Rect) is the zero rectangle at the origin, not Rect.Empty.
                        return default(Rect);
                    }

                    clickPosition.Y += hitTestResult.Rect.Height;
                }
                while (clickPosition.Y < gridRect.Height);
            }
            return result;
        }

        protected override string GetClassNameCore()
        {
            return "C1FlexGridRow";
        }

        protected override AutomationOrientation GetOrientationCore()
        {
            return AutomationOrientation.Horizontal;
        }

        void IExpandCollapseProvider.Expand()
        {
            _rowObj.IsCollapsed = false;
        }

        void IExpandCollapseProvider.Collapse()
        {
            _rowObj.IsCollapsed = true;
        }
        
        ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState
        {
            get
            {
                // A row without children reports LeafNode whatever its IsCollapsed value is.
                if (!_rowObj.HasChildren)
                {
                    return ExpandCollapseState.LeafNode;
                }
                else if (_rowObj.IsCollapsed)
                {
                    return ExpandCollapseState.Collapsed;
                }

                return ExpandCollapseState.Expanded;
            }
        }

        void IScrollItemProvider.ScrollIntoView()
        {
            var rect = PanelPeer.GetBoundingRectangle();
            var gridRect = GridPeer.GetBoundingRectangle();
            var clickPosition = new Point(rect.X - gridRect.X, rect.Y - gridRect.Y);
            // Uses the column found at the panel's top-left corner, so the grid scrolls to this
            // row and to that corner's column.
            var column = (int)Grid.HitTest(clickPosition).Column;
            Grid.ScrollIntoView(_row, column);
        }
        
        void ISelectionItemProvider.AddToSelection()
        {
            Grid.Rows[_row].Selected = true;
        }

        void ISelectionItemProvider.RemoveFromSelection()
        {
            Grid.Rows[_row].Selected = false;
        }

        /// <summary>
        /// Sets this row's Selected flag the same way AddToSelection does; the other rows'
        /// selection is not changed here.
        /// </summary>
        void ISelectionItemProvider.Select()
        {
            Grid.Rows[_row].Selected = true;
        }

        bool ISelectionItemProvider.IsSelected
        {
            get
            {
                return Grid.Rows[_row].Selected;
            }
        }

        IRawElementProviderSimple ISelectionItemProvider.SelectionContainer
        {
            get
            {
                // The container is the peer of the panel that holds this row.
                return ProviderFromPeer(PanelPeer);
            }
        }

        private void EnsureCellPeers()
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(Panel); i++)
            {
                FrameworkElement cellElement = (FrameworkElement)VisualTreeHelper.GetChild(Panel, i);
                // The row and column come from the attached Grid.Row and Grid.Column values of
                // each child; any child that is not a FrameworkElement makes the cast throw.
                var row = (int)cellElement.GetValue(System.Windows.Controls.Grid.RowProperty);
                var column = (int)cellElement.GetValue(System.Windows.Controls.Grid.ColumnProperty);
                // Existing peers are kept, so a column's first cell element stays bound to its
                // peer.
                if (row == _row && !_cellPeers.ContainsKey(column))
                {
                    _cellPeers[column] = new C1FlexGridCellAutomationPeer(Grid, Panel, _row, column, this, cellElement);
                }
            }
        }
    }
}
