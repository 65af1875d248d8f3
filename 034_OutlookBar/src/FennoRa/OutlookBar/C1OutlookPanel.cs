/*
 * Lays out the owning C1OutlookBar's children as a vertical stack of full items above a horizontal
 * overflow strip. Measure decides how many leading children fit in the available height and sets
 * each child's OutlookItemState. It also sizes the owner's drop button and overflow background to
 * the strip height. Arrange reads the count that Measure stores in itemEnd, so it needs a measure
 * pass over the same children first.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.OutlookBar
{
    /// <summary>
    /// Layout the elements for the C1OutlookBar control.
    /// </summary>
    public sealed class C1OutlookPanel : Panel
    {
        /// <summary>
        /// Number of leading children stacked as full items; children from this index on go to the
        /// overflow strip.
        /// </summary>
        internal int itemEnd;

        /// <summary>
        /// Defines the measure logic for the panel.
        /// </summary>
        /// <param name="availableSize">lower measure constraint</param>
        /// <returns>resulting size of panel</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            C1OutlookBar owner = (C1OutlookBar)ItemsControl.GetItemsOwner(this);
            owner.Panel = this;

            double overflowHeight = 0;

            // If there is no overflow button, height of the overflow area is 0.
            if (owner._elementDropButton != null)
                overflowHeight = owner._elementDropButton.MinHeight;

            // All atached widgets are overflow
            int overflowIndex = Math.Max(0, Math.Min(this.Children.Count, owner.FirstOverflowIndex));
            // Children from the clamped FirstOverflowIndex onward are always in the strip, and the
            // strip is as tall as the tallest of them.
            for (int i = overflowIndex; i < this.Children.Count; i++)
            {
                MeasureOverflow(ref overflowHeight, i);
            }

            // Other widgets
            itemEnd = 0;

            // Accepts children while the accepted stack plus this child plus the strip still fits;
            // e.g. height 100, strip 20, items of 30 give 50, 80, then 110, so itemEnd stops at 2.
            while (itemEnd < overflowIndex)
            {
                UIElement element = Children[itemEnd];
                C1OutlookItem widget = element as C1OutlookItem;
                if (widget != null)
                    widget.State = owner.IsExpanded ? OutlookItemState.Expanded : OutlookItemState.Collapsed;
                // Height is unconstrained so DesiredSize reports the child's full height for the
                // fit test.
                element.Measure(new Size(availableSize.Width, double.PositiveInfinity));

                if (availableSize.Height < ItemSize().Height + element.DesiredSize.Height + overflowHeight)
                    break;
                itemEnd++;
            }

            // Moves each rejected child into the strip from the end; if a taller strip makes the
            // stack no longer fit, one more accepted child is dropped, until the two indexes meet.
            while (itemEnd != overflowIndex)
            {
                overflowIndex--;
                MeasureOverflow(ref overflowHeight, overflowIndex);

                if (availableSize.Height < ItemSize().Height + overflowHeight && itemEnd > 0)
                    itemEnd--;
            }

            if (owner._elementOverflowBackground != null)
                owner._elementOverflowBackground.Height = overflowHeight;

            if (owner._elementDropButton != null)
                owner._elementDropButton.Height = overflowHeight;

            // The width is the widest accepted child, and the height is the stacked heights plus
            // the strip.
            return new Size(ItemSize().Width, ItemSize().Height + overflowHeight);

        }

        /// <summary>
        /// Uses the last DesiredSize of the first itemEnd children, so the result follows the
        /// current value of itemEnd.
        /// </summary>
        private Size ItemSize()
        {
            Size itemSize = new Size();
            for (int i = 0; i < itemEnd; i++)
            {
                UIElement element = Children[i];
                itemSize.Width = Math.Max(itemSize.Width, element.DesiredSize.Width);
                itemSize.Height = itemSize.Height + element.DesiredSize.Height;
            }

            return itemSize;
        }

        /// <summary>
        /// Grows the strip height to the tallest child measured as overflow.
        /// </summary>
        private void MeasureOverflow(ref double overflowHeight, int childIndex)
        {
            UIElement element = Children[childIndex];
            C1OutlookItem widget = element as C1OutlookItem;
            if (widget != null)
                widget.State = OutlookItemState.Overflow;
            element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            overflowHeight = Math.Max(overflowHeight, element.DesiredSize.Height);
        }

        /// <summary>
        /// Arrange elements on panel.
        /// </summary>
        /// <param name="finalSize">final arrayed size</param>
        /// <returns>resulting size of arrimented panel</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            C1OutlookBar owner = (C1OutlookBar)ItemsControl.GetItemsOwner(this);
            double height = 0;

            // Arrange the non-overflow widgets.
            for (int i = 0; i < itemEnd; i++)
            {
                UIElement element = Children[i];
                element.Arrange(new Rect(0, height, finalSize.Width, element.DesiredSize.Height));
                height += element.DesiredSize.Height;
            }

            // Arrange the overflow widgets.
            double overflowButtonWidth = 0;
            if (owner._elementDropButton != null)
                overflowButtonWidth = owner._elementDropButton.DesiredSize.Width;

            double overflowItemsWidth = overflowButtonWidth;
            for (int i = itemEnd; i < this.Children.Count; i++)
            {
                UIElement element = Children[i];

                double desiredSize = overflowItemsWidth + element.DesiredSize.Width;

                if (finalSize.Width < desiredSize)
                    break;
                overflowItemsWidth = desiredSize;
            }
            // If there is space available to show some or all overflow items, display them.
            double right = finalSize.Width - overflowItemsWidth;
            // The strip is right-aligned; e.g. width 200, button 40 and three children of 50 give
            // 190, so right is 10 and the children sit at 10, 60 and 110.
            double width = 0;

            for (int i = itemEnd; i < this.Children.Count; i++)
            {
                UIElement element = Children[i];

                double desiredSize = width + element.DesiredSize.Width;

                // Hidden children still add to width, so every later child is hidden too.
                if (finalSize.Width < desiredSize + overflowButtonWidth || !owner.IsExpanded)
                {
                    // Then collapse overflow item.
                    element.Arrange(new Rect(-10000, -10000, 0, 0));
                }
                else
                {
                    // Placed below the stack and stretched to the remaining height.
                    element.Arrange(new Rect(right + width, height, element.DesiredSize.Width, finalSize.Height - height));
                }

                width = desiredSize;
            }

            return finalSize;
        }
    }
}
