/*
 * Hosts the content of an inline or block UI container element in a ContentPresenter, so the rich
 * text layout can measure, place and paint it as one unit. Layout and painting both first call
 * UpdateContent, which moves the element's content and template into the presenter, then measure
 * it. When the presenter's own layout later yields a different size, the element's range is
 * invalidated for a new layout. Caret hit-testing treats the whole content as one item split at
 * its horizontal midpoint.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using C1.Phone.RichTextBox.Documents;
namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Represents a view for <see cref="C1UIContainer"/>.
    /// </summary>
    public class C1UIContainerView : C1TextElementView
    {
        /// <summary>
        /// The single presenter reused for measuring and painting; it becomes the visual parent of
        /// the hosted content.
        /// </summary>
        ContentPresenter _content = new ContentPresenter();

        public C1UIContainerView(C1RichTextViewManager viewManager, C1TextElement element)
            : base(viewManager, element)
        {
            // Catches size changes that occur after Layout has run, since Layout only measures
            // once.
            _content.LayoutUpdated += (s, e) =>
            {
                Size desiredSize = CalculateDesiredSize();
                if (desiredSize != DesiredSize)
                {
                    // Reacts only when the element belongs to the manager's current document and a
                    // view for that document exists.
                    if (Element.Root == this.ViewManager.Document.Root)
                    {
                        if (this.ViewManager.GetView(this.ViewManager.Document) != null)
                        {
                            // Invalidating the element's range makes the view manager lay it out
                            // again, which stores the new DesiredSize.
                            viewManager.InvalidateLayout(Element.ContentRange);
                            BitmapImage imageContent = _content.Content as BitmapImage;
                            if (imageContent != null)
                            {
                                // Bitmap content gets the new size recorded in the ImageAttach
                                // attached properties.
                                imageContent.SetValue(ImageAttach.HeightProperty, desiredSize.Height);
                                imageContent.SetValue(ImageAttach.WidthProperty, desiredSize.Width);
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Minimum and preferred widths both equal the measured width, so the content never shrinks
        /// or wraps.
        /// </summary>
        internal override double MinimumWidth
        {
            get
            {
                return DesiredSize.Width;
            }
        }
        
        internal override double PreferredWidth
        {
            get
            {
                return DesiredSize.Width;
            }
        }

        internal override C1TextPointer GetPositionFromPoint(Point point)
        {
            // Splits at the midpoint: with Origin.X 100 and width 40, X below 120 maps to
            // ContentStart and anything else to the end.
            if (point.X < Origin.X + DesiredSize.Width / 2)
            {
                return Element.ContentStart;
            }
            else
            {
                // The backward direction ties the end position to this container rather than to
                // what follows it.
                return new C1TextPointer(Element, Element.ContentEnd.Offset, LogicalDirection.Backward);
            }
        }
        
        internal override Rect GetRectFromPosition(C1TextPointer position)
        {
            // Returns a zero-width caret rectangle at the left edge for the start position,
            // otherwise at the right edge, both spanning the full height.
            if (position <= Element.ContentStart)
            {
                return new Rect(Origin, new Size(0, DesiredSize.Height));
            }
            else
            {
                Point origin = Origin;
                return new Rect(new Point(origin.X + DesiredSize.Width, Origin.Y), new Size(0, DesiredSize.Height));
            }
        }
        
        #region Rendering
        
        internal override void Layout(LayoutContext context)
        {
            // A collapsed element takes no space, and its content is not updated.
            if (Element.IsCollapsed) 
            { 
                DesiredSize = new Size(0, 0); return; 
            }
            
            // If the UI element is the content of a ContentPresenter, detach it first.
            UpdateContent();
            DesiredSize = CalculateDesiredSize();
        }
        
        internal override void PaintOverride(C1PaintingContext context)
        {
            UpdateContent();
            Point origin = this.Origin;
            // Paints only when the origin is at or below the presenter's Top; content whose top
            // lies above it is skipped.
            if (origin.Y >= context.Presenter.Top)
            {
                context.Presenter.Paint(origin.X, origin.Y, false, _content);
            }
        }
        
        #endregion
        
        #region helpers
        
        // Update the content shown in the _content presenter.
        private void UpdateContent()
        {
            // Assignments are guarded so an unchanged template or content is not set again.
            if (_content.ContentTemplate != ContentTemplate)
            {
                _content.ContentTemplate = ContentTemplate;
            }
            
            object newContent = this.UIContent;
            
            // If the newContent is part of another element, detach it from the old parent.
            FrameworkElement newContentAsFrameworkElement = newContent as FrameworkElement;
            if (newContentAsFrameworkElement != null)
            {
                if (_content.Content != newContent)
                {
                    // An element can have only one visual parent, so a ContentPresenter still
                    // holding this content is cleared before it is assigned here.
                    ContentPresenter oldPresenter = VisualTreeHelper.GetParent(newContentAsFrameworkElement) as ContentPresenter;
                    if (oldPresenter != null)
                    {
                        oldPresenter.Content = null;
                    }
                }
            }
            
            if (newContent != _content.Content)
            {
                _content.Content = newContent;
            }
        }
        
        // Calculate the DesiredSize for the element
        private Size CalculateDesiredSize()
        {
            // An absolute Width or Height limits the measure; otherwise that axis is unbounded and
            // the content takes its natural size.
            Size constraintSize = new Size(
                this.Element.Width.IsAbsolute ? this.Element.Width.Value : double.PositiveInfinity, 
                this.Element.Height.IsAbsolute ? this.Element.Height.Value : double.PositiveInfinity);
            _content.Measure(constraintSize);
            // Rounding up a measure of 40.3 by 20 gives 41 by 20, so tiny differences do not
            // register as a size change in the LayoutUpdated check.
            Size size = _content.DesiredSize;

            // Notes:
            //  1. To avoid being confused by floating-point rounding differences,
            //      round up to an integer size in device pixels.
            return new Size(Math.Ceiling(size.Width), Math.Ceiling(_content.DesiredSize.Height));
        }

        /// <summary>
        /// Returns null for any other element type, which leaves the presenter empty.
        /// </summary>
        private object UIContent
        {
            get 
            {
                //As C1InlineUIContainer and C1BlockUIContainer can not Indirect inherit from C1UIContainer,
                //so Judge the type directly.
                if (Element is C1InlineUIContainer)
                {
                    return (this.Element as C1InlineUIContainer).Content; ;
                }
                else if (Element is C1BlockUIContainer)
                {
                    return (this.Element as C1BlockUIContainer).Content;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Follows the same type checks as UIContent, returning null for other element types.
        /// </summary>
        private DataTemplate ContentTemplate
        {
            get
            {
                //As C1InlineUIContainer and C1BlockUIContainer can not Indirect inherit from C1UIContainer,
                //so Judge the type directly.
                if (Element is C1InlineUIContainer)
                {
                    return (this.Element as C1InlineUIContainer).ContentTemplate;
                }
                else if (Element is C1BlockUIContainer)
                {
                    return (this.Element as C1BlockUIContainer).ContentTemplate;
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion
    }
}
