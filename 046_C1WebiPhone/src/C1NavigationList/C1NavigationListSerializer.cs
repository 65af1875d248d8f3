/*
 * Routes the base serializer's add and clear requests to the navigation list's own collections, so
 * their Add and Clear methods run. Any other collection falls back to the base behavior.
 */
namespace C1.Web.iPhone.C1NavigationList
{
    public class C1NavigationListSerializer
        : C1BaseSerializer<C1NavigationList, C1NavigationListItem, IC1NavigationListItemCollectionOwner>
    {
        public C1NavigationListSerializer(object obj) : base(obj) { }

        protected override bool OnAddItem(object collection, object item)
        {
            // The casts throw if the item is not of that collection's item type.
            if (collection is C1NavigationListOptionItemCollection)
            {
                ((C1NavigationListOptionItemCollection)collection).Add(
                    (C1NavigationListOptionItem)item);

                return true;
            }

			// Going through Add skips a null item and logs each addition for view state.
			if (collection is C1NavigationListItemCollection)
			{
				((C1NavigationListItemCollection)collection).Add(
					(C1NavigationListItem)item);
				return true;
			}


			return base.OnAddItem(collection, item);
        }

        protected override bool OnClearItems(object collection)
        {
			// Clear also records a Clear entry in the collection's view-state log.
			if (collection is C1NavigationListItemCollection)
			{
				((C1NavigationListItemCollection)collection).Clear();
				return true;
			}
            return base.OnClearItems(collection);
        }
    }
}
