namespace C1.Web.iPhone.C1PickerView
{
	/// <summary>
	/// Defines the picker view list instance.
	/// </summary>
	public enum C1PickerType
	{
		/// <summary>
		/// A new picker instance will contain the same set of items as the C1PickerView's
		/// Items collection.
		/// </summary>
		DependsOnItems,
		/// <summary>
		/// A new picker instance will contain range of items defined by the 
		/// C1PickerView's RangeNumberStart, RangeNumberEnd and RangeStep properties.
		/// </summary>
		NumberRange
	}
	
	/// <summary>
	/// Specifies the image position on the picker view list item.
	/// </summary>
	public enum ImagePosition
	{
		/// <summary>
		/// The image is drawn in the left part of the item.
		/// </summary>
		Left,
		/// <summary>
		/// The image is drawn in the right part of the item.
		/// </summary>
		Right
	}
	
	/// <summary>
	/// Represents C1.iPhone.C1PickerView.C1PickerView.SelectedIndexChanged event method that handles the event.
	/// </summary>
	/// <param name="args">An instance of the class <see cref="SelectedIndexChangedArgs" /> which provides data to handle the event.</param>
	public delegate void SelectedIndexChangedHandler(SelectedIndexChangedArgs args);
	
	/// <summary>
	/// Represents C1.iPhone.C1PickerView.C1PickerView.SelectedIndexChanging event method that handles the event.
	/// </summary>
	/// <param name="args">An instance of the class <see cref="SelectedIndexChangingArgs" /> which provides data to handle the event.</param>
    public delegate void SelectedIndexChangingHandler(SelectedIndexChangingArgs args);
}
