// Stand-in for the phone platform's tap gesture arguments (System.Windows.Input.GestureEventArgs),
// which WPF lacks; WPF elements have no Tap event, so the phone code's handlers are attached to a
// mouse event at the call site.
namespace System.Windows.Input
{
	/// <summary>The arguments of a tap, double tap or hold on an element.</summary>
	public class GestureEventArgs : RoutedEventArgs
	{
	}
}
