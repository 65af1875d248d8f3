using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Controls.Primitives;

namespace C1.Phone
{
    /// <summary>
    /// Panel of <see cref="C1LoopingPanel"/>. Items will be put in the center of items without stretch.
    /// </summary>
    public class C1LoopingPanel : VirtualizingPanel, IScrollInfo
    {
        /// <summary>
        /// Identify ActualVerticalOffset property, to support animation for offset changing event.
        /// </summary>
        internal static readonly DependencyProperty ActualVerticalOffsetProperty =
            DependencyProperty.Register("ActualVerticalOffset", typeof(double), typeof(C1LoopingPanel), new PropertyMetadata(0d, (d, a) =>
            {
                (d as C1LoopingPanel).SetActualVerticalOffset((double)a.NewValue);
            }));

        /// <summary>
        /// Wraps the item container generator so generation can run past the last item and continue
        /// from index 0, which lets a circular list realize containers across the wrap point.
        /// </summary>
        private class CircularGenerator : IDisposable
        {
            private C1LoopingPanel _panel;
            private IItemContainerGenerator _generator;

            private int _startPosition;
            private IDisposable _currentGenerator;

            public CircularGenerator(C1LoopingPanel panel)
            {
                _panel = panel;
                _generator = panel.ItemContainerGenerator;
            }

            public void StartAt(int startPosition)
            {
                int count = _panel.GetItemsCount();
                // Normalizes a start that may be negative or past the end into 0..count-1; with
                // count 5, a start of -2 becomes 3. A zero count divides by zero here, so callers
                // only start when items exist.
                _startPosition = (startPosition % count + count) % count;
                GeneratorPosition position = _generator.GeneratorPositionFromIndex(_startPosition);
                // The true argument allows starting at an unrealized item, so a container is
                // realized there.
                _currentGenerator = _generator.StartAt(position, GeneratorDirection.Forward, true);
            }

            internal UIElement GenerateNext(out bool isNewlyRealized)
            {
                UIElement current = _generator.GenerateNext(out isNewlyRealized) as UIElement;
                // A null result means the generator ran off the last item; generation restarts at
                // index 0 so the sequence wraps around.
                if (current == null)
                {
                    // The generator allows only one active StartAt batch, so the current one is
                    // disposed before another is opened.
                    _currentGenerator.Dispose();
                    GeneratorPosition position = _generator.GeneratorPositionFromIndex(0);
                    _currentGenerator = _generator.StartAt(position, GeneratorDirection.Forward, true);
                    current = _generator.GenerateNext(out isNewlyRealized) as UIElement;
                }
                return current;
            }

            internal void PrepareItemContainer(UIElement child)
            {
                _generator.PrepareItemContainer(child);
            }

            public void Dispose()
            {
                if (_currentGenerator != null)
                {
                    _currentGenerator.Dispose();
                }
            }
        }

        /// <summary>
        /// Create an instance of <see cref="C1LoopingPanel"/>
        /// </summary>
        public C1LoopingPanel()
        {
            SetCustomDefaultValues();
        }

        //The owner LoopingList
        private C1LoopingList _owner;

        //The offset from the beginning of the list
        private double _offset;

        //The constainer viewport width
        private double _viewportWidth;

        //The constainer viewport height
        private double _viewportHeight;

        //The generator of the items
        private CircularGenerator _generator;

        //Items generator of the Panel
        private ItemContainerGenerator _itemContainerGeneratorForPanel;

        private int _startPosition;

        private int _endPosition;

        // storyboard for animation
        private Storyboard _scrollStoryboard = new Storyboard();
        private DoubleAnimation _scrollAnimation = new DoubleAnimation();

