/*
 * Maps keys to values like a Dictionary, but also accepts a null key: non-null keys go to an inner
 * Dictionary, while the single null-key entry lives in two side fields, a value and a presence
 * flag. Every member checks for a null key first and uses the side fields; other keys go to the
 * inner map. Count, enumeration, CopyTo and the Keys and Values views merge the two stores, and
 * the null-key entry always comes before the map's entries. The key and value views are built on
 * first use and hold a reference to this dictionary, so they show later changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace C1.LiveLinq.DataStructures
{
    [System.Diagnostics.DebuggerTypeProxy(typeof(SequenceDebugView))]
    internal class DictionaryWithNullKeySupport<TKey, TValue>
        : IDictionary<TKey, TValue>
    {
        /// <summary>
        /// Holds every entry whose key is not null; the null key never reaches it.
        /// </summary>
        private Dictionary<TKey, TValue> _map = new Dictionary<TKey, TValue>();
        private TValue _nullKeyValue;
        /// <summary>
        /// The flag, not the value, tells whether a null key is present, because a stored value may
        /// equal default(TValue).
        /// </summary>
        private bool _hasNullValueKey;

        #region IDictionary<TKey,TValue> Members

        public void Add(TKey key, TValue value)
        {
            // For a value-type TKey this test is always false, so the null-key fields stay unused.
            if (key == null)
            {
                // A second Add with a null key throws, matching the duplicate-key rule of the
                // inner Dictionary.
                if (_hasNullValueKey)
                    throw new ArgumentException(EMDataStructures.DuplicateKey);
                else
                {
                    _nullKeyValue = value;
                    _hasNullValueKey = true;
                }
            }
            else
                _map.Add(key, value);
        }

        public TValue this[TKey key]
        {
            get
            {
                if (key == null)
                {
                    // A missing null key throws an ArgumentException built here; a missing
                    // non-null key throws whatever the inner Dictionary indexer throws.
                    if (_hasNullValueKey)
                        return _nullKeyValue;
                    else
                        throw new ArgumentException(EMDataStructures.KeyNotFound.InvariantFormat(key));
                }
                else
                    return _map[key];
            }
            // Unlike Add, the setter overwrites an existing null-key entry without complaint.
            set
            {
                if (key == null)
                {
                    _nullKeyValue = value;
                    _hasNullValueKey = true;
                }
                else
                    _map[key] = value;
            }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            // Assigns the out parameter on every path; the map branch overwrites it.
            value = default(TValue);

            if (key == null)
            {
                if (!_hasNullValueKey)
                    return false;
                value = _nullKeyValue;
                return true;
            }

            return _map.TryGetValue(key, out value);
        }

        public bool ContainsKey(TKey key)
        {
            if (key == null)
                return _hasNullValueKey;

            return _map.ContainsKey(key);
        }

        public bool ContainsValue(TValue value)
        {
            // && binds tighter than ||, so the null-key value is compared only when the map holds
            // no match and a null key is present.
            return
                _map.ContainsValue(value) ||
                _hasNullValueKey && EqualityComparer<TValue>.Default.Equals(_nullKeyValue, value);
        }

        private ICollection<TKey> _keys;
        public ICollection<TKey> Keys
        {
            // Creates the view once and caches it; it reads this dictionary on each call, so it
            // never has to be rebuilt.
            get { return _keys ?? (_keys = new KeyCollectionWithNullKey(this)); }
        }

        private ICollection<TValue> _values;
        public ICollection<TValue> Values
        {
            get { return _values ?? (_values = new ValueCollectionWithNullKey(this)); }
        }

        public bool Remove(TKey key)
        {
            if (key == null)
            {
                if (_hasNullValueKey)
                {
                    _hasNullValueKey = false;
                    // Resets the slot so the removed value is not kept alive by this dictionary.
                    _nullKeyValue = default(TValue);
                    return true;
                }
                else
                    return false;
            }
            else
                return _map.Remove(key);
        }

        #endregion

        #region ICollection<KeyValuePair<TKey,TValue>> Members

        public void Clear()
        {
            _hasNullValueKey = false;
            _nullKeyValue = default(TValue);
            _map.Clear();
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
        {
            get { return false; }
        }

        public int Count
        {
            get
            {
                // For example, three map entries plus a null key give 4.
                int count = _map.Count;
                if (_hasNullValueKey)
                    count++;
                return count;
            }
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            this.Add(item.Key, item.Value);
        }

        /// <summary>
        /// Matches only if the key exists and its stored value equals the pair's value under the
        /// default comparer.
        /// </summary>
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            TValue value;
            return
                TryGetValue(item.Key, out value) &&
                EqualityComparer<TValue>.Default.Equals(value, item.Value);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            // The arguments are checked against the full Count, null entry included, before
            // anything is written.
            array.CheckCopyToArgs(arrayIndex, Count);
            if (Count == 0) return;
            // Writes in enumeration order, so a null-key pair lands at arrayIndex and the map's
            // pairs follow.
            foreach (var pair in this)
                array[arrayIndex++] = pair;
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            TValue value;
            // Removes only when both key and value match; the short-circuit keeps Remove from
            // running on a value mismatch.
            return
                TryGetValue(item.Key, out value) &&
                EqualityComparer<TValue>.Default.Equals(value, item.Value) &&
                Remove(item.Key);
        }

        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        /// <summary>
        /// The null-key pair is yielded as default(TKey), which is null whenever this slot can be
        /// filled.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            if (_hasNullValueKey)
                yield return new KeyValuePair<TKey, TValue>(default(TKey), _nullKeyValue);

            foreach (var pair in _map)
                yield return pair;
        }

        // Supports the specific case when the key can be null without impact to the base class (Dictionary<>)
        private class KeyCollectionWithNullKey : ICollection<TKey>
        {
            private DictionaryWithNullKeySupport<TKey, TValue> _owner;

            /// <summary>
            /// Reads the owner's fields on each access instead of copying them, so the view stays
            /// live.
            /// </summary>
            private ICollection<TKey> BaseList { get { return _owner._map.Keys; } }
            private bool HasNullKeyValue { get { return _owner._hasNullValueKey; } }

            public KeyCollectionWithNullKey(DictionaryWithNullKeySupport<TKey, TValue> owner)
            { _owner = owner; }

            public IEnumerator<TKey> GetEnumerator()
            {
                if (HasNullKeyValue)
                    yield return default(TKey);

                foreach (var item in BaseList)
                    yield return item;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public void Add(TKey item)
            {
                BaseList.Add(item);
            }

            public void Clear()
            {
                BaseList.Clear();
            }

            public bool Contains(TKey item)
            {
                // A null item is answered from the owner's flag, because the inner key collection
                // never holds it.
                return item == null ? HasNullKeyValue : BaseList.Contains(item);
            }

            public void CopyTo(TKey[] array, int arrayIndex)
            {
                array.CheckCopyToArgs(arrayIndex, Count);

                // Puts the null key first, matching the order of enumeration.
                if (HasNullKeyValue)
                    array[arrayIndex++] = default(TKey);

                BaseList.CopyTo(array, arrayIndex);
            }

            public bool Remove(TKey item)
            {
                return BaseList.Remove(item);
            }

            public int Count
            {
                get
                {
                    int count = BaseList.Count;
                    if (HasNullKeyValue)
                        count++;
                    return count;
                }
            }

            public bool IsReadOnly
            {
                get { return BaseList.IsReadOnly; }
            }
        }

        // Supports the specific case when the key can be null without impact to the base class (Dictionary<>)
        private class ValueCollectionWithNullKey : ICollection<TValue>
        {
            private DictionaryWithNullKeySupport<TKey, TValue> _owner;

            private ICollection<TValue> BaseList { get { return _owner._map.Values; } }
            private bool HasNullKeyValue { get { return _owner._hasNullValueKey; } }
            /// <summary>
            /// Exposes the owner's null-key value; CopyTo reads it through this property.
            /// </summary>
            private TValue NullKeyValue { get { return _owner._nullKeyValue; } }

            public ValueCollectionWithNullKey(DictionaryWithNullKeySupport<TKey, TValue> owner)
            { _owner = owner; }

            public IEnumerator<TValue> GetEnumerator()
            {
                if (HasNullKeyValue)
                    yield return _owner._nullKeyValue;

                foreach (var item in BaseList)
                    yield return item;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public void Add(TValue item)
            {
                BaseList.Add(item);
            }

            public void Clear()
            {
                BaseList.Clear();
            }

            public bool Contains(TValue item)
            {
                // Checks the map's values first, then the null-key value only if one is present.
                return
                    BaseList.Contains(item) ||
                    HasNullKeyValue && EqualityComparer<TValue>.Default.Equals(item, _owner._nullKeyValue);
            }

            public void CopyTo(TValue[] array, int arrayIndex)
            {
                array.CheckCopyToArgs(arrayIndex, Count);

                // Puts the null-key value first, matching the order of GetEnumerator, then the
                // map's values after it.
                if (HasNullKeyValue)
                    array[arrayIndex++] = NullKeyValue;

                BaseList.CopyTo(array, arrayIndex);
            }

            public bool Remove(TValue item)
            {
                return BaseList.Remove(item);
            }

            public int Count
            {
                get
                {
                    int count = BaseList.Count;
                    if (HasNullKeyValue)
                        count++;
                    return count;
                }
            }

            public bool IsReadOnly
            {
                get { return BaseList.IsReadOnly; }
            }
        }
    }
}
