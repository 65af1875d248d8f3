using System.Linq;

namespace System.ComponentModel
{
	/// <summary>
	/// Specifies what type of change has occurred to a collection's items.
	/// </summary>
	internal enum CollectionChangeAction
	{
		/// <summary>
		/// An item was added to the collection.
		/// </summary>
		Add = 1,
		/// <summary>
		/// An item was removed from the collection.
		/// </summary>
		Remove = 2,
		/// <summary>
		/// The collection has been completely reset.
		/// </summary>
		Refresh = 3,
	}
}