        // set temporary solution default values
        private void SetCustomDefaultValues()
        {
            // Virtualizing stays on until LoadPanel copies the owner's setting during the first
            // measure.
            IsVirtualizing = true;
            // The animation drives the ActualVerticalOffset dependency property, whose change
            // callback feeds every animated value into SetActualVerticalOffset.
            _scrollAnimation.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath("ActualVerticalOffset"));
            Storyboard.SetTarget(_scrollAnimation, this);
            _scrollStoryboard.Children.Add(_scrollAnimation);
            _scrollStoryboard.Completed += OnAnimationStoryboardCompleted;
            // Pausing on unload keeps the storyboard from driving offsets on a panel that is no
            // longer in the tree.
            this.Unloaded += (s, e) => { StopAnimation(); };
        }

        /// <summary>
        /// Get the looping list that the panel belongs to.
        /// </summary>
        private C1LoopingList Owner
        {
            get
            {
                if (_owner == null)
                {
                    _owner = ItemsControl.GetItemsOwner(this) as C1LoopingList;
                }
                return _owner;
            }
        }

        /// <summary>
        /// Get the generator of the items
        /// </summary>
        private ItemContainerGenerator ItemContainerGeneratorForPanel
        {
            get
            {
                if (_itemContainerGeneratorForPanel == null)
                {
                    _itemContainerGeneratorForPanel = ItemContainerGenerator.GetItemContainerGeneratorForPanel(this);
                }
                return _itemContainerGeneratorForPanel;
            }
        }

        /// <summary>
        /// Indicate whether items out of window should show.
        /// If ShowUnselectedItems set to false, items out or window will be hide when scrolling.
        /// </summary>
        private bool ShowUnselectedItems
        {
            get
            {
                if (Owner == null)
                {
                    return true;
                }
                return Owner._showUnselectedItems;
            }
        }

        /// <summary>
        /// Get the items' height
        /// </summary>
        private double ItemsHeight
        {
            get
            {
                if (Owner == null)
                {
                    return 0d;
                }
                return Owner._itemsHeight;
            }
        }

        /// <summary>
        /// Get the items' width
        /// </summary>
        private double ItemsWidth
        {
            get
            {
                if (Owner == null)
                {
                    return 0d;
                }
                return Owner._itemsWidth;
            }
        }

        /// <summary>
        /// Get a value that indicates whether this list is circular.
        /// When IsCircular set to true, users can scroll the list toward a looping.
        /// </summary>
        private bool IsCircular
        {
            get
            {
                if (Owner == null)
                {
                    return true;
                }
                return Owner._isCircular;
            }
        }

        internal void SelectClosest()
        {
            // Snapping is skipped while a scroll animation is running, so an active flick or
            // scroll is not interrupted.
            if (_scrollStoryboard.GetCurrentState() != System.Windows.Media.Animation.ClockState.Active)
            {
                // Rounds to the nearest item boundary: with items 50 high, offset 120 has
                // remainder 20, below 25, so it snaps to 100; offset 130 snaps to 150.
                double verticalOffset = (_offset % ItemsHeight < ItemsHeight / 2) ?
                    _offset - _offset % ItemsHeight :
                    _offset - _offset % ItemsHeight + ItemsHeight;
                SetAnimatedVerticalOffset(verticalOffset);
            }
        }

        internal void HandleDragDelta(double verticalChange)
        {
            // Dragging down gives a positive change, which lowers the offset so the content
            // follows the finger.
            SetActualVerticalOffset(_offset - verticalChange);
        }

        //Time factor of the flick animation
        private const double C_QUAD_TIME = 333;

        internal void HandleFlick(double velocity)
        {
            if (velocity != 0)
            {
                // Velocity is halved and scaled by 0.001; a velocity of 2000 gives speed 1, time
                // 333 ms, and distance 333 - 0.0015 * 333² ≈ 167.
                var speed = Math.Abs(velocity) * 0.001 / 2;
                var time = speed * C_QUAD_TIME;
                var distance = speed * time - 0.0015 * Math.Pow(time, 2);
                var offset = _offset - distance * Math.Sign(velocity);
                // Truncates to an item boundary so the flick lands on an item; on negative offsets
                // the remainder is negative and truncation moves toward zero.
                var newOffset = offset - offset % ItemsHeight;
                // Flicks take the literal path (takeShortPath false), so a circular list really
                // travels the flicked distance instead of the shortest route.
                SetAnimatedVerticalOffset(newOffset, false, TimeSpan.FromMilliseconds(Math.Abs(time)), new QuadraticEase { EasingMode = EasingMode.EaseOut });
            }
        }

