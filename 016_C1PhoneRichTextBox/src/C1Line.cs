/*
 * Models one laid-out line of a flow view as an ordered list of fragments, keeping running widths
 * as fragments are added and recomputing height and baseline lazily from each fragment's vertical
 * alignment. When a line overflows, Break trims fragments or cuts a run at a break opportunity
 * chosen by Unicode category rules, and Justify widens interior whitespace to fill AvailableWidth.
 * Lines are chained through Next and Previous, whose setters keep the back link in step. Hit
 * testing maps a point to an element or to a caret position, measuring half character widths to
 * pick the nearer side of a character, with separate right-to-left and left-to-right walks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using Documents = C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Layout cache element, represents one line in the document (may contain several element views).
    /// </summary>
    public class C1Line
    {
        internal C1Line(C1FlowView parent)
        {
            Parent = parent;
            // The generation captured here is the starting point UpdateFragments uses when it
            // shifts fragment positions later.
            _fragmentsGeneration = parent.Element.LastGeneration;
        }

        /// <summary>
        /// Gets the sequence of fragments in the line.
        /// </summary>
        public IEnumerable<C1LineFragment> Fragments
        {
            get
            {
                return _fragments;
            }
        }
        /// <summary>
        /// Kept in document order: Add appends at the end and Remove truncates from an index, so
        /// the last entry is always the rightmost fragment.
        /// </summary>
        List<C1LineFragment> _fragments = new List<C1LineFragment>();

        /// <summary>
        /// Gets associated <see cref="C1FlowView"/> element.
        /// </summary>
        public C1FlowView Parent
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the width of the content of the line.
        /// </summary>
        public double Width 
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the total width of line fragments (does not include whitespace at the end of the line).
        /// </summary>
        public double TotalWidth 
        { 
            get; 
            internal set;
        }

        /// <summary>
        /// For an expanding block line this is the full container width at Top; otherwise it is
        /// TotalWidth, which still counts trailing whitespace.
        /// </summary>
        internal double FinalWidth
        {
            get
            {
                // Expanded if (Tab || Line(Block)).
                if (!this.Expands)
                {
                    return this.TotalWidth;
                }
                else
                {
                    return this.Parent.GetContainerSize(this.Top).Width;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the line contains block element (Tab/Line).
        /// </summary>
        internal bool Expands
        {
            get
            {
                // True only with exactly one fragment whose element is a C1Block; a block sharing
                // the line with other fragments does not expand.
                return _fragments.Count == 1 && _fragments[0].Element is Documents.C1Block;
            }
        }

        /// <summary>
        /// Gets the next element in the layout cache.
        /// </summary>
        public C1Line Next
        {
            get
            {
                return this._next;
            }
            internal set
            {
                this._next = value;
                // The Previous setter calls back into this setter, and the inequality check stops
                // that mutual assignment from recursing forever.
                if (this._next != null && this._next.Previous != this)
                {
                    this._next.Previous = this;
                }
            }
        }
        private C1Line _next;

        /// <summary>
        /// Gets the previous element in the layout cache.
        /// </summary>
        public C1Line Previous
        {
            get
            {
                return this._previous;
            }
            internal set
            {
                this._previous = value;
                if (this._previous != null && this._previous.Next != this)
                {
                    this._previous.Next = this;
                }
            }
        }
        private C1Line _previous;

        internal bool ValidLayout = true;

        /// <summary>
        /// Gets the absolute cordinate (relative to document) of the top of the element.
        /// </summary>
        public double Top
        {
            get
            {
                return this.Parent.Origin.Y + this.RelativeTop;
            }
        }

        /// <summary>
        /// Gets the cordinate (relative to document) of the top of the element.
        /// </summary>
        public double RelativeTop
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the absolute cordinate (relative to document) of the left border of the element.
        /// </summary>
        public double Left
        {
            get
            {
                return this.Parent.Origin.X + this.RelativeLeft;
            }
        }

        /// <summary>
        /// Gets the cordinate (relative to document) of the left border of the element.
        /// </summary>
        public double RelativeLeft
        {
            get
            {
                if (!this.Expands)
                {
                    switch (this.Parent.Element.GetValue<Documents.C1TextAlignment>(Documents.C1Block.TextAlignmentProperty))
                    {
                        case Documents.C1TextAlignment.Right:
                            // Width excludes trailing whitespace, so trailing spaces hang past the
                            // right edge; e.g. container 300, Width 200 gives 100 plus
                            // NegativeIndent, and Max clamps an overflowing line to start at
                            // NegativeIndent.
                            return this.NegativeIndent + Math.Max(this.Parent.GetContainerSize(this.Top).Width - this.Width, 0);
                        case Documents.C1TextAlignment.Center:
                            // Centered offset is half the free space, e.g. (300 - 200) / 2 = 50,
                            // again clamped at zero when the line is wider than the container.
                            return this.NegativeIndent + Math.Max((this.Parent.GetContainerSize(this.Top).Width - this.Width) / 2, 0);
                    }
                }

                return this.NegativeIndent;
            }
        }

        /// <summary>
        /// Gets the height of the paragraph.
        /// </summary>
        public double Height
        {
            get
            {
                // Height and Baseline share one dirty flag, so whichever is read first recomputes
                // both values in one pass.
                if (this._dirtyHeight)
                {
                    this._dirtyHeight = false;
                    this.UpdateHeightAndBaseline();
                }

                return this._height;
            }
        }
        double _height;

        /// <summary>
        /// Gets XHeight based on FontFamily and FontSize.
        /// </summary>
        public double XHeight
        {
            get
            {
                Documents.C1TextElement element = this.Parent.Element;
                // X-height scales with font size, e.g. a family ratio of 0.5 at size 20 gives 10;
                // Middle and Super alignment use it.
                return element.FontSize * TextHelper.GetFontFamilyInfo(element.FontFamilyCode).XHeight;
            }
        }

        /// <summary>
        /// Gets the baseline of the paragraph.
        /// </summary>
        public double Baseline
        {
            get
            {
                if (this._dirtyHeight)
                {
                    this._dirtyHeight = false;
                    this.UpdateHeightAndBaseline();
                }

                return this._baseline;
            }
        }
        double _baseline;

        /// <summary>
        /// Set by Add and Remove so that the next Height or Baseline read rebuilds both from the
        /// current fragments.
        /// </summary>
        bool _dirtyHeight;

        /// <summary>
        /// Gets start position of line content (already wrapped). 
        /// </summary>
        internal Documents.C1TextPointer Start { get; set; }

        /// <summary>
        /// Gets end position of line content (already wrapped).
        /// </summary>
        internal Documents.C1TextPointer End { get; set; }

        /// <summary>
        /// Target width that Justify stretches whitespace to reach.
        /// </summary>
        internal double AvailableWidth;
        /// <summary>
        /// Emptied by CleanPaint.
        /// </summary>
        internal List<List<C1LineFragment>> DeferredText = new List<List<C1LineFragment>>();
        internal bool CanSpanPresenters;
        internal bool SpansPresenters;
        internal bool ValidPaint;
        internal bool ForceBreak;
        internal bool ForcePageBreak;
        internal Canvas Canvas;
        internal double NegativeIndent;
        Documents.TextGeneration _fragmentsGeneration;

        /// <summary>
        /// With no Transform on the stored generation the method returns without advancing it;
        /// otherwise each fragment shifts from that generation and the stored one becomes the
        /// document's latest, so the next call only applies later edits.
        /// </summary>
        internal void UpdateFragments()
        {
            if (this._fragmentsGeneration.Transform == null)
            {
                return;
            }

            foreach (C1LineFragment fragment in this._fragments)
            {
                fragment.UpdatePosition(this._fragmentsGeneration);
            }

            this._fragmentsGeneration = this.Parent.ViewManager.Document.LastGeneration;
        }

        internal Documents.C1TextPointer LastCaretPosition
        {
            get
            {
                // Enumerable.Last throws on an empty line; when the line ends in a newline the
                // caret steps back one symbol so it stays before the '\n'.
                Documents.C1TextPointer result = this.Fragments.Last().End;
                if (Object.Equals(result.PreviousSymbol, '\n'))
                {
                    return result.GetPositionAtOffset(-1);
                }
                else
                {
                    return result;
                }
            }
        }

        internal Documents.C1TextPointer FirstCaretPosition
        {
            get
            {
                Documents.C1TextPointer result = this.Fragments.First().Start;
                // A line starting with a newline puts its first caret stop just after it.
                if (Object.Equals(result.Symbol, '\n'))
                {
                    return result.GetPositionAtOffset(1);
                }
                else
                {
                    return result;
                }
            }
        }

        /// <summary>
        /// TotalWidth always grows, but Width follows it only for non-whitespace or tab fragments;
        /// e.g. "word" (40) then a space (5) gives TotalWidth 45 and Width 40, and a following
        /// "next" (30) sets Width to 75.
        /// </summary>
        internal void Add(C1LineFragment fragment)
        {
            this._fragments.Add(fragment);
            fragment.Parent = this;
            this.TotalWidth += fragment.Width;
            if (!fragment.Whitespace || fragment.Tab)
            {
                this.Width = this.TotalWidth;
            }

            this._dirtyHeight = true;
        }

        /// <summary>
        /// Drops every fragment from start onward and undoes each view's relative origin, then
        /// rebuilds Width as TotalWidth minus the whitespace fragments now trailing; e.g. remaining
        /// widths 40 and 5 (space) leave Width 40.
        /// </summary>
        private void Remove(int start)
        {
            for (int i = start; i < this._fragments.Count; i++)
            {
                this.TotalWidth -= this._fragments[i].Width;
                this._fragments[i].View.UndoRelativeOrigin();
            }

            this.Width = this.TotalWidth;
            this._fragments.RemoveRange(start, this._fragments.Count - start);
            for (int i = this._fragments.Count - 1; i >= 0 && this._fragments[i].Whitespace; i--)
            {
                this.Width -= this._fragments[i].Width;
            }

            this._dirtyHeight = true;
        }

        /// <summary>
        /// Cuts the fragment at the run index and subtracts only the width it lost from the totals;
        /// Width is left alone when the remaining fragment is whitespace.
        /// </summary>
        private void BreakFragment(C1LineFragment fragment, int index)
        {
            double widthBeforeRemove = fragment.Width;
            fragment.Remove(index);
            this.TotalWidth -= widthBeforeRemove - fragment.Width;
            if (!fragment.Whitespace)
            {
                this.Width -= widthBeforeRemove - fragment.Width;
            }
        }

        /// <summary>
        /// Shortens an overflowing line, returning true if anything was removed and false when
        /// nothing may go. From the last fragment back it tries a break inside a run, then between
        /// this fragment and the nearest earlier non-empty one; failing both it forces a cut at the
        /// last character.
        /// </summary>
        internal bool Break()
        {
            for (int i = this._fragments.Count - 1; i >= 0; i--)
            {
                C1LineFragment fragment = this._fragments[i];
                if (fragment.Element is Documents.C1Run)
                {
                    Documents.C1Run element = fragment.Element as Documents.C1Run;
                    // j ranges from End - 1 down to Start + 1, so a cut always keeps at least one
                    // character of the fragment; fragments after it are dropped before the
                    // fragment itself is cut at j.
                    for (int j = fragment.End.Offset - 1; j > fragment.Start.Offset; j--)
                    {
                        if (IsLineBreakOpportunity(element.Text[j - 1], element.Text[j]))
                        {
                            this.Remove(i + 1);
                            this.BreakFragment(fragment, j);
                            return true;
                        }
                    }
                }

                // Find first previous non-empty fragment or whitespace.
                int prev = i - 1;
                // Fragments with zero length and zero width are skipped so the break test compares
                // real neighbouring content.
                while (prev >= 0 && this._fragments[prev].Length == 0 && this._fragments[prev].Width == 0)
                {
                    prev--;
                }

                if (prev >= 0 && IsLineBreakOpportunity(this._fragments[prev], fragment))
                {
                    this.Remove(i);
                    return true;
                }
            }

            C1LineFragment last = this._fragments[this._fragments.Count - 1];
            // The forced cut is refused when the line is a single one-character fragment or when
            // NoBreakBefore on the last fragment or NoBreakAfter on the one before it forbids it.
            if ((this._fragments.Count > 1 || last.End.Offset - last.Start.Offset > 1) && !last.NoBreakBefore &&
                (this._fragments.Count <= 1 || !this._fragments[this._fragments.Count - 2].NoBreakAfter))
            {
                // A one-character last fragment is removed whole; a longer one loses just its
                // final character.
                if (last.End.Offset == last.Start.Offset + 1)
                {
                    this.Remove(this._fragments.Count - 1);
                    return true;
                }

                this.BreakFragment(last, last.End.Offset - 1);
                return true;
            }

            return false;
        }

        /// <summary>
        /// A break is allowed after a space unless a space or closing punctuation follows, after a
        /// dash unless another dash follows, after any closing punctuation, and before any opening
        /// punctuation; e.g. "well-known" breaks after the hyphen and "a (b" breaks before the
        /// parenthesis.
        /// </summary>
        private static bool IsLineBreakOpportunity(char a, char b)
        {
            System.Globalization.UnicodeCategory catA = char.GetUnicodeCategory(a);
            System.Globalization.UnicodeCategory catB = char.GetUnicodeCategory(b);

            if (catA == System.Globalization.UnicodeCategory.SpaceSeparator &&
                (catB != System.Globalization.UnicodeCategory.SpaceSeparator && catB != System.Globalization.UnicodeCategory.ClosePunctuation) ||
                (catA == System.Globalization.UnicodeCategory.DashPunctuation && catB != System.Globalization.UnicodeCategory.DashPunctuation) ||
                (catA == System.Globalization.UnicodeCategory.ClosePunctuation) ||
                (catB == System.Globalization.UnicodeCategory.OpenPunctuation))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// NoBreak flags veto; a non-run or empty fragment on either side always allows a break;
        /// otherwise the last character of the first fragment is tested against the first character
        /// of the second.
        /// </summary>
        internal static bool IsLineBreakOpportunity(C1LineFragment fragment1, C1LineFragment fragment2)
        {
            if (fragment1.NoBreakAfter || fragment2.NoBreakBefore)
            {
                return false;
            }

            Documents.C1Run run1 = fragment1.Element as Documents.C1Run;
            Documents.C1Run run2 = fragment2.Element as Documents.C1Run;
            return run1 == null || run2 == null || fragment1.Length == 0 || fragment2.Length == 0 ||
                   IsLineBreakOpportunity(
                       run1.Text[fragment1.StartOffset + fragment1.Length - 1],
                       run2.Text[fragment2.StartOffset]);
        }

        /// <summary>
        /// Trailing whitespace is skipped first; then, scanning right to left, every remaining
        /// fragment's width goes into exclude while stretchable whitespace (not fixed, positive
        /// width) is collected until a tab is reached, so whitespace left of the last tab is not
        /// widened.
        /// </summary>
        internal void Justify()
        {
            int i = this._fragments.Count - 1;
            while (i >= 0 && this._fragments[i].Whitespace)
            {
                i--;
            }

            List<C1LineFragment> whitespaces = new List<C1LineFragment>();
            double exclude = 0;
            bool stop = false;
            for (; i >= 0; i--)
            {
                C1LineFragment fragment = this._fragments[i];
                exclude += fragment.Width;
                if (!stop && fragment.Whitespace && !fragment.FixedWidth && fragment.Width > 0)
                {
                    // Once a tab is seen stop stays true, so neither it nor any whitespace before
                    // it is collected.
                    stop = stop || fragment.Tab;
                    if (!stop)
                    {
                        whitespaces.Add(fragment);
                    }
                }
            }

            if (whitespaces.Count == 0)
            {
                return;
            }

            // exclude includes the collected spaces' own widths, so change is the extra per space;
            // e.g. AvailableWidth 300, exclude 260 and 4 spaces gives +10 each, and marking them
            // FixedWidth keeps a repeat call from stretching them again.
            double change = (this.AvailableWidth - exclude) / whitespaces.Count;
            foreach (C1LineFragment whitespace in whitespaces)
            {
                whitespace.Width += change;
                whitespace.FixedWidth = true;
            }
        }

        internal void CleanPaint()
        {
            this.DeferredText.Clear();
        }

        internal Documents.C1TextElement GetElementFromPoint(Point point)
        {
            if (this._fragments.Count == 0)
            {
                return this.Parent.Element;
            }

            // Algorithms.FindValue receives each fragment's Left and Left + FinalWidth as bounds;
            // an index outside the list falls back to the parent element.
            int index = Algorithms.FindValue<C1LineFragment, double>(this._fragments, f => f.Left, f => f.Left + f.FinalWidth, point.X);
            if (index < 0 || index >= this._fragments.Count)
            {
                return this.Parent.Element;
            }

            C1LineFragment fragment = this._fragments[index];
            // A point inside the fragment's vertical span is passed to the fragment's view, or
            // yields the fragment's element when it has no view.
            if (point.Y >= fragment.Top && point.Y <= fragment.Top + fragment.Height)
            {
                C1TextElementView view = this.Parent.ViewManager.GetView(fragment.Element);
                if (view == null)
                {
                    return fragment.Element;
                }

                return view.GetElementFromPoint(point);
            }

            return this.Parent.Element;
        }

        /// <summary>
        /// Computes the position of the caret when clicked at a specified location relative to the start of this line.
        /// </summary>
        /// <param name="point">The click point.</param>
        internal Documents.C1TextPointer GetPositionFromPoint(Point point)
        {
            // Direction comes from index 0 of the first fragment's run Text, the run's full text
            // rather than the fragment's start offset.
            bool isRTL = false;

            //here, we should use fragments; this means that text direction is set by 
            //the first character in this particular line
            if (this.Fragments.Count() > 0 && this.Fragments.ElementAt(0).Element is Documents.C1Run)
            {
                string currStr = ((Documents.C1Run)this.Fragments.ElementAt(0).Element).Text;
                if (currStr.Length > 0)
                {
                    isRTL = TextHelper.IsArabicCharacter(currStr[0]);
                }
            }

            if (isRTL)
            {
                // Right to left, x starts at the right edge and each fragment spans x - Width to
                // x; the distance passed to FindClosest is measured leftward from that right edge.
                double x = this.Left + this.Width;
                foreach (C1LineFragment fragment in this.Fragments)
                {
                    if (x - fragment.Width <= point.X || fragment == this.Fragments.Last())
                    {
                        if (fragment.Element is Documents.C1Run)
                        {
                            if (x - fragment.Width > point.X)
                            {
                                return this.FirstCaretPosition;
                            }

                            Documents.C1Run run = fragment.Element as Documents.C1Run;
                            Documents.C1TextPointer position = FindClosest(run, x - point.X, fragment.Start.Offset, fragment.End.Offset);
                            // A position before the line's first caret stop is clamped up to it.
                            return position < this.FirstCaretPosition ? this.FirstCaretPosition : position;
                        }
                        else
                        {
                            return this.Parent.ViewManager.GetView(fragment.Element).GetPositionFromPoint(point);
                        }
                    }

                    x -= fragment.Width;
                }

                // We cannot find the closest subelement.
                return this.FirstCaretPosition;
            }
            else
            {
                // Left to right, x is each fragment's left edge; the first fragment whose right
                // edge reaches point.X is chosen, or the last fragment, and a point beyond that
                // run gives LastCaretPosition.
                double x = this.Left;
                C1LineFragment lastFragment = null;
                foreach (C1LineFragment fragment in this.Fragments)
                {
                    if (fragment.Width + x >= point.X || fragment == this.Fragments.Last())
                    {
                        if (fragment.Element is Documents.C1Run)
                        {
                            if (fragment.Width + x < point.X)
                            {
                                return this.LastCaretPosition;
                            }

                            Documents.C1Run run = fragment.Element as Documents.C1Run;
                            if (run.GetParents().Where(p => p is Documents.C1Hyperlink).Count() > 0
                                && lastFragment != null)
                            {
                                // Inside a hyperlink with a preceding fragment, a click on the
                                // first half of the link's first character returns the previous
                                // fragment's end; e.g. a first character 10 wide clicked at x + 4
                                // lands before the link.
                                if (point.X < x + TextHelper.Measure(run, fragment, 0, 1) / 2)
                                {
                                    return lastFragment.End;
                                }
                            }

                            Documents.C1TextPointer position = FindClosest(run, point.X - x, fragment.Start.Offset, fragment.End.Offset);
                            // Clamping keeps the caret from passing the line's last caret stop,
                            // which sits before a trailing newline.
                            return position > this.LastCaretPosition ? this.LastCaretPosition : position;
                        }
                        else
                        {
                            return this.Parent.ViewManager.GetView(fragment.Element).GetPositionFromPoint(point);
                        }
                    }

                    x += fragment.Width;
                    lastFragment = fragment;
                }

                // We cannot find the closest subelement.
                return this.LastCaretPosition;
            }
        }

        /// <summary>
        /// Finds the closest fragment to the specified position including fragments which starts at the specified position.
        /// </summary>
        /// <param name="position">Text position.</param>
        internal C1LineFragment FindFragment(Documents.C1TextPointer position)
        {
            // Fragments are tested in order, so a position equal to one fragment's End matches
            // that fragment before the next one starting there; with no match the last fragment is
            // used, and an empty line throws.
            return Fragments.FirstOrDefault(f => position <= f.End) ?? Fragments.Last();
        }

        /// <summary>
        /// Updates height and baseline.
        /// </summary>
        private void UpdateHeightAndBaseline()
        {
            // _baseline is the ascent from the line top and _height - _baseline the descent; each
            // fragment can only raise them.
            this._height = this._baseline = 0;

            Action<C1LineFragment, double> updateHeight = (C1LineFragment fragment, double offset) =>
                {
                    double newBaseline = Math.Max(_baseline, fragment.Baseline - offset);
                    // offset lowers the fragment (positive) or raises it (negative); e.g. a
                    // fragment with Height 20 and Baseline 16 gives baseline 16 and height 20,
                    // then one with Height 30 and Baseline 24 gives baseline 24 and descent max(4,
                    // 6), so height 30.
                    this._height = newBaseline + Math.Max(this._height - this._baseline, fragment.Height - fragment.Baseline + offset);
                    this._baseline = newBaseline;
                };

            foreach (C1LineFragment fragment in this.Fragments)
            {
                switch (fragment.Element.VerticalAlignment)
                {
                    case Documents.C1VerticalAlignment.Baseline:
                        updateHeight(fragment, 0);
                        break;
                    case Documents.C1VerticalAlignment.Bottom:
                        // A taller bottom-aligned fragment pushes the baseline down by the excess
                        // so its bottom meets the line bottom; e.g. line height 20 and fragment 26
                        // add 6 to both.
                        double moveDown = Math.Max(fragment.Height - this._height, 0);
                        this._baseline += moveDown;
                        this._height += moveDown;
                        break;
                    case Documents.C1VerticalAlignment.Top:
                        // Top alignment can only grow the height, never the ascent.
                        this._height = Math.Max(this._height, fragment.Height);
                        break;
                    case Documents.C1VerticalAlignment.Middle:
                        double xheight = this.XHeight;
                        // The fragment is centred on the x-height midpoint: ascent Height/2 +
                        // xheight/2, descent Height/2 - xheight/2; e.g. Height 20, xheight 8 gives
                        // 14 and 6.
                        double newBaseline = Math.Max(_baseline, (fragment.Height / 2) + (xheight / 2));
                        _height = newBaseline + Math.Max(this._height - this._baseline, (fragment.Height / 2) - (xheight / 2));
                        _baseline = newBaseline;
                        break;
                    case Documents.C1VerticalAlignment.Sub:
                        // Subscript lowers the fragment by its own descent; e.g. Height 20,
                        // Baseline 16 gives offset 4, ascent 12 and descent 8.
                        updateHeight(fragment, fragment.Height - fragment.Baseline);
                        break;
                    case Documents.C1VerticalAlignment.Super:
                        // Superscript raises the fragment by the line's XHeight, adding it to the
                        // ascent and taking it off the descent.
                        updateHeight(fragment, -this.XHeight);
                        break;
                }
            }

            // Only the height is rounded up to a whole unit; the baseline keeps its fractional
            // value.
            this._height = Math.Ceiling(this._height);
        }

        /// <summary>
        /// Finds the text position in the run closest to the specified horizontal distance from the start offset.
        /// </summary>
        /// <param name="run">Text run.</param>
        /// <param name="point">Distance from the start offset.</param>
        /// <param name="start">Start offset in the run.</param>
        /// <param name="end">End offset in the run.</param>
        private static Documents.C1TextPointer FindClosest(Documents.C1Run run, double point, int start, int end)
        {
            // point is the horizontal distance from the start offset; an empty range or a distance
            // at or left of zero gives start.
            if (end == start || point <= 0)
            {
                return new Documents.C1TextPointer(run, start);
            }

            uint font = TextHelper.PackFont(run.FontFamilyCode, run.FontWeightCode, run.FontStyleCode);
            double fontSize = run.FontSize;
            // Each character's half width is measured with its neighbours, using '\0' beyond
            // either end of the run text.
            Func<int, double> measureHalf = i => TextHelper.Measure(
                run.Text[i],
                i > 0 ? run.Text[i - 1] : '\0',
                i + 1 < run.Text.Length ? run.Text[i + 1] : '\0',
                font,
                fontSize) / 2;

            // The walk moves from character centre to centre, so the loop stops once point passes
            // the centre of character index - 1; e.g. widths 10, point 12: 12 - 5 = 7, then 7 - 10
            // = -3 at index 2, giving offset 1 and direction Forward since 3 <= 5.
            double previousHalf = measureHalf(start);
            point -= previousHalf;
            int index = start + 1;
            while (index < end && point >= 0)
            {
                double currentHalf = measureHalf(index);
                point -= currentHalf + previousHalf;
                previousHalf = currentHalf;
                index++;
            }

            // If the distance is still non-negative at end, the result is end itself.
            int offset = point >= 0 ? index : index - 1;
            LogicalDirection direction = point < 0 && -point <= previousHalf ? LogicalDirection.Forward : LogicalDirection.Backward;
            return new Documents.C1TextPointer(run, offset, direction);
        }
    }
}
