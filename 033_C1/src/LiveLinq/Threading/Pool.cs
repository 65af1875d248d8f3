/*
 * Keeps a short list of reusable items that report when they become free or busy. Get hands back
 * the most recently freed item, or builds and subscribes a new one from the factory. The items'
 * IsFreeChanged events, not Get, add an item to the free list or remove it. Once the list holds
 * maxPoolSize items, a freed item is unsubscribed and no longer tracked.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace C1.LiveLinq.Threading
{
	class Pool<T> where T : IPoolItem
	{
		private readonly Func<T> _factory;
		private readonly int _maxSize;
		private List<T> _freeItems;

		public Pool(Func<T> factory)
			: this(factory, 4)
		{
		}

		// ReSharper disable once MemberCanBePrivate.Local
		public Pool(Func<T> factory, int maxPoolSize)
		{
			_factory = factory;
			_maxSize = maxPoolSize;
			_freeItems = new List<T>(maxPoolSize);
		}

		public T Get()
		{
			lock (_freeItems)
				if (_freeItems.Count > 0)
					return _freeItems.Last();

			var newThreadState = _factory();
			newThreadState.IsFreeChanged += item_IsFreeChanged;
			return newThreadState;
		}

		private void item_IsFreeChanged(object sender, EventArgs e)
		{
			var item = (T)sender;

			// ReSharper disable once InconsistentlySynchronizedField
			int index;
			lock (_freeItems)
				if (item.IsFree)
				{
					if (_freeItems.Count < _maxSize)
						_freeItems.Add(item);
					else
						item.IsFreeChanged -= item_IsFreeChanged;
				}
				else
				{
					index = _freeItems.LastIndexOf(item);
					_freeItems.RemoveAt(index);
				}
		}
	}
}
