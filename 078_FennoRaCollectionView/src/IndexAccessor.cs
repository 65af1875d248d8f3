/*
 * Gives read access by index to a sequence of items with a known count. ListAccessor forwards to
 * an IList, while GroupsSnapshotAccessor reads a window of a root group's view and remembers each
 * item it has read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Data;

namespace FennoRa.CollectionView
{
    interface IIndexAccessor
    {
        object GetAt(int index);
        int Count { get; }

    }

    internal class ListAccessor : IIndexAccessor
    {
        private readonly IList _list;

        public ListAccessor(IList list)
        {
            _list = list;
        }

        public object GetAt(int index)
        {
            return _list[index];
        }

        public int Count
        {
            get
            {
                return _list.Count;
            }
        }
    }

    internal class GroupsSnapshotAccessor : IIndexAccessor
    {
        private readonly object[] _cache;
        private readonly C1CollectionViewGroupRoot _root;
        private readonly int _startIdx;
        private readonly int _count;

        public GroupsSnapshotAccessor(C1CollectionViewGroupRoot root, int startIdx, int count)
        {
            _root = root;
            _startIdx = startIdx;
            _count = count;
            // Cache slots start null; a null item read from the view stays null in the cache and
            // is read again on every call.
            _cache = new object[count];
        }

        public object GetAt(int index)
        {
            object item = _cache[index];
            if (item == null)
            {
                // The index is relative to the window: index 0 reads the view at _startIdx.
                item = _root.View[_startIdx + index];
                _cache[index] = item;
            }

            return item;
        }

        public int Count
        {
            get
            {
                return _count;
            }
        }
    }


}
