namespace C1.Web.iPhone.C1ViewScroller
{
	/// <summary>
	/// Saves and loads the layout of a C1ViewScroller.
	/// </summary>
	public class C1ViewScrollerSerializer : C1BaseSerializer<C1ViewScroller, C1ScrollerItem, C1ViewScroller>
	{
		/// <summary>
		/// Initializes a new instance for the specified scroller.
		/// </summary>
		public C1ViewScrollerSerializer(object objectToSerialize)
			: base(objectToSerialize)
		{
		}

		protected override bool OnAddItem(object collection, object item)
		{
			if (collection is C1ScrollerItemsCollection)
			{
				((C1ScrollerItemsCollection)collection).Add((C1ScrollerItem)item);
				return true;
			}
			return base.OnAddItem(collection, item);
		}

		protected override bool OnClearItems(object collection)
		{
			if (collection is C1ScrollerItemsCollection)
			{
				((C1ScrollerItemsCollection)collection).Clear();
				return true;
			}
			return base.OnClearItems(collection);
		}
	}
}
