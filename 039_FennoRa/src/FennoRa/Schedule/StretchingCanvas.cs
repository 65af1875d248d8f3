/*
 * A WPF panel that places each non-null child at its attached Left and Top offsets, like a Canvas,
 * but widens the child to at least the panel's current width. Children are measured with unbounded
 * space, so their desired sizes drive the arrangement. Changing a child's Left or Top, or resizing
 * the panel, starts a new arrange pass. The panel asks for no size of its own and returns whatever
 * arrange size it is given.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
namespace FennoRa.Schedule {
  public class StretchingCanvas : Panel {
    /// <summary>
    /// The default of positive infinity counts as unset: ArrangeOverride turns infinite and NaN
    /// offsets into 0.
    /// </summary>
    public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(StretchingCanvas), new PropertyMetadata(double.PositiveInfinity, new PropertyChangedCallback(StretchingCanvas.OnPositioningChanged)));
    public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(StretchingCanvas), new PropertyMetadata(double.PositiveInfinity, new PropertyChangedCallback(StretchingCanvas.OnPositioningChanged)));
    private static System.Windows.Size infiniteSize = new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity);
    public static double GetTop(UIElement element) {
      if (element == null)
        throw new ArgumentNullException("element");
      return (double)element.GetValue(StretchingCanvas.TopProperty);
    }

    public static void SetTop(UIElement element, double length) {
      if (element == null)
        throw new ArgumentNullException("element");
      element.SetValue(StretchingCanvas.TopProperty, (object)length);
    }

    public static double GetLeft(UIElement element) {
      if (element == null)
        throw new ArgumentNullException("element");
      return (double)element.GetValue(StretchingCanvas.LeftProperty);
    }

    public static void SetLeft(UIElement element, double length) {
      if (element == null)
        throw new ArgumentNullException("element");
      element.SetValue(StretchingCanvas.LeftProperty, (object)length);
    }

    private static void OnPositioningChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      UIElement uiElement = d as UIElement;
      if (uiElement == null)
        return;
      // Only the direct visual parent is checked, so a change on an element inside some other
      // panel is ignored.
      StretchingCanvas parent = VisualTreeHelper.GetParent(uiElement) as StretchingCanvas;
      if (parent == null)
        return;
      parent.InvalidateArrange();
    }

    public StretchingCanvas() {
      // Arrange reads ActualWidth, so arranging again after each size change lets children pick up
      // the new width.
      this.SizeChanged += (s, e) => this.InvalidateArrange();
    }

    protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeSize) {
      foreach (UIElement child in this.Children) {
        if (child != null) {
          double x = 0.0;
          double y = 0.0;
          double left = StretchingCanvas.GetLeft(child);
          if (!double.IsNaN(left) && !double.IsInfinity(left))
            x = left;
          double top = StretchingCanvas.GetTop(child);
          if (!double.IsNaN(top) && !double.IsInfinity(top))
            y = top;
          // Example: with an ActualWidth of 300, a child that wants 120x40 is arranged at 300x40,
          // while a child that wants 450 keeps 450. Height is never stretched.
          System.Windows.Size finalSize = new System.Windows.Size(Math.Max(this.ActualWidth, child.DesiredSize.Width), child.DesiredSize.Height);
          child.Arrange(new Rect(new Point(x, y), finalSize));
        }
      }
      return arrangeSize;
    }

    protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint) {
      foreach (UIElement child in this.Children) {
        if (child != null)
          child.Measure(StretchingCanvas.infiniteSize);
      }
      // Returning an empty size means the panel requests no space, so its size comes from its
      // parent's layout.
      return new System.Windows.Size();
    }
  }
}
