/*
 * A list whose change notifications carry a projected event item instead of the stored element:
 * the base class raises changes through CreateEventData, and this class maps each stored T to a
 * TEventItem with the selector given at construction. EventItemIterator walks the base list's
 * enumerator and applies the same selector as it advances. The single-argument ListWithEvents<T>
 * uses the identity function, so stored elements and event items are the same values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace C1.LiveLinq.DataStructures
{
    class ListWithEvents<T, TEventItem> : ListWithEventsBase<T, SourceChangeEventArgs<TEventItem>>
    {
        private readonly Func<T, TEventItem> _eventItemSelector;

        internal override SourceChangeEventArgs<TEventItem> CreateEventData(T item, SourceChangeType changeType, int ordinal)
        {
            // Reset notifications return the shared Reset instance and skip the selector; every
            // other change kind wraps the projected item, the change type and the ordinal.
            return changeType == SourceChangeType.Reset
                ? SourceChangeEventArgs<TEventItem>.Reset
                : new SourceChangeEventArgs<TEventItem>(_eventItemSelector(item), changeType, ordinal);
        }

        /// <summary>
        /// Without an explicit capacity the list starts with room for 4 elements.
        /// </summary>
        public ListWithEvents(Func<T, TEventItem> eventItemSelector, Action<SourceChangeEventArgs<TEventItem>> onChanged)
            : this(eventItemSelector, onChanged, 4)
        {
        }

        public ListWithEvents(Func<T, TEventItem> eventItemSelector, Action<SourceChangeEventArgs<TEventItem>> onChanged, int capacity)
            : base(onChanged, capacity)
        {
            _eventItemSelector = eventItemSelector;
        }

        /// <summary>
        /// Removes the element at the ordinal recorded in e, passing false to RemoveAt, then hands
        /// e unchanged to OnChanged; e.Ordinal must still point at the element being removed.
        /// </summary>
        public void Remove(SourceChangeEventArgs<TEventItem> e)
        {
            RemoveAt(e.Ordinal, false);
            OnChanged(e);
        }

        public EventItemIterator GetEventItemEnumerator() { return new EventItemIterator(this); }

        /// <summary>
        /// Current holds the last projected item and is default(TEventItem) before the first
        /// successful MoveNext.
        /// </summary>
        public struct EventItemIterator : IEnumerator<TEventItem>
        {
            private readonly ListWithEvents<T, TEventItem> _owner;

            private readonly ListWithEventsBase<T, SourceChangeEventArgs<TEventItem>>.Enumerator
                _baseIterator;

            private TEventItem _current;

            internal EventItemIterator(ListWithEvents<T, TEventItem> owner)
            {
                Contract.Requires(owner != null);

                _owner = owner;
                _baseIterator = _owner.GetEnumerator();
                _current = default(TEventItem);
            }

            public void Dispose() { _baseIterator.Dispose(); }

            public bool MoveNext()
            {
                if (!_baseIterator.MoveNext()) return false;

                // The selector runs once per step, so reading Current repeatedly returns the
                // cached projection without calling it again.
                _current = _owner._eventItemSelector(_baseIterator.Current);
                return true;
            }

            /// <summary>
            /// Rewinds the base enumerator but leaves _current holding the last projected item
            /// until the next MoveNext.
            /// </summary>
            public void Reset() { _baseIterator.Reset(); }

            public TEventItem Current { get { return _current; } }

            object System.Collections.IEnumerator.Current { get { return _current; } }
        }
    }

    class ListWithEvents<T> : ListWithEvents<T, T>
    {
        public ListWithEvents(Action<SourceChangeEventArgs<T>> onChanged)
            : base(IdentityFunction<T>.Delegate, onChanged)
        {
        }

        public ListWithEvents(Action<SourceChangeEventArgs<T>> onChanged, int capacity)
            : base(IdentityFunction<T>.Delegate, onChanged, capacity)
        {
            // The capacity is forwarded to the base list and must not be negative.
            Contract.Requires(onChanged != null);
            Contract.Requires(capacity >= 0);
        }
    }
}
