#if !CLOUD
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using C1.LiveLinq.DataStructures;
using C1.LiveLinq.Comparers;
using C1.LiveLinq.Operators;
using System.Collections;
using System.Globalization;

namespace C1.LiveLinq
{
  [SmartAssembly.Attributes.DoNotObfuscate]
  static class Sequence
  {
    private const int DefaultStringBuilderCapacity = 100;

    public static ICachingEnumerable<T> WithCaching<T>(this IEnumerable<T> source)
    {
      Argument.NotNull(source, "source");
      return new CachingEnumerable<T>(source);
    }


    internal static IEnumerable<T> CacheIfQuery<T>(this IEnumerable<T> source)
    {
      Argument.NotNull(source, "source");
      if (source is ICollection<T>)
        return source;
      return new CachingEnumerable<T>(source);
    }


    internal static bool IsAscending<T>(this IEnumerable<T> sequence)
    {
      return sequence.IsAscending(Comparer<T>.Default);
    }

    internal static bool IsAscending<T, TKey>(
        this IEnumerable<T> sequence,
        Func<T, TKey> keySelector)
    {
      return sequence.IsAscending(keySelector.CreateItemComparer(CultureInfo.CurrentCulture));
    }


    internal static bool IsAscending<T>(
        this IEnumerable<T> sequence,
        IComparer<T> comparer)
    {
      return HasOrder(sequence, comparer, Order.Ascending);
    }

    public static bool IsDescending<T>(this IEnumerable<T> sequence)
    {
      return sequence.IsDescending(Comparer<T>.Default);
    }

    public static bool IsDescending<T, TKey>(
        this IEnumerable<T> sequence,
        Func<T, TKey> keySelector)
    {
      return sequence.IsDescending(Comparer<TKey>.Default.Project(keySelector));
    }

    public static bool IsDescending<T>(
        this IEnumerable<T> sequence,
        IComparer<T> comparer)
    {
      return HasOrder(sequence, comparer, Order.Descending);
    }

    public static bool HasOrder<T>(this IEnumerable<T> sequence, IComparer<T> comparer, Order order)
    {
      if (order == Order.Unordered)
        return true;

      using (var e = sequence.GetEnumerator())
      {
        if (!e.MoveNext())
          return true;
        T prev = e.Current;

        while (e.MoveNext())
        {
          T current = e.Current;
          int comparison = comparer.Compare(prev, current);
          if (order == Order.Ascending ? comparison > 0 : comparison < 0)
            return false;
          prev = current;
        }
        return true;
      }
    }

    internal static bool HasOrder<T, TKey>(
        this IEnumerable<T> sequence,
        Func<T, TKey> keySelector,
        Order order)
    {
      return sequence.HasOrder(keySelector.CreateItemComparer(CultureInfo.CurrentCulture), order);
    }

    internal static bool HasOrder<T, TKey1, TKey2>(this IEnumerable<T> sequence, Func<T, TKey1> keySelector1, Order order1, Func<T, TKey2> keySelector2, Order order2)
    {
      IComparer<T> comparer;
      if (order1 == Order.Unordered)
      {
        if (order2 == Order.Unordered)
          return true;
        comparer = keySelector2.CreateItemComparer(order2 == Order.Ascending, CultureInfo.CurrentCulture);
      }
      else
      {
        comparer = keySelector1.CreateItemComparer(order1 == Order.Ascending, CultureInfo.CurrentCulture);
        if (order2 != Order.Unordered)
          comparer = comparer.Add(keySelector2.CreateItemComparer(order2 == Order.Ascending, CultureInfo.CurrentCulture));
      }
      return sequence.IsAscending(comparer);
    }

    internal static IEnumerable<T> Enumerate<T>(this IEnumerable<T> source)
    {
      Argument.NotNull(source, "source");
      return new EnumerableWrapper<T>(source.GetEnumerator);
    }

    internal static IEnumerable<T> MakeEnumerable<T>(this Func<IEnumerable<T>> source)
    {
      Argument.NotNull(source, "source");
      return new EnumerableWrapper<T>(() => source().GetEnumerator());
    }