        /// <summary>
        /// Scroll to an item
        /// </summary>
        /// <param name="item"></param>
        public void CenterChild(object item, bool animate)
        {
            if (Owner != null)
            {
                // IndexOf gives -1 for an item not in the list, which makes the target offset
                // negative.
                int index = Owner.Items.IndexOf(item);
                double desinationOffset = index * ItemsHeight;
                if (animate)
                {
                    SetAnimatedVerticalOffset(desinationOffset);
                }
                else
                {
                    SetActualVerticalOffset(desinationOffset);
                }
            }
        }

        internal void ShowOrHideItems()
        {

            foreach (C1LoopingListItem item in Children)
            {
                UpdateIsVisible(item);
            }
        }

        private void UpdateIsVisible(C1LoopingListItem child)
        {
            // Items stay visible if unselected items are shown, if a scroll animation is running,
            // or if they are selected; otherwise only the selected item shows once scrolling
            // stops.
            bool isVisible = ShowUnselectedItems || _scrollStoryboard.GetCurrentState() == ClockState.Active || child.IsSelected;
            // The backing field is compared first so the IsVisible setter only runs on a real
            // change.
            if (isVisible != child._isVisible)
            {
                child.IsVisible = isVisible;
            }
        }

        internal void StopAnimation()
        {
            // Pause, not Stop, keeps the animated value where it is instead of jumping back to the
            // animation's From value.
            _scrollStoryboard.Pause();
        }

        private void SetAnimatedVerticalOffset(double offset)
        {
            SetAnimatedVerticalOffset(offset, true,
                TimeSpan.FromSeconds(0.4), new QuadraticEase());
        }

        private void SetAnimatedVerticalOffset(double offset, bool takeShortPath, TimeSpan duration, IEasingFunction easing)
        {
            _scrollAnimation.Duration = duration;
            _scrollAnimation.EasingFunction = easing;
            _scrollAnimation.From = _offset;
            if (IsCircular && takeShortPath != false)
            {
                // On a circular list the target is shifted by one full extent when that is
                // shorter: with extent 500, going from 450 to 50 animates to 550, which wraps to
                // 50.
                _scrollAnimation.To = _offset - offset > ExtentHeight / 2 ?
                                    offset + ExtentHeight :
                                    (offset - _offset > ExtentHeight / 2 ? offset - ExtentHeight : offset);
            }
            else
            {
                _scrollAnimation.To = offset;
            }
            _scrollStoryboard.Begin();
        }

        private void OnAnimationStoryboardCompleted(object sender, EventArgs e)
        {
            // The offset is wrapped into the extent and divided by item height to pick the
            // selected index; a zero item height makes this division non-finite.
            int index = (int)((_offset) % (ExtentHeight) / ItemsHeight);
            if (Owner != null &&
                index >= 0 &&
                index < Owner.Items.Count)
            {
                Owner.SelectedItem = Owner.Items[index];
            }
            ShowOrHideItems();
        }

