using System.Windows;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// Context information used for painting a richtextbox.
    /// </summary>
    public class C1PaintingContext
    {
        /// <summary>
        /// Only the presenter can create a context; outside painters receive it ready-made.
        /// </summary>
        internal C1PaintingContext(C1RichTextPresenterSource presenter, Rect viewport)
        {
            Presenter = presenter;
            Viewport = viewport;
        }

        internal C1RichTextPresenterSource Presenter { get; private set; }

        /// <summary>
        /// Gets the viewport.
        /// </summary>
        public Rect Viewport { get; private set; }

        /// <summary>
        /// Gets the view manager.
        /// </summary>
        public C1RichTextViewManager ViewManager
        {
            // Reads through the presenter each time, so a view manager swapped on the presenter is
            // seen immediately.
            get { return Presenter.ViewManager; }
        }

        /// <summary>
        /// Paint a framework element at a position relative to the top, left corner of the document.
        /// </summary>
        /// <param name="left">The left offset.</param>
        /// <param name="top">The top offset.</param>
        /// <param name="clip">If set to true, the element will be clipped within the client area of the presenter.</param>
        /// <param name="element">The framework element to paint.</param>
        public void Paint(double left, double top, bool clip, FrameworkElement element)
        {
            Presenter.Paint(left, top, clip, element);
        }

        /// <summary>
        /// Paint a framework element in the overlay of a line.
        /// </summary>
        /// <param name="line">The line to paint.</param>
        /// <param name="left">The left offset relative to the left edge of the document.</param>
        /// <param name="top">The top offset relative to top edge of the document.</param>
        /// <param name="layer">The layer.</param>
        /// <param name="element">The framework element to paint.</param>
        public void PaintInline(C1Line line, double left, double top, C1PaintLayer layer, FrameworkElement element)
        {
            // The layer value becomes the z-index, so elements in a higher layer draw above lower
            // ones within the line canvas.
            Canvas.SetZIndex(element, (int)layer);
            Canvas.SetLeft(element, left);
            Canvas.SetTop(element, top);

            // An element can have only one parent, so a reused element such as the caret must
            // leave its old panel before it is added to this line.
            if (element.Parent is Panel panel)
            {
                panel.Children.Remove(element);
            }

            line.Canvas.Children.Add(element);
        }
    }
}
