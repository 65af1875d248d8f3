/*
 * Keeps an append-only, lock-guarded chain of row changes and turns the part a consumer has not
 * yet seen into a batch. ChangeLog starts the chain with a Reset sentinel and appends entries
 * under a write lock. GetChanges reads from the entry after the consumer's last one, under a read
 * lock. SourceChanges.GetFrom walks that tail into either an ordered list (ListChanges) or a
 * per-row coalesced map (SetChanges over ChangeMap), and collapses to the shared Reset batch
 * whenever the tail holds a Reset. RowChange and PastRowChange describe single changes and turn
 * them into item, row and collection-changed notifications.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace C1.LiveLinq.LiveViews
{
  /// <summary>
  /// A consumer keeps the entry returned as lastChange and passes it back later, so each call sees
  /// only what was appended after that entry.
  /// </summary>
  internal class ChangeLog<T>
  {
    /// <summary>
    /// Writers append under the write lock and GetChanges walks the chain under the read lock, so a
    /// walk never overlaps an append.
    /// </summary>
    readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();
    public ChangeLogEntry<T> LastChange
    {
      get; private set;
    }

    /// <summary>
    /// Once set it stays set: every later entry made through the four-argument AddChange carries a
    /// clone of the row's pinning state instead of RowPinningState.Default.
    /// </summary>
    bool _savePinning;
    public void RequestPinningInfo()
    {
      _savePinning = true;
    }

    public ChangeLog()
    {
      // The chain starts with a Reset entry at ordinal -1, so LastChange is never null and
      // AddChange always has a tail to link onto.
      LastChange = new ChangeLogEntry<T>(null, default(T), RowChangeType.Reset, -1, Time.Current, null);
    }

    public void AddChange(ChangeLogEntry<T> entry)
    {
      _lock.EnterWriteLock();
      try
      {
        // Links the entry after the current tail, then makes it the tail; the chain only ever
        // grows at its end.
        LastChange.NextChange = entry;
        LastChange = entry;
      }
      finally
      {
        _lock.ExitWriteLock();
      }
    }

    public void AddChange(RowChange<T> change)
    {
      AddChange(change.Row, change.AdditonalInfo, change.Type, change.Ordinal);
    }

    public void AddChange(ViewRow<T> row, object additionalInfo, RowChangeType changeType, int ordinal)
    {
      // Stamps the entry with Time.Current. It attaches a clone of the row's pinning only when
      // RequestPinningInfo was called and the row is not null, and uses RowPinningState.Default
      // otherwise.
      AddChange(row, additionalInfo, changeType, ordinal, Time.Current, _savePinning && row != null ? row.Pinning.Clone() : RowPinningState.Default);
    }


    public void AddChange(ViewRow<T> row, object additionalInfo, RowChangeType changeType, int ordinal, long time, RowPinningState pinning)
    {
      AddChange(new ChangeLogEntry<T>(row, additionalInfo, changeType, ordinal, time, pinning));
    }

    /// <summary>
    /// Returns Reset when the consumer passes no previous entry (null) and null when nothing was
    /// appended after its entry. Otherwise it returns a batch built from the following entries,
    /// ordered when preserveOriginalOrder is true and coalesced per row when false. lastChange is
    /// always set to the current tail.
    /// </summary>
    public SourceChanges<T> GetChanges(ChangeLogEntry<T> lastChangeMaintained, bool preserveOriginalOrder, out ChangeLogEntry<T> lastChange)
    {
      _lock.EnterReadLock();

      try
      {
        // Captured inside the read lock, so it matches exactly the last entry GetFrom will reach;
        // no append can land between the two.
        lastChange = LastChange;

        if (lastChangeMaintained == null)
          return SourceChanges<T>.Reset;

        var nextChange = lastChangeMaintained.NextChange;
        if (nextChange == null)
        {
          return null;
        }
        return SourceChanges<T>.GetFrom(nextChange, preserveOriginalOrder);
      }
      finally
      {
        _lock.ExitReadLock();
      }
    }
  }

  /// <summary>
  /// One link of the change chain: row, change type, ordinal, timestamp, pinning and AdditonalInfo
  /// (read as the old item through OldItem), plus the NextChange link set by ChangeLog.
  /// </summary>
  internal class ChangeLogEntry<T> : IEquatable<ChangeLogEntry<T>>
  {
    public RowPinningState Pinning;

    public ViewRow<T> Row
    {
      get; private set;
    }

    public T OldItem
    {
      get { return (T)AdditonalInfo; }
    }

    public object AdditonalInfo
    {
      get; private set;
    }

    public long Time
    {
      get; private set;
    }

    public RowChangeType Type
    {
      get; private set;
    }

    public int Ordinal
    {
      get; private set;
    }

    public ChangeLogEntry<T> NextChange;

    public ChangeLogEntry(ViewRow<T> row, object additonalInfo, RowChangeType changeType, int ordinal, long time, RowPinningState pinning)
    {
      AdditonalInfo = additonalInfo;
      // A Reset entry never keeps a row, so Row stays null for it whatever was passed.
      if (changeType != RowChangeType.Reset)
        Row = row;
      Time = time;
      Type = changeType;
      Ordinal = ordinal;
      Pinning = pinning;
    }

    public override string ToString()
    {
      return string.Format("{{ Item = {0}, Type = {1}, Ordinal = {2} }}", Row, Type, Ordinal);
    }

    public bool Equals(ChangeLogEntry<T> obj)
    {
      // Only Time, Type and Row are compared; ordinal, pinning and additional info are ignored.
      return obj.Time == Time && obj.Type == Type && Equals(obj.Row, Row);
    }

    public override bool Equals(object obj)
    {
      // Requires the exact runtime type ChangeLogEntry<T>, so an instance of a derived type never
      // compares equal here.
      if (! ReferenceEquals(obj.GetType(), typeof(ChangeLogEntry<T>)))
        return false;

      return Equals((ChangeLogEntry<T>)obj);
    }

    public override int GetHashCode()
    {
      var i = 0;
      if (Row != null)
        i = Row.GetHashCode();

      // Mixes the same fields Equals compares, using the 397 multiplier. A null Row starts from 0,
      // giving (0 * 397) ^ Time.GetHashCode() before Type is mixed in.
      i = i * 397 ^ Time.GetHashCode();
      i = i * 397 ^ Type.GetHashCode();

      return i;
    }

    public static bool operator == (ChangeLogEntry<T> left, ChangeLogEntry<T> right)
    {
      // The two-argument object.Equals handles null on either side and otherwise calls the
      // Equals(object) override, so == compares by value rather than by reference.
      return Equals(left, right);
    }

    public static bool operator !=(ChangeLogEntry<T> left, ChangeLogEntry<T> right)
    {
      return ! Equals(left, right);
    }
  }

  /// <summary>
  /// Append-only list with head and tail pointers: Add takes constant time and enumeration yields
  /// values in insertion order.
  /// </summary>
  [System.Diagnostics.DebuggerTypeProxy(typeof(SequenceDebugView))]
  internal class SingleLinkedList<T> : IEnumerable<T>
  {
    private class Node
    {
      public readonly T Value;
      public Node Next;

      public Node(T value)
      {
        Value = value;
      }
    }

    private Node _head;
    private Node _tail;

    public virtual void Add(T value)
    {
      if (_tail != null)
      {
        // Links a new node after the tail and moves the tail to it in one assignment chain; on an
        // empty list the first node becomes both head and tail below.
        _tail = _tail.Next = new Node(value);
      }
      else
      {
        _head = _tail = new Node(value);
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    public IEnumerator<T> GetEnumerator()
    {
      // Next is read lazily at each step, so a value added while enumeration sits on the last node
      // is still reached.
      var current = _head;

      while (current != null)
      {
        yield return current.Value;
        current = current.Next;
      }
    }

    public bool IsEmpty
    {
      get { return _head == null; }
    }
  }

  /// <summary>
  /// A batch of changes read from the log; enumeration yields them as PastRowChange values with
  /// their recorded pinning.
  /// </summary>
  internal abstract class SourceChanges<T> : IEnumerable<PastRowChange<T>>
  {
    public abstract IEnumerator<PastRowChange<T>> GetEnumerator();

    public abstract int Count
    {
      get;
    }

    public abstract void AddChange(ChangeLogEntry<T> change);

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// Stands for a full reset: it has no items, Count is 0, IsReset is true and AddChange throws,
    /// so a reset batch cannot be extended.
    /// </summary>
    private class ResetChange : SourceChanges<T>
    {
      public override IEnumerator<PastRowChange<T>> GetEnumerator()
      {
        return EmptyEnumerator<PastRowChange<T>>.Instance;
      }

      public override bool IsReset
      {
        get { return true; }
      }

      public override int Count
      {
        get { return 0; }
      }

      public override void AddChange(ChangeLogEntry<T> change)
      {
        throw new NotSupportedException();
      }
    }

    /// <summary>
    /// Keeps every change in log order and remembers, per row, the index of its first recorded
    /// change, so a later Modify of that row can merge its info back into that first entry.
    /// </summary>
    private class ListChanges : SourceChanges<T>
    {
      private readonly List<PastRowChange<T>> _changes;

      private struct DirtyItemInfo
      {
        public bool IsNew;
        public int EntryOrdinal;
      }

      private readonly Dictionary<ViewRow<T>, DirtyItemInfo> _dirtyItems = new Dictionary<ViewRow<T>, DirtyItemInfo>();

      public ListChanges()
      {
        _changes = new List<PastRowChange<T>>();
      }

      public override IEnumerator<PastRowChange<T>> GetEnumerator()
      {
        foreach (var entry in _changes)
        {
          // Entries of type Skip are withheld from enumeration, though Count still includes them.
          if (entry.Type != RowChangeType.Skip)
            yield return entry;
        }
      }

      public override int Count
      {
        get { return _changes.Count; }
      }

      public override void AddChange(ChangeLogEntry<T> change)
      {
        DirtyItemInfo itemInfo;

        switch (change.Type)
        {
          case RowChangeType.Add:
            // Only a row's first change registers its index; a row already tracked keeps its
            // earlier index.
            if (! _dirtyItems.TryGetValue(change.Row, out itemInfo))
            {
              _dirtyItems.Add(change.Row, new DirtyItemInfo { IsNew = true, EntryOrdinal = _changes.Count });
            }
            break;

          case RowChangeType.Modify:
          case RowChangeType.Replace:
          {
            if (! _dirtyItems.TryGetValue(change.Row, out itemInfo))
            {
              _dirtyItems.Add(change.Row, new DirtyItemInfo { EntryOrdinal = _changes.Count });
            }
            else
            {
              // Example: Modify(A, p) stored at index 0, then Modify(A, q). Entry 0 is rebuilt
              // with InfoList {p, q}, and a second Modify carrying q is still appended at index 1.
              // A Replace of a tracked row is only appended.
              if (change.Type == RowChangeType.Modify)
              {
                var originalChange = _changes[itemInfo.EntryOrdinal];
                var mergedInfo = MergeInfo(originalChange.AdditonalInfo, change.AdditonalInfo);
                // PastRowChange fields are readonly, so the entry is swapped for a copy that
                // carries the merged info instead of being edited.
                originalChange = new PastRowChange<T>(originalChange.Row, originalChange.Type, originalChange.Ordinal, mergedInfo, originalChange.Pinning);
                _changes[itemInfo.EntryOrdinal] = originalChange;
              }
            }
          }
          break;
        }

        // Every change is appended, whether or not it was merged above; Remove and any other type
        // come straight here.
        _changes.Add(PastRowChange<T>.From(change));
      }
    }

    /// <summary>
    /// Collapses the changes into at most one net entry per row, plus an edit kept from before a
    /// removal, with no order and no ordinals.
    /// </summary>
    internal class SetChanges : SourceChanges<T>
    {
      internal readonly ChangeMap<T> _changes = new ChangeMap<T>();

      public override IEnumerator<PastRowChange<T>> GetEnumerator()
      {
        return _changes.AsRowChanges().GetEnumerator();
      }

      public override int Count
      {
        get { return _changes.Count; }
      }

      public override void AddChange(ChangeLogEntry<T> change)
      {
        ChangeMap<T>.Entry prevChange;

        // A row's first change is stored as it is; the helpers below only combine later changes
        // with that stored entry.
        if (! _changes.TryGetValue(change.Row, out prevChange))
        {
          _changes.Add(change.Row, change.Type, change.AdditonalInfo, change.Pinning);
          return;
        }


        switch (change.Type)
        {
          case RowChangeType.Add:
            AddAddition(prevChange);
            break;

          case RowChangeType.Remove:
            AddRemove(change.Row, prevChange, change.Pinning);
            break;

          case RowChangeType.Modify:
            AddModification(prevChange, change.AdditonalInfo, change.Pinning);
            break;

          case RowChangeType.Replace:
            AddReplacement(prevChange, change.OldItem, change.Pinning);
            break;
        }
      }

      /// <summary>
      /// Against a stored Add or Replace the change is dropped, so the first recorded old item
      /// survives. A stored Modify becomes Replace with this change's old item and pinning. A
      /// stored Remove is left unchanged.
      /// </summary>
      private static void AddReplacement(ChangeMap<T>.Entry prevChange, T oldItem, RowPinningState pinning)
      {
        switch (prevChange.Type)
        {
          case RowChangeType.Add:
            // skip change (add + replace => add)
          case RowChangeType.Replace:
            // skip change (replace + replace => replace)
            break;

          case RowChangeType.Modify:
            prevChange.Type = RowChangeType.Replace;
            prevChange.AdditionalInfo = oldItem;
            prevChange.Pinning = pinning;
            break;
        }        
      }

      /// <summary>
      /// A stored Add or Replace absorbs the Modify unchanged. Modify plus Modify keeps one Modify
      /// whose info is merged through MergeInfo and whose pinning is the newer one. A stored Remove
      /// is left alone.
      /// </summary>
      private static void AddModification(ChangeMap<T>.Entry prevChange, object additonalInfo, RowPinningState pinning)
      {
        switch (prevChange.Type)
        {
          case RowChangeType.Add:
            // skip change (add + modify => add)
          case RowChangeType.Replace:
            // skip change (replace + modify => replace)
            break;

          case RowChangeType.Modify:
            prevChange.AdditionalInfo = MergeInfo(prevChange.AdditionalInfo, additonalInfo);
            prevChange.Pinning = pinning;
            break;
        }     
      }

      /// <summary>
      /// Add then Remove deletes the row from the map, so the pair vanishes from the batch. Modify
      /// or Replace then Remove becomes a Remove that keeps the earlier edit in EditBeforeRemoving,
      /// and AsRowChanges later reports that edit before the Remove.
      /// </summary>
      private void AddRemove(ViewRow<T> row, ChangeMap<T>.Entry prevChange, RowPinningState pinning)
      {
        switch (prevChange.Type)
        {
          case RowChangeType.Add:
            // skip change (add, remove => not in the list)
            _changes.Remove(row);
            break;

          case RowChangeType.Modify:
          case RowChangeType.Replace:
            prevChange.EditBeforeRemoving = new EditInfo(prevChange.Type == RowChangeType.Modify, prevChange.AdditionalInfo);
            // For a stored Modify, its info, already saved in EditBeforeRemoving above, is
            // replaced by row.Item. A stored Replace keeps its old item as the Remove's info.
            if (prevChange.Type == RowChangeType.Modify)                
              prevChange.AdditionalInfo = row.Item;
            prevChange.Type = RowChangeType.Remove;
            prevChange.Pinning = pinning;
            break;
        }
      }
      
      /// <summary>
      /// Remove then Add of the same row becomes Replace, keeping the Remove's info as the old
      /// item. After Add, Modify or Replace, a further Add changes nothing.
      /// </summary>
      private static void AddAddition(ChangeMap<T>.Entry prevChange)
      {
        switch (prevChange.Type)
        {
          case RowChangeType.Remove:
            prevChange.Type = RowChangeType.Replace;
            break;
        }
      }
    }

    [SmartAssembly.Attributes.DoNotPrune, SmartAssembly.Attributes.DoNotObfuscate]
    public static SourceChanges<T> Reset = new ResetChange();

    /// <summary>
    /// Walks from startWith to the end of the chain, adding each entry to a ListChanges when
    /// preserveOrder is true and to a SetChanges otherwise.
    /// </summary>
    public static SourceChanges<T> GetFrom(ChangeLogEntry<T> startWith, bool preserveOrder)
    {
      if (startWith.Type == RowChangeType.Reset)
        return Reset;

      SourceChanges<T> results;
      if (! preserveOrder)
      {
        results = new SetChanges();
      }
      else
      {
        results = new ListChanges();
      }

      for (var currentChange = startWith; currentChange != null; currentChange = currentChange.NextChange)
      {
        // A Reset anywhere in the tail, not only at its start, discards everything collected so
        // far.
        if (currentChange.Type == RowChangeType.Reset)
          return Reset;
        results.AddChange(currentChange);
      }
      
      // A batch left with nothing gives null. In set mode, for example, Add(A) then Remove(A)
      // cancel out, Count is 0, and the caller gets null.
      if (results.Count == 0)
        return null;

      return results;
    }

    public virtual bool IsReset
    {
      get { return false; }
    }

    public IEnumerable<PastRowChange<T>> OrderByChangeType()
    {
      // Sorts by the numeric value of Type, highest first; OrderByDescending is stable, so changes
      // of one type keep their enumeration order.
      return System.Linq.Enumerable.OrderByDescending(this, c => (int)c.Type);
    }

    /// <summary>
    /// Equal values collapse to one, and a null side yields the other. Otherwise both go into an
    /// InfoList, and a left side that already is an InfoList is extended in place and returned. So
    /// MergeInfo(p, q) gives a new list {p, q}, and merging r into that list returns the same list
    /// as {p, q, r}.
    /// </summary>
    protected static object MergeInfo(object left, object right)
    {
      if (Equals(left, right))
        return left;

      if (left == null)
        return right;

      if (right == null)
        return left;
      
      var results = left as InfoList ?? new InfoList {left};
      results.Add(right);
      return results;
    }
  }

  /// <summary>
  /// Immutable description of one row change; the With methods return this when nothing differs and
  /// a new instance otherwise.
  /// </summary>
  class RowChange<T>
  {
    public static readonly RowChange<T> Reset = new RowChange<T>(null, RowChangeType.Reset);
    
    public readonly ViewRow<T> Row;
    public readonly object AdditonalInfo;
    public readonly RowChangeType Type;
    public readonly int Ordinal;

    public T AlternativeItem
    {
      get { return (T) AdditonalInfo; }
    }

    public RowChange(ViewRow<T> row, RowChangeType type, int ordinal = -1, object additionalInfo = null)
    {
      Row = row;
      Type = type;
      Ordinal = ordinal;
      AdditonalInfo = additionalInfo;
    }

    public RowChange<T> WithOrdinal(int ordinal)
    {
      if (Ordinal == ordinal)
        return this;

      return new RowChange<T>(Row, Type, ordinal, AdditonalInfo);
    }

    public RowChange<T> WithType(RowChangeType type, object additionalInfo = null)
    {
      // Info is compared by reference, so an equal but distinct info object still produces a new
      // instance.
      if (Type == type && ReferenceEquals(AdditonalInfo, additionalInfo))
        return this;

      return new RowChange<T>(Row, type, Ordinal, additionalInfo);
    }

    public RowChange<T> WithAdditionalInfo(object additionalInfo)
    {
      if (ReferenceEquals(AdditonalInfo, additionalInfo))
        return this;

      return new RowChange<T>(Row, Type, Ordinal, additionalInfo);
    }

    public SourceChangeEventArgs<ViewRow<T>> ToEventArgs()
    {
      // Reset maps to the shared Reset arguments. Every other type is wrapped so the original
      // RowChange stays reachable through OriginalChange.
      if (Type == RowChangeType.Reset)
        return SourceChangeEventArgs<ViewRow<T>>.Reset;

      return new RowChangeEventArgs<ViewRow<T>>(this);
    }

    public SourceChangeEventArgs<ViewRow> ToUntypedRowEventArgs()
    {
      if (Type == RowChangeType.Reset)
        return SourceChangeEventArgs<ViewRow>.Reset;

      return new RowChangeEventArgs<ViewRow>(this);
    }

    public SourceChangeEventArgs<T> ToItemEventArgs()
    {
      if (Type == RowChangeType.Reset)
        return SourceChangeEventArgs<T>.Reset;

      var changeType = Type.ToSourceChangeType();
      // Row is dereferenced here, so this path needs a non-null row; only Reset is exempted above.
      return new SourceChangeEventArgs<T>(Row.Item, changeType, Ordinal);
    }

    /// <summary>
    /// Event arguments that carry the RowChange they came from. Details exposes that change, and
    /// its setter casts, so only a RowChange&lt;T&gt; may be assigned.
    /// </summary>
    internal class RowChangeEventArgs<TRow> : SourceChangeEventArgs<TRow>
      where TRow : ViewRow
    {
      internal override object Details
      {
        get { return OriginalChange; }
        set { OriginalChange = (RowChange<T>)value; }
      }

      public RowChange<T> OriginalChange
      {
        get; private set;
      }

      public RowChangeEventArgs(TRow row, SourceChangeType changeType, int ordinal, RowChange<T> change) :
        base(row, changeType, ordinal)
      {
        OriginalChange = change;
      }

      /// <summary>
      /// Takes row, change type and ordinal from the change; change.Row as TRow gives null when the
      /// row is not a TRow.
      /// </summary>
      public RowChangeEventArgs(RowChange<T> change) :
        this(change.Row as TRow, change.Type.ToSourceChangeType(), change.Ordinal, change)
      {

      }
    }

    public static RowChange<T> From(SourceChangeEventArgs<ViewRow<T>> eventArgs)
    {
      var type = eventArgs.ChangeType;
      // For a Remove, the row's current item is kept as additional info so AlternativeItem can
      // return it later; other types carry none.
      var additionalInfo = type == SourceChangeType.Remove ? (object) eventArgs.Item.Item : null;

      return new RowChange<T>(eventArgs.Item, eventArgs.ChangeType.ToRowChangeType(), eventArgs.Ordinal, additionalInfo);
    }

    internal static RowChange<T> Modification(ViewRow<T> row)
    {
      return Modification(row, -1);
    }

    internal static RowChange<T> Modification(ViewRow<T> row, int ordinal)
    {
      return new RowChange<T>(row, RowChangeType.Modify, ordinal);
    }

    public static RowChange<T> CreatePerformed(ViewRow<T> row, RowChangeType changeType, int ordinal)
    {
      // Only Replace carries info, taken from row.ValueInternal; all other types get null.
      var info = changeType == RowChangeType.Replace ? row.ValueInternal : null;
      return new RowChange<T>(row, changeType, ordinal, info);
    }

    public override string ToString()
    {
      return string.Format("{{Row={0}, Type={1}, Ordinal={2}}}", Row, Type, Ordinal);
    }


    internal void RaiseItemEvents(object sender, EventHandler<SourceChangeEventArgs<T>> handler)
    {
      if (handler == null)
        return;

      // A Replace reaches item listeners as two events at the same ordinal: first a Remove of
      // AlternativeItem, then an Add of the row's item.
      if (Type != RowChangeType.Replace)
      {
        handler(sender, ToItemEventArgs());
      }
      else
      {
        handler(sender, new SourceChangeEventArgs<T>(AlternativeItem, SourceChangeType.Remove, Ordinal));
        handler(sender, new SourceChangeEventArgs<T>(Row.Item, SourceChangeType.Add, Ordinal));
      }
    }


    internal void RaiseCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventHandler handler)
    {
      if (handler == null)
        return;


      // Row is null for a Reset change, so value falls back to null.
      var value = Row != null ? Row.ValueInternal : null;

      System.Collections.Specialized.NotifyCollectionChangedEventArgs arg;
      switch (Type)
      {
        case RowChangeType.Add:
        case RowChangeType.Remove:
          var action = Type == RowChangeType.Add ? 
            System.Collections.Specialized.NotifyCollectionChangedAction.Add : 
            System.Collections.Specialized.NotifyCollectionChangedAction.Remove;

          arg = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(action, value, Ordinal);
          break;

        case RowChangeType.Replace:
          // Argument order is new item (value), then old item (AlternativeItem), then index.
          arg = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Replace, 
            value, AlternativeItem, Ordinal);
          break;

        case RowChangeType.Reset:
          arg = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset);
          break;

        // Types with no collection-changed counterpart, such as Modify, raise no event.
        default:
          arg = null;
          break;
      }

      if (arg != null)
        handler(sender, arg);
    }
  }

  /// <summary>
  /// Holds the edit a row had before it was removed, and that edit's info; IsReplacement is simply
  /// the opposite of IsModification.
  /// </summary>
  class EditInfo
  {
    internal readonly bool IsModification;    // we could use RowChangeType, but it might confuse reader to see a Modification
    internal readonly object AdditionalInfo;

    public bool IsReplacement
    {
      get { return ! IsModification; }
    }

    public EditInfo(bool isModification, object additionalInfo)
    {
      IsModification = isModification;
      AdditionalInfo = additionalInfo;
    }
  }

  /// <summary>
  /// Dictionary from each row to its net change. Queries tell whether a row is added, edited or
  /// removed, and AsRowChanges turns the map back into changes.
  /// </summary>
  class ChangeMap<T> : Dictionary<ViewRow<T>, ChangeMap<T>.Entry>
  {
    internal class Entry
    {
      public RowChangeType Type;
      public object AdditionalInfo;
      /// <summary>
      /// Set when a Modify or Replace is turned into a Remove, so the earlier edit can still be
      /// reported.
      /// </summary>
      internal EditInfo EditBeforeRemoving;
      public RowPinningState Pinning;

      public T OldItem
      {
        get { return (T)AdditionalInfo; }
      }

      public Entry(RowChangeType type, object additionalInfo, RowPinningState pinning)
      {
        Type = type;
        AdditionalInfo = additionalInfo;
        Pinning = pinning;
      }
    }

    public void Add(ViewRow<T> row, RowChangeType changeType, object additionalInfo, RowPinningState pinning)
    {
      Add(row, new Entry(changeType, additionalInfo, pinning));
    }

    public bool RowIs(ViewRow<T> row, RowChangeType change)
    {
      Entry entry;
      return TryGetValue(row, out entry) && entry.Type == change;
    }

    /// <summary>
    /// Builds a fresh EditInfo for Modify or Replace entries; returns null for an absent row or any
    /// other type.
    /// </summary>
    public EditInfo IsEdited(ViewRow<T> row)
    {
      Entry entry;
      if (! TryGetValue(row, out entry))
        return null;

      if (entry.Type == RowChangeType.Modify || entry.Type == RowChangeType.Replace)
        return new EditInfo(entry.Type == RowChangeType.Modify, entry.AdditionalInfo);

      return null;
    }

    public bool IsAdded(ViewRow<T> row)
    {
      return RowIs(row, RowChangeType.Add);
    }

    public bool IsRemoved(ViewRow<T> row, out EditInfo editBeforeChange)
    {
      // editBeforeChange is taken from any stored entry before its type is checked, and stays null
      // when the row is absent.
      editBeforeChange = null;
      Entry entry;
      if (! TryGetValue(row, out entry))
        return false;

      editBeforeChange = entry.EditBeforeRemoving;
      return entry.Type == RowChangeType.Remove;
    }

    public KeyValuePair<ViewRow<T>, Entry>[] ToArray()
    {
      // Copies the pairs into a new array sized to Count, a snapshot that later map changes do not
      // touch.
      var results = new KeyValuePair<ViewRow<T>, Entry>[Count];
      ((ICollection<KeyValuePair<ViewRow<T>, Entry>>)this).CopyTo(results, 0);
      return results;
    }

    internal IEnumerable<string> AsStrings()
    {
      foreach (var change in AsRowChanges())
      {
        yield return change.ToString();
      }
    }

    internal IEnumerable<PastRowChange<T>> AsRowChanges()
    {
      foreach (var pair in this)
      {
        // Ordinal is -1 because the map keeps no positions.
        var change = new PastRowChange<T>(pair.Key, pair.Value.Type, -1, pair.Value.AdditionalInfo, pair.Value.Pinning);

        var editInfo = pair.Value.EditBeforeRemoving;
        if (editInfo != null)  // edit + remove = edit... +remove
        {
          var prevChange = new PastRowChange<T>(change.Row, editInfo.IsModification ? RowChangeType.Modify : RowChangeType.Replace,
              -1, editInfo.AdditionalInfo, change.Pinning);

          // Yielded before the Remove so the edit and the removal come out in the order they
          // happened, both carrying the Remove's pinning.
          yield return prevChange;
        }

        yield return change;
      }
    }
  }

  /// <summary>
  /// A RowChange plus the pinning state recorded with its log entry.
  /// </summary>
  class PastRowChange<T> : RowChange<T>
  {
    public readonly RowPinningState Pinning;

    public PastRowChange(ViewRow<T> row, RowChangeType type, int ordinal, object additionalInfo, RowPinningState pinning) : base(row, type, ordinal, additionalInfo)
    {
      Pinning = pinning;
    }

    public static PastRowChange<T> From(ChangeLogEntry<T> change)
    {
      return new PastRowChange<T>(change.Row, change.Type, change.Ordinal, change.AdditonalInfo, change.Pinning);
    }
  }


  /// <summary>
  /// Add flattens: adding another InfoList appends its items one by one, recursively. Adding {p, q}
  /// to {r} gives {r, p, q}, never a nested list.
  /// </summary>
  class InfoList : SingleLinkedList<object>
  {
    public override void Add(object info)
    {
      var list = info as InfoList;
      if (list == null)
        base.Add(info);
      else
        foreach (var i in list)
          Add(i);
    }
  }
}
