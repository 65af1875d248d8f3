/*
 * Keeps property-change subscriptions in step with a view's items. It subscribes to every item on
 * construction. After that, Maintain applies each row change: it starts listening for added items,
 * stops for removed ones, swaps on replace, and resubscribes everything on reset. Changes reported
 * by the base listener are re-raised through Changed, with the sender cast to the item.
 */
using System;
using System.Collections.Generic;
using C1.LiveLinq.Listeners;

namespace C1.LiveLinq.LiveViews {
	internal class ViewItemListener<T> {
		private readonly IPropertyChangeListener<T> _baseListener;
		private readonly IEnumerable<T> _items;

		public ViewItemListener(IEnumerable<T> items, IPropertyChangeListener<T> baseListener) {
			_items = items;
			_baseListener = baseListener;
			_baseListener.PropertyChanged += (s, e) => Changed((T)s);

			Reset();
		}

		/// <summary>
		/// This event is triggered whenever a property of any items start listening on has changed.
		/// </summary>
		public event Action<T> Changed = item => { };

		void StartListening(T item) {
			_baseListener.StartListening(item);
		}
		void StopListening(T item) {
			_baseListener.StopListening(item);
		}
		private void Clear() {
			_baseListener.Clear();
		}
		/// <summary>
		/// Drops every subscription, then subscribes to each item currently in the sequence.
		/// </summary>
		void Reset() {
			Clear();
			foreach (T item in _items) {
				StartListening(item);
			}
		}

		public void Maintain(RowChange<T> change) {
			// With no row the item is default(T). Add and Remove then do nothing, while Replace
			// can still stop listening to the alternative item.
			T item = change.Row == null ? default(T) : (T)change.Row.GetValueWithoutMaintenance();
			switch (change.Type) {
				case RowChangeType.Add:
					if (item == null) break;
					StartListening(item);
					break;
				case RowChangeType.Remove:
					if (item == null) break;
					StopListening(item);
					break;
				case RowChangeType.Replace:
					if (change.AlternativeItem != null) {
						StopListening(change.AlternativeItem);
					}
					if (item == null) break;
					StartListening(item);
					break;
				case RowChangeType.Reset:
					Reset();
					break;
				default:
					break;
			}
		}
	}
}
