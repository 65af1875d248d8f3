using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
#if FENNORA
using FennoRa.RichTextBox.Documents;
#else
using C1.Phone.RichTextBox.Documents;
#endif
using System.Windows;
using System.Windows.Documents;

#if FENNORA
namespace FennoRa.RichTextBox
#else
namespace C1.Phone.RichTextBox
#endif
{
    /// <summary>
    /// Keeps ranges sorted by start and non-overlapping; the caller supplies how to read a range's
    /// start and end and how to build one from two positions.
    /// </summary>
    internal class RangeList<T, T2> : IEnumerable<T> where T2:IComparable<T2>
    {
        private Func<T, T2> _start;
        private Func<T, T2> _end;
        private Func<T2, T2, T> _create;

        private List<T> _ranges = new List<T>();

        public RangeList(Func<T2, T2, T> create, Func<T, T2> start, Func<T, T2> end)
        {
            _start = start;
            _end = end;
            _create = create;
        }

        public void Add(T range)
        {
            // Find gives -1 when the position lies before every range and Count when it lies past
            // the last range's end.
            int start = Find(_start(range));
            int end;

            T2 endValue;

            if (start < 0)
            {
                _ranges.Insert(0, range);
                start = 0;
            }
            else
            {
                // Past the last range, so it can be appended without any merging.
                if (start >= _ranges.Count)
                {
                    _ranges.Add(range);
                    return;
                }

                var pos = _start(range);
                // Touching ranges (start equal to the found range's end) are not inserted
                // separately; they extend the found range instead.
                if (pos.CompareTo(_end(_ranges[start])) > 0)
                {
                    start++;
                    _ranges.Insert(start, range);
                }
            }

            end = Find(_end(range));
            endValue = _end(range);

            // If the new end falls inside a stored range, the merged range takes that range's end,
            // so [2,5) added to [0,3),[4,8) gives [0,8).
            if (end < _ranges.Count)
            {
                if (_end(range).CompareTo(_end(_ranges[end])) <= 0)
                {
                    endValue = _end(_ranges[end]);
                }
                end++;
            }

            // Rebuilt from the first kept range's start so a range starting inside an existing one
            // keeps the earlier start.
            _ranges[start] = _create(_start(_ranges[start]), endValue);

            // merge ranges between start and end
            if (end - start > 1)
            {
                _ranges.RemoveRange(start + 1, end - (start + 1));
            }
        }

        public void Remove(T range)
        {
            // don't remove empty ranges
            T2 pos = _start(range);
            if (pos.Equals(_end(range)))
                return;

            int start = Find(_start(range));
            int end = Find(_end(range));

            // nothing to remove when the range lies before the first
            // or starts after the last stored range
            if (end < 0 || start == _ranges.Count)
                return;

            // A removal strictly inside one stored range splits it in two, e.g. removing [3,5)
            // from [0,10) leaves [0,3) and [5,10).
            if (end == start)
            {
                T current = _ranges[start];
                T2 rangeEnd = _end(range);
                if (rangeEnd.CompareTo(_end(current)) < 0)
                {
                    T2 rangeStart = _start(range);
                    if (rangeStart.CompareTo(_start(current)) > 0)
                    {
                        _ranges[start] = _create(_start(current), _start(range));
                        _ranges.Insert(start + 1, _create(_end(range), _end(current)));
                        return;
                    }
                }
            }

            // handle start
            if (start >= 0)
            {
                T current = _ranges[start];
                if (_start(current).Equals(_start(range)))
                {
                    // The range at start is wholly covered from its beginning, so it is moved into
                    // the deleted span below.
                    start--;
                }
                else
                {
                    T2 cmp= _start(range);
                    if (cmp.CompareTo(_end(current)) < 0)
                    {
                        _ranges[start] = _create(_start(current), _start(range));
                    }
                }
            }

            // handle end
            if (end < _ranges.Count)
            {
                T current = _ranges[end];
                T2 cmp = _end(current);
                // The range at end finishes within the removed span, so it is deleted too.
                if (cmp.CompareTo(_end(range)) <= 0)
                {
                    end++;
                }
                else
                {
                    if (!_end(range).Equals(_start(current)))
                    {
                        _ranges[end] = _create(_end(range), _end(current));
                    }
                }
            }

            // Deletes every range strictly between the trimmed neighbours.
            if (end - start > 1)
            {
                _ranges.RemoveRange(start + 1, end - (start + 1));
            }
        }

        public bool Intersects(T range)
        {
            T2 pos = _start(range);
            if (pos.Equals(_end(range)))
                return false;

            int index = Find(_start(range));

            // Starts after all stored ranges, so nothing can overlap.
            if (index == _ranges.Count)
            {
                return false;
            }

            if (index >= 0)
            {
                T2 storedEnd = _end(_ranges[index]);
                if (storedEnd.CompareTo(_start(range)) > 0)
                    return true;
            }

            int endIndex = Find(_end(range));

            if (endIndex > index && endIndex < _ranges.Count)
            {
                if (_start(_ranges[endIndex]).CompareTo(_end(range)) < 0)
                    return true;
            }

            // Any stored range lying fully between the two found indexes overlaps.
            return endIndex - index > 1;
        }

        public void Clear()
        {
            _ranges.Clear();
        }

        public int Count
        {
            get { return _ranges.Count; }
        }

        private int Find(T2 pos)
        {
            return Algorithms.FindValue(_ranges, _start, _end, pos);
        }

        public IEnumerator<T> GetEnumerator()
        {
            // The cast relies on List<T>'s enumerator implementing IEnumerator<T>.
            return _ranges.GetEnumerator() as IEnumerator<T>;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _ranges.GetEnumerator() as IEnumerator;
        }
    }
}
