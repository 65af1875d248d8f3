/*
 * Holds one laid-out line of a flow view as an ordered list of fragments and tracks its width,
 * total width, height and baseline as fragments come and go. Fragments are appended with Add. When
 * a line overflows, Break trims trailing fragments or cuts a run at a break opportunity, and
 * Justify can then widen space fragments to reach AvailableWidth. Height, baseline and trailing
 * punctuation width are cached and recomputed lazily through dirty flags that Add, Remove and
 * BreakFragment set. Lines are doubly linked through Next/Previous, and hit testing maps points to
 * elements or text pointers, mirroring for right-to-left flow.
 */
namespace FennoRa.RichTextBox
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using FennoRa.RichTextBox.Documents;

    /// <summary>
    /// Represents one line on the screen.
    /// </summary>
    public class C1Line
    {
        /// <summary>
        /// Fragments in the order they were added; width accounting, breaking, justification and
        /// hit testing all treat the last entry as the trailing end of the line.
        /// </summary>
        private List<C1LineFragment> _fragments = new List<C1LineFragment>();
        internal bool ValidLayout = true;
        /// <summary>
        /// Document generation the fragment positions were last valid for; UpdateFragments shifts
        /// fragments by its Transform and then advances it.
        /// </summary>
        private TextGeneration _fragmentsGeneration;

        private double _height;
        private double _baseline;
        private double _punctuationWidth;
        /// <summary>
        /// Set by Add, Remove and BreakFragment; the Height/Baseline and PunctuationWidth getters
        /// clear them and recompute on the next read.
        /// </summary>
        private bool _dirtyHeight;
        private bool _dirtyPunctuationWidth;
        private C1Line _next;
        private C1Line _previous;

        internal C1Line(C1FlowView parent)
        {
            this.Parent = parent;
            // Record the generation current at creation so a later UpdateFragments has a baseline
            // to shift fragment positions from.
            _fragmentsGeneration = parent.Element.LastGeneration;
        }

        #region Properties
        /// <summary>
        /// Gets the collection of fragments.
        /// </summary>
        public IEnumerable<C1LineFragment> Fragments
        {
            get
            {
                return _fragments;
            }
        }

        /// <summary>
        /// Gets the element for this line.
        /// </summary>
        public C1FlowView Parent
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the width.
        /// </summary>
        public double Width
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the total width.
        /// </summary>
        /// <remarks>
        /// This includes trailing whitespace, whereas the width does not.
        /// </remarks>
        public double TotalWidth
        {
            get;
            internal set;
        }

        internal double FinalWidth
        {
            // A line holding a single block fragment takes the full container width at its Top;
            // any other line reports its width including trailing whitespace.
            get
            {
                if (Expands)
                {
                    return Parent.GetContainerSize(Top).Width;
                }
                else
                {
                    return TotalWidth;
                }
            }
        }

        /// <summary>
        /// Target width that Justify fills by sharing the difference between it and the content
        /// width among the stretchable space fragments.
        /// </summary>
        internal double AvailableWidth;

        internal double PunctuationWidth
        {
            get
            {
                if (_dirtyPunctuationWidth)
                {
                    _dirtyPunctuationWidth = false;
                    UpdatePunctuationWidth();
                }

                return _punctuationWidth;
            }
        }

        internal bool CanSpanPresenters;
        internal bool SpansPresenters;

        internal bool Expands
        {
            get
            {
                // True only for exactly one fragment whose element is a block; such lines skip
                // text alignment in RelativeLeft and take the container width in FinalWidth.
                return _fragments.Count == 1 && _fragments[0].Element is C1Block;
            }
        }

        /// <summary>
        /// Gets the next line.
        /// </summary>
        public C1Line Next
        {
            get
            {
                return _next;
            }
            internal set
            {
                // Assigning one side also sets the back link on the other line; the inequality
                // check stops the Next and Previous setters from calling each other endlessly.
                // Setting null leaves the old neighbour's back link as it was.
                _next = value;

                if (_next != null && _next.Previous != this)
                {
                    _next.Previous = this;
                }
            }
        }

        /// <summary>
        /// Gets the previuos line.
        /// </summary>
        public C1Line Previous
        {
            get
            {
                return _previous;
            }
            internal set
            {
                // Mirror of the Next setter: the reverse link is set only when it is not already
                // this line.
                _previous = value;

                if (_previous != null && _previous.Next != this)
                {
                    _previous.Next = this;
                }
            }
        }

        internal bool ValidPaint;
        /// <summary>
        /// Groups of fragments held for painting; CleanPaint empties the list.
        /// </summary>
        internal List<List<C1LineFragment>> DeferredText = new List<List<C1LineFragment>>();

        internal bool ForceBreak;
        internal bool ForcePageBreak;

        /// <summary>
        /// Gets the absolute top.
        /// </summary>
        public double Top
        {
            get
            {
                return Parent.Origin.Y + RelativeTop;
            }
        }

        /// <summary>
        /// Gets the top, relative to the origin.
        /// </summary>
        public double RelativeTop
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the absolute left.
        /// </summary>
        public double Left
        {
            get
            {
                return Parent.Origin.X + RelativeLeft;
            }
        }

        /// <summary>
        /// Gets the left, relative to the origin.
        /// </summary>
        public double RelativeLeft
        {
            get
            {
                if (!Expands)
                {
                    // Offsets use Width, which excludes trailing whitespace, so trailing spaces do
                    // not push right-aligned text. For example, a container of 500 and a Width of
                    // 320 gives 180 for Right and 90 for Center, plus NegativeIndent. Math.Max
                    // keeps an overflowing line from moving left of the origin. Other alignments
                    // fall through to NegativeIndent alone.
                    switch (Parent.Element.GetValue<C1TextAlignment>(C1Block.TextAlignmentProperty))
                    {
                        case C1TextAlignment.Right:
                            return NegativeIndent + Math.Max(Parent.GetContainerSize(Top).Width - Width, 0);

                        case C1TextAlignment.Center:
                            return NegativeIndent + Math.Max((Parent.GetContainerSize(Top).Width - Width) / 2, 0);
                    }
                }

                return NegativeIndent;
            }
        }

        /// <summary>
        /// Gets the height of the line.
        /// </summary>
        public double Height
        {
            get
            {
                // Height and Baseline share one dirty flag, so reading either one refreshes both
                // values.
                if (_dirtyHeight)
                {
                    _dirtyHeight = false;
                    UpdateHeightAndBaseline();
                }

                return _height;
            }
        }

         /// <summary>
        /// Gets the x-height.
        /// </summary>
        public double XHeight
        {
            get
            {
                var parent = Parent.Element;

                // Uses the parent element's font rather than any fragment's font; Middle and Super
                // vertical alignment in UpdateHeightAndBaseline rely on this value.
                return parent.FontSize * TextHelper.GetFontFamilyInfo(parent.FontFamilyCode).XHeight;
            }
        }

        /// <summary>
        /// Gets the baseline.
        /// </summary>
        public double Baseline
        {
            get
            {
                if (_dirtyHeight)
                {
                    _dirtyHeight = false;
                    UpdateHeightAndBaseline();
                }

                return _baseline;
            }
        }

        internal C1TextPointer Start { get; set; }
        internal C1TextPointer End { get; set; }
        #endregion

        #region Methods

        internal void UpdateFragments()
        {
            // With no transform recorded, fragment positions need no shift, and the stored
            // generation is not advanced either.
            if (_fragmentsGeneration.Transform == null)
            {
                return;
            }

            foreach (var fragment in _fragments)
            {
                // Each fragment shifts itself relative to the generation it was last positioned
                // for.
                fragment.UpdatePosition(_fragmentsGeneration);
            }

            // Advance to the document's latest generation, so the next call applies only later
            // transforms.
            _fragmentsGeneration = Parent.ViewManager.Document.LastGeneration;
        }

        /// <summary>
        /// Gets the last available caret position.
        /// </summary>
        internal C1TextPointer LastCaretPosition
        {
            get
            {
                // If the line ends just after a newline, step back one position so the caret sits
                // before the break rather than on the following line. Requires at least one
                // fragment, because Last throws on an empty sequence.
                var pointer = this.Fragments.Last().End;

                if (object.Equals(pointer.PreviousSymbol, '\n'))
                {
                    return pointer.GetPositionAtOffset(-1);
                }

                return pointer;
            }
        }

        /// <summary>
        /// Gets the first available caret position.
        /// </summary>
        internal C1TextPointer FirstCaretPosition
        {
            get
            {
                var pointer = this.Fragments.First().Start;

                // A line that starts on a newline symbol puts its first caret position just after
                // it.
                if (object.Equals(pointer.Symbol, '\n'))
                {
                    return pointer.GetPositionAtOffset(1);
                }

                return pointer;
            }
        }
        #endregion

        #region Layout

        internal void Add(C1LineFragment fragment)
        {
            // TotalWidth always grows, but Width catches up only on a non-whitespace or tab
            // fragment. For example, word 40 then space 5 gives TotalWidth 45 and Width 40; a
            // further word of 30 brings both to 75.
            _fragments.Add(fragment);
           
            fragment.Parent = this;
            this.TotalWidth += fragment.Width;

            if (!fragment.Whitespace || fragment.Tab)
            {
                this.Width = this.TotalWidth;
            }

            // A new fragment can raise the height or baseline and can change the trailing
            // punctuation, so both caches must be recomputed.
            _dirtyHeight = true;
            _dirtyPunctuationWidth = true;
        }

        /// <summary>
        /// Removes the line fragment at the given position.
        /// </summary>
        /// <param name="start">Position to remove the fragment.</param>
        private void Remove(int start)
        {
            // Drops every fragment from start onward, subtracting each one's width and undoing its
            // view's relative origin so that view can be positioned again.
            for (var i = start; i < _fragments.Count; i++)
            {
                this.TotalWidth -= _fragments[i].Width;
                _fragments[i].View.UndoRelativeOrigin();
            }

            // Width restarts from TotalWidth and is then trimmed by each trailing whitespace
            // fragment until the first non-whitespace one. Here tabs are trimmed as well.
            this.Width = this.TotalWidth;

            _fragments.RemoveRange(start, _fragments.Count - start);

            for (var i = _fragments.Count - 1; i >= 0; i--)
            {
                if (!_fragments[i].Whitespace)
                {
                    break;
                }

                this.Width -= _fragments[i].Width;
            }

            _dirtyHeight = true;
            _dirtyPunctuationWidth = true;
        }

        private void BreakFragment(C1LineFragment fragment, int index)
        {
            // Keep the width before the cut so the amount the fragment shrank can be taken off the
            // line totals. Height is not marked dirty here.
            double previous = fragment.Width;

            fragment.Remove(index);

            this.TotalWidth -= previous - fragment.Width;

            // Whitespace widths never counted toward Width, matching Add, so only a non-whitespace
            // fragment reduces it.
            if (!fragment.Whitespace)
            {
                this.Width -= previous - fragment.Width;
            }

            _dirtyPunctuationWidth = true;
        }

        /// <summary>
        /// Breaks the line at the last position.
        /// </summary>
        /// <returns>true if the line can be broken; otherwise false.</returns>
        internal bool Break()
        {
            // Walks fragments from last to first. Inside a run fragment it scans character pairs
            // from the end back for a break opportunity, dropping later fragments and cutting at
            // the first one found. For example, "foo bar" at offsets 0 to 7 finds the space-to-'b'
            // pair at k = 4 and keeps "foo ".
            int j;
            for (var i = _fragments.Count - 1; i >= 0; i = j)
            {
                var current = _fragments[i];

                if (current.Element is C1Run)
                {
                    var run = current.Element as C1Run;
                    for (var k = current.End.Offset - 1; k > current.Start.Offset; k--)
                    {
                        if (IsLineBreakOpportunity(run.Text[k - 1], run.Text[k]))
                        {
                            this.Remove(i + 1);
                            this.BreakFragment(current, k);
                            return true;
                        }
                    }
                }

                // Skip zero-length, zero-width fragments so the boundary test compares the current
                // fragment with the nearest one that has content. j becomes the next i, so the
                // skipped fragments are never examined themselves.
                j = i - 1;
                for (; j >= 0 && _fragments[j].Length == 0 && _fragments[j].Width == 0; j--)
                {
                }

                // A break between whole fragments removes the current fragment and everything
                // after it.
                if (j >= 0 && IsLineBreakOpportunity(_fragments[j], current))
                {
                    Remove(i);
                    return true;
                }
            }

            // no break found, try to break the last fragment even if inside a word
            var last = _fragments[_fragments.Count - 1];

            // Fallback when no opportunity exists: cut even inside a word, as long as more than
            // one character is on the line and the no-break flags of the last fragment and the one
            // before it allow it.
            if ((_fragments.Count > 1 || last.End.Offset - last.Start.Offset > 1) && // don't try breaking if there's just one character
                !last.NoBreakBefore && // we can break before this fragment
                (_fragments.Count <= 1 || !_fragments[_fragments.Count - 2].NoBreakAfter)) // we can break after the previous fragment
            {
                // A single-character last fragment is dropped whole; otherwise only its last
                // character is cut, so repeated calls shrink "abcdef" to "abcde" and so on.
                if (last.End.Offset == last.Start.Offset + 1)
                {
                    // the fragment has just one character, force the break
                    this.Remove(_fragments.Count - 1);
                    return true;
                }

                BreakFragment(last, last.End.Offset - 1);
                return true;
            }

            // Nothing could be removed and the line is left unchanged.
            return false; // forced break
        }

        /// <summary>
        /// Gets a value indicating whether to fragment can have a line break between them.
        /// </summary>
        internal static bool IsLineBreakOpportunity(C1LineFragment fragment1, C1LineFragment fragment2)
        {
            // Either fragment's no-break flag vetoes a break. Non-run or empty fragments always
            // allow one; otherwise the last character of the first fragment is tested against the
            // first character of the second.
            if (fragment1.NoBreakAfter || fragment2.NoBreakBefore)
            {
                return false;
            }

            var run1 = fragment1.Element as C1Run;
            var run2 = fragment2.Element as C1Run;

            return run1 == null || run2 == null ||        // not both fragments are on runs
                   fragment1.Length == 0  || fragment2.Length == 0 ||   // either fragment is empty
            IsLineBreakOpportunity(run1.Text[fragment1.StartOffset + fragment1.Length - 1], run2.Text[fragment2.StartOffset]);
        }

        /// <summary>
        /// Gets a value indicating whehter a line break is allowed between two characters.
        /// </summary>
        private static bool IsLineBreakOpportunity(char a, char b)
        {
            // Breaks are allowed after a space unless another space or closing punctuation
            // follows, after a dash unless another dash follows, after any closing punctuation,
            // and before any opening punctuation. Examples are "a b" between ' ' and 'b',
            // "well-known" after '-', and "f(" before '('. The && terms bind tighter than ||.
            var ca = char.GetUnicodeCategory(a);
            var cb = char.GetUnicodeCategory(b);

            return ca == System.Globalization.UnicodeCategory.SpaceSeparator && cb != System.Globalization.UnicodeCategory.SpaceSeparator && cb != System.Globalization.UnicodeCategory.ClosePunctuation ||
                ca == System.Globalization.UnicodeCategory.DashPunctuation && cb != System.Globalization.UnicodeCategory.DashPunctuation ||
                ca == System.Globalization.UnicodeCategory.ClosePunctuation ||
                cb == System.Globalization.UnicodeCategory.OpenPunctuation;
        }

        /// <summary>
        /// Justifies the line.
        /// </summary>
        internal void Justify()
        {
            // skip the hanging whitespace at the end
            var index = this._fragments.Count - 1;
            // Skip trailing whitespace so hanging spaces neither stretch nor count toward the
            // content width.
            for (; index >= 0 && this._fragments[index].Whitespace; index--)
            {
            }

            // find justifiable segments
            var segments = new List<C1LineFragment>();

            double width = 0;
            bool givenUp = false;

            // Accumulates the width of every remaining fragment while collecting space fragments
            // that are not FixedWidth and have nonzero width. Once a whitespace fragment marked
            // Tab is met, collection stops, so only spaces to the right of the last tab stretch,
            // although everything to its left still counts in width.
            while (index >= 0)
            {
                var fragment = this._fragments[index];

                width += fragment.Width;

                if (!givenUp && fragment.Whitespace && !fragment.FixedWidth && fragment.Width > 0) // don't justify existing space
                {
                    givenUp = givenUp || fragment.Tab; // don't justify tabs

                    if (!givenUp)
                    {
                        segments.Add(fragment);
                    }
                }

                index--;
            }

            // can't justify ...
            if (segments.Count == 0)
            {
                return;
            }

            // The gap is shared equally: AvailableWidth 400, content 370 and 3 spaces add 10 to
            // each. FixedWidth then keeps those spaces from being collected by a later call.
            var extraWidth = (this.AvailableWidth - width) / segments.Count;

            foreach (var segment in segments)
            {
                segment.Width += extraWidth;
                segment.FixedWidth = true;
            }
        }

        /// <summary>
        /// Cleans by removing the deferred text.
        /// </summary>
        internal void CleanPaint()
        {
            DeferredText.Clear();
        }
        #endregion

        internal C1TextElement GetElementFromPoint(Point point)
        {
            // An empty line, an index outside the fragment list, or a point outside the hit
            // fragment's vertical extent all resolve to the parent element.
            if (_fragments.Count == 0)
            {
                return Parent.Element;
            }

            // Searches the fragments' horizontal spans from Left to Left plus FinalWidth. In
            // right-to-left flow, x is mirrored against TotalWidth less the trailing punctuation
            // width first.
            var index = Algorithms.FindValue(_fragments, f => f.Left, f => f.Left + f.FinalWidth, IsRTL ? TotalWidth - point.X - PunctuationWidth : point.X);
            
            if (index < 0 || index >= _fragments.Count)
            {
                return Parent.Element;
            }

            var fragment = _fragments[index];
            if (point.Y >= fragment.Top && point.Y <= fragment.Top + fragment.Height)
            {
                // Nested content is resolved by its own view; a fragment without a view answers
                // with its element.
                var view = Parent.ViewManager.GetView(fragment.Element);

                if (view == null)
                {
                    return fragment.Element;
                }

                return view.GetElementFromPoint(point);
            }

            return Parent.Element;
        }

        #region Hit testing
        /// <summary>
        /// Gets the closest position based on a point.
        /// </summary>
        /// <param name="point">Point to evaluate.</param>
        /// <returns>Closest position, if any; otherwise null.</returns>
        internal C1TextPointer GetPositionFromPoint(Point point)
        {
            var reversed = false;

            // The walk runs right to left when the first run starts with an Arabic character or
            // the line is right-to-left, but not both, since the XOR cancels them. Arabic text in
            // a right-to-left box is therefore walked left to right.
            if (Fragments.Count() > 0 && Fragments.ElementAt(0).Element is C1Run)
            {
                var text = ((C1Run)Fragments.ElementAt(0).Element).Text;
                if (text.Length > 0)
                {
                    reversed = TextHelper.IsArabicCharacter(text[0]);
                }
            }

            reversed ^= this.IsRTL;      

            if (reversed)
            {
                // Walk leftward from the right edge of the text, subtracting widths. The hit is
                // the first fragment whose left edge is at or left of x, or the last fragment.
                var right = Left + Width;
                foreach (var fragment in this.Fragments)
                {
                    if (right - fragment.Width <= point.X || // found fragment under mouse
                        fragment == Fragments.Last()) // last fragment
                    {
                        if (fragment.Element is C1Run)
                        {
                            // Reaching the last fragment with x still left of it means the point
                            // lies beyond the line's start.
                            if (right - fragment.Width > point.X)
                            {
                                return this.FirstCaretPosition;
                            }

                            var run = fragment.Element as C1Run;

                            // Distance is measured from the fragment's right edge, and the result
                            // is clamped so it never lands before a leading newline.
                            var position = FindClosest(run, right - point.X, fragment.Start.Offset, fragment.End.Offset);

                            return position < FirstCaretPosition ? FirstCaretPosition : position;
                        }
                       
                        // Fragments not on runs delegate to their element's view.
                        return Parent.ViewManager.GetView(fragment.Element).GetPositionFromPoint(point);
                    }

                    right -= fragment.Width;
                }

                return this.FirstCaretPosition;
            }
            else
            {
                var left = Left;

                C1LineFragment fragment = null;

                foreach (var current in this.Fragments)
                {
                    if (current.Width + left >= point.X || // found fragment under mouse
                        current == this.Fragments.Last()) // last fragment
                    {
                        if (current.Element is C1Run)
                        {
                            // The point lies right of the whole line.
                            if (current.Width + left < point.X)
                            {
                                return this.LastCaretPosition;
                            }

                            var run = current.Element as C1Run;

                            // A click on the left half of a hyperlinked fragment's first character
                            // returns the end of the preceding fragment, so the caret lands just
                            // outside the link. This needs a preceding fragment.
                            bool isHyperlink = current.Element.GetParents().Where(p => p is C1Hyperlink).Count() > 0;
                            if (isHyperlink && fragment != null && point.X < left + TextHelper.Measure(run, current, 0, 1) / 2)
                            {
                                return fragment.End;
                            }

                            // The result is clamped so it never passes a trailing newline.
                            var position = FindClosest(run, point.X - left, current.Start.Offset, current.End.Offset);

                            return position > LastCaretPosition ? LastCaretPosition : position;
                        }
                        
                        return Parent.ViewManager.GetView(current.Element).GetPositionFromPoint(point);
                    }

                    left += current.Width;
                    fragment = current;
                }

                return LastCaretPosition;
            }
        }

        /// <summary>
        /// Gets a fragment based on a position.
        /// </summary>
        /// <param name="position">Position to evaluate.</param>
        /// <returns>Fragment, if any; otherwise null.</returns>
        internal C1LineFragment FindFragment(C1TextPointer position)
        {
            // First fragment whose End is at or after the position; positions past the line map to
            // its final fragment.
            return Fragments.FirstOrDefault(f => position <= f.End) ?? Fragments.Last();
        }
        #endregion

        #region Helper methods
        private void UpdateHeightAndBaseline()
        {
            // Baseline is measured down from the line top. The align step raises a fragment by
            // offset, then takes the larger ascent and the larger descent. For example, line
            // baseline 12 and height 16 with a fragment of Baseline 10 and Height 18 at offset 0
            // gives baseline 12 and height 12 + max(4, 8) = 20.
            _height = _baseline = 0;

            Action<C1LineFragment, double> align = (fragment, offset) =>
            {
                var newBaseline = Math.Max(_baseline, fragment.Baseline - offset);
                var newHeight = newBaseline + Math.Max(_height - _baseline, fragment.Height - fragment.Baseline + offset);

                _baseline = newBaseline;
                _height = newHeight;
            };

            foreach (var fragment in this.Fragments)
            {
                switch (fragment.Element.VerticalAlignment)
                {
                    case C1VerticalAlignment.Baseline: align(fragment, 0); break;
                    // Grows the line by the amount the fragment exceeds the height so far and
                    // moves the baseline down by the same amount. The result depends on fragment
                    // order, because only earlier fragments are counted.
                    case C1VerticalAlignment.Bottom:
                        {
                            var diff = Math.Max(fragment.Height - _height, 0);
                            _baseline += diff;
                            _height += diff;
                            break;
                        }

                    // Top alignment only extends the height; the baseline stays.
                    case C1VerticalAlignment.Top: _height = Math.Max(_height, fragment.Height); break;
                    case C1VerticalAlignment.Middle:
                        {
                            var xheight = this.XHeight;
                            
                            // Centres the fragment on half the x-height above the baseline: its
                            // ascent is h/2 + x/2 and its descent is h/2 − x/2.
                            var newBaseline = Math.Max(_baseline, fragment.Height / 2 + xheight / 2);
                            var newHeight = newBaseline + Math.Max(_height - _baseline, fragment.Height / 2 - xheight / 2);

                            _baseline = newBaseline;
                            _height = newHeight;
                            break;
                        }
                    // A positive offset lowers the fragment, so Sub drops it by its own descent
                    // and Super raises it by the x-height.
                    case C1VerticalAlignment.Sub: align(fragment, fragment.Height - fragment.Baseline); break;
                    case C1VerticalAlignment.Super: align(fragment, -XHeight); break;
                }
            }

            // Rounded up to a whole number, so 19.2 becomes 20.
            _height = Math.Ceiling(_height);
        }

        private void UpdatePunctuationWidth()
        {
            // Measures the width of trailing non-alphanumeric text. Fragments without letters or
            // digits add their full width; in the last fragment that has one, only the text after
            // its last letter or digit is measured. For example, "Hi," followed by "!?" gives the
            // width of "!?" plus that of ",".
            _punctuationWidth = 0;
            C1LineFragment fragment = null;
            string text = null;

            for (var i = _fragments.Count() - 1; i > -1; i--)
            {
                fragment = _fragments[i];
                text = fragment.Text;
                // LastOrDefault yields '\0' when no letter or digit exists, which the zero test
                // below relies on.
                var letterNumber = text.LastOrDefault(c => char.IsLetter(c) || char.IsNumber(c));
                
                if (letterNumber == 0)
                {
                    _punctuationWidth += fragment.Width;
                }
                else
                {
                    // LastIndexOf finds the same position the predicate matched, because any later
                    // occurrence of that character would also have matched.
                    int lastIndexOfLetterNumber = text.LastIndexOf(letterNumber);
                    if (lastIndexOfLetterNumber == text.Length - 1)
                    {
                        break;  //If last character is number/letter then we don't need to change punctuationwidth
                    }
                    else
                    {
                        _punctuationWidth += TextHelper.Measure(text.Substring(lastIndexOfLetterNumber + 1), fragment.FontFamily, fragment.FontWeight, fragment.FontStyle, fragment.FontSize);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the closest character.
        /// </summary>
        /// <param name="run">Run to evaluate.</param>
        /// <param name="point">X point to evaluate.</param>
        /// <param name="start">Start position.</param>
        /// <param name="end">End position.</param>
        /// <returns>Closest position, if any; otherwise null.</returns>
        private static C1TextPointer FindClosest(C1Run run, double point, int start, int end)
        {
            // An empty range, or a point at or left of the start, maps to the start offset.
            if (end == start || point <= 0)
            {
                return new C1TextPointer(run, start);
            }

            // much faster than measuring each character

            var info = TextHelper.PackFont(run.FontFamilyCode, run.FontWeightCode, run.FontStyleCode);
            var size = run.FontSize;
            // Each character is measured with its neighbours and halved, so the point crosses zero
            // at a character's midpoint. With 10-wide characters from offset 0 and a point of 17,
            // the steps give 12, then 2, then −8, and the result is offset 2, just after the
            // character spanning 10 to 20.
            var width = TextHelper.Measure(run.Text[start], start - 1 >= 0 ? run.Text[start - 1] : '\0', start + 1 < run.Text.Length ? run.Text[start + 1]: '\0', info, size) / 2;

            point -= width;

            int i = start + 1;
            for (; i < end && point >= 0; i++)
            {
                double cwidth = TextHelper.Measure(run.Text[i], i - 1 >= 0 ? run.Text[i - 1] : '\0', i + 1 < run.Text.Length ? run.Text[i + 1] : '\0', info, size) / 2;
                point -= cwidth + width;
                width = cwidth;
            }

            // If the loop reached end with the point still non-negative, end is returned. Forward
            // direction is chosen only when the overshoot lies within the half-width last
            // measured.
            return new C1TextPointer(run, point >= 0 ? i : i - 1, point < 0 && -point <= width ? LogicalDirection.Forward : LogicalDirection.Backward);
        }
        #endregion

        internal bool IsRTL
        {
            get
            {
                // Searches the Start element and its ancestors for the first C1Document; the line
                // is right-to-left when that document's box flows RightToLeft. Start must be set.
                var parent = this.Start.Element.GetParents();
                parent.Add(Start.Element);
                var doc = parent.FirstOrDefault(p => p is C1Document) as C1Document;
                if (doc != null && doc.RichTextBox != null && doc.RichTextBox.FlowDirection == FlowDirection.RightToLeft)
                {
                    return true;
                }

                return false;
            }
        }

        internal bool NeedsRefreshLayout
        {
            get
            {
                // Same document lookup; true when the box's flow direction differs from its
                // LastFlowDirection.
                var parent = this.Start.Element.GetParents();
                parent.Add(Start.Element);
                var doc = parent.FirstOrDefault(p => p is C1Document) as C1Document;
                if (doc != null && doc.RichTextBox != null && doc.RichTextBox.FlowDirection != doc.RichTextBox.LastFlowDirection)
                {
                    return true;
                }
                return false;
            }
        }

        internal System.Windows.Controls.Canvas Canvas;

        /// <summary>
        /// Base horizontal offset that RelativeLeft adds for every alignment.
        /// </summary>
        internal double NegativeIndent;
    }
}
