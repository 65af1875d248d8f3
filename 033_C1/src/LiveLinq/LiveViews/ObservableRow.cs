/*
 * Front end of a view. It holds the root operator, a typed observable row adapter and a
 * materialized row list, all set up at construction. The item adapter, the untyped row adapter and
 * the row collection are created lazily. Creating the row collection raises
 * RowCollectionInitialized. GroupViewFrontEnd uses that event to forward ViewRowAdding from a
 * group's row collection to the owning grouping view's collection, deferring the wiring until the
 * owner's collection exists.
 */
using System;

namespace C1.LiveLinq.LiveViews
{
	[SmartAssembly.Attributes.DoNotPruneType]
	[SmartAssembly.Attributes.DoNotObfuscateType]
	internal class ViewFrontEnd<T>
	{
		internal ViewImpl<T> RootOp { get; private set; }

		internal IObservableSource<ViewRow<T>> ObservableRootOp { get; private set; }
		internal MaterializedList<ViewRow<T>, ViewRow<T>> MaterializedRows { get; private set; }

		private IObservableSource<T> _observableItems;
		internal IObservableSource<T> ObservableItems
		{
			get
			{
				if (_observableItems == null)
				{
					// Created on first access and reused afterwards.
					_observableItems = new ObservableItemViewAdapter<T>(RootOp, true);
				}
				return _observableItems;
			}
		}

		private IObservableSource<ViewRow> _untypedObservableRootOp;
		internal IObservableSource<ViewRow> UntypedObservableRootOp
		{
			get
			{
				if (_untypedObservableRootOp == null)
				{
					_untypedObservableRootOp = new UntypedObservableRowViewAdapter<T>(RootOp, true);
				}
				return _untypedObservableRootOp;
			}
		}

		public ViewFrontEnd(ViewImpl<T> rootOp)
		{
			RootOp = rootOp;
			ObservableRootOp = new ObservableRowViewAdapter<T>(RootOp, true);
			MaterializedRows = CreateMaterializedList(Optimization.LogicalOperators.OperatorOrder.For(RootOp.OrderForNewOperators));
		}

		internal MaterializedList<ViewRow<T>, ViewRow<T>> CreateMaterializedList(Optimization.LogicalOperators.OperatorOrder order)
		{
			// The root is initialized before the materialized list attaches to its observable
			// adapter.
			RootOp.EnsureInitialized();
			var materializedRows = new MaterializedList<ViewRow<T>, ViewRow<T>>(ObservableRootOp, IdentityFunction<ViewRow<T>>.Delegate, IdentityFunction<ViewRow<T>>.Delegate, order, true);
			// Configured before Init() so the setting is in place when the list initializes.
			materializedRows._allowItemListening = false;
			materializedRows.Init();
			return materializedRows;
		}

		#region Wrappers

		[SmartAssembly.Attributes.DoNotPrune]
		[SmartAssembly.Attributes.DoNotObfuscate]
		internal View<T> ItemWrapper { get { return RootOp.Wrapper; } }

		private ViewRowCollection<T> _rowCollection;
		internal ViewRowCollection<T> RowCollection
		{
			get
			{
				if (_rowCollection == null)
				{
					_rowCollection = RootOp.Wrapper.CreateRowCollection();
					// The field is assigned before the event is raised, so handlers can read
					// RowCollection without creating it again.
					OnRowCollectionInitialized(EventArgs.Empty);
				}
				return _rowCollection;
			}
		}

		/// <summary>
		/// Indicates whether the row collection is initialized.  This allows us to avoid creation of the row collection to
		/// do things like merge changes.
		/// </summary>
		internal bool IsRowCollectionInitialized
		{
			get { return _rowCollection != null; }
		}

		internal event EventHandler RowCollectionInitialized;
		protected virtual void OnRowCollectionInitialized(EventArgs e)
		{
			var handler = RowCollectionInitialized;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		internal bool RowCollectionIsInitialized
		{
			get { return _rowCollection != null; }
		}

		#endregion Wrappers
	}
}

namespace C1.LiveLinq.LiveViews.Grouping
{
	internal class GroupViewFrontEnd<TSource, TKey, TElement> : ViewFrontEnd<TElement>
	{
		internal GroupViewFrontEnd(ViewImpl<TElement> rootOp) : base(rootOp)
		{
		}

		void WireRowCollection()
		{
			// Each row being added to this group's collection is re-announced on the owning
			// grouping view's collection.
			this.RowCollection.ViewRowAdding += (s, e) =>
			{
				var impl = (IGroupImpl)RootOp;
				var owner = (impl.Owner as GroupingView<TSource, TKey, TElement>);
				owner.FrontEnd.RowCollection.InvokeViewRowAdding(e.Row);
			};
		}

		protected override void OnRowCollectionInitialized(EventArgs e)
		{
			var impl = (IGroupImpl)RootOp;
			var owner = (impl.Owner as GroupingView<TSource, TKey, TElement>);
			if (owner == null)
				return;

			var frontEnd =    owner.FrontEnd;
			// If the owner's collection already exists, wiring happens now; otherwise it waits for
			// that collection's creation event, which avoids forcing the collection into
			// existence.
			if (frontEnd.RowCollectionIsInitialized)
			{
				WireRowCollection();
			}
			else
			{
				frontEnd.RowCollectionInitialized += (_1, _2) => WireRowCollection();
			}
			// Subscribers of this group's own event are notified after the forwarding is arranged.
			base.OnRowCollectionInitialized(e);
		}
	}
}
