using System;
using System.Collections.Generic;
using System.Linq;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    struct DoubleSumAggregator : IAggregator<double>
    {
        double IAggregator<double>.Zero()
        {
            return 0.0;
        }

        double IAggregator<double>.Sum(double left, double right)
        {
            return left + right;
        }

        int IAggregator<double>.Compare(double x, double y)
        {
            return x.CompareTo(y);
        }
    }

    struct IntSumAggregator : IAggregator<int>
    {
        int IAggregator<int>.Zero()
        {
            return 0;
        }

        int IAggregator<int>.Sum(int left, int right)
        {
            return left + right;
        }

        int IAggregator<int>.Compare(int x, int y)
        {
            return x.CompareTo(y);
        }
    }

    /// <summary>
    /// Holds the leaf values first, then levels of group sums. Each level has one sum per group of
    /// _factor entries from the level below, ending in a single total. With factor 10 and 25 leaves
    /// the levels hold 25, 3 and 1 entries, 29 in all.
    /// </summary>
    class AggregatingTable<T, Aggregator> where Aggregator : struct, IAggregator<T>
    {
        private int _count;
        private T[] _array;
        private int _factor;

        public AggregatingTable(IEnumerable<T> lengths)
        {
            Init(10, lengths);
        }

        /// <summary>
        /// factor must be at least 2. With 1 a level never shrinks, so ArrayLength loops forever.
        /// </summary>
        [Obsolete]
        public AggregatingTable(int factor, IEnumerable<T> lengths)
        {
            Init(factor, lengths);
        }

        private void Init(int factor, IEnumerable<T> lengths)
        {
            _factor = factor;
            // lengths is enumerated twice, here and in Copy, so it must yield the same sequence
            // both times. Empty input leaves _array null.
            _count = lengths.Count();
            if (_count > 0)
            {
                _array = new T[ArrayLength(_count)];
                Copy(lengths);
                Aggregate();
            }
        }

        public int Count
        {
            get
            {
                return _count;
            }
        }

        public T TotalLength()
        {
            if (_array == null)
                return ((IAggregator<T>)default(Aggregator)).Zero();

            // The last slot is the single top-level sum.
            return _array[_array.Length - 1];
        }

        public T GetLength(int index)
        {
            return _array[index];
        }

        /// <returns>
        /// IndexOffset.Index:
        ///     The given index.
        /// IndexOffset.Offset:
        ///     The sum of the first index elements.
        /// </returns>
        public IndexOffset<T> FindByIndex(int index)
        {
            T result = ((IAggregator<T>)default(Aggregator)).Zero();
            int i = 0;
            int subCount = index;
            int levelCount = _count;
            // Adds the partial group at each level, then climbs. Index 23 with factor 10 adds
            // leaves 20..22, then level-1 sums 0 and 1, which cover leaves 0..19.
            while (subCount > 0)
            {
                int r = subCount % _factor;
                int q = subCount / _factor;
                for (int j = subCount - r; j < subCount; j++)
                {
                    result = ((IAggregator<T>)default(Aggregator)).Sum(result, _array[i + j]);
                }

                i += levelCount;
                levelCount = (levelCount + _factor - 1) / _factor;
                subCount = q;
            }
            return new IndexOffset<T> { Index = index, Offset = result };
        }

        /// <returns>
        /// IndexOffset.Index:
        ///     In [0, lengths.Count].
        /// IndexOffset.Offset:
        ///     The sum of the first Index elements.
        /// </returns>
        public IndexOffset<T> FindByLength(T length)
        {
            IndexOffset<T> result = FindByLength(length, 0, _count);
            // Scaling a fully consumed upper level by factor can overshoot the leaf count.
            if (result.Index > _count)
                result.Index = _count;
            return result;
        }

        private IndexOffset<T> FindByLength(T length, int levelBegin, int levelCount)
        {
            IndexOffset<T> result = new IndexOffset<T>();
            // Descends from the top level. Each group index found above is scaled by factor to its
            // first child here.
            if (levelCount > _factor)
                result = FindByLength(length, levelBegin + levelCount, (levelCount + _factor - 1) / _factor);
            result.Index *= _factor;
            while (result.Index < levelCount)
            {
                T sum = ((IAggregator<T>)default(Aggregator)).Sum(result.Offset, _array[levelBegin + result.Index]);
                // Stops before the first element that would push the sum past length. An exact
                // match is still taken, so Index points after it.
                if (((IAggregator<T>)default(Aggregator)).Compare(sum, length) > 0)
                    break;
                result.Offset = sum;
                result.Index++;
            }
            return result;
        }

        public void Update(int index, T newLength)
        {
            int levelBegin = 0;
            int i = index;
            int levelCount = _count;
            T value = newLength;
            while (true)
            {
                _array[levelBegin + i] = value;
                if (levelCount == 1)
                    break;

                int r = i % _factor;
                int q = i / _factor;
                value = ((IAggregator<T>)default(Aggregator)).Zero();
                // Recomputes the parent sum from the whole sibling group, clipped at the level end
                // for the last, shorter group.
                for (int j = i - r; j < Math.Min(i - r + _factor, levelCount); j++)
                {
                    value = ((IAggregator<T>)default(Aggregator)).Sum(value, _array[levelBegin + j]);
                }

                levelBegin += levelCount;
                levelCount = (levelCount + _factor - 1) / _factor;
                i = q;
            }
        }

        private int ArrayLength(int levelCount)
        {
            int result = 0;
            while (true)
            {
                result += levelCount;
                if (levelCount == 1)
                    break;

                levelCount = (levelCount + _factor - 1) / _factor;
            }
            return result;
        }

        private void Copy(IEnumerable<T> lengths)
        {
            int i = 0;
            foreach (T length in lengths)
            {
                _array[i] = length;
                ++i;
            }
        }

        private void Aggregate()
        {
            int levelCount = _count;
            int i = 0;
            int j = levelCount;
            while (levelCount > 1)
            {
                int levelEnd = j;
                do
                {
                    int groupEnd = Math.Min(i + _factor, levelEnd);
                    T sum = ((IAggregator<T>)default(Aggregator)).Zero();
                    for (; i < groupEnd; ++i)
                        sum = ((IAggregator<T>)default(Aggregator)).Sum(sum, _array[i]);
                    _array[j] = sum;
                    ++j;
                }
                while (i < levelEnd);

                // After one level, i has reached the start of the level just written and j its
                // end.
                levelCount = j - i;
            }
        }
    }
}
