using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FennoRa.Automation
{
    /// <summary>
    /// Automation peer for a data grid. The owner is held as dynamic, so members such as Selection,
    /// Viewport and VerticalScrollStep are resolved at run time, and a missing member fails then
    /// rather than at compile time.
    /// </summary>
    public class C1DataGridAutomationPeer : FrameworkElementAutomationPeer, ISelectionProvider, ITableProvider, IGridProvider, IScrollProvider
    {
        #region Fields

        /// <summary>
        ///     Gets or sets a value indicating whether [children is dirty].
        /// </summary>
        /// <value><c>true</c> if [children is dirty]; otherwise, <c>false</c>.</value>
        private bool _childrenIsDirty = true;

        /// <summary>
        ///     The cells peer
        /// </summary>
        private DataGridRowsPanelAutomationPeer _cellsPeer;

        /// <summary>
        ///     The column headers peer
        /// </summary>
        private DataGridColumnsHeaderPanelAutomationPeer _columnHeadersPeer;

        /// <summary>
        ///     The horizonal scroll bar
        /// </summary>
        private ScrollBar _horizonalScrollBar;

        /// <summary>
        ///     The owner
        /// </summary>
        private dynamic _owner;

        /// <summary>
        ///     The row headers peer
        /// </summary>
        private DataGridRowsHeaderPanelAutomationPeer _rowHeadersPeer;

        /// <summary>
        ///     The vertical scroll bar
        /// </summary>
        private ScrollBar _verticalScrollBar;

        #endregion Fields

        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="C1DataGridAutomationPeer" /> class.
        /// </summary>
        /// <param name="owner">
        ///     The owner.
        /// </param>
        public C1DataGridAutomationPeer(FrameworkElement owner)
            : base(owner)
        {
            // The owner is stored as dynamic so that grid-specific members can be reached without
            // a typed reference.
            _owner = owner;
        }

        #endregion Constructor

        #region ISelectionProvider

        /// <summary>
        ///     Gets a value indicating whether selecting multiple time.
        /// </summary>
        /// <value>
        ///     <c>true</c> if selecting multiple time; otherwise, <c>false</c>.
        /// </value>
        public bool CanSelectMultiple
        {
            get
            {
                // The mode is compared by its enum name as text, so renaming a SelectionMode
                // member changes the result without a compile error. None and any unknown name
                // count as multiple.
                return!IsSingleMode(_owner.SelectionMode.ToString());
            }
        }

        /// <summary>
        ///     Gets the selected elements in the C1DataGrid.
        /// </summary>
        /// <returns>
        ///     The array of provider interfaces for the invoked elements.
        /// </returns>
        public IRawElementProviderSimple[] GetSelection()
        {
            // GetSelection fills the cached panel peers on first use. Without this, the null
            // checks below would return an empty selection until something else asked for the
            // children.
            EnsureChildren();

            List<IRawElementProviderSimple> selection = new List<IRawElementProviderSimple>();
            var gridSelection = _owner.Selection;

            // Only one branch runs. Row modes report row peers, column modes report column header
            // peers, and every other mode, including None, reports individual cells. A selected
            // item whose peer cannot be found is silently left out.
            if (IsRowSelection(gridSelection.Mode.ToString()) && null != _cellsPeer)
            {
                foreach (var row in gridSelection.SelectedRows)
                {
                    AutomationPeer peer = _cellsPeer.GetRowPeer(row.Index);

                    if (peer != null)
                    {
                        selection.Add(ProviderFromPeer(peer));
                    }
                }
            }
            else if (IsColumnSelection(gridSelection.Mode.ToString()) && null != _columnHeadersPeer)
            {
                foreach (var column in gridSelection.SelectedColumns)
                {
                    AutomationPeer peer = _columnHeadersPeer.GetColumnHeaderPeer(column.Index);

                    if (peer != null)
                    {
                        selection.Add(ProviderFromPeer(peer));
                    }
                }
            }
            else if (null != _cellsPeer)
            {
                foreach (var cellInfo in gridSelection.SelectedCells)
                {
                    // The cell peer is looked up by the column's display index rather than its
                    // position in Columns. A reordered column still maps to the cell the user
                    // sees.
                    AutomationPeer peer = _cellsPeer.GetCellPeer(cellInfo.Row.Index, cellInfo.Column.DisplayIndex);
                    if (peer != null)
                    {
                        selection.Add(ProviderFromPeer(peer));
                    }
                }
            }
            return selection.ToArray();
        }

        /// <summary>
        ///     Determines whether the specified selection mode is single mode.
        /// </summary>
        /// <param name="selectionMode">The selection mode.</param>
        /// <returns>
        ///     <c>true</c> if [is single mode] [the specified selection mode]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSingleMode(string selectionMode)
        {
            // Only modes named Single... count as single. None, the Multi... modes and any name
            // not listed return false.
            switch (selectionMode)
            {
                case "None":
                {
                    return false;
                }
                case "SingleCell":
                {
                    return true;
                }
                case "SingleRow":
                {
                    return true;
                }
                case "SingleColumn":
                {
                    return true;
                }
                case "SingleRange":
                {
                    return true;
                }
                case "MultiRow":
                {
                    return false;
                }
                case "MultiColumn":
                {
                    return false;
                }
                case "MultiRange":
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        ///     Determines whether the specified selection mode is row selection.
        /// </summary>
        /// <param name="selectionMode">The selection mode.</param>
        /// <returns>
        ///     <c>true</c> if [is row selection] [the specified selection mode]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsRowSelection(string selectionMode)
        {
            // This switch lists the modes that are not row based, so any name not listed,
            // including one added later, counts as row selection.
            switch (selectionMode)
            {
                case "None":
                {
                    return false;
                }
                case "SingleCell":
                {
                    return false;
                }
                case "SingleColumn":
                {
                    return false;
                }
                case "SingleRange":
                {
                    return false;
                }
                case "MultiColumn":
                {
                    return false;
                }
                case "MultiRange":
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        ///     Determines whether the specified selection mode is column selection.
        /// </summary>
        /// <param name="selectionMode">The selection mode.</param>
        /// <returns>
        ///     <c>true</c> if [is column selection] [the specified selection mode]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsColumnSelection(string selectionMode)
        {
            // Like IsRowSelection, this lists only the exclusions, so an unlisted name counts as
            // column selection. GetSelection tests rows first, so a name that passes both is
            // treated as rows.
            switch (selectionMode)
            {
                case "None":
                {
                    return false;
                }
                case "SingleCell":
                {
                    return false;
                }
                case "SingleRange":
                {
                    return false;
                }
                case "SingleRow":
                {
                    return false;
                }
                case "MultiRow":
                {
                    return false;
                }
                case "MultiRange":
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        ///     Gets a value indicating whether this <see cref="C1DataGridAutomationPeer" /> is required.
        /// </summary>
        /// <value><c>true</c> if required; otherwise, <c>false</c>.</value>
        /// <remarks>
        ///     Always false current because we haven't implemented a way to specify required selection.
        /// </remarks>
        public bool IsSelectionRequired
        {
            get
            {
                // Selection is never reported as required.
                return false;
            }
        }

        #endregion

        #region ITableProvider Members

        /// <summary>
        ///     Gets a collection containing all the column headers in the current C1DataGrid.
        /// </summary>
        /// <returns>
        ///     A collection containing the column headers.
        /// </returns>
        public IRawElementProviderSimple[] GetColumnHeaders()
        {
            List<IRawElementProviderSimple> list = new List<IRawElementProviderSimple>();

            // The header peer exists only after GetChildrenCore has run. Until then this returns
            // an empty array.
            if (_columnHeadersPeer != null)
            {
                // One entry is tried per column index. Missing header peers are skipped, so the
                // array can be shorter than ColumnCount.
                for (int i = 0; i < _owner.Columns.Count; i++)
                {
                    AutomationPeer peer = _columnHeadersPeer.GetColumnHeaderPeer(i);

                    if (null != peer)
                    {
                        list.Add(ProviderFromPeer(peer));
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        ///     Gets a collection containing all the row headers in the current C1DataGrid.
        /// </summary>
        /// <returns>
        ///     A collection containing the row headers.
        /// </returns>
        public IRawElementProviderSimple[] GetRowHeaders()
        {
            List<IRawElementProviderSimple> list = new List<IRawElementProviderSimple>();

            if (_rowHeadersPeer != null)
            {
                // One entry is tried per row, and rows without a header peer are skipped.
                for (int i = 0; i < _owner.Rows.Count; i++)
                {
                    AutomationPeer peer = _rowHeadersPeer.GetRowHeaderPeer(i);

                    if (null != peer)
                    {
                        list.Add(ProviderFromPeer(peer));
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        ///     Gets a C1DataGrid primary direction of traversal.
        /// </summary>
        /// <returns>
        ///     A RowOrColumnMajor enumeration value that specifies the C1DataGrid primary
        ///     direction of traversal (that is, whether its data is presented primarily in
        ///     row-major or column-major layout).
        /// </returns>
        public RowOrColumnMajor RowOrColumnMajor
        {
            get
            {
                // Items are always reported as traversed row by row.
                return RowOrColumnMajor.RowMajor;
            }
        }

        #endregion

        #region IGridProvider Members

        /// <summary>
        ///     Gets the column count.
        /// </summary>
        /// <value>The column count.</value>
        public int ColumnCount
        {
            get
            {
                return _owner.Columns.Count;
            }
        }

        /// <summary>
        ///     Gets the row count.
        /// </summary>
        /// <value>The row count.</value>
        public int RowCount
        {
            get
            {
                return _owner.Rows.Count;
            }
        }

        /// <summary>
        ///     Gets the item.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        /// <returns>IRawElementProviderSimple.</returns>
        public IRawElementProviderSimple GetItem(int row, int column)
        {
            IRawElementProviderSimple provider = null;

            // A cell outside the realized range, or a call made before the children are built,
            // yields null.
            if (null != _cellsPeer)
            {
                AutomationPeer peer = _cellsPeer.GetCellPeer(row, column);

                if (null != peer)
                {
                    provider = ProviderFromPeer(peer);
                }
            }
            return provider;
        }

        #endregion IGridProvider Members

        #region IScrollProvider

        /// <summary>
        ///     Gets the vertical scroll percent.
        /// </summary>
        /// <value>The vertical scroll percent.</value>
        public double VerticalScrollPercent
        {
            get
            {
                EnsureChildren();
                // When Maximum equals Minimum there is nothing to scroll, and this guard keeps the
                // division below from dividing by zero. The result is a percentage from 0 to
                // 100. For example, Value 50 with a range of 0 to 200 gives 25.
                if (null != _verticalScrollBar && _verticalScrollBar.Maximum > _verticalScrollBar.Minimum)
                {
                    return 100 * (_verticalScrollBar.Value - _verticalScrollBar.Minimum) / (_verticalScrollBar.Maximum - _verticalScrollBar.Minimum);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        ///     Gets the size of the vertical view.
        /// </summary>
        /// <value>The size of the vertical view.</value>
        public double VerticalViewSize
        {
            get
            {
                EnsureChildren();
                if (null != _verticalScrollBar && _verticalScrollBar.Maximum > _verticalScrollBar.Minimum)
                {
                    // This is the viewport as a percentage of the content, the scroll range plus the
                    // viewport. For example, ViewportSize 100 over a range of 0 to 400 gives 20.
                    return 100 * _verticalScrollBar.ViewportSize / (_verticalScrollBar.Maximum - _verticalScrollBar.Minimum + _verticalScrollBar.ViewportSize);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        ///     Gets a value indicating whether [vertically scrollable].
        /// </summary>
        /// <value><c>true</c> if [vertically scrollable]; otherwise, <c>false</c>.</value>
        public bool VerticallyScrollable
        {
            get
            {
                EnsureChildren();
                // Scrollable means the scroll bar was found and is visible. The range is not
                // checked here.
                if (null != _verticalScrollBar && _verticalScrollBar.Visibility == Visibility.Visible)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        ///     Gets the horizontal scroll percent.
        /// </summary>
        /// <value>The horizontal scroll percent.</value>
        public double HorizontalScrollPercent
        {
            get
            {
                EnsureChildren();
                if (null != _horizonalScrollBar && _horizonalScrollBar.Maximum > _horizonalScrollBar.Minimum)
                {
                    // This is the same percentage as VerticalScrollPercent, taken from the
                    // horizontal bar.
                    return 100 * (_horizonalScrollBar.Value - _horizonalScrollBar.Minimum) / (_horizonalScrollBar.Maximum - _horizonalScrollBar.Minimum);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        ///     Gets the size of the horizontal view.
        /// </summary>
        /// <value>The size of the horizontal view.</value>
        public double HorizontalViewSize
        {
            get
            {
                EnsureChildren();
                if (null != _horizonalScrollBar && _horizonalScrollBar.Maximum > _horizonalScrollBar.Minimum)
                {
                    // This is the same ratio as VerticalViewSize, taken from the horizontal bar.
                    return 100 * _horizonalScrollBar.ViewportSize / (_horizonalScrollBar.Maximum - _horizonalScrollBar.Minimum + _horizonalScrollBar.ViewportSize);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        ///     Gets a value indicating whether [horizontally scrollable].
        /// </summary>
        /// <value><c>true</c> if [horizontally scrollable]; otherwise, <c>false</c>.</value>
        public bool HorizontallyScrollable
        {
            get
            {
                EnsureChildren();
                if (null != _horizonalScrollBar && _horizonalScrollBar.Visibility == Visibility.Visible)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        ///     Scrolls the specified horizontal amount.
        /// </summary>
        /// <param name="horizontalAmount">The horizontal amount.</param>
        /// <param name="verticalAmount">The vertical amount.</param>
        public void Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount)
        {
            // Scrolling a disabled element must raise ElementNotEnabledException instead of
            // silently doing nothing.
            if (!IsEnabled())
            {
                throw new ElementNotEnabledException();
            }

            // Both offsets start from the current viewport position, so an axis whose amount is
            // NoAmount, or whose scroll bar was not found, is passed back unchanged by the two
            // calls at the end.
            var offset = _owner.Viewport.HorizontalOffset;
            var viewport = _owner.Viewport;
            if (_horizonalScrollBar != null)
            {
                // A small horizontal step is always 100 units. A large step is one viewport width,
                // so with a width of 400 and an offset of 250, LargeDecrement gives -150. The
                // value is not clamped here; any range limit is left to ScrollToHorizontalOffset.
                double deviation = 100;
                var step = viewport.Size.Width;
                switch (horizontalAmount)
                {
                    case ScrollAmount.SmallDecrement:
                        offset -= deviation;
                        break;

                    case ScrollAmount.LargeDecrement:
                        offset -= step;
                        break;

                    case ScrollAmount.SmallIncrement:
                        offset += deviation;
                        break;

                    case ScrollAmount.LargeIncrement:
                        offset += step;
                        break;
                }
            }

            var offsetVertical = _owner.Viewport.VerticalOffset;
            var viewportVertical = _owner.Viewport;
            if (_verticalScrollBar != null)
            {
                // A small vertical step uses the grid's VerticalScrollStep only when it is an
                // absolute length; otherwise it falls back to 24. For example, with an absolute
                // step of 30 and an offset of 120, SmallIncrement gives 150.
                var deviation = _owner.VerticalScrollStep.IsAbsolute ? _owner.VerticalScrollStep.Value : 24d;

                var step = viewportVertical.Size.Height;
                switch (verticalAmount)
                {
                    case ScrollAmount.SmallDecrement:
                        offsetVertical -= deviation;
                        break;

                    case ScrollAmount.LargeDecrement:
                        offsetVertical -= step;
                        break;

                    case ScrollAmount.SmallIncrement:
                        offsetVertical += deviation;
                        break;

                    case ScrollAmount.LargeIncrement:
                        offsetVertical += step;
                        break;
                }
            }

            // Both axes are applied on every call, horizontal first, even when only one amount
            // asks for movement.
            _owner.Viewport.ScrollToHorizontalOffset(offset);
            _owner.Viewport.ScrollToVerticalOffset(offsetVertical);
        }

        /// <summary>
        ///     Sets the percent.
        /// </summary>
        /// <param name="horizontalPercent">The horizontal percent.</param>
        /// <param name="verticalPercent">The vertical percent.</param>
        public void SetScrollPercent(double horizontalPercent, double verticalPercent)
        {
            // A disabled grid rejects the call before any offset is touched.
            if (!IsEnabled())
            {
                throw new ElementNotEnabledException();
            }

            // Each axis is set only when its scroll bar has been found by GetChildrenCore and its
            // percentage is not NoScroll; otherwise that percentage is ignored.
            if (_horizonalScrollBar != null && horizontalPercent != ScrollPatternIdentifiers.NoScroll)
            {
                double scroll = _horizonalScrollBar.Minimum + horizontalPercent / 100 * (_horizonalScrollBar.Maximum - _horizonalScrollBar.Minimum);
                _owner.Viewport.ScrollToHorizontalOffset(scroll);
            }

            if (_verticalScrollBar != null && verticalPercent != ScrollPatternIdentifiers.NoScroll)
            {
                double scroll = _verticalScrollBar.Minimum + verticalPercent / 100 * (_verticalScrollBar.Maximum - _verticalScrollBar.Minimum);
                _owner.Viewport.ScrollToVerticalOffset(scroll);
            }
        }

        #endregion

        #region Automation methods

        /// <summary>
        ///     Provides a control pattern-specific peer for the automation peer.
        /// </summary>
        /// <param name="patternInterface">The pattern interface.</param>
        /// <returns>An object that implements the pattern interface.</returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // This peer itself serves the selection, table, grid and scroll patterns. Every other
            // pattern returns null.
            if (patternInterface == PatternInterface.Selection)
                return this;

            if (patternInterface == PatternInterface.Table)
                return this;

            if (patternInterface == PatternInterface.Grid)
                return this;

            if (patternInterface == PatternInterface.Scroll)
                return this;

            return null;
        }

        /// <summary>
        ///     Gets the name of the class.
        /// </summary>
        /// <returns>A string that contains "C1DataGrid".</returns>
        protected override string GetClassNameCore()
        {
            return "C1DataGrid";
        }

        /// <summary>
        ///     Gets the AutomationControlType.
        /// </summary>
        /// <returns>AutomationControlType.DataGrid enumeration value.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.DataGrid;
        }

        /// <summary>
        ///     Gets the children.
        /// </summary>
        /// <returns>Returns the list of automation peers.</returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            List<AutomationPeer> baseChildren = base.GetChildrenCore();

            var children = new List<AutomationPeer>();

            // Each child is sorted by its peer type. The scroll bars are only remembered for the
            // scroll properties, while the three panel peers are both kept and cached for the
            // table, grid and selection lookups.
            foreach (AutomationPeer peer in baseChildren)
            {
                if (peer is ScrollBarAutomationPeer)
                {
                    var childPeer = (ScrollBarAutomationPeer)peer;

                    // The orientation decides which field receives the bar. If several bars share
                    // an orientation, the last one wins.
                    if (childPeer.GetOrientation() == AutomationOrientation.Horizontal)
                    {
                        _horizonalScrollBar = (ScrollBar)childPeer.Owner;
                    }
                    else if (childPeer.GetOrientation() == AutomationOrientation.Vertical)
                    {
                        _verticalScrollBar = (ScrollBar)childPeer.Owner;
                    }
                }
                else if (peer is DataGridRowsPanelAutomationPeer)
                {
                    DataGridRowsPanelAutomationPeer childPeer = (DataGridRowsPanelAutomationPeer)peer;

                    children.Add(peer);

                    _cellsPeer = childPeer;
                }
                else if (peer is DataGridRowsHeaderPanelAutomationPeer)
                {
                    DataGridRowsHeaderPanelAutomationPeer childPeer = (DataGridRowsHeaderPanelAutomationPeer)peer;

                    children.Add(peer);

                    _rowHeadersPeer = childPeer;
                }
                else if (peer is DataGridColumnsHeaderPanelAutomationPeer)
                {
                    DataGridColumnsHeaderPanelAutomationPeer childPeer = (DataGridColumnsHeaderPanelAutomationPeer)peer;

                    children.Add(peer);

                    _columnHeadersPeer = childPeer;
                }
            }
            // Once this is cleared, EnsureChildren no longer rebuilds the cache. The fields keep
            // whatever peers this pass found.
            _childrenIsDirty = false;

            // The automation tree receives the base children unchanged; the filtered list only
            // drives the caching above.
            return baseChildren;
        }

        /// <summary>
        /// This runs GetChildren, and through it GetChildrenCore, only while the cache is marked
        /// dirty.
        /// </summary>
        private void EnsureChildren()
        {
            if (_childrenIsDirty)
            {
                GetChildren();
            }
        }

        #endregion
    }
}
