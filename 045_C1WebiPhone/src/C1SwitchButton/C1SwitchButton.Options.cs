namespace C1.Web.iPhone.C1SwitchButton
{
	/// <summary>
	/// Represents the method that will handle the CheckStateChanged event.
	/// </summary>
	public delegate void CheckedChangedHandler(C1SwitchButton button);
}
