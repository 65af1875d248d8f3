/*
 * A two-level dictionary keyed by a pair of keys, stored as an outer dictionary from the first key
 * to inner dictionaries keyed by the second. Writes, ContainsKey and Remove reach the inner
 * dictionary through SafeGetInnerDictionary, which supplies an empty one for an unknown first key,
 * while TryGetValue only reads the outer map.
 */
using System.Collections.Generic;
using SmartAssembly.Attributes;

namespace C1.LiveLinq.DataStructures
{
    [DoNotObfuscate]
    class Dictionary<TKey1, TKey2, TValue> : Dictionary<TKey1, Dictionary<TKey2, TValue>>
    {
        /// <summary>
        /// Returns the inner dictionary for key1, with the factory supplying a new empty one when
        /// key1 is absent.
        /// </summary>
        internal Dictionary<TKey2, TValue> SafeGetInnerDictionary(TKey1 key1)
        {
            return this.GetValue(key1, k => new Dictionary<TKey2, TValue>());
        }
        
        [DoNotObfuscate, DoNotPrune]
        public new TValue this[TKey1 key1, TKey2 key2]
        {
            // The getter uses the plain indexers, so a missing key1 or key2 throws
            // KeyNotFoundException instead of yielding a default.
            get { return base[key1][key2]; }
            set { SafeGetInnerDictionary(key1)[key2] = value; }
        }

        public bool TryGetValue(TKey1 key1, TKey2 key2, out TValue value)
        {
            value = default(TValue);
            Dictionary<TKey2, TValue> inner;
            return TryGetValue(key1, out inner) && inner.TryGetValue(key2, out value);
        }

        public TValue GetValue(TKey1 key1, TKey2 key2, TValue defaultValue)
        {
            TValue result;
            return TryGetValue(key1, key2, out result) ? result : defaultValue;
        }

        public void Add(TKey1 key1, TKey2 key2, TValue value)
        {
            SafeGetInnerDictionary(key1).Add(key2, value);
        }

        public bool ContainsKey(TKey1 key1, TKey2 key2)
        {
            // Goes through SafeGetInnerDictionary, so an unknown key1 gives false instead of
            // throwing.
            return SafeGetInnerDictionary(key1).ContainsKey(key2);
        }

        public bool Remove(TKey1 key1, TKey2 key2)
        {
            // As with ContainsKey, an unknown key1 gives false rather than an exception.
            return SafeGetInnerDictionary(key1).Remove(key2);
        }

        public bool ContainsValue(TValue value)
        {
            // Scans the inner dictionaries one after another, so the cost grows with the total
            // number of entries.
            foreach (var subDictionary in Values)
                if (subDictionary.ContainsValue(value))
                    return true;
            return false;
        }
    }
}
