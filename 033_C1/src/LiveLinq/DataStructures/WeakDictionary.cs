using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections;
using System.Runtime.CompilerServices;
using SmartAssembly.Attributes;

namespace C1.LiveLinq.DataStructures
{
  /// <summary>
  /// Keys are held weakly once stored, so an entry does not keep its key alive. Add and the indexer
  /// setter first run Collect to drop entries whose keys were collected.
  /// </summary>
  [DebuggerDisplay("Count = {Count}")]
  [DebuggerTypeProxy(typeof(SequenceDebugView))]
  /// <summary>
  /// Implementes dictionary storage where keys are stored with WeakReferences
  /// </summary>
  /// <typeparam name="TKey">The type of the dictionary key</typeparam>
  /// <typeparam name="TValue">The type of the dictionary values</typeparam>
  internal class WeakDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
  {
    System.Collections.Generic.Dictionary<KeyEntry, TValue> _store;

    public WeakDictionary()
      : this(null)
    {
    }
    
    /// <summary>
    /// Allows to set equality comparer for dictionary
    /// </summary>
    /// <param name="comparer">The inner key comparer</param>
    public WeakDictionary(IEqualityComparer<TKey> comparer)
    {
      var keyComparer = new KeyEntryComparer(comparer);
      _store = new Dictionary<KeyEntry, TValue>(keyComparer);
    }

    private KeyEntry ToEntry(TKey key)
    {
      return new KeyEntry(key);
    }

    /// <summary>
    /// Adds the specified key and value to the dictionary.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="value">The value.</param>
    public void Add(TKey key, TValue value)
    {
      Collect();

      KeyEntry kentry = ToEntry(key);

      _store.Add(kentry, value);

      // Only the stored entry becomes weak. The entries built for lookups keep their key strong
      // and are then discarded. If Add throws on a duplicate key, this line is not reached.
      kentry.MakeWeak();
    }

    /// <summary>
    /// Removes the element with the specified key from the dictionary.
    /// </summary>
    /// <param name="key">The key of the element to remove.</param>
    /// <returns>true if the element is successfully removed; otherwise, false. This method also returns false if key was not found in the dictionary.</returns>
    public bool Remove(TKey key)
    {
      return _store.Remove(ToEntry(key));
    }

    /// <summary>
    /// Gets or sets the <typeparamref name="TValue"/> at the specified key.
    /// </summary>
    /// <value>The <typeparamref name="TValue"/>.</value>
    public TValue this[TKey key]
    {
      get
      {
        return _store[ToEntry(key)];
      }
      set
      {
        Collect();

        KeyEntry kentry = ToEntry(key);

        // Checked before assigning because an existing key keeps its stored entry and only the
        // value is replaced. Only a newly inserted entry must become weak.
        bool exists = _store.ContainsKey(kentry);

        _store[kentry] = value;

        if (!exists)
          kentry.MakeWeak();
      }
    }

    /// <summary>
    /// Gets the value associated with the specified key.
    /// </summary>
    /// <param name="key">The key whose value to get.</param>
    /// <param name="value">When this method returns, the value associated with the specified key, if the key is found; otherwise, the default value for the type of the value parameter. This parameter is passed uninitialized.</param>
    /// <returns>true if the object that implements <see cref="T:System.Collections.Generic.IDictionary`2"></see> contains an element with the specified key; otherwise, false.</returns>
    public bool TryGetValue(TKey key, out TValue value)
    {
      return _store.TryGetValue(ToEntry(key), out value);
    }

    /// <summary>
    /// Determines whether the dictionary contains an element with the specified key.
    /// </summary>
    /// <param name="key">The key to locate in the dictionary</param>
    /// <returns>true if the dictionary contains an element with the key; otherwise, false.</returns>
    public bool ContainsKey(TKey key)
    {
      return _store.ContainsKey(ToEntry(key));
    }

    /// <summary>
    /// Determines whether the dictionary contains the specified value.
    /// </summary>
    /// <param name="value">The value to locate in the dictionary</param>
    /// <returns>true if the dictionary contains an element with the specified value; otherwise, false.</returns>
    public bool ContainsValue(TValue value)
    {
      return _store.ContainsValue(value);
    }

    /// <summary>
    /// Removes the weak entries with GC'ed keys.
    /// </summary>
    public void Collect()
    {
      // Dead keys are gathered first and removed afterwards, because the key collection cannot
      // change while it is being enumerated.
      if (_store.Count == 0)
        return;
      List<KeyEntry> removal = null;
      foreach (var key in _store.Keys)
        if (!key.IsAlive)
        {
          if (removal == null)
            removal = new List<KeyEntry>();
          removal.Add(key);
        }
      if (removal == null)
        return;
      foreach (var e in removal)
        _store.Remove(e);
    }

    public void Clear()
    {
      _store.Clear();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// Returns an enumerator that iterates through a collection.
    /// </summary>
    /// <returns>
    /// An <see cref="T:System.Collections.IEnumerator"></see> object that can be used to iterate through the collection.
    /// </returns>
    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
      foreach (var pair in _store)
        yield return new KeyValuePair<TKey, TValue>(pair.Key.Key, pair.Value);
    }

    class KeyEntry
    {
      /// <summary>
      /// Hashed once while the key is still strong, so the entry stays in the same bucket after the
      /// key is collected. A null key throws here.
      /// </summary>
      public readonly int HashCode;
      public bool IsAlive
      {
        // An entry that was never made weak always counts as alive.
        get { return _ref == null || _ref.IsAlive; }
      }

      TKey _key;
      WeakReference _ref;

      public TKey Key
      {
        get
        {
          // After the target is collected this yields null for reference keys.
          if (_ref != null)
            return (TKey)_ref.Target;
          return _key;
        }
      }

      public KeyEntry(TKey key)
      {
        _key = key;
        HashCode = key.GetHashCode();
      }

      public void MakeWeak()
      {
        if (_ref != null)
          return;
        _ref = new WeakReference(_key);
        _key = default(TKey);
      }
    }

    class KeyEntryComparer : IEqualityComparer<KeyEntry>
    {
      IEqualityComparer<TKey> _keyComparer;

      public KeyEntryComparer(IEqualityComparer<TKey> keyComparer)
      {
        _keyComparer = keyComparer ?? EqualityComparer<TKey>.Default;
      }

      public bool Equals(KeyEntry x, KeyEntry y)
      {
        // An entry whose key was collected equals only itself, so lookups by a live key never match
        // it.
        return ReferenceEquals(x, y) || (x.IsAlive && y.IsAlive && _keyComparer.Equals(x.Key, y.Key));
      }

      public int GetHashCode(KeyEntry obj)
      {
        return obj.HashCode;
      }
    }
  }
}