    internal static IEnumerable<T> MakeEnumerable<T>(this Func<IEnumerator<T>> source)
    {
      Argument.NotNull(source, "source");
      return new EnumerableWrapper<T>(source);
    }

    internal static IEnumerable<T> MakeEnumerable<T>(this IEnumerator<T> source)
    {
      Argument.NotNull(source, "source");
      return new EnumerableWrapper<T>(() => source);
    }

    private class EnumerableWrapper<T> : IEnumerable<T>
    {
      private readonly Func<IEnumerator<T>> _source;

      public EnumerableWrapper(Func<IEnumerator<T>> source)
      {
        _source = source;
      }

      public IEnumerator<T> GetEnumerator()
      {
        return _source();
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
        return _source();
      }
    }

    public static string ConcatString<T>(
        this IEnumerable<T> source,
        Action<StringBuilder, T> aggregate,
        string separator, int capacity)
    {
      Argument.NotNull(source, "source");
      Argument.NotNull(aggregate, "aggregate");
      var builder = new StringBuilder(capacity);
      foreach (var item in source)
      {
        if (separator != null && builder.Length > 0)
          builder.Append(separator);
        aggregate(builder, item);
      }
      return builder.ToString();
    }

    public static string ConcatString<T>(
        this IEnumerable<T> source, Action<StringBuilder, T> aggregate)
    {
      return source.ConcatString(aggregate, ", ", DefaultStringBuilderCapacity);
    }

    public static string ConcatString<T>(
        this IEnumerable<T> source, Func<T, string> selector)
    {
      Argument.NotNull(selector, "selector");
      return source.ConcatString((sb, x) => sb.Append(selector(x)));
    }

    public static string ConcatString<T>(
        this IEnumerable<T> source,
        Func<T, string> selector, string separator)
    {
      Argument.NotNull(selector, "selector");
      return source.ConcatString((sb, x) => sb.Append(selector(x)), separator,
                                 DefaultStringBuilderCapacity);
    }

    private static void ToStringAggreate<T>(StringBuilder builder, T item)
    {
#if !CLOUD
      if (item != null)
        builder.Append(item.ToString());
#endif
    }

    public static string ConcatString<T>(this IEnumerable<T> source)
    {
      return source.ConcatString(ToStringAggreate);
    }

    public static string ConcatString<T>(this IEnumerable<T> source, string separator)
    {
      return source.ConcatString(ToStringAggreate, separator, DefaultStringBuilderCapacity);
    }

    [SmartAssembly.Attributes.DoNotObfuscate]
    public static bool SetEquals(this System.Collections.IEnumerable left, System.Collections.IEnumerable right)
    {
      return left.SetEquals(right, null);
    }

    [SmartAssembly.Attributes.DoNotObfuscate]
    public static bool SetEquals(this System.Collections.IEnumerable left, System.Collections.IEnumerable right, IEqualityComparer<object> comparer)
    {
      return left.Cast<object>().SetEquals(right.Cast<object>(), comparer);
    }

    [SmartAssembly.Attributes.DoNotObfuscate]
    public static bool SetEquals<T>(this IEnumerable<T> left, IEnumerable<T> right)
    {
      return left.SetEquals(right, null);
    }

    [SmartAssembly.Attributes.DoNotObfuscate]
    public static bool SetEquals<T>(this IEnumerable<T> left, IEnumerable<T> right, IEqualityComparer<T> comparer)
    {
      Argument.NotNull(left, "left");
      Argument.NotNull(right, "right");
      HashSet<T> hs = null;
      if (comparer == null)
        hs = left as HashSet<T>;
      if (hs == null)
        hs = new HashSet<T>(left, comparer);
      return hs.SetEquals(right);
    }

    internal static IEnumerable<T> Repeat<T>(Func<T> func, int times)
    {
      while (times-- > 0)
        yield return func();
    }

    internal static IEnumerable<TResult> SmartCast<TResult>(this IEnumerable sequence)
    {
      var typed = sequence as IEnumerable<TResult>;
      if (typed != null)
        return typed;
      return sequence.Cast<TResult>();
    }

    internal static IEnumerable<T> Infinit<T>(Func<T> func)
    {
      while (true)
        yield return func();
    }

