/*
 * Maintains a live, filtered and optionally sorted copy of an observable source so that data
 * binding can treat it as a collection view with currency, grouping, sorting and add/edit
 * transactions. The item list is created on first access. At that point the source items that pass
 * the filter are copied in, ordered when a comparer exists, and only after that does the view
 * subscribe to the source's Changed event. Later source Add, Modify, Remove and Reset events
 * become inserts, moves, removals or a full rebuild of that list. Every list change goes through
 * OnChanged, which updates the currency manager and then raises Changed, CollectionChanged and a
 * Count property change. Sort descriptions, group descriptions and Culture all feed one composite
 * comparer, and open deferred-refresh scopes stop source processing until the last scope closes
 * and triggers a rebuild.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using C1.LiveLinq.Comparers;
using C1.LiveLinq.DataStructures;
using C1.LiveLinq.Linq;
using C1.LiveLinq.Threading;
using SmartAssembly.Attributes;
using System;

namespace C1.LiveLinq.Utils.DataBinding {
  [DebuggerTypeProxy(typeof(SequenceDebugView))]
  internal class C1CollectionView<T> : ICollectionView, IObservableSource<T>, IEditableCollectionView, IList,
    IList<T>, INotifyPropertyChanged {
    /// <summary>
    /// Backing list, created lazily by _items. Its change callback is OnChanged, so each change
    /// made while DefaultRaiseEvents is on is raised as a view event.
    /// </summary>
    private ListWithEvents<T> __items;
    private IObservableSource<T> _source;
    /// <summary>
    /// Sender passed to Changed, CollectionChanged and PropertyChanged; this view when the
    /// constructor receives null.
    /// </summary>
    private object _eventSource;
    /// <summary>
    /// Read only in OnChanged: while nonzero, Changed and the Count notification still fire but
    /// CollectionChanged is suppressed.
    /// </summary>
    internal int _dontRaiseCollectionChanged = 0;
    private Predicate<object> _filter;
    private SortDescriptionCollection _sortDescriptions;
    private GroupByManager<T> _groupByManager;
    private CurrencyManager<T> _currencyManager;
    private CultureInfo _culture;
    private Func<T> _createNew;
    /// <summary>
    /// Pending add and edit items. IsAddingNew and IsEditingItem test them against null, so a null
    /// value means no transaction is open.
    /// </summary>
    private T _currentAddItem;
    private T _currentEditItem;

    /// <summary>
    /// Does not read source items or subscribe yet; that waits for the first _items access.
    /// Ordinals are enabled because ProcessAdded relies on e.Ordinal giving the item's position in
    /// the source.
    /// </summary>
    public C1CollectionView(IObservableSource<T> source, object eventSource = null) {
      Argument.NotNull(source, "source");

      _source = source;
      _eventSource = eventSource ?? this;

      if (_source.SupportsItemOrdinals) {
        _source.EnableItemOrdinals();
      }
    }

    internal ListWithEvents<T> _items {
      get {
        // The order matters: the list is created, filled silently and only then subscribed, so the
        // initial contents raise no events.
        if (__items == null) {
          __items = new ListWithEvents<T>(OnChanged);
          AddSourceItemsSilently();
          _source.Changed += OnSourceChanged;
        }
        return __items;
      }
    }

    protected virtual bool ShouldProcessSourceChanges {
      get { return !IsRefreshDeferred; }
    }

    internal virtual void OnSourceChanged(object sender, SourceChangeEventArgs<T> e) {
      // While refresh is deferred, source changes are dropped entirely; closing the last scope
      // calls Refresh, which rebuilds from the source, so nothing is lost.
      if (!ShouldProcessSourceChanges) {
        return;
      }

      switch (e.ChangeType) {
        case SourceChangeType.Add:
          // AddNewCore already placed the pending add item in the view. CommitNew adds it to the
          // source before clearing CurrentAddItem, so the resulting Add event lands here and is
          // skipped to avoid a duplicate.
          if (IsAddingNew && ReferenceEquals(CurrentAddItem, e.Item)) {
            // already added
            return;
          }
          ProcessAdded(e.Item, e.Ordinal);
          break;
        case SourceChangeType.Modify:
          ProcessModified(e.Item, e);
          break;
        case SourceChangeType.Remove:
          ProcessRemoved(e.Item);
          break;
        case SourceChangeType.Reset:
          Rebuild();
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    protected virtual void ProcessAdded(T item, int ordinal) {
      if (!PassesFilter(item)) {
        return;
      }

      // With a comparer, the source ordinal is ignored and the position comes from a binary search
      // over the sorted list.
      if (ItemComparer != null) {
        ordinal = GetOrdinalForNewItem(item);
      }

      if (ordinal < 0 || ordinal >= Count) {
        // we are adding an item to the end of the source collection,
        // which might mean that we will place the item
        // at the beginning of this non-complete view!!!
        ordinal = Count;
      }
      else if (ItemComparer == null) {
        // ordinal points to position in source ignoring filter
        // but we are supposed to insert the item's ordinal in view
        // so use the knowledge about ordinal in source to change it accordingly
        ordinal -= _source.Take(ordinal).Count(x => !PassesFilter(x));
      }

      _items.Insert(ordinal, item);
    }

    /// <summary>
    /// Index is taken first because the pending edit/add branch reports it as is. Those items only
    /// get a Modify event and are neither refiltered nor moved while the transaction is open.
    /// sourceChange is null when called from CommitEdit.
    /// </summary>
    void ProcessModified(T item, SourceChangeEventArgs<T> sourceChange) {
      var index = IndexOf(item);

      if (Equals(item, CurrentEditItem) || Equals(item, CurrentAddItem)) {
        OnChanged(CreateModificationEventArgs(item, index, sourceChange));
        return;
      }

      if (index == -1) {
        // An item outside the view that now passes the filter is added with ordinal -1, which
        // appends it or lets the comparer place it.
        if (PassesFilter(item)) {
          ProcessAdded(item, -1);
        }
        return;
      }

      if (!PassesFilter(item)) {
        ProcessRemoved(item);
        return;
      }

      // When the sort moves the item, the list's own events have reported the change, so no
      // separate Modify is raised.
      if (ItemComparer != null && MoveItemDueToSort(index)) {
        return;
      }

      OnChanged(CreateModificationEventArgs(item, index, sourceChange));
    }

    private void ProcessRemoved(T item) {
      // Items absent from the view, for example filtered out, are ignored.
      var ordinal = _items.IndexOf(item);

      if (ordinal == -1) {
        return;
      }

      _items.RemoveAt(ordinal);
    }

    internal void Rebuild(bool forceReset = false) {
      // Pending edit and add are committed first; otherwise clearing the list would drop the
      // uncommitted add item, which CommitNew pushes into the source.
      CommitEdit();
      CommitNew();

      using (BindingHelper.PreserveCurrentItem(this)) {
        List<T> oldItems = this.ToList();

        _items.Clear(false);
        // The refill runs with notifications off; the comparison with the previous contents
        // decides whether one Reset is raised. Refresh passes forceReset, so it always raises
        // Reset.
        AddSourceItemsSilently();

        if (!this.SequenceEqual(oldItems) || forceReset) {
          OnChanged(SourceChangeEventArgs<T>.Reset);
        }
      }
    }

    /// <summary>
    /// Reads SourceCollection, which subclasses may override, drops items that fail the filter,
    /// orders the rest with ItemComparer when set, and appends them without events.
    /// </summary>
    internal virtual void AddSourceItemsSilently() {
      WithoutNotifications(() => {
        IEnumerable<T> items = SourceCollection.Cast<T>().Where(PassesFilter);

        if (ItemComparer != null) {
          items = Sequence.OrderBy(items, ItemComparer);
        }

        foreach (T item in items) {
          _items.Add(item);
        }
      });
    }

    /// <summary>
    /// The previous flag value is restored in finally, so nested calls and exceptions leave
    /// DefaultRaiseEvents as they found it.
    /// </summary>
    private void WithoutNotifications(System.Action action) {
      var raiseEvents = _items.DefaultRaiseEvents;
      _items.DefaultRaiseEvents = false;
      try {
        action();
      }
      finally {
        _items.DefaultRaiseEvents = raiseEvents;
      }
    }

    /// <summary>
    /// Keeps the given ordinal only when it is in range and the item at that position equals item;
    /// otherwise falls back to a linear IndexOf. Example: ordinal 5 with Count 3 becomes
    /// IndexOf(item), or -1.
    /// </summary>
    private void FixOrdinal(T item, ref int ordinal) {
      if (ordinal < 0 || ordinal >= Count || !EqualityComparer<T>.Default.Equals(this[ordinal], item)) {
        ordinal = IndexOf(item);
      }
    }

    /// <summary>
    /// Override point for subclasses; this version ignores sourceArgs, which may be null.
    /// </summary>
    internal virtual SourceChangeEventArgs<T> CreateModificationEventArgs(T item, int ordinal,
      SourceChangeEventArgs<T> sourceArgs) {
      return new SourceChangeEventArgs<T>(item, SourceChangeType.Modify, ordinal);
    }

    public event NotifyCollectionChangedEventHandler CollectionChanged = delegate { };

    private void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
      CollectionChanged(_eventSource, e);
    }

    public event EventHandler<SourceChangeEventArgs<T>> Changed = delegate { };

    private void OnChanged(SourceChangeEventArgs<T> e) {
      // Steps inside: the currency manager adjusts to the change first, within its
      // DeferCurrentChanged scope. Then Changed fires, then CollectionChanged unless suppressed,
      // then Count unless the change is a Modify, which leaves the count unchanged. A null
      // nccEvent skips the currency manager and CollectionChanged, but Changed still fires. The
      // currency manager is only consulted if already created.
      Trampoline.Current.EnsureRunning(() => {
        var nccEvent = e.ToCollectionChangedEventArgs();

        using (nccEvent != null && _currencyManager != null ? _currencyManager.DeferCurrentChanged() : null) {
          if (nccEvent != null && _currencyManager != null) {
            _currencyManager.OnCollectionChanged(this, nccEvent);
          }

          Changed(_eventSource, e);
          if (nccEvent != null && _dontRaiseCollectionChanged == 0) {
            OnCollectionChanged(nccEvent);
          }

          if (e.ChangeType != SourceChangeType.Modify) {
            OnPropertyChanged("Count");
          }
        }
      });
    }

    public event PropertyChangedEventHandler PropertyChanged = delegate { };

    protected void OnPropertyChanged(string propertyName) {
      PropertyChanged(_eventSource, new PropertyChangedEventArgs(propertyName));
    }

    [DoNotObfuscate, DoNotPrune]
    public virtual bool CanFilter {
      get { return true; }
    }

    [DoNotObfuscate, DoNotPrune]
    public virtual Predicate<object> Filter {
      get {
        return _filter;
      }
      set {
        // Takes effect immediately through Rebuild; while deferred, the new filter is applied by
        // the Refresh that runs when the last scope closes.
        _filter = value;
        if (IsRefreshDeferred) {
          return;
        }
        Rebuild();
      }
    }

    internal bool PassesFilter(T item) {
      // Null items always pass, as does everything when no filter is set.
      return item == null || Filter == null || Filter(item);
    }

    private bool MoveItemDueToSort(int ordinal) {
      // Null items are never repositioned. True means FixPositionOfOrderedList moved the item to a
      // different index.
      if (this[ordinal] == null) {
        return false;
      }
      return _items.FixPositionOfOrderedList(ordinal, ItemComparer) != ordinal;
    }

    private int GetOrdinalForNewItem(T item) {
      // Null items, or no comparer, go to the end.
      if (ItemComparer != null && item != null) {
        return _items.BinarySearchForInsert(ItemComparer, item);
      }
      return Count;
    }

    #region Sorting

    /// <summary>
    /// Null means unsorted, and new items follow source order adjusted for the filter.
    /// </summary>
    private IComparer<T> ItemComparer {
      get; set;
    }

    private void RebuildComparer() {
      List<IComparer<T>> comparers = new List<IComparer<T>>();

      // Group levels come first, level 0 before level 1, each comparing group names as
      // culture-aware, case-sensitive strings. Sort descriptions follow. Example: grouping by
      // Country and sorting by Name gives comparers [Country group name, Name].
      if (GroupDescriptions.Any()) {
        var stringComparer = StringComparer.Create(Culture, false);
        for (int i = 0; i < GroupDescriptions.Count; i++) {
          var level = i;
          var gd = GroupDescriptions[i];
          var comparer = stringComparer.Project<T, string>(item => Convert.ToString(gd.GroupNameFromItem(item, level, Culture)));
          comparers.Add(comparer);
        }
      }

      foreach (SortDescription sortDescription in SortDescriptions) {
        var comparer = CreateComparer(sortDescription);
        if (comparer != null) {
          comparers.Add(comparer);
        }
      }

      if (comparers.Any()) {
        ItemComparer = new ComparerExtensions.CompositeComparer<T>(comparers.ToArray());
      }
      else {
        // Nothing to compare and nothing set before: no work and no Reset. When a comparer is
        // removed, ItemComparer becomes null and the block below is skipped, so the current order
        // stays until the next rebuild.
        if (ItemComparer == null) {
          return;
        }
        ItemComparer = null;
      }
      
      // Currently only implemented as full sort
      if (!IsRefreshDeferred && ItemComparer != null) {
        using (BindingHelper.PreserveCurrentItem(this)) {
          // A full in-place sort with item events off, then a single Reset so bound controls
          // reload.
          WithoutNotifications(() => Algorithms.QuickSort(_items, ItemComparer));
          OnChanged(SourceChangeEventArgs<T>.Reset);
        }
      }
    }

    protected virtual object GetPropertyValue(object item, string propertyName) {
      // Looks up a public property by name on the item's runtime type; a missing property or an
      // indexer yields null.
      System.Reflection.PropertyInfo property = item.GetType().GetProperty(propertyName);
      if (property == null || property.GetIndexParameters().Length > 0) {
        return null;
      }
      return property.GetValue(item, null);
    }

    protected virtual IComparer<T> CreateComparer(SortDescription sortDescription) {
      // A dotted path such as "Address.City" is walked segment by segment on runtime values,
      // stopping at the first null.
      string[] props = sortDescription.PropertyName.Split('.');
      Func<T, object> getPathValue = item => {
        if (props.Length == 0) {
          return item;
        }
        object pathValue = GetPropertyValue(item, props.First());
        foreach (var prop in props.Skip(1)) {
          if (pathValue == null) {
            break;
          }
          pathValue = GetPropertyValue(pathValue, prop);
        }
        return pathValue;
      };

      // The declared type is resolved from ItemType through each property's declared type. It
      // becomes null if any segment is missing, and then BindingHelper receives no type.
      Type type = ItemType;
      if (props.Length > 0) {
        foreach (var prop in props) {
          var property = type.GetProperty(prop);
          if (property == null) {
            type = null;
            break;
          }
          type = property.PropertyType;
        }
      }

      return BindingHelper<T>.CreateComparer(x => getPathValue(x), type, sortDescription.Direction);
    }

    public bool CanSort {
      get { return true; }
    }

    public SortDescriptionCollection SortDescriptions {
      get {
        if (_sortDescriptions == null) {
          _sortDescriptions = new SortDescriptionCollection();
          ((INotifyCollectionChanged)_sortDescriptions).CollectionChanged += (s, e) => RebuildComparer();
        }
        return _sortDescriptions;
      }
    }

    internal void ValidateOrder() {
      if (ItemComparer == null || Count == 0) {
        return;
      }
      T p = this[0];
      for (int i = 1; i < Count; i++) {
        T item = this[i];
      }
    }

    #endregion

    #region Grouping

    public bool CanGroup {
      get { return true; }
    }

    private GroupByManager<T> GroupBy {
      get {
        if (_groupByManager == null) {
          _groupByManager = new GroupByManager<T>(this, null);
          // Group description changes also rebuild the comparer, so items are kept ordered by
          // group.
          _groupByManager.GroupDescriptions.CollectionChanged += (s, e) => RebuildComparer();
        }
        return _groupByManager;
      }
    }

    public ObservableCollection<GroupDescription> GroupDescriptions {
      get { return GroupBy.GroupDescriptions; }
    }

    public virtual ReadOnlyObservableCollection<object> Groups {
      get { return GroupBy.Groups; }
    }

    #endregion

    #region Current Item Implementation

    private CurrencyManager<T> CurrencyManager {
      get {
        if (_currencyManager == null) {
          // The currency manager's property changes are re-raised as this view's, with
          // _eventSource as sender.
          _currencyManager = CreateCurrencyManager();
          _currencyManager.PropertyChanged +=
            (s, e) => OnPropertyChanged(e.PropertyName);
        }
        return _currencyManager;
      }
    }

    protected virtual CurrencyManager<T> CreateCurrencyManager() {
      // Built over _items, so creating it also forces the item list to be built.
      return new CurrencyManager<T>(_items);
    }

    public int CurrentPosition {
      get { return CurrencyManager.CurrentPosition; }
    }

    public virtual object CurrentItem {
      get { return CurrencyManager.CurrentItem; }
    }

    public event CurrentChangingEventHandler CurrentChanging {
      add { CurrencyManager.CurrentChanging += value; }
      remove { CurrencyManager.CurrentChanging -= value; }
    }

    public event EventHandler CurrentChanged {
      add { CurrencyManager.CurrentChanged += value; }
      remove { CurrencyManager.CurrentChanged -= value; }
    }

    public bool IsCurrentAfterLast {
      get { return CurrencyManager.IsCurrentAfterLast; }
    }

    public bool IsCurrentBeforeFirst {
      get { return CurrencyManager.IsCurrentBeforeFirst; }
    }

    public bool MoveCurrentToPosition(int position) {
      return CurrencyManager.MoveCurrentToPosition(position);
    }

    public virtual bool MoveCurrentTo(object item) {
      return CurrencyManager.MoveCurrentTo(item);
    }

    public bool MoveCurrentToFirst() {
      return CurrencyManager.MoveCurrentToFirst();
    }

    public bool MoveCurrentToLast() {
      return CurrencyManager.MoveCurrentToLast();
    }

    public bool MoveCurrentToNext() {
      return CurrencyManager.MoveCurrentToNext();
    }

    public bool MoveCurrentToPrevious() {
      return CurrencyManager.MoveCurrentToPrevious();
    }
    #endregion

    #region Deferred Refresh

    /// <summary>
    /// Open DeferRefresh scopes; refresh counts as deferred while any remain.
    /// </summary>
    private readonly List<System.IDisposable> _deferRefresh = new List<System.IDisposable>();

    private class DeferRefreshScope : System.IDisposable {
      private C1CollectionView<T> _owner;

      public DeferRefreshScope(C1CollectionView<T> owner) {
        _owner = owner;
        owner._deferRefresh.Add(this);
      }

      public void Dispose() {
        // Remove returns false on a repeated Dispose, so a scope refreshes at most once. With two
        // scopes, disposing the first leaves a count of 1 and does nothing; disposing the second
        // reaches 0 and calls Refresh.
        if (_owner._deferRefresh.Remove(this) && _owner._deferRefresh.Count == 0) {
          _owner.Refresh();
        }
      }
    }

    public bool IsRefreshDeferred {
      get { return _deferRefresh.Any(); }
    }

    public IDisposable DeferRefresh() {
      // A deferral cannot start while an edit or add transaction is pending.
      if (IsEditingItem || IsAddingNew) {
        throw new InvalidOperationException();
      }

      return new DeferRefreshScope(this);
    }

    public void Refresh() {
      Rebuild(true);
    }
    #endregion

    #region Collection implementation
    public bool Contains(T item) {
      return _items.Contains(item);
    }

    public int IndexOf(T item) {
      return _items.IndexOf(item);
    }

    public int Count {
      get { return _items.Count; }
    }

    public T this[int index] {
      get { return _items[index]; }
    }

    public void CopyTo(T[] array, int arrayIndex) {
      _items.CopyTo(array, arrayIndex);
    }

    /// <summary>
    /// Insertion and indexed assignment are not supported through the list interfaces; removal goes
    /// through Remove/RemoveAt, which work on the source when possible.
    /// </summary>
    void IList<T>.Insert(int index, T item) {
      throw new NotSupportedException();
    }

    T IList<T>.this[int index] {
      get { return this[index]; }
      set { throw new NotSupportedException(); }
    }

    void ICollection<T>.Add(T item) {
      throw new NotSupportedException();
    }

    public bool IsReadOnly {
      get { return true; }
    }

    object System.Collections.ICollection.SyncRoot {
      get { return this; }
    }

    bool ICollection.IsSynchronized {
      get { return false; }
    }

    int IList.Add(object value) {
      throw new NotSupportedException();
    }

    void IList.Remove(object value) {
      // Values that are not T are ignored silently.
      if (value is T) Remove((T)value);
    }

    bool IList.Contains(object value) {
      return (value is T) && Contains((T)value);
    }

    int IList.IndexOf(object value) {
      return (value is T) ? IndexOf((T)value) : -1;
    }

    void IList.Insert(int index, object value) {
      throw new NotSupportedException();
    }

    object System.Collections.IList.this[int index] {
      get { return this[index]; }
      set { throw new NotSupportedException(); }
    }

    bool IList.IsFixedSize {
      get { return false; }
    }

    void ICollection.CopyTo(Array array, int arrayIndex) {
      this.CopyToArray(array, arrayIndex);
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
    public IEnumerator<T> GetEnumerator() {
      return _items.GetEnumerator();
    }

    bool ICollectionView.Contains(object item) {
      // The cast throws for a non-null value that is not T.
      return _items.Contains((T)item);
    }

    #endregion

    #region ICollectionView Members

    public CultureInfo Culture {
      // Falls back to the current culture when unset. A different instance rebuilds the comparer,
      // because group names are compared with this culture.
      get { return _culture ?? CultureInfo.CurrentCulture; }
      set {
        if (_culture == value) return;
        _culture = value;
        RebuildComparer();
      }
    }

    public bool IsEmpty {
      get { return _items.Count == 0; }
    }

    public virtual IEnumerable SourceCollection {
      get { return _source; }
    }
    #endregion

    #region IObservableSource<T> members

    /// <summary>
    /// Ordinals are always reported as supported and need no enabling here.
    /// </summary>
    void IObservableSource<T>.EnableItemOrdinals() {
      // we do not care about ordinals ourselves
    }

    bool IObservableSource<T>.SupportsItemOrdinals {
      get { return true; }
    }

    bool IObservableSource<T>.IsDeletedStateAvailable {
      get { return _source.IsDeletedStateAvailable; }
    }

    protected virtual T DefaultCreateNew() {
      var type = typeof(T);

      // The runtime type of the first item is used, so a view of Animal holding a Dog creates a
      // new Dog. A parameterless constructor is required; without one, default(T) is returned.
      if (this.Any()) {
        T existingItem = this.First();
        type = existingItem.GetType();
      }

      var constructor = type.GetConstructor(Type.EmptyTypes);

      if (constructor == null) {
        return default(T);
      }

      return (T)constructor.Invoke(null);
    }

    Func<T> IObservableSource<T>.CreateNew {
      get { return CreateNew; }
    }

    public Func<T> CreateNew {
      // A custom factory replaces DefaultCreateNew.
      get { return _createNew ?? new Func<T>(DefaultCreateNew); }
      set { _createNew = value; }
    }
    #endregion

    #region IEditableCollectionView members

    private void IfEditableObject(object item, System.Action<IEditableObject> action) {
      var editableObject = item as IEditableObject;
      if(editableObject != null) {
        action(editableObject);
      }
    }

    protected void VerifyRefreshNotDeferred() {
      if (IsRefreshDeferred) {
        throw new InvalidOperationException();
      }
    }

    public virtual bool CanAddNew {
      get { return true; }
    }

    public object CurrentAddItem {
      get { return _currentAddItem; }
      protected set {
        // The comparison is reference equality on object.
        if (value == CurrentAddItem) {
          return;
        }
        _currentAddItem = (T)value;
        OnPropertyChanged("CurrentAddItem");
        OnPropertyChanged("IsAddingNew");
      }
    }

    public bool IsAddingNew {
      get { return CurrentAddItem != null; }
    }

    public NewItemPlaceholderPosition NewItemPlaceholderPosition {
      get { return NewItemPlaceholderPosition.None; }
      set { /* nothing to do */ }
    }

    public virtual object AddNew() {
      // Sequence: commit any pending edit, commit the previous add item, create and append the new
      // item, begin its edit, and make it current. The source receives it only on CommitNew.
      VerifyRefreshNotDeferred();
      if (IsEditingItem) {
        CommitEdit();
      }
      CommitNew();
      CurrentAddItem = null;

      AddNewCore();
      IfEditableObject(CurrentAddItem, o => o.BeginEdit());
      MoveCurrentTo(CurrentAddItem);

      return CurrentAddItem;
    }

    protected virtual void AddNewCore() {
      // Appended at the end regardless of sort order; the sorted position is applied on commit. A
      // null result is still appended, but IsAddingNew stays false.
      var newItem = CreateNew();
     
      _items.Add(newItem);
      CurrentAddItem = newItem;
    }

    public virtual void CommitNew() {
      if (_currentAddItem == null) {
        return;
      }

      // EndEdit runs before repositioning, so the sort sees the final values.
      IfEditableObject(CurrentAddItem, o => o.EndEdit());

      int ordinal = this.IndexOf(_currentAddItem);

      if (ItemComparer != null) {
        MoveItemDueToSort(ordinal);
      }

      // Adding to the source raises an Add that OnSourceChanged ignores, because CurrentAddItem is
      // still set. Without a mutable source, the item lives only in the view.
      if (MutableSource != null) {
        MutableSource.Add(_currentAddItem);
      }

      CurrentAddItem = null;
    }

    public virtual void CancelNew() {
      if (CurrentAddItem == null) {
        return;
      }

      IfEditableObject(CurrentAddItem, o => o.CancelEdit());
      ((ListWithEventsBase<T, SourceChangeEventArgs<T>>)_items).Remove(_currentAddItem);

      CurrentAddItem = null;
    }

    public bool CanCancelEdit {
      // Decided by the static type T, not by the item being edited.
      get { return typeof(IEditableObject).IsAssignableFrom(typeof(T)); }
    }

    public bool IsEditingItem {
      get { return CurrentEditItem != null; }
    }

    public object CurrentEditItem {
      get { return _currentEditItem; }
      private set {
        _currentEditItem = (T)value;
        OnPropertyChanged("CurrentEditItem");
        OnPropertyChanged("IsEditingItem");
      }
    }

    public void EditItem(object item) {
      VerifyRefreshNotDeferred();
      // Any earlier pending edit item is replaced without EndEdit.
      CurrentEditItem = item;
      IfEditableObject(item, o => o.BeginEdit());
    }

    public void CommitEdit() {
      if (CurrentEditItem == null) {
        return;
      }

      IfEditableObject(CurrentEditItem, o => o.EndEdit());

      var oldItem = _currentEditItem;
      // Cleared before ProcessModified so the item is no longer treated as pending, and is then
      // refiltered and resorted.
      CurrentEditItem = null;

      if (Contains(oldItem)) {
        ProcessModified(oldItem, null);
      }
    }

    public void CancelEdit() {
      if (CurrentEditItem == null) {
        return;
      }

      if (!CanCancelEdit) {
        // Throws when T does not implement IEditableObject.
        throw new NotSupportedException();
      }

      IfEditableObject(CurrentEditItem, o => o.CancelEdit());

      CurrentEditItem = null;
    }
    #endregion

    #region IEditableCollectionView Members

    public virtual bool CanRemove {
      get { return true; }
    }

    void IEditableCollectionView.Remove(object item) {
      Remove((T)item);
    }

    public bool Remove(T item) {
      var index = this.IndexOf(item);

      if (index == -1) {
        return false;
      }

      RemoveAt(index);
      return true;
    }

    public virtual void RemoveAt(int index) {
      VerifyRefreshNotDeferred();
      if (IsEditingItem || IsAddingNew) {
        throw new InvalidOperationException();
      }

      var item = _items[index];
      bool modified = false;

      // Removing from the source raises a Remove event that takes the item out of the view through
      // ProcessRemoved. If the source lacks the item or is not mutable, it is removed from the
      // view directly.
      if (MutableSource != null) {
        modified = MutableSource.Remove(item);
      }

      if (!modified) {
        _items.RemoveAt(index);
      }
    }

    public virtual void Clear() {
      VerifyRefreshNotDeferred();
      if (IsAddingNew || IsEditingItem) {
        throw new InvalidOperationException();
      }

      // A mutable source is cleared and the view follows its events; otherwise only the view is
      // emptied.
      if (MutableSource != null) {
        MutableSource.Clear();
      }
      else {
        _items.Clear();
      }
    }

    private ICollection<T> MutableSource {
      get {
        // Null when the source is not an ICollection<T>, and then adds, removes and clears stay
        // local to the view.
        return _source as ICollection<T>;
      }
    }

    /// <summary>
    /// Starting type for resolving sort property paths in CreateComparer.
    /// </summary>
    internal virtual Type ItemType {
      get {
        return typeof(T);
      }
    }
    #endregion
  }
}
