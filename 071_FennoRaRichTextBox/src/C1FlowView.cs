/*
 * Lays out a block element's content as an ordered list of lines and answers all geometry
 * questions from that list. Layout walks text pointers from the content start to the end. It
 * reuses lines that are still valid, builds others with FlowLine, and drops old lines that a new
 * line has covered. Hit testing, caret rectangles and line navigation locate a line with
 * Algorithms.FindValue, by vertical band or by Start/End, and then hand the rest to the line or to
 * a child view. InvalidateLayout marks lines stale so the next Layout rebuilds them. Cached widths
 * are recomputed lazily after each layout, and painting draws only the lines in the viewport.
 */
using FennoRa.RichTextBox.Documents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// Represents a visual representation of <see cref="C1FlowView"/> class.
    /// </summary>
    public class C1FlowView : C1TextElementView
    {
        /// <summary>
        /// Kept in document order by Layout, which also links neighbours through Previous and Next;
        /// every lookup below relies on that order.
        /// </summary>
        private List<C1Line> _lines;
        private double _minimumWidth;
        private double _preferredWidth;
        /// <summary>
        /// Starts true so the first width query computes; Layout sets it back to true whenever
        /// lines change.
        /// </summary>
        private bool _invalidWidths = true;

        /// <summary>
        /// Creates an instance of the <see cref="C1FlowView"/> class.
        /// </summary>
        /// <param name="viewManager">Sets the <see cref="ViewManager"/> property.</param>
        /// <param name="element">Sets the element that will be be represented visually in this view.</param>
        public C1FlowView(C1RichTextViewManager viewManager, C1TextElement element)
            : base(viewManager, element)
        {
            _lines = new List<C1Line>();
        }

        /// <summary>
        /// Gets an enumeration of <see cref="C1Line"/>s that are generated from <see cref="C1FlowView.Element"/>.
        /// </summary>
        public IEnumerable<FennoRa.RichTextBox.C1Line> Lines
        {
            get { return this._lines; }
        }

        /// <summary>
        /// Gets the preferred width of the entire element.
        /// Width of longest line.
        /// </summary>
        internal override double PreferredWidth
        {
            get
            {
                // Lazy recomputation: the width getters share one flag, so either getter refreshes
                // both cached widths.
                if (this._invalidWidths)
                {
                    this.UpdateWidths();
                    this._invalidWidths = false;
                }

                return this._preferredWidth;
            }
        }

        /// <summary>
        /// Gets the minimum width of the entire element.
        /// Width of widest fragment or widest shape.
        /// </summary>
        internal override double MinimumWidth
        {
            get
            {
                if (this._invalidWidths)
                {
                    this.UpdateWidths();
                    this._invalidWidths = false;
                }

                return this._minimumWidth;
            }
        }

        /// <summary>
        /// The minimum width is the widest run of text fragments between two line-break
        /// opportunities, or the widest nested block's own minimum. The preferred width is the
        /// widest sum of line widths between forced breaks. For example, a soft-wrapped line of
        /// TotalWidth 40 followed by a force-broken line of 30 gives a preferred width of 70.
        /// </summary>
        private void UpdateWidths()
        {
            this._preferredWidth = this._minimumWidth = 0;
            double preferredChunkWidth = 0, minChunkWidth = 0;
            C1LineFragment lastFragment = null;
            foreach (C1Line line in this._lines)
            {
                foreach (C1LineFragment fragment in line.Fragments)
                {
                    // lastFragment carries over from the previous line, so break opportunities are
                    // also checked across line boundaries, not only within a line.
                    if (lastFragment != null && C1Line.IsLineBreakOpportunity(lastFragment, fragment))
                    {
                        this._minimumWidth = Math.Max(this._minimumWidth, minChunkWidth);
                        minChunkWidth = 0;
                    }

                    // A nested block fragment contributes its view's own minimum and ends the
                    // current text run, so text on either side is measured separately.
                    if (fragment.Element is C1Block)
                    {
                        // for shapes
                        this._minimumWidth = Math.Max(fragment.View.MinimumWidth, this._minimumWidth);
                        minChunkWidth = 0;
                    }
                    else
                    {
                        minChunkWidth += fragment.Width;
                    }

                    lastFragment = fragment;
                }
                // for shapes
                if (lastFragment.Element is C1Block)
                {
                    // A line ending in a block replaces the running sum with the block's preferred
                    // width instead of adding to it.
                    preferredChunkWidth = lastFragment.View.PreferredWidth;
                }
                else
                {
                    preferredChunkWidth += line.TotalWidth;
                }
                // Only forced breaks end a preferred chunk; soft-wrapped lines are summed as if
                // the text were laid out on one unbroken line.
                if (line.ForceBreak)
                {
                    this._preferredWidth = Math.Max(preferredChunkWidth, this._preferredWidth);
                    preferredChunkWidth = 0;
                }
            }
            // Flush the last chunks, which have no forced break after them.
            this._preferredWidth = Math.Max(preferredChunkWidth, this._preferredWidth);
            this._minimumWidth = Math.Max(minChunkWidth, this._minimumWidth);
        }

        /// <summary>
        /// Gets the <see cref="C1Line"/>s that overlap the vertical space between top and bottom
        /// that are positioned relative to <see cref="C1FlowView.Origin" />.
        /// </summary>
        /// <param name="top">Top of the vertical space.</param>
        /// <param name="bottom">Bottom of the vertical space.</param>
        /// <returns>A List of C1Lines that extend through the viewport.</returns>
        public IEnumerable<C1Line> GetLinesBetween(double top, double bottom)
        {
            // only render visible lines
            foreach (C1Line line in Algorithms.FindRange<C1Line, double>(this._lines, i => i.Top, i => i.Top + i.Height, top, bottom))
            {
                // ignore lines with a Height = 0, but handle empty paragraphs
                if (line.Top + line.Height > top || line.Height == 0)
                {
                    // Lazily yielded; the check above drops a line whose bottom sits exactly on
                    // top while still keeping zero-height lines.
                    yield return line;
                }
            }
        }

        #region Point Hit Test - Get Element and Position from Point

        /// <summary>
        /// Picks the line whose vertical band holds point.Y and lets that line resolve X. With no
        /// lines, the content start is returned.
        /// </summary>
        internal override C1TextPointer GetPositionFromPoint(Point point)
        {
            if (this._lines.Count == 0)
            {
                return Element.ContentStart;
            }

            int i = Algorithms.FindValue(this._lines, line => line.Top, line => line.Top + line.Height, point.Y);
            i = Math.Max(0, Math.Min(i, this._lines.Count - 1));
            C1Line line2 = this._lines[i];
            return line2.GetPositionFromPoint(point);
        }

        /// <summary>
        /// Unlike the position lookup, this does not clamp: a point outside every line, vertically
        /// or horizontally, resolves to this element itself.
        /// </summary>
        internal override C1TextElement GetElementFromPoint(Point point)
        {
            if (this._lines.Count == 0)
            {
                return this.Element;
            }

            int i = Algorithms.FindValue(this._lines, line => line.Top, line => line.Top + line.Height, point.Y);
            if (i < 0 || i >= this._lines.Count)
            {
                return this.Element;
            }

            C1Line line = this._lines[i];
            // The horizontal bounds use Left and FinalWidth, so a point in the margin beside a
            // line also falls back to the element.
            if (line.Left > point.X || line.Left + line.FinalWidth < point.X)
            {
                return this.Element;
            }

            return line.GetElementFromPoint(point);
        }
        #endregion

        #region Selection and Caret Navigation

        /// <summary>
        /// Returns a zero-width caret rectangle spanning the height of the line that holds the
        /// position. With no lines, it returns an empty rectangle at Origin.
        /// </summary>
        internal override Rect GetRectFromPosition(C1TextPointer position)
        {
            if (this._lines.Count == 0)
            {
                return new Rect(Origin, Origin);
            }

            int i = Algorithms.FindValue(this._lines, l => l.Start, l => l.End, position);
            i = Math.Max(Math.Min(i, this._lines.Count - 1), 0);
            C1Line line = this._lines[i];

            // A stale line triggers a full layout, and the lookup then starts over against the
            // fresh lines.
            if (!line.ValidLayout)
            {
                ViewManager.Layout();
                return this.GetRectFromPosition(position);
            }

            C1LineFragment fragment = line.FindFragment(position);

            C1Run run = fragment.Element as C1Run;
            if (run != null)
            {
                // A position that belongs to a different element than the run snaps to the
                // fragment's start.
                if (fragment.Element != position.Element)
                {
                    position = fragment.Start;
                }

                double offset = fragment.Left;
                // Inside the fragment, the text from the fragment start up to the position is
                // measured. At the fragment end, the stored Width is used instead, and an empty
                // fragment contributes nothing.
                if (position.Offset != fragment.End.Offset)
                {
                    offset += TextHelper.Measure(run, fragment, fragment.Start.Offset, position.Offset);
                }
                else if (position > fragment.Start)
                {
                    offset += fragment.Width;
                }

                // Right-to-left lines mirror the offset from the right edge, excluding punctuation
                // width. For example, TotalWidth 100, PunctuationWidth 10 and offset 30 give 60.
                if (line.IsRTL)
                {
                    offset = line.TotalWidth - line.PunctuationWidth - offset;
                }

                return new Rect(offset, fragment.Parent.Top, 0, fragment.Parent.Height);
            }

            // Fragments that are not runs, such as nested blocks, compute their own caret
            // rectangle.
            return fragment.View.GetRectFromPosition(position);
        }

        /// <summary>
        /// First lets the fragment's view move within itself, for example inside a nested block.
        /// Only when that leaves the position unchanged does it step to the adjacent line at
        /// xCoord. It aims at the top edge of the next line going forward and the bottom edge of
        /// the previous line going back, and returns the position unchanged at the first or last
        /// line.
        /// </summary>
        internal override C1TextPointer GetPositionInNextLine(LogicalDirection dir, C1TextPointer position, float xCoord)
        {
            if (this._lines.Count == 0)
            {
                return position;
            }

            int i = Algorithms.FindValue(this._lines, l => l.Start, l => l.End, position);
            i = Math.Max(Math.Min(i, this._lines.Count - 1), 0);
            C1Line line = this._lines[i];
            C1LineFragment fragment = line.FindFragment(position);

            C1TextPointer next = fragment.View.GetPositionInNextLine(dir, position, xCoord);
            if (position != next)
            {
                return next;
            }

            C1Line nextLine = dir == LogicalDirection.Forward ? line.Next : line.Previous;
            if (nextLine != null)
            {
                return nextLine.GetPositionFromPoint(new Point(
                    xCoord,
                    nextLine.Top + (dir == LogicalDirection.Forward ? 0 : nextLine.Height)));
            }

            return position;
        }

        internal override C1Line GetLine(C1TextPointer position)
        {
            if (this._lines.Count == 0)
            {
                return null;
            }

            int i = Algorithms.FindValue(this._lines, l => l.Start, l => l.End, position);
            i = Math.Max(Math.Min(i, this._lines.Count - 1), 0);
            C1Line line = this._lines[i];
            C1LineFragment fragment = line.FindFragment(position);
            // A line found by a nested view takes precedence; otherwise the line in this view is
            // used.
            return fragment.View.GetLine(position) ?? line;
        }

        #endregion

        #region Layout

        /// <summary>
        /// For each slot i, an existing line is kept if it and its successor are valid, it starts
        /// at the current position, has the same available width, does not span presenters, and
        /// still fits in the current presenter. A kept line only has its RelativeTop shifted;
        /// otherwise FlowLine builds a replacement.
        /// </summary>
        internal override void Layout(LayoutContext context)
        {
            int i = 0;
            double currentTop = 0;
            // Layout begins one offset past ContentStart.
            C1TextPointer position = Element.ContentStart.GetPositionAtOffset(1);
            double presenterTop, maxY = 0;
            // prevTop marks the top of the current presenter segment, and available is that
            // presenter's size, queried at the absolute Y (currentTop + Origin.Y).
            double prevTop = currentTop;
            Size available = GetAvailableSize(currentTop + Origin.Y);
            bool justify = Element.GetValue<C1TextAlignment>(C1Block.TextAlignmentProperty) == C1TextAlignment.Justify;
            while (position != null && position < Element.ContentEnd)
            {
                C1Line line = i < this._lines.Count ? this._lines[i] : null;
                if (line != null && line.ValidLayout &&
                    (line.Next == null || line.Next.ValidLayout) &&
                    line.AvailableWidth == available.Width &&
                    line.Start == position &&
                    !line.SpansPresenters &&
                    currentTop + line.Height <= prevTop + available.Height)
                {
                    line.RelativeTop = currentTop;
                    currentTop += line.Height;
                    position = line.End;
                    i++;
                }
                else
                {
                    line = this.FlowLine(ref position, i, currentTop, available.Width, justify, context);

                    // Lines without fragments are discarded, but position has still advanced
                    // inside FlowLine, so the loop makes progress.
                    if (line.Fragments.Count() > 0)
                    {
                        this._lines.Insert(i, line);
                        if (i > 0)
                        {
                            line.Previous = this._lines[i - 1];
                        }

                        i++;
                        int j = i;
                        // Removes old lines whose End the new line has reached. For example, if
                        // the new line ends at offset 50, old lines ending at 30 and 50 are
                        // removed and one ending at 70 is kept.
                        while (j < this._lines.Count && position >= this._lines[j].End)
                        {
                            j++;
                        }

                        this._lines.RemoveRange(i, j - i);
                        if (i < this._lines.Count)
                        {
                            line.Next = this._lines[i];
                        }

                        currentTop += line.Height;
                    }
                }

                // A presenter boundary is crossed when the content overflows the presenter's
                // height, or when a page break is forced and the height is finite.
                if (currentTop > prevTop + available.Height || (line.ForcePageBreak && !double.IsInfinity(available.Height)))
                {
                    line.SpansPresenters = line.CanSpanPresenters;
                    presenterTop = line.Top;
                    // If the line is not already at a presenter top and may not span presenters,
                    // or a page break is forced, the loop rewinds. Position returns to the line
                    // start and i steps back, so that line is handled again at the top of the next
                    // presenter.
                    if (line.Top != ViewManager.GetPresenterTop(presenterTop))
                    {
                        if (!line.CanSpanPresenters || line.ForcePageBreak)
                        {
                            position = line.Start;
                            i--;
                            currentTop = prevTop + available.Height;
                        }
                    }

                    prevTop = currentTop;
                    available = GetAvailableSize(currentTop + Origin.Y);
                }

                // maxY holds the widest line width, which becomes DesiredSize.Width.
                maxY = Math.Max(maxY, line.Width);

                if (position.Element == Element)
                {
                    position.GetPositionAtOffset(1);
                }
            }

            // Old lines past the content end no longer correspond to anything and are removed.
            this._lines.RemoveRange(i, this._lines.Count - i);
            if (this._lines.Any())
            {
                C1Line lastLine = this._lines.Last();
                lastLine.Next = null;
                DesiredSize = new Size(maxY, lastLine.RelativeTop + lastLine.Height);
            }
            else
            {
                DesiredSize = new Size();
            }

            // Lines may have changed, so the cached widths must be rebuilt on the next query.
            this._invalidWidths = true;
        }

        /// <summary>
        /// Creates a line of <see cref="C1FlowView"/>s that fit the given width. Starts and ends at Word-breaks.
        /// </summary>
        /// <param name="position">TextPosition to start at.</param>
        /// <param name="lineIndex">Index of the line.</param>
        /// <param name="top">Top of the line.</param>
        /// <param name="availableWidth">Width available for the line to flow through.</param>
        /// <returns>A created line.</returns>
        private C1Line FlowLine(ref C1TextPointer position, int lineIndex, double top, double availableWidth, bool justify, LayoutContext context)
        {
            // Clamped to at least 1 so that zero or negative widths still give a positive limit
            // for the overflow test.
            availableWidth = Math.Max(availableWidth, 1);
            C1Line line = new C1Line(this)
            {
                RelativeTop = top,
                AvailableWidth = availableWidth,
                Start = position
            };
            
            
            // The first-line indent applies only to the element's first line.
            if (lineIndex == 0)
            {
                this.Indent(line);
            }

            while (position != null && position < Element.ContentEnd)
            {
                // Positions inside child elements are handed to the child's view, whose
                // LayoutInline adds fragments to the line and returns the next position. Positions
                // at this element's own level are simply stepped over.
                if (position.Element != Element)
                {
                    C1TextElementView view = this.FindChildView(position.Element);
                    position = view.LayoutInline(line, position, context);
                }
                else
                {
                    position = position.GetPositionAtOffset(1);
                }

                if (line.Width >= availableWidth || line.ForceBreak)
                {
                    // A forced break ends the line as it stands, without breaking back or
                    // justifying.
                    if (line.ForceBreak)
                    {
                        break;
                    }

                    // When Break() succeeds, layout resumes after the last fragment kept on the
                    // line; at the end of that element's content it steps one further.
                    if (line.Break())
                    {
                        position = line.Fragments.Last().End;
                        if (position == position.Element.ContentEnd)
                        {
                            position = position.GetPositionAtOffset(1);
                        }
                    }

                    // Only lines ended by overflow are justified, so force-broken lines and the
                    // final line keep their natural spacing.
                    if (justify)
                    {
                        line.Justify();
                    }
                    break;
                }
            }

            // End is a new pointer built from the element and offset, not the instance the caller
            // keeps advancing through the ref parameter.
            line.End = new C1TextPointer(position.Element, position.Offset);
            return line;
        }

        /// <summary>
        /// Marks the line holding range.Start, and each following line that starts at or before
        /// range.End, as needing layout. It returns the Y of the first affected line, or the bottom
        /// of this view when the start lies beyond the last line.
        /// </summary>
        internal override double InvalidateLayout(C1TextRange range)
        {
            int i = Algorithms.FindValue(this._lines, l => l.Start, l => l.End, range.Start);
            if (i >= this._lines.Count)
            {
                base.InvalidateLayout(range);
                return Origin.Y + DesiredSize.Height;
            }

            i = Math.Max(i, 0);

            int j;
            for (j = i; j < this._lines.Count && this._lines[j].Start <= range.End; j++)
            {
                this._lines[j].ValidLayout = false;
            }

            base.InvalidateLayout(range);
            return this._lines[i].Top;
        }

        /// <summary>
        /// A positive TextIndent is realised as a fixed-width whitespace margin fragment tied to
        /// the first child view, added only when the first child is inline. NoBreakAfter keeps the
        /// line from breaking right after it. Negative indents are handled during painting.
        /// </summary>
        private void Indent(C1Line line)
        {
            double indent = Element.GetValue<double>(C1Block.TextIndentProperty);
            if (indent > 0 && Element.Children.FirstOrDefault() is C1Inline)
            {
                line.Add(new C1LineFragment(Children.First())
                {
                    Width = indent,
                    Whitespace = true,
                    FixedWidth = true,
                    IsMargin = true,
                    NoBreakAfter = true
                });
            }
        }
        #endregion

        #region Rendering

        /// <summary>
        /// Paints only the lines in the viewport. If layout is not valid up to the last visible
        /// line, it asks the presenter to measure again and paints nothing.
        /// </summary>
        internal override void PaintOverride(C1PaintingContext context)
        {
            var lines = this.GetLinesBetween(context.Viewport.Top, context.Viewport.Bottom).ToList();
            if (lines.Count == 0)
            {
                return;
            }

            if (!this.ViewManager.ValidLayout(lines.Last().End))
            {
                context.Presenter.InvalidateMeasure();
                return;
            }

            foreach (C1Line line in lines)
            {
                // A line's existing canvas is kept unless it has none or the line spans
                // presenters; otherwise a new canvas is created.
                line.ValidPaint = line.Canvas != null && !line.SpansPresenters;
                if (!line.ValidPaint)
                {
                    line.Canvas = new Canvas();
                }
                // Tracked per line, so each ancestor element is painted once per line, using the
                // index of the first fragment under it.
                Dictionary<C1TextElement, bool> added = new Dictionary<C1TextElement, bool>();
                for (int i = 0; i < line.Fragments.Count(); i++)
                {
                    C1LineFragment f = line.Fragments.ElementAt(i);
                    // Walking up from the fragment to this element and then popping paints outer
                    // inline elements before the elements nested inside them.
                    Stack<C1TextElement> stack = new Stack<C1TextElement>();
                    for (C1TextElement cur = f.Element; cur != this.Element; cur = cur.Parent)
                    {
                        if (!added.ContainsKey(cur))
                        {
                            added[cur] = true;
                            stack.Push(cur);
                        }
                    }
                    while (stack.Count > 0)
                    {
                        this.ViewManager.GetView(stack.Pop()).PaintInline(context, line, i);
                    }
                }
                line.CleanPaint();
                if (this.ViewManager.Painter != null)
                {
                    this.ViewManager.Painter.PaintInline(context, line);
                }
                if (line.Canvas.Children.Count > 0)
                {
                    Canvas cvs = line.Canvas;
                    double indent = this.Element.GetValue<double>(C1Block.TextIndentProperty);
                    
                    // A negative first-line indent is recorded only on the element's first line.
                    if (line == this._lines[0] && indent < 0)
                    {
                        line.NegativeIndent = indent;
                    }

                    // Lines whose canvas received nothing are not handed to the presenter.
                    context.Presenter.Paint(line.Left, line.Top, false, cvs);
                }
            }

            if (context.ViewManager != null)
            {
                var document = context.ViewManager.Document;
                if (document != null && document.RichTextBox != null)
                {
                    // Records the flow direction these lines were painted with.
                    document.RichTextBox.LastFlowDirection = document.RichTextBox.FlowDirection;
                }
            }
        }
        #endregion
    }
}
