/*
 * Merges the styles reported by several style overrides into one sequence of non-overlapping
 * styled ranges, and re-raises their change events as its own. The constructor keeps this object
 * subscribed to StylesChanged on the overrides in the collection. GetStyles steps through every
 * override's range starts and ends in order and combines the styles active between each pair of
 * neighbouring boundaries.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using C1.Phone.RichTextBox.Documents;
using System.Collections.Specialized;
using System.Collections;

namespace C1.Phone.RichTextBox
{

    public class C1StyleOverrideMerger : IStyleOverride
    {
        public event EventHandler<StyleOverrideChangeEventArgs> StylesChanged;
        C1ObservableCollection<IStyleOverride> _overrides = new C1ObservableCollection<IStyleOverride>();

        public C1StyleOverrideMerger()
        {
            // A Reset does not list the items it removes, so handlers are detached from every item
            // before it happens.
            _overrides.CollectionChanging += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                    foreach (IStyleOverride o in _overrides)
                        o.StylesChanged -= OnStylesChanged;
            };
            _overrides.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null)
                    foreach (IStyleOverride item in e.OldItems.OfType<IStyleOverride>())
                        item.StylesChanged -= OnStylesChanged;

                foreach (IStyleOverride o in _overrides)
                {
                    // Removing before adding leaves each item subscribed once, even if it was
                    // already subscribed.
                    o.StylesChanged -= OnStylesChanged;
                    o.StylesChanged += OnStylesChanged;
                }
            };
        }

        public System.Collections.ObjectModel.Collection<IStyleOverride> Overrides
        {
            get { return _overrides; }
        }

        /// <summary>
        /// Example: with A bold on [2,5), B italic on [4,8) and range [0,10), this yields [2,4)
        /// bold, [4,5) bold and italic, then [5,8) italic; [0,2) has no style and is skipped.
        /// </summary>
        public IEnumerable<C1RangeStyle> GetStyles(C1TextRange range)
        {
            var enumerables = _overrides
                .Select(o => new RangeStyleEnumerator(o.GetStyles(range)))
                .Where(e => e.MoveNext())
                .ToList();

            var current = range.Start;

            while (current < range.End && enumerables.Count > 0)
            {
                var min = enumerables.Min();
                // When two boundaries fall at the same point, no empty segment is produced; the
                // enumerator is only advanced.
                if (min.Current > current)
                {
                    var merged = enumerables.Aggregate(new C1TextElementStyle(), (accum, e) =>
                    {
                        accum.Add(e.CurrentStyle);
                        return accum;
                    });

                    if (merged.Count > 0)
                        yield return new C1RangeStyle(new C1TextRange(current, min.Current), merged);

                    current = min.Current;
                }

                // Advancing moves from a range's start to its end, or from its end to the next
                // start; an exhausted enumerator leaves the sweep.
                if (!min.MoveNext())
                    enumerables.Remove(min);
            }
        }

        private void OnStylesChanged(object sender, StyleOverrideChangeEventArgs e)
        {
            if (StylesChanged != null)
                StylesChanged(this, e);
        }


        /// <summary>
        /// Turns styled ranges into a sequence of boundaries that alternate between each range's
        /// start and end.
        /// </summary>
        private class RangeStyleEnumerator : IEnumerator<C1TextPointer>, IComparable<RangeStyleEnumerator>
        {
            private IEnumerable<C1RangeStyle> enumerable;
            private IEnumerator<C1RangeStyle> enumerator;
            /// <summary>
            /// True while Current is a range's end, so the text just before it carries that range's
            /// style.
            /// </summary>
            private bool isInside;

            public RangeStyleEnumerator(IEnumerable<C1RangeStyle> enumerable)
            {
                this.enumerable = enumerable;
                Reset();
            }

            public C1TextPointer Current
            {
                get { return isInside ? enumerator.Current.Range.End : enumerator.Current.Range.Start; }
            }

            public C1TextElementStyle CurrentStyle
            {
                get { return isInside ? enumerator.Current.Style : new C1TextElementStyle(); }
            }

            object IEnumerator.Current
            {
                get { return this.Current; }
            }

            public bool MoveNext()
            {
                if (isInside)
                {
                    isInside = false;
                    return enumerator.MoveNext();
                }

                isInside = true;
                return true;
            }

            public void Reset()
            {
                enumerator = enumerable.GetEnumerator();
                // Set to true so that the first MoveNext advances to the first range.
                isInside = true;
            }

            public void Dispose()
            {
                GC.SuppressFinalize(this);
            }

            public int CompareTo(RangeStyleEnumerator other)
            {
                return this.Current.CompareTo(other.Current);
            }
        }
    }
}
