/*
 * Records pending updates as pairs of an item and an ordinal on a stack that is created on the
 * first Push. The top entry is cached in Last so it can be read without touching the stack, and
 * Push and Pop keep Last in step with the top. The LastIs overloads test whether the top matches a
 * given item: directly, through a projection, or by the list element found at the top entry's
 * ordinal.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace C1.LiveLinq
{
  internal class UpdateStack<T>
  {
    public struct Entry
    {
      public T Item;
      public int Ordinal;
    }

    Stack<Entry> _items;

    public void Push(T item, int ordinal)
    {
      if (_items == null)
        _items = new Stack<Entry>(1);
      this.Last = new Entry { Item = item, Ordinal = ordinal };
      _items.Push(Last);
    }

    public Entry Pop()
    {
      // Pop requires an earlier Push. For example, after Push(a,2) and then Push(b,5), Pop returns
      // b and Last becomes a at ordinal 2.
      Entry result = _items.Pop();
      // An emptied stack leaves Last as a default entry with ordinal 0, so the list range checks
      // may pass, but LastIs still returns false through IsEmpty.
      if (_items.Count == 0)
        this.Last = new Entry();
      else
        this.Last = _items.Peek();
      return result;
    }

    public bool IsEmpty
    {
      get { return _items == null || _items.Count == 0; }
    }

    public Entry Last { get; private set; }

    public bool LastIs(T item)
    {
     return !IsEmpty && EqualityComparer<T>.Default.Equals(this.Last.Item, item);
    }

    public bool LastIs<TValue>(TValue value, Func<T, TValue> valueFunc)
    {
      return !IsEmpty && EqualityComparer<TValue>.Default.Equals(value, valueFunc(this.Last.Item));
    }

    public bool LastIs<TValue>(IList<TValue> values, Func<T, TValue> valueFunc)
    {
      return this.Last.Ordinal >= 0 && this.Last.Ordinal < values.Count && LastIs(values[this.Last.Ordinal], valueFunc);
    }

    public bool LastIs<TEntry>(IList<TEntry> values, Func<TEntry, T> itemFunc)
    {
      return this.Last.Ordinal >= 0 && this.Last.Ordinal < values.Count && LastIs(itemFunc(values[this.Last.Ordinal]));
    }

    public bool LastIs(IList<T> values)
    {
      return this.Last.Ordinal >= 0 && this.Last.Ordinal < values.Count && LastIs(values[this.Last.Ordinal]);
    }

    public void InsertLast(IList<T> list)
    {
      // This assumes the stack is not empty, and IList.Insert throws if the ordinal falls outside
      // 0 to Count.
      list.Insert(this.Last.Ordinal, this.Last.Item);
    }
  }
}
