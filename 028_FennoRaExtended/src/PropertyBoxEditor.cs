using System.Windows.Controls;
using System.Windows;

namespace FennoRa.Extended
{
	/// <summary>
	/// Represents the method that will handle a property value change in a property box.
	/// </summary>
	/// <remarks>
	/// The event handler receives an argument of type <see cref="PropertyBoxChangedEventArgs"/>
	/// containing the data for the event
	/// </remarks>
	/// <param name="sender">Event source.</param>
	/// <param name="e">Event arguments.</param>
	public delegate void PropertyBoxChangedEventHandler(object sender, PropertyBoxChangedEventArgs e);
}
