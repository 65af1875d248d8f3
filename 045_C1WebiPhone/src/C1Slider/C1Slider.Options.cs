namespace C1.Web.iPhone.C1Slider
{
	/// <summary>
	/// Represents the method that will handle the ValueChanged event.
	/// </summary>
	public delegate void C1SliderEventHandler(object sender, C1SliderEventArgs e);
}
