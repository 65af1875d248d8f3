/*
 * Combines several rich-text painters into one, gives painters a context for placing UI elements,
 * and provides a painter that overlays a resize element on a text element. C1PainterMerger passes
 * each Paint and PaintInline call to every contained painter in collection order. It also
 * re-raises their PainterChanged events as its own. C1PaintingContext wraps the presenter and
 * viewport given to painters, and places elements either through the presenter or directly on a
 * line's canvas. C1ResizePainter uses the context to position an element it loads from a template.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace C1.Phone.RichTextBox
{
    using C1.Phone.RichTextBox.Documents;

    /// <summary>
    /// Provides event data for PainterChanged events.
    /// </summary>
    public class RichTextPainterChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Get the affected range
        /// </summary>
        public C1TextRange Range { get; private set; }

        public RichTextPainterChangeEventArgs(C1TextRange range)
        {
            Range = range;
        }
    }

    public class C1PainterMerger : IRichTextPainter
    {
        private C1ObservableCollection<IRichTextPainter> _painters = new C1ObservableCollection<IRichTextPainter>();

        public C1PainterMerger()
        {
            // On Reset the painters are unhooked while they are still in the collection, because a
            // Reset notification carries no OldItems to unhook afterwards.
            _painters.CollectionChanging += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    foreach (var painter in _painters)
                        painter.PainterChanged -= OnPainterChanged;
                }
            };

            _painters.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null)
                {
                    foreach (var painter in e.OldItems.OfType<IRichTextPainter>())
                        painter.PainterChanged -= OnPainterChanged;
                }

                // This loop visits every painter on each change, including ones already hooked, so
                // removing before adding keeps each painter subscribed exactly once.
                foreach (var painter in _painters)
                {
                    painter.PainterChanged -= OnPainterChanged;
                    painter.PainterChanged += OnPainterChanged;
                }
            };
        }

        /// <summary>
        /// Callers add and remove painters through this collection, and each change runs the
        /// subscription handlers set up in the constructor.
        /// </summary>
        public System.Collections.ObjectModel.Collection<IRichTextPainter> Painters
        {
            get
            {
                return _painters;
            }
        }

        public void Paint(C1PaintingContext context)
        {
            foreach (var painter in _painters)
            {
                painter.Paint(context);
            }
        }

        public void PaintInline(C1PaintingContext context, C1Line line)
        {
            foreach (var painter in _painters)
            {
                painter.PaintInline(context, line);
            }
        }

        /// <summary>
        /// Re-raises the event with the merger as sender and passes the original arguments through
        /// unchanged, so listeners see a single painter.
        /// </summary>
        private void OnPainterChanged(object sender, RichTextPainterChangeEventArgs args)
        {
            if (PainterChanged != null)
                PainterChanged(this, args);
        }

        #region IRichTextPainter Members

        public event EventHandler<RichTextPainterChangeEventArgs> PainterChanged;

        #endregion
    }

    /// <summary>
    ///  Provides the context in which the painters paints. 
    /// </summary>
    public class C1PaintingContext
    {
        /// <summary>
        /// Only code in the same assembly can build a context, pairing the presenter with the
        /// viewport painters receive.
        /// </summary>
        internal C1PaintingContext(C1RichTextPresenterSource presenter, Rect viewport)
        {
            Presenter = presenter;
            Viewport = viewport;
        }

        internal C1RichTextPresenterSource Presenter { get; private set; }

        public Rect Viewport { get; private set; }

        public C1RichTextViewManager ViewManager
        {
            get
            {
                return Presenter.ViewManager;
            }
        }

        /// <summary>
        /// Arranges the child element in the non-inline visual tree.
        /// </summary>
        /// <param name="left">Origin X</param>
        /// <param name="top">Origin Y</param>
        /// <param name="clip">Indicates whether the child element should be clipped.</param>
        /// <param name="element">The child element.</param>
        public void Paint(double left, double top, bool clip, FrameworkElement element)
        {
            Presenter.Paint(left, top, clip, element);
        }

        /// <summary>
        /// Arranges the child element in the same canvas as the given line.
        /// </summary>
        /// <param name="line">The <see cref="C1Line"/> whose canvas receives the child element.</param>
        /// <param name="left">Offset x</param>
        /// <param name="top">Offset y</param>
        /// <param name="layer">The <see cref="C1PaintLayer"/> at which the child element is arranged in the Canvas.ZIndex attached property.</param>
        /// <param name="element">The child element.</param>
        public void PaintInline(C1Line line, double left, double top, C1PaintLayer layer, FrameworkElement element)
        {
            // The layer's integer value becomes the Z-index, so painters control stacking within
            // the line's canvas by choosing a C1PaintLayer.
            element.SetValue(Canvas.ZIndexProperty, (int)layer);
            element.SetValue(Canvas.LeftProperty, left);
            element.SetValue(Canvas.TopProperty, top);
            // An element can have only one parent, so it is detached from any previous Panel
            // before being added to this line's canvas.
            if (element.Parent is Panel)
            {
                ((Panel)element.Parent).Children.Remove(element);
            }
            line.Canvas.Children.Add(element);
        }
    }

    /// <summary>
    /// Represents the painter that paints the resize element over a C1TextElement.
    /// </summary>
    public class C1ResizePainter : IRichTextPainter
    {
        /// <summary>
        /// Attached Point property with a default of (0,0). Within this file it is only read and
        /// written through GetDirection and SetDirection.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty = DependencyProperty.RegisterAttached("Direction", typeof(Point), typeof(C1ResizePainter), new PropertyMetadata(new Point()));

        private const double minWidth = 4, minHeight = 4;

        /// <summary>
        /// Loaded from ResizeTemplate on the first successful Paint and reused afterwards.
        /// Assigning a new template later does not replace an element that was already loaded.
        /// </summary>
        private FrameworkElement _resize;

        public DataTemplate ResizeTemplate { get; set; }

        public C1TextElement Element { get; set; }

        public static Point GetDirection(DependencyObject obj)
        {
            return (Point)obj.GetValue(DirectionProperty);
        }

        public static void SetDirection(DependencyObject obj, Point value)
        {
            obj.SetValue(DirectionProperty, value);
        }

        #region IRichTextPainter Members

        public void Paint(C1PaintingContext context)
        {
            // Without a target element or a template there is nothing to draw, so the painter
            // returns quietly.
            if (Element == null || ResizeTemplate == null)
            {
                return;
            }
            // An element that has no view in the view manager yields null here, and nothing is
            // painted.
            C1TextElementView view = context.ViewManager.GetView(Element);
            if (view == null)
            {
                return;
            }

            var origin = view.Origin;
            // Views that start above the presenter's Top are skipped. For example, with origin.Y
            // at 40 and Top at 100 the method returns without painting.
            if (origin.Y < context.Presenter.Top)
            {
                return;
            }
            if (_resize == null)
            {
                _resize = (FrameworkElement)ResizeTemplate.LoadContent();
            }
            // The resize element takes the view's desired size and is painted unclipped at the
            // view's origin, so it covers the element exactly.
            _resize.Width = view.DesiredSize.Width;
            _resize.Height = view.DesiredSize.Height;
            context.Paint(origin.X, origin.Y, false, _resize);
        }

        /// <summary>
        /// This painter draws only through the presenter, so its inline pass adds nothing to line
        /// canvases.
        /// </summary>
        public void PaintInline(C1PaintingContext context, C1Line line)
        {

        }

        public event EventHandler<RichTextPainterChangeEventArgs> PainterChanged;

        #endregion
    }
}
