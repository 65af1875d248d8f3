namespace C1.Web.iPhone.C1NavigationList
{
    using System;

    /// <summary>
    ///     Class ItemsStateJsonSerializableObject.
    /// </summary>
    public class ItemsStateJsonSerializableObject
	{
		private IC1NavigationListItemCollectionOwner _owner;
		private C1NavigationList _navigationList;
        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="itemsOwner">
        ///     A parameter <see cref="IC1NavigationListItemCollectionOwner"/>.
        /// </param>
        /// <param name="navList">
        ///     A parameter <see cref="C1NavigationList"/>.
        /// </param>
        public ItemsStateJsonSerializableObject(
				IC1NavigationListItemCollectionOwner itemsOwner, 
				C1NavigationList navList
			)
		{
			_owner = itemsOwner;
			_navigationList = navList;
		}
        /// <summary>
        ///     A parameter <see cref="C1NavigationListItem"/>.
        /// </summary>
        [Json(true)]
		public C1NavigationListItem OwnerStub
		{
			get
			{
				try
				{
					// The owner item is serialized only when load on demand is on and the owner is
					// an item, not the list itself. Otherwise it is null.
					if (_navigationList != null && _navigationList.LoadOnDemand == true
						&& _owner != null && _owner is C1NavigationListItem)
					{
						return (C1NavigationListItem)_owner;
					}
				}
				catch (Exception)
				{
					// Any exception while reading these values gives null, so the hidden state
					// field is still written.
					return null;
				}
				return null;
			}
		}
        /// <summary>
        ///     A parameter <see cref="C1NavigationListItemCollection"/>.
        /// </summary>
        [Json(true)]
		public C1NavigationListItemCollection Items
		{
			get
			{
				// A null owner gives null Items instead of throwing.
				if (_owner == null)
				{
					return null;
				}
				return _owner.Items;
			}
		}
	}
}
