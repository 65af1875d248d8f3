/*
 * Holds per-presenter layout and paint state for a view manager and routes measure and paint
 * requests to it. Measure floors the available size and passes NeedsLayout to the view manager's
 * PresenterMeasure; a size change with several presenters just flags layout and returns an empty
 * size. Painting runs as a session: Paint(viewport, canvas) opens it, elements placed through
 * Paint(left, top, clip, element) while it is open are kept, and all other canvas children are
 * removed afterward. NeedsLayout and the repaint flag decide whether a pass does any work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// This class represents a C1RichTextViewManager's presenter.
    /// </summary>
    /// <remarks>
    /// Each C1RichTextPresenterSource
    /// class contains data for a presenter.
    /// </remarks>
    public class C1RichTextPresenterSource
    {
        #region ** privates

        /// <summary>
        /// Elements placed during the current paint session; non-null only inside Paint(viewport,
        /// canvas).
        /// </summary>
        private Dictionary<UIElement, bool> _paintedElements;
        /// <summary>
        /// Counter used as Canvas.ZIndex, so elements placed later in a session draw above earlier
        /// ones.
        /// </summary>
        private int _paintOrder;
        private Canvas _currentCanvas;
        /// <summary>
        /// Size last returned by the view manager; it also sizes the clip rectangle.
        /// </summary>
        private Size _desiredSize;
        /// <summary>
        /// Starts true so the first Paint draws.
        /// </summary>
        private bool _needsRepaint = true;
        #endregion

        #region ** constructor

        internal C1RichTextPresenterSource(C1RichTextViewManager viewManager, int index)
        {
            Index = index;
            ViewManager = viewManager;
            // A new presenter has never been laid out.
            NeedsLayout = true;
        }
        #endregion

        #region ** public properties

        /// <summary>
        /// Index of the presenter.
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// View manager that owns presenter.
        /// </summary>
        public C1RichTextViewManager ViewManager { get; private set; }

        /// <summary>
        /// Top of the presenter in content coordinates.
        /// </summary>
        public double Top { get; internal set; }
        #endregion

        #region ** internal properties
        internal C1RichTextPresenter Instance { get; set; }
        internal Size AvailableSize { get; set; }
        internal bool NeedsLayout { get; set; }
        #endregion

        #region ** internal methods

        /// <summary>
        /// With the view manager detached, Measure returns an empty size and Paint skips drawing.
        /// </summary>
        internal void Dispose()
        {
            ViewManager = null;
        }

        internal Size Measure(Size availableSize)
        {
            var oldAvailableSize = this.AvailableSize;
            // Flooring means fractional changes such as 100.2 to 100.7 keep the same size and do
            // not force layout.
            this.AvailableSize = new Size(Math.Floor(availableSize.Width), Math.Floor(availableSize.Height));
            if (oldAvailableSize != AvailableSize)
            {
                NeedsLayout = true;
                // With several presenters, a resized one reports an empty size and keeps
                // NeedsLayout set for a later measure pass.
                if (ViewManager != null && !ViewManager.SinglePresenter)
                {
                    return new Size();
                }
            }
            _needsRepaint = true;
            if (ViewManager != null)
            {
                _desiredSize = ViewManager.PresenterMeasure(this, NeedsLayout);
                // Layout counts as done once the view manager has measured with the flag.
                this.NeedsLayout = false;
                return _desiredSize;
            }
            return new Size();
        }

        internal void SchedulePaint()
        {
            _needsRepaint = true;
            if (Instance != null)
            {
                // The arrange is queued on the presenter's dispatcher rather than run now.
                Instance.Dispatcher.BeginInvoke(() => Instance.InvalidateArrange());
            }
        }

        internal void Paint(Rect viewport, Canvas canvas)
        {
            // A pending layout invalidates every presenter's measure and skips painting; returning
            // here keeps _needsRepaint set, so a later pass paints.
            if (NeedsLayout && ViewManager != null)
            {
                foreach (var source in ViewManager.Presenters)
                {
                    if (source.Instance != null)
                    {
                        source.Instance.InvalidateMeasure();
                    }
                }
                return;
            }
            // A zero-height viewport paints nothing, but the repaint flag is still cleared below.
            if (ViewManager != null && _needsRepaint && viewport.Height > 0.0)
            {
                this._paintedElements = new Dictionary<UIElement, bool>();
                _paintOrder = 0;
                _currentCanvas = canvas;
                ViewManager.Paint(this, viewport);
                // Children are copied to a list because removing them while enumerating Children
                // would change the collection.
                foreach (var child in ((IEnumerable<UIElement>)canvas.Children).OfType<UIElement>().ToList())
                {
                    if (!_paintedElements.ContainsKey(child))
                    {
                        canvas.Children.Remove(child);
                    }
                }
                canvas.InvalidateArrange();
                _paintedElements = null;
                _currentCanvas = null;
            }
            _needsRepaint = false;
        }

        internal void LayoutUpdated()
        {
            if (ViewManager != null)
            {
                ViewManager.PresenterLayoutUpdated();
            }
        }

        internal void Paint(double left, double top, bool clip, FrameworkElement element)
        {
            if (_currentCanvas != null && _paintedElements != null)
            {
                // Converts from content coordinates to canvas coordinates; with Top 500, an
                // element at 620 lands at 120.
                top -= Top;
                if (clip)
                {
                    RectangleGeometry rectangle = element.Clip as RectangleGeometry;
                    if (rectangle == null)
                    {
                        element.Clip = rectangle = new RectangleGeometry();
                    }
                    // The clip is offset by the element's position so it covers the presenter
                    // area: with left 30, top 120 and a 400x300 size, it spans (-30,-120) to
                    // (370,180) in element coordinates.
                    rectangle.Rect = new Rect(-left, -top, _desiredSize.Width, _desiredSize.Height);
                }
                element.SetValue(Canvas.ZIndexProperty, _paintOrder++);
                element.SetValue(Canvas.LeftProperty, left);
                element.SetValue(Canvas.TopProperty, top);
                var parent = element.Parent;
                // An element can have only one parent panel, so it is detached from another Panel
                // before joining this canvas.
                if (parent != _currentCanvas)
                {
                    var parentPanel = parent as Panel;
                    if (parentPanel != null)
                    {
                        parentPanel.Children.Remove(element);
                    }
                    _currentCanvas.Children.Add(element);
                }
                // Marks the element as kept so the cleanup in Paint(viewport, canvas) leaves it in
                // place.
                _paintedElements[element] = true;
            }
        }

        internal void InvalidateMeasure()
        {
            // Layout is flagged even without an instance, so the next Measure passes it on.
            NeedsLayout = true;
            if (Instance != null)
            {
                Instance.InvalidateMeasure();
            }
        }
        #endregion
    }
}
