/*
 * Keeps rows newly added to a view in insertion order while they are pending primary rows. Adding
 * a row marks it pending, reports Add to the owning view, and removes it again when the row is
 * unpinned. Removing reports Remove only if the row was actually present, so a second removal
 * raises nothing.
 */
using System.Collections.Generic;

namespace C1.LiveLinq.LiveViews.SelectMany
{
	using System.Collections;
	using System.Linq;

	internal class TempNewRows<T> : IEnumerable<ViewRow<T>>
	{
		protected LinkedList<ViewRow<T>> _rows;
		private ViewImpl<T> _view;

		public TempNewRows(ViewImpl<T> view)
		{
			_view = view;
			_rows = new LinkedList<ViewRow<T>>();
		}

		public int Count
		{
			get { return _rows.Count; }
		} 

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<ViewRow<T>> GetEnumerator()
		{
			return _rows.GetEnumerator();
		}

		public void Add(ViewRow<T> row)
		{
			_rows.AddLast(row);
			row.MarkAsPendingPrimaryRow();
			_view.OnChanged(row, RowChangeType.Add);
			// A handler is attached on every Add, so a row added twice also subscribes twice.
			row.Unpinning += (s, e) => Remove((ViewRow<T>)s);
		}

		public void Remove(ViewRow<T> row)
		{
			if (_rows.Remove(row))
			{
				_view.OnChanged(row, RowChangeType.Remove);
			} 
		}

		public void RemoveRowsWithDetachedSources()
		{
			// Copies the rows to a list first, because Remove changes the linked list during the
			// loop.
			foreach (var row in this.ToList())
			{
				if (row.GetUpdateTarget().RowStateInternal == ViewRowState.Detached)
				{
					Remove(row);
				}
			}
		}
	}
}
