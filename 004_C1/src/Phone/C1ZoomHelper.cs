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
    /// Turns pinch gestures (and the mouse wheel with Ctrl pressed) on an element into zoom
    /// gestures: a start, deltas with the scale since the start, and an end.
    /// </summary>
    public class C1ZoomHelper
    {
        private UIElement _element;

        /// <param name="element">Element whose input is watched.</param>
        /// <param name="handledEventsToo">Whether input that is already handled counts.</param>
        /// <param name="useMouseWheel">Whether the mouse wheel with Ctrl pressed zooms.</param>
        /// <param name="useManipulation">Whether pinching with two fingers zooms.</param>
        public C1ZoomHelper(UIElement element, bool handledEventsToo, bool useMouseWheel, bool useManipulation)
        {
            _element = element;
            if (useMouseWheel)
            {
                element.AddHandler(UIElement.MouseWheelEvent, new MouseWheelEventHandler(OnMouseWheel), handledEventsToo);
            }
            if (useManipulation)
            {
                element.IsManipulationEnabled = true;
                element.AddHandler(UIElement.ManipulationStartedEvent, new EventHandler<ManipulationStartedEventArgs>(OnManipulationStarted), handledEventsToo);
                element.AddHandler(UIElement.ManipulationDeltaEvent, new EventHandler<ManipulationDeltaEventArgs>(OnManipulationDelta), handledEventsToo);
                element.AddHandler(UIElement.ManipulationCompletedEvent, new EventHandler<ManipulationCompletedEventArgs>(OnManipulationCompleted), handledEventsToo);
            }
        }

        public event EventHandler<C1ZoomStartedEventArgs> ZoomStarted;
        public event EventHandler<C1ZoomDeltaEventArgs> ZoomDelta;
        public event EventHandler<C1ZoomCompletedEventArgs> ZoomCompleted;

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
            {
                return;
            }
            e.Handled = true;
            var origin = e.GetPosition(_element);
            Raise(ZoomStarted, new C1ZoomStartedEventArgs(_element, origin));
            Raise(ZoomDelta, new C1ZoomDeltaEventArgs(_element, origin, C1GestureArithmetic.GetWheelScale(e.Delta), new Point()));
            Raise(ZoomCompleted, new C1ZoomCompletedEventArgs(_element, origin));
        }

        private void OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            Raise(ZoomStarted, new C1ZoomStartedEventArgs(_element, Origin(e.ManipulationContainer, e.ManipulationOrigin)));
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            var cumulative = e.CumulativeManipulation;
            Raise(ZoomDelta, new C1ZoomDeltaEventArgs(_element, Origin(e.ManipulationContainer, e.ManipulationOrigin),
                C1GestureArithmetic.GetUniformScale(cumulative.Scale), new Point(cumulative.Translation.X, cumulative.Translation.Y)));
        }

        private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            Raise(ZoomCompleted, new C1ZoomCompletedEventArgs(_element, Origin(e.ManipulationContainer, e.ManipulationOrigin)));
        }

        private Point Origin(IInputElement container, Point origin)
        {
            var element = container as UIElement;
            return element == null || element == _element ? origin : element.C1TransformToVisual(_element).Transform(origin);
        }

        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(_element, args);
            }
        }
    }

    /// <summary>
    /// Data of the events of a <see cref="C1ZoomHelper"/>.
    /// </summary>
    public class C1ZoomEventArgs : EventArgs
    {
        private UIElement _element;
        private Point _origin;

        internal C1ZoomEventArgs(UIElement element, Point origin)
        {
            _element = element;
            _origin = origin;
        }

        /// <summary>
        /// Gets the center of the gesture relative to an element.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return relativeTo == null || relativeTo == _element ? _origin : _element.C1TransformToVisual(relativeTo).Transform(_origin);
        }
    }

    public class C1ZoomStartedEventArgs : C1ZoomEventArgs
    {
        internal C1ZoomStartedEventArgs(UIElement element, Point origin)
            : base(element, origin)
        {
        }
    }

    public class C1ZoomDeltaEventArgs : C1ZoomEventArgs
    {
        internal C1ZoomDeltaEventArgs(UIElement element, Point origin, double uniformCumulativeScale, Point cumulativeTranslation)
            : base(element, origin)
        {
            UniformCumulativeScale = uniformCumulativeScale;
            CumulativeTranslation = cumulativeTranslation;
        }

        /// <summary>
        /// Gets the scale since the gesture started.
        /// </summary>
        public double UniformCumulativeScale { get; private set; }

        /// <summary>
        /// Gets how far the center of the gesture has moved since the gesture started.
        /// </summary>
        public Point CumulativeTranslation { get; private set; }
    }

    public class C1ZoomCompletedEventArgs : C1ZoomEventArgs
    {
        internal C1ZoomCompletedEventArgs(UIElement element, Point origin)
            : base(element, origin)
        {
        }
    }
}
