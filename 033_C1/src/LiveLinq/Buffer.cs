using System;
using System.Collections.Generic;

namespace C1.LiveLinq
{
    /// <summary>
    /// The items of a sequence copied into an array that may be longer than Count.
    /// </summary>
    internal class Buffer<T>
    {
        public T[] Items;
        public int Count;

        public Buffer(IEnumerable<T> source)
        {
            var collection = source as ICollection<T>;
            if (collection != null)
            {
                Items = new T[collection.Count];
                collection.CopyTo(Items, 0);
                Count = Items.Length;
                return;
            }
            Items = new T[4];
            foreach (var item in source)
            {
                if (Count == Items.Length)
                    Array.Resize(ref Items, Count * 2);
                Items[Count++] = item;
            }
        }

        /// <summary>
        /// Sorts the first Count items; equal items keep their order.
        /// </summary>
        public void Sort(IComparer<T> comparer)
        {
            var order = new int[Count];
            for (int i = 0; i < Count; i++)
                order[i] = i;
            var items = Items;
            Array.Sort(order, (x, y) =>
            {
                int result = comparer.Compare(items[x], items[y]);
                return result != 0 ? result : x.CompareTo(y);
            });
            var sorted = new T[Count];
            for (int i = 0; i < Count; i++)
                sorted[i] = items[order[i]];
            Items = sorted;
        }
    }
}
