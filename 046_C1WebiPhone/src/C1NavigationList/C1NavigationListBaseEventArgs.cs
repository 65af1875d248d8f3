using System.Web.UI.WebControls;

namespace C1.Web.iPhone.C1NavigationList
{
	/// <summary>
	/// Represents the event arguments of the C1NavigationList items' event.
	/// </summary>
	public sealed class C1NavigationListBaseEventArgs : CommandEventArgs
	{
		/// <summary>
		/// Kept separately from Item so that a remapped event can report a source other than the
		/// item that raised it.
		/// </summary>
		private object source;
        private C1NavigationListItem _item;

		/// <summary>
		/// Creates a new C1NavigationListBaseEventArgs instance.
		/// </summary>
		/// <param name="item">
		/// A value of type C1NavigationListItem indicating the list item that 
		/// got the event.
		/// </param>
		public C1NavigationListBaseEventArgs(C1NavigationListItem item)
            : this(item, item, new CommandEventArgs(item.CommandName, item.CommandArgument))
        {
            // Overwrites the commandSource the chained constructor set; both hold the same item,
            // so CommandSource is that item.
            source = item;
        }

		/// <summary>
		/// Creates a new C1NavigationListBaseEventArgs instance. This 
		/// constructor is used to simulate an action of a child C1NavigationListItem 
		/// using the parent C1NavigationListItem.
		/// </summary>
		/// <param name="item">
		/// A value of type C1NavigationListItem that indicates the list item that 
		/// "simulates" giving the event.
		/// </param>
		/// <param name="commandSource">
		/// A value of type object that indicates the source of the event. This will be
		/// provided as the source of the event with the value of the CommandSource 
		/// property.
		/// </param>
		/// <param name="originalArgs">
		/// A value of type CommandEventArgs that contains the event data. This object is
		/// copied into the current object's CommandEventArgs constructor.
		/// </param>
		/// <remarks>
		/// This constructor can be used to simulate a virtual tree of list items 
		/// where the child list item does not really exist in the tree. This is 
		/// typically used when the child item is actually not a C1NavigationListItem 
		/// object and a C1NavigationListItem is required to continue with the event 
		/// handling. This constructor is also used when you need to remap the list
		/// items so that the events come from a list item that isn't exactly the item 
		/// invoking the event.
		/// </remarks>
		public C1NavigationListBaseEventArgs(C1NavigationListItem item, object commandSource, CommandEventArgs originalArgs)
            : base(originalArgs)
        {
            // Item and CommandSource can differ here, which is how a parent item can stand in for
            // a child that does not exist.
            _item = item;
            source = commandSource;
        }

		/// <summary>
		/// A value of type object that indicates the source of the event.
		/// </summary>
		public object CommandSource
		{
			get { return source; }
		}

		/// <summary>
		/// A value of type C1NavigationList.C1NavigationListItem that indicates the 
		/// list item that invokes the event.
		/// </summary>
		public C1NavigationListItem Item
        {
            get { return _item; }
        }
	}
}
