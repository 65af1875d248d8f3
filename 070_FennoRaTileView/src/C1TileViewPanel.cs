/*
 * Lays out the containers of a tile view as a virtualizing panel, in one of two modes: a uniform
 * grid of tiles when no tile is maximized, or one large maximized tile beside a strip of minimized
 * tiles docked to one side. MeasureOverride must run before ArrangeOverride because it sets the
 * dock, grid size, first visible rank and each strip tile's Offset that arrange reads back. It
 * also realizes only the visible ranks through Generate, mapping rank to item index through
 * Ranking, and recycles or removes the rest. Its own ScrollBar is always the first child.
 * Scrolling goes through SetOffset, which stores a requested rank and re-measures. A drag helper
 * lets the user drag a tile by its header and reorder it, either in the source list or only in
 * Ranking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Collections.Specialized;
using System.Windows.Media.Animation;
using System.Collections;
namespace FennoRa.TileView {
	/// <summary>
	/// Offset is the rank the scroll bar or SetOffset asked for, while _firstVisibleItemRank is
	/// what measure settled on after snapping and clamping. ViewportSize counts the tiles shown,
	/// not pixels.
	/// </summary>
	public sealed class C1TileViewPanel : VirtualizingPanel {
		int ComputedColumns, ComputedRows = 0;
		Dock CalculatedDock;
		int Offset = 0;
		int ViewportSize = 0;
		int _firstVisibleItemRank = 0;
		bool dragHeader = false;
		C1TileViewItem tileviewItem = null;
		C1TileView tileview = null;
		ScrollBar scrollBar = new ScrollBar();
		C1DragHelper _dragHelper = null;
		/// <summary>
		/// Walks up from the tile view to the topmost visual ancestor, measures the pointer against
		/// it and hit tests there. It then yields the first element hit followed by each of its
		/// visual ancestors, nearest first. The method is a lazy iterator, so callers that need the
		/// chain twice materialize it.
		/// </summary>
		IEnumerable<UIElement> UnderMouse(C1DragEventArgs e) {
			UIElement root = null;
			var tileView = this.GetItemsOwner();
			if (root == null) {
				DependencyObject v = tileView;
				for (DependencyObject target = tileView; target != null; target = VisualTreeHelper.GetParent(target)) v = target;
				root = v as UIElement;
			}
			var pos = e.GetPosition(root);
			var hit = tileView.HitTestProjectionWorkaround(pos)
				.FirstOrDefault();
			if (hit != null) {
				UIElement item = hit;
				while (item != null) {
					yield return item;
					item = VisualTreeHelper.GetParent(item) as UIElement;
				}
			}
		}
		/// <summary>
		/// Returns the list a drag may edit directly, or null so that a reorder only changes
		/// Ranking. With UpdateSourceCollection set and no ItemsSource, Items itself is used. An
		/// ItemsSource is used only if it is an IList that raises collection change notifications
		/// and is neither fixed size nor read only. Any other ItemsSource, including one that is
		/// not an IList, yields null.
		/// </summary>
		IList GetListForUpdate() {
			IList list = null;
			if (!tileview.UpdateSourceCollection)
				list = null;
			else if (tileview.ItemsSource == null)
				list = tileview.Items;
			else {
				list = tileview.ItemsSource as IList;
				if (list != null) {
					if (!(list is INotifyCollectionChanged))
						list = null;
					else if (list.IsFixedSize)
						list = null;
					else if (list.IsReadOnly)
						list = null;
				}
			}
			return list;
		}
		public C1TileViewPanel() {
			if (_dragHelper != null)
				_dragHelper.FinalizeDrag();
			// Mouse dragging with translation and inertia. Only drags that start on a tile header
			// reorder anything, and the three handlers share the tileview, tileviewItem and
			// dragHeader fields between them.
			_dragHelper = new C1DragHelper(this, C1DragHelperMode.TranslateXY | C1DragHelperMode.Inertia, 1);
			_dragHelper.DragStarted += (s, e) => {
				tileview = GetItemsOwner();
				if (tileview == null)
					return;
				// The ancestor chain is listed once because it is scanned twice: first for the
				// nearest enclosing tile, then for that tile's header.
				var underItems = UnderMouse(e).ToList();
				foreach (var item in underItems) {
					if (item is C1TileViewItem) {
						tileviewItem = item as C1TileViewItem;
						break;
					}
				}
				if (tileviewItem == null)
					return;
				foreach (var item in underItems) {
					if (tileviewItem._elementHeader == item) {
						dragHeader = true;
						break;
					}
				}
				if (!dragHeader)
					return;
				int oldIndex = tileview.IndexFromTileViewItem(tileviewItem);
				// GrabbedIndex marks the tile being dragged, so ArrangeOverride raises it above
				// the others with a z-index of 2.
				tileview.GrabbedIndex = oldIndex;
			};
			_dragHelper.DragCompleted += (s, e) => {
				if (!dragHeader)
					return;
				dragHeader = false;
				tileview.GrabbedIndex = -1;
			};
			_dragHelper.DragDelta += (s, e) => {
				if (!dragHeader)
					return;
				if (tileview == null)
					return;
				if (!tileview.CanUserReorder)
					return;
				if (tileviewItem.TileView == null)
					return;
				// The grabbed tile's index is looked up again on every delta because a previous
				// delta may already have moved it.
				int itemIndex = tileview.IndexFromTileViewItem(tileviewItem);
				if (itemIndex == tileview.MaximizedIndex)
					return;
				Point pt = e.GetPosition(null);
				var list = GetListForUpdate();
				bool found = false;
				// The hit test uses window coordinates, from GetPosition(null), and requires the
				// pointer to be over this panel before any swap is tried.
				foreach (UIElement ui in tileview.HitTestProjectionWorkaround(pt))
				{
					if (ui == tileview.Panel)
					{
						found = true;
						break;
					}
				}
				if (!found)
					return;
				var pos = e.GetPosition(tileview.Panel);
				// The drop target is the first other tile whose last arranged rectangle contains
				// the pointer. At most one move happens per delta, and neither the source nor the
				// target may be the maximized tile.
				foreach (UIElement ui in this.Children) {
					var item = ui as C1TileViewItem;
					if (item != null && item != tileviewItem) {
						if (item.LastFinalRect.HasValue) {
							if (item.LastFinalRect.Value.Contains(pos)) {
								var newIndex = tileview.IndexFromTileViewItem(item);
								if (newIndex != tileview.MaximizedIndex) {
									tileview.ShouldAnimate = true;
									if (list == null) {
										// Without an editable list only the display order changes;
										// re-measuring makes the panel lay the tiles out again in
										// the new rank order.
										tileview.Ranking.VirtualMove(itemIndex, newIndex);
										tileview.Panel.InvalidateMeasure();
									} else {
										// The item is fetched through Items before removal, then
										// reinserted at the target index. The grab then follows it
										// to newIndex, and its current rectangle is kept in
										// GrabbedLastRect.
										var movedItem = tileview.Items[itemIndex];
										list.RemoveAt(itemIndex);
										list.Insert(newIndex, movedItem);
										tileview.GrabbedIndex = newIndex;
										tileview.GrabbedLastRect = tileviewItem.LastFinalRect;
									}
									return;
								}
							}
						}
					}
				}
			};
			scrollBar.SmallChange = 1;
			// The large-step arrows move by a whole row in vertical orientation (Columns items) or
			// a whole column in horizontal orientation (ComputedRows items). They move by a single
			// item when a tile is maximized or Columns is not positive. Dragging the thumb and
			// small steps use NewValue directly as the requested rank.
			scrollBar.Scroll += (s, e) => {
				if (e.ScrollEventType == ScrollEventType.LargeDecrement) {
					var panel = this.GetItemsOwner();
					if (panel == null || panel.MaximizedItem != null || panel.Columns <= 0) {
						SetOffset(_firstVisibleItemRank - 1);
					} else {
						if (CalculatedDock.GetOrientation() == Orientation.Vertical)
							SetOffset(_firstVisibleItemRank - panel.Columns);
						else
							SetOffset(_firstVisibleItemRank - ComputedRows);
					}
				} else if (e.ScrollEventType == ScrollEventType.LargeIncrement) {
					var panel = this.GetItemsOwner();
					if (panel == null || panel.MaximizedItem != null || panel.Columns <= 0) {
						SetOffset(_firstVisibleItemRank + 1);
					} else {
						if (CalculatedDock.GetOrientation() == Orientation.Vertical)
							SetOffset(_firstVisibleItemRank + panel.Columns);
						else
							SetOffset(_firstVisibleItemRank + ComputedRows);
					}
				} else {
					SetOffset((int)e.NewValue);
				}
			};
		}
		/// <summary>
		/// Exposes the protected base removal to other code in the assembly.
		/// </summary>
		internal void RemoveInternalChildRange(int index, int range) {
			base.RemoveInternalChildRange(index, range);
		}
		/// <summary>
		/// Returns the container for an item index, creating it only if needed. StartAt allows
		/// starting at an already realized position, so an existing container comes back as is. It
		/// is added to Children only when new or absent and prepared only once. The container is
		/// guaranteed to be in Children on return.
		/// </summary>
		C1TileViewItem Generate(int index) {
			GeneratorPosition pos = this.ItemContainerGenerator.GeneratorPositionFromIndex(index);
			C1TileViewItem container;
			using (this.ItemContainerGenerator.StartAt(pos, GeneratorDirection.Forward, true)) {
				bool isNewlyRealized;
				container = (C1TileViewItem)(this.ItemContainerGenerator.GenerateNext(out isNewlyRealized));
				if (isNewlyRealized || !Children.Contains(container)) {
					this.AddInternalChild(container);
				}
				if (!container.isPrepared) {
					this.ItemContainerGenerator.PrepareItemContainer(container);
				}
			}
			return container;
		}
		protected override Size MeasureOverride(Size availableSize) {
			var panel = this.GetItemsOwner();
			// Registers this panel with the tile view, which DragDelta later uses for hit testing
			// and re-measuring.
			panel.Panel = this;
			CalculatedDock = panel.MinimizedItemsPosition;
			// Left and Right docks only make sense beside a maximized tile. In grid mode they
			// become Top and Bottom, which turns the layout horizontal.
			if (panel.MaximizedItem == null) {
				if (CalculatedDock == Dock.Left)
					CalculatedDock = Dock.Top;
				else if (CalculatedDock == Dock.Right)
					CalculatedDock = Dock.Bottom;
			}
			// Taken after the dock is remapped, so measure, arrange and scrolling agree on
			// orientation.
			var orientation = CalculatedDock.GetOrientation();
			// These bindings are rebuilt on every measure so that the scroll bar follows the tile
			// view's style and brushes.
			scrollBar.SetBinding(FrameworkElement.StyleProperty, new Binding().From(panel, x => x.ScrollBarStyle));
			scrollBar.SetBinding(Control.BackgroundProperty, new Binding().From(panel, x => x.Background));
			scrollBar.SetBinding(Control.ForegroundProperty, new Binding().From(panel, x => x.Foreground));
			scrollBar.SetBinding(Control.BorderBrushProperty, new Binding().From(panel, x => x.BorderBrush));
			scrollBar.SetBinding(ClearStyleExtensions.MouseOverBrushProperty, new Binding().From(panel, x => x.MouseOverBrush));
			scrollBar.SetBinding(ClearStyleExtensions.PressedBrushProperty, new Binding().From(panel, x => x.PressedBrush));
			// The scroll bar is added first into an empty panel, which is why ArrangeOverride
			// skips index 0 when placing tiles.
			if (this.Children.Count == 0)
				this.AddInternalChild(scrollBar);
			// The scroll bar runs across the layout orientation, for example vertical for a
			// vertical grid.
			scrollBar.Orientation = this.CalculatedDock.GetOrientation().Opposite();
			bool visScroll = false;
			if (panel.ScrollBarVisibility == ScrollBarVisibility.Visible)
				visScroll = true;
			if (panel.ScrollBarVisibility == ScrollBarVisibility.Auto)
				if (Offset > 0)
					visScroll = true;
			if (panel.Items.Count == 0) {
				if (panel.ScrollBarVisibility == ScrollBarVisibility.Auto)
					visScroll = false;
				_firstVisibleItemRank = 0;
			}
			else {
				ComputedColumns = panel.Columns;
				ComputedRows = panel.Rows;
				// With neither Rows nor Columns set, the grid is made close to square. For 10
				// items Sqrt gives 3, so 3x3. That holds only 9, so rows become 4; 4x3 holds 12,
				// so columns stay 3.
				if (ComputedRows <= 0 && ComputedColumns <= 0) {
					ComputedRows = (int)Math.Sqrt(panel.Items.Count);
					ComputedColumns = ComputedRows;
					if ((ComputedRows * ComputedColumns) < panel.Items.Count)
						ComputedRows++;
					if ((ComputedRows * ComputedColumns) < panel.Items.Count)
						ComputedColumns++;
				}
				else if (ComputedRows <= 0 && ComputedColumns > 0) {
					// Ceiling division: 10 items in 3 columns gives (10+2)/3 = 4 rows.
					ComputedRows = (panel.Items.Count + (ComputedColumns - 1)) / ComputedColumns;
				}
				else if (ComputedRows > 0 && ComputedColumns <= 0) {
					ComputedColumns = (panel.Items.Count + (ComputedRows - 1)) / ComputedRows;

				}
				_firstVisibleItemRank = Offset;
				// The requested rank is clamped to the last item, then rounded down to the start
				// of its row or column. With 3 columns, Offset 7 becomes 6.
				if (_firstVisibleItemRank >= panel.Items.Count)
					_firstVisibleItemRank = panel.Items.Count - 1;
				if (panel.MaximizedItem == null) {
					if (orientation == Orientation.Vertical)
						_firstVisibleItemRank = (_firstVisibleItemRank / ComputedColumns) * ComputedColumns;
					else
						_firstVisibleItemRank = (_firstVisibleItemRank / ComputedRows) * ComputedRows;
				}
			}
			Size childSize = new Size();
			Size maximized = new Size();
			double total = 0;
			int last = 0;
			if (panel.Items.Count == 0)
				ViewportSize = 0;
			else if (panel.MaximizedItem == null) {
				// In grid mode every cell of the grid is one viewport slot.
				this.ViewportSize = ComputedRows * ComputedColumns;
				int remaining = panel.Items.Count - _firstVisibleItemRank;
				if (orientation == Orientation.Vertical) {
					// When fewer items remain than fit, the view backs up by whole rows so the
					// grid stays full. With a 4x3 viewport of 12, 10 items and first rank 6,
					// remaining is 4 and k = (12-4)/3 = 2, so the first rank drops by 6 to 0.
					int k = (ViewportSize - remaining) / (ComputedColumns);
					if (k > 0) {
						this._firstVisibleItemRank -= (ComputedColumns * k);
					}
				}
				else {
					int k = (ViewportSize - remaining) / ComputedRows;
					if (k > 0)
						this._firstVisibleItemRank -= (ComputedRows * k);
				}
				if (_firstVisibleItemRank < 0)
					_firstVisibleItemRank = 0;
				// last is inclusive and clamped to the final item, so with 10 items it ends at 9.
				last = _firstVisibleItemRank + ViewportSize;
				if (last >= panel.Items.Count)
					last = panel.Items.Count - 1;
				if (panel.ScrollBarVisibility == ScrollBarVisibility.Auto)
					visScroll = panel.Items.Count > ViewportSize;
				if (visScroll)
					scrollBar.Measure(availableSize);
				else
					scrollBar.Measure(new Size());
				for (int i = _firstVisibleItemRank; i <= last; ++i) {
					var child = this.Generate(panel.Ranking.IndexFromRank(i));
					if (orientation == Orientation.Vertical) {
						// Each cell gets an equal floored share of the space after the scroll bar.
						// For example, width 620, a scroll bar of 20 and 3 columns give 200 per
						// tile.
						child.Measure(new Size(Math.Floor((availableSize.Width - scrollBar.DesiredSize.Width) / ComputedColumns), Math.Floor(availableSize.Height / ComputedRows)));
					}
					else {
						child.Measure(new Size(Math.Floor(availableSize.Width / ComputedColumns), Math.Floor((availableSize.Height - scrollBar.DesiredSize.Height) / ComputedRows)));
					}
				}
			}
			else {
				// Strip mode: minimized tiles are measured at their natural size and stacked along
				// the strip until their summed extent exceeds the available length. The maximized
				// rank is skipped throughout because that tile is laid out separately.
				bool foundLast = false;
				int maximizedRank = panel.Ranking.RankFromIndex(panel.MaximizedIndex);
				if (maximizedRank < _firstVisibleItemRank && _firstVisibleItemRank != panel.Items.Count - 1)
					_firstVisibleItemRank++;
				for (int i = _firstVisibleItemRank; i < panel.Items.Count; ++i) {
					if (i == maximizedRank) {
						if (i == panel.Items.Count - 1) {
							last = i - 1;
							foundLast = true;
						}
						continue;
					}
					var child = this.Generate(panel.Ranking.IndexFromRank(i));
					child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
					if (orientation == Orientation.Vertical)
						total += child.DesiredSize.Height;
					else
						total += child.DesiredSize.Width;
					if ((orientation == Orientation.Vertical && total > availableSize.Height) ||
							 orientation == Orientation.Horizontal && total > availableSize.Width) {
						if (last == maximizedRank)
							last = maximizedRank - 1;
						// The tile that overflowed is excluded, so last is the rank before it. It
						// never goes below 0.
						last = i - 1;
						if (last < 0) {
							last = 0;
							break;
						}
						else {
							break;
						}
					}
					else if (i == panel.Items.Count - 1 ||
						(maximizedRank == panel.Items.Count - 1 && i == panel.Items.Count - 2)
						) {
						last = i;
						foundLast = true;
						break;
					}
				}
				// If the strip reached the end with room to spare, ranks before the first are
				// measured backwards into the same total. This moves the first visible rank back
				// until the strip is full or rank 0 is reached.
				if (foundLast) {
					for (int i = _firstVisibleItemRank - 1; i > -1; --i) {
						if (i == maximizedRank)
							continue;
						var child = this.Generate(panel.Ranking.IndexFromRank(i));
						child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
						if (orientation == Orientation.Vertical)
							total += child.DesiredSize.Height;
						else
							total += child.DesiredSize.Width;
						if (CalculatedDock.GetOrientation() == Orientation.Vertical &&
							total > availableSize.Height
							||
							CalculatedDock.GetOrientation() == Orientation.Horizontal &&
							total > availableSize.Width
							) {
							_firstVisibleItemRank = i + 1;
							if (last != maximizedRank)
								break;
							last = maximizedRank + 1;
							break;

						}
						else {
							if (i == 0) {
								_firstVisibleItemRank = 0;
								break;
							}
						}
					}
				}
				// Each strip tile's Offset is the summed extent of the tiles before it.
				// ArrangeOverride uses it as the tile's position along the strip. childSize
				// collects the largest width and height, which sets the strip's thickness.
				double _paintOffset = 0;
				for (int i = this._firstVisibleItemRank; i <= last; ++i) {
					if (i == maximizedRank)
						continue;
					var child = this.Generate(panel.Ranking.IndexFromRank(i));
					child.Offset = _paintOffset;
					if (CalculatedDock.GetOrientation() == Orientation.Vertical)
						_paintOffset += child.DesiredSize.Height;
					else
						_paintOffset += child.DesiredSize.Width;
					Size tmp = child.DesiredSize;
					if (childSize.Width < tmp.Width)
						childSize.Width = tmp.Width;
					if (childSize.Height < tmp.Height)
						childSize.Height = tmp.Height;
				}
				// The maximized tile is not counted in the viewport when it falls inside the
				// visible range.
				if (maximizedRank >= _firstVisibleItemRank && maximizedRank <= last)
					this.ViewportSize = last - this._firstVisibleItemRank;
				else
					this.ViewportSize = last - _firstVisibleItemRank + 1;
				if (panel.ScrollBarVisibility == ScrollBarVisibility.Auto)
					visScroll = ViewportSize < panel.Items.Count - 1;
			}
			// The strip size is rounded up to whole pixels but never exceeds the space available.
			childSize.Width = Math.Min(availableSize.Width, Math.Ceiling(childSize.Width));
			childSize.Height = Math.Min(availableSize.Height, Math.Ceiling(childSize.Height));
			if (panel.MaximizedItem != null) {
				// The scroll bar gets only the space beside the strip, and the maximized tile gets
				// what is left after both.
				if (visScroll) {
					if (orientation == Orientation.Vertical)
						scrollBar.Measure(new Size(availableSize.Width - childSize.Width, availableSize.Height));
					else
						scrollBar.Measure(new Size(availableSize.Width, availableSize.Height - childSize.Height));
				}
				else {
					scrollBar.Measure(new Size());
				}
				var child = this.Generate(panel.MaximizedIndex);
				if (orientation == Orientation.Vertical)
					child.Measure(new Size(availableSize.Width - childSize.Width - scrollBar.DesiredSize.Width, availableSize.Height));
				else
					child.Measure(new Size(availableSize.Width, availableSize.Height - childSize.Height - scrollBar.DesiredSize.Height));
				maximized = child.DesiredSize;
			}
			// Goes backwards so that removing a child does not shift the indexes still to be
			// visited. Visible containers and the maximized one are kept. Other containers are
			// recycled before removal, and a child with no item index is removed without
			// recycling.
			for (int i = this.Children.Count - 1; i >= 0; --i) {
				var child = Children[i];
				if (child != scrollBar) {
					int id = panel.IndexFromTileViewItem((C1TileViewItem)child);
					if (id != -1) { // container
						if (id == panel.MaximizedIndex)
							continue;
						int rank = panel.Ranking.RankFromIndex(id);
						if (_firstVisibleItemRank <= rank && rank <= last)
							continue;
						var gp = this.ItemContainerGenerator.GeneratorPositionFromIndex(id);
						var gen = panel.ItemContainerGenerator;
						((IRecyclingItemContainerGenerator)gen).Recycle(gp, 1);
					}
					this.RemoveInternalChildRange(i, 1);
				}
			}
			if (ComputedColumns == 0) {
				scrollBar.Maximum = 0;
			}
			else {
				// The scroll range is rounded up to whole rows or columns. For 20 items, 3 columns
				// and a 2x3 viewport, len is 19/3+1 = 7, so Maximum is 21-6 = 15.
				if (panel.MaximizedItem == null) {
					if (orientation == Orientation.Vertical) {
						int len = (panel.Items.Count - 1) / ComputedColumns + 1;
						scrollBar.Maximum = len * ComputedColumns - ViewportSize;
					}
					else {
						int len = (panel.Items.Count - 1) / ComputedRows + 1;
						scrollBar.Maximum = len * ComputedRows - ViewportSize;
					}
				}
				else {
					// In strip mode the maximized item is left out of the scrollable count.
					scrollBar.Maximum = panel.Items.Count - ViewportSize - 1;
				}

			}
			scrollBar.ViewportSize = ViewportSize;
			scrollBar.Value = this._firstVisibleItemRank;
			scrollBar.LargeChange = ViewportSize;

			Size totalAll;
			if (panel.MaximizedItem == null) {
				// The grid's desired size is the largest tile repeated across the grid. In strip
				// mode it is the maximized tile plus the strip, with the length capped to the
				// available space.
				totalAll = new Size(childSize.Width * ComputedColumns, childSize.Height * ComputedRows);
			}
			else {
				if (orientation == Orientation.Vertical)
					totalAll = new Size(maximized.Width + childSize.Width,
						Math.Min(availableSize.Height, Math.Max(total, maximized.Height)));
				else
					totalAll = new Size(Math.Min(availableSize.Width, Math.Max(total, maximized.Width)),
						maximized.Height + childSize.Height);
			}
			// The scroll bar is added on the side across the orientation, so it sits beside a
			// vertical layout and below a horizontal one.
			if (orientation == Orientation.Vertical)
				return new Size(scrollBar.DesiredSize.Width + totalAll.Width, Math.Max(scrollBar.DesiredSize.Height, totalAll.Height));
			return new Size(Math.Max(this.scrollBar.DesiredSize.Width, totalAll.Width), this.scrollBar.DesiredSize.Height + totalAll.Height);
		}
		protected override Size ArrangeOverride(Size finalSize) {
			// Tiles that slide in from outside during animation are clipped to the panel's bounds.
			this.Clip = new RectangleGeometry() { Rect = new Rect(new Point(), finalSize) };
			var panel = this.GetItemsOwner();
			Size childSize = new Size();
			// The strip's thickness is the largest desired size among children other than the
			// maximized one, rounded up and capped to finalSize.
			for (int i = 0; i < Children.Count; ++i) {
				var child = Children[i];
				var tmpIndex = panel.IndexFromTileViewItem(child as C1TileViewItem);
				if (tmpIndex != panel.MaximizedIndex) {
					if (childSize.Width < child.DesiredSize.Width) {
						var tmp = child.DesiredSize; childSize.Width = tmp.Width;
					}
					if (childSize.Height < child.DesiredSize.Height) {
						var tmp = child.DesiredSize; childSize.Height = tmp.Height;
					}
				}
			}
			childSize.Width = Math.Min(finalSize.Width, Math.Ceiling(childSize.Width));
			childSize.Height = Math.Min(finalSize.Height, Math.Ceiling(childSize.Height));
			// Left and Right docks survive only in strip mode and put the strip before the
			// maximized tile. The scroll bar then sits just after the strip instead of at the far
			// edge.
			var reversed = CalculatedDock == Dock.Left || CalculatedDock == Dock.Right;
			if (CalculatedDock.GetOrientation() == Orientation.Vertical) {
				childSize.Width = Math.Ceiling(childSize.Width);
				scrollBar.Arrange(new Rect(reversed ? childSize.Width : finalSize.Width - scrollBar.DesiredSize.Width, 0, scrollBar.DesiredSize.Width, finalSize.Height));
			}
			else {
				childSize.Height = Math.Ceiling(childSize.Height);
				scrollBar.Arrange(new Rect(0, reversed ? childSize.Height : finalSize.Height - scrollBar.DesiredSize.Height, finalSize.Width, scrollBar.DesiredSize.Height));
			}
			// Starts at 1 because Children[0] is the scroll bar added by MeasureOverride.
			for (int i = 1; i < Children.Count; ++i) {
				var child = (C1TileViewItem)Children[i];
				int index = panel.IndexFromTileViewItem(child);
				int currentRank = panel.Ranking.RankFromIndex(index);
				if (panel.MaximizedItem == null) {
					if (index == panel.GrabbedIndex)
						Canvas.SetZIndex(child, 2);
					else
						child.ClearValue(Canvas.ZIndexProperty);
					if (CalculatedDock.GetOrientation() == Orientation.Vertical) {
						// Vertical grids fill row by row. The rank relative to the first visible
						// rank gives row = r / columns and column = r % columns.
						int trueCurrentRow = (currentRank - _firstVisibleItemRank) / ComputedColumns;
						int trueCurrentColumn = (currentRank - _firstVisibleItemRank) % ComputedColumns;
						// Edges are floored from the proportional position, so neighbouring cells
						// share an edge with no gap or overlap. With width 100 and 3 columns, the
						// cells span 0-33, 33-66 and 66-100.
						var actualSizeStart = Math.Floor((trueCurrentColumn * (finalSize.Width - scrollBar.DesiredSize.Width)) / ComputedColumns);
						var actualSizeEnd = Math.Floor((trueCurrentColumn + 1) * (finalSize.Width - scrollBar.DesiredSize.Width) / ComputedColumns);
						var ps = Math.Floor(trueCurrentRow * finalSize.Height / ComputedRows);
						var pe = Math.Floor((trueCurrentRow + 1) * finalSize.Height / ComputedRows);
						var rect = new Rect(
							actualSizeStart,
							ps,
							actualSizeEnd - actualSizeStart,
							pe - ps);
						Animate(panel, child, rect);
						// LastFinalRect must be saved after Animate, which reads the previous
						// rectangle as the start of the motion. DragDelta also reads it to find
						// the drop target.
						child.LastFinalRect = rect;
						child.Arrange(rect);
					}
					else {
						// Horizontal grids fill column by column, so row and column swap roles
						// compared with the vertical case.
						int trueCurrentRow = (currentRank - _firstVisibleItemRank) % ComputedRows;
						int trueCurrentColumn = (currentRank - _firstVisibleItemRank) / ComputedRows;
						var actualSizeStart = Math.Floor(trueCurrentColumn * finalSize.Width / ComputedColumns);
						var actualSizeEnd = Math.Floor((trueCurrentColumn + 1) * finalSize.Width / ComputedColumns);
						var ps = Math.Floor(trueCurrentRow * (finalSize.Height - scrollBar.DesiredSize.Height) / ComputedRows);
						var pe = Math.Floor((trueCurrentRow + 1) * (finalSize.Height - scrollBar.DesiredSize.Height) / ComputedRows);
						var rect = new Rect(
							actualSizeStart,
							ps,
							actualSizeEnd - actualSizeStart,
							pe - ps);
						Animate(panel, child, rect);
						child.LastFinalRect = rect;
						child.Arrange(rect);
					}

				}
				else if (index == panel.MaximizedIndex) {
					// The maximized tile sits above the strip tiles, but below a grabbed tile,
					// which uses 2.
					Canvas.SetZIndex(child, 1);

					if (CalculatedDock.GetOrientation() == Orientation.Vertical) {
						// The maximized tile takes all the space not used by the scroll bar and
						// the strip, placed after them when reversed.
						var rect = new Rect(
							reversed ? scrollBar.DesiredSize.Width + childSize.Width : 0,
							0,
							finalSize.Width - scrollBar.DesiredSize.Width - childSize.Width,
							finalSize.Height);
						Animate(panel, child, rect);
						child.LastFinalRect = rect;
						child.Arrange(rect);
					}
					else {
						var rect = new Rect(
							0,
							reversed ? scrollBar.DesiredSize.Height + childSize.Height : 0,
							finalSize.Width,
							finalSize.Height - scrollBar.DesiredSize.Height - childSize.Height
							);
						Animate(panel, child, rect);
						child.LastFinalRect = rect;
						child.Arrange(rect);
					}
				}
				else {
					if (index == panel.GrabbedIndex)
						Canvas.SetZIndex(child, 2);
					else
						child.ClearValue(Canvas.ZIndexProperty);
					if (CalculatedDock.GetOrientation() == Orientation.Vertical) {
						// A strip tile sits at the strip's edge, across the layout direction, and
						// at its measured Offset along it.
						var rect = new Rect(
							reversed ? 0 : finalSize.Width - scrollBar.DesiredSize.Width - childSize.Width,
							child.Offset,
							childSize.Width, child.DesiredSize.Height);
						Animate(panel, child, rect);
						child.LastFinalRect = rect;
						child.Arrange(rect);
					}
					else {
						var rect = new Rect(
							child.Offset,
							reversed ? 0 : finalSize.Height - scrollBar.DesiredSize.Height - childSize.Height,
							child.DesiredSize.Width, childSize.Height);
						Animate(panel, child, rect);
						child.LastFinalRect = rect;
						child.Arrange(rect);
					}
				}

			}
			// Animation is a one-shot request. It applies only to the arrange pass that follows a
			// reorder setting ShouldAnimate.
			panel.ShouldAnimate = false;
			return finalSize;
		}
		C1TileView GetItemsOwner() {
			return (C1TileView)ItemsControl.GetItemsOwner(this);
		}
		/// <summary>
		/// The tile is already arranged at its new rectangle. This makes it appear to start from
		/// its old one and glide into place. It does nothing without a previous rectangle, when the
		/// rectangle is unchanged, or when animation was not requested.
		/// </summary>
		static void Animate(C1TileView tileView, C1TileViewItem child, Rect rect) {
			TransformGroup transform = null;
			ScaleTransform scaleTransform = null;
			TranslateTransform translateTransform = null;
			Duration duration = tileView.AnimationDuration;
			Storyboard parentStoryboard = null, translateStoryboard = null, scaleStoryboard = null;
			DoubleAnimation translateX = null, translateY = null, scaleX = null, scaleY = null;
			if (!child.LastFinalRect.HasValue || child.LastFinalRect.Value == rect || !tileView.ShouldAnimate)
				return;
			child.CacheMode = new BitmapCache();
			// The property paths below depend on this order: the scale transform at index 0, the
			// translation at index 1.
			transform = new TransformGroup();
			child.RenderTransform = transform;
			scaleTransform = new ScaleTransform();
			transform.Children.Add(scaleTransform);
			scaleTransform.CenterX = 0;
			scaleTransform.CenterY = 0;
			translateTransform = new TranslateTransform();
			transform.Children.Add(translateTransform);
			parentStoryboard = new Storyboard();
			parentStoryboard.Duration = duration;
			Storyboard.SetTarget(parentStoryboard, child);
			translateStoryboard = new Storyboard();
			parentStoryboard.Children.Add(translateStoryboard);
			Storyboard.SetTarget(translateStoryboard, child);
			translateStoryboard.Duration = duration;
			translateX = new DoubleAnimation();
			// The translation starts at the old position minus the new one. With no To value, the
			// animation ends at the property's base value of 0.
			translateX.From = child.LastFinalRect.Value.X - rect.X;
			Storyboard.SetTargetProperty(translateX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(TranslateTransform.X)"));
			translateStoryboard.Children.Add(translateX);
			translateX.Duration = duration;
			SetEasing(tileView, translateX);
			translateY = new DoubleAnimation();
			translateY.From = child.LastFinalRect.Value.Y - rect.Y;
			Storyboard.SetTargetProperty(translateY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(TranslateTransform.Y)"));
			translateStoryboard.Children.Add(translateY);
			translateY.Duration = duration;
			SetEasing(tileView, translateY);
			scaleStoryboard = new Storyboard();
			parentStoryboard.Children.Add(scaleStoryboard);
			Storyboard.SetTarget(scaleStoryboard, child);
			scaleStoryboard.Duration = duration;
			scaleX = new DoubleAnimation();
			// The scale starts at the old size over the new size, around the top-left corner, and
			// ends at 1. Growing from 100 to 200 wide starts at 0.5. A zero target size uses 1 to
			// avoid dividing by zero.
			scaleX.From = (rect.Width == 0) ? 1 : child.LastFinalRect.Value.Width / rect.Width;
			scaleX.To = 1;
			Storyboard.SetTargetProperty(scaleX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)"));
			scaleStoryboard.Children.Add(scaleX);
			scaleX.Duration = duration;
			SetEasing(tileView, scaleX);
			scaleY = new DoubleAnimation();
			scaleY.From = (rect.Height == 0) ? 1 : child.LastFinalRect.Value.Height / rect.Height;
			scaleY.To = 1;
			Storyboard.SetTargetProperty(scaleY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)"));
			scaleStoryboard.Children.Add(scaleY);
			scaleY.Duration = duration;
			SetEasing(tileView, scaleY);
			parentStoryboard.Begin();
		}
		static void SetEasing(C1TileView tileView, DoubleAnimation animation) {
			animation.EasingFunction = tileView.AnimationEasingFunction;
		}
		/// <summary>
		/// A negative request, or a list that fits entirely in the viewport, resets the offset to
		/// 0. Any other value is kept as is, because the following measure snaps and clamps it.
		/// </summary>
		private void SetOffset(int offset) {
			var panel = this.GetItemsOwner();
			if (offset < 0 || this.ViewportSize >= panel.Items.Count)
				offset = 0;
			Offset = offset;
			this.InvalidateMeasure();
		}
	}
}
