using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
  /// <summary>
  /// Lays items out in a uniform tile grid. In Vertical orientation items fill rows left to right
  /// and wrap downward; in Horizontal orientation they fill columns top to bottom and wrap to the
  /// right.
  /// </summary>
  public class C1TileListBoxPanel : C1ListViewerPanel
	{
    private int _columnsCount = 1;

    private double ActualItemWidth
    {
      get
      {
        // When the measured size is infinite along an axis, the estimated item size is used
        // instead, so cell arithmetic never gets an infinite width.
        return (!Double.IsInfinity(MeasureSize.Width) ? MeasureSize.Width : EstimatedItemSize.Width);
      }
    }

    private double ActualItemHeight
    {
      get
      {
        return (!Double.IsInfinity(MeasureSize.Height) ? MeasureSize.Height : EstimatedItemSize.Height);
      }
    }
    public int VisibleColumnsCount
    {
      get
      {
        return _columnsCount;
      }
    }

    public override int GetIndexAt(Point point)
    {
      int itemsCount = Owner.Items.Count;
      point = new Point(point.X - Padding.Left, point.Y - Padding.Top);
      // Maps a point to a cell after removing the padding. Column and row are clamped to the last
      // row or column slot, and the result is clamped to the range from zero to itemsCount minus
      // one, so any point returns a valid index.
      int row = (int)Math.Floor(point.Y / ActualItemHeight);
      int column = (int)Math.Floor(point.X / ActualItemWidth);

      if (Orientation == Orientation.Vertical)
      {
        return Math.Max(0, Math.Min(itemsCount - 1, row * _columnsCount + Math.Min(_columnsCount - 1, column)));
      }
      else
      {
        return Math.Max(0, Math.Min(itemsCount - 1, column * _columnsCount + Math.Min(_columnsCount - 1, row)));
      }
    }

    protected override Size CalculateExtentSize()
    {
      int itemsCount = Owner.Items.Count;
      Size size;

      if (this.Orientation == Orientation.Vertical)
      {
        // The number of rows is rounded up. For example, 10 items in 3 columns take 4 rows.
        size = new Size(ActualItemWidth * _columnsCount, ActualItemHeight * Math.Ceiling((double)itemsCount / _columnsCount));
      }
      else
      {
        size = new Size(ActualItemWidth * Math.Ceiling((double)itemsCount / _columnsCount), ActualItemHeight * _columnsCount);
      }

      return new Size(size.Width + Padding.Left + Padding.Right, size.Height + Padding.Top + Padding.Bottom);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
      if (Owner == null)
      {
        return new Size();
      }

      if (this.Orientation == Orientation.Vertical)
      {
        // The column count comes from the viewer's actual size, not availableSize, and is always
        // at least one. For example, a width of 480 with 20 padding and 100-wide items gives 4
        // columns.
        _columnsCount = Math.Max(1, (int)Math.Floor((ScrollViewer.ActualWidth - (Padding.Left + Padding.Right)) / ActualItemWidth));
      }
      else
      {
        _columnsCount = Math.Max(1, (int)Math.Floor((ScrollViewer.ActualHeight - (Padding.Top + Padding.Bottom)) / ActualItemHeight));
      }
      // The count has to be ready before the base measure runs, since the extent calculation reads
      // it.
      return base.MeasureOverride(availableSize);
    }

    /// <summary>
    /// Left empty so that each item's measured size has no effect on the fixed cell grid.
    /// </summary>
    protected override void AfterItemMeasure(int index, Size desiredSize)
    {
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
      foreach (UIElement child in Children)
      {
        int itemIndex = GeneratorForPanel.IndexFromContainer(child);
        int row, column;

        if (this.Orientation == Orientation.Vertical)
        {
          // For example, item 7 in a 3-column vertical grid sits at row 2, column 1.
          row = (int)Math.Floor((double)itemIndex / _columnsCount);
          column = itemIndex % _columnsCount;
        }
        else
        {
          row = itemIndex % _columnsCount;
          column = (int)Math.Floor((double)itemIndex / _columnsCount);
        }

        var position = ConvertToLayoutCoordinates(new Point(Padding.Left + column * ActualItemWidth, Padding.Top + row * ActualItemHeight));

        // Each child gets exactly one cell, whatever size it asked for during measure.
        child.Arrange(new Rect(position, new Point(position.X + ActualItemWidth, position.Y + ActualItemHeight)));
      }

      return finalSize;
    }
	}
}
