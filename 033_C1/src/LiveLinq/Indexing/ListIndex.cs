using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace C1.LiveLinq.Indexing
{
    // Keeps the ordinals of the source elements that satisfy a predicate, in ascending order,
    // and maintains them as the source list changes.
    internal class ListIndex<T> : IDisposable, IEnumerable<int>
    {
        // The index may be empty if no element is present.
        // The ordinals are zero based.
        private readonly List<int> _index;
        private readonly IObservableSource<T> _source;
        private readonly IList<T> _list;
        private readonly Func<T, bool> _predicate;

        /// <summary>
        /// While this is above zero, change events are ignored, and the caller must bring the index
        /// up to date through ManualMaintenance or Rebuild.
        /// </summary>
        public int SuppressMaintenance;

        public IList<int> Ordinals
        {
            get { return _index; }
        }

        /// <summary>
        /// The index starts empty. It is filled only by a Reset event or a call to Rebuild, and
        /// after that it follows the Add and Remove events.
        /// </summary>
        public ListIndex(IObservableSource<T> sourceList, Func<T, bool> predicate)
        {
            _predicate = predicate;
            _source = sourceList;
            _list = sourceList as IList<T>;

            // Ordinals on the elements are required to maintain the index
            sourceList.EnableItemOrdinals();

            _index = new List<int>();
            this.WireList();
        }

        /// <summary>
        /// No events are subscribed here, so _source stays null and the index changes only through
        /// ManualMaintenance or Rebuild.
        /// </summary>
        public ListIndex(IList<T> sourceList, Func<T, bool> predicate)
        {
            _predicate = predicate;
            _list = sourceList;
            _index = new List<int>();

            // In this case we do not have any events being fired
        }

        public void Dispose()
        {
            this.UnwireList();
        }

        #region Event subscriptions

        private void WireList()
        {
            _source.Changed += source_Changed;
        }

        private void UnwireList()
        {
            // _source is null when the index was built from a plain IList<T>.
            if (_source != null) _source.Changed -= source_Changed;
        }

        #endregion

        #region Event handlers

        private void source_Changed(object sender, SourceChangeEventArgs<T> e)
        {
            if (this.SuppressMaintenance > 0) return; // Need to manually enrich index in this case
            this.ManualMaintenance(e);
        }

        #endregion

        #region Internal maintenance

        /// <summary>
        /// Add example: with index [1, 4, 6] and a matching item added at ordinal 3, the slot is 1,
        /// the shift gives [1, 5, 7] and the insert gives [1, 3, 5, 7]. Remove example: removing
        /// ordinal 3 from [1, 3, 5, 7] gives [1, 4, 6], and removing ordinal 4, which is not
        /// listed, gives [1, 3, 4, 6].
        /// </summary>
        public void ManualMaintenance(SourceChangeEventArgs<T> e)
        {
            // Update index to accomodate this new value
            switch (e.ChangeType)
            {
                // An addition to the source has an impact on our index - first off, a binary search
                // for the new addition will help to find its place in our index
                // the new addition may or may not be inluded in our index

                case SourceChangeType.Add:
                    // The newly added element, if included, will be here
                    var locationIfIncluded = Algorithms.BinarySearchForInsert(_index, e.Ordinal);

                    // No matter if we include this element or not - all elements following
                    // it will have their index in source array shifted
                    for (var i = locationIfIncluded; i < _index.Count; i++)
                        _index[i]++;

                    // The shift has to come before the insert, otherwise the new ordinal itself
                    // would be incremented.
                    if (!_predicate(e.Item))
                        // If not to be included in the index, well, nothing else matters any more
                        return;

                    // If included, insert the index at the correct slot
                    _index.Insert(locationIfIncluded, e.Ordinal);

                    break;

                // When the ordinal is absent, BinarySearch returns the complement of the position
                // of the next larger ordinal, so ~k is where the decrementing starts.
                case SourceChangeType.Remove:
                    // First find the index, if you can
                    var k = _index.BinarySearch(e.Ordinal);

                    // Second remove it from index
                    if (k >= 0) _index.RemoveAt(k); else k = ~k;

                    // Third update all elements after it
                    for (var j = k; j < _index.Count; j++)
                        _index[j]--;

                    break;

                case SourceChangeType.Reset:
                    // A Reset carries no detail about what changed, so the whole index is
                    // recomputed from _list.
                    this.Rebuild();
                    break;

                case SourceChangeType.Modify:
                    var m = _index.BinarySearch(e.Ordinal);
                    var included = _predicate(e.Item);
                    if (included && m < 0) _index.Insert(~m, e.Ordinal);
                    else if (!included && m >= 0) _index.RemoveAt(m);
                    break;

                default:
                    // Any change type not handled above throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Scans _list from the start, so the ordinals come out ascending. The predicate is called
        /// once per element.
        /// </summary>
        public void Rebuild()
        {
            _index.Clear();

            for (var i = 0; i < _list.Count; i++)
            {
                if (_predicate(_list[i]))
                    _index.Add(i);
            }
        }

        #endregion

        #region Self validation

        internal void ValidateAnyway()
        {
            // Checks that the index is ascending and that it holds exactly the positions that
            // match the predicate. The cost grows with the list length times the index size.
            Ensure.That(Sequence.IsAscending(_index));
            for (var i = 0; i < _list.Count; i++)
                Ensure.AreEqual(_predicate(_list[i]), _index.Contains(i));
        }

        /// <summary>
        /// Calls to this method are kept only when DEBUG is defined. ValidateAnyway runs in every
        /// build.
        /// </summary>
        [Conditional("DEBUG")]
        internal void Validate()
        {
            this.ValidateAnyway();
        }

        #endregion

        #region IEnumerable<int>, some indexer & count

        public int Count
        {
            get { return _index.Count; }
        }

        public int this[int number]
        {
            get { return _index[number]; }
            // Writes the ordinal as given, so keeping the index ascending is up to the caller.
            set { _index[number] = value; }
        }

        public bool Contains(int ordinal)
        {
            // This is a linear search over the index.
            return _index.Contains(ordinal);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public IEnumerator<int> GetEnumerator()
        {
            return _index.GetEnumerator();
        }

        #endregion
    }
}
