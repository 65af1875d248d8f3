using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Makes the containers of the items of a <see cref="GroupedListBox"/>: a <see cref="GroupItem"/>
    /// for each group of its grouped view (each with a generator of its own for the group's items)
    /// and the list box's item container for each item. A <see cref="C1ItemsPresenter"/> puts the
    /// containers into its panel and follows <see cref="ItemsChanged"/>.
    /// </summary>
    public class ItemContainerGenerator
    {
        /// <summary>
        /// Represents the method that handles <see cref="ItemsChanged"/>.
        /// </summary>
        public delegate void ItemsChangedEventHandler(object sender, ItemsChangedEventArgs e);

        private readonly GroupedListBox _host;
        private readonly CollectionViewGroup _group;
        private readonly int _level;
        private IEnumerable _items;
        private INotifyCollectionChanged _itemsNotifier;
        private readonly List<object> _snapshot = new List<object>();
        private readonly List<DependencyObject> _containers = new List<DependencyObject>();
        private int _cursor;
        private GeneratorStatus _status;

        internal ItemContainerGenerator(GroupedListBox host)
            : this(host, null, 0)
        {
        }

        private ItemContainerGenerator(GroupedListBox host, CollectionViewGroup group, int level)
        {
            _host = host;
            _group = group;
            _level = level;
            Refresh();
        }

        /// <summary>
        /// Makes the generator of the items of a group.
        /// </summary>
        internal ItemContainerGenerator CreateGroupGenerator(CollectionViewGroup group)
        {
            return new ItemContainerGenerator(_host, group, _group == null ? 0 : _level + 1);
        }

        /// <summary>
        /// Occurs when items or containers have been added, removed or replaced.
        /// </summary>
        public event ItemsChangedEventHandler ItemsChanged;

        /// <summary>
        /// Occurs when <see cref="Status"/> changes.
        /// </summary>
        public event EventHandler StatusChanged;

        /// <summary>
        /// Gets the state of the generation.
        /// </summary>
        internal GeneratorStatus Status
        {
            get { return _status; }
        }

        private void SetStatus(GeneratorStatus status)
        {
            if (_status != status)
            {
                _status = status;
                if (StatusChanged != null)
                    StatusChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the group style of the panel that shows the containers; null for the top level.
        /// </summary>
        internal GroupStyle GroupStyle
        {
            get { return _group == null ? null : _host.GetGroupStyle(_group, _level); }
        }

        /// <summary>
        /// The items of the level: the group's items, the view's groups when it is grouped, else the view's items.
        /// </summary>
        private IEnumerable GetItems()
        {
            if (_group != null)
                return _group.Items;
            PagedCollectionView view = _host.View;
            if (view == null)
                return _host.Items;
            if (view.Groups != null)
                return view.Groups;
            return view;
        }

        /// <summary>
        /// Takes the items anew and drops every container.
        /// </summary>
        internal void Refresh()
        {
            IEnumerable items = GetItems();
            if (items != _items)
            {
                Release();
                _items = items;
                _itemsNotifier = items as INotifyCollectionChanged;
                if (_itemsNotifier != null)
                    _itemsNotifier.CollectionChanged += Items_CollectionChanged;
            }
            RemoveAll();
            _snapshot.Clear();
            _containers.Clear();
            if (_items != null)
            {
                foreach (object item in _items)
                {
                    _snapshot.Add(item);
                    _containers.Add(null);
                }
            }
            SetStatus(GeneratorStatus.NotStarted);
            OnItemsChanged(new ItemsChangedEventArgs(NotifyCollectionChangedAction.Reset, new GeneratorPosition(-1, 0), 0, 0));
        }

        /// <summary>
        /// Stops following the items.
        /// </summary>
        internal void Release()
        {
            if (_itemsNotifier != null)
                _itemsNotifier.CollectionChanged -= Items_CollectionChanged;
            _itemsNotifier = null;
            _items = null;
        }

        private void OnItemsChanged(ItemsChangedEventArgs e)
        {
            if (ItemsChanged != null)
                ItemsChanged(this, e);
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewStartingIndex < 0 || e.NewStartingIndex > _snapshot.Count)
                        goto default;
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        _snapshot.Insert(e.NewStartingIndex + i, e.NewItems[i]);
                        _containers.Insert(e.NewStartingIndex + i, null);
                    }
                    OnItemsChanged(new ItemsChangedEventArgs(NotifyCollectionChangedAction.Add,
                        new GeneratorPosition(e.NewStartingIndex - 1, 1), e.NewItems.Count, 0));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldStartingIndex < 0 || e.OldStartingIndex + e.OldItems.Count > _snapshot.Count)
                        goto default;
                    int realized = 0;
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        DependencyObject container = _containers[e.OldStartingIndex];
                        if (container != null)
                        {
                            realized++;
                            _host.ClearContainerForItem(container, _snapshot[e.OldStartingIndex]);
                        }
                        _snapshot.RemoveAt(e.OldStartingIndex);
                        _containers.RemoveAt(e.OldStartingIndex);
                    }
                    OnItemsChanged(new ItemsChangedEventArgs(NotifyCollectionChangedAction.Remove,
                        new GeneratorPosition(e.OldStartingIndex, 0), e.OldItems.Count, realized));
                    break;
                case NotifyCollectionChangedAction.Replace:
                    if (e.NewStartingIndex < 0 || e.NewStartingIndex + e.NewItems.Count > _snapshot.Count)
                        goto default;
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        int index = e.NewStartingIndex + i;
                        if (_containers[index] != null)
                            _host.ClearContainerForItem(_containers[index], _snapshot[index]);
                        _snapshot[index] = e.NewItems[i];
                        _containers[index] = null;
                    }
                    OnItemsChanged(new ItemsChangedEventArgs(NotifyCollectionChangedAction.Replace,
                        new GeneratorPosition(e.NewStartingIndex - 1, 1), e.NewItems.Count, e.NewItems.Count));
                    break;
                default:
                    Refresh();
                    break;
            }
        }

        #region generation
        /// <summary>
        /// Starts generating at a position: (index of a container, 0) starts after that container,
        /// (index, offset) at the offset-th item after it.
        /// </summary>
        internal IDisposable StartAt(GeneratorPosition position, GeneratorDirection direction)
        {
            _cursor = position.Offset == 0 ? position.Index + 1 : position.Index + position.Offset;
            SetStatus(GeneratorStatus.GeneratingContainers);
            return new Batch(this);
        }

        /// <summary>
        /// Returns the container of the next item, or null after the last one.
        /// </summary>
        internal DependencyObject GenerateNext()
        {
            if (_cursor < 0 || _cursor >= _snapshot.Count)
                return null;
            object item = _snapshot[_cursor];
            DependencyObject container = item is CollectionViewGroup ? new GroupItem() : _host.GetContainerForItem(item);
            if (container is GroupItem)
                ((GroupItem)container).ParentGenerator = this;
            _containers[_cursor] = container;
            _cursor++;
            return container;
        }

        /// <summary>
        /// Prepares a generated container for its item.
        /// </summary>
        internal void PrepareItemContainer(DependencyObject container)
        {
            int index = _containers.IndexOf(container);
            if (index >= 0)
                _host.PrepareItemContainer(container, _snapshot[index]);
        }

        /// <summary>
        /// Drops every container.
        /// </summary>
        internal void RemoveAll()
        {
            for (int i = 0; i < _containers.Count; i++)
            {
                if (_containers[i] != null)
                {
                    _host.ClearContainerForItem(_containers[i], _snapshot[i]);
                    _containers[i] = null;
                }
            }
        }

        private sealed class Batch : IDisposable
        {
            private ItemContainerGenerator _generator;

            internal Batch(ItemContainerGenerator generator)
            {
                _generator = generator;
            }

            public void Dispose()
            {
                if (_generator != null)
                {
                    _generator.SetStatus(GeneratorStatus.ContainersGenerated);
                    _generator = null;
                }
            }
        }
        #endregion

        #region lookup
        /// <summary>
        /// Returns the container of an item; null when it has none.
        /// </summary>
        public DependencyObject ContainerFromItem(object item)
        {
            int index = _snapshot.IndexOf(item);
            return index < 0 ? null : _containers[index];
        }

        /// <summary>
        /// Returns the container of the item at an index; null when it has none.
        /// </summary>
        public DependencyObject ContainerFromIndex(int index)
        {
            return index < 0 || index >= _containers.Count ? null : _containers[index];
        }

        /// <summary>
        /// Returns the item of a container; DependencyProperty.UnsetValue when it is no container of this generator.
        /// </summary>
        public object ItemFromContainer(DependencyObject container)
        {
            int index = _containers.IndexOf(container);
            return index < 0 ? DependencyProperty.UnsetValue : _snapshot[index];
        }

        /// <summary>
        /// Returns the index of the item of a container; -1 when it is no container of this generator.
        /// </summary>
        public int IndexFromContainer(DependencyObject container)
        {
            return _containers.IndexOf(container);
        }
        #endregion
    }

    /// <summary>
    /// Provides data for <see cref="ItemContainerGenerator.ItemsChanged"/>.
    /// </summary>
    public class ItemsChangedEventArgs : EventArgs
    {
        internal ItemsChangedEventArgs(NotifyCollectionChangedAction action, GeneratorPosition position, int itemCount, int itemUICount)
        {
            Action = action;
            Position = position;
            ItemCount = itemCount;
            ItemUICount = itemUICount;
        }

        /// <summary>Gets what happened to the items.</summary>
        public NotifyCollectionChangedAction Action { get; private set; }

        /// <summary>Gets where it happened.</summary>
        public GeneratorPosition Position { get; private set; }

        /// <summary>Gets how many items it concerns.</summary>
        public int ItemCount { get; private set; }

        /// <summary>Gets how many containers it concerns.</summary>
        public int ItemUICount { get; private set; }
    }
}
