/*
 * Keeps a list of styles applied to text ranges together with an ordered list of edges: one start
 * edge and one end edge per style, each linked to the edge after it. The Collection overrides keep
 * the edge list in step with every insert, replace, remove and clear, and raise StylesChanged with
 * the span that changed. GetStyles sweeps the edges to split overlapping styles into contiguous
 * segments. RemoveRange walks the same order to drop styles that overlap a range.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// Represents an ordered collection of <see cref="C1RangeStyle"/> objects.
    /// </summary>
    public class C1RangeStyleCollection : Collection<C1RangeStyle>, IStyleOverride
    {
        #region ** events

        /// <summary>
        /// Occurs when one or more styles in this collection have changed.
        /// </summary>
        public event EventHandler<StyleOverrideChangeEventArgs> StylesChanged;
        #endregion

        #region ** object model

        /// <summary>
        /// Removes all styles affecting the text located in the specified range.
        /// </summary>
        /// <param name="range">Range to remove style in.</param>
        public void RemoveRange(C1TextRange range)
        {
            // Marks styles whose start edge lies at or before range.End; because edges are
            // ordered, a style's start is seen before its end.
            var styleFound = new Dictionary<C1RangeStyle, bool>();
            // Iterates a snapshot because Remove goes through RemoveItem and RemoveEdges, which
            // delete entries from _edges during the loop.
            foreach (var edge in _edges.ToList())
            {
                if (edge.IsStart)
                {
                    // styles that start at or before the end of range needs to be removed
                    if (edge.Position <= range.End)
                    {
                        styleFound[edge.RangeStyle] = true;
                    }
                }
                else
                {
                    // A marked style whose end is at or after range.Start overlaps the range,
                    // touching ends included; for range [10,20], a style [5,10] is removed but
                    // [0,8] is not.
                    if ((edge.Position >= range.Start) && styleFound.ContainsKey(edge.RangeStyle))
                    {
                        this.Remove(edge.RangeStyle);
                    }
                }
            }
        }

        /// <summary>
        /// Gets all styles located in the specified range.
        /// </summary>
        /// <param name="range">Range to get styles in.</param>
        public IEnumerable<C1RangeStyle> GetStyles(C1TextRange range)
        {
            if (_edges.Count == 0)
            {
                yield break;
            }
            // Sweeps edges in order, keeping the styles open at the current position; each gap
            // between two distinct edge positions becomes one segment.
            var openedStyles = new List<C1RangeStyle>();
            var position = _edges[0].Position;
            // The sweep stops once the current position reaches range.End, so a segment that
            // starts before End can still end past it.
            for (int i = 0; i < _edges.Count && position < range.End; i++)
            {
                var newPosition = _edges[i].Position;
                // A segment is emitted only when some style is open, the span is non-empty and it
                // ends after range.Start; segments are not clipped, so the first can begin before
                // range.Start. Styles A [0,10] and B [5,15] give [0,5] A, [5,10] A+B, [10,15] B.
                if ((openedStyles.Count > 0) && (position != newPosition) && (newPosition > range.Start))
                {
                    var style = new C1TextElementStyle();
                    openedStyles.ForEach(s => style.Add(s.Style));
                    // Skips segments whose combined style ended up empty.
                    if (style.Count > 0)
                    {
                        yield return new C1RangeStyle(new C1TextRange(position, newPosition), style);
                    }
                }
                if (_edges[i].IsStart)
                {
                    openedStyles.Add(_edges[i].RangeStyle);
                }
                else
                {
                    openedStyles.Remove(_edges[i].RangeStyle);
                }
                position = newPosition;
            }
        }

        #endregion

        #region ** overrides

        /// <inheritDoc />
        protected override void ClearItems()
        {
            base.ClearItems();
            // The changed span runs from the first edge to the last and must be read before _edges
            // is cleared; no event is raised when there were no edges.
            C1TextRange changedRange = null;
            if (_edges.Count > 0)
            {
                changedRange = new C1TextRange(_edges.First().Position, _edges.Last().Position);
            }
            _edges.Clear();
            if (changedRange != null)
            {
                OnStylesChanged(changedRange);
            }
        }

        /// <inheritDoc />
        protected override void InsertItem(int index, C1RangeStyle item)
        {
            base.InsertItem(index, item);
            AddEdges(item);
            OnStylesChanged(item.Range);
        }

        /// <inheritDoc />
        protected override void RemoveItem(int index)
        {
            var old = this[index];
            base.RemoveItem(index);
            // RemoveEdges raises StylesChanged itself, using the old item's edge positions.
            RemoveEdges(old);
        }

        /// <inheritDoc />
        protected override void SetItem(int index, C1RangeStyle item)
        {
            var old = this[index];
            base.SetItem(index, item);
            RemoveEdges(old);
            // Old edges go first so the new ones are placed against the remaining order.
            AddEdges(item);
        }
        #endregion

        #region ** private

        private void AddEdges(C1RangeStyle item)
        {
            // The start edge is inserted before the end position is searched, since that insertion
            // shifts later indexes.
            AddEdge(FindEdge(item.Range.Start), new RangeStyleEdge(item, true));
            AddEdge(FindEdge(item.Range.End), new RangeStyleEdge(item, false));
            OnStylesChanged(item.Range);
        }

        private void AddEdge(int index, RangeStyleEdge edge)
        {
            // Links the new edge to the one it displaces and the previous edge to the new one, so
            // the Next chain that FindEdge reads matches list order.
            if (index < _edges.Count)
            {
                edge.Next = _edges[index];
            }
            if (index > 0)
            {
                _edges[index - 1].Next = edge;
            }
            _edges.Insert(index, edge);
        }

        private void RemoveEdges(C1RangeStyle item)
        {
            C1TextPointer editedStart = null;
            C1TextPointer editedEnd = null;
            // The index advances only when nothing was removed, because RemoveAt shifts the next
            // edge into slot i.
            for (int i = 0; i < _edges.Count; )
            {
                if (_edges[i].RangeStyle == item)
                {
                    if (_edges[i].IsStart)
                    {
                        editedStart = _edges[i].Position;
                    }
                    else
                    {
                        editedEnd = _edges[i].Position;
                    }
                    RemoveEdge(i);
                }
                else
                {
                    i++;
                }
            }
            // The event fires only when both edges of the item were found.
            if ((editedStart != null) && (editedEnd != null))
            {
                OnStylesChanged(new C1TextRange(editedStart, editedEnd));
            }
        }

        private void RemoveEdge(int index)
        {
            if (index > 0)
            {
                // Bridges the Next chain over the removed edge; the last edge ends up with Next
                // null.
                _edges[index - 1].Next = (index + 1 < _edges.Count) ? _edges[index + 1] : null;
            }
            _edges.RemoveAt(index);
        }

        /// <summary>
        /// Returns the insertion index for an edge at position: 0 for an empty list or a negative
        /// search result, Count when the search returns Count, otherwise the slot just after the
        /// found edge.
        /// </summary>
        private int FindEdge(C1TextPointer position)
        {
            if (_edges.Count == 0)
            {
                return 0;
            }
            // The search gets each edge's position and, as a second key, its Next edge's position,
            // or its own position for the last edge.
            var index = Algorithms.FindValue(_edges, e => e.Position,
                e => (e.Next != null) ? e.Next.Position : e.Position, position);
            if (index < 0)
            {
                return 0;
            }
            if (index == _edges.Count)
            {
                return _edges.Count;
            }
            return index + 1;
        }

        private void OnStylesChanged(C1TextRange range)
        {
            if (StylesChanged != null)
            {
                StylesChanged(this, new StyleOverrideChangeEventArgs(range));
            }
        }
        #endregion

        #region ** RangeStyleEdge helper class

        /// <summary>
        /// One boundary of a style; Position is taken from the range's Start or End at
        /// construction, and Next points to the following edge in _edges.
        /// </summary>
        private class RangeStyleEdge
        {
            public RangeStyleEdge(C1RangeStyle rangeStyle, bool isStart)
            {
                RangeStyle = rangeStyle;
                IsStart = isStart;
                Position = IsStart ? RangeStyle.Range.Start : RangeStyle.Range.End;
            }

            public C1TextPointer Position { get; set; }
            public C1RangeStyle RangeStyle;
            public bool IsStart;
            public RangeStyleEdge Next { get; set; }
        }
        #endregion

        #region ** fields

        /// <summary>
        /// Edges kept in position order, separate from the Collection's own item list.
        /// </summary>
        private List<RangeStyleEdge> _edges = new List<RangeStyleEdge>();
        #endregion
    }
}
