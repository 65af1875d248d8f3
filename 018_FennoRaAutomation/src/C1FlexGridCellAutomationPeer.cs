using System;
using System.Collections.Generic;
#if WPF
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
#else
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
#endif

namespace FennoRa.Automation
{
    /// <summary>
    /// Exposes a <see cref="C1FlexGridCell"/> type to UI automation.
    /// </summary>
    public class C1FlexGridCellAutomationPeer : C1FlexGridPartAutomationPeer, IInvokeProvider, IValueProvider, ISelectionItemProvider, IScrollItemProvider, ITableItemProvider, IGridItemProvider
    {
        private readonly int _row;
        private readonly int _col;
        private readonly int _rowSpan;
        private readonly int _colSpan;
        private readonly AutomationPeer _rowPeer;
        private readonly FrameworkElement _cellControl;
        private dynamic _cellRange;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1FlexGridCellAutomationPeer"/> class.
        /// </summary>
        /// <param name="grid">The <see cref="C1FlexGridAutomationPeer"/> that owns the peer.</param>
        /// <param name="panel">The <see cref="C1FlexGridPanelAutomationPeer"/> that owns the peer.</param>
        /// <param name="row">The row index of the cell.</param>
        /// <param name="col">The column index of the cell.</param>
        /// <param name="rowPeer">The automation peer of the panel that owns the cell.</param>
        /// <param name="cellControl">The underlying <see cref="FrameworkElement"/>.</param>
        public C1FlexGridCellAutomationPeer(dynamic grid, dynamic panel, int row, int col, AutomationPeer rowPeer, FrameworkElement cellControl)
            : base((object)grid, (object)panel)
        {
            _row = row;
            _col = col;
            _rowPeer = rowPeer;
            _cellControl = cellControl;
            _rowSpan = (int)cellControl.GetValue(System.Windows.Controls.Grid.RowSpanProperty);
            _colSpan = (int)cellControl.GetValue(System.Windows.Controls.Grid.ColumnSpanProperty);
        }

        /// <summary>
        /// Gets the bounding rectangle of the cell.
        /// </summary>
        /// <returns>The bounding rectangle.</returns>
        protected override Rect GetBoundingRectangleCore()
        {
            var peer = new FrameworkElementAutomationPeer(_cellControl);
            return peer.GetBoundingRectangle();
        }

        /// <summary>
        /// Returns the children of the <see cref="C1FlexGridCellAutomationPeer"/>.
        /// </summary>
        /// <returns></returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            var children = new List<AutomationPeer>();

            try
            {
                var bounds = GetBoundingRectangleCore();
                children.AddRange(PanelPeer.GetNativeChildren(bounds));
            }
            catch (InvalidOperationException)
            {
            }

            return children;
        }

        /// <summary>
        /// Gets the name of the control.
        /// </summary>
        /// <returns>The name of the control.</returns>
        protected override string GetNameCore()
        {
            return string.Format("{0},{1}", _row, _col);
        }

        /// <summary>
        /// Gets a control pattern.
        /// </summary>
        /// <param name="patternInterface">The pattern interface.</param>
        /// <returns>The control pattern or null.</returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // Cells can only be invoked (edited) when the grid is editable.
            if (patternInterface == PatternInterface.Invoke && !Grid.IsReadOnly && PanelPeer.IsCells)
            {
                return this;
            }

