/*
 * Builds and maintains a hierarchical grouping of a collection view's items, adapts a view to
 * IList and to a view factory, tracks a current position over a list, and supplies small disposal
 * and property-backup helpers. GroupByManager sends each item down from a root node, one level per
 * group description, creating NodeGroup levels that end in a LeafGroup holding the item. It
 * records that leaf per item so removal can climb back up through Parent links. Change events from
 * the source drive incremental insert, remove and update, while Reset rebuilds the whole tree.
 * CurrencyManager moves its current position as its list reports adds, removes and resets, and can
 * hold back CurrentChanged notifications until a returned IDisposable is disposed.
 */
namespace C1.LiveLinq.Utils.DataBinding
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.ComponentModel;
    using System.Collections.Specialized;
    using Utils;
    using Comparers;
    using C1.LiveLinq.DataStructures;
    using System.Windows.Data;
    using SmartAssembly.Attributes;
    /// <summary>
    /// Groups items of the source view into a tree of CollectionViewGroup objects that follows the
    /// source's change events; the public Groups collection is the root's item list.
    /// </summary>
    class GroupByManager<T>
    {
        public ObservableCollection<GroupDescription> GroupDescriptions { get; private set; }
        /// <summary>
        /// One comparer per grouping level, created in Rebuild, each ordering sibling groups by
        /// Name under the source culture; InsertItem needs these to place new groups, so Rebuild
        /// must run before any insert.
        /// </summary>
        IComparer<object>[] _groupComparers;
        Group _rootGroup;
        public ReadOnlyObservableCollection<object> Groups { get { return _rootGroup.Items; } }
        /// <summary>
        /// Maps each grouped item to the leaf that holds it, so RemoveItem finds the item even when
        /// its values no longer produce the same group names.
        /// </summary>
        Dictionary<T, LeafGroup> _leafs = new Dictionary<T, LeafGroup>();
        ICollectionView _source;

        public GroupByManager(ICollectionView source, ObservableCollection<GroupDescription> groupDescriptions = null)
        {
            _source = source;
            _rootGroup = new NodeGroup(null);
            GroupDescriptions = groupDescriptions ?? new ObservableCollection<GroupDescription>();
            // Rebuild runs before the Changed subscription, so the comparers exist before any
            // incremental change arrives.
            Rebuild();

            ((IObservableSource<T>)_source).Changed += Maintain;
        }

        void Maintain(object sender, SourceChangeEventArgs<T> e)
        {
            // Reset rebuilds even with no group descriptions, which leaves the root empty.
            if (e.ChangeType == SourceChangeType.Reset) { Rebuild(); return; }

            // With no descriptions the tree stays empty and no comparers exist, so incremental
            // changes are ignored.
            if (GroupDescriptions.Count == 0) return;

            switch (e.ChangeType)
            {
                case SourceChangeType.Add:
                    // The item still pending in an add transaction is skipped here, as Rebuild
                    // also skips it.
                    if (!Object.Equals(e.Item, ((IEditableCollectionView)_source).CurrentAddItem))
                        InsertItem(e.Item, e.Ordinal);
                    break;
                case SourceChangeType.Remove:
                    RemoveItem(e.Item);
                    break;
                case SourceChangeType.Modify:
                    // The item currently being edited is not regrouped on modification.
                    if (!Object.Equals(e.Item, ((IEditableCollectionView)_source).CurrentEditItem))
                        UpdateItem(e.Item, e.Ordinal);
                    break;
            }
        }

        /// <summary>
        /// Walks from the root one description at a time, finding or creating the child group for
        /// the item's name at each level, increments the count of every group it passes below the
        /// root, then places the item in the final leaf.
        /// </summary>
        internal void InsertItem(T item, int ordinal)
        {
            if (item == null) return;

            Action<LeafGroup> insertIntoLeaf = (leaf) =>
            {
                var items = leaf.InternalItems;
                // Ordinal -1 appends, which suits Rebuild because it enumerates in source order.
                // Otherwise the item follows its source predecessor: for source [a, b, c] with c
                // at ordinal 2, if b is at index 0 of the leaf, c goes to index 1; if b is in
                // another leaf, IndexOf gives -1 and c goes to index 0.
                if (ordinal == -1) items.Add(item);
                else if (items.Count == 0 || ordinal == 0) items.Insert(0, item);
                else
                {
                    var prev = ((IList<T>)_source)[ordinal - 1];
                    int prevOrdinal = items.IndexOf(prev) + 1;
                    items.Insert(prevOrdinal, item);
                }
                _leafs[item] = leaf;
            };

            Group g = _rootGroup;
            for (int i = 0; i < GroupDescriptions.Count; i++)
            {
                var group = GroupDescriptions[i];
                object name = group.GroupNameFromItem(item, i, _source.Culture);
                // The cast holds because only the last level creates LeafGroup objects, so every
                // group reached before it is a NodeGroup.
                var ng = (NodeGroup)g;
                Group subg;

                // The node's _groupIndex is kept in step with its items by MaintainIndex, so this
                // lookup stands in for a search of the children.
                if (!ng._groupIndex.TryGetValue(name, out subg))
                {
                    bool isLeaf = i == GroupDescriptions.Count - 1;

                    subg = isLeaf ? (Group)new LeafGroup(name) : (Group)new NodeGroup(name);
                    // Inserting at the comparer-chosen position keeps siblings ordered by name;
                    // the insertion raises CollectionChanged, which indexes the new group and sets
                    // its Parent.
                    g.InternalItems.Insert(g.InternalItems.BinarySearchForInsert(_groupComparers[i], subg), subg);
                }
                subg.InternalItemCount++;

                g = subg;
            }
            insertIntoLeaf((LeafGroup)g);
        }

        /// <summary>
        /// Removes the item from its leaf, then climbs the Parent chain, decrementing counts and
        /// detaching any group left empty.
        /// </summary>
        internal void RemoveItem(T item)
        {
            if (item == null) return;

            LeafGroup leaf;
            if (!_leafs.TryGetValue(item, out leaf)) return;

            leaf.InternalItems.Remove(item);
            // Parent is read before the group can be detached, because detaching makes
            // MaintainIndex set Parent to null.
            for (Group g = leaf, parent; g != null; g = parent)
            {
                parent = g.Parent;
                g.InternalItemCount--;
                // Emptiness cascades upward. Example: a leaf whose only item is removed is
                // detached from its node; if that node held only this leaf, it becomes empty and
                // is detached from the root on the next step.
                if (g.InternalItems.Count == 0 && parent != null)
                    parent.InternalItems.Remove(g);
            }
            _leafs.Remove(item);
        }

        /// <summary>
        /// Remove then reinsert, so group names are recomputed from the item's current values and
        /// the item can move to another group.
        /// </summary>
        internal void UpdateItem(T item, int ordinal)
        {
            RemoveItem(item);
            InsertItem(item, ordinal);
        }

        /// <summary>
        /// Clears the tree and the leaf map, rebuilds the per-level comparers, then reinserts every
        /// source item in source order.
        /// </summary>
        internal void Rebuild()
        {
            _rootGroup.InternalItems.Clear();
            _leafs.Clear();
            if (GroupDescriptions.Count == 0) return;

            _groupComparers = new IComparer<object>[GroupDescriptions.Count];
            for (int i = 0; i < GroupDescriptions.Count; i++)
                _groupComparers[i] = ((Func<object, object>)(g => ((Group)g).Name))
                    .CreateItemComparer(_source.Culture);

            object addNew = ((IEditableCollectionView)_source).CurrentAddItem;
            foreach (T item in _source)
            {
                if (!Object.Equals(item, addNew))
                    InsertItem(item, -1);
            }
        }

        /// <summary>
        /// Exposes CollectionViewGroup's protected item list and count so the manager can edit them
        /// directly.
        /// </summary>
        abstract class Group : CollectionViewGroup
        {
            public NodeGroup Parent { get; set; }

            public Group(object name) : base(name) { }

            public ObservableCollection<object> InternalItems { get { return base.ProtectedItems; } }
            public int InternalItemCount { get { return base.ProtectedItemCount; } set { base.ProtectedItemCount = value; } }
        }

        class LeafGroup : Group
        {
            public override bool IsBottomLevel { get { return true; } }
            public LeafGroup(object name) : base(name) { }
        }

        class NodeGroup : Group
        {
            public override bool IsBottomLevel { get { return false; } }

            /// <summary>
            /// Maps child group names to child groups; the dictionary type allows a null name as a
            /// key.
            /// </summary>
            internal IDictionary<object, Group> _groupIndex = new DictionaryWithNullKeySupport<object, Group>();

            public NodeGroup(object name) : base(name)
            {
                // Watching its own item list keeps the index and each child's Parent correct
                // whatever code changes the list.
                base.ProtectedItems.CollectionChanged += MaintainIndex;
            }

            void MaintainIndex(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                    case NotifyCollectionChangedAction.Remove:
                    case NotifyCollectionChangedAction.Replace:
                        // Added groups are indexed and adopted, and removed ones are unindexed and
                        // orphaned; for Replace both lists are handled.
                        if (e.NewItems != null)
                            foreach (Group item in e.NewItems)
                            {
                                _groupIndex.Add(item.Name, item);
                                item.Parent = this;
                            }

                        if (e.OldItems != null)
                            foreach (Group item in e.OldItems)
                            {
                                _groupIndex.Remove(item.Name);
                                item.Parent = null;
                            }
                        break;
                    // For any other action, such as Reset or Move, the index is rebuilt from the
                    // current items.
                    default:
                        _groupIndex.Clear();
                        foreach (Group group in ProtectedItems)
                        {
                            _groupIndex.Add(group.Name, group);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Factory whose CreateView always returns the view it was built with; enumerating the factory
    /// enumerates that view.
    /// </summary>
    [DoNotObfuscate]
    [DoNotPrune]
    class CollectionViewFactory : ICollectionViewFactory, IEnumerable
    {
        readonly ICollectionView _view;
        public CollectionViewFactory(ICollectionView view)
        {
            this._view = view;
        }

        public ICollectionView CreateView()
        {
            return _view;
        }

        public static ICollectionViewFactory Create(ICollectionView view)
        {
            return new CollectionViewFactory(view);
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return ((IEnumerable)_view).GetEnumerator();
        }
    }

    /// <summary>
    /// IList over a collection view: reads follow the view's enumeration order, while writes go to
    /// the view itself when it is an IList, otherwise to its SourceCollection.
    /// </summary>
    [DoNotObfuscateType]
    [DoNotPruneType]
    class CollectionViewList : IList
    {
		ICollectionView _base;
        public ICollectionView Base { get { return _base; } [DoNotPrune] set { _base = value; } }

        IEnumerable<object> Seq
        {
            get
            {
                if (Base == null) return Enumerable.Empty<object>();
                return Base.Cast<object>();
            }
        }
        /// <summary>
        /// Returns null when no writable list can be found; Mutate, IsFixedSize and IsReadOnly all
        /// depend on this.
        /// </summary>
        IList GetIList()
        {
            if (Base == null) return null;
            else return Base as IList ?? Base.SourceCollection as IList;
        }
        /// <summary>
        /// Any mutation with no list behind it throws InvalidOperationException.
        /// </summary>
        void Mutate(Action<IList> action)
        {
            var l = GetIList();
            if (l != null)
                action(l);
            else
                throw new InvalidOperationException();
        }

        public CollectionViewList(ICollectionView @base)
        {
            this.Base = @base;
        }

        public int Add(object value)
        {
            Mutate(l => l.Add(value));
            // Returns the value's position in the view's order, which can differ from where the
            // list stored it, or -1 if the view does not show it.
            return IndexOf(value);
        }

        public void Clear()
        {
            Mutate(l => l.Clear());
        }

        public bool Contains(object value)
        {
            if (Base == null) return false;
            return Base.Contains(value);
        }

        public int IndexOf(object value)
        {
            // Linear scan of the view comparing with Object.Equals; the first match wins.
            return Seq.IndexOf(x => Object.Equals(x, value));
        }

        public void Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        public bool IsFixedSize
        {
            get
            {
                var l = GetIList();
                // Having no list behind the view counts as fixed size, and as read-only below.
                return l == null || l.IsFixedSize;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                var l = GetIList();
                return l == null || l.IsReadOnly;
            }
        }

        public void Remove(object value)
        {
            Mutate(l => l.Remove(value));
        }

        public void RemoveAt(int index)
        {
            // The item is first resolved by its position in the view, since view positions and
            // list positions can differ.
            object item = this[index];
            Mutate(l =>
            {
                if (index < l.Count || l[index] != item)
                    index = l.IndexOf(item);
                l.RemoveAt(index);
            });
        }

        public object this[int index]
        {
            get
            {
                return Seq.ElementAt(index);
            }
            set
            {
                // Resolves the item by view position, then re-finds it in the list when the slot
                // differs. Example: view sorted [b, a] over list [a, b]; setting this[0] finds b,
                // sees l[0] is a, moves the index to 1 and writes l[1].
                object item = this[index];
                Mutate(l =>
                {
                    if (l[index] != item)
                        index = l.IndexOf(item);
                    l[index] = value;
                });
            }
        }

        public void CopyTo(System.Array array, int index)
        {
            // Copies a snapshot of the view's current enumeration.
            Seq.ToList().CopyToArray(array, index);
        }

        public int Count
        {
            get
            {
                // Uses the view's own Count when it implements ICollection; otherwise it
                // enumerates the whole view.
                var baseAsCollection = Base as ICollection;
                if (baseAsCollection != null) return baseAsCollection.Count;
                return Seq.Count();
            }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return true; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return Seq.GetEnumerator();
        }
    }
}

namespace C1.LiveLinq
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Collections;
    using Utils;
    /// <summary>
    /// Tracks a current position over a list, where -1 means before the first item and Count means
    /// after the last, and raises currency and property notifications.
    /// </summary>
    internal class CurrencyManager<T> : INotifyPropertyChanged
    {
        private int _currentPosition = -1;
        protected IList<T> _list;
        /// <summary>
        /// Holds the current item when a remove takes it away, so a later add of an item that
        /// HasSameSourceAs it can restore currency to that item.
        /// </summary>
        private T _recentlyRemovedCurrentItem;

        public CurrencyManager(IList<T> list)
        {
            this._list = list;
        }

        /// <summary>
        /// Keeps the current position on the same item as the list changes; positions already
        /// outside the list are left alone.
        /// </summary>
        internal void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // An empty list always puts the position at -1.
            if (_list.Count == 0)
            {
                CurrentPosition = -1;
                return;
            }

            if(IsCurrentAfterLast || IsCurrentBeforeFirst)
            {
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    Func<object, bool> evaluateItemEquality = (x) => x.HasSameSourceAs(_recentlyRemovedCurrentItem);
                    // A re-added form of the removed current item becomes current again at its new
                    // index.
                    if (_recentlyRemovedCurrentItem != null && e.NewItems.Cast<object>().Any(evaluateItemEquality))
                    {
                        SetCurrentPosition(_list.Cast<object>().IndexOf(evaluateItemEquality), true);
                        _recentlyRemovedCurrentItem = default(T);
                    }
                    else if (e.NewStartingIndex <= CurrentPosition)
                    {
                        // Items added at or before the current position shift it. Example: current
                        // 3, two items added at index 1, so current becomes 5.
                        CurrentPosition += e.NewItems.Count;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Example: current 4, two items removed from index 3, giving min 3 and max 4;
                    // the current item is removed, so OldItems element 1 is remembered and the
                    // position moves to min(3, Count - 1). A range wholly before the current
                    // position shifts it down by the number removed.
                    var min = e.OldStartingIndex;
                    var max = e.OldStartingIndex + e.OldItems.Count - 1;
                    if (CurrentPosition >= min && CurrentPosition <= max)
                    {
                        _recentlyRemovedCurrentItem = e.OldItems.Cast<T>().ElementAtOrDefault(CurrentPosition - min);
                        SetCurrentPosition(Math.Min(e.OldStartingIndex, _list.Count - 1), true);
                    }
                    else if (max < CurrentPosition)
                        CurrentPosition -= e.OldItems.Count;
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // After a reset the first item becomes current, or -1 when the list is empty.
                    SetCurrentPosition(_list.Count > 0 ? 0 : -1, true);
                    break;
            }
        }



        public int CurrentPosition
        {
            get { return _currentPosition; }
            set { SetCurrentPosition(value); }
        }
        /// <summary>
        /// Captures the old item first; PropertyChanged for CurrentPosition is raised only on a
        /// real change, while CurrentChanged is raised when forced or when a different object now
        /// sits at the position.
        /// </summary>
        private void SetCurrentPosition(int value, bool forceRaiseCurrentChanged = false)
        {
            var oldCurrentItem = CurrentItem;
            if (_currentPosition != value)
            {
                _currentPosition = value;
                OnPropertyChanged("CurrentPosition");
            }

            if(forceRaiseCurrentChanged || oldCurrentItem != CurrentItem)
            {
                OnCurrentChanged();
            }
        }
        /// <summary>
        /// Raises a cancelable CurrentChanging; any handler setting Cancel vetoes the move.
        /// </summary>
        private bool CanChangeCurrent()
        {
            var e = new CurrentChangingEventArgs(true);
            OnCurrentChanging(e);
            return !e.Cancel;
        }

        /// <summary>
        /// Accepts positions from -1 to Count inclusive and returns whether the result lands on an
        /// item. Example: in a 3-item list, position 3 is accepted as after-last and returns false.
        /// </summary>
        public bool MoveCurrentToPosition(int position)
        {
            if (CurrentPosition != position)
            {
                if (_list.Count == 0 && position != -1)
                {
                    return false;
                }
                if (position < -1 || position > _list.Count)
                {
                    return false;
                }
                else if (CanChangeCurrent())
                {
                    // A deliberate move forgets the removed current item, so a later re-add does
                    // not pull currency back to it.
                    _recentlyRemovedCurrentItem = default(T);
                    SetCurrentPosition(position, true);
                }
            }
            return CurrentItemInView;
        }

        public object CurrentItem
        {
            get
            {
                if (CurrentPosition >= 0 && CurrentPosition < _list.Count)
                    return _list[CurrentPosition];
                else
                    return null;
            }
        }

        private bool CurrentItemInView
        {
            get { return CurrentPosition >= 0 && CurrentPosition < _list.Count; }
        }

        public event CurrentChangingEventHandler CurrentChanging;

        internal virtual void OnCurrentChanging(CurrentChangingEventArgs e)
        {
            var handler = this.CurrentChanging;

            if(handler != null)
            handler(this, e);
        }

        public event EventHandler CurrentChanged;

        bool _currentChangedDeferred = false;
        bool _currentChangedNeeded = false;

        /// <summary>
        /// While deferred, only records that a notification is owed; otherwise raises
        /// CurrentChanged, then PropertyChanged for CurrentItem.
        /// </summary>
        internal virtual void OnCurrentChanged()
        {
            if(_currentChangedDeferred)
            {
                _currentChangedNeeded = true;
                return;
            }
            
            var handler = this.CurrentChanged;
            if (handler != null)
                foreach (var cb in handler.GetInvocationList())
                {
                    var cbGeneric = (EventHandler)cb;

                    var curHandler = this.CurrentChanged;
                    if(curHandler == null)
                    {
                        break;
                    }

                    if (curHandler.GetInvocationList().Contains(cbGeneric))
                        cbGeneric(this, EventArgs.Empty);
                }

            OnPropertyChanged("CurrentItem");
        }

        /// <summary>
        /// Holds back CurrentChanged until the returned object is disposed, which raises at most
        /// one notification if any were requested in between.
        /// </summary>
        internal IDisposable DeferCurrentChanged()
        {
            _currentChangedDeferred = true;
            return Disposable.Create(() => {
                _currentChangedDeferred = false;
                if(_currentChangedNeeded)
                {
                    _currentChangedNeeded = false;
                    OnCurrentChanged();
                }
            });
        }

        /// <summary>
        /// An empty list counts as both before-first and after-last.
        /// </summary>
        public bool IsCurrentAfterLast
        {
            get
            {
                return _list.Count == 0 || CurrentPosition >= _list.Count;
            }
        }

        public bool IsCurrentBeforeFirst
        {
            get
            {
                return _list.Count == 0 || CurrentPosition < 0;
            }
        }

        public virtual bool MoveCurrentTo(object item)
        {
            // An item not in the list gives index -1, which moves currency before the first item.
            int index = _list.IndexOf((T)item);
            return MoveCurrentToPosition(index);
        }

        public bool MoveCurrentToFirst()
        {
            return MoveCurrentToPosition(0);
        }

        public bool MoveCurrentToLast()
        {
            return MoveCurrentToPosition(_list.Count - 1);
        }

        public bool MoveCurrentToNext()
        {
            // Moving next from the last item reaches position Count and returns false.
            return MoveCurrentToPosition(CurrentPosition + 1);
        }

        public bool MoveCurrentToPrevious()
        {
            return MoveCurrentToPosition(CurrentPosition - 1);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace C1.LiveLinq.Utils.DataBinding
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using SmartAssembly.Attributes;

    /// <summary>
    /// Editable view that supports no editing: every Can flag is false, no add or edit is pending,
    /// and every operation throws NotSupportedException; Instance is one shared copy.
    /// </summary>
    [DoNotObfuscate, DoNotPrune]
    class StubEditableCollectionView : IEditableCollectionView
    {
        [DoNotPrune, DoNotObfuscate]
        public static readonly StubEditableCollectionView Instance = new StubEditableCollectionView();

        public object AddNew()
        {
            throw new NotSupportedException();
        }

        public bool CanAddNew
        {
            get { return false; }
        }

        public bool CanCancelEdit
        {
            get { return false; }
        }

        public bool CanRemove
        {
            get { return false; }
        }

        public void CancelEdit()
        {
            throw new NotSupportedException();
        }

        public void CancelNew()
        {
            throw new NotSupportedException();
        }

        public void CommitEdit()
        {
            throw new NotSupportedException();
        }

        public void CommitNew()
        {
            throw new NotSupportedException();
        }

        public object CurrentAddItem
        {
            get { return null; }
        }

        public object CurrentEditItem
        {
            get { return null; }
        }

        public void EditItem(object item)
        {
            throw new NotSupportedException();
        }

        public bool IsAddingNew
        {
            get { return false; }
        }

        public bool IsEditingItem
        {
            get { return false; }
        }

        public NewItemPlaceholderPosition NewItemPlaceholderPosition
        {
            get
            {
                return NewItemPlaceholderPosition.None;
            }
            // Assignments are ignored, so the placeholder position stays None.
            set { }
        }

        public void Remove(object item)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }
    }
}

namespace C1.LiveLinq.Utils
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Collections;
	using System.ComponentModel;
    using SmartAssembly.Attributes;

    /// <summary>
    /// Helpers that build IDisposable objects from actions.
    /// </summary>
    [DoNotObfuscate, DoNotPrune]
    class Disposable
    {
        [DoNotPrune, DoNotObfuscate]
        public static readonly IDisposable Empty = Create(() => { });

        [DoNotObfuscate]
        public static IDisposable Create(Action dispose)
        {
            return new Anonymous { _dispose = dispose };
        }

        [DoNotObfuscate]
        public static IDisposable Concat(IDisposable a, IDisposable b)
        {
            if (a == null) return b;
            if (b == null) return a;
            return Create(() => { a.Dispose(); b.Dispose(); });
        }

        class Anonymous : IDisposable
        {
            internal Action _dispose;
            /// <summary>
            /// The action runs at most once: the field is cleared before the call, so repeated or
            /// re-entrant Dispose calls do nothing.
            /// </summary>
            public void Dispose()
            {
                if (_dispose != null)
                {
                    var disposeOnce = _dispose;
                    _dispose = null;
                    disposeOnce();
                }
            }
        }
    }

    /// <summary>
    /// Records an item's writable property values at construction so Restore can write them back;
    /// read-only properties are skipped because they cannot be set.
    /// </summary>
    class ItemPropertyValueBackup
    {
        object _item;
        Dictionary<PropertyDescriptor, object> _origValues;
        public ItemPropertyValueBackup(object item, IEnumerable<PropertyDescriptor> properties)
        {
            _item = item;

            // ToDictionary throws if the same descriptor appears twice.
            _origValues = properties
                .Where(p => !p.IsReadOnly)
                .ToDictionary(p => p, p => p.GetValue(item));
        }

        public void Restore()
        {
            foreach (var pair in _origValues)
            {
                pair.Key.SetValue(_item, pair.Value);
            }
        }
    }
}
