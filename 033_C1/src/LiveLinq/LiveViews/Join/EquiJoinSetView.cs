/*
 * Maintains a live equi-join result with set semantics: each result row stands for one pair of
 * outer and inner rows that share a key, and the pairs are updated incrementally from change logs
 * rather than recomputed. Two controllers hold the pairing state, one from the outer side and one
 * mirrored from the inner side, and each registers every pair in both so either side can find its
 * partners through the other's key index. ProcessLogs feeds the outer log and then the inner log
 * through the matching controller, which first removes or edits pairs and then joins added or
 * re-keyed rows. Result rows tied to a row being edited on the update side are parked in a pinned
 * table while they are absent from the join, so a later re-add can reuse the same row object and
 * be reported as a Modify or Replace instead of a Remove followed by an Add.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using C1.LiveLinq.DataStructures;
using C1.LiveLinq.LiveViews.Transformation;

#endregion Using directives

namespace C1.LiveLinq.LiveViews.Join
{
  /// <summary>
  /// Join view whose rows are JoinRow instances pairing one outer and one inner row; counting and
  /// enumeration combine the controllers' pairs with the parked pinned rows.
  /// </summary>
  internal sealed class EquiJoinSetView<TOuter, TInner, TKey, TResult> : EquiJoinView<TOuter, TInner, TKey, TResult>
  {
    private readonly static bool Tracing = Trace.IsEnabledFor(typeof (EquiJoinSetView<,,,>));

    /// <summary>
    /// Controller seen from the outer side; its "inner" is the real inner side, so pairs map
    /// directly onto JoinRow.Outer and JoinRow.Inner.
    /// </summary>
    private sealed class OuterSideController : OuterSideControllerBase
    {
      private readonly EquiJoinSetView<TOuter, TInner, TKey, TResult> _owner;

      public OuterSideController(EquiJoinSetView<TOuter, TInner, TKey, TResult> owner)
        : base(owner, owner._transformation)
      {
        _owner = owner;
      }

      public override void SetInner(ViewRow<TResult> result, ViewRow<TInner> innerRow)
      {
        ((JoinRow)result).Inner = innerRow;
      }

      public override ViewRow<TResult> CreateResultRow(ViewRow<TOuter> outer, ViewRow<TInner> inner)
      {
        return _owner.CreateRow(outer, inner);
      }
    }

    /// <summary>
    /// Mirror controller built on the base class with the type arguments swapped, so its "outer"
    /// rows are the real inner rows; the transformation is wrapped in a reversed one so results are
    /// still computed as (outer, inner).
    /// </summary>
    private sealed class ReversedSideController : EquiJoinSetView<TInner, TOuter, TKey, TResult>.OuterSideControllerBase
    {
      private readonly EquiJoinSetView<TOuter, TInner, TKey, TResult> _owner;

      public ReversedSideController(EquiJoinSetView<TOuter, TInner, TKey, TResult> owner)
        : base(owner, new ReversedBinaryTransformation<TInner, TOuter, TResult>(owner._transformation))
      {
        _owner = owner;
      }

      /// <summary>
      /// The mirrored "inner" row is a real outer row, so it goes into JoinRow.Outer.
      /// </summary>
      public override void SetInner(ViewRow<TResult> result, ViewRow<TOuter> innerRow)
      {
        ((JoinRow)result).Outer = innerRow;
      }

      public override ViewRow<TResult> CreateResultRow(ViewRow<TInner> outer, ViewRow<TOuter> inner)
      {
        // Swaps the arguments back so the owner always receives (outer, inner).
        return _owner.CreateRow(inner, outer);
      }
    }

    /// <summary>
    /// Created in Initialize rather than in the constructor, since each controller's Init needs the
    /// other controller.
    /// </summary>
    private OuterSideControllerBase _outerController;
    private EquiJoinSetView<TInner, TOuter, TKey, TResult>.OuterSideControllerBase _innerController;

    /// <summary>
    /// Keyed by a result row's update target (the source row on the update side); holds result rows
    /// that were removed while pinned and are waiting to be re-added. These rows are counted and
    /// enumerated although neither controller holds them.
    /// </summary>
    private Dictionary<ViewRow, List<ViewRow<TResult>>> _pinnedRows = new Dictionary<ViewRow, List<ViewRow<TResult>>>();

    public override ViewType Type
    {
      get { return ViewType.Set; }
    }

    public EquiJoinSetView(JoinViewArgs<TOuter, TInner, TKey> args, BinaryTransformation<TOuter, TInner, TResult> transformation)
      : base(args, transformation)
    {
    }

    protected override void Initialize()
    {
      // Both controllers are created before either is initialized because each Init call takes the
      // other controller, which it uses to add and remove the mirrored half of every pair.
      _outerController = new OuterSideController(this);
      _innerController = new ReversedSideController(this);
      _outerController.Init(Outer, Inner, _innerController);
      _innerController.Init(Inner, Outer, _outerController);
      base.Initialize();
    }

    protected override BinaryView<TOuter, TInner, TResult> Clone(JoinViewArgs<TOuter, TInner, TKey> args)
    {
      // Same kind of view over new arguments, with a cloned copy of this view's transformation.
      return new EquiJoinSetView<TOuter, TInner, TKey, TResult>(args, _transformation.Clone());
    }

    protected override BinaryView<TOuter, TInner, TResult2> Clone<TResult2>(BinaryTransformation<TOuter, TInner, TResult2> transformation)
    {
      return new EquiJoinSetView<TOuter, TInner, TKey, TResult2>(ViewArgs.Clone(), transformation);
    }

    /// <summary>
    /// The outer log is processed before the inner log; pinned rows are refreshed for a side's
    /// edits before that side's controller starts removing and re-joining pairs.
    /// </summary>
    protected override void ProcessLogs(ChangeMap<TOuter> outerChanges, ChangeMap<TInner> innerChanges)
    {
      Trace.WriteLineIf(Tracing, "Start processing logs");
      if (outerChanges != null)
      {
        MaintainPendingRemoves(outerChanges, false);
        _outerController.ProcessLog(outerChanges, true);
      }
      if (innerChanges != null)
      {
        MaintainPendingRemoves(innerChanges, true);
        _innerController.ProcessLog(innerChanges, false);
      }
      Trace.WriteLineIf(Tracing, "Finished processing logs");
    }

    /// <summary>
    /// Tells the transformation about Modify and Replace changes to source rows that have parked
    /// result rows, but only for the side named by UpdateSide.
    /// </summary>
    private void MaintainPendingRemoves<T>(ChangeMap<T> changes, bool isInner)
    {
      // Returns early when nothing is parked, or when this log belongs to the side other than
      // UpdateSide.
      if (_pinnedRows.Count == 0 || isInner != (UpdateSide == UpdateSide.Inner))
        return;

      UpdateSide rowSide = isInner ? UpdateSide.Inner : UpdateSide.Outer;

      foreach (var kv in changes)
      {
        var mode = kv.Value.Type;
        if (mode != RowChangeType.Modify && mode != RowChangeType.Replace)
          continue;

        // Needed for UpdateSide.None: an outer log passes the check above (false equals None ==
        // Inner), but its side then differs from UpdateSide, so nothing is updated.
        if (UpdateSide != rowSide)
          continue;

        List<ViewRow<TResult>> pinned;
        if (!_pinnedRows.TryGetValue(kv.Key, out pinned))
          continue;

        foreach (var row in pinned)
        {
          // The flag passed along is true for a Modify and false for a Replace; isInner tells the
          // transformation which side changed.
          _transformation.UpdateRow(row, -1, mode == RowChangeType.Modify, isInner);
        }
      }
    }

    /// <summary>
    /// Unparks a result row if it is listed under its update target, dropping the target's list
    /// once it is empty; returns whether the row was parked. OnChanged uses the result to turn a
    /// re-add into a Modify or Replace.
    /// </summary>
    internal bool RemovePendingRemove(ViewRow<TResult> row)
    {
      var updateTarget = row.GetUpdateTarget();
      if (updateTarget != null)
      {
        List<ViewRow<TResult>> pinned;
        if (_pinnedRows.TryGetValue(updateTarget, out pinned) && pinned.Remove(row))
        {
          if (pinned.Count == 0)
            _pinnedRows.Remove(updateTarget);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Parks a result row under its update target; rows without an update target are not parked.
    /// </summary>
    private void AddPendingRemove(ViewRow<TResult> row)
    {
      var updateTarget = row.GetUpdateTarget();
      if (updateTarget == null)
        return;

      List<ViewRow<TResult>> pinned;
      if (!_pinnedRows.TryGetValue(updateTarget, out pinned))
        _pinnedRows[updateTarget] = pinned = new List<ViewRow<TResult>>();

      pinned.Add(row);
    }

    /// <summary>
    /// Returns the earliest parked row for a source row, or null if the source row is null or has
    /// nothing parked.
    /// </summary>
    private ViewRow<TResult> GetFirstPinned(ViewRow srcRow)
    {
      List<ViewRow<TResult>> pinned;
      return srcRow != null && _pinnedRows.TryGetValue(srcRow, out pinned) ? pinned.FirstOrDefault() : null;
    }

    /// <summary>
    /// Rewrites row events to account for parking before passing them to the base view.
    /// </summary>
    internal override void OnChanged(RowChange<TResult> change)
    {
      var row = (JoinRow)change.Row;

      switch (change.Type)
      {
        case RowChangeType.Remove:

          // A pinned row that leaves the join is parked with no Remove event, so it stays counted
          // and enumerated until it is re-added or a reset clears it.
          if (row.IsPinned)
          {
            AddPendingRemove(row);
            return;
          }
          break;

        case RowChangeType.Add:
          // A parked row coming back is reported as an update of an existing row: Modify if its
          // old and new items are equal, otherwise Replace carrying the old item.
          if (RemovePendingRemove(row))
          {
            change = Equals(row.OldItem, row.Item) ? new RowChange<TResult>(change.Row, RowChangeType.Modify, -1, null) : new RowChange<TResult>(change.Row, RowChangeType.Replace, -1, row.OldItem);
          }
          break;

        case RowChangeType.Reset:
          // A reset discards all parked rows and no Remove events are raised for them.
          _pinnedRows.Clear();
          break;
      }

      base.OnChanged(change);
    }

    /// <summary>
    /// Reuses a parked row when the source row on the update side has one. The current item is
    /// saved as OldItem so that the Add event raised later can be turned into a Modify or Replace
    /// by OnChanged.
    /// </summary>
    protected override JoinRow CreateRow(ViewRow<TOuter> outer, ViewRow<TInner> inner, TKey key, TResult result)
    {
      if (UpdateSide != UpdateSide.None)
      {
        // The update side's source row is the key used to look up parked rows, matching what
        // AddPendingRemove stored.
        var src = UpdateSide == UpdateSide.Outer ? outer : (ViewRow) inner;
        var pinned = (JoinRow) GetFirstPinned(src);
        if (pinned != null)
        {
          pinned.Outer = outer;
          pinned.Inner = inner;
          pinned.OldItem = pinned.Item;
          pinned.Item = result;
          return pinned;
        }
      }
      return base.CreateRow(outer, inner, key, result);
    }

    /// <summary>
    /// Adds a new item through the update side only, using a placeholder row on the other side.
    /// Maintenance is deferred until the block ends.
    /// </summary>
    protected override void AddNewCore(C1.LiveLinq.LiveViews.ViewImpl.ItemAddingOutput output)
    {
      using (DeferMaintenance())
      {
        ViewRow<TOuter> outerRow;
        ViewRow<TInner> innerRow;

        if (UpdateSide == UpdateSide.Outer)
        {
          outerRow = Outer.AddNewTakePrimary(output);
          innerRow = Inner.FakeRow();
        }
        else
        {
          outerRow = Outer.FakeRow();
          innerRow = Inner.AddNewTakePrimary(output);
        }

        // The new join row is marked as a pending primary row and parked, so it appears in the
        // count and enumeration although no controller holds it as a pair.
        var newRow = CreateRow(outerRow, innerRow);
        newRow.MarkAsPendingPrimaryRow();
        AddPendingRemove(newRow);
        // Calls the base OnChanged directly so the override does not treat this Add as the return
        // of a parked row.
        base.OnChanged(new RowChange<TResult>(newRow, RowChangeType.Add, -1, null));
      }
    }

    /// <summary>
    /// Rebuilds both controllers from _rebuildSource. Clear first recreates an empty entry for
    /// every current row on each side, then each existing join row is registered as a pair in both
    /// controllers.
    /// </summary>
    protected override void RebuildCore()
    {
      Trace.WriteLineIf(Tracing, "Start");
      Trace.IncrementIndent();
      _pinnedRows.Clear();
      _outerController.Clear();
      _innerController.Clear();
      foreach (JoinRow row in _rebuildSource)
      {
        Trace.WriteLineIf(Tracing, "{0} + {1} = {2}", row.Outer, row.Inner, row.Item);
        _outerController.AddPair(row.Outer, row.Inner, row);
        _innerController.AddPair(row.Inner, row.Outer, row);
      }
      Trace.DecrementIndent();
      Trace.WriteLineIf(Tracing, "End");
    }

    /// <summary>
    /// Yields each pair once by walking only the mirror controller, since both controllers hold
    /// every pair, then yields the parked rows.
    /// </summary>
    protected override IEnumerator<ViewRow<TResult>> GetEnumeratorCore()
    {
      foreach (var row in _innerController)
      {
        yield return row;
      }

      foreach (var p in _pinnedRows)
      {
        foreach (var pinned in p.Value)
        {
          yield return pinned;
        }
      }
    }

    protected override int GetCount()
    {
      // Both controllers count each pair once, so reading one count and adding the parked rows
      // gives the total; for example 4 pairs and 1 parked row give 5.
      return _outerController.Count + _pinnedRows.Values.Sum(l => l.Count);
    }

    /// <summary>
    /// Pairing state for one side: _rows maps each of this side's rows to its key and its matches,
    /// and _rowIndex maps each key to this side's rows with that key. Every AddPair or RemovePair
    /// here is mirrored on _innerController with the arguments swapped, which keeps the two sides
    /// consistent.
    /// </summary>
    private abstract class OuterSideControllerBase : IEnumerable<ViewRow<TResult>>
    {
      /// <summary>
      /// Per-row state: the row's current key and its matched rows, each mapped to its result row.
      /// Rows stays null until the first match is added.
      /// </summary>
      public class Entry
      {
        public Dictionary<ViewRow<TInner>, ViewRow<TResult>> Rows;
        public TKey Key;

        public void InitRows()
        {
          Rows = new Dictionary<ViewRow<TInner>, ViewRow<TResult>>();
        }

        internal void EnsureRowsInitialized()
        {
          if (Rows == null)
            InitRows();
        }

        public bool KeyIs(TKey key)
        {
          return EqualityComparer<TKey>.Default.Equals(key, Key);
        }

        public Entry(TKey key)
        {
          Rows = null;
          Key = key;
        }
      }

      private JoinSide<TOuter, TKey> _outer;
      private JoinSide<TInner, TKey> _inner;
      private EquiJoinSetView<TInner, TOuter, TKey, TResult>.OuterSideControllerBase _innerController;

      /// <summary>
      /// Holds an entry for every row of this side, including rows with no matches, because
      /// GetEntry fails for a row that is missing.
      /// </summary>
      private readonly Dictionary<ViewRow<TOuter>, Entry> _rows = new Dictionary<ViewRow<TOuter>, Entry>();
      /// <summary>
      /// Key index read by the other controller in AddItems to find matches; it supports null keys,
      /// but AddItems never looks up a null key, so rows with a null key never join.
      /// </summary>
      private readonly DictionaryWithNullKeySupport<TKey, LinkedList<ViewRow<TOuter>>> _rowIndex = new DictionaryWithNullKeySupport<TKey, LinkedList<ViewRow<TOuter>>>();
      private readonly ViewImpl<TResult> _owner;
      private readonly IBinaryTransformation<TOuter, TInner, TResult> _transformation;

      public abstract void SetInner(ViewRow<TResult> result, ViewRow<TInner> innerRow);

      public abstract ViewRow<TResult> CreateResultRow(ViewRow<TOuter> outer, ViewRow<TInner> inner);

      /// <summary>
      /// Number of pairs held by this controller; it is not the number of rows.
      /// </summary>
      public int Count { get; private set; }

      /// <summary>
      /// When the key lists only one row, that row is taken to be the given one and the whole key
      /// is dropped; otherwise only the row is removed from the list.
      /// </summary>
      private void RemoveFromIndex(TKey key, ViewRow<TOuter> row)
      {
        var list = _rowIndex[key];
        if (list.Count == 1)
          _rowIndex.Remove(key);
        else
          list.Remove(row);
      }

      private void AddToIndex(TKey key, ViewRow<TOuter> row)
      {
        LinkedList<ViewRow<TOuter>> list;
        if (!_rowIndex.TryGetValue(key, out list))
          _rowIndex[key] = list = new LinkedList<ViewRow<TOuter>>();

        list.AddLast(row);
      }

      protected OuterSideControllerBase(ViewImpl<TResult> owner, IBinaryTransformation<TOuter, TInner, TResult> transformation)
      {
        _transformation = transformation;
        _owner = owner;
      }

      /// <summary>
      /// Must run before any processing, because the side views and the mirror controller are only
      /// set here.
      /// </summary>
      public void Init(JoinSide<TOuter, TKey> outer, JoinSide<TInner, TKey> inner, EquiJoinSetView<TInner, TOuter, TKey, TResult>.OuterSideControllerBase innerController)
      {
        _outer = outer;
        _inner = inner;
        _innerController = innerController;
      }

      /// <summary>
      /// Skips entries whose Rows is still null, meaning the row has never had a match.
      /// </summary>
      public IEnumerator<ViewRow<TResult>> GetEnumerator()
      {
        foreach (Entry entry in _rows.Values)
        {
          if (entry.Rows == null)
            continue;

          foreach (ViewRow<TResult> result in entry.Rows.Values)
          {
            yield return result;
          }
        }
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return GetEnumerator();
      }

      private Entry GetEntry(ViewRow<TOuter> outRow)
      {
        Entry entry;
        if (!_rows.TryGetValue(outRow, out entry))
          throw new InvalidOperationException(StringExtensions.InvariantFormat(EMCommon.ObservableSource_ItemWasNotAdded, outRow));
        return entry;
      }

      /// <summary>
      /// Removes one pair from this side only; the caller removes the mirrored half. A missing row
      /// or pair is reported through Ensure.Fail.
      /// </summary>
      public void RemovePair(ViewRow<TOuter> outRow, ViewRow<TInner> inRow)
      {
        Entry entry;
        if (!_rows.TryGetValue(outRow, out entry))
          Ensure.Fail();
        if (!entry.Rows.Remove(inRow))
          Ensure.Fail();
        Count--;
      }

      /// <summary>
      /// Creates an entry for the row, keyed with its current key, if there is none yet. A
      /// duplicate pair makes Dictionary.Add throw.
      /// </summary>
      public void AddPair(ViewRow<TOuter> outRow, ViewRow<TInner> inRow, ViewRow<TResult> result)
      {
        Entry entry;
        if (!_rows.TryGetValue(outRow, out entry))
        {
          entry = new Entry(_outer.SelectKey(outRow));
          _rows.Add(outRow, entry);
          AddToIndex(entry.Key, outRow);
        }
        entry.EnsureRowsInitialized();
        entry.Rows.Add(inRow, result);
        Count++;
      }

      /// <summary>
      /// Resets to one match-free entry per current row of this side, with the index rebuilt and
      /// the pair count at zero.
      /// </summary>
      public void Clear()
      {
        _rows.Clear();
        _rowIndex.Clear();

        foreach (ViewRow<TOuter> outRow in _outer)
        {
          TKey key = _outer.SelectKey(outRow);
          _rows.Add(outRow, new Entry(key));
          AddToIndex(key, outRow);
        }

        Count = 0;
      }

      /// <summary>
      /// Handles a Modify or Replace of a row on this side. When the key is unchanged the pairs
      /// stand as they are; otherwise all pairs are dropped and their result rows are queued so
      /// AddItems can reuse them for the new matches.
      /// </summary>
      private void ProcessEdit(ViewRow<TOuter> outRow, ChangeMap<TOuter>.Entry change, List<Addition> additions)
      {
        Entry entry = GetEntry(outRow);

        if (entry.Rows != null)
        {
          foreach (var row in entry.Rows.Values)
          {
            // Existing result rows are refreshed whether or not the key changed; the flag is true
            // unless the change is a Replace.
            _transformation.UpdateRowAfterOuterEdit(row, -1, change.Type != RowChangeType.Replace);
          }
        }

        TKey key = _outer.SelectKey(outRow);

        // Same key, same matches: the change is marked Skip and nothing is queued for rejoining.
        if (entry.KeyIs(key))
        {
          change.Type = RowChangeType.Skip;
          return;
        }

        // Moves the row in the index from its old key to the new one before any rejoin, so the new
        // key is what the other side will find.
        RemoveFromIndex(entry.Key, outRow);
        entry.Key = key;
        AddToIndex(entry.Key, outRow);

        Queue<ViewRow<TResult>> removedResultRows = null;

        if (entry.Rows != null)
        {
          removedResultRows = new Queue<ViewRow<TResult>>();

          foreach (var kv in entry.Rows)
          {
            var inRow = kv.Key;
            var row = kv.Value;
            Trace.WriteLineIf(Tracing, "Old match: {0}", outRow);
            removedResultRows.Enqueue(row);
            _innerController.RemovePair(inRow, outRow);
          }
          // Subtracts the pair count before clearing, since Clear would make it zero.
          Count -= entry.Rows.Count;
          entry.Rows.Clear();
        }

        // Edits carry their existing entry and their queue of old result rows; AddItems fills the
        // entry again from the new key's matches.
        additions.Add(new Addition
        {
          Outer = outRow,
          IsEdit = true,
          Entry = entry,
          Key = key,
          RemovedResultRows = removedResultRows
        });
      }

      /// <summary>
      /// Drops every pair of a removed row and then its entry and index slot, and raises Remove for
      /// each of its result rows afterwards. Those rows are still readable because entry.Rows is
      /// never cleared here.
      /// </summary>
      private void ProcessRemove(ViewRow<TOuter> outRow, EditInfo editBeforeChange)
      {
        Trace.WriteLineIf(Tracing, "Item = {0}", outRow);
        Entry entry = GetEntry(outRow);
        if (entry.Rows == null || entry.Rows.Count == 0)
        {
          Trace.WriteLineIf(Tracing, "No matches found");
        }
        else
        {
          foreach (KeyValuePair<ViewRow<TInner>, ViewRow<TResult>> kv in entry.Rows)
          {
            ViewRow<TInner> inRow = kv.Key;
            ViewRow<TResult> row = kv.Value;
            Trace.WriteLineIf(Tracing, "Matching another item: {0}", inRow);

            // Result rows are refreshed from the pre-removal edit only when the side's view keeps
            // deleted state and such an edit was recorded.
            if (_outer.View.IsDeletedStateAvailable && editBeforeChange != null)
            {
              _transformation.UpdateRowAfterOuterEdit(row, -1, editBeforeChange.IsModification);
            }
            _innerController.RemovePair(inRow, outRow);
          }
          Count -= entry.Rows.Count;
          Trace.WriteLineIf(Tracing, "New count: {0}", Count);
        }
        _rows.Remove(outRow);
        RemoveFromIndex(entry.Key, outRow);

        if (entry.Rows != null && entry.Rows.Count >= 0)
        {
          foreach (ViewRow<TResult> row in entry.Rows.Values)
          {
            _owner.OnChanged(row, RowChangeType.Remove);
          }
        }
      }

      /// <summary>
      /// First pass over a change log: applies edits and removals at once and collects the rows
      /// that need new matches, so all removals finish before any joining starts.
      /// </summary>
      private List<Addition> RemoveItems(ChangeMap<TOuter> changes, bool isFirstProcessing)
      {
        var additions = new List<Addition>(changes.Count);

        var logEnum = changes.AsEnumerable();

        // On the first processing the log is copied to a list and the loop walks that copy rather
        // than the map itself.
        if (isFirstProcessing)
          logEnum = changes.ToList();

        foreach (var kv in logEnum)
        {
          var outRow = kv.Key;
          var e = kv.Value;

          switch (e.Type)
          {
            case RowChangeType.Modify:
            case RowChangeType.Replace:
              ProcessEdit(outRow, e, additions);
              break;

            case RowChangeType.Remove:
              ProcessRemove(outRow, e.EditBeforeRemoving);
              break;

            case RowChangeType.Add:
              // A new row only needs its key here; its entry and index slot are created in
              // AddItems.
              additions.Add(new Addition
              {
                Outer = outRow,
                IsEdit = false,
                Key = _outer.SelectKey(outRow),
              });
              break;

            default:
              throw new ArgumentOutOfRangeException();

            // Reset entries are ignored here; any other unknown change type throws.
            case RowChangeType.Reset:
              break;
          }
        }

        return additions;
      }

      /// <summary>
      /// Second pass: for each added or re-keyed row, pairs it with every row on the other side
      /// that has the same key. For example, key 5 with two matching rows and three queued old
      /// result rows reuses two of them (each raising a Replace) and raises a Remove for the third.
      /// </summary>
      private void AddItems(IEnumerable<Addition> additions)
      {
        foreach (Addition addition in additions)
        {
          ViewRow<TOuter> row = addition.Outer;
          TKey key = addition.Key;
          Trace.WriteLineIf(Tracing, "Row = {0}, Key = {1}", row, key);

          Entry entry = null;
          if (addition.IsEdit)
          {
            entry = _rows[row];
          }
          else
          {
            entry = new Entry(key);
            _rows.Add(row, entry);
            AddToIndex(key, row);
          }

          // find all items from the inner sequence that match
          IEnumerable<ViewRow<TInner>> inners = Enumerable.Empty<ViewRow<TInner>>();
          LinkedList<ViewRow<TInner>> innerMatches;
          // A null key never matches, even when the other side also has rows with a null key.
          if (key != null && _innerController._rowIndex.TryGetValue(key, out innerMatches))
          {
            inners = innerMatches;
          }

          using (var innerEnumerator = inners.GetEnumerator())
          {
            if (!innerEnumerator.MoveNext())
            {
              Trace.WriteLineIf(Tracing, "No matches");
            }
            else
            {
              // Rows is created only once at least one match exists, so rows without matches keep
              // Rows null.
              entry.EnsureRowsInitialized();

              Trace.WriteLineIf(Tracing, "Matches:");
              Trace.IncrementIndent();

              // prepare all pairs
              do
              {
                ViewRow<TInner> inRow = innerEnumerator.Current;
                Trace.WriteLineIf(Tracing, "Inner item: {0}", inRow);

                ViewRow<TResult> resultRow;

                bool replaceResultRow = false;
                TResult oldValue = default(TResult);

                // Reusing a queued result row keeps that row object, and the change is reported as
                // a Replace carrying the old value.
                if (addition.RemovedResultRows != null && addition.RemovedResultRows.Count > 0)
                {
                  // if there is any deleted result row available, use it, instead of creating new one
                  replaceResultRow = true;
                  resultRow = addition.RemovedResultRows.Dequeue();
                  oldValue = resultRow.Item;
                  SetInner(resultRow, inRow);
                  resultRow.Item = _transformation.Transform(row.Item, inRow.Item);
                }
                else
                {
                  // if no pre-allocated result row is available, create new one
                  resultRow = CreateResultRow(row, inRow);
                }

                // Both halves of the pair are registered before the event, so handlers see the
                // pair in both controllers and the count already raised.
                _innerController.AddPair(inRow, row, resultRow);
                entry.Rows.Add(inRow, resultRow);
                Count++;

                if (replaceResultRow)
                {
                  _owner.OnReplaced(resultRow, oldValue);
                }
                else
                {
                  _owner.OnChanged(resultRow, RowChangeType.Add);
                }
              }
              while (innerEnumerator.MoveNext());

              Trace.DecrementIndent();
              Trace.WriteLineIf(Tracing, "--------");
            }
          }

          // fire REMOVE events for the result rows that were not reused
          if (addition.RemovedResultRows != null)
          {
            // Any queued rows left over had no new partner and are reported as removed.
            while (addition.RemovedResultRows.Count > 0)
            {
              _owner.OnChanged(addition.RemovedResultRows.Dequeue(), RowChangeType.Remove);
            }
          }
        }
      }

      /// <summary>
      /// Removals and edits are fully applied before any additions are joined.
      /// </summary>
      public void ProcessLog(ChangeMap<TOuter> outerChanges, bool isFirstProcessing)
      {
        var additions = RemoveItems(outerChanges, isFirstProcessing);
        if (additions.Count > 0)
          AddItems(additions);
      }

      /// <summary>
      /// Consistency check: each current row's stored key equals its live key, a null key has no
      /// matches, the matches are exactly the other side's rows with that key, and each stored
      /// result equals a newly computed one.
      /// </summary>
      public void Validate()
      {
        EqualityComparer<TKey> comp = EqualityComparer<TKey>.Default;
        foreach (ViewRow<TOuter> outRow in _outer)
        {
          Entry entry = _rows[outRow];
          if (!comp.Equals(_outer.SelectKey(outRow), entry.Key))
            Ensure.Fail("Invalid key in entry");
          Dictionary<ViewRow<TInner>, ViewRow<TResult>> matches = entry.Rows ?? new Dictionary<ViewRow<TInner>, ViewRow<TResult>>();
          if (entry.Key == null)
          {
            Ensure.That(matches.Count == 0);
            continue;
          }

          // Compares the stored matches against a scan of the whole other side, so this check
          // costs time proportional to rows multiplied by the other side's size.
          Ensure.That(Sequence.SetEquals(_inner.View.AsRowSequence().Where(r => comp.Equals(_inner.SelectKey((ViewRow<TInner>)r), entry.Key)), matches.Keys));
          foreach (KeyValuePair<ViewRow<TInner>, ViewRow<TResult>> match in matches)
          {
            ViewRow<TInner> inRow = match.Key;
            ViewRow<TResult> supp = match.Value;
            if (!comp.Equals(entry.Key, _inner.SelectKey(inRow)))
              Ensure.Fail("Invalid inner item in entry");
            if (!Equals(CreateResultRow(outRow, inRow).Item, supp.Item))
              Ensure.Fail("Invalid result in entry");
          }
        }
      }

      /// <summary>
      /// Work item passed from RemoveItems to AddItems. Entry is set only for edits;
      /// RemovedResultRows is null for additions and for edited rows that had no matches.
      /// </summary>
      private struct Addition
      {
        internal ViewRow<TOuter> Outer;
        internal bool IsEdit;
        internal Entry Entry;
        internal TKey Key;
        internal Queue<ViewRow<TResult>> RemovedResultRows;
      }
    }
  }
}