            // These aren't dependent on whether the grid is, or the row, is editable.
            switch (patternInterface)
            {
                case PatternInterface.ScrollItem:
                case PatternInterface.GridItem:
                case PatternInterface.TableItem:
                    return this;
            }
            if (patternInterface == PatternInterface.Value && !Grid.IsReadOnly)
            {
                return this;
            }
            if (patternInterface == PatternInterface.SelectionItem && PanelPeer.IsCells)
            {
                return this;
            }
            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Gets the control type, which is a DataItem.
        /// </summary>
        /// <returns>The DataItem control type.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.DataItem;
        }

        /// <summary>
        /// This method returns a <c>string</c> that represents the control type.
        /// </summary>
        /// <returns>A string that contains "Cell".</returns>
        protected override string GetClassNameCore()
        {
            return "C1FlexGridCell";
        }

        /// <summary>
        /// Gets the localized name of the <see cref="C1FlexGridCellAutomationPeer"/>.
        /// </summary>
        /// <returns>The localized name of the control.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "C1FlexGridCell";
        }

        /// <summary>
        /// Gets the cell range built for the underlying cell control.
        /// </summary>
        private dynamic CellRange
        {
            get
            {
                if (_cellRange == null)
                {
                    _cellRange = Activator.CreateInstance(Grid.HitTest(default(System.Windows.Point)).CellRange.GetType(), new object[] { _cellControl });
                }
                return _cellRange;
            }
        }
        #region IInvokeProvider
        void IInvokeProvider.Invoke()
        {
            // This is the same as clicking of the cell.
            if (!Grid.IsReadOnly)
            {
                Grid.StartEditing(true, _row, _col);
            }
        }
        #endregion
        #region IValueProvider
        void IValueProvider.SetValue(string value)
        {
            if (!Grid.IsReadOnly)
            {
                Grid[_row, _col] = value;
            }
        }

        string IValueProvider.Value
        {
            get
            {
                var value = Grid[_row, _col];
                return Convert.ToString(value);
            }
        }

        bool IValueProvider.IsReadOnly
        {
            get
            {
                return Grid.IsReadOnly;
            }
        }
        #endregion

        #region IScrollItemProvider
        void IScrollItemProvider.ScrollIntoView()
        {
            Grid.ScrollIntoView(_row, _col);
        }
        #endregion
        #region ISelectionItemProvider
        void ISelectionItemProvider.AddToSelection()
        {
            var mode = (string)Grid.SelectionMode.ToString();
            switch (mode)
            {
                case "CellRange":
                    int top = Math.Min(CellRange.TopRow, Grid.Selection.TopRow);
                    int bottom = Math.Max(CellRange.BottomRow, Grid.Selection.BottomRow);
                    int left = Math.Min(CellRange.LeftColumn, Grid.Selection.LeftColumn);
                    int right = Math.Max(CellRange.RightColumn, Grid.Selection.RightColumn);
                    Grid.Select(top, left, bottom, right, true);
                    break;
                case "RowRange":
                case "Row":
                    Grid.Rows[_row].Selected = true;
                    break;
                default:
                    Grid.Select(_row, _col);
                    break;
            }
        }

        void ISelectionItemProvider.RemoveFromSelection()
        {
            var mode = (string)Grid.SelectionMode.ToString();
            switch (mode)
            {
                case "RowRange":
                case "Row":
                    Grid.Rows[_row].Selected = false;
                    break;
                case "CellRange":
                default:
                    Grid.Select(0, 0, -1, -1, false);
                    break;
            }
        }

        void ISelectionItemProvider.Select()
        {
            Grid.Select(_row, _col);
        }

        bool ISelectionItemProvider.IsSelected
        {
            get
            {
                return Grid.GetSelectedState(CellRange).ToString() != "None";
            }
        }

        IRawElementProviderSimple ISelectionItemProvider.SelectionContainer
        {
            get
            {
                return ProviderFromPeer(PanelPeer);
            }
        }
        #endregion

        #region IGridItemProvider
        int IGridItemProvider.Column
        {
            get
            {
                return _col;
            }
        }

        int IGridItemProvider.ColumnSpan
        {
            get
            {
                return _colSpan;
            }
        }

        IRawElementProviderSimple IGridItemProvider.ContainingGrid
        {
            get
            {
                return ProviderFromPeer(GridPeer);
            }
        }

        int IGridItemProvider.Row
        {
            get
            {
                return _row;
            }
        }

        int IGridItemProvider.RowSpan
        {
            get
            {
                return _rowSpan;
            }
        }
        #endregion

        #region ITableItemProvider

        IRawElementProviderSimple[] ITableItemProvider.GetColumnHeaderItems()
        {
            var headerPeer = GridPeer.GetColumnHeader(_col);
            if (headerPeer != null)
            {
                var headers = new List<IRawElementProviderSimple>(1);
                headers.Add(ProviderFromPeer(headerPeer));
                return headers.ToArray();
            }
            return null;
        }

        IRawElementProviderSimple[] ITableItemProvider.GetRowHeaderItems()
        {
            var headers = new List<IRawElementProviderSimple>();
            return headers.ToArray();
        }
        #endregion
    }
}
