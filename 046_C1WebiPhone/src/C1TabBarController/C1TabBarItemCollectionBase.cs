using System;
using System.Web;

namespace C1.Web.iPhone.C1TabBarController
{
	/// <summary>
	/// Keeps each item's owner set, so that Index, Selected and the owner's height work for the
	/// item.
	/// </summary>
	public class C1TabBarItemCollectionBase : C1ObservableItemCollection<C1TabBarControllerBase, C1TabBarItemBase>
	{
		public C1TabBarItemCollectionBase(C1TabBarControllerBase owner)
			: base(owner)
		{
		}

		/// <summary>
		/// Inserts the specified item at the specified index
		/// and assigns the collection owner to it.
		/// </summary>
		/// <param name="index">Index at which the item is inserted.</param>
		/// <param name="item">The item to insert.</param>
		protected override void InsertItem(int index, C1TabBarItemBase item)
		{
			// The owner is set before the base insert, so any code that runs during insertion
			// already sees a valid Index.
			item.SetOwner(this.Owner);
			base.InsertItem(index, item);
		}

		protected override void SetItem(int index, C1TabBarItemBase item)
		{
			item.SetOwner(this.Owner);
			base.SetItem(index, item);
		}
	}
}
