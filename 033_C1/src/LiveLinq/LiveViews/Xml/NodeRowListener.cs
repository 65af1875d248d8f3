/*
 * Keeps one change subscription per view row on the annotation of that row's item, and forwards
 * each change with its row to a single callback. Each subscription is stored with its annotation
 * so it can be removed one row at a time or all at once.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace C1.LiveLinq.LiveViews.Xml
{
	internal class NodeRowListener<T> where T : XObject
	{
		private readonly Action<ViewRow<T>, NodeChange> _changed;
		private Dictionary<ViewRow<T>, RowHandlers> _handlers;

		public NodeRowListener(Action<ViewRow<T>, NodeChange> changed)
		{
			_changed = changed;
		}

		/// <summary>
		/// Subscribing the same row twice throws, since the dictionary rejects duplicate keys.
		/// </summary>
		public void StartListening(ViewRow<T> row)
		{
			if (_handlers == null) _handlers = new Dictionary<ViewRow<T>, RowHandlers>();
			var t = row.Item.GetAnnotation();
			var r = t.ChangeEvents.Add((s, chng) => { _changed(row, chng); });
			_handlers.Add(row, new RowHandlers(t, r));
		}

		public void StopListening(ViewRow<T> row)
		{
			if (_handlers == null) return;
			// Unregisters the row's handler from the annotation and forgets the row.
			RowHandlers h;
			if (_handlers.TryGetValue(row, out h))
				h.Annotation.ChangeEvents.Remove(h.Handlers);
			// Does nothing for a row that was never subscribed.
			_handlers.Remove(row);
		}

		/// <summary>
		/// Unsubscribes every row but keeps the dictionary, so the listener can be used again.
		/// </summary>
		public void Clear()
		{
			if (_handlers != null)
			{
				foreach (var handler in _handlers.Values)
					handler.Annotation.ChangeEvents.Remove(handler.Handlers);
				_handlers.Clear();
			}
		}

		private struct RowHandlers
		{
			public readonly Annotation Annotation;
			public readonly ChangeHandlerRef<NodeChange> Handlers;

			public RowHandlers(Annotation annotation, ChangeHandlerRef<NodeChange> handlers)
			{
				this.Annotation = annotation;
				Handlers = handlers;
			}
		}
	}
}
