/*
 * Walks an array with an index that starts before the first element. MoveNext advances the index,
 * and Current reads the element at it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace C1.LiveLinq
{
    /// <summary>
    /// Enumerates an array from its first element to its last.
    /// </summary>
    internal class ArrayEnumerator<T> : IEnumerator<T>
    {
        private readonly T[] _array;
        private int _index = -1;

        public ArrayEnumerator(T[] array)
        {
            _array = array;
        }

        public T Current
        {
            get { return _array[_index]; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            // Once the index reaches the length it stays there, so later calls keep returning
            // false instead of pushing the index further.
            if (_index >= _array.Length)
                return false;
            return ++_index < _array.Length;
        }

        public void Reset()
        {
            _index = -1;
        }

        public void Dispose()
        {
        }
    }
}
