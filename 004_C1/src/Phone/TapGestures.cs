using System.Windows;

namespace C1.Phone
{
    /// <summary>
    /// The phone's Tap, DoubleTap and Hold events of an element, which WPF's elements lack: one
    /// <see cref="C1TapHelper"/> per element recognizes them from its pointer input.
    /// </summary>
    internal static class TapGestures
    {
        private static readonly DependencyProperty TapHelperProperty = DependencyProperty.RegisterAttached(
            "TapHelper", typeof(C1TapHelper), typeof(TapGestures), null);

        /// <summary>
        /// The element's tap helper: its Tapped, DoubleTapped and Holding events stand for the
        /// element's Tap, DoubleTap and Hold.
        /// </summary>
        internal static C1TapHelper Gestures(this UIElement element)
        {
            var helper = (C1TapHelper)element.GetValue(TapHelperProperty);
            if (helper == null)
            {
                helper = new C1TapHelper(element);
                element.SetValue(TapHelperProperty, helper);
            }
            return helper;
        }
    }
}