        private void SetActualVerticalOffset(double offset)
        {
            if (!IsCircular)
            {
                // At either end of a non-circular list, an overshooting animation jumps to its
                // fill value instead of continuing past the bound.
                if (_scrollStoryboard.GetCurrentState() == ClockState.Active)
                {
                    if (offset < 0 || offset > ExtentHeight - ItemsHeight)
                    {
                        _scrollStoryboard.SkipToFill();
                    }
                }
                // Non-circular offsets are clamped to 0..ExtentHeight - ItemsHeight, so the last
                // item can still reach the center.
                _offset = Math.Max(0, Math.Min(ExtentHeight - ItemsHeight, offset));
            }
            else
            {
                if (offset < 0)
                {
                    // Double modulo keeps the sign of the dividend; adding the extent and taking
                    // the modulo again maps -30 with extent 500 to 470.
                    _offset = (offset % ExtentHeight + ExtentHeight) % ExtentHeight;
                }
                else if (offset > ExtentHeight)
                {
                    _offset = offset % ExtentHeight;
                }
                else
                {
                    _offset = offset;
                }
            }
            // Virtualized panels must measure again to realize newly visible containers; otherwise
            // an arrange pass is enough to move them.
            if (IsVirtualizing)
            {
                InvalidateMeasure();
            }
            else
            {
                InvalidateArrange();
            }
        }

        private int GetItemsCount()
        {
            if (Owner == null)
                return 0;
            return Owner.Items.Count;
        }

