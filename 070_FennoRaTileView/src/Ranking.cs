using System.Collections.Generic;

namespace FennoRa.TileView
{
    /// <summary>
    /// The display order of the tiles: the rank is the position at which the panel shows a tile, the
    /// index its position in the tile view's items. A tile moved by the user without touching the
    /// item collection (<see cref="VirtualMove"/>) changes only its rank; the collection's own
    /// changes keep the order of the other tiles.
    /// </summary>
    internal class Ranking
    {
        // item index at each rank; ranks past its end map to the same index
        readonly List<int> _indices = new List<int>();

        /// <summary>The index of the item shown at a rank.</summary>
        public int IndexFromRank(int rank)
        {
            return rank >= 0 && rank < _indices.Count ? _indices[rank] : rank;
        }

        /// <summary>The rank at which the item of an index is shown.</summary>
        public int RankFromIndex(int index)
        {
            if (index >= _indices.Count)
                return index;
            return _indices.IndexOf(index);
        }

        /// <summary>Shows the item of index <paramref name="from"/> at the rank of the item of index
        /// <paramref name="to"/>; the tiles between move up or down by one.</summary>
        public void VirtualMove(int from, int to)
        {
            Ensure(System.Math.Max(from, to) + 1);
            int toRank = _indices.IndexOf(to);
            _indices.Remove(from);
            _indices.Insert(toRank, from);
        }

        /// <summary><paramref name="count"/> items inserted at <paramref name="start"/>: they are shown
        /// before the item that stood at that index, later indices move up.</summary>
        public void OnAdded(int start, int count)
        {
            Ensure(start);
            int rank = start < _indices.Count ? _indices.IndexOf(start) : _indices.Count;
            for (int i = 0; i < _indices.Count; i++)
            {
                if (_indices[i] >= start)
                    _indices[i] += count;
            }
            for (int i = 0; i < count; i++)
                _indices.Insert(rank + i, start + i);
        }

        /// <summary><paramref name="count"/> items removed at <paramref name="start"/>: their ranks go,
        /// later indices move down.</summary>
        public void OnRemoved(int start, int count)
        {
            Ensure(start + count);
            _indices.RemoveAll(index => index >= start && index < start + count);
            for (int i = 0; i < _indices.Count; i++)
            {
                if (_indices[i] >= start + count)
                    _indices[i] -= count;
            }
        }

        /// <summary>A new collection of <paramref name="count"/> items, shown in their own order.</summary>
        public void OnReset(int count)
        {
            _indices.Clear();
            Ensure(count);
        }

        // ranks up to count hold their own index
        void Ensure(int count)
        {
            while (_indices.Count < count)
                _indices.Add(_indices.Count);
        }
    }
}