    internal static T ActualLastOrDefault<T>(this IEnumerable<T> seq)
    {
      T current = default(T);
      foreach (T item in seq)
        current = item;
      return current;
    }

    public static int ActualCount(this IEnumerable seq)
    {
      int count = 0;
      IEnumerator en = seq.GetEnumerator();
      while (en.MoveNext())
        count++;
      return count;
    }

    public static T ActualElementAt<T>(this IEnumerable<T> seq, int ordinal)
    {
      using (var iter = seq.GetEnumerator())
      {
        while (iter.MoveNext() && ordinal-- > 0)
        {
        }
        return iter.Current;
      }
    }

    internal static T ActualFirstOrDefault<T>(this IEnumerable<T> seq)
    {
      using (var iter = seq.GetEnumerator())
        return iter.MoveNext() ? iter.Current : default(T);
    }

    internal static int IndexOf<T>(this IEnumerable<T> seq, Func<T, bool> predicate)
    {
      int index = 0;
      foreach (var i in seq)
      {
        if (predicate(i))
          return index;
        index++;
      }
      return -1;
    }

    public static IEnumerable<T> OrderBy<T>(this IEnumerable<T> source,
        IComparer<T> comparer)
    {
      Argument.NotNull(source, "source");
      Argument.NotNull(comparer, "comparer");
      return OrderByIterator(source, comparer);
    }


    private static IEnumerable<T> OrderByIterator<T>(IEnumerable<T> source,
        IComparer<T> comparer)
    {
      Buffer<T> buffer = new Buffer<T>(source);
      buffer.Sort(comparer);
      for (int i = 0; i < buffer.Count; i++)
        yield return buffer.Items[i];
    }

    internal static int? CountIfCollection<T>(this IEnumerable<T> source)
    {
      ICollection<T> tCol = source as ICollection<T>;
      if (tCol != null)
        return tCol.Count;
      ICollection col = source as ICollection;
      if (col != null)
        return col.Count;
      return null;
    }

    internal static int CalcListCapactity<T>(this IEnumerable<T> source)
    {
      return source.CountIfCollection() ?? 4;
    }

    public static int LinearSearch<T>(
      this IEnumerable<T> items,
      Func<T, bool> predicate)
    {
      int index = 0;
      foreach (T i in items)
      {
        if (predicate(i))
          return index;
        index++;
      }
      return -1;
    }

    [SmartAssembly.Attributes.DoNotObfuscate]
    public static int GetSequenceHashCode<T>(this IEnumerable<T> source)
    {
      return source.Aggregate(0, (h, x) => h ^ (x == null ? 0 : x.GetHashCode()));
    }

    [SmartAssembly.Attributes.DoNotObfuscate]
    [SmartAssembly.Attributes.DoNotPrune]
    public static IEnumerable<TResult> Zip<TFirst, TSecond, TResult>(
      this IEnumerable<TFirst> first, IEnumerable<TSecond> second,
      Func<TFirst, TSecond, TResult> resultSelector)
    {
      using (IEnumerator<TFirst> firstIter = first.GetEnumerator())
      using (IEnumerator<TSecond> secondIter = second.GetEnumerator())
        while (firstIter.MoveNext() && secondIter.MoveNext())
          yield return resultSelector(firstIter.Current, secondIter.Current);
    }

    [SmartAssembly.Attributes.DoNotObfuscate]
    [SmartAssembly.Attributes.DoNotPrune]
    public static bool AllOrEmpty(this IEnumerable<bool> source)
    {
      return !source.Any(x => !x);
    }


    internal static IEnumerator<T> Concat<T>(this IEnumerator<T> first, IEnumerator<T> second)
    {
      return new ConcatEnumerator<T>(first, second);
    }

    internal static IEnumerator<T> Concat<T>(this IEnumerable<T> first, IEnumerator<T> second)
    {
      return new ConcatEnumerator<T>(first.GetEnumerator(), second);
    }

    internal static IEnumerator<T> Concat<T>(this IEnumerator<T> first, IEnumerable<T> second)
    {
      return new ConcatEnumerator<T>(first, second.GetEnumerator());
    }

    private class ConcatEnumerator<T> : IEnumerator<T>
    {
      private readonly IEnumerator<T> _first, _second;
      private IEnumerator<T> _current;

