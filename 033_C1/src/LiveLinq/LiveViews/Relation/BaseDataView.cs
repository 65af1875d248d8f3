/*
 * Materializes one row for each item of an observable source and serves them as a view with no
 * upstream views. An order gives a sorted list; without one the rows are kept in a set. Changes to
 * the materialized rows become row changes raised by the view. Add, delete and clear go through a
 * lazily created updater. If the innermost list behind the source, found by unwrapping list
 * adapters, is an IEditableCollectionView, the edits go through that view's add, edit and remove
 * calls; otherwise they act on the materialized rows directly.
 */
namespace C1.LiveLinq.LiveViews.Relation {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using Trace = C1.LiveLinq.Trace;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using C1.LiveLinq.Optimization.LogicalOperators;
	using System.Collections;
	using C1.LiveLinq.Utils;
	using C1.LiveLinq.LiveViews.SelectMany;
	using C1.LiveLinq.Optimization;
	using SmartAssembly.Attributes;
	using PropertyDescriptorCollection = C1.LiveLinq.PropertyDescriptorCollection;

	internal abstract class BaseDataView<T> : ViewImpl<T> {
		/// <summary>
		/// Being constant false, this leaves the trace in Delete switched off.
		/// </summary>
		const bool Tracing = false;

		protected IObservableSource<T> _source;
		protected Materialized<T, ViewRow<T>> _rows;

        private ItemFactory<T> _itemFactory;
        [DoNotObfuscate]
        internal SourceUpdater _updater;

        /// <summary>
        /// Created on first use as a decorator over the source, unless UseItemFactory has already
        /// set a factory.
        /// </summary>
        [DoNotObfuscate, DoNotPrune]
        internal ItemFactory<T> ItemFactory
        {
            get
            {
                return _itemFactory ?? (_itemFactory = new ItemFactoryDecorator<T>() { Source = _source });
            }
        }

	    /// <summary>
	    /// When the provider returns null, the current factory stays in place; if none was set, the
	    /// default is still created lazily.
	    /// </summary>
	    internal override void UseItemFactory(IItemFactoryProvider provider)
	    {
            var factory = provider.Provide<T>();
            if (factory != null) _itemFactory = factory;
        }

	    /// <summary>
	    /// Follows OriginalList through nested IListAdapter wrappers until it reaches an object
	    /// that is not an adapter, or an adapter with a null OriginalList. The result may be the
	    /// source itself.
	    /// </summary>
	    private object GetSourceList()
        {
            object current = _source;
            while (true)
            {
                IListAdapter adapter = current as IListAdapter;
                if (adapter == null || adapter.OriginalList == null) break;
                current = adapter.OriginalList;
            }
            return current;
        }

        internal override bool ProducesNewRows { get { return true; } }

		/// <summary>
		/// Each row is created by CreateRow, which ties it to this view, and is keyed back to its
		/// item by x.Item.
		/// </summary>
		protected BaseDataView(IObservableSource<T> source, ViewOrder? order, bool isUpdateTarget)
			: base(isUpdateTarget)
		{
			_source = source;
		    if (order.HasValue)
		    {
                _rows = new MaterializedList<T, ViewRow<T>>(source, CreateRow, x => x.Item, OperatorOrder.For(order.Value), true);
		    }
		    else
		    {
                _rows = new MaterializedSet<T, ViewRow<T>>(source, CreateRow, x => x.Item, true);
		    }
		}
		/// <summary>
		/// Initializing fills the rows, so the view counts as built once initialized.
		/// </summary>
		protected override bool IsBuiltAfterInitialization { get { return true; } }
		protected override void Initialize()
		{
			// The rows are filled before the Changed handler is attached.
			_rows.Init();

			_rows.Changed += rows_Changed;
			base.Initialize();
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			_rows.Changed -= rows_Changed;
		}
        protected override PropertyDescriptorCollection CreateItemPropertyCollection()
        {
            return TypeInfo.GetProperties<T>();
        }
		public override OperatorType OpType { get { return OperatorType.Relation; } }

		public override bool IsDeletedStateAvailable { get { return DeletedStateOf<T>.IsAvailable(_source); } }
		protected override IEnumerator<ViewRow<T>> GetEnumeratorCore()
		{
			return _rows.GetEnumerator();
		}
	    protected void rows_Changed(object sender, SourceChangeEventArgs<ViewRow<T>> e)
	    {
            OnChanged(RowChange<T>.From(e));
        }

		protected override int GetCount()
		{
			return _rows.Count;
		}

	    protected override void RebuildCore()
		{
			_rows.Rebuild();
		}

