using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Turns the pointer input of an element into drag gestures: a drag starts once the pointer
    /// has moved past a threshold with a button pressed, reports its translation (limited to the
    /// axes that the mode allows) while it moves, and may go on with inertia after the release.
    /// </summary>
    public class C1DragHelper
    {

        private UIElement _element;
        private UIElement _root;
        private C1DragHelperMode _mode;
        private C1DragHelperMode _dragMode;
        private double _initialThreshold;
        private bool _captureElementOnPointerPressed;
        private bool _handledEventsToo;
        private bool _handleEvents;
        private bool _useRightButton;

        private bool _pressed;
        private bool _started;
        private bool _captured;
        private C1PointerDeviceType _pointerType;
        private C1DragDirection _direction = C1DragDirection.None;
        private Point _origin;
        private Point _last;
        private int _lastTime;
        private Vector _cumulative;
        private Vector _velocity;
        private RoutedEventArgs _lastArgs;
        private DispatcherTimer _inertiaTimer;
        private DateTime _lastTick;

        /// <summary>
        /// Recognizes drag gestures on an element.
        /// </summary>
        /// <param name="element">Element whose pointer input is watched.</param>
        /// <param name="mode">Axes of the translation, inertia and the devices that may drag.</param>
        /// <param name="initialThreshold">Distance the pointer moves before a drag starts.</param>
        /// <param name="captureElementOnPointerPressed">Whether the element captures the pointer as
        /// soon as it is pressed (and not only once the drag has started).</param>
        /// <param name="handledEventsToo">Whether pointer events that are already handled count.</param>
        /// <param name="handleEvents">Whether the pointer events of a drag are marked handled, so
        /// that the parents of the element do not act on them.</param>
        /// <param name="useRightButton">Whether the right button drags instead of the left one.</param>
        public C1DragHelper(UIElement element, C1DragHelperMode mode = C1DragHelperMode.TranslateXY, double initialThreshold = 1,
            bool captureElementOnPointerPressed = false, bool handledEventsToo = false, bool handleEvents = false, bool useRightButton = false)
        {
            _element = element;
            _mode = mode;
            _initialThreshold = initialThreshold;
            _captureElementOnPointerPressed = captureElementOnPointerPressed;
            _handledEventsToo = handledEventsToo;
            _handleEvents = handleEvents;
            _useRightButton = useRightButton;
            _element.AddHandler(useRightButton ? UIElement.MouseRightButtonDownEvent : UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnPointerPressed), handledEventsToo);
            _element.AddHandler(UIElement.MouseMoveEvent, new MouseEventHandler(OnPointerMoved), true);
            _element.AddHandler(useRightButton ? UIElement.MouseRightButtonUpEvent : UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnPointerReleased), true);
            _element.LostMouseCapture += OnLostMouseCapture;
        }

        public event EventHandler<C1DragStartingEventArgs> DragStarting;
        public event EventHandler<C1DragStartedEventArgs> DragStarted;
        public event EventHandler<C1DragDeltaEventArgs> DragDelta;
        public event EventHandler<C1DragInertiaStartedEventArgs> DragInertiaStarted;
        public event EventHandler<C1DragCompletedEventArgs> DragCompleted;

        /// <summary>
        /// Ends the current drag (and its inertia) at once.
        /// </summary>
        public void Complete()
        {
            if (_started)
            {
                Finish(_lastArgs);
            }
            else
            {
                Reset();
            }
        }

        /// <summary>
        /// Ends the current drag and stops watching the element.
        /// </summary>
        public void FinalizeDrag()
        {
            Complete();
            _element.RemoveHandler(_useRightButton ? UIElement.MouseRightButtonDownEvent : UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnPointerPressed));
            _element.RemoveHandler(UIElement.MouseMoveEvent, new MouseEventHandler(OnPointerMoved));
            _element.RemoveHandler(_useRightButton ? UIElement.MouseRightButtonUpEvent : UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnPointerReleased));
            _element.LostMouseCapture -= OnLostMouseCapture;
        }

        #region pointer events

        private void OnPointerPressed(object sender, MouseButtonEventArgs e)
        {
            if (_pressed || _started)
            {
                Complete();
            }
            var pointerType = C1InputEventArgs.GetPointerType(e);
            if (!C1GestureArithmetic.AcceptsDevice(_mode, pointerType))
            {
                return;
            }
            var starting = new C1DragStartingEventArgs(e, _mode, _initialThreshold, _captureElementOnPointerPressed);
            if (DragStarting != null)
            {
                DragStarting(_element, starting);
            }
            if (starting.Cancel)
            {
                return;
            }
            _dragMode = starting.Mode;
            _initialThreshold = starting.InitialThreshold;
            _pointerType = pointerType;
            _root = _element.GetTopMostParent();
            _origin = _last = e.GetPosition(_root);
            _lastTime = e.Timestamp;
            _cumulative = _velocity = new Vector();
            _direction = C1DragDirection.None;
            _lastArgs = e;
            _pressed = true;
            if (starting.CaptureElementOnPointerPressed)
            {
                Capture();
            }
            if (_handleEvents)
            {
                e.Handled = true;
            }
        }

        private void OnPointerMoved(object sender, MouseEventArgs e)
        {
            if (!_pressed)
            {
                return;
            }
            _lastArgs = e;
            if ((_useRightButton ? e.RightButton : e.LeftButton) != MouseButtonState.Pressed)
            {
                // released where the element could not see it
                _pressed = false;
                ReleaseCapture();
                if (_started)
                {
                    Finish(e);
                }
                return;
            }
            var position = e.GetPosition(_root);
            if (!_started)
            {
                var offset = position - _origin;
                if (!C1GestureArithmetic.IsBeyondThreshold(offset, _initialThreshold))
                {
                    return;
                }
                _started = true;
                _direction = C1GestureArithmetic.GetDirection(offset);
                Capture();
                if (DragStarted != null)
                {
                    DragStarted(_element, new C1DragStartedEventArgs(e, _pointerType, _origin, _direction));
                }
                if (!_started)
                {
                    // a handler completed the drag
                    return;
                }
                _last = _origin;
            }
            var delta = C1GestureArithmetic.Constrain(_dragMode, _direction, position - _last);
            _velocity = C1GestureArithmetic.UpdateVelocity(_velocity, delta, (e.Timestamp - _lastTime) / 1000.0);
            _last = position;
            _lastTime = e.Timestamp;
            _cumulative += delta;
            RaiseDelta(e, delta, false);
            if (_handleEvents)
            {
                e.Handled = true;
            }
        }

        private void OnPointerReleased(object sender, MouseButtonEventArgs e)
        {
            if (!_pressed)
            {
                return;
            }
            _pressed = false;
            ReleaseCapture();
            if (!_started)
            {
                return;
            }
            _lastArgs = e;
            if (_handleEvents)
            {
                e.Handled = true;
            }
            if ((e.Timestamp - _lastTime) / 1000.0 > C1GestureArithmetic.MaxRestBeforeRelease)
            {
                _velocity = new Vector();
            }
            if ((_dragMode & C1DragHelperMode.Inertia) != 0 && _velocity.Length >= C1GestureArithmetic.MinInertiaVelocity)
            {
                if (DragInertiaStarted != null)
                {
                    DragInertiaStarted(_element, new C1DragInertiaStartedEventArgs(e, _pointerType, _velocity));
                }
                if (!_started)
                {
                    return;
                }
                _lastTick = DateTime.Now;
                if (_inertiaTimer == null)
                {
                    _inertiaTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(16) };
                    _inertiaTimer.Tick += OnInertiaTick;
                }
                _inertiaTimer.Start();
            }
            else
            {
                Finish(e);
            }
        }

        private void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            // capture taken away by another element: the pointer is gone
            if (_captured && _pressed)
            {
                _captured = false;
                _pressed = false;
                if (_started)
                {
                    Finish(e);
                }
            }
        }

        private void OnInertiaTick(object sender, EventArgs e)
        {
            var now = DateTime.Now;
            Vector translation;
            _velocity = C1GestureArithmetic.InertiaStep(_velocity, (now - _lastTick).TotalSeconds, out translation);
            _lastTick = now;
            var delta = C1GestureArithmetic.Constrain(_dragMode, _direction, translation);
            _cumulative += delta;
            RaiseDelta(_lastArgs, delta, true);
            if (_started && _velocity.Length < C1GestureArithmetic.MinInertiaVelocity)
            {
                Finish(_lastArgs);
            }
        }

        #endregion

        private void RaiseDelta(RoutedEventArgs e, Vector delta, bool isInertial)
        {
            if (DragDelta != null)
            {
                DragDelta(_element, new C1DragDeltaEventArgs(this, e, _pointerType, delta, _cumulative, isInertial));
            }
        }

        private void Finish(RoutedEventArgs e)
        {
            var cumulative = _cumulative;
            var pointerType = _pointerType;
            Reset();
            if (DragCompleted != null)
            {
                DragCompleted(_element, new C1DragCompletedEventArgs(e, pointerType, cumulative));
            }
        }

        private void Reset()
        {
            _pressed = _started = false;
            if (_inertiaTimer != null)
            {
                _inertiaTimer.Stop();
            }
            ReleaseCapture();
        }

        private void Capture()
        {
            if (!_captured)
            {
                _captured = _element.TryCaptureMouse();
            }
        }

        private void ReleaseCapture()
        {
            if (_captured)
            {
                _captured = false;
                _element.ReleaseMouseCapture();
            }
        }
    }

    /// <summary>
    /// The arithmetic of the drag and zoom gestures: when a drag starts, which way it goes, how its
    /// moves are limited, how it slows down after the release, and how far a zoom scales.
    /// </summary>
    internal static class C1GestureArithmetic
    {
        /// <summary>
        /// A move counts as horizontal (or vertical) when it is at least this many times longer
        /// along that axis than along the other.
        /// </summary>
        internal const double RailRatio = 2;
        /// <summary>
        /// Seconds in which an inertial move slows down to about a third of its speed.
        /// </summary>
        internal const double InertiaTimeConstant = 0.325;
        /// <summary>
        /// Speed (pixels per second) below which a release or an inertial move stops.
        /// </summary>
        internal const double MinInertiaVelocity = 20;
        /// <summary>
        /// A pointer that rested for longer than this (seconds) before the release has no speed.
        /// </summary>
        internal const double MaxRestBeforeRelease = 0.1;
        const C1DragHelperMode Sources = C1DragHelperMode.MouseWithButtonPressed | C1DragHelperMode.Touch | C1DragHelperMode.Stylus | C1DragHelperMode.Manipulation;

        /// <summary>
        /// Whether a drag with the given mode may start from the given device: when the mode
        /// names no device, every device may.
        /// </summary>
        internal static bool AcceptsDevice(C1DragHelperMode mode, C1PointerDeviceType pointerType)
        {
            if ((mode & Sources) == 0)
            {
                return true;
            }
            switch (pointerType)
            {
                case C1PointerDeviceType.Touch:
                    return (mode & (C1DragHelperMode.Touch | C1DragHelperMode.Manipulation)) != 0;
                case C1PointerDeviceType.Pen:
                    return (mode & C1DragHelperMode.Stylus) != 0;
                default:
                    return (mode & C1DragHelperMode.MouseWithButtonPressed) != 0;
            }
        }

        /// <summary>
        /// Whether the pointer has moved far enough from where it was pressed to start a drag.
        /// </summary>
        internal static bool IsBeyondThreshold(Vector offset, double threshold)
        {
            return offset.Length >= threshold;
        }

        /// <summary>
        /// The direction of the first move of a drag.
        /// </summary>
        internal static C1DragDirection GetDirection(Vector offset)
        {
            double x = Math.Abs(offset.X), y = Math.Abs(offset.Y);
            if (x == 0 && y == 0)
            {
                return C1DragDirection.None;
            }
            if (x >= y * RailRatio)
            {
                return C1DragDirection.Horizontal;
            }
            if (y >= x * RailRatio)
            {
                return C1DragDirection.Vertical;
            }
            return C1DragDirection.Diagonal;
        }

        /// <summary>
        /// Limits a translation to the axes that the mode allows: a drag that started along an axis
        /// stays on it when the mode has that axis's rail; a mode without axes moves freely.
        /// </summary>
        internal static Vector Constrain(C1DragHelperMode mode, C1DragDirection direction, Vector delta)
        {
            bool x = (mode & C1DragHelperMode.TranslateX) != 0;
            bool y = (mode & C1DragHelperMode.TranslateY) != 0;
            if (!x && !y)
            {
                x = y = true;
            }
            if (direction == C1DragDirection.Horizontal && (mode & C1DragHelperMode.TranslateRailX) != 0)
            {
                y = false;
            }
            else if (direction == C1DragDirection.Vertical && (mode & C1DragHelperMode.TranslateRailY) != 0)
            {
                x = false;
            }
            return new Vector(x ? delta.X : 0, y ? delta.Y : 0);
        }

        /// <summary>
        /// The speed of the pointer (pixels per second) after a move, smoothed with the speed
        /// before it.
        /// </summary>
        internal static Vector UpdateVelocity(Vector velocity, Vector delta, double seconds)
        {
            if (seconds <= 0)
            {
                return velocity;
            }
            return velocity * 0.4 + delta / seconds * 0.6;
        }

        /// <summary>
        /// One step of an inertial move: the speed decays exponentially, and the translation is
        /// the distance covered meanwhile.
        /// </summary>
        internal static Vector InertiaStep(Vector velocity, double seconds, out Vector translation)
        {
            var next = velocity * Math.Exp(-seconds / InertiaTimeConstant);
            translation = (velocity - next) * InertiaTimeConstant;
            return next;
        }

        /// <summary>
        /// Scale of one notch of the mouse wheel.
        /// </summary>
        internal const double WheelNotchScale = 1.1;

        /// <summary>
        /// The scale of a turn of the mouse wheel (120 units a notch, zooming in when positive).
        /// </summary>
        internal static double GetWheelScale(int delta)
        {
            return Math.Pow(WheelNotchScale, delta / 120.0);
        }

        /// <summary>
        /// One scale for both axes: their geometric mean.
        /// </summary>
        internal static double GetUniformScale(Vector scale)
        {
            return Math.Sqrt(Math.Abs(scale.X * scale.Y));
        }
    }
}
