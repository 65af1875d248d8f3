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
    /// Assists in recognizing single and double taps using mouse input.
    /// </summary>
    /// <remarks>
    /// <para>The control translates mouse clicks into touch-like events, making
    /// it easier to write applications that can be run on any device, with
    /// minimal platform-specific knobs.
    /// </para>
    /// <para>
    /// To add mouse-based tap event recognition to an element, create an instance of
    /// this class and pass the element of interest to its constructor.
    /// </para>
    /// </remarks>
    internal class C1TapHelper
    {
        /// <summary>
        /// Two presses count as a double tap only if the second comes within this many milliseconds
        /// of the first.
        /// </summary>
        private const int DoubleTapTime = 400; // ms
        /// <summary>
        /// The tap checks compare this against the squared distance, so a mouse tap allows about 2
        /// pixels of movement and a touch tap about 3.2.
        /// </summary>
        private const double TapMouseDistance = 4; // maximum distance between clicks for recognizing a double-tap
        private const double TapTouchDistance = 10;

        private UIElement _element;
        private bool _handledEventsToo;
        private Point _lastPos; // last press
        private Point _lastDoublePos; // last click for double-tap
        private Point _lastRightPos; // last right-click.
        private DateTime _lastDoubleTime; // when the last double-tap happened, to prevent flickering

        /// <summary>
        /// Initializes a new instance of the <see cref="FennoRa.C1TapHelper"/> to recognize tap
        /// events for the specified element.
        /// </summary>
        /// <param name="element">Element on which to recognize tap events.</param>
        /// <param name="handledEventsToo">Indicates whether tapping should also be recognized in
        /// mouse events that have already been handled.</param>
        public C1TapHelper(UIElement element, bool handledEventsToo = false)
        {
            _element = element;
            _handledEventsToo = handledEventsToo;

            InitializeDoubleTapped();
            InitializeTapped();
            InitializeRightTapped();
            InitializeHolding();
        }

        // events

        /// <summary>
        /// Occurs when the <see cref="_element"/> is tapped.
        /// </summary>
        public event EventHandler<C1TappedEventArgs> Tapped;
        /// <summary>
        /// Occurs when the <see cref="_element"/> is double-tapped.
        /// </summary>
        public event EventHandler<C1TappedEventArgs> DoubleTapped;
        public event EventHandler<C1TappedEventArgs> RightTapped;
        public event EventHandler<C1TappedEventArgs> Holding;

        // tap detection

        void InitializeTapped()
        {
            _lastPos = default(Point);
            // The press handler also runs for handled presses, so that it can reset _lastPos and a
            // handled press never pairs with a later release.
            _element.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(TapPointerDown), true);
            // Only this release handler follows the handledEventsToo setting.
            _element.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(TapPointerUp), _handledEventsToo);
        }

        void FinalizeTapped()
        {
            _element.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(TapPointerDown));
            _element.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(TapPointerUp));
        }

        void TapPointerDown(object sender, RoutedEventArgs e)
        {
            // A handled press that isn't accepted resets _lastPos to the origin, so the release
            // that follows counts as a tap only if it lands near (0,0).
            if (!C1InputEventArgs.GetIsHandled(e) || _handledEventsToo)
            {
                _lastPos = C1InputEventArgs.GetPosition(e, _element);
            }
            else
            {
                _lastPos = default(Point);
            }
        }

        void TapPointerUp(object sender, RoutedEventArgs e)
        {
            if (Tapped != null)
            {
                var pos = C1InputEventArgs.GetPosition(e, _element);

                // get distance
                var dx = _lastPos.X - pos.X;
                var dy = _lastPos.Y - pos.Y;
                // The distance is squared and compared without a square root; for example, a move
                // of 1 in x and 1 in y gives 2, which is within TapMouseDistance of 4.
                if (dx * dx + dy * dy <= (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Touch ? TapTouchDistance : TapMouseDistance))
                {
                    // fire...
                    Tapped(_element, new C1TappedEventArgs(e));
                }

            }
        }

        void InitializeRightTapped()
        {
            _lastRightPos = default(Point);
            _element.MouseRightButtonDown += new MouseButtonEventHandler(RightTapPointerDown);
            _element.MouseRightButtonUp += new MouseButtonEventHandler(RightTapPointerUp);
        }

        void FinalizeRightTapped()
        {
            _element.MouseRightButtonDown -= new MouseButtonEventHandler(RightTapPointerDown);
            _element.MouseRightButtonUp -= new MouseButtonEventHandler(RightTapPointerUp);
        }

        void RightTapPointerDown(object sender, MouseButtonEventArgs e)
        {
            if (!C1InputEventArgs.GetIsHandled(e) || _handledEventsToo)
            {
                _lastRightPos = C1InputEventArgs.GetPosition(e, _element);

                if (RightTapped != null)
                {
                    // The right press is marked handled only when RightTapped has a listener,
                    // which keeps the default right-click handling from running.
                    e.Handled = true;
                }
            }
            else
            {
                _lastRightPos = default(Point);
            }
        }

        void RightTapPointerUp(object sender, RoutedEventArgs e)
        {
            if (RightTapped != null)
            {
                var pos = C1InputEventArgs.GetPosition(e, _element);

                // get distance
                var dx = _lastRightPos.X - pos.X;
                var dy = _lastRightPos.Y - pos.Y;
                if (dx * dx + dy * dy <= (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Touch ? TapTouchDistance : TapMouseDistance))
                {
                    // fire...
                    RightTapped(_element, new C1TappedEventArgs(e, true));
                }

            }
        }

        // double-tap detection

        void InitializeDoubleTapped()
        {
            _lastDoublePos = default(Point);
            // With MinValue, the first press always falls outside the time window and starts a new
            // double-tap attempt.
            _lastDoubleTime = DateTime.MinValue;
            _element.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(DoubleTapPointerDown), _handledEventsToo);
        }

        void FinalizeDoubleTapped()
        {
            _element.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(DoubleTapPointerDown));
        }

        void DoubleTapPointerDown(object sender, RoutedEventArgs e)
        {
            if (DoubleTapped != null)
            {
                var now = DateTime.Now;
                var pos = C1InputEventArgs.GetPosition(e, _element);

                // see if this down is part fo a click
                if (now.Subtract(_lastDoubleTime).TotalMilliseconds <= DoubleTapTime)
                {
                    // yes, see if it is the right distance from last click
                    var dx = _lastDoublePos.X - pos.X;
                    var dy = _lastDoublePos.Y - pos.Y;
                    if (dx * dx + dy * dy <= (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Touch ? TapTouchDistance : TapMouseDistance))
                    {
                        // fire...
                        DoubleTapped(_element, new C1TappedEventArgs(e));

                        // reset double-tap tracking
                        _lastDoublePos = default(Point);
                        // The tracking is reset after firing, so a third quick press starts a new
                        // pair and does not fire a second double tap.
                        _lastDoubleTime = DateTime.MinValue;
                        return;
                    }
                }

                // working on double-tap detection (new double-tap)
                _lastDoubleTime = now;
                _lastDoublePos = pos;
            }
        }

        /// <summary>
        /// Intentionally empty; the Holding event is never raised here.
        /// </summary>
        void InitializeHolding()
        {
        }
    }
}
