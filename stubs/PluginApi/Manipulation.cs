// Stand-in for the phone's UIElement.UseOptimizedManipulationRouting, which WPF's UIElement lacks: an
// attached property with a SetUseOptimizedManipulationRouting extension method. On the phone, false
// lets an element see the manipulations of its children; WPF routes them to every element anyway.
namespace System.Windows.Input
{
	public static class ManipulationExtensions
	{
		public static readonly DependencyProperty UseOptimizedManipulationRoutingProperty = DependencyProperty.RegisterAttached(
			"UseOptimizedManipulationRouting", typeof(bool), typeof(ManipulationExtensions), new PropertyMetadata(true));

		public static bool GetUseOptimizedManipulationRouting(this UIElement element)
		{
			return (bool)element.GetValue(UseOptimizedManipulationRoutingProperty);
		}

		public static void SetUseOptimizedManipulationRouting(this UIElement element, bool value)
		{
			element.SetValue(UseOptimizedManipulationRoutingProperty, value);
		}
	}
}
