/*
 * Draws a dotted vertical marker at one text position, set through Position. Changing Position
 * raises PainterChanged once for the old and once for the new position, skipping null, so both
 * places get repainted. PaintInline then draws the marker into the line that owns the position,
 * and Paint draws nothing.
 */
using System;
using FennoRa.RichTextBox.Documents;
using System.Windows.Shapes;

namespace FennoRa.RichTextBox
{
  internal class PlaceholderPainter : IRichTextPainter
  {
    private C1TextPointer _position;

    public event EventHandler<RichTextPainterChangeEventArgs> PainterChanged;

    public C1TextPointer Position
    {
      get { return _position; }
      set
      {
        if (_position != value)
        {
          C1TextPointer oldPosition = _position;
          _position = value;
          if (PainterChanged != null)
          {
            this.OnPainterChanged(oldPosition);
            this.OnPainterChanged(_position);
          }
        }
      }
    }

    public void Paint(C1PaintingContext context)
    {
    }

    public void PaintInline(C1PaintingContext context, C1Line line)
    {
      if (this.Position == null)
        return;
      foreach (C1LineFragment fragment in line.Fragments)
      {
        C1TextRange fragmentRange = new C1TextRange(fragment.Start, fragment.End);
        if (fragment.Element.IsLeaf && fragmentRange.Intersects(new C1TextRange(this.Position)))
        {
          // A position on the boundary between two lines belongs to the next line when its
          // direction is Forward and to the previous line when it is Backward. This way the marker
          // appears on only one line.
          if (line.Next != null && this.Position == line.Next.Start
              && this.Position.LogicalDirection == System.Windows.Documents.LogicalDirection.Forward)
            continue;
          if (line.Previous != null && this.Position == line.Previous.End
              && this.Position.LogicalDirection == System.Windows.Documents.LogicalDirection.Backward)
            continue;
          // X is the fragment's left edge plus the measured width of its text up to the position.
          // In right-to-left lines it is mirrored from the line's total width minus the
          // punctuation width, and it is rounded to whole pixels.
          double left = fragment.RelativeLeft;
          if (this.Position.Element == fragment.Element)
            left += fragment.Measure(fragment.Start.Offset, this.Position.Offset);
          var line1 =
            new Line
              {
                Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black),
                StrokeThickness = 2,
                StrokeDashArray = new System.Windows.Media.DoubleCollection { 1, 1 },
                X1 = line.IsRTL ? Math.Round(line.TotalWidth - left - line.PunctuationWidth) : Math.Round(left),
                X2 = line.IsRTL ? Math.Round(line.TotalWidth - left - line.PunctuationWidth) : Math.Round(left),
                Y1 = fragment.RelativeTop,
                Y2 = fragment.RelativeTop + fragment.Height
              };
          context.PaintInline(line, 0, 0, C1PaintLayer.AboveText, line1);
          break;
        }
      }
    }

    private void OnPainterChanged(C1TextPointer position)
    {
      if (position != null)
        this.PainterChanged(
          this,
          new RichTextPainterChangeEventArgs(new C1TextRange(position)));
    }
  }
}
