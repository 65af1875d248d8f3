/*
 * Stacks children from top to bottom, giving each a share of the available height. Measuring
 * starts with equal shares and lets a child that needs less hand its leftover to the rest.
 * Arranging then places each child at its desired height across the full width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace FennoRa.DataGrid.Filters
{
  public class DataGridFilterListPanel : Panel
  {
    protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
    {
      double remainingHeight = availableSize.Height;
      Queue<FrameworkElement> queue = new Queue<FrameworkElement>(Children.Cast<FrameworkElement>());
      Queue<FrameworkElement> aux = new Queue<FrameworkElement>();
      // Example with a height of 300 and three children: the shares start at 100. A child wanting
      // 40 leaves 260 for two, so each gets 130. A child wanting 200 is set aside. A child wanting
      // 50 leaves 210, and the set-aside child is measured again at 210.
      double share = remainingHeight / queue.Count;

      while (queue.Count > 0)
      {
        FrameworkElement child = queue.Dequeue();
        child.Measure(new System.Windows.Size(availableSize.Width, share));
        if (child.DesiredSize.Height < share)
        {
          queue = new Queue<FrameworkElement>(queue.Concat(aux));
          aux.Clear();
          if (queue.Count > 0)
          {
            remainingHeight = remainingHeight - child.DesiredSize.Height;
            share = remainingHeight / queue.Count;
          }
        }
        else
        {
          aux.Enqueue(child);
        }
      }

      #region Calculate Size
      double total_width = 0;
      double total_height = 0;


      foreach (FrameworkElement item in Children)
      {
        total_height += item.DesiredSize.Height;
        total_width = Math.Max(total_width, item.DesiredSize.Width);
      }
      #endregion

      return new System.Windows.Size(Math.Min(total_width, availableSize.Width), Math.Min(total_height, availableSize.Height));
    }

    protected override Size ArrangeOverride(Size finalSize)
    {

      #region Arrange and Paint
      double total = 0;
      foreach (FrameworkElement item in Children)
      {
        double h = item.DesiredSize.Height;
        item.Arrange(new Rect(
          0,
          total,
          finalSize.Width,
          h));
        total += h;
      }
      #endregion

      return finalSize;
    }
  }
}
