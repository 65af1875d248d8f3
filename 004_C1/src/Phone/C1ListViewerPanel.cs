using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.ComponentModel;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    public partial class C1ListViewerPanel : VirtualizingPanel, INotifyPropertyChanged
    {
        /// <summary>
        /// Fetched on first use by GeneratorForPanel.
        /// </summary>
        private ItemContainerGenerator _generator;
        private ScaleTransform _transform = new ScaleTransform();
        private C1ListViewerViewport _viewport;
        private C1ListViewer _control;
        /// <summary>
        /// Desired size of the container for item 0, measured at infinite size. It is kept until
        /// Refresh.
        /// </summary>
        private Size? _firstItemDesiredSize = null;
        /// <summary>
        /// Length of each item along the scrolling axis, in absolute (unzoomed) units. Null means
        /// it is rebuilt with default lengths on next access.
        /// </summary>
        private AggregatingTable<double, DoubleSumAggregator> _table;

        /// <summary>
        /// Starts at 1, so coordinate conversions leave values unchanged until UpdateZoom first
        /// runs.
        /// </summary>
        private double _actualZoom = 1;
        /// <summary>
        /// Null means FillZoom or OneItemZoom recomputes the raw ratio on next read.
        /// </summary>
        private double? _fillZoom = null;
        private double? _oneItemZoom = null;

        /// <summary>
        /// Creates a new instance of C1ListViewerPanel
        /// </summary>
        public C1ListViewerPanel()
        {
            _viewport = new C1ListViewerViewport(this);
        }

        /// <summary>
        /// Gets the owner control of the current panel
        /// </summary>
        public C1ListViewer Owner
        {
            get
            {
                if (_control == null)
                {
                    _control = ItemsControl.GetItemsOwner(this) as C1ListViewer;
                }

                return _control;
            }
        }

        /// <summary>
        /// Provides access to the underlying ItemContainerGenerator associated with the 
        /// current ItemsPanel.
        /// </summary>
        protected ItemContainerGenerator GeneratorForPanel
        {
            get
            {
                if (_generator == null)
                {
                    // Children is read before the generator is requested so that the panel's
                    // generator is set up. The local itself is unused.
                    var children = base.Children;
                    _generator = base.ItemContainerGenerator.GetItemContainerGeneratorForPanel(this);
                }

                return _generator;
            }
        }

        /// <summary>
        /// Gets or sets the zoom method used when displaying the items.
        /// </summary>
        public C1ZoomUnit Zoom
        {
            get { return (C1ZoomUnit)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        /// <summary>
        /// Gets the current zoom being used to display items.
        /// </summary>
        public double ActualZoom
        {
            get { return _actualZoom; }
        }

        private double ActualMinZoom
        {
            get { return Owner.ActualMinZoom; }
        }

        private double ActualMaxZoom
        {
            get { return Owner.ActualMaxZoom; }
        }

        /// <summary>
        /// Drops all cached sizes, ranges and containers. The -1 values mean no range has been
        /// computed yet.
        /// </summary>
        public void Refresh()
        {
            _table = null;
            _viewport.FirstVisibleItem = -1;
            _viewport.LastVisibleItem = -1;
            _viewport.StartPosition = -1;
            _viewport.EndPosition = -1;
            _viewport.Dimensions = Rect.Empty;
            _firstItemDesiredSize = null;
            NonScrollingLength = 0;
            InvalidateFillZoom();
            InvalidateOneItemZoom();

            InvalidateMeasure();
            if (ItemContainerGenerator != null)
            {
                // Walks backwards so removing child i does not shift the children still to be
                // visited. The shared transform is cleared before each removal.
                for (int i = Children.Count - 1; i >= 0; i--)
               {
                    C1ListViewerItem listBoxItem = Children[i] as C1ListViewerItem;
                    BeforeItemRecycled(listBoxItem);
                    RemoveInternalChildRange(i, 1);
                }

                ItemContainerGenerator.RemoveAll();
            }
        }

        #region Panel Initialization

        /// <summary>
        /// Measures the size that the C1ListViewerPanel needs to render its content.
        /// </summary>
        /// <param name="availableSize">The maximum size that the C1ListViewerPanel can take.</param>
        /// <returns>The size the panel wants to take given the availableSize constraint.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (Owner == null)
            {
                return new Size();
            }

            var panel = Owner.Panel;

            // While the owner is zooming, zoom is not updated and no items are realized or
            // recycled. Only orphans are removed and the extent is recomputed at the current
            // ActualZoom.
            if (!Owner.IsZooming)
            {
                // Runs first so the viewport conversion and the extent below use the new zoom.
                UpdateZoom();
            
                _viewport.Dimensions = Rect.Empty;
                // For example, a vertical offset of 400 at zoom 2 becomes an absolute top of 200.
                if (this.ScrollViewer != null)
                {
                    double width = ScrollViewer.ActualWidth;
                    double height = ScrollViewer.ActualHeight;
                    double hoffset = ScrollViewer.HorizontalOffset;
                    double voffset = ScrollViewer.VerticalOffset;

                    // converting to absolute exact coordinates
                    _viewport.Dimensions = ConvertToAbsoluteCoordinates(new Rect(hoffset, voffset, width, height));
                }

                // Nothing is realized while the scroll viewer is missing or has no area.
                if (!_viewport.Dimensions.IsEmpty && _viewport.Dimensions.Width > 0 && _viewport.Dimensions.Height > 0)
                {
                    bool isScrolling = Owner.IsScrolling;
                    bool refreshWhileScrolling = Owner.RefreshWhileScrolling;

                    ResetScrollingTable();            

                    // first..last is the viewport widened by ViewportGap and marks items shown in
                    // Full state. start..end is widened by ViewportPreviewGap and marks every item
                    // that gets a container. Both come from GetIndexAt, so they are clamped to the
                    // item range.
                    int first, last;
                    CalculateItemsInViewport(AugmentViewport(_viewport.Dimensions, ViewportGap),
                        out first,
                        out last);

                    int start, end;
                    CalculateItemsInViewport(AugmentViewport(_viewport.Dimensions, ViewportPreviewGap),
                        out start,
                        out end);

                    _viewport.FirstVisibleItem = first;
                    _viewport.LastVisibleItem = last;
                    _viewport.StartPosition = start;
                    _viewport.EndPosition = end;

                    // Recycling happens before generating, so containers outside start..end are
                    // back in the generator before new ones are requested.
                    RecycleContainers();

                    GeneratorPosition position = this.ItemContainerGenerator.GeneratorPositionFromIndex(start);
                    using (this.ItemContainerGenerator.StartAt(position, GeneratorDirection.Forward, true))
                    {
                        // Clamped so a -1 or out-of-range index never reaches the generator loop.
                        for (int currentIndex = Math.Max(0, start);
                             currentIndex <= Math.Min(Owner.Items.Count - 1, end);
                             currentIndex++)
                        {
                            bool newlyRealized;
                            var child = this.ItemContainerGenerator.GenerateNext(out newlyRealized) as UIElement;
                            if (child != null)
                            {
                                var listBoxItem = child as C1ListViewerItem;
                                // Only containers not yet prepared are added as children and
                                // prepared. Already prepared ones keep their place.
                                if (!listBoxItem.IsPrepared)
                                {
                                    this.AddInternalChild(child);
                                    ItemContainerGenerator.PrepareItemContainer(child);

                                    AfterItemPrepared(listBoxItem);
                                }

                                bool isVisible = currentIndex >= first && currentIndex <= last;
                                // While scrolling with RefreshWhileScrolling off, items can only
                                // drop to Preview. Visible items keep their current state until
                                // scrolling stops.
                                if (!refreshWhileScrolling && isScrolling)
                                {
                                    if (!isVisible)
                                    {
                                        listBoxItem.State = C1ListBoxItemState.Preview;
                                    }                                    
                                }
                                else
                                {
                                    C1ListBoxItemState state = isVisible ? C1ListBoxItemState.Full : C1ListBoxItemState.Preview;

                                    if (state != listBoxItem.State)
                                    {
                                        listBoxItem.State = state;
                                    }
                                }

                                // MeasureSize is the fixed ItemWidth/ItemHeight, or infinity on an
                                // axis where that size is unset.
                                child.Measure(MeasureSize);
                                // Updating the table shifts the offsets of every later item.
                                AfterItemMeasure(currentIndex, child.DesiredSize);
                            }
                        }
                    }
                }
            }

            // Also runs while zooming, so ArrangeOverride only sees children the generator can
            // index.
            RemoveOrphanChildren();

            // The extent is computed in absolute units and scaled to layout units.
            return ConvertToLayoutCoordinates(CalculateExtentSize());
        }

        private void ResetScrollingTable()
        {
            if (PlatformIndependent.IsInDesignMode(this))
            {
                // Sketchflow and MockupPhone uses fixed size for items so forcing scrolling table
                // recalculation to avoid wrong gaps on scrolling.
                if (ScrollingTable.Count != Owner.Items.Count)
                {
                    _table = null;
                    // Reading the property rebuilds the table at once, sized to the current item
                    // count.
                    var ignore = ScrollingTable;
                }
            }
        }

        /// <summary>
        /// Arranges items in the panel.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that C1ListViewerPanel should use to
        /// arrange itself and its children.</param>
        /// <returns>The actual size that is used after the element is arranged in layout.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The cross axis is centred. Vertical example: width 480, no padding, widest item 400
            // at zoom 1 gives a left edge of 40.
            double nonScrollingStart, scrollingStart;
            double panelNonScrollingLength = ConvertToLayoutCoordinates(NonScrollingLength);

            if (Orientation == Orientation.Vertical)
            {
                nonScrollingStart = ConvertToLayoutCoordinates(Padding.Top);
                double panelWidth = finalSize.Width - ConvertToLayoutCoordinates(Padding.Left + Padding.Right);
                scrollingStart = ConvertToLayoutCoordinates(Padding.Left) +
                                 Math.Max(0, (panelWidth - panelNonScrollingLength) / 2);
            }
            else
            {
                double panelHeight = finalSize.Height - ConvertToLayoutCoordinates(Padding.Top + Padding.Bottom);

                nonScrollingStart = ConvertToLayoutCoordinates(Padding.Top)
                                    + Math.Max(0, (panelHeight - ConvertToLayoutCoordinates(NonScrollingLength)) / 2);
                scrollingStart = ConvertToLayoutCoordinates(Padding.Left);
            }

            foreach (UIElement child in Children)
            {
                int index = GeneratorForPanel.IndexFromContainer(child);
                // Offset is the sum of the lengths of all earlier items, in absolute units.
                double sOffset = ConvertToLayoutCoordinates(ScrollingTable.FindByIndex(index).Offset);

                if (Orientation == Orientation.Vertical)
                {
                    double width = MeasureSize.Width != double.PositiveInfinity 
                        ? MeasureSize.Width 
                        : child.DesiredSize.Width;

                    // Position is in layout units, but size stays unscaled. The shared
                    // ScaleTransform with origin 0,0 scales each item on render.
                    double length = ScrollingTable.GetLength(index);
                    double nonScrollingLength = ConvertToLayoutCoordinates(width);
                    // Each item is also centred within the widest item.
                    child.Arrange(new Rect(scrollingStart + (panelNonScrollingLength - nonScrollingLength)/2,
                        nonScrollingStart + sOffset, 
                        width,
                        length));
                }
                else
                {
                    double length = ScrollingTable.GetLength(index);
                    double height = MeasureSize.Height != double.PositiveInfinity
                        ? MeasureSize.Height
                        : child.DesiredSize.Height;

                    double nonScrollingLength = ConvertToLayoutCoordinates(height);
                    child.Arrange(new Rect(
                        scrollingStart + sOffset,
                        nonScrollingStart + (panelNonScrollingLength - nonScrollingLength)/2,
                        length,
                        height));
                }
            }

            // Cache mode is only switched at the final zoom. Full items get ResizableCache,
            // Preview items get FixedCache, and it is assigned only on change.
            if (!Owner.IsZooming)
            {
                // Cache policy at the final zoom
                foreach (UIElement child in Children)
                {
                    C1ListViewerItem listBoxItem = child as C1ListViewerItem;
                    if (listBoxItem.State == C1ListBoxItemState.Full && listBoxItem.CacheMode != Owner.ResizableCache)
                        listBoxItem.CacheMode = Owner.ResizableCache;

                    if (listBoxItem.State == C1ListBoxItemState.Preview && listBoxItem.CacheMode != Owner.FixedCache)
                        listBoxItem.CacheMode = Owner.FixedCache;
                }
            }

            return finalSize;
        }

        #endregion

        protected override void OnClearChildren()
        {
            Refresh();
        }

        /// <summary>
        /// Add and Remove rebuild the table from the new count, so every item falls back to the
        /// default length until measured again. Other actions leave the table as is.
        /// </summary>
        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            switch (args.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    _table = null;
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    _table = null;
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    Refresh();
                    break;
            }
        }

        #region Extensibility

        /// <summary>
        /// All items share one ScaleTransform, so UpdateZoom rescales every prepared item without
        /// touching them.
        /// </summary>
        protected virtual void AfterItemPrepared(C1ListViewerItem listBoxItem)
        {
            listBoxItem.RenderTransform = _transform;
        }

        /// <summary>
        /// Cleared so a recycled container does not keep the shared transform.
        /// </summary>
        protected virtual void BeforeItemRecycled(C1ListViewerItem listBoxItem)
        {
            listBoxItem.RenderTransform = null;
        }

        #endregion

        #region Estimating Extent Size

        /// <summary>
        /// A fixed ItemWidth/ItemHeight overrides the desired size. The scrolling-axis length goes
        /// into the table. The cross-axis length only grows until Refresh, and each growth
        /// invalidates the fill zoom.
        /// </summary>
        protected virtual void AfterItemMeasure(int index, Size desiredSize)
        {
            double nonScrollingLength;
            double scrollingLength;

            double width = MeasureSize.Width != double.PositiveInfinity
             ? MeasureSize.Width
             : desiredSize.Width;

            double height = MeasureSize.Height != double.PositiveInfinity
                               ? MeasureSize.Height
                              : desiredSize.Height;

            if (Orientation == Orientation.Vertical)
            {
                ScrollingTable.Update(index, height);
                nonScrollingLength = Math.Max(NonScrollingLength, width);
            }
            else
            {
                ScrollingTable.Update(index, width);
                nonScrollingLength = Math.Max(NonScrollingLength, height);
            }

            if (nonScrollingLength != NonScrollingLength)
            {
                NonScrollingLength = nonScrollingLength;
                InvalidateFillZoom();
            }
        }

        /// <summary>
        /// Result is in absolute units with padding. For example, 100 items of 80 in a vertical
        /// list, 400 wide with padding 10 all round, gives 420 x 8020.
        /// </summary>
        protected virtual Size CalculateExtentSize()
        {
            Size size;
            if (Orientation == Orientation.Vertical)
            {
                size = new Size(NonScrollingLength, ScrollingTable.TotalLength());
            }
            else
            {
                size = new Size(ScrollingTable.TotalLength(), NonScrollingLength);
            }

            return new Size(size.Width + Padding.Left + Padding.Right, size.Height + Padding.Top + Padding.Bottom);
        }

        #endregion Estimating Extent Size

        #region Coordinates Conversion

        protected internal Size ConvertToRenderCoordinates(Size size)
        {
            return new Size(
                ConvertToRenderCoordinates(size.Width),
                ConvertToRenderCoordinates(size.Height));
        }

        protected internal Point ConvertToRenderCoordinates(Point size)
        {
            return new Point(
                ConvertToRenderCoordinates(size.X),
                ConvertToRenderCoordinates(size.Y));
        }

        protected internal Rect ConvertToRenderCoordinates(Rect rect)
        {
            return new Rect(
                ConvertToRenderCoordinates(rect.X),
                ConvertToRenderCoordinates(rect.Y),
                ConvertToRenderCoordinates(rect.Width),
                ConvertToRenderCoordinates(rect.Height));
        }

        /// <summary>
        /// Render length is absolute length times ActualZoom. For example, 50 at zoom 1.5 gives 75.
        /// </summary>
        protected internal virtual double ConvertToRenderCoordinates(double length)
        {
            return length * ActualZoom;
        }

        protected internal Size ConvertToLayoutCoordinates(Size size)
        {
            return new Size(
                ConvertToLayoutCoordinates(size.Width),
                ConvertToLayoutCoordinates(size.Height));
        }

        protected internal Point ConvertToLayoutCoordinates(Point size)
        {
            return new Point(
                ConvertToLayoutCoordinates(size.X),
                ConvertToLayoutCoordinates(size.Y));
        }

        /// <summary>
        /// Layout coordinates use the same scale as render coordinates.
        /// </summary>
        protected internal double ConvertToLayoutCoordinates(double length)
        {
            return ConvertToRenderCoordinates(length);
        }

        protected internal Size ConvertFromLayoutCoordinates(Size size)
        {
            return new Size(
                ConvertFromLayoutCoordinates(size.Width),
                ConvertFromLayoutCoordinates(size.Height));
        }

        protected internal double ConvertFromLayoutCoordinates(double length)
        {
            return ConvertToAbsoluteCoordinates(length);
        }

        protected internal Size ConvertToAbsoluteCoordinates(Size size)
        {
            return new Size(
                ConvertToAbsoluteCoordinates(size.Width),
                ConvertToAbsoluteCoordinates(size.Height));
        }

        protected internal Rect ConvertToAbsoluteCoordinates(Rect area)
        {
            return new Rect(
                ConvertToAbsoluteCoordinates(area.X),
                ConvertToAbsoluteCoordinates(area.Y),
                ConvertToAbsoluteCoordinates(area.Width),
                ConvertToAbsoluteCoordinates(area.Height));
        }

        protected internal Point ConvertToAbsoluteCoordinates(Point point)
        {
            return new Point(
                ConvertToAbsoluteCoordinates(point.X),
                ConvertToAbsoluteCoordinates(point.Y));
        }

        /// <summary>
        /// Inverse of ConvertToRenderCoordinates, so ActualZoom must be non-zero.
        /// </summary>
        protected internal virtual double ConvertToAbsoluteCoordinates(double length)
        {
            return length / ActualZoom;
        }

        #endregion Coordinates Conversion

        #region Zooming

        /// <summary>
        /// Fixed zoom is used as given, while Fill and OneItem are clamped to the owner's min and
        /// max. A change rescales the shared transform from the top-left corner, requests a measure
        /// and raises ActualZoom.
        /// </summary>
        private void UpdateZoom()
        {
            double zoom = 1;
            if (Zoom.IsFixed)
            {
                zoom = Zoom.Value;
            }
            else if (Zoom.IsOneItem)
            {
                zoom = OneItemZoom;
            }
            else
            {
                zoom = FillZoom;
            }

            if (_actualZoom != zoom)
            {
                _actualZoom = zoom;

                _transform.ScaleX = _actualZoom;
                _transform.ScaleY = _actualZoom;
                _transform.CenterX = 0;
                _transform.CenterY = 0;

                InvalidateMeasure();
                RaisePropertyChanged("ActualZoom");
            }
        }

        /// <summary>
        /// The raw ratio is cached, but the clamp is applied on every read, so min/max changes take
        /// effect without invalidation. A null ratio becomes 1 before clamping.
        /// </summary>
        internal double FillZoom
        {
            get
            {
                if (!_fillZoom.HasValue)
                {
                    _fillZoom = GetFillZoom();
                }

                return Math.Max(ActualMinZoom, Math.Min(ActualMaxZoom, _fillZoom ?? 1));
            }
        }

        internal double OneItemZoom
        {
            get
            {
                if (!_oneItemZoom.HasValue)
                {
                    _oneItemZoom = GetOneItemZoom();
                }

                return Math.Max(ActualMinZoom, Math.Min(ActualMaxZoom, _oneItemZoom ?? 1));
            }
        }

        internal void InvalidateFillZoom()
        {
            _fillZoom = null;
        }

        internal void InvalidateOneItemZoom()
        {
            _oneItemZoom = null;
        }

        /// <summary>
        /// Cross-axis length comes from the widest measured item, else the fixed item size, else
        /// item 0's estimate, which may realize item 0. Example: viewer width 480, no padding,
        /// widest item 240 gives 2. Returns null when there is no length or no room.
        /// </summary>
        private double? GetFillZoom()
        {
            double length = 0;
            if (NonScrollingLength > 0)
            {
                length = NonScrollingLength;
            }
            else
            {
                if (Orientation == Orientation.Vertical)
                {
                    if (double.IsNaN(ItemWidth) || double.IsInfinity(ItemWidth))
                    {
                        length = EstimatedItemSize.Width;
                    }
                    else
                    {
                        length = ItemWidth;
                    }
                }
                else
                {
                    if (double.IsNaN(ItemHeight) || double.IsInfinity(ItemHeight))
                    {
                        length = EstimatedItemSize.Height;
                    }
                    else
                    {
                        length = ItemHeight;
                    }
                }
            }

            if (length > 0 && ScrollViewer != null)
            {
                if (Orientation == Orientation.Vertical)
                {
                    double scrollviewerWidth = ScrollViewer.ActualWidth - (Padding.Left + Padding.Right);
                    if (scrollviewerWidth > 0)
                    {
                        return scrollviewerWidth / length;
                    }
                }
                else
                {
                    double scrollviewerHeight = ScrollViewer.ActualHeight - (Padding.Top + Padding.Bottom);
                    if (scrollviewerHeight > 0)
                    {
                        return scrollviewerHeight / length;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Fits one item along the scrolling axis. Padding is not subtracted here. Example: viewer
        /// height 800, item height 200 gives 4.
        /// </summary>
        private double? GetOneItemZoom()
        {
            double length = 0;
            if (Orientation == Orientation.Vertical)
            {
                if (double.IsNaN(ItemHeight) || double.IsInfinity(ItemHeight))
                {
                    length = EstimatedItemSize.Height;
                }
                else
                {
                    length = ItemHeight;
                }
            }
            else
            {
                if (double.IsNaN(ItemWidth) || double.IsInfinity(ItemWidth))
                {
                    length = EstimatedItemSize.Width;
                }
                else
                {
                    length = ItemWidth;
                }
            }

            if (length > 0 && ScrollViewer != null)
            {
                if (Orientation == Orientation.Vertical)
                {
                    double scrollviewerLength = ScrollViewer.ActualHeight;
                    if (scrollviewerLength > 0)
                    {
                        return scrollviewerLength / length;
                    }
                }
                else
                {
                    double scrollviewerLength = ScrollViewer.ActualWidth;
                    if (scrollviewerLength > 0)
                    {
                        return scrollviewerLength / length;
                    }
                }
            }

            return null;
        }

        #endregion

        #region Indexing and Positioning

        /// <summary>
        /// The point is in absolute units and only its scrolling-axis coordinate is used. Padding
        /// is subtracted, and the result is clamped so points before or after the list map to the
        /// first or last item. Returns -1 when there are no items.
        /// </summary>
        public virtual int GetIndexAt(Point point)
        {
            int count = Owner.Items.Count;
            if (count > 0)
            {
                if (Orientation == Orientation.Vertical)
                {
                    return Math.Max(0, Math.Min(count - 1, ScrollingTable.FindByLength(point.Y - Padding.Top).Index));
                }
                else
                {
                    return Math.Max(0, Math.Min(count - 1, ScrollingTable.FindByLength(point.X - Padding.Left).Index));
                }
            }
            else
            {
                return -1;
            }
        }

        internal void CalculateItemsInViewport(Rect viewport, out int firstIndex, out int lastIndex)
        {
            // Uses the top-left and bottom-right corners.
            firstIndex = GetIndexAt(new Point(viewport.Left, viewport.Top));
            lastIndex = GetIndexAt(new Point(viewport.Right, viewport.Bottom));
        }

        /// <summary>
        /// Walks backwards so removals do not skip children. Containers with index -1 are also
        /// removed, but only containers with a valid generator position are handed back for
        /// recycling.
        /// </summary>
        private void RecycleContainers()
        {
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                UIElement child = Children[i];
                int index = GeneratorForPanel.IndexFromContainer(child);

                if (index == -1 || index < _viewport.StartPosition || index > _viewport.EndPosition)
                {
                    BeforeItemRecycled(child as C1ListViewerItem);

                    GeneratorPosition recyclePosition = ItemContainerGenerator.GeneratorPositionFromIndex(index);
                    if (recyclePosition.Index >= 0)
                    {
                        ((IRecyclingItemContainerGenerator)GeneratorForPanel).Recycle(recyclePosition, 1);
                    }

                    RemoveInternalChildRange(i, 1);
                }
            }
        }

        private void RemoveOrphanChildren()
        {
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                UIElement child = Children[i];
                int index = GeneratorForPanel.IndexFromContainer(child);

                if (index == -1)
                {
                    RemoveInternalChildRange(i, 1);
                }
            }
        }

        /// <summary>
        /// Widens the scrolling axis by rate times the viewport length on each side. Example: top
        /// 1000, height 800, rate 1 gives 200 to 2600. A negative start is allowed because
        /// GetIndexAt clamps.
        /// </summary>
        private Rect AugmentViewport(Rect viewport, double rate)
        {
            if (Orientation == Orientation.Vertical)
            {
                double top = viewport.Top - viewport.Height * rate;
                double bottom = viewport.Bottom + viewport.Height * rate;
                return new Rect(new Point(viewport.Left, top), new Point(viewport.Right, bottom));
            }
            else
            {
                double left = viewport.Left - viewport.Width * rate;
                double right = viewport.Right + viewport.Width * rate;
                return new Rect(new Point(left, viewport.Top), new Point(right, viewport.Bottom));
            }
        }

        /// <summary>
        /// Covers realized children only, and returns a zero size when there are none.
        /// </summary>
        internal Size GetMaximumItemSize()
        {
            double maxWidth = 0, maxHeight = 0;
            foreach (UIElement child in Children)
            {
                maxWidth = Math.Max(maxWidth, child.DesiredSize.Width);
                maxHeight = Math.Max(maxHeight, child.DesiredSize.Height);
            }

            return new Size(maxWidth, maxHeight);
        }

        /// <summary>
        /// Returns a rectangle in render coordinates. The cross-axis size is NonScrollingLength,
        /// the widest item, not the item's own size.
        /// </summary>
        public virtual Rect GetItemPosition(int index)
        {
            if (index < 0 || index >= Owner.Items.Count)
            {
                throw new IndexOutOfRangeException();
            }

            double errorOffset = ScrollingTable.FindByIndex(index).Offset;
            double length = ScrollingTable.GetLength(index);

            if (Orientation == Orientation.Vertical)
            {
                return new Rect(
                    ConvertToRenderCoordinates(Padding.Left),
                    ConvertToRenderCoordinates(Padding.Top + errorOffset),
                    ConvertToRenderCoordinates(NonScrollingLength),
                    ConvertToRenderCoordinates(length));
            }
            else
            {
                return new Rect(
                    ConvertToRenderCoordinates(Padding.Left + errorOffset),
                    ConvertToRenderCoordinates(Padding.Top),
                    ConvertToRenderCoordinates(length),
                    ConvertToRenderCoordinates(NonScrollingLength));
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying to a local is not done, so a handler removed between the check and the call
            // is not guarded against here.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged Members
    }
}
