using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Extended
{
	/// <summary>
	/// Represents the event handler delegate for the <see cref="CustomProperties.ChangedValue"/> event.
	/// </summary>
	/// <param name="sender">A Properties text editor.</param>
	/// <param name="e">Event arguments.</param>
	public delegate void ChangingPropertyBoxEventHandler(object sender, ChangingPropertyBoxEventArgs e);
}
