namespace C1.Web.iPhone.C1NavigationList
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Collections.Generic;

	/// <summary>
	/// Represents the collection of <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/> objects.
	/// </summary>
	public class C1NavigationListOptionItemCollection : IList<C1NavigationListOptionItem>, System.Collections.IList
	{
		/// <summary>
		/// This is the owner's general item collection, not a private list, so this collection
		/// holds no items of its own.
		/// </summary>
		private C1NavigationListItemCollection _owner;

		/// <summary>
		///     Constructor.
		/// </summary>
		/// <param name="owner">
		///     The <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionListItem"/> object owns this collection.
		/// </param>
		public C1NavigationListOptionItemCollection(C1NavigationListOptionListItem owner)
		{
			// Null is rejected here because the next line reads owner.Items and would fail without
			// a clear message.
			if(owner == null)
			{
				throw new HttpException("owner parameter for C1NavigationListOptionItemCollection can not be null");
			}
			// Every member below forwards to this shared collection, so any change here is seen
			// through the owner's Items, and the reverse is also true.
			_owner = owner.Items;
		}


		/// <summary>
		///     Determines the index of a specific item in the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItemCollection"/> collection.
		/// </summary>
		/// <param name="item">
		///     The <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/> object to locate in the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItemCollection"/> collection. 
		/// </param>
		/// <returns>
		///     The index of item if found in the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItemCollection"/> collection; otherwise, -1.
		/// </returns>
		public int IndexOf(C1NavigationListOptionItem item)
		{
			// Lookups search the whole shared collection, so an index counts every item it holds,
			// not only option items.
			return _owner.IndexOf(item);
		}

		/// <summary>
		/// Inserts an item to the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItemCollection"/> at the specified index.
		/// </summary>
		/// <param name="index">
		/// The zero-based index at which item should be inserted.
		/// </param>
		/// <param name="item">
		///     The <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/> object to insert into the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItemCollection"/> collection. 
		/// </param>
		public void Insert(int index, C1NavigationListOptionItem item)
		{
			_owner.Insert(index, item);
		}

		/// <summary>
		/// Removes the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/> item at the specifed index.
		/// </summary>
		/// <param name="index">
		/// The zero-based index of the item to remove.
		/// </param>
		public void RemoveAt(int index)
		{
			_owner.RemoveAt(index);
		}

		/// <summary>
		///		Gets or sets the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/> item at the specified index.
		/// </summary>
		/// <param name="index">
		///		The zero-based index of the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/> item to get or set.
		/// </param>
		/// <returns>
		///		The <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/> at the specified index.
		/// </returns>
		public C1NavigationListOptionItem this[int index]
		{
			get
			{
				// The cast throws InvalidCastException if the shared collection holds an item at
				// this index that is not a C1NavigationListOptionItem.
				return (C1NavigationListOptionItem)_owner[index];
			}
			set
			{
				_owner[index] = value;
			}
		}
		
		/// <summary>
		///     Adds an item under <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItemCollection"/> collection with associated <paramref name="item"/> object that can be processed by the C1NavigationList control.
		/// </summary>
		/// <param name="item">
		///      A <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListItem"/>, which specifies the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/> object to be added to the object collection.
		/// </param>
		public void Add(C1NavigationListOptionItem item)
		{
			_owner.Add(item);
		}
		
		/// <summary>
		///     Removes all <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/> objects from current <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItemCollection"/> collection.
		/// </summary>
		public void Clear()
		{
			_owner.Clear();
		}

		/// <summary>
		///     Determines whether a specific value is in <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItemCollection"/> collection.
		/// </summary>
		/// <param name="item">
		///     A <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/>, which specifies the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/> object to locate in the object collection.
		/// </param>
		/// <returns>
		///     <b>true</b> if item is found in the collection; otherwise, <b>false</b>.
		/// </returns>
		public bool Contains(C1NavigationListOptionItem item)
		{
			return _owner.Contains(item);
		}

		/// <summary>
		/// Copys all of the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/> items to a compatible one-dimensional Array,         
		///      starting at the specified index of the target array.
		/// </summary>
		/// <param name="array">
		///      A <see cref="System.Array"/>, which specifies the one-dimensional Array that is the destination of the 
		///                      <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/> items copied from <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItemCollection"/>. 
		/// </param>
		/// <param name="arrayIndex">
		///      A <see cref="int"/>, which specifies the zero-based index in array at which copying begins.
		/// </param>
		public void CopyTo(C1NavigationListOptionItem[] array, int arrayIndex)
		{
			_owner.CopyTo(array, arrayIndex);
		}

		/// <summary>
		///		Gets the number of items in the  <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItemCollection"/> collection.
		/// </summary>
		/// <returns>
		///     The number of <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/> items in the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItemCollection"/> collection.
		/// </returns>
		public int Count
		{
			get
			{
				return _owner.Count;
			}
		}

		/// <summary>
		///		Gets a value that indicates whether the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItemCollection"/> is read-only. 
		/// </summary>
		/// <returns>
		///		<b>true</b> if the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItemCollection"/> collection is read-only; otherwise, <b>false</b>.
		///	</returns>
		public bool IsReadOnly
		{
			get
			{
				// The cast selects the generic ICollection implementation of the shared
				// collection.
				return ((ICollection<C1NavigationListItem>)_owner).IsReadOnly;
			}
		}
		
		/// <summary>
		///     Removes the first occurrence of <paramref name="item"/> from the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItemCollection"/> collection.
		/// </summary>
		/// <param name="item">
		///     A <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/>, which specifies the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/> object to be removed from the object collection.
		/// </param>
		/// <returns>
		///     <b>true</b> if item was successfully removed from <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItemCollection"/> collection; otherwise, <b>false</b>. This method also returns <b>false</b> if item is not found in the collection.
		/// </returns>
		public bool Remove(C1NavigationListOptionItem item)
		{
			// The cast selects the generic ICollection Remove, which returns false when the item
			// is absent instead of throwing.
			return ((ICollection<C1NavigationListItem>)_owner).Remove(item);
		}

		/// <summary>
		///		Returns an enumerator that iterates through the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItemCollection"/> collection.
		/// </summary>
		/// <returns>
		///		An <see cref="System.Collections.IEnumerator"/> that can be used to iterate through the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItemCollection"/>.
		/// </returns>
		public IEnumerator<C1NavigationListOptionItem> GetEnumerator()
		{
			// Each item of the shared collection is cast to an option item as it is returned.
			for (int i = 0; i < _owner.Count; i++)
			{
				yield return (C1NavigationListOptionItem)_owner[i];
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// The non-generic enumerator yields the shared items unchanged, with no cast.
			return _owner.GetEnumerator();
		}

		/// <summary>
		///     Copies the items to an <see cref="System.Array"/>, starting at the specified index.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			((System.Collections.ICollection)_owner).CopyTo(array, index);
		}

		/// <summary>
		///     Gets a value indicating whether access to the collection is synchronized.
		/// </summary>
		public bool IsSynchronized
		{
			get
			{
				return ((System.Collections.ICollection)_owner).IsSynchronized;
			}
		}

		/// <summary>
		///     Gets an object that can be used to synchronize access to the collection.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return ((System.Collections.ICollection)_owner).SyncRoot;
			}
		}

		/// <summary>
		///     Adds an object to the collection.
		/// </summary>
		public int Add(object value)
		{
			// Non-generic calls go straight to the shared list without checking the type, so any
			// value the shared list accepts ends up here too.
			return ((System.Collections.IList)_owner).Add(value);
		}

		/// <summary>
		///     Determines whether the collection contains the specified object.
		/// </summary>
		public bool Contains(object value)
		{
			return ((System.Collections.IList)_owner).Contains(value);
		}

		/// <summary>
		///     Determines the index of the specified object in the collection.
		/// </summary>
		public int IndexOf(object value)
		{
			return ((System.Collections.IList)_owner).IndexOf(value);
		}

		/// <summary>
		///     Inserts an object into the collection at the specified index.
		/// </summary>
		public void Insert(int index, object value)
		{
			((System.Collections.IList)_owner).Insert(index, value);
		}

		/// <summary>
		///     Gets a value indicating whether the collection has a fixed size.
		/// </summary>
		public bool IsFixedSize
		{
			get
			{
				return ((System.Collections.IList)_owner).IsFixedSize;
			}
		}

		/// <summary>
		///     Removes the first occurrence of the specified object from the collection.
		/// </summary>
		public void Remove(object value)
		{
			((System.Collections.IList)_owner).Remove(value);
		}

		/// <summary>
		/// Explicit implementation keeps the typed indexer as the public one, while IList callers
		/// still get object access.
		/// </summary>
		object System.Collections.IList.this[int index]
		{
			get
			{
				return ((System.Collections.IList)_owner)[index];
			}
			set
			{
				((System.Collections.IList)_owner)[index] = value;
			}
		}
	}
}
