/*
 * Extends IList with paired BeginSort/EndSort calls, an Items list, and lookup of an item's
 * property value by name.
 */
using System.Collections.Generic;

namespace C1.LiveLinq
{
	internal interface IDataBindableList<T> : IList<T>, ICollection<T>, IEnumerable<T>, System.Collections.IEnumerable
	{
		void BeginSort();

		void EndSort();

		IList<T> Items
		{
			get;
		}

		object GetPropertyValue(T item, string propertyName);
	}
}
