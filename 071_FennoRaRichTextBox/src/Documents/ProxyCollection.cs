using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    /// A collection of inline elements (such as C1Run) or block elements (such as C1Paragraph).
    /// </summary>
    /// <typeparam name="T">Type of the element (usually C1TextElement)</typeparam>
    public class ProxyCollection<T> : IList<T>, System.Collections.IList where T : C1TextElement
    {
        /// <summary>
        /// The underlying list may mix element types; this view exposes only the T elements and
        /// maps its indices to positions in that list.
        /// </summary>
        readonly IList<C1TextElement> _list;
        internal ProxyCollection(IList<C1TextElement> list) { _list = list; }

        #region IList<T>

        /// <summary>
        /// Determines the index of a specific item in the list.
        /// </summary>
        /// <param name="item">The item to look for.</param>
        /// <returns>-1 if the item is not in the collection</returns>
        public int IndexOf(T item)
        {
            int count = 0;
            foreach (T i in EnumerateT())
            {
                // Compares by reference, since T is a class and == is not overloaded here.
                if (i == item)
                    return count;
                count += 1;
            }
            return -1;
        }

        /// <summary>
        /// Inserts an element at the specified position.
        /// </summary>
        /// <param name="index">The zero-based index of the position where the element should be inserted.</param>
        /// <param name="item">The element to be inserted.</param>
        public void Insert(int index, T item)
        {
            // An index equal to Count maps past the end of the underlying list, so the item is
            // appended after any trailing non-T elements.
            _list.Insert(TransformIndex(index), item);
        }

        /// <summary>
        /// Removes the element at the specified position.
        /// </summary>
        /// <param name="index">The zero-based index of the position.</param>
        public void RemoveAt(int index)
        {
            _list.RemoveAt(TransformIndex(index));
        }

        /// <summary>
        /// Returns or sets an element by index.
        /// </summary>
        /// <exception cref="IndexOutOfRangeException">The index is less than zero, or is
        /// equal to or greater than the System.Array.Length property of the List.</exception>
        public T this[int index]
        {
            // Enumerates up to index on each call, so indexed loops cost quadratic time.
            get { return EnumerateT().ElementAt(index); }
            set { _list[TransformIndex(index)] = value; }
        }

        /// <summary>
        /// Adds the specified element to the list.
        /// </summary>
        /// <param name="item">The element to be added.</param>
        public void Add(T item)
        {
            // Appends at the end of the underlying list, after any non-T elements.
            _list.Add(item);
        }

        /// <summary>
        /// Clears all elements of this collection.
        /// </summary>
        public void Clear()
        {
            // trivial case, all elements are of our type T
            if (_list.All(e => e is T))
            {
                _list.Clear();
                return;
            }
            // otherwise, have to remove them one by one
            foreach (var i in EnumerateT().ToList())
            {
                _list.Remove(i);
            }
        }

        /// <summary>
        /// Determines whether a given item is in the collection.
        /// </summary>
        /// <param name="item">The item to be found in the list.</param>
        /// <returns>true if the item was found.</returns>
        public bool Contains(T item)
        {
            // Searches the whole underlying list; because item is a T, the result matches a search
            // over the T elements only.
            return _list.Contains(item);
        }

        /// <summary>
        /// Copies the entire collection into an System.Array, starting at a particular index.
        /// </summary>
        /// <param name="array">The System.Array to copy the data to.</param>
        /// <param name="arrayIndex">The index in the System.Array where copying begins.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            EnumerateT().ToList().CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Count of elements in the list.
        /// </summary>
        public int Count
        {
            get { return EnumerateT().Count(); }
        }

        /// <summary>
        /// Gets whether the collection is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return _list.IsReadOnly; }
        }

        /// <summary>
        /// Removes an element from the list.
        /// </summary>
        /// <param name="item">The element to remove.</param>
        public bool Remove(T item)
        {
            return _list.Remove(item);
        }

        /// <summary>
        /// Returns an enumerator for the list.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return EnumerateT().GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator for the list.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Private helper method: enumerates elements of the underlying list that are T, filters out all others
        /// </summary>
        private IEnumerable<T> EnumerateT()
        {
            return _list.Where(el => el is T).Cast<T>();
        }

        /// <summary>
        /// Private helper method: converts an index in this list to an index in the underlying list.
        /// </summary>
        private int TransformIndex(int index)
        {
            int j = 0;
            foreach (C1TextElement el in _list)
            {
                if (el is T)
                {
                    if (index == 0)
                        return j;
                    index -= 1;
                }
                j++;
            }
            // Here index is the number of T slots past the end, so the result is at least the
            // underlying count.
            return _list.Count + index; // when going here, the index is out of range. Return an index that throws the same exception in the same place as we would if we fell off the end of the list.
        }

        #endregion

        #region IList

        /// <summary>
        /// Non-T values are ignored silently, and the return is then the last index rather than -1.
        /// </summary>
        public int Add(object value)
        {
            if (value is T)
                Add((T)value);
            return Count - 1;
        }

        public bool Contains(object value)
        {
            return value is T && Contains((T)value);
        }

        public int IndexOf(object value)
        {
            if (value is T)
                return IndexOf((T)value);
            return -1;
        }

        public void Insert(int index, object value)
        {
            if (value is T)
                Insert(index, (T)value);
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        public void Remove(object value)
        {
            if (value is T)
                Remove((T)value);
        }

        object System.Collections.IList.this[int index]
        {
            get { return this[index]; }
            set
            {
                if (value is T)
                    this[index] = (T)value;
            }
        }

        public void CopyTo(Array array, int index)
        {
            if (array == null)
                throw new ArgumentNullException("array");
            // Count and this[i] each enumerate, so this costs quadratic time.
            for (int i = 0; i < Count; ++i)
                array.SetValue(this[i], index + i);
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return null; }
        }

        #endregion
    }
}