        /// <summary>
        /// Recycles items that are going out of range
        /// </summary>
        private void RecycleContainers()
        {
            if (Owner != null)
            {
                // The cast assumes the panel's generator supports recycling.
                IRecyclingItemContainerGenerator recyclingGenerator = (IRecyclingItemContainerGenerator)this.ItemContainerGenerator;

                // Recycle items that are not needed anymore
                var children = new List<UIElement>(this.Children.Cast<UIElement>()); // Avoid changes manipulating the original list

                int count = GetItemsCount();
                foreach (var child in children)
                {
                    int itemIndex = ItemContainerGeneratorForPanel.IndexFromContainer(child);
                    // A negative index means the container holds no item and is left alone.
                    if (!IsInRange(itemIndex, _startPosition, _endPosition, count) && itemIndex >= 0)
                    {
                        // It is not the first or last items, so we should be able to stably recycle it
                        try
                        {
                            var childGeneratorPosition = recyclingGenerator.GeneratorPositionFromIndex(itemIndex);
                            recyclingGenerator.Recycle(childGeneratorPosition, 1);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        private bool IsInRange(int itemIndex, int startPosition, int endPosition, int count)
        {
            // An index counts as in range if it falls in start..end directly or shifted by one
            // item count, which covers ranges that cross the wrap point in a circular list.
            if (itemIndex < _startPosition || itemIndex > _endPosition)
            {
                if (itemIndex < _startPosition + count || itemIndex > _endPosition + count)
                {
                    return !(itemIndex < _startPosition - count || itemIndex > _endPosition - count);
                }
            }
            return true;
        }

        private void DisconnectRecycledContainers()
        {
            // Containers the generator unprepared during recycling are removed from the visual
            // tree; prepared ones stay.
            foreach (C1LoopingListItem child in new List<UIElement>(this.Children.Cast<UIElement>()))
            {
                if (!child.IsPrepared)
                {
                    this.Children.Remove(child);
                }
            }
        }

        private bool IsVirtualizing
        {
            get;
            set;
        }

        /// <summary>
        /// Provides the behavior for the Measure pass of Silverlight layout. Classes can override this method to define their own Measure pass behavior.
        /// </summary>
        /// <param name="availableSize">The available size that this object can give to child objects. Infinity can be specified as a value to indicate that the object will size to whatever content is available.</param>
        /// <returns>The size that this object determines it needs during layout, based on its calculations of the allocated sizes for child objects; or based on other considerations, such as a fixed container size.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            LoadPanel();

            Size measureSize = new Size(
                double.IsInfinity(availableSize.Width) ? ItemsWidth : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? ItemsHeight * GetItemsCount() : availableSize.Height);

            // Half the space left after one item is the top padding that puts the item at the
            // current offset in the vertical center.
            double height = (measureSize.Height - ItemsHeight) / 2;

            int count = GetItemsCount();

            if (IsVirtualizing)
            {
                // If virtualization is on, measure only items in display area and its neighbors(above and below)

                // Calculate the position of the first visible item
                _startPosition = (int)Math.Floor((_offset - height) / ItemsHeight);

                // Calculate the position of the last visible item
                _endPosition = (int)Math.Ceiling((_offset - height + measureSize.Height) / ItemsHeight);
            }
            else
            {
                _startPosition = 0;
                _endPosition = count - 1;
            }

            // Non-circular lists cannot wrap, so the range is clamped to real indices.
            if (IsCircular == false)
            {
                _startPosition = System.Math.Max(0, _startPosition);
                _endPosition = System.Math.Min(count - 1, _endPosition);
            }

            // Recycle stuffs out of range
            RecycleContainers();

            // An empty list skips generation, so the modulo in StartAt never sees a zero count.
            if (count > 0)
            {
                // Generate elements from _startPosition to _endPosition
                using (_generator = new CircularGenerator(this))
                {
                    _generator.StartAt(_startPosition);

                    for (int itemIndex = _startPosition; itemIndex <= _endPosition; itemIndex++)
                    {
                        bool newlyRealized;

                        var child = _generator.GenerateNext(out newlyRealized) as C1LoopingListItem;
                        if (child != null)
                        {
                            // Check whether the element is newly generated, we will add it if it is
                            if (newlyRealized)
                            {
                                this.AddInternalChild(child);
                                _generator.PrepareItemContainer(child);
                                UpdateIsVisible(child);
                            }
                            else
                            {
                                // An already realized container may have been disconnected after
                                // recycling, so it is re-added before use.
                                if (!this.Children.Contains(child))
                                {
                                    this.AddInternalChild(child);
                                }

                                if (!child.IsPrepared)
                                {
                                    _generator.PrepareItemContainer(child);
                                    UpdateIsVisible(child);
                                }
                            }

                            // Set each items to equal size
                            child.Measure(new Size(ItemsWidth, ItemsHeight));
                        }
                    }
                }
            }

            // Disconnect items that are out of display area and recycleable
            DisconnectRecycledContainers();
            // The panel asks for no more than the item width and the total extent, even when the
            // space offered is larger.
            return new Size(Math.Min(ItemsWidth, measureSize.Width), Math.Min(ExtentHeight, measureSize.Height));
        }

        private void LoadPanel()
        {
            if (Owner != null)
            {
                IsVirtualizing = Owner.IsVirtualizing;
                if (Owner.Panel != this)
                {
                    // Registers this panel with the owner so the owner can reach it for drag,
                    // flick and centering calls.
                    Owner.Panel = this;
                }
            }
        }

        /// <summary>
        /// Provides the behavior for the Arrange pass of Silverlight layout. Classes can override this method to define their own Arrange pass behavior.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>The actual size that is used after the element is arranged in layout.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            _viewportWidth = finalSize.Width;
            _viewportHeight = finalSize.Height;

            double height = (_viewportHeight - ItemsHeight) / 2;
            double y = 0d;

            int itemIndex = -1;

            foreach (UIElement child in this.Children)
            {
                double newY;

                // Get index, if virtualized, then get index from item generator, else calculate from location
                if (IsVirtualizing)
                {
                    // Child order does not match item order once containers are recycled, so
                    // virtualized children ask the generator for their index.
                    itemIndex = ItemContainerGeneratorForPanel.IndexFromContainer(child);
                }
                else
                {
                    itemIndex++;
                }

                // Calculation the location
                y = itemIndex * ItemsHeight;

                // Get an equal location so that it can loop
                newY = y;
                // Each child is placed at whichever copy, y or y plus or minus one extent, lies
                // within half an extent of the offset, so items near the wrap appear on the other
                // side.
                if (IsCircular)
                {
                    if (_offset - y < -this.ExtentHeight / 2)
                    {
                        newY = y - this.ExtentHeight;
                    }
                    else if (_offset - y > this.ExtentHeight / 2)
                    {
                        newY = y + this.ExtentHeight;
                    }
                }

                // Arrange
                child.Arrange(new Rect(0, height - _offset + newY, ItemsWidth, ItemsHeight));
            }
            return finalSize;
        }

        #region IScrollInfo Members

        /// <summary>
        /// Gets or sets a value that indicates whether the Silverlight scrolling system can horizontally scroll content.
        /// </summary>
        public bool CanHorizontallyScroll
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the Silverlight scrolling system can vertically scroll content.
        /// </summary>
        public bool CanVerticallyScroll
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets a value that represents the height of the extent.
        /// </summary>
        public double ExtentHeight
        {
            get 
            {
                return ItemsHeight * GetItemsCount();
            }
        }

        /// <summary>
        /// Gets a value that represents the width of the extent.
        /// </summary>
        public double ExtentWidth
        {
            get 
            { 
                return ItemsWidth;
            }
        }

        /// <summary>
        /// Scrolls down within content by one logical unit.
        /// </summary>
        public void LineDown()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Scrolls left within content by one logical unit.
        /// </summary>
        public void LineLeft()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Scrolls right within content by one logical unit.
        /// </summary>
        public void LineRight()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Scrolls up within content by one logical unit.
        /// </summary>
        public void LineUp()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Forces content to scroll until the coordinate space of a Visual is visible.
        /// </summary>
        /// <param name="visual">A Visual that becomes visible.</param>
        /// <param name="rectangle">A bounding rectangle that identifies the coordinate space to make visible.</param>
        /// <returns>A Rect that is visible.</returns>
        public Rect MakeVisible(System.Windows.Media.Visual visual, Rect rectangle)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Scrolls down within content by one page.
        /// </summary>
        public void MouseWheelDown()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Scrolls left within content by one page.
        /// </summary>
        public void MouseWheelLeft()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Scrolls right within content by one page.
        /// </summary>
        public void MouseWheelRight()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Scrolls up within content by one page.
        /// </summary>
        public void MouseWheelUp()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Scrolls down within content after a user clicks the wheel button on a mouse.
        /// </summary>
        public void PageDown()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Scrolls left within content after a user clicks the wheel button on a mouse.
        /// </summary>
        public void PageLeft()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Scrolls right within content by after user clicks the wheel button on a mouse.
        /// </summary>
        public void PageRight()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Scrolls up within content after a user clicks the wheel button on a mouse.
        /// </summary>
        public void PageUp()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets or sets a ScrollViewer element that controls scrolling behavior.
        /// </summary>
        public System.Windows.Controls.ScrollViewer ScrollOwner { get; set; }

        /// <summary>
        /// Sets the amount of horizontal offset.
        /// </summary>
        /// <param name="offset">The degree to which content is horizontally offset from the containing viewport.</param>
        public void SetHorizontalOffset(double offset)
        {
        }

        /// <summary>
        /// Sets the amount of vertical offset.
        /// </summary>
        /// <param name="offset">The degree to which content is vertically offset from the containing viewport.</param>
        public void SetVerticalOffset(double offset)
        {
            // Offsets set through IScrollInfo always animate and take the short circular path.
            SetAnimatedVerticalOffset(offset);
        }

        /// <summary>
        /// Gets a value that represents the horizontal offset of the scrolled content.
        /// </summary>
        public double HorizontalOffset
        {
            get 
            {
                return 0d;
            }
        }

        /// <summary>
        /// Gets a value that represents the vertical offset of the scrolled content.
        /// </summary>
        public double VerticalOffset
        {
            get 
            { 
                return _offset;
            }
        }

        /// <summary>
        /// Gets a value that represents the height of the viewport.
        /// </summary>
        public double ViewportHeight
        {
            get 
            { 
                return _viewportHeight;
            }
        }

        /// <summary>
        /// Gets a value that represents the width of the viewport.
        /// </summary>
        public double ViewportWidth
        {
            get 
            { 
                return _viewportWidth;
            }
        }

        #endregion
    }
}
