/*
 * Maintains a live group join: each outer row is paired with a group of the inner rows that share
 * its key, and the pair is passed through the result transformation. State lives in two maps:
 * _innerKeys holds the last processed key of every inner row, and _rowIndex lists result rows by
 * outer key, so change handlers can find the affected rows without rescanning. Initialize fills
 * the inner keys and builds a deferred GroupJoin query, which RebuildCore re-runs to recreate
 * every row and both maps. Inner additions, edits and removals update the groups of matching rows
 * and recompute their results. An outer edit moves its row to a new group when its key changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using C1.LiveLinq.DataStructures;
using C1.LiveLinq.Diagnostics;
using C1.LiveLinq.LiveViews.Grouping;
using C1.LiveLinq.LiveViews.Join.Optimization;
using C1.LiveLinq.LiveViews.Relation;
using C1.LiveLinq.LiveViews.Transformation;
using C1.LiveLinq.Optimization.LogicalOperators;
using SmartAssembly.Attributes;
using System.Linq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace C1.LiveLinq.LiveViews.Join {
  internal abstract partial class GroupJoinView<TOuter, TInner, TKey, TResult> : JoinBaseView<TOuter, TInner, TKey, TResult>, IGroupingView<TInner, TKey, TInner> {
    /// <summary>
    /// Read once when the type is initialized; every trace line in the class depends on it.
    /// </summary>
    protected static readonly bool Tracing = Trace.IsEnabledFor(typeof(GroupJoinView<,,,>));
    /// <summary>
    /// Result rows listed by outer key. Null keys are accepted here, so rows whose outer key is
    /// null are still indexed, even though ForEachRowWithKey never visits them for inner changes.
    /// </summary>
    private readonly IDictionary<TKey, List<Row>> _rowIndex = new DictionaryWithNullKeySupport<TKey, List<Row>>();
    /// <summary>
    /// Maps each inner row to the key it had when last processed. Edits compare against this key to
    /// detect a key change, and FindInners scans the map to collect a group.
    /// </summary>
    protected Dictionary<ViewRow<TInner>, TKey> _innerKeys;
    internal readonly GroupJoinTransformation _transformation;

    /// <summary>
    /// Looks up the private CreateGroup overload that takes raw inner items rather than rows, so
    /// that it can be invoked through reflection.
    /// </summary>
    private static readonly MethodInfo _createGroupMethod = typeof(GroupJoinView<TOuter, TInner, TKey, TResult>).GetMethod(
      "CreateGroup", BindingFlags.Instance | BindingFlags.NonPublic, null,
      new[] { typeof(TKey), typeof(IEnumerable<TInner>) },
      null);
    /// <summary>
    /// Cached result info, created on the first read of ResultInfo.
    /// </summary>
    private GroupJoinResultInfo _argRefPreservation;

    /// <summary>
    /// Inner-side updates are rejected outright. The transformation is given this view as its
    /// owner. It is flagged as keeping a reference to the outer argument when the inner key
    /// selector preserves its argument and the result function reads parameter 1.
    /// </summary>
    protected GroupJoinView(JoinViewArgs<TOuter, TInner, TKey> args, GroupJoinTransformation transformation) : base(args) {
      if (UpdateSide == UpdateSide.Inner) {
        throw new InvalidOperationException(EMLiveViews.GroupJoin_UpdateInnerSide);
      }

      _transformation = transformation;
      _transformation.Owner = this;

      if (Inner.DoesKeySelectorPreserveRefToArg()) {
        if (_transformation.Function.Expression.DependsOnParameter(1)) {
          _transformation.PreservesRefToOuterArg = true;
        }
      }
    }

    public ViewRowPropertyDescriptor SourceKeyProperty {
      get;
      set;
    }

    /// <summary>
    /// Builds the group for a key from the current inner key map. ProcessOuterEdited uses it when
    /// an outer row moves to a new key.
    /// </summary>
    [DoNotObfuscate]
    protected SimpleGroup<TInner, TKey, TInner> CreateGroup(TKey key) {
      return CreateGroup(key, FindInners(key));
    }

    /// <summary>
    /// Wraps each raw inner item in a row bound to Inner.View, then builds the group from those
    /// rows.
    /// </summary>
    [DoNotObfuscate]
    private SimpleGroup<TInner, TKey, TInner> CreateGroup(TKey key, IEnumerable<TInner> inners) {
      // For reflection optimization
      return CreateGroup(key, inners.Select(x => (ViewRow<TInner>)new BaseDataRow<TInner>(x, Inner.View)));
    }

    /// <summary>
    /// Creates the group and fills it with the given rows, passing false to both setup calls. The
    /// change handlers, by contrast, pass true when adding to an existing group.
    /// </summary>
    protected SimpleGroup<TInner, TKey, TInner> CreateGroup(TKey key, IEnumerable<ViewRow<TInner>> inners) {
      var group = new SimpleGroup<TInner, TKey, TInner>(this, key);
      group.EnsureInitialized(false);
      foreach (var row in inners) {
        group.AddInternal(row, false);
      }
      return group;
    }

    protected Row CreateRow(ViewRow<TOuter> outItem) {
      return CreateRow(outItem, Outer.SelectKey(outItem));
    }

    /// <summary>
    /// A null key skips the inner scan and yields an empty group, in line with ForEachRowWithKey,
    /// which ignores null keys.
    /// </summary>
    protected Row CreateRow(ViewRow<TOuter> outItem, TKey key) {
      var inners = (key != null) ? FindInners(key) : Enumerable.Empty<ViewRow<TInner>>();
      return CreateRow(outItem, key, inners);
    }

    /// <summary>
    /// The transformation receives the group's wrapper, not the group itself, as its second
    /// argument. Row exposes the same wrapper as ArgItem2.
    /// </summary>
    protected Row CreateRow(ViewRow<TOuter> outItem, TKey key, IEnumerable<ViewRow<TInner>> inners) {
      var group = CreateGroup(key, inners);
      var item = _transformation.Transform(outItem.Item, group.Wrapper);
      var row = new Row(outItem, group, item, this);
      return row;
    }

    /// <summary>
    /// Visits every result row with the given key. With ordinals on a list view, all rows are
    /// scanned in order and the running index is passed. For example, rows A(k1), B(k2), C(k1) with
    /// key k1 call the body with (A,0) and (C,2). Otherwise only the index lookup is used, and the
    /// ordinal is -1.
    /// </summary>
    protected void ForEachRowWithKey(TKey key, Action<Row, int> loopBody) {
      if (key == null) {
        return;
      }

      if (_provideItemOrdinals && Type == ViewType.List) {
        var ordinal = 0;
        foreach (var row in Rows) {
          if (row.KeyIs(key)) {
            loopBody(row, ordinal);
          }
          ++ordinal;
        }
      } else {
        foreach (var row in RowsWithKey(key)) {
          loopBody(row, -1);
        }
      }
    }

    /// <summary>
    /// Adds the row under its current key, creating the list on first use. This must run after the
    /// row's group is set, because Key is read from the group.
    /// </summary>
    protected void AddRowToMap(Row row) {
      List<Row> rows;
      var key = row.Key;
      if (!_rowIndex.TryGetValue(key, out rows)) {
        _rowIndex[key] = rows = new List<Row>();
      }
      rows.Add(row);
    }

    /// <summary>
    /// Drops the key once its list is empty, so the index never holds empty lists. Returns false if
    /// the key or the row is absent.
    /// </summary>
    protected bool RemoveRowFromMap(Row row) {
      List<Row> rows;
      if (!_rowIndex.TryGetValue(row.Key, out rows)) {
        return false;
      }

      var removed = rows.Remove(row);
      if (!removed) {
        return false;
      }

      if (rows.Count == 0) {
        Trace.WriteLineIf(Tracing, "Removing key from index: {0}", row.Key);
        _rowIndex.Remove(row.Key);
      }
      return true;
    }

    /// <summary>
    /// Returns the index's own list, or a shared empty array when the key is absent. Changing the
    /// returned list would change the index.
    /// </summary>
    protected IList<Row> RowsWithKey(TKey key) {
      List<Row> rows;
      if (_rowIndex.TryGetValue(key, out rows)) {
        return rows;
      }

      return EmptyArray<Row>.Instance;
    }

    protected abstract ICollection<Row> Rows {
      get;
    }

    /// <summary>
    /// Turns the dictionary's duplicate-key exception into an error stating that duplicate rows are
    /// not supported.
    /// </summary>
    protected void AddInnerKey(ViewRow<TInner> inRow, TKey key) {
      try {
        _innerKeys.Add(inRow, key);
      } catch (ArgumentException) {
        throw new InvalidOperationException(EMLiveViews.LiveViews_DuplicatesNotSupported.InvariantFormat(inRow));
      }
    }

    protected abstract void AddRowDuringRebuild(Row entry);

    protected abstract void ClearRowDuringRebuild();

    /// <summary>
    /// Seeds the inner key map from the whole inner view, then builds the join query.
    /// Enumerable.GroupJoin is deferred, so the query is evaluated afresh each time RebuildCore
    /// enumerates it. When the inner key selector is a property path, that inner property is
    /// recorded as SourceKeyProperty. The base call comes last, once these fields are ready.
    /// </summary>
    protected override void Initialize() {
      _innerKeys = new Dictionary<ViewRow<TInner>, TKey>();
      foreach (var inItem in Inner.View) {
        _innerKeys.Add(inItem, Inner.SelectKey(inItem));
      }

      _rebuildQuery = Enumerable.GroupJoin<ViewRow<TOuter>, ViewRow<TInner>, TKey, RebuildEntry>(
        Outer.View,
        Inner.View,
        Outer.RowKeySelector.AsDelegate(),
        Inner.RowKeySelector.AsDelegate(),
        (o, i) => new RebuildEntry { Outer = o, Inners = i });

      var path = PropertyPath.From((LambdaExpression)Inner.KeySelector.Expression);
      if (path != null) {
        SourceKeyProperty = Inner.View.Properties[path.Name];
      }

      base.Initialize();
    }

    ViewArgument<TInner> IGroupingView<TInner, TKey, TInner>.Source {
      get {
        return Inner;
      }
    }

    public override OperatorType OpType {
      get {
        return OperatorType.GroupJoin;
      }
    }

    protected override int GetCount() {
      return Rows.Count;
    }

    TKey IGroupingView<TInner, TKey, TInner>.SelectKey(TInner item) {
      return Inner.SelectKey(item);
    }

    /// <summary>
    /// Group elements are the inner items themselves, with no transformation applied.
    /// </summary>
    UnaryTransformation<TInner, TInner> IGroupingView<TInner, TKey, TInner>.ElementTransformation {
      get {
        return IdentityUnaryTransformation<TInner>.Instance;
      }
    }

    void IGroupingView<TInner, TKey, TInner>.ResetSourceLogs() {
      ResetSourceLogs();
    }

    public ViewRowPropertyDescriptorCollection ElementRowProperties {
      get { return Inner.View.Properties; }
    }

    public PropertyDescriptorCollection ElementProperties {
      get { return Inner.View.ItemProperties; }
    }

    ListenerTracker IGroupingView<TInner, TKey, TInner>.Listeners {
      get { return Listeners; }
    }

    #region Transformation and ResultInfo

    public override Transformation<TResult> Transformation {
      get {
        return _transformation;
      }
    }

    public override IViewResultInfo ResultInfo {
      get {
        if (_argRefPreservation == null) {
          // The outer key selector is tested against the outer view's result info.
          _argRefPreservation = new GroupJoinResultInfo(Outer.KeySelector, Outer.View.ResultInfo, _transformation);
        }
        return _argRefPreservation;
      }
    }

    /// <summary>
    /// Reports whether results keep references to their arguments. If the outer key selector
    /// preserves its argument, the property query and the overall query answer true, and so does
    /// ordinal 1. Otherwise each question goes to the transformation, and bindings and item
    /// properties always do.
    /// </summary>
    private class GroupJoinResultInfo : IViewResultInfo, IArgRefPreservation {
      private GroupJoinTransformation _transformation;
      private readonly bool _keyPreservesArgRef;

      public GroupJoinResultInfo(Function<TOuter, TKey> outerKeySelector, IViewResultInfo innerInfo, GroupJoinTransformation transformation) {
        _transformation = transformation;
        _keyPreservesArgRef = outerKeySelector.DoesFuncPreserveRefToArg(innerInfo);
      }

      public bool DoesResultPreserveArgRef(PropertyPath property) {
        return _keyPreservesArgRef || _transformation.DoesResultPreserveArgRef(property);
      }

      public bool DoesResultPreserveArgRef(int argOrdinal) {
        if (argOrdinal == 1 && _keyPreservesArgRef) {
          return true;
        }
        return _transformation.DoesResultPreserveArgRef(argOrdinal);
      }

      public bool IsResultPreservesArgRef {
        get {
          if (_keyPreservesArgRef) {
            return true;
          }
          return _transformation.IsResultPreservesArgRef;
        }
      }

      public ExpressionBinding GetBindingOf(PropertyPath property) {
        return _transformation.GetBindingOf(property);
      }

      public PropertyDescriptorCollection CreateItemPropertiesOf(PropertyPath path) {
        return _transformation.CreateItemPropertiesOf(path);
      }
    }

    #endregion

    /// <summary>
    /// A result row made of the outer source row, its group of matching inners and the transformed
    /// result. Key is read from the group, so changing a row's key means replacing Inners.
    /// </summary>
    protected class Row : UnaryRow<TOuter, TResult> {
      public ViewRow<TOuter> Outer {
        get {
          return Source;
        }
      }

      /// <summary>
      /// The second transformation argument, the group wrapper, given alongside the outer item.
      /// </summary>
      internal override object ArgItem2 {
        get {
          return Inners.Wrapper;
        }
      }

      public SimpleGroup<TInner, TKey, TInner> Inners;

      public TKey Key {
        get {
          return Inners.Key;
        }
      }

      public bool KeyIs(TKey key) {
        return EqualityComparer<TKey>.Default.Equals(Key, key);
      }

      internal Row(ViewRow<TOuter> source, SimpleGroup<TInner, TKey, TInner> inners, TResult result, GroupJoinView<TOuter, TInner, TKey, TResult> owner)
        : base(source, result, owner) {
        Inners = inners;
      }

      public override string ToString() {
        return String.Format("{0} Outer = {1}, Inners = {2} {3}", '{', Outer, Inners, '}');
      }
    }

    #region Change Processing

    /// <summary>
    /// The key is recorded first, so a duplicate row fails before any group changes. The row is
    /// then added to the group of each outer row with the same key, and that row's result is
    /// updated. With a null key it joins no group but is still tracked.
    /// </summary>
    protected void ProcessInnerAdded(ViewRow<TInner> inRow, bool processingLog) {
      Trace.WriteLineIf(Tracing, "Inner added: {0}", inRow);

      var key = Inner.SelectKey(inRow);

      AddInnerKey(inRow, key);

      Trace.IncrementIndent();
      ForEachRowWithKey(key, (row, i) => {
        Trace.WriteLineIf(Tracing, "Added to group {0}", row.Outer);
        row.Inners.AddInternal(inRow, true);
        AfterInnerGroupChange(row, i);
        Trace.WriteLineIf(Tracing, "Inner count: " + row.Inners.Count);
        Trace.WriteLineIf(Tracing, "row result: {0}", row.Item);
      });

      Trace.DecrementIndent();
    }

    /// <summary>
    /// Looks up the key stored when the row was last processed, and fails if the row was never
    /// added. The rows holding that old key are then visited, before the overload below overwrites
    /// the stored key.
    /// </summary>
    protected void ProcessInnerEdited(ViewRow<TInner> inRow, bool processingLog, bool itemReplaced, TInner oldItem) {
      TKey oldKey;
      if (!_innerKeys.TryGetValue(inRow, out oldKey)) {
        throw ExceptionBuilder.ItemIsNotAdded(inRow);
      }

      Trace.WriteLineIf(Tracing, "Old key of {0} is {1}", inRow.Item, oldKey);

      ProcessInnerEdited(inRow, processingLog, itemReplaced, oldItem, oldKey, body => ForEachRowWithKey(oldKey, body));
    }

    /// <summary>
    /// Applies an inner edit, given the old key and a way to visit the rows that hold it. Those
    /// rows are told of the edit, lose the inner row if its key changed, and get their results
    /// updated. If the key changed, the inner row then joins the groups of rows with the new key.
    /// For example, with old key "a" and new key "b", groups for "a" shrink by one and groups for
    /// "b" grow by one.
    /// </summary>
    protected void ProcessInnerEdited(
      ViewRow<TInner> inRow,
      bool processingLog,
      bool itemReplaced,
      TInner oldItem,
      TKey oldKey,
      Action<Action<Row, int>> forEachRowWithOldKey) {

      var newKey = Inner.SelectKey(inRow);
      var keyIsChanged = !EqualityComparer<TKey>.Default.Equals(oldKey, newKey);

      // A null old key means the inner row was in no group, so there is nothing to notify or
      // remove.
      if (oldKey != null) {
        forEachRowWithOldKey(
          (row, i) => {
            row.Inners.OnSourceRowEdited(inRow, itemReplaced, oldItem);

            if (keyIsChanged) {
              row.Inners.RemoveInternal(inRow, oldItem);
            }

            AfterInnerGroupChange(row, i);
          });
      }

      if (!keyIsChanged) {
        Trace.WriteLineIf(Tracing, "Key wasn't changed");
        return;
      }

      Trace.WriteLineIf(Tracing, "Inner key is updated: {0} is the key of {1}", newKey, inRow.Item);

      // Stored so that the next edit of this row compares against the new key.
      _innerKeys[inRow] = newKey;

      ForEachRowWithKey(newKey, (row, i) => {
        row.Inners.AddInternal(inRow, true);
        AfterInnerGroupChange(row, i);
      });
    }

    /// <summary>
    /// Recomputes the result of a row whose group changed. The ordinal is -1 when positions are not
    /// tracked.
    /// </summary>
    protected void AfterInnerGroupChange(Row row, int ordinal) {
      Trace.WriteLineIf(Tracing, "Key = {0}", row.Key);
      _transformation.UpdateRowAfterInnerEdit(row, ordinal, true);
    }

    /// <summary>
    /// The stored key is removed first. An error is raised for an unknown row, or when the group of
    /// a matching row lacks it.
    /// </summary>
    protected void ProcessInnerRemoved(ViewRow<TInner> inRow, TInner oldItem) {
      TKey key;
      if (!_innerKeys.Remove(inRow, out key)) {
        throw ExceptionBuilder.ItemIsNotAdded(inRow);
      }

      ForEachRowWithKey(key, (row, i) => {
        if (!row.Inners.RemoveInternal(inRow, oldItem)) {
          throw ExceptionBuilder.ItemIsNotAdded(inRow);
        }

        AfterInnerGroupChange(row, i);
      });
    }

    /// <summary>
    /// The result is refreshed first. Pinned rows keep their current group. When the outer key has
    /// changed, a new group is built from the current inner keys and the result is recomputed from
    /// it.
    /// </summary>
    protected void ProcessOuterEdited(Row row, int ordinal, bool itemIsReplaced) {
      _transformation.UpdateRowAfterOuterEdit(row, ordinal, !itemIsReplaced);

      if (row.IsPinned) {
        return;
      }

      var newKey = Outer.SelectKey(row.Outer);
      var keyIsNotChanged = row.KeyIs(newKey);

      if (keyIsNotChanged) {
        Trace.WriteLineIf(Tracing, "Key was not changed: " + newKey);
        return;
      }

      Trace.WriteLineIf(Tracing, "key was changed");
      Trace.WriteLineIf(Tracing, "transformation is linked to outer arg = {0}", _transformation.PreservesRefToOuterArg);
      Trace.WriteLineIf(Tracing, "source item is replaced = {0}", itemIsReplaced);

      var group = CreateGroup(newKey);
      var item = _transformation.Transform(row.Outer.Item, group.Wrapper);

      Trace.WriteLineIf(Tracing, "Replacing item: {0} -> {1}", row.Item, item);

      // A replace is raised when the new result is a different item, and always when the
      // transformation keeps a reference to the outer argument.
      var forceReplace = !row.ItemIs(item) || _transformation.PreservesRefToOuterArg;

      // This must run before Inners is reassigned. Key comes from the group, so removing
      // afterwards would search under the new key and leave the row listed under the old one.
      RemoveRowFromMap(row);
      var oldItem = row.Item;
      row.Inners = group;
      row.Item = item;
      AddRowToMap(row);

      if (forceReplace) {
        OnReplaced(row, oldItem, ordinal);
      }
    }
    #endregion

    #region Group Join

    // Result of outer join inner and grouping by outer 
    private IEnumerable<RebuildEntry> _rebuildQuery;

    /// <summary>
    /// One outer row with the inner rows matching its key, as produced by the join query.
    /// </summary>
    struct RebuildEntry {
      public ViewRow<TOuter> Outer;
      public IEnumerable<ViewRow<TInner>> Inners;
    }

    /// <summary>
    /// Discards all rows and both maps, then recreates one row per outer entry from the join query
    /// and indexes each by its key. Groups are built from the query's own inner sets, not from
    /// _innerKeys, so that map can be refilled afterwards. Refilling goes through AddInnerKey, so a
    /// duplicate inner row fails here.
    /// </summary>
    protected override void RebuildCore() {
      ClearRowDuringRebuild();

      Trace.WriteLineIf(Tracing, "Rebuilding...");
      _rowIndex.Clear();
      _innerKeys.Clear();

      foreach (var entry in _rebuildQuery) {
        var key = Outer.SelectKey(entry.Outer);

        var row = CreateRow(entry.Outer, key, entry.Inners);
        AddRowDuringRebuild(row);
        AddRowToMap(row);
      }

      foreach (var inItem in Inner.View) {
        AddInnerKey(inItem, Inner.SelectKey(inItem));
      }

      Trace.WriteLineIf(Tracing, "Group Join Rebuilt.");
    }

    #endregion

    #region ShallowCopy/Transform

    /// <summary>
    /// Updater properties are resolved against the outer view and the configured update side.
    /// </summary>
    public override void InitUpdaterProperties(UpdaterProperty[] properties) {
      _transformation.InitUpdaterProperties(Outer.View, UpdateSide, properties);
    }

    /// <summary>
    /// Keeps only the property paths whose argument index is 0.
    /// </summary>
    protected override IEnumerable<KeyValuePair<int, PropertyPath>> GetUsedPropertyPaths() {
      return base.GetUsedPropertyPaths().Where(p => p.Key == 0);
    }

    #endregion
  }
}
