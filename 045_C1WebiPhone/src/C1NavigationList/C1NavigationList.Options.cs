using System.Web.UI.WebControls;
using System.Web.UI;

namespace C1.Web.iPhone.C1NavigationList
{
	/// <summary>
	/// Represents a collection of item's in the list.
	/// </summary>
	public interface IC1NavigationListItemCollectionOwner
	{
		/// <summary>
		/// Returns owned collection of items.
		/// </summary>
		C1NavigationListItemCollection Items { get; }

		/// <summary>
		/// Returns collection owner.
		/// </summary>
		IC1NavigationListItemCollectionOwner Owner { get; }

		/// <summary>
		/// Returns item's sub-list.
		/// </summary>
		SubList SubList { get; }

		/// <summary>
		/// Returns path of current collection.
		/// </summary>
		string Path { get; }

		/// <summary>
		/// Returns path of upper item.
		/// </summary>
		string UpperItemPath { get; }
	}

	/// <summary>
	/// Options for positioning of detail images.
	/// </summary>
	public enum DetailImageVisibility
	{
		/// <summary>
		/// Images will be added to each item if any item has an image.
		/// </summary>
		Auto,
		/// <summary>
		/// Images will be added to each item.
		/// </summary>
		Visible,
		/// <summary>
		/// Images will be never added.
		/// </summary>
		Hidden
	}

	/// <summary>
	/// Specifies the image position on the navigation list item.
	/// </summary>
	public enum ImagePosition
	{
		/// <summary>
		/// The position of the image depends on other settings.
		/// </summary>
		Auto = -1,
		/// <summary>
		/// The image is drawn in the left part of the item.
		/// </summary>
		Left = 0,
		/// <summary>
		/// The image is drawn in the right part of the item.
		/// </summary>
		Right = 1
	}

	/// <summary>
	/// Customizes <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationList"/> rendering behavior. 
	/// </summary>
	public enum TextBoxMode
	{
		/// <summary>
		/// <see cref="WebControls.TextBoxMode.SingleLine"/>
		/// </summary>
		SingleLine,
		/// <summary>
		/// <see cref="WebControls.TextBoxMode.MultiLine"/>
		/// </summary>
		MultiLine,
		/// <summary>
		/// <see cref="WebControls.TextBoxMode.Password"/>
		/// </summary>
		Password,
		/// <summary>
		/// <see cref="WebControls.TextBoxMode.Telephone"/>
		/// </summary>
		Telephone,
		/// <summary>
		/// <see cref="WebControls.TextBoxMode.Url"/>
		/// </summary>
		Url,
		/// <summary>
		/// <see cref="WebControls.TextBoxMode.Email"/>
		/// </summary>
		Email,
		/// <summary>
		/// <see cref="WebControls.TextBoxMode.Number"/>
		/// </summary>
		Number,
		/// <summary>
		/// <see cref="WebControls.TextBoxMode.Search"/>
		/// </summary>
		Search,
	}

	/// <summary>
	/// Specifies the appearance of the check icons.
	/// </summary>
	public enum C1CheckIconPosition
	{
		/// <summary>
		/// Check icon is drawn on the left part of the item.
		/// </summary>
		Left,
		/// <summary>
		/// Check icon is drawn on the right part of the item.
		/// </summary>
		Right,
	}

	/// <summary>
	/// Specifies the appearance of the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationList"/>.
	/// </summary>
	public enum C1NavigationListType
	{
		/// <summary>
		/// Render <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationList"/> as simple list.
		/// </summary>
		SimpleList,
		/// <summary>
		/// Render <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationList"/> as list with rounded corners.
		/// </summary>
		RoundedCornersList
	}

	/// <summary>
	/// Used for defining your own handler for the BeforeItemDataBind event.
	/// </summary>
	public delegate void BeforeItemDataBindEventHandler( BeforeItemDataBindEventArgs eventArgs );

	/// <summary>
	/// A delegate type that used for handling the ItemDelete event.
	/// </summary>
	public delegate void ItemDeleteHandler(C1NavigationListItem item, ItemDeleteEventArgs eventArgs);

	/// <summary>
	/// Used for defining your own handler for the ItemDataBound event.
	/// </summary>
	public delegate void ItemDataBoundEventHandler(ItemDataBoundEventArgs eventArgs);

	/// <summary>
	/// Represents base <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationList"/> event handler.
	/// </summary>
	public delegate void C1NavigationListBaseEventHandler(object sender, C1NavigationListBaseEventArgs e);

	/// <summary>
	/// Represents item change event handler.
	/// </summary>
	public delegate void C1ItemPropertyChangedEventHandler(object sender, C1ItemPropertyChangedEventArgs e);

	/// <summary>
	/// Represents item handler.
	/// </summary>
	public delegate void ItemHandler(C1NavigationListItem item);
}
