using System;

namespace C1.Web.iPhone.C1CoverFlow
{
	/// <summary>
	/// A collection of <see cref="C1.Web.iPhone.C1CoverFlow.C1Cover" /> objects.
	/// </summary>
	public class C1CoverCollection : C1ObservableItemCollection<C1CoverFlow, C1Cover>, IJsonEmptiable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:C1.Web.iPhone.C1CoverFlow.C1CoverCollection"/> class.
		/// </summary>
		/// <param name="owner">Owner <see cref="T:C1.Web.iPhone.C1CoverFlow"/> object.</param>
		public C1CoverCollection(C1CoverFlow owner)
			: base(owner)
		{
		}

		#region Methods

		/// <summary>
		/// Removes all collection items.
		/// </summary>
		public void Clear()
		{
			// Clears the items through the base collection.
			ClearItems();
		}

		/// <summary>
		/// Adds the <see cref="C1.Web.iPhone.C1CoverFlow.C1Cover" /> object to the collection.
		/// </summary>
		/// <param name="child">
		/// A <see cref="C1.Web.iPhone.C1CoverFlow.C1Cover" /> object that represents the object to add.
		/// </param>
		public void Add(C1Cover child)
		{
			// Null is ignored silently, but Insert and Remove do not check for it.
			if (child == null)
				return;
			Insert(this.Count, child);
		}

		/// <summary>
		/// Inserts the <see cref="C1.Web.iPhone.CoverFlow.C1Cover" /> object to the collection.
		/// </summary>
		/// <param name="index">Value indicating position of inserting.</param>
		/// <param name="child">A <see cref="C1.Web.iPhone.C1CoverFlow.C1Cover" /> object that represents the object to insert.</param>
		public void Insert(int index, C1Cover child)
		{
			// The owner is set before insertion so Index and sizing work at once. A null child
			// throws here.
			child.SetOwner(Owner);

			// In an empty collection the child always goes to slot 0, whatever index was asked
			// for.
			if (this.Count == 0)
			{
				InsertItem(0, child);
				return;
			}

			InsertItem(index, child);
		}

		/// <summary>
		/// Removes the specified object from the collection,
		/// </summary>
		/// <param name="child"><see cref="C1.Web.iPhone.C1CoverFlow.C1Cover" /> object to remove.</param>
		public void Remove(C1Cover child)
		{
			// A child not in the collection gives IndexOf -1 and is passed on to RemoveItem as is.
			RemoveAt(this.IndexOf(child));
		}

		/// <summary>
		/// Removes the item at the specified index.
		/// </summary>
		/// <param name="index">Item index.</param>
		public void RemoveAt(int index)
		{
			RemoveItem(index);
		}

		/// <summary>
		/// Gets a value indicating if the collection is empty.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return this.Count <= 0;
			}
		}

		#endregion
	}
}
