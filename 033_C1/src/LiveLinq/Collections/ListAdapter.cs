using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace C1.LiveLinq.Collections
{
  [SmartAssembly.Attributes.DoNotPruneType]
  [SmartAssembly.Attributes.DoNotObfuscateType]
#if !SILVERLIGHT
  [System.Runtime.CompilerServices.CompilerGenerated]
#endif
  internal class ListAdapter<T> : IList<T>, IListAdapter
  {
    IList _list;
    public IList List
    {
      get { return _list; }
      set { _list = value; }
    }

    internal ListAdapter(IList list)
    {
      _list = list;
    }

    public ListAdapter() : this(new List<T>())
    {}

    public int IndexOf(T item)
    {
      return _list.IndexOf(item);
    }

    public void Insert(int index, T item)
    {
      _list.Insert(index, item);
    }

    public void RemoveAt(int index)
    {
      _list.RemoveAt(index);
    }

    public T this[int index]
    {
      get
      {
        return (T)_list[index];
      }
      set
      {
        _list[index] = value;
      }
    }

    public void Add(T item)
    {
      _list.Add(item);
    }

    public void Clear()
    {
      _list.Clear();
    }

    public bool Contains(T item)
    {
      return _list.Contains(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
      _list.CopyTo(array, arrayIndex);
    }

    public int Count
    {
      get { return _list.Count; }
    }

    public bool IsReadOnly
    {
      get { return _list.IsReadOnly; }
    }

    public bool Remove(T item)
    {
      var i = _list.IndexOf(item);
      if (i < 0)
        return false;
      _list.RemoveAt(i);
      return true;
    }

    public IEnumerator<T> GetEnumerator()
    {
      return new EnumeratorAdapter<T>(_list.GetEnumerator());
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return _list.GetEnumerator();
    }

    public object OriginalList
    {
      get { return _list; }
    }
  }
}
