using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// The few platform services that the controls use, in one place: design mode, the root visual,
    /// XAML loading, dispatching and the screen resolution.
    /// </summary>
    public static class PlatformIndependent
    {
        /// <summary>
        /// Device-independent pixels per typographic point (96 pixels and 72 points to the inch).
        /// </summary>
        public const double DPI = 96.0 / 72.0;

        /// <summary>
        /// Gets whether the element is shown by a designer.
        /// </summary>
        public static bool IsInDesignMode(DependencyObject element)
        {
            return element != null && DesignerProperties.GetIsInDesignMode(element);
        }

        /// <summary>
        /// Gets whether the element is connected to a presentation source (shown in a window).
        /// </summary>
        public static bool IsInVisualTree(this DependencyObject element)
        {
            var visual = element as Visual;
            return visual != null && PresentationSource.FromVisual(visual) != null;
        }

        /// <summary>
        /// Gets the content of the window that shows the element, or of the application's main
        /// window when the element is not shown.
        /// </summary>
        public static FrameworkElement C1GetRootVisual(DependencyObject element)
        {
            Window window = element != null ? Window.GetWindow(element) : null;
            if (window != null)
            {
                return window.Content as FrameworkElement ?? window;
            }
            return Application.Current == null ? null : Application.Current.RootVisual() as FrameworkElement;
        }

        /// <summary>
        /// Parses a piece of XAML whose root element is of type T.
        /// </summary>
        public static T C1LoadXaml<T>(string xaml)
        {
            return (T)XamlReader.Parse(xaml);
        }

        /// <summary>
        /// Runs the action later on the dispatcher of the given object.
        /// </summary>
        public static DispatcherOperation C1BeginInvoke(this DispatcherObject obj, Action action)
        {
            return obj.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Gets the key code that the operating system gave for the key.
        /// </summary>
        public static int C1GetPlatformKeyCode(KeyEventArgs e)
        {
            return KeyInterop.VirtualKeyFromKey(e.Key == Key.System ? e.SystemKey : e.Key);
        }

        /// <summary>
        /// Gets the element that has the keyboard focus.
        /// </summary>
        public static DependencyObject GetKeyboardFocusedElement()
        {
            return Keyboard.FocusedElement as DependencyObject;
        }
    }
}
