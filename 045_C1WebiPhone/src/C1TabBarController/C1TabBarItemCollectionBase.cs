#region Using Directives

using System.Web.UI;

#if !MODULE
using C1.Framework;
#endif
#endregion

namespace C1.Web.iPhone.C1TabBarController
{
	/// <summary>
	/// Represents a collection of <see cref="C1TabBarItem"/> objects.
	/// </summary>
	public class C1TabBarItemCollectionBase : C1ObservableItemCollection<C1TabBarControllerBase,C1TabBarItemBase>
	{
		/// <summary>
		/// Initializes a new instance of <see cref="C1TabBarItemCollectionBase"/> class.
		/// </summary>
		/// <param name="owner">
		/// An owner of the collection.
		/// </param>
		public C1TabBarItemCollectionBase( C1TabBarControllerBase owner )
			: base( owner )
		{
		}

		/// <summary>
		/// Inserts an item into the collection at the specified index.
		/// </summary>
		/// <param name="index">
		/// The zero-based index at which item should be inserted.
		/// </param>
		/// <param name="item">
		/// The object to insert.
		/// </param>
		protected override void InsertItem( int index, C1TabBarItemBase item )
		{
			item.SetOwner( this.Owner );

			base.InsertItem( index, item );
		}

		/// <summary>
		/// Removes the item at the specified index of the collection and
		/// sets a new value for that item.
		/// </summary>
		/// <param name="index">
		/// The zero-based index of the item to set.
		/// </param>
		/// <param name="item">
		/// The object to store in the collection.
		/// </param>
		protected override void SetItem( int index, C1TabBarItemBase item )
		{
			item.SetOwner( this.Owner );

			base.SetItem( index, item );
		}
	}
}
