namespace C1.Util.Styles
{
	/// <summary>
	/// Represents the method that will handle the Style change events.
	/// </summary>	
	public delegate void StyleEventHandler(object sender, StyleEventArgs e);
}