      public ConcatEnumerator(IEnumerator<T> first, IEnumerator<T> second)
      {
        _first = first;
        _second = second;
        _current = _first;
      }

      public void Dispose()
      {
        _first.Dispose();
        _second.Dispose();
      }

      public bool MoveNext()
      {
        if (_current.MoveNext())
          return true;
        if (_current == _second)
          return false;
        _current = _second;
        return _current.MoveNext();
      }


      public void Reset()
      {
        if (_current == _first)
          _first.Reset();
        else
        {
          _first.Reset();
          _second.Reset();
          _current = _first;
        }
      }

      object System.Collections.IEnumerator.Current
      {
        get { return Current; }
      }

      public T Current
      {
        get { return _current.Current; }
      }
    }

    public static IEnumerable<T> Flatten<T>(this IEnumerable<T> input, Func<T, IEnumerable<T>> expander)
    {
      Argument.NotNull(input, "input");
      Argument.NotNull(expander, "expander");
      return new Flattener<T>(input, expander);
    }

    private class Flattener<T> : IEnumerable<T>
    {
      private readonly IEnumerable<T> _input;
      private readonly Func<T, IEnumerable<T>> _expander;

      public Flattener(IEnumerable<T> input, Func<T, IEnumerable<T>> expander)
      {
        _input = input;
        _expander = expander;
      }

      public IEnumerator<T> GetEnumerator()
      {
        return new Enumerator(_input, _expander);
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return new Enumerator(_input, _expander);
      }

      private class Enumerator : IEnumerator<T>
      {
        private readonly IEnumerable<T> _input;
        private readonly Func<T, IEnumerable<T>> _expander;
        private T _current;
        private readonly Stack<IEnumerator<T>> _iterators;

        public Enumerator(IEnumerable<T> input, Func<T, IEnumerable<T>> expander)
        {
          _input = input;
          _expander = expander;
          _iterators = new Stack<IEnumerator<T>>();
          Reset();
        }

        #region IEnumerator implementation
        public T Current
        {
          get { return _current; }
        }

        public void Dispose()
        {
          while (_iterators.Count > 0)
            _iterators.Pop().Dispose();
        }

        object IEnumerator.Current
        {
          get { return _current; }
        }

        public bool MoveNext()
        {
          while (_iterators.Count > 0)
          {
            var iter = _iterators.Peek();
            if (iter.MoveNext())
            {
              _current = iter.Current;
              var subs = _expander(_current);
              if (subs != null)
                _iterators.Push(subs.GetEnumerator());
              return true;
            }
            else
              _iterators.Pop().Dispose();
          }
          return false;
        }

        public void Reset()
        {
          _iterators.Clear();
          _iterators.Push(_input.GetEnumerator());
        }
        #endregion
      }
    }

    private class CachingEnumerable<T> : ICachingEnumerable<T>
    {
      private enum StateType : short { New, Caching, Cached }
      private readonly IEnumerable<T> _source;
      private ICollection<T> _cache;
      private StateType _state;

      public int Count
      {
        get
        {
          if (_state == StateType.Cached)
            return _cache.Count;
          var coll = _source as ICollection<T>;
          if (coll != null)
          {
            CacheCollection(coll);
            return _cache.Count;
          }
          _state = StateType.Caching;
          int count = 0;
          using (CachingEnumerator enumerator = new CachingEnumerator(this))
            while (enumerator.MoveNext())
              count++;
          _state = StateType.Cached;
          return count;
        }
      }

      public CachingEnumerable(IEnumerable<T> source)
      {
        Argument.NotNull(source, "source");
        _source = source;
      }

      public void InvalidateCache()
      {
        _cache = null;
        _state = StateType.New;
      }
      public IEnumerator<T> GetEnumerator()
      {
        switch (_state)
        {
          case StateType.New:
            return DoCache();
          case StateType.Caching:
            return _source.GetEnumerator();
          case StateType.Cached:
            return _cache.GetEnumerator();
          default:
            throw Error.UnexpectedEnumValue(_state);
        }
      }

