using System;
using System.Windows;
using System.Windows.Input;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Input event data that reads the same whatever device (mouse, touch, pen) raised the event.
    /// </summary>
    public class C1InputEventArgs : EventArgs
    {
        public C1InputEventArgs(RoutedEventArgs originalArgs)
        {
            OriginalEventArgs = originalArgs;
        }

        /// <summary>
        /// Gets the event data of the platform event behind this one.
        /// </summary>
        public RoutedEventArgs OriginalEventArgs { get; private set; }

        /// <summary>
        /// Gets the kind of device that raised the event.
        /// </summary>
        public C1PointerDeviceType PointerDeviceType
        {
            get { return GetPointerType(OriginalEventArgs); }
        }

        /// <summary>
        /// Gets or sets whether the platform event is handled.
        /// </summary>
        public bool Handled
        {
            get { return GetIsHandled(OriginalEventArgs); }
            set { SetIsHandled(OriginalEventArgs, value); }
        }

        /// <summary>
        /// Gets the position of the pointer relative to an element.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return GetPosition(OriginalEventArgs, relativeTo);
        }

        /// <summary>
        /// Gets the kind of device that raised a platform input event: touch and pen input
        /// reach the mouse events too, with a stylus device.
        /// </summary>
        public static C1PointerDeviceType GetPointerType(RoutedEventArgs e)
        {
            StylusDevice stylus = null;
            if (e is TouchEventArgs || e is ManipulationStartingEventArgs || e is ManipulationStartedEventArgs
                || e is ManipulationDeltaEventArgs || e is ManipulationInertiaStartingEventArgs || e is ManipulationCompletedEventArgs)
            {
                return C1PointerDeviceType.Touch;
            }
            if (e is MouseEventArgs)
            {
                stylus = ((MouseEventArgs)e).StylusDevice;
            }
            else if (e is StylusEventArgs)
            {
                stylus = ((StylusEventArgs)e).StylusDevice;
            }
            if (stylus == null)
            {
                return C1PointerDeviceType.Mouse;
            }
            return stylus.TabletDevice != null && stylus.TabletDevice.Type == TabletDeviceType.Touch ? C1PointerDeviceType.Touch : C1PointerDeviceType.Pen;
        }

        /// <summary>
        /// Gets the position of the pointer of a platform input event relative to an element.
        /// </summary>
        public static Point GetPosition(RoutedEventArgs e, UIElement relativeTo)
        {
            if (e is MouseEventArgs)
            {
                return ((MouseEventArgs)e).GetPosition(relativeTo);
            }
            if (e is TouchEventArgs)
            {
                return ((TouchEventArgs)e).GetTouchPoint(relativeTo).Position;
            }
            if (e is StylusEventArgs)
            {
                return ((StylusEventArgs)e).GetPosition(relativeTo);
            }
            var delta = e as ManipulationDeltaEventArgs;
            if (delta != null)
            {
                return FromContainer(delta.ManipulationContainer, delta.ManipulationOrigin, relativeTo);
            }
            var started = e as ManipulationStartedEventArgs;
            if (started != null)
            {
                return FromContainer(started.ManipulationContainer, started.ManipulationOrigin, relativeTo);
            }
            return Mouse.GetPosition(relativeTo);
        }

        static Point FromContainer(IInputElement container, Point point, UIElement relativeTo)
        {
            var element = container as UIElement;
            return element == null || relativeTo == null ? point : element.C1TransformToVisual(relativeTo).Transform(point);
        }

        public static bool GetIsHandled(RoutedEventArgs e)
        {
            return e.Handled;
        }

        public static void SetIsHandled(RoutedEventArgs e, bool value)
        {
            e.Handled = value;
        }
    }
}
