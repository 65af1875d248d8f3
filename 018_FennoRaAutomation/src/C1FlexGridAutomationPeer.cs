using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Automation.Provider;
using System.Windows.Automation;
using System.Windows.Controls.Primitives;

namespace FennoRa.Automation
{
	/// <summary>
	/// Automation peer for the C1FlexGrid control.
	/// </summary>
	public class C1FlexGridAutomationPeer : FrameworkElementAutomationPeer,
		ISelectionProvider,
		ITableProvider,
		IGridProvider,
		IScrollProvider
	{
		private dynamic _owner;

		private ScrollBar _horizonalScrollBar;
		private ScrollBar _verticalScrollBar;

		private C1FlexGridPanelAutomationPeer _cellsPeer = null;
		private C1FlexGridPanelAutomationPeer _columnHeadersPeer = null;
		private bool _childrenIsDirty = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1FlexGridAutomationPeer" /> class.
		/// </summary>
		/// <param name="owner">The grid that is associated with this peer.</param>
		public C1FlexGridAutomationPeer(FrameworkElement owner)
			: base(owner)
		{ 
			// The owner is held as dynamic so that grid members are bound at run time; these reads
			// raise a RuntimeBinderException here, at construction, if the owner lacks Rows,
			// Columns or Selection.
			_owner = owner;
			var rowCount = _owner.Rows.Count;
			var columnCount = _owner.Columns.Count;
			var layout = _owner.Selection;
		}

		/// <summary>
		/// When overridden in a derived class, gets the control pattern that is associated
		/// with the specified <see cref="PatternInterface" />.
		/// </summary>
		/// <param name="patternInterface">
		/// A value from the <see cref="PatternInterface" /> enumeration.
		/// </param>
		/// <returns>
		/// An object that supports the control pattern if <paramref name="patternInterface" />
		/// is valid; otherwise, null.
		/// </returns>
		public override object GetPattern(PatternInterface patternInterface)
		{
			// This peer implements all four patterns itself, so each supported pattern returns the
			// same object.
			if (patternInterface == PatternInterface.Scroll)
			{
				return this;
			}
			if (patternInterface == PatternInterface.Table)
			{
				return this;
			}
			if (patternInterface == PatternInterface.Grid)
			{
				return this;
			}
			if (patternInterface == PatternInterface.Selection)
			{
				return this;
			}
			return null;
		}

		/// <summary>
		/// Gets the name of the class associated with the UI element for this controlpeer.
		/// This string is typically the runtime type of the hosted UI element.
		/// </summary>
		/// <returns>
		/// The class name.
		/// </returns>
		protected override string GetClassNameCore()
		{
			return "C1FlexGrid";
		}

		/// <summary>
		/// When overridden in a derived class, returns thecontrol type for the peer.
		/// </summary>
		/// <returns>
		/// <see cref="AutomationControlType.DataGrid" />.
		/// </returns>
		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.DataGrid;
		}

		#region Children

		/// <summary>
		/// Collects the cell and header panel peers and the scroll bars.
		/// </summary>
		protected override List<AutomationPeer> GetChildrenCore()
		{
			var baseChildren = base.GetChildrenCore();
			var children = new List<AutomationPeer>();
			foreach (var p in baseChildren)
			{
				if (p is ScrollBarAutomationPeer)
				{
					var sp = (ScrollBarAutomationPeer)p;
					if (sp.GetOrientation() == AutomationOrientation.Horizontal)
					{
						_horizonalScrollBar = (ScrollBar)sp.Owner;
					}
					else if (sp.GetOrientation() == AutomationOrientation.Vertical)
					{
						_verticalScrollBar = (ScrollBar)sp.Owner;
					}
				}
				else if (p is C1FlexGridPanelAutomationPeer)
				{
					var prp = (C1FlexGridPanelAutomationPeer)p;
					// Only visible cell, column header and column footer panels are exposed, and
					// only these set the cached cell and header peers.
					if (prp.IsVisible)
					{
						if (prp.IsCells || prp.IsColumnHeader || prp.IsColumnFooter)
						{
							children.Add(p);

							if (prp.IsCells)
							{
								_cellsPeer = prp;
							}
							if (prp.IsColumnHeader)
							{
								_columnHeadersPeer = prp;
							}
						}
					}
				}
			}

			// After the first pass EnsureChildren stops re-collecting, so the cached scroll bars
			// and panel peers are reused from then on.
			_childrenIsDirty = false;

			return children;
		}

		/// <summary>
		/// Column headers are read from row 0 of the header panel. This returns null until
		/// GetChildrenCore has found a visible header panel.
		/// </summary>
		internal AutomationPeer GetColumnHeader(int column)
		{
			AutomationPeer peer = null;

			if (_columnHeadersPeer != null)
			{
				peer = _columnHeadersPeer.GetCellPeer(0, column);
			}

			return peer;
		}

		#endregion

		#region Selection Pattern

