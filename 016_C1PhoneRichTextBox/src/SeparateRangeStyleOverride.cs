/*
 * Keeps an ordered list of text ranges and gives them an extra style through IStyleOverride. Add
 * and Remove edit the list and raise StylesChanged with the affected span, so listeners can
 * restyle it. GetStyles uses GetErrorsRange to pick the stored ranges within a requested range. It
 * then splits each one wherever the underlying element's decorations change and merges those
 * decorations with the override's own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    internal class SeparateRangeStyleOverride : IStyleOverride
    {
        public C1TextElementStyle Style { get; set; }
        /// <summary>
        /// Add inserts each range just after the index Find returns for its start, which keeps the
        /// order that Find and GetErrorsRange search.
        /// </summary>
        private List<C1TextRange> _errors = new List<C1TextRange>();

        public SeparateRangeStyleOverride(C1TextElementStyle style)
        {
            this.Style = style;
        }

        public IEnumerable<C1RangeStyle> GetStyles(C1TextRange range)
        {
            int starti, endi;
            GetErrorsRange(range, out starti, out endi);

            for (int i = starti; i < endi; i++)
            {
                var error = this._errors[i];
                C1TextPointer start = error.Start;
                C1TextPointer pos = start;

                // Walks one offset at a time and emits a piece whenever the element's
                // TextDecorations object differs by reference from the one at the piece's start,
                // and again at error.End. For example, a five-character error whose last two
                // characters carry a different decorations object yields the pieces 0–3 and 3–5.
                while (pos != null && pos <= error.End)
                {
                    if ((object)pos.Element.TextDecorations != (object)start.Element.TextDecorations || pos == error.End)
                    {
                        var style = new C1TextElementStyle(this.Style);
                        Object td;
                        style.TryGetValue(C1TextElement.TextDecorationsProperty, out td);
                        // The element's own decorations and the override's are combined, so
                        // neither replaces the other.
                        style[C1TextElement.TextDecorationsProperty] = Join(start.Element.TextDecorations, td as C1TextDecorationCollection);
                        yield return new C1RangeStyle(new C1TextRange(start, pos), style);

                        start = pos;
                    }

                    pos = pos.GetPositionAtOffset(1);
                }
            }            
        }

        /// <summary>
        /// If either side is null, the other is returned as is; a new collection, with the first's
        /// items followed by the second's, is built only when both exist.
        /// </summary>
        static C1TextDecorationCollection Join(C1TextDecorationCollection td, C1TextDecorationCollection td2)
        {
            if (td == null)
                return td2;
            if (td2 == null)
                return td;

            var res = new C1TextDecorationCollection();
            foreach (var item in td) res.Add(item);
            foreach (var item in td2) res.Add(item);

            return res;
        }

        public void Add(C1TextRange range)
        {
            var index = this.Find(range.Start);
            // A Find result of -1 inserts at the front; the Min clamp keeps the index within
            // bounds.
            this._errors.Insert(Math.Min(index + 1, this._errors.Count), range);

            this.OnStylesChanged(range);
        }

        public void Remove(C1TextRange range)
        {
            int starti, endi;
            this.GetErrorsRange(range, out starti, out endi);

            if (endi > starti)
            {
                // The reported span runs from the first removed range's start to the last one's
                // end.
                var r = new C1TextRange(_errors[starti].Start, _errors[endi - 1].End);
                this._errors.RemoveRange(starti, endi - starti);
                this.OnStylesChanged(r);
            }
        }

        /// <summary>
        /// Produces the half-open index span [start, end) of stored ranges that may overlap range.
        /// A negative Find for range.End gives the empty span 0..0, and the entry at start is
        /// skipped when it does not intersect range.
        /// </summary>
        public void GetErrorsRange(C1TextRange range, out int start, out int end)
        {
            start = this.Find(range.Start);
            end = this.Find(range.End);

            if (end < 0)
            {
                start = end = 0;
                return;
            }

            if (start < 0)
            {
                start = 0;
            }
            else if (start < this._errors.Count && !range.Intersects(this._errors[start]))
            {
                start++;
            }

            // Keeping end at least equal to start prevents a negative span.
            end = Math.Max(Math.Min(end + 1, this._errors.Count), start);
        }

        public int Find(C1TextPointer pos)
        {
            return Algorithms.FindValue(this._errors, r => r.Start, r => r.End, pos);
        }

        /// <summary>
        /// Returns null unless the range that Find selects actually contains position.
        /// </summary>
        public C1TextRange FindContaining(C1TextPointer position)
        {
            var i = Find(position);
            if (i < 0 || i >= this._errors.Count || !this._errors[i].Contains(position))
                return null;

            return _errors[i];
        }

        public void Clear()
        {
            this._errors.Clear();
        }

        private EventHandler<StyleOverrideChangeEventArgs> _stylesChanged;

        public event EventHandler<StyleOverrideChangeEventArgs> StylesChanged
        {
            // Each add or remove retries a compare-exchange until no other thread has swapped the
            // delegate in between, so concurrent subscriptions are not lost.
            add
            {
                EventHandler<StyleOverrideChangeEventArgs> handler = this._stylesChanged;
                EventHandler<StyleOverrideChangeEventArgs> comparand;

                do
                {
                    comparand = handler;
                    EventHandler<StyleOverrideChangeEventArgs> combined = (EventHandler<StyleOverrideChangeEventArgs>)Delegate.Combine(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this._stylesChanged, combined, comparand);
                } while (handler != comparand);
            }
            remove
            {
                EventHandler<StyleOverrideChangeEventArgs> handler = this._stylesChanged;
                EventHandler<StyleOverrideChangeEventArgs> comparand;
                do
                {
                    comparand = handler;
                    EventHandler<StyleOverrideChangeEventArgs> val = (EventHandler<StyleOverrideChangeEventArgs>)Delegate.Remove(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this._stylesChanged, val, comparand);
                } while (handler != comparand);
            }
        }

        private void OnStylesChanged(C1TextRange range)
        {
            if (this._stylesChanged != null)
                this._stylesChanged(this, new StyleOverrideChangeEventArgs(range));
        }
    }
}
