/*
 * Draws a solid blue vertical bar, 3 units wide, at the text pointer held in Position. Assigning a
 * new pointer raises PainterChanged for the old pointer and then the new one, so both spots can be
 * redrawn. Paint is empty; all drawing happens line by line in PaintInline. That method finds the
 * leaf fragment holding the pointer and measures how far into it the pointer lies.
 */
using System;
using System.Windows.Documents;
using System.Windows.Media;
using C1.Phone.RichTextBox.Documents;
using System.Windows.Shapes;

namespace C1.Phone.RichTextBox
{
    internal class DragCaretPainter : IRichTextPainter
    {
        private C1TextPointer _position;

        public C1TextPointer Position
        {
            get { return _position; }
            set
            {
                // Assigning an equal pointer raises nothing. The handler check comes first because
                // OnPainterChanged invokes the event without testing it.
                if (_position != value)
                {
                    var prev = _position;
                    _position = value;

                    if (PainterChanged != null)
                    {
                        OnPainterChanged(prev);
                        OnPainterChanged(_position);
                    }
                }
            }
        }

        public void Paint(C1PaintingContext context)
        {
        }

        public void PaintInline(C1PaintingContext context, C1Line line)
        {
            if (Position == null)
            {
                return;
            }

            foreach (var fragment in line.Fragments)
            {
                var placeholderRange = new C1TextRange(fragment.Start, fragment.End);
                if (fragment.Element.IsLeaf && placeholderRange.Intersects(new C1TextRange(Position)))
                {
                    // avoid duplication with the next or previous line
                    if ((line.Next == null || Position != line.Next.Start || Position.LogicalDirection == LogicalDirection.Backward) &&
                       (line.Previous == null || Position != line.Previous.End || Position.LogicalDirection == LogicalDirection.Forward))
                    {
                        // Past the check, a pointer sitting on a line break is drawn on one line
                        // only: the next line when its direction is Forward, the previous one when
                        // Backward.
                        double x = fragment.RelativeLeft;
                        // If the pointer is in another element, the bar stays at the fragment's
                        // left edge. Otherwise the width of the text from the fragment start to
                        // the pointer is added, e.g. left 12 plus a measured 30 gives x 42.
                        if (Position.Element == fragment.Element)
                        {
                            x += fragment.Measure(fragment.Start.Offset, Position.Offset);
                        }

                        var line2 = new Line
                        {
                            Stroke = new SolidColorBrush(Color.FromArgb(0xFF, 0x1B, 0xA1, 0xE2)),
                            StrokeThickness = 3,
                            X1 = Math.Round(x),
                            X2 = Math.Round(x),
                            Y1 = fragment.RelativeTop,
                            Y2 = fragment.RelativeTop + fragment.Height
                        };

                        // Zero offsets because the coordinates are already relative to the line.
                        // The break stops after the first matching fragment, so the bar is drawn
                        // once per line.
                        context.PaintInline(line, 0, 0, C1PaintLayer.AboveText, line2);

                        break;
                    }
                }
            }
        }

        public event EventHandler<RichTextPainterChangeEventArgs> PainterChanged;

        /// <summary>
        /// A null pointer is skipped, so the first assignment, or clearing Position, raises just
        /// one event.
        /// </summary>
        private void OnPainterChanged(C1TextPointer position)
        {
            if (position != null)
            {
                PainterChanged(this, new RichTextPainterChangeEventArgs(new C1TextRange(position)));
            }
        }
    }
}
