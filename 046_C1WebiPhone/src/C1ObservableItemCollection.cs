/*
 * Wraps a list so that each insert, removal, replacement or clear raises a matching event after
 * the underlying list has changed. Handlers for all four events are kept in one EventHandlerList,
 * each under its own static key object, so only events with subscribers take up storage. The base
 * Collection routes Add, Insert, Remove, the indexer setter and Clear through the four overrides
 * here. Each override first changes the list, then looks up and invokes the handler for its key.
 * The owner is fixed at construction; this class only exposes it and never uses it.
 */
namespace C1.Web.iPhone
{
	using System;
	using System.ComponentModel;
	using System.Collections.ObjectModel;


	public class C1ObservableItemCollection<TOwner, TItem>
		: Collection<TItem>
	{
		/// <summary>
		/// Shared keys into events_; only reference identity tells the four handler slots apart.
		/// </summary>
		private static readonly object CollEventItemAdded = new object();
		private static readonly object CollEventItemRemoved = new object();
		private static readonly object CollEventCleared = new object();
		private static readonly object CollEventItemReplaced = new object();
		private TOwner owner_;
		private EventHandlerList events_ = new EventHandlerList();

		public class CollectionChangedEventArgs : EventArgs
		{
			private ChangeType _changeType;
			private object _item;
			private int _index;

			internal CollectionChangedEventArgs(ChangeType type, object item, int index)
			{
				_changeType = type;
				_item = item;
				_index = index;
			}
			public ChangeType ChangeType
			{
				get
				{
					return _changeType;
				}
			}
			public object Item
			{
				get
				{
					return _item;
				}
			}
			public int Index
			{
				get
				{
					return _index;
				}
			}
		}

		public enum ChangeType { Added, Removed, Replaced, Cleared };
		public delegate void CollectionChangedEventHandler(object sender, CollectionChangedEventArgs e);		


		public C1ObservableItemCollection(TOwner owner){ owner_ = owner; }
		[Browsable(false)]
		public TOwner Owner { get { return owner_; } }


		[LocalizedDescription("C1ObservableCollection.Count")]
		[Browsable(false)]
		public int Count
		{
			get
			{
				return base.Count;
			}
		}

		protected EventHandlerList Events { get { return events_; } }

		public event CollectionChangedEventHandler ItemReplaced
		{
			add
			{
				Events.AddHandler(CollEventItemReplaced, value);
			}
			remove
			{
				Events.RemoveHandler(CollEventItemReplaced, value);
			}
		}

		public event CollectionChangedEventHandler ItemRemoved
		{
			add
			{
				Events.AddHandler(CollEventItemRemoved, value);
			}
			remove
			{
				Events.RemoveHandler(CollEventItemRemoved, value);
			}
		}

		public event CollectionChangedEventHandler ItemAdded
		{
			add
			{
				Events.AddHandler(CollEventItemAdded, value);
			}
			remove
			{
				Events.RemoveHandler(CollEventItemAdded, value);
			}
		}

		public event CollectionChangedEventHandler Cleared
		{
			add
			{
				Events.AddHandler(CollEventCleared, value);
			}
			remove
			{
				Events.RemoveHandler(CollEventCleared, value);
			}
		}


		#region Collection overrides
		protected override void InsertItem(int index, TItem item)
		{
			// The list changes first, so handlers already see the new item in place; if
			// base.InsertItem throws, no event is raised.
			base.InsertItem(index, item);
			CollectionChangedEventHandler eh = Events[CollEventItemAdded] as CollectionChangedEventHandler;
			if (eh != null)
				eh(this, new CollectionChangedEventArgs(ChangeType.Added, item, index));
		}

		protected override void RemoveItem(int index)
		{
			// Read the item before removal, because afterwards the index no longer points to it;
			// the event reports the removed item and its former index.
			TItem item = base[index];

			base.RemoveItem(index);

			CollectionChangedEventHandler eh = Events[CollEventItemRemoved] as CollectionChangedEventHandler;
			if (eh != null)
				eh(this, new CollectionChangedEventArgs(ChangeType.Removed, item, index));
		}

		protected override void ClearItems()
		{
			base.ClearItems();

			// A clear has no single item or position, so the event carries null and -1.
			CollectionChangedEventHandler eh = Events[CollEventCleared] as CollectionChangedEventHandler;
			if (eh != null)
				eh(this, new CollectionChangedEventArgs(ChangeType.Cleared, null, -1));
		}

		protected override void SetItem(int index, TItem item)
		{
			base.SetItem(index, item);

			// The event reports the new item at index; handlers are not given the item it
			// replaced.
			CollectionChangedEventHandler eh = Events[CollEventItemReplaced] as CollectionChangedEventHandler;
			if (eh != null)
				eh(this, new CollectionChangedEventArgs(ChangeType.Replaced, item, index));
		}

		#endregion
	}
}
