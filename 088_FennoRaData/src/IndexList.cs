using System.Collections.Generic;

namespace FennoRa.Data
{
	// A sorted list that inserts items at their binary search position
	// and skips items that are already in the list.
  internal class IndexList<T> : List<T>, IIndexList
  {
		/// <summary>
		/// Keeps the list sorted and without duplicates; the complement of BinarySearch's negative
		/// result gives the insertion point, e.g. ~(-3) = 2.
		/// </summary>
		private bool InsertItem(T item)
		{
			int index = BinarySearch(item);
			if (index < 0)
			{
				index = ~index;
				Insert(index, item);
				return true;
			}

			// already there
			return false;
		}
		public bool InsertItem(object item)
		{
			// Throws if the item is not of type T.
			return InsertItem((T)item);
		}
  }
}
