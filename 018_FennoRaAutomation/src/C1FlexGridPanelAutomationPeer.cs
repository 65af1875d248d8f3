/*
 * Exposes one panel of a grid to UI Automation as a pane whose children are row peers; the panel
 * is the cell area, column header or column footer, depending on the owner's CellType.
 * GetChildrenCore first caches the element's native child peers, then creates any missing row
 * peers for the frozen rows and the visible range and returns them in that order. Row peers live
 * in a dictionary keyed by row index and are created lazily, also by GetCellPeer.
 * GetNativeChildren filters the native peers that the last GetChildrenCore call cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace FennoRa.Automation
{
    public class C1FlexGridPanelAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Held as dynamic so Grid and CellType are bound at run time; if the owner lacks them, the
        /// access throws a RuntimeBinderException.
        /// </summary>
        private dynamic _owner;

        private dynamic Grid
        {
            get { return _owner.Grid; }
        }

        private Panel OwnerPanel
        {
            get { return ((Panel)Owner); }
        }

        internal bool IsCells
        {
            get { return _owner.CellType.ToString() == "Cell"; }
        }

        internal bool IsColumnHeader
        {
            get { return _owner.CellType.ToString() == "ColumnHeader"; }
        }

        internal bool IsColumnFooter
        {
            get { return _owner.CellType.ToString() == "ColumnFooter"; }
        }

        internal bool IsVisible
        {
            get
            {
                var rect = GetBoundingRectangle();
                // A collapsed or scrolled-away panel yields an empty or zero-sized rectangle,
                // which counts as not visible.
                return (!rect.IsEmpty && rect.Height > 0 && rect.Width > 0);
            }
        }

        /// <summary>
        /// Row peers are reused across child queries, so the same row keeps the same peer object.
        /// </summary>
        private Dictionary<int, C1FlexGridRowAutomationPeer> _rowPeers = new Dictionary<int, C1FlexGridRowAutomationPeer>();
        /// <summary>
        /// Stays empty until GetChildrenCore has run.
        /// </summary>
        private List<AutomationPeer> _nativeChildPeers = new List<AutomationPeer>();

        public C1FlexGridPanelAutomationPeer(FrameworkElement owner)
            : base(owner)
        {
            _owner = owner;
        }

        internal List<AutomationPeer> GetNativeChildren(Rect rect)
        {
            var list = new List<AutomationPeer>();
            Rect cellRect;
            Point centerPoint;
            foreach (var peer in _nativeChildPeers)
            {
                cellRect = peer.GetBoundingRectangle();
                // A cell at X 10, Y 20, 40 wide and 10 high has its center at (30, 25); a cell
                // straddling the edge of rect counts only if that point is inside.
                centerPoint = new Point(cellRect.X + cellRect.Width / 2.0, cellRect.Y + cellRect.Height / 2.0);
                if (rect.Contains(centerPoint))
                {
                    list.Add(peer);
                }
            }

            return list;
        }

        internal C1FlexGridCellAutomationPeer GetCellPeer(int row, int column)
        {
            // Builds the peer for this row even when it is outside the visible range, plus the
            // frozen rows on a cells panel.
            EnsureRowPeers(row, row);
            if (_rowPeers.ContainsKey(row))
            {
                return _rowPeers[row].GetCellPeer(column);
            }

            return null;
        }

        protected override string GetClassNameCore()
        {
            // For example, a header panel yields "C1FlexGridPanelColumnHeader".
            return "C1FlexGridPanel" + Convert.ToString(_owner.CellType);
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Pane;
        }

        protected override string GetNameCore()
        {
            string name = Convert.ToString(_owner.CellType);
            
            // Only "Cell" is renamed; other cell types pass through unchanged.
            if (name == "Cell")
            {
                name = "Cells";
            }
            
            return name;
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            // Cleared first so peers from an earlier call do not linger.
            _nativeChildPeers.Clear();
            var children = base.GetChildrenCore();
            if (children != null)
            {
                _nativeChildPeers.AddRange(children);
            }

            var viewRange = Grid.ViewRange; 
            // Header and footer panels expose just row 0.
            int vtop = IsCells ? viewRange.TopRow : 0;
            int vbottom = IsCells ? viewRange.BottomRow : 0;

            EnsureRowPeers(vtop, vbottom);

            var retList = new List<AutomationPeer>();

            if (IsCells)
            {
                // With 2 frozen rows and a view range of 5 to 8, the result is rows 0, 1, 5, 6, 7,
                // 8.
                for (var j = 0; j < Grid.Rows.Frozen; j++)
                {
                    retList.Add(_rowPeers[j]);
                }
            }
            
            for (var i = vtop; i <= vbottom; i++)
            {
                retList.Add(_rowPeers[i]);
            }

            return retList;
        }

        private void EnsureRowPeers(int top, int bottom)
        {
            if (IsCells)
            {
                for (var i = 0; i < Grid.Rows.Frozen; i++)
                {
                    // build peer
                    if (!_rowPeers.ContainsKey(i))
                    {
                        _rowPeers[i] = new C1FlexGridRowAutomationPeer(Grid, _owner, i);
                    }
                }
            }
            
            // The bounds are inclusive, and if top exceeds bottom no peer is built.
            for (var i = top; i <= bottom; i++)
            {
                // build peer
                if (!_rowPeers.ContainsKey(i))
                {
                    _rowPeers[i] = new C1FlexGridRowAutomationPeer(Grid, _owner, i);
                }
            }
        }

        private void ParseHint(string hint, out int row, out int col)
        {
            row = -1;
            col = -1;

            // Null, empty or malformed hints leave both outputs at -1.
            if (string.IsNullOrEmpty(hint)) return;

            var splittedString = hint.Split(',');
            if (splittedString.Length != 2 && splittedString.Length != 4) return;

            // Only the first two parts are read; a part that fails to parse sets its output to 0,
            // so "3,x" gives row 3 and column 0.
            int.TryParse(splittedString[0], out row);
            int.TryParse(splittedString[1], out col);
        }
    }
}
