using System.Windows.Controls;
using System.Windows;
namespace FennoRa.Extended
{
	/// <summary>
	/// Represents the method that will handle the <see cref="CategoryContainer.SelectionChanged"/> event.
	/// </summary>
	/// <remarks>
	/// The event handler receives an argument of type <see cref="CategoryContainerChangedEventArgs"/> 
	/// containing the data for the event.
	/// </remarks>
	/// <param name="sender">Event source.</param>
	/// <param name="e">Event arguments.</param>
	public delegate void CategoryContainerChangedEventHandler(object sender, CategoryContainerChangedEventArgs e);
}