		/// <summary>
		/// Gets a value that specifies whether at least one item within the container is selected.
		/// </summary>
		public bool IsSelectionRequired
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value that specifies whether multiple selection is allowed.
		/// </summary>
        public bool CanSelectMultiple
        {
            get
            {
                // The selection mode is compared by its enum name, because the dynamic owner gives
                // no compile-time enum type.
                return ((string)_owner.SelectionMode.ToString()) != "Cell";
            }
        }

		/// <summary>
		/// Retrieves a UI Automation provider for each child element that is
		/// selected in the C1FlexGrid.
		/// </summary>
		/// <returns>
		/// An array of  objects that allow UI Automation clients to
		/// access child elements of this element.
		/// </returns>
		public IRawElementProviderSimple[] GetSelection()
		{
			var peers = new List<IRawElementProviderSimple>();

            // The cell peer is set only by GetChildrenCore, so before the children are collected
            // the selection is always empty.
            if (_cellsPeer != null)
            {
                var selection = _owner.Selection;

                var start_row = (int)selection.TopRow;

                // The bounds are inclusive. TopRow 2 to BottomRow 3 with LeftColumn 0 to
                // RightColumn 1 gives four cells.
                for (var i = start_row; i <= selection.BottomRow; i++)
                {
                    var start_column = (int)selection.LeftColumn;

                    for (var j = start_column; j <= selection.RightColumn; j++)
                        if ((i >= 0) && (j >= 0))
                        {
                            AutomationPeer peer = _cellsPeer.GetCellPeer(i, j);

                            if (peer != null)
                            {
                                peers.Add(ProviderFromPeer(peer));
                            }
                        }
                }
            }

            return peers.ToArray();
        }
		#endregion

		#region Table Pattern

		IRawElementProviderSimple[] ITableProvider.GetColumnHeaders()
        {
            List<IRawElementProviderSimple> peers = new List<IRawElementProviderSimple>();

            if (this._columnHeadersPeer != null)
            {
                // A header peer that is null, for example one not yet realized, is left out, so
                // the array can be shorter than the column count.
                for (int i = 0; i < _owner.Columns.Count; i++)
                {
                    AutomationPeer peer = _columnHeadersPeer.GetCellPeer(0, i);
                    if (peer != null)
                    {
                        peers.Add(ProviderFromPeer(peer));
                    }
                }
            }

            return peers.ToArray();
        }

		IRawElementProviderSimple[] ITableProvider.GetRowHeaders()
		{
			//IRowHeaderProviders are not supported
            List<IRawElementProviderSimple> peers = new List<IRawElementProviderSimple>();

            return peers.ToArray();
		}

		RowOrColumnMajor ITableProvider.RowOrColumnMajor
        {
            get
            {
                // GetSelection and the tables here both walk row by row, matching RowMajor.
                return RowOrColumnMajor.RowMajor;
            }
        }

		#endregion

		#region Grid Pattern

        int IGridProvider.RowCount
		{
			get
			{
                return _owner.Rows.Count;
			}
		}

        int IGridProvider.ColumnCount
		{
			get
			{
                return _owner.Columns.Count;
			}
		}

		IRawElementProviderSimple IGridProvider.GetItem(int row, int column)
        {
            IRawElementProviderSimple provider = null;

            if (_cellsPeer != null)
            {
                AutomationPeer peer = _cellsPeer.GetCellPeer(row, column);

                if (peer != null)
                {
                    provider = ProviderFromPeer(peer);
                }
            }

            return provider;
        }
		#endregion

		#region Scroll Pattern

		/// <summary>
		/// Gets a value that indicates whether the C1FlexGrid supports horizontal scrolling.
		/// </summary>
		public bool HorizontallyScrollable
		{
			get
			{
                // The scroll bar fields are filled only by GetChildrenCore, so they must be
                // collected before they are read.
                EnsureChildren();

                if (_horizonalScrollBar != null)
                {
					if (_horizonalScrollBar.Visibility == Visibility.Visible)
					{
						return true;
					}
                }

                return false;
			}
		}

		/// <summary>
		/// Gets a value that specifies the horizontal scroll position.
		/// </summary>
        public double HorizontalScrollPercent
		{
			get
			{
                EnsureChildren();

                if (_horizonalScrollBar != null)
                {
					// This is a percentage. With Minimum 0, Maximum 400 and Value
					// 100 it gives 25.
					var range = _horizonalScrollBar.Maximum - _horizonalScrollBar.Minimum;
					return range > 0 ? (_horizonalScrollBar.Value - _horizonalScrollBar.Minimum) * 100 / range : ScrollPatternIdentifiers.NoScroll;
                }

				return 0;
			}
		}

		/// <summary>
		/// Gets a value that specifies the horizontal view size. 
		/// </summary>
        public double HorizontalViewSize
		{
			get
			{
				EnsureChildren();

				if (_horizonalScrollBar != null)
                {
					// With ViewportSize 100 on a range of 0 to 400 this gives 20.
					var extent = _horizonalScrollBar.Maximum - _horizonalScrollBar.Minimum + _horizonalScrollBar.ViewportSize;
					return extent > 0 ? _horizonalScrollBar.ViewportSize * 100 / extent : 100;
				}

				return 0;
			}
		}

