/*
 * Paints a thick vertical caret line at a text position, drawing only during the inline pass.
 * Setting Position raises PainterChanged for both the old and the new position so that both places
 * are repainted.
 */
using System;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    internal class DragCaretPainter : IRichTextPainter
    {
        private C1TextPointer _position;
        public C1TextPointer Position
        {
            get
            {
                return _position;
            }
            set
            {
                // PainterChanged is checked here because OnPainterChanged raises it without a null
                // check. A null old or new position raises nothing.
                if (_position != value)
                {
                    C1TextPointer oldValue = _position;
                    _position = value;

                    if (PainterChanged != null)
                    {
                        OnPainterChanged(oldValue);
                        OnPainterChanged(_position);
                    }
                }
            }
        }

        public event EventHandler<RichTextPainterChangeEventArgs> PainterChanged;

        public void Paint(C1PaintingContext context)
        {
        }

        public void PaintInline(C1PaintingContext context, C1Line line)
        {
            if (this.Position == null)
            {
                return;
            }
            foreach (C1LineFragment fragment in line.Fragments)
            {
                var range = new C1TextRange(fragment.Start, fragment.End);
                if (fragment.Element.IsLeaf && range.Intersects(new C1TextRange(Position)))
                {
                    // Make sure, there is not paint both prev line and next line when caret position between the two lines.
                    if ((line.Next != null && Position == line.Next.Start && Position.LogicalDirection != LogicalDirection.Backward) ||
                        (line.Previous != null && Position == line.Previous.End && Position.LogicalDirection != LogicalDirection.Forward))

                    {
                        continue;
                    }
                    // x starts at the fragment's left edge. When the caret sits in this fragment's
                    // element, x adds the width measured from the fragment start to the caret
                    // offset.
                    double x = fragment.RelativeLeft;
                    if (Position.Element == fragment.Element)
                    {
                        x += fragment.Measure(fragment.Start.Offset, Position.Offset);
                    }
                    var foreground = new SolidColorBrush(Color.FromArgb(255, 27, 161, 226));
                    // Both ends share one rounded x, so the line is vertical, falls on a whole
                    // unit and spans the fragment's height.
                    var caret = new Line { Stroke = foreground, StrokeThickness = 3, X1 = Math.Round(x), X2 = Math.Round(x), Y1 = fragment.RelativeTop, Y2 = fragment.RelativeTop + fragment.Height };
                    context.PaintInline(line, 0, 0, C1PaintLayer.AboveText, caret);
                    // Only the first matching fragment in the line is painted.
                    break;
                }
            }
        }

        private void OnPainterChanged(C1TextPointer position)
        {
            if (position != null)
            {
                this.PainterChanged(this, new RichTextPainterChangeEventArgs(new C1TextRange(position)));
            }
        }
    }
}
