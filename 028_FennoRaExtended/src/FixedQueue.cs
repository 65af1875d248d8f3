/*
 * Keeps at most Capacity items in insertion order, oldest first. Enqueue drops the oldest item
 * once the queue is full and accepts duplicates. ForceEnqueue only moves an item already held to
 * the newest end, and adds nothing otherwise.
 */
using System;
using System.Collections.Generic;

namespace FennoRa.Extended
{
    internal class FixedQueue<T>
    {
        public int Capacity { get; private set; }

        private List<T> _queue = new List<T>();

        public FixedQueue(int capacity)
        {
            Capacity = capacity;
        }

        public void Enqueue(T item)
        {
            if (_queue.Count == Capacity)
            {
                _queue.RemoveAt(0);
            }
            _queue.Add(item);
        }

        public void Clear()
        {
            _queue.Clear();
        }

        public bool Contains(T item)
        {
            return _queue.Contains(item);
        }

        public void ForceEnqueue(T item)
        {
            if (_queue.Contains(item))
            {
                // Remove takes only the first equal entry, so with duplicates just one copy moves
                // to the end.
                _queue.Remove(item);
                _queue.Add(item);
            }
        }

        public IList<T> ToList()
        {
            return new List<T>(_queue);
        }

        public int Count
        {
            get
            {
                return _queue.Count;
            }
        }
    }
}