		/// <summary>
		/// With no upstream views, a view that is not initialized is initialized and built, an
		/// initialized or built view rebuilds its rows, and any other state throws.
		/// </summary>
		public override void RebuildRecursive()
		{
			CheckDisposed();

			switch (_state)
			{
				case ViewState.NotInitialized:
					EnsureInitialized(build: true);
					break;
				case ViewState.Initialized:
				case ViewState.Built:
					_rows.Rebuild();
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		internal override bool MaintainFromLogs()
		{
			return false;
		}

        protected ViewRow<T> CreateRow(T item)
        {
            var row = new BaseDataRow<T>(item, this);
            return row;
        }

        public override Func<T> CreateNewItem { get { return ItemFactory.Create; } }

        /// <summary>
        /// Created once and cached. CreateUpdater initializes the view first, without building it,
        /// before it inspects the source list.
        /// </summary>
        internal SourceUpdater Updater
        {
            get { return _updater ?? (_updater = CreateUpdater()); }
        }

        public SourceUpdater CreateUpdater()
        {
            EnsureInitialized(false);
            var current = GetSourceList();
            if (current is IEditableCollectionView)
            {
                return new CollectionViewUpdater(this, (IEditableCollectionView) current);
            }
            return new SourceUpdater(this);
        }

        /// <summary>
        /// Nothing happens if the row is not one of this view's rows; a row of another type casts
        /// to null and is not found. Otherwise a Modify change is raised for the row. Its index is
        /// sent when item ordinals are enabled and the rows form an IList, and -1 is sent
        /// otherwise.
        /// </summary>
        internal override void OnRowUnpinning(ViewRow rawRow)
        {
            var row = rawRow as BaseDataRow<T>;
            if (!_rows.Contains(row)) return;

            int index = -1;
            if (_provideItemOrdinals)
            {
                var list = _rows as IList;
                if (list != null) index = list.IndexOf(row);
            }
            rows_Changed(_rows, new SourceChangeEventArgs<ViewRow<T>>(row, SourceChangeType.Modify, index));
        }

        public override bool CanAddNew
        {
            get { return Updater.CanAddNew; }
        }

        internal override void PrepareForAddNew()
        {
            Updater.PrepareForAdd();
        }

        protected override void AddNewCore(ItemAddingOutput output)
        {
            Updater.AddNew(output);
        }

        public override bool CanDelete
        {
            get { return Updater.CanDelete; }
        }

        public override void Delete(ViewRow row)
        {
            Updater.Delete(row);
        }

        public override bool CanClear
        {
            get { return Updater.CanClear; }
        }

        public override void Clear()
        {
            Updater.Clear();
        }

		/// <summary>
		/// The default updater edits the materialized rows directly and offers no pinning. Adding
		/// needs writable rows and a factory that can create items.
		/// </summary>
		[DoNotPruneType, DoNotObfuscateType]
        internal class SourceUpdater
        {
            protected readonly BaseDataView<T> _owner;

            public SourceUpdater(BaseDataView<T> owner)
            {
                _owner = owner;
            }

            public virtual void PrepareForAdd()
            {
            }

            public virtual bool CanAddNew
            {
                get { return !_owner._rows.IsReadOnly && _owner.ItemFactory.CanCreate; }
            }

            public virtual void AddNew(ItemAddingOutput output)
            {
                // No Commit or Cancel callbacks are set on output, so the new item is final once
                // added.
                var item = _owner.ItemFactory.Create();
                _owner._rows.Add(item);
            }

            internal virtual void TryPin(ViewRow row)
            {
            }

            internal virtual void TryUnpin(ViewRow row)
            {
            }

            public virtual bool CanDelete
            {
                get { return !_owner._rows.IsReadOnly; }
            }

            public virtual void Delete(ViewRow row)
            {
                Trace.WriteLineIf(Tracing, "Deleting row {0}", row);
                // The row must be a BaseDataRow<T>, or the cast throws.
                var r = (BaseDataRow<T>) row;
                _owner._rows.Remove(r);
            }

            public virtual bool CanClear
            {
                get { return !_owner._rows.IsReadOnly; }
            }

            public virtual void Clear()
            {
                _owner._rows.Clear();
            }
        }

	    /// <summary>
	    /// Routes edits through an IEditableCollectionView, so adds and edits follow that view's
	    /// pending-add and pending-edit steps.
	    /// </summary>
	    class CollectionViewUpdater : SourceUpdater
	    {
	        private IEditableCollectionView _view;

	        public CollectionViewUpdater(BaseDataView<T> owner, IEditableCollectionView view) : base(owner)
	        {
	            _view = view;
	        }

            public override bool CanAddNew
            {
                get { return _view.CanAddNew; }
            }

            /// <summary>
            /// The pending add item is captured. Commit and Cancel act only while that item is
            /// still the view's current add item, so they do nothing once it has been committed,
            /// cancelled or replaced by another add.
            /// </summary>
            public override void AddNew(ItemAddingOutput output)
            {
                _view.AddNew();
                var item = _view.CurrentAddItem;
                output.Commit = () =>
                {
                    if (_view.CurrentAddItem == item)
                    {
                        _view.CommitNew();
                    }
                };
                output.Cancel = () =>
                {
                    if (_view.CurrentAddItem == item)
                    {
                        _view.CancelNew();
                    }
                };
            }

            /// <summary>
            /// Pinning opens an edit on the row's item. Unpinning commits only if that same item is
            /// still the one being edited.
            /// </summary>
            internal override void TryPin(ViewRow row)
            {
                _view.EditItem(row.ValueInternal);
            }

            internal override void TryUnpin(ViewRow row)
            {
                if (Equals(row.ValueInternal, _view.CurrentEditItem))
                {
                    _view.CommitEdit();
                }
            }

            public override bool CanDelete
            {
                get { return _view.CanRemove; }
            }

            /// <summary>
            /// The item is removed by value, not by row.
            /// </summary>
            public override void Delete(ViewRow row)
            {
                _view.Remove(row.ValueInternal);
            }
        }
    }
}
