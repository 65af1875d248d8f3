using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
  /// <summary>
  /// Values are stored in encoded form. Every public read decodes through StyleProperty.Decode, and
  /// every write encodes through StyleProperty.Encode. When a property has no codec, the value is
  /// stored unchanged.
  /// </summary>
  public class C1TextElementStyle : IDictionary<StyleProperty, object>, IDictionary
  {
    private Dictionary<StyleProperty, object> _dictionary;

    public C1TextElementStyle()
    {
      _dictionary = new Dictionary<StyleProperty, object>();
    }

    public C1TextElementStyle(C1TextElementStyle style)
    {
      _dictionary = new Dictionary<StyleProperty, object>(style._dictionary);
    }

    /// <summary>
    /// Exposes the raw encoded values without decoding them.
    /// </summary>
    internal Dictionary<StyleProperty, object> CodedDictionary { get { return _dictionary; } }

    static object Encode(StyleProperty prop, object value)
    {
      if (prop.Encode == null)
        return value;
      return prop.Encode(value);
    }

    static object Decode(StyleProperty prop, object value)
    {
      if (prop.Decode == null)
        return value;
      return prop.Decode(value);
    }

    /// <summary>
    /// Copies encoded values directly, without re-encoding them, and overwrites any keys already
    /// present.
    /// </summary>
    public void Add(C1TextElementStyle style)
    {
      foreach (KeyValuePair<StyleProperty, object> kv in style._dictionary)
        _dictionary[kv.Key] = kv.Value;
    }

    #region IDictionary<StyleProperty, object>

    /// <summary>
    /// Throws on a duplicate key, unlike the indexer, which overwrites.
    /// </summary>
    public void Add(StyleProperty key, object value)
    {
      _dictionary.Add(key, Encode(key, value));
    }

    public bool ContainsKey(StyleProperty key)
    {
      return _dictionary.ContainsKey(key);
    }

    public ICollection<StyleProperty> Keys
    {
      get { return _dictionary.Keys; }
    }

    public bool Remove(StyleProperty key)
    {
      return _dictionary.Remove(key);
    }

    public bool TryGetValue(StyleProperty key, out object value)
    {
      object raw;
      if (_dictionary.TryGetValue(key, out raw))
      {
        value = Decode(key, raw);
        return true;
      }
      value = null;
      return false;
    }

    public ICollection<object> Values
    {
      get { return _dictionary.Select(kv => Decode(kv.Key, kv.Value)).ToList(); }
    }

    public object this[StyleProperty key]
    {
      get { return Decode(key, _dictionary[key]); }
      set { _dictionary[key] = Encode(key, value); }
    }

    #endregion

    #region ICollection<StyleProperty>

    public void Add(KeyValuePair<StyleProperty, object> item)
    {
      Add(item.Key, item.Value);
    }

    public void Clear()
    {
      _dictionary.Clear();
    }

    public bool Contains(KeyValuePair<StyleProperty, object> item)
    {
      // Encodes the value being searched for, so it is compared against the stored form.
      return _dictionary.Contains(new KeyValuePair<StyleProperty, object>(item.Key, Encode(item.Key, item.Value)));
    }

    public void CopyTo(KeyValuePair<StyleProperty, object>[] array, int arrayIndex)
    {
      using (var en = GetEnumerator())
        for (int i = 0; i < Count && en.MoveNext(); i++)
          array.SetValue(en.Current, arrayIndex + i);
    }

    public int Count
    {
      get { return _dictionary.Count; }
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    public bool Remove(KeyValuePair<StyleProperty, object> item)
    {
      // Removes the key whatever the value is.
      return _dictionary.Remove(item.Key);
    }

    #endregion

    #region IEnumerable<StyleProperty> and IEnumerable

    public IEnumerator<KeyValuePair<StyleProperty, object>> GetEnumerator()
    {
      return Enumerate().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return Enumerate().GetEnumerator();
    }

    #endregion

    #region IDictionary

    public void CopyTo(Array array, int index)
    {
      using (var en = GetEnumerator())
        for (int i = 0; i < Count && en.MoveNext(); i++)
          array.SetValue(en.Current, index + i);
    }

    public bool IsSynchronized
    {
      get { return false; }
    }

    public object SyncRoot
    {
      get { return null; }
    }

    public void Add(object key, object value)
    {
      Add((StyleProperty)key, value);
    }

    public bool Contains(object key)
    {
      return ((IDictionary)_dictionary).Contains(key);
    }

    IDictionaryEnumerator IDictionary.GetEnumerator()
    {
      return Enumerate().ToDictionary(kv => kv.Key, kv => kv.Value).GetEnumerator();
    }

    public bool IsFixedSize
    {
      get { return false; }
    }

    ICollection IDictionary.Keys
    {
      get { return _dictionary.Keys; }
    }

    public void Remove(object key)
    {
      ((IDictionary)_dictionary).Remove(key);
    }

    ICollection IDictionary.Values
    {
      get { return _dictionary.Select(kv => Decode(kv.Key, kv.Value)).ToList(); }
    }

    public object this[object key]
    {
      get { var spr = (StyleProperty)key; return Decode(spr, _dictionary[spr]); }
      set { var spr = (StyleProperty)key; _dictionary[spr] = Encode(spr, value); }
    }

    #endregion

    /// <summary>
    /// Compares the encoded values with object.Equals. Two styles are equal when they have the same
    /// keys and the same encoded values.
    /// </summary>
    public override bool Equals(object obj)
    {
      var other = obj as C1TextElementStyle;
      if (other == (C1TextElementStyle)null || other.Count != Count)
        return false;

      foreach (var kv in _dictionary)
      {
        object o;
        if (!other._dictionary.TryGetValue(kv.Key, out o) || !object.Equals(o, kv.Value))
          return false;
      }

      return true;
    }

    public override int GetHashCode()
    {
      // A constant hash keeps equal styles hashing alike, even though the dictionary contents can
      // change.
      return 0;
    }

    /// <summary>
    /// Uses value equality. Two null values are equal.
    /// </summary>
    public static bool operator ==(C1TextElementStyle style1, C1TextElementStyle style2)
    {
      return object.Equals(style1, style2);
    }

    public static bool operator !=(C1TextElementStyle style1, C1TextElementStyle style2)
    {
      return !(style1 == style2);
    }

    private IEnumerable<KeyValuePair<StyleProperty, object>> Enumerate()
    {
      return _dictionary.Select(kv => new KeyValuePair<StyleProperty, object>(kv.Key, C1TextElementStyle.Decode(kv.Key, kv.Value)));
    }
  }
}
