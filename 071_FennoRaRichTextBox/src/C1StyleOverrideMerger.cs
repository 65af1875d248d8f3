/*
 * Merges the style ranges of several IStyleOverride sources into consecutive ranges, each carrying
 * the combined styles active there. RangeStyleEnumerator turns each source's ranges into a stream
 * of boundary pointers, alternating start and end. GetStyles repeatedly advances the smallest
 * boundary and emits the span since the last one. StylesChanged from every contained override is
 * re-raised with the merger as sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FennoRa.RichTextBox.Documents;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace FennoRa.RichTextBox
{
    public class C1StyleOverrideMerger : IStyleOverride
    {
        private class RangeStyleEnumerator : IEnumerator<C1TextPointer>, IComparable<RangeStyleEnumerator>
        {
            private IEnumerable<C1RangeStyle> enumerable;
            private IEnumerator<C1RangeStyle> enumerator;
            /// <summary>
            /// True while between a range's start and end: Current is then End and CurrentStyle is
            /// the range's style.
            /// </summary>
            private bool isInside;

            public RangeStyleEnumerator(IEnumerable<C1RangeStyle> enumerable)
            {
                this.enumerable = enumerable;
                this.Reset();
            }

            public C1TextPointer Current
            {
                get
                {
                    return isInside ? enumerator.Current.Range.End : enumerator.Current.Range.Start;
                }
            }

            public C1TextElementStyle CurrentStyle
            {
                get
                {
                    // Outside a range a source contributes an empty style.
                    return isInside ? enumerator.Current.Style : new C1TextElementStyle();
                }
            }

            object System.Collections.IEnumerator.Current
            {
                get { return this.Current; }
            }

            /// <summary>
            /// The first call moves to a range's start; the next stays on that range and moves to
            /// its end. It returns false only when no range is left.
            /// </summary>
            public bool MoveNext()
            {
                if (isInside)
                {
                    isInside = false;
                    return enumerator.MoveNext();
                }
                else
                {
                    isInside = true;
                    return true;
                }
            }

            public void Reset()
            {
                enumerator = enumerable.GetEnumerator();
                isInside = true;
            }

            public void Dispose()
            {
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Lets Min() pick the source whose next boundary comes first.
            /// </summary>
            public int CompareTo(RangeStyleEnumerator other)
            {
                return this.Current.CompareTo(other.Current);
            }
        }

        private C1ObservableCollection<IStyleOverride> _overrides = new C1ObservableCollection<IStyleOverride>();
        public C1StyleOverrideMerger()
        {
            // A reset reports no OldItems, so handlers are detached before the items are cleared.
            _overrides.CollectionChanging += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    foreach (IStyleOverride item in _overrides)
                    {
                        item.StylesChanged -= this.OnStylesChanged;
                    }
                }
            };
            _overrides.CollectionChanged += (s, e) =>
                {
                    if (e.OldItems != null)
                    {
                        foreach (IStyleOverride item in e.OldItems.OfType<IStyleOverride>())
                        {
                            item.StylesChanged -= this.OnStylesChanged;
                        }
                    }
                    // Detaching before attaching leaves each override subscribed exactly once.
                    foreach (IStyleOverride item in _overrides)
                    {
                        item.StylesChanged -= this.OnStylesChanged;
                        item.StylesChanged += this.OnStylesChanged;
                    }                    
                };
        }

        public Collection<IStyleOverride> Overrides
        {
            get
            {
                return _overrides;
            }
        }

        #region IStyleOverride Members

        public IEnumerable<C1RangeStyle> GetStyles(C1TextRange range)
        {
            // Sources with no ranges fail the first MoveNext and are dropped. Example: A has bold
            // on [2,5) and B italic on [4,8), queried over [0,10). This yields bold [2,4),
            // bold+italic [4,5) and italic [5,8); [0,2) is empty and is skipped.
            var rangeEnumerators = _overrides.Select(o => new RangeStyleEnumerator(o.GetStyles(range))).Where(e => e.MoveNext()).ToList();
            C1TextPointer start = range.Start;
            while (start < range.End && rangeEnumerators.Count > 0)
            {
                var min = rangeEnumerators.Min();
                // A boundary at or before start only advances its source without emitting.
                if (min.Current > start)
                {
                    var mergedStyle = rangeEnumerators.Aggregate(new C1TextElementStyle(), (accum, e) => { accum.Add(e.CurrentStyle); return accum; });
                    if (mergedStyle.Count > 0)
                    {
                        yield return new C1RangeStyle(new C1TextRange(start, min.Current), mergedStyle);
                    }
                    start = min.Current;
                }

                if (!min.MoveNext())
                {
                    rangeEnumerators.Remove(min);
                }      
            }
        }

        public event EventHandler<StyleOverrideChangeEventArgs> StylesChanged;
        private void OnStylesChanged(object sender, StyleOverrideChangeEventArgs e)
        {
            if (StylesChanged != null)
                StylesChanged(this, e);
        }
        #endregion
    }
}
