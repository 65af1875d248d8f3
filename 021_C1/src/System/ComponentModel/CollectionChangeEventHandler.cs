namespace System.ComponentModel
{
	/// <devdoc>
	///     The CollectionChanged event is fired when the
	///     an item is added, removed, changed, moved, or the entire list 
	///     is refreshed.
	/// </devdoc>
	internal delegate void CollectionChangeEventHandler(object sender, CollectionChangeEventArgs e);

}