		/// <summary>
		/// Gets a value that indicates whether the C1FlexGrid supports vertical scrolling.
		/// </summary>
        public bool VerticallyScrollable
		{
			get
			{
                EnsureChildren();

                if (_verticalScrollBar != null)
                {
					if (_verticalScrollBar.Visibility == Visibility.Visible)
					{
						return true;
					}
                }

                return false;
			}
		}

		/// <summary>
		/// Gets a value that specifies the vertical scroll position.
		/// </summary>
        public double VerticalScrollPercent
		{
			get
			{
                EnsureChildren();

                if (_verticalScrollBar != null)
				{
					var range = _verticalScrollBar.Maximum - _verticalScrollBar.Minimum;
					return range > 0 ? (_verticalScrollBar.Value - _verticalScrollBar.Minimum) * 100 / range : ScrollPatternIdentifiers.NoScroll;
                }

				return 0;
			}
		}

		/// <summary>
		/// Gets a value that specifies the vertical view size.
		/// </summary>
        public double VerticalViewSize
		{
			get
			{
				EnsureChildren();

                if (_verticalScrollBar != null)
                {
					var extent = _verticalScrollBar.Maximum - _verticalScrollBar.Minimum + _verticalScrollBar.ViewportSize;
					return extent > 0 ? _verticalScrollBar.ViewportSize * 100 / extent : 100;
                }

				return 0;
			}
		}

		/// <summary>
		/// Scrolls the content area of a control horizontally and vertically.
		/// </summary>
		/// <param name="horizontalAmount">An enumeration value. Specifies an System. Windows. Automation. ScrollAmount value describing the horizontal scroll increment.</param>
		/// <param name="verticalAmount">An enumeration value. Specifies an System. Windows. Automation. ScrollAmount value describing the vertical scroll increment.</param>
		public void Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount)
		{
			// UI Automation expects ElementNotEnabledException when a disabled element is asked to
			// scroll.
			if (!this.IsEnabled())
			{
				throw new ElementNotEnabledException();
			}

            // ScrollPosition holds non-positive offsets: the further the content is scrolled, the
            // more negative they are. So a decrement adds and moves toward 0, and an increment
            // subtracts.
            var position = (Point)_owner.ScrollPosition;

            // An axis whose scroll bar was never found keeps its current offset. Other
            // ScrollAmount values, such as NoAmount, also leave it unchanged.
            if (_horizonalScrollBar != null)
			{
				switch (horizontalAmount)
				{
					case ScrollAmount.LargeDecrement:
                        position.X += _horizonalScrollBar.LargeChange;
						break;
					case ScrollAmount.SmallDecrement:
                        position.X += _horizonalScrollBar.SmallChange;
						break;
					case ScrollAmount.LargeIncrement:
                        position.X -= _horizonalScrollBar.LargeChange;
						break;
					case ScrollAmount.SmallIncrement:
                        position.X -= _horizonalScrollBar.SmallChange;
						break;
				}
			}

            if (_verticalScrollBar != null)
            {
				switch (verticalAmount)
				{
					case ScrollAmount.LargeDecrement:
                        position.Y += _verticalScrollBar.LargeChange;
						break;
					case ScrollAmount.SmallDecrement:
                        position.Y += _verticalScrollBar.SmallChange;
						break;
					case ScrollAmount.LargeIncrement:
                        position.Y -= _verticalScrollBar.LargeChange;
						break;
					case ScrollAmount.SmallIncrement:
                        position.Y -= _verticalScrollBar.SmallChange;
						break;
				}
			}

            // The position is written back only when it changed, which avoids a needless update
            // when both amounts have no effect.
            if (!((Point)_owner.ScrollPosition).Equals(position))
            {
                _owner.ScrollPosition = position;
            }
		}

		/// <summary>
		/// Sets the horizontal and vertical scroll position as a percentage of the total content area
		/// within the C1FlexGrid.
		/// </summary>
		/// <param name="horizontalPercent">The horizontal scroll percentage.</param>
		/// <param name="verticalPercent">The vertical scroll percentage.</param>
		public void SetScrollPercent(double horizontalPercent, double verticalPercent)
		{
			if (!this.IsEnabled())
			{
				throw new ElementNotEnabledException();
			}

            // An axis with no scroll bar is set to offset 0 rather than kept, unlike in Scroll.
            Point point = new Point();
            var current = (Point)_owner.ScrollPosition;

            if (_horizonalScrollBar != null)
                point.X = horizontalPercent == ScrollPatternIdentifiers.NoScroll ? current.X : -horizontalPercent / 100 * _horizonalScrollBar.Maximum;

            if (_verticalScrollBar != null)
                point.Y = verticalPercent == ScrollPatternIdentifiers.NoScroll ? current.Y : -verticalPercent / 100 * _verticalScrollBar.Maximum;

            _owner.ScrollPosition = point;
		}
		#endregion

		/// <summary>
		/// base.GetChildren runs GetChildrenCore, which fills the scroll bar and panel fields as a
		/// side effect.
		/// </summary>
		private void EnsureChildren()
		{
			if(_childrenIsDirty)
			{
				base.GetChildren();
			}
		}
	}
}
