/*
 * Keeps an ordered list of text ranges and supplies them as a style override, so each range is
 * drawn with Style merged into the decorations its text already has. Add and Remove edit the list
 * at positions found through Find and raise StylesChanged with the area they touched. GetStyles
 * walks the ranges that GetErrorsRange selects and yields styled pieces.
 */
using System;
using System.Collections.Generic;
using FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
    internal class SeparateRangeStyleOverride : IStyleOverride
    {
        public C1TextElementStyle Style { get; set; }
        List<C1TextRange> _errors = new List<C1TextRange>();

        public SeparateRangeStyleOverride(C1TextElementStyle style)
        {
            this.Style = style;
        }

        #region IStyleOverride

        /// <summary>
        /// For each selected range, yields one piece per run of equal element decorations; a piece
        /// ends where the decorations change or at the range end, and the next piece starts at that
        /// pointer.
        /// </summary>
        public IEnumerable<C1RangeStyle> GetStyles(C1TextRange range)
        {
            int starti, endi;
            GetErrorsRange(range, out starti, out endi);

            for (int i = starti; i < endi; i++)
            {
                C1TextRange error = _errors[i];
                C1TextPointer start = error.Start, pos = start;
                while (pos != null && pos <= error.End)
                {
                    if (pos.Element.TextDecorations != start.Element.TextDecorations || pos == error.End)
                    {
                        C1TextElementStyle style = new C1TextElementStyle(this.Style);
                        object td;
                        style.TryGetValue(C1TextElement.TextDecorationsProperty, out td);
                        style[C1TextElement.TextDecorationsProperty] = Join(start.Element.TextDecorations, td as C1TextDecorationCollection);
                        yield return new C1RangeStyle(new C1TextRange(start, pos), style);
                        start = pos;
                    }
                    pos = pos.GetPositionAtOffset(1);
                }
            }
        }

        /// <summary>
        /// Returns the other collection when either one is null, so two nulls give null; otherwise
        /// returns a new collection with td's items followed by td2's.
        /// </summary>
        static C1TextDecorationCollection Join(C1TextDecorationCollection td, C1TextDecorationCollection td2)
        {
            if (td == null)
                return td2;
            if (td2 == null)
                return td;

            C1TextDecorationCollection n = new C1TextDecorationCollection();
            foreach (C1TextDecoration c in td)
                n.Add(c);
            foreach (C1TextDecoration c in td2)
                n.Add(c);
            return n;
        }

        public void Add(C1TextRange range)
        {
            var i = Find(range.Start);
            // Find gives -1 when the range starts before every stored range, so the insert goes to
            // index 0; the Min keeps the index within the list.
            _errors.Insert(Math.Min(i + 1, _errors.Count), range);

            OnStylesChanged(range);
        }

        public void Remove(C1TextRange range)
        {
            int starti, endi;
            GetErrorsRange(range, out starti, out endi);

            if (endi > starti)
            {
                // Spans from the first to the last removed range, so the change notice covers all
                // of them, even past the given range.
                C1TextRange range2 = new C1TextRange(_errors[starti].Start, _errors[endi - 1].End);
                _errors.RemoveRange(starti, endi - starti);

                OnStylesChanged(range2);
            }
        }
        #endregion

        public void GetErrorsRange(C1TextRange range, out int start, out int end)
        {
            start = Find(range.Start);
            end = Find(range.End);
            // A negative end means the whole range lies before the stored ranges, which gives the
            // empty span 0..0.
            if (end < 0)
            {
                start = end = 0;
                return;
            }

            if (start < 0)
                start = 0;//if start==-1 than first range starts after this one
            else if (start < _errors.Count && !range.Intersects(_errors[start]))
                start++;//try next range if not intersects (beginning of range is in previous range boundary)

            // Makes end exclusive and never below start: if start moved from 2 to 3 and end is 2,
            // the result is the empty span 3..3.
            end = Math.Max(Math.Min(end + 1, _errors.Count), start);
        }

        public int Find(C1TextPointer pos)
        {
            return Algorithms.FindValue(_errors, (r) => r.Start, (r) => r.End, pos);
        }

        public C1TextRange FindContaining(C1TextPointer position)
        {
            int i = Find(position);
            // The index from Find may point at a range that does not hold the position, so
            // containment is checked.
            if (i < 0 || i >= _errors.Count || !_errors[i].Contains(position))
                return null;
            return _errors[i];
        }

        public void Clear()
        {
            _errors.Clear();
        }

        public event EventHandler<StyleOverrideChangeEventArgs> StylesChanged;
        private void OnStylesChanged(C1TextRange range)
        {
            if (StylesChanged != null)
                StylesChanged(this, new StyleOverrideChangeEventArgs(range));
        }
    }
}