      private IEnumerator<T> DoCache()
      {
        var coll = _source as ICollection<T>;
        if (coll != null)
        {
          CacheCollection(coll);
          return _cache.GetEnumerator();
        }
        _state = StateType.Caching;
        return new CachingEnumerator(this);
      }

      private void CacheCollection(ICollection<T> collection)
      {
        T[] cache = new T[collection.Count];
        collection.CopyTo(cache, 0);
        _cache = cache;
        _state = StateType.Cached;
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return GetEnumerator();
      }

      public void Add(T item)
      {
        throw new NotSupportedException();
      }

      public void Clear()
      {
        throw new NotSupportedException();
      }

      public bool Contains(T item)
      {
        if (_state == StateType.Cached)
          return _cache.Contains(item);

        EqualityComparer<T> c = EqualityComparer<T>.Default;
        using (var pos = GetEnumerator())
        {
          bool found = false;
          while (pos.MoveNext())
            if (c.Equals(item, pos.Current))
            {
              found = true;
              break;
            }
          if (!found)
            return false;
          while (pos.MoveNext())
            ;
          return true;
        }
      }

      public void CopyTo(T[] array, int arrayIndex)
      {
        CopyTo((Array)array, arrayIndex);
      }

      public void CopyTo(Array array, int arrayIndex)
      {
        int count = Count;
        CollectionExtensions.CheckCopyToArgs(array, arrayIndex, count);
        if (count == 0)
          return;

        ((System.Collections.ICollection)_cache).CopyTo(array, arrayIndex);
      }

      public bool IsReadOnly
      {
        get { return true; }
      }

      public bool Remove(T item)
      {
        throw new NotSupportedException();
      }

      private class CachingEnumerator : IEnumerator<T>
      {
        private readonly IEnumerator<T> _source;
        private readonly CachingEnumerable<T> _owner;
        private readonly DataStructures.PagedSequence<T> _cache;

        public CachingEnumerator(CachingEnumerable<T> owner)
        {
          _owner = owner;
          _owner._cache = _cache = new DataStructures.PagedSequence<T>();
          _source = owner._source.GetEnumerator();
        }

        public T Current
        {
          get { return _source.Current; }
        }

        public void Dispose()
        {
          if (_owner._state == StateType.Caching)
          {
            _owner._cache = null;
            _owner._state = StateType.New;
          }
          _source.Dispose();
        }

        object System.Collections.IEnumerator.Current
        {
          get { return this.Current; }
        }

        public bool MoveNext()
        {
          bool b = _source.MoveNext();
          if (b)
            _cache.Add(_source.Current);
          else if (_owner._state == StateType.Caching)
            _owner._state = StateType.Cached;
          return b;
        }

        public void Reset()
        {
          if (_owner._state == StateType.Caching)
          {
            _source.Reset();
            _cache.Clear();
          }
        }
      }
    }

    private class OnceEnumerable<T> : IEnumerable<T>
    {
      private readonly T _item;
      public OnceEnumerable(T item)
      {
        _item = item;
      }

      public IEnumerator<T> GetEnumerator()
      {
        return new OnceEnumerator<T>(_item);
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
        return GetEnumerator();
      }
    }

    [SmartAssembly.Attributes.DoNotObfuscate]
    public static IEnumerable<T> Once<T>(T value)
    {
      return new OnceEnumerable<T>(value);
    }


    internal sealed class ConditionalQuery<T> : IEnumerable<T>
    {
      private readonly Func<bool> _condition;
      private readonly IEnumerable<T> _trueQuery;
      private readonly IEnumerable<T> _falseQuery;

      public ConditionalQuery(Func<bool> condition, IEnumerable<T> trueQuery, IEnumerable<T> falseQuery)
      {
        _condition = condition;
        _trueQuery = trueQuery;
        _falseQuery = falseQuery;
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
        return GetEnumerator();
      }

      public IEnumerator<T> GetEnumerator()
      {
        return _condition() ? _trueQuery.GetEnumerator() : _falseQuery.GetEnumerator();
      }
    }

    public static IEnumerable<T> If<T>(Func<bool> condition, IEnumerable<T> trueQuery, IEnumerable<T> falseQuery)
    {
      return new ConditionalQuery<T>(condition, trueQuery, falseQuery);
    }
  }
}

#endif
