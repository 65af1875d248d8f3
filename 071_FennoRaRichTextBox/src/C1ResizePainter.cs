/*
 * Draws one resize handle over the view of Element and turns mouse drags on it into a new width
 * and height for that element. Paint builds the handle once from ResizeTemplate and attaches it to
 * a C1DragHelper. On every pass it then sizes the handle to the element's view and places it at
 * the view origin. A drag runs in a fixed order: mouse-down records the pressed visual, drag start
 * resolves the Direction attached value and the cursor, each delta resizes and moves the handle,
 * and completion writes the handle size back to Element and to any bitmap content.
 */
using FennoRa.RichTextBox.Documents;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// Painter for resize handles for InlineUIContainer or BlockUIContainer.
    /// </summary>
    public class C1ResizePainter : IRichTextPainter
    {
        /// <summary>
        /// Lower bounds in pixels for the handle during a drag, so it never collapses to zero or a
        /// negative size.
        /// </summary>
        private const double minWidth = 4;
        private const double minHeight = 4;

        /// <summary>
        /// Created lazily from ResizeTemplate on the first useful Paint and reused afterwards; the
        /// drag handlers do nothing while it is null.
        /// </summary>
        private FrameworkElement _resize;

        /// <summary>
        /// Unclamped size that adds up every drag delta. The shown size is this value clamped to
        /// the minimums, so after dragging below the minimum the handle only grows again once the
        /// pointer passes back over the point where the limit was hit.
        /// </summary>
        private double _virtualWidth;
        private double _virtualHeight;
        /// <summary>
        /// Per-axis sign of the active handle, multiplied into each pointer delta; a negative axis
        /// also moves the handle's left or top edge, 0 leaves that axis unchanged, and (0,0) means
        /// no handle was found and deltas are ignored.
        /// </summary>
        private Point _resizeDir;

        /// <summary>
        /// Visual that received the mouse-down, kept so OnDragStarted can search up from it for a
        /// Direction value.
        /// </summary>
        private DependencyObject _target;

        /// <summary>
        /// Gets or sets the template for the resize handle.
        /// </summary>
        public DataTemplate ResizeTemplate { get; set; }

        /// <summary>
        /// Gets or sets the InlineUIContainer or BlockUIContainer to resize.
        /// </summary>
        public C1TextElement Element { get; set; }

        /// <summary>
        /// Gets the resize direction.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty =
            DependencyProperty.RegisterAttached("Direction", typeof(Point),
            typeof(C1ResizePainter), new PropertyMetadata(default(Point)));

        /// <summary>
        /// Gets the resize direction of an element.
        /// </summary>
        public static Point GetDirection(DependencyObject obj)
        {
            // Gives the metadata default (0,0) where nothing was set, which OnDragStarted treats
            // as a reason to keep walking up.
            return (Point)obj.GetValue(DirectionProperty);
        }

        /// <summary>
        /// Sets the resize direction of an element.
        /// </summary>
        public static void SetDirection(DependencyObject obj, Point value)
        {
            obj.SetValue(DirectionProperty, value);
        }

        /// <summary>
        /// Paint the document model.
        /// </summary>
        /// <param name="context">The painting context.</param>
        public void Paint(C1PaintingContext context)
        {
            // Nothing is drawn without both a target element and a template to build the handle
            // from.
            if (Element == null || ResizeTemplate == null)
                return;

            C1TextElementView view = context.ViewManager.GetView(Element);
            if (view == null)
                return;

            var point = view.Origin;
            // Elements whose view origin lies above the presenter's top edge get no handle.
            if (point.Y < context.Presenter.Top)
                return;

            // create resize handles
            if (_resize == null)
            {
                _resize = (FrameworkElement)ResizeTemplate.LoadContent();

                // The drag helper drives the handle; mouse-down is hooked separately so the
                // pressed part of the template is known before the drag starts.
                var dh = new C1DragHelper(_resize, C1DragHelperMode.UIElement, 1, true, false, false, false);
                _resize.MouseLeftButtonDown += OnDragButtonDown;
                dh.DragStarted += OnDragStarted;
                dh.DragDelta += OnDragDelta;
                dh.DragCompleted += OnDragCompleted;
            }
            // The handle is resynchronized to the view's desired size on every paint and painted
            // unclipped at the view origin.
            _resize.Width = view.DesiredSize.Width;
            _resize.Height = view.DesiredSize.Height;
            context.Paint(point.X, point.Y, false, _resize);
        }

        private void OnDragButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled keeps later handlers that ignore handled events from also
            // processing the click.
            e.Handled = true;
            _target = (DependencyObject)e.OriginalSource;
        }

        private void OnDragStarted(object sender, C1DragStartedEventArgs e)
        {
            if (_resize == null)
                return;

            var dp = _target;
            _resizeDir = default(Point);
            // Walks from the pressed visual toward the root until some ancestor has a non-zero
            // Direction, so the attached value can sit on a container of the exact element that
            // was hit.
            while (dp != null && _resizeDir == default(Point))
            {
                _resizeDir = GetDirection(dp);
                dp = VisualTreeHelper.GetParent(dp);
            }
            // Every new drag starts its virtual size from the handle's current size.
            _virtualWidth = _resize.Width;
            _virtualHeight = _resize.Height;

            // (-1,-1) and (1,1) get the NW-SE cursor, (-1,1) and (1,-1) the NE-SW one, a single
            // non-zero axis a horizontal or vertical cursor, and no direction the arrow.
            if (_resizeDir.X == -1 && _resizeDir.Y == -1
                || _resizeDir.X == 1 && _resizeDir.Y == 1)
                _resize.Cursor = Cursors.SizeNWSE;
            else if (_resizeDir.X == -1 && _resizeDir.Y == 1
                || _resizeDir.X == 1 && _resizeDir.Y == -1)
                _resize.Cursor = Cursors.SizeNESW;
            else if (_resizeDir.X != 0)
                _resize.Cursor = Cursors.SizeWE;
            else if (_resizeDir.Y != 0)
                _resize.Cursor = Cursors.SizeNS;
            else
                _resize.Cursor = Cursors.Arrow;
        }

        private void OnDragDelta(object sender, C1DragDeltaEventArgs e)
        {
            if (_resize == null || _resizeDir == default(Point))
                return;

            // Multiplying by the direction turns pointer movement into growth: on a handle with X
            // = -1, moving 10 pixels left gives a delta of -10 and a width change of +10.
            var deltaSize = new Point(_resizeDir.X * e.DeltaTranslation.X,
                _resizeDir.Y * e.DeltaTranslation.Y);
            _virtualWidth += deltaSize.X;
            _virtualHeight += deltaSize.Y;

            // resize
            var dSize = new Point(Math.Max(minWidth, _virtualWidth) - _resize.Width,
                Math.Max(minHeight, _virtualHeight) - _resize.Height);

            // The ratio is taken before this step's change, so corner drags keep the shape the
            // handle had at the start of the step.
            var aspectRatio = _resize.Width / _resize.Height;
            _resize.Width += dSize.X;
            _resize.Height += dSize.Y;
            // Only for corner handles, the dimension that falls short of the ratio is raised to
            // match. Example: 100x50 (ratio 2) dragged to 120x55; 120 is not below 55*2=110, so
            // the height becomes 120/2=60 and dSize.Y grows by 5.
            if (_resizeDir.X != 0 && _resizeDir.Y != 0)
            {
                // keep aspect ratio
                if (_resize.Width < _resize.Height * aspectRatio)
                {
                    var oldWidth = _resize.Width;
                    var newWidth = _resize.Height * aspectRatio;
                    dSize.X += newWidth - oldWidth;
                    _resize.Width = newWidth;
                }
                else
                {
                    var oldHeight = _resize.Height;
                    var newHeight = _resize.Width / aspectRatio;
                    dSize.Y += newHeight - oldHeight;
                    _resize.Height = newHeight;
                }
            }
            // Handles on a left or top edge also shift the handle by the size change, so the
            // opposite edge stays in place.
            if (_resizeDir.X < 0)
                Canvas.SetLeft(_resize, Canvas.GetLeft(_resize) - dSize.X);
            if (_resizeDir.Y < 0)
                Canvas.SetTop(_resize, Canvas.GetTop(_resize) - dSize.Y);
        }

        private void OnDragCompleted(object sender, C1DragCompletedEventArgs e)
        {
            if (_resize == null || Element == null)
                return;

            // The final handle size is written to the element as lengths; if a stored value then
            // differs from the handle and is in pixels, the handle takes the stored value.
            Element.Width = new C1Length(_resize.Width);
            Element.Height = new C1Length(_resize.Height);
            if (Element.Height.Value != _resize.Height)
            {
                if (Element.Height.UnitType == C1LengthUnitType.Pixel)
                    _resize.Height = Element.Height.Value;
            }
            if (Element.Width.Value != _resize.Width)
            {
                if (Element.Width.UnitType == C1LengthUnitType.Pixel)
                    _resize.Width = Element.Width.Value;
            }

            // Only BitmapImage content of an inline or block UI container gets its ImageAttach
            // width and height set to the element's new size; other content is left alone.
            BitmapImage image = null;
            if (Element is C1InlineUIContainer)
                image = ((C1InlineUIContainer)Element).Content as BitmapImage;
            else if (Element is C1BlockUIContainer)
                image = ((C1BlockUIContainer)Element).Content as BitmapImage;

            if (image != null)
            {
                // resize the element and refresh sizes
                image.SetValue(ImageAttach.HeightProperty, Element.Height.Value);
                image.SetValue(ImageAttach.WidthProperty, Element.Width.Value);
            }
            // Drops the drag cursor set in OnDragStarted.
            _resize.ClearValue(FrameworkElement.CursorProperty);

            // The release is marked handled so later handlers that ignore handled events don't
            // also process it.
            var mouseArgs = e.OriginalEventArgs as MouseButtonEventArgs;
            if (mouseArgs != null)
                mouseArgs.Handled = true;
        }

        /// <summary>
        /// Paint the inlines of a line.
        /// </summary>
        /// <remarks>The context is used to give access to information like the view manager, the current view, etc.</remarks>
        /// <param name="context">The painting context.</param>
        /// <param name="line">The line to paint.</param>
        public void PaintInline(C1PaintingContext context, C1Line line)
        {
        }

        /// <summary>
        /// Triggered when a painter changed.
        /// </summary>
        public event EventHandler<RichTextPainterChangeEventArgs> PainterChanged;
    }
}
