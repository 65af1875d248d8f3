namespace C1.Phone.RichTextBox
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;

  /// <summary>
  /// A source that is used within a presenter to paint the elements. Each C1RichTextPages displayed within a scroll panel normally
  /// has it's own source. When paging is used, the C1RichTextPresenter is instantiated per page and displays a portion of the
  /// page as calculated by the paginator.
  /// </summary>
  public class C1RichTextPresenterSource
  {
    /// <summary>
    /// The set of all elements that have been painted by the presenter.
    /// </summary>
    private Dictionary<UIElement, bool> _paintedElements;
    /// <summary>
    /// The next paint ordering to use, can be used as Canvas.ZPosition.
    /// </summary>
    private int _paintOrder;
    /// <summary>
    /// The current Canvas object that is being used to draw elements on.
    /// </summary>
    private Canvas _currentCanvas;

    /// <summary>
    /// The desired output size that was last calculated. This value is used to determine if the current clip region can be reused.
    /// </summary>
    private Size _desiredSize;

    /// <summary>
    /// Schduled to call paint.
    /// </summary>
    bool _needsRepaint = true;

    /// <summary>
    /// Constructor.
    /// </summary>
    internal C1RichTextPresenterSource(C1RichTextViewManager viewManager, int index)
    {
      this.Index = index;
      this.ViewManager = viewManager;
      this.NeedsLayout = true;
    }

    /// <summary>
    /// Gets the index of the page. The index corresponds to the paginator index.
    /// </summary>
    public int Index { get; private set; }

    /// <summary>
    /// Gets the view manager that pages Presenter.
    /// </summary>
    public C1RichTextViewManager ViewManager { get; private set; }

    /// <summary>
    /// Gets or sets the vertical offset of the presenter on the viewport. The left/horizontal offset is assumed to always be zero,
    /// or in other words the presentes are left aligned.
    /// </summary>
    public double Top { get; internal set; }

    /// <summary>
    /// The presenters, one per page, which can be paged or non-paged.
    /// </summary>
    internal C1RichTextPresenter Instance { get; set; }

    /// <summary>
    /// The size of the available area for the current presenter that is measured.
    /// </summary>
    internal Size AvailableSize { get; set; }

    /// <summary>
    /// Gets or sets whether the source needs to be measured and/or rendered.
    /// </summary>
    internal bool NeedsLayout { get; set; }

    /// <summary>
    /// Releases all resources associated with the source.
    /// </summary>
    internal void Dispose() 
    {
      this.ViewManager = null;
    }

    /// <summary>
    /// Measures the page.
    /// </summary>
    internal Size Measure(Size availableSize)
    {
      // The previous size is kept so a change can be detected; sizes are floored so sub-pixel
      // jitter such as 480.4 versus 480.7 (both 480) does not force a new layout.
      var emptyAvailableSize = this.AvailableSize;
      this.AvailableSize = new Size(Math.Floor(availableSize.Width), Math.Floor(availableSize.Height));
      if (emptyAvailableSize != this.AvailableSize)
      {
        this.NeedsLayout = true;
        // With several presenters a size change only marks this source for layout and reports zero
        // size, leaving the real measure to a later pass.
        if (this.ViewManager != null && !this.ViewManager.SinglePresenter)
        {
          return new Size();
        }
      }

      // Any measure, even one that reuses the layout, requires the next arrange to repaint.
      _needsRepaint = true;

      if (this.ViewManager != null)
      {
        _desiredSize = this.ViewManager.PresenterMeasure(this, this.NeedsLayout);
        // The layout flag is cleared only after the view manager has measured with it, so a forced
        // layout is passed through exactly once.
        this.NeedsLayout = false;
        return _desiredSize;
      }
      return new Size();
    }

    /// <summary>
    /// Requests a paint on the dispatcher.
    /// </summary>
    internal void SchedulePaint()
    {
      _needsRepaint = true;
      if (this.Instance != null)
      {
        // The arrange is queued on the dispatcher instead of being done at once, so several
        // requests in one pass lead to a single arrange that calls Paint.
        this.Instance.Dispatcher.BeginInvoke(() =>
        {
          this.Instance.InvalidateArrange();
        });
      }
    }

    /// <summary>
    /// Renders the page.
    /// </summary>
    internal void Paint(Rect viewport, Canvas canvas)
    {
      // While any layout is pending, painting would use stale positions, so every presenter is
      // asked to measure again and nothing is drawn in this pass.
      if (this.NeedsLayout && this.ViewManager != null)
      {
        foreach (var presenter in this.ViewManager.Presenters)
        {
          if (presenter.Instance != null)
          {
            presenter.Instance.InvalidateMeasure();
          }
        }
        return;
      }

      // The painted set and canvas are only set for the length of this call; the element Paint
      // overload does nothing outside it.
      if (this.ViewManager != null && _needsRepaint && viewport.Height > 0.0)
      {
        _paintedElements = new Dictionary<UIElement, bool>();
        _paintOrder = 0;
        _currentCanvas = canvas;
        this.ViewManager.Paint(this, viewport);

        // Remove any elements that where not used.
        var children = canvas.Children.OfType<UIElement>().ToList();
        foreach (var child in children)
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
      // Cleared even when nothing was drawn, such as a zero-height viewport, so a later paint
      // needs a new measure or SchedulePaint.
      _needsRepaint = false;
    }

    /// <summary>
    /// Called when the last rendered layout has been updated.
    /// </summary>
    internal void LayoutUpdated()
    {
      if (this.ViewManager != null)
      {
        this.ViewManager.PresenterLayoutUpdated();
      }
    }

    /// <summary>
    /// Paints an element at the specified offset on the current canvas.
    /// </summary>
    internal void Paint(double left, double top, bool clip, FrameworkElement element)
    {
      if (_currentCanvas != null && _paintedElements != null)
      {
        // Elements are given in page coordinates; subtracting Top makes them relative to this
        // presenter, e.g. top 1200 with Top 1000 gives 200.
        var localTop = top - this.Top;
        if (clip)
        {
          var clipRectangle = element.Clip as RectangleGeometry;
          if (clipRectangle == null)
          {
            element.Clip = clipRectangle = new RectangleGeometry();
          }
          // The clip is in the element's own coordinates, so it is shifted by the negative offset
          // to match the presenter area at the canvas origin.
          clipRectangle.Rect = new Rect(-left, -localTop, _desiredSize.Width, _desiredSize.Height);
        }
        // Z order follows paint order, so later elements draw above earlier ones.
        element.SetValue(Canvas.ZIndexProperty, _paintOrder++);
        element.SetValue(Canvas.LeftProperty, left);
        element.SetValue(Canvas.TopProperty, localTop);
        var parent = element.Parent;
        if (parent != _currentCanvas)
        {
          // An element can have only one parent, so it is taken out of its old panel before being
          // added here.
          if (parent is Panel panel)
          {
            panel.Children.Remove(element);
          }
          _currentCanvas.Children.Add(element);
        }
        // Marks the element as used so the cleanup after painting keeps it.
        _paintedElements[element] = true;
      }
    }

    /// <summary>
    /// Invalidates the measure so that the next measure is forced.
    /// </summary>
    internal void InvalidateMeasure()
    {
      this.NeedsLayout = true;
      if (this.Instance != null)
      {
        this.Instance.InvalidateMeasure();
      }
    }
  }
}
