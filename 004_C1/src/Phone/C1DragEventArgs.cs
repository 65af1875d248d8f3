using System;
using System.Windows;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Data of the events of a <see cref="C1DragHelper"/>.
    /// </summary>
    public class C1DragEventArgs : EventArgs
    {
        internal C1DragEventArgs(RoutedEventArgs originalArgs, C1PointerDeviceType pointerDeviceType)
        {
            OriginalEventArgs = originalArgs;
            PointerDeviceType = pointerDeviceType;
        }

        /// <summary>
        /// Gets the pointer event behind this event.
        /// </summary>
        public RoutedEventArgs OriginalEventArgs { get; private set; }

        /// <summary>
        /// Gets the kind of device that drags.
        /// </summary>
        public C1PointerDeviceType PointerDeviceType { get; private set; }

        /// <summary>
        /// Gets or sets whether the pointer event behind this event is handled.
        /// </summary>
        public bool Handled
        {
            get { return OriginalEventArgs != null && OriginalEventArgs.Handled; }
            set
            {
                if (OriginalEventArgs != null)
                {
                    OriginalEventArgs.Handled = value;
                }
            }
        }

        /// <summary>
        /// Gets the position of the pointer relative to an element.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return C1InputEventArgs.GetPosition(OriginalEventArgs, relativeTo);
        }
    }

    /// <summary>
    /// Data of <see cref="C1DragHelper.DragStarting"/>: the handler may change how the drag goes,
    /// or cancel it.
    /// </summary>
    public class C1DragStartingEventArgs : C1DragEventArgs
    {
        internal C1DragStartingEventArgs(RoutedEventArgs originalArgs, C1DragHelperMode mode, double initialThreshold, bool captureElementOnPointerPressed)
            : base(originalArgs, C1InputEventArgs.GetPointerType(originalArgs))
        {
            Mode = mode;
            InitialThreshold = initialThreshold;
            CaptureElementOnPointerPressed = captureElementOnPointerPressed;
        }

        public C1DragHelperMode Mode { get; set; }

        public double InitialThreshold { get; set; }

        public bool CaptureElementOnPointerPressed { get; set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Data of <see cref="C1DragHelper.DragStarted"/>.
    /// </summary>
    public class C1DragStartedEventArgs : C1DragEventArgs
    {
        internal C1DragStartedEventArgs(RoutedEventArgs originalArgs, C1PointerDeviceType pointerDeviceType, Point origin, C1DragDirection direction)
            : base(originalArgs, pointerDeviceType)
        {
            Origin = origin;
            Direction = direction;
        }

        /// <summary>
        /// Gets where the pointer was pressed, relative to the top-most parent of the element.
        /// </summary>
        public Point Origin { get; private set; }

        /// <summary>
        /// Gets the direction of the first move.
        /// </summary>
        internal C1DragDirection Direction { get; private set; }
    }

    /// <summary>
    /// Data of <see cref="C1DragHelper.DragDelta"/>.
    /// </summary>
    public class C1DragDeltaEventArgs : C1DragEventArgs
    {
        private C1DragHelper _helper;

        internal C1DragDeltaEventArgs(C1DragHelper helper, RoutedEventArgs originalArgs, C1PointerDeviceType pointerDeviceType, Vector deltaTranslation, Vector cumulativeTranslation, bool isInertial)
            : base(originalArgs, pointerDeviceType)
        {
            _helper = helper;
            DeltaTranslation = new Point(deltaTranslation.X, deltaTranslation.Y);
            CumulativeTranslation = new Point(cumulativeTranslation.X, cumulativeTranslation.Y);
            IsInertial = isInertial;
        }

        /// <summary>
        /// Gets the translation since the last delta.
        /// </summary>
        public Point DeltaTranslation { get; private set; }

        /// <summary>
        /// Gets the translation since the drag started.
        /// </summary>
        public Point CumulativeTranslation { get; private set; }

        /// <summary>
        /// Gets whether the move comes from inertia, after the pointer was released.
        /// </summary>
        public bool IsInertial { get; private set; }

        /// <summary>
        /// Ends the drag.
        /// </summary>
        public void Complete()
        {
            _helper.Complete();
        }
    }

    /// <summary>
    /// Data of <see cref="C1DragHelper.DragInertiaStarted"/>.
    /// </summary>
    public class C1DragInertiaStartedEventArgs : C1DragEventArgs
    {
        internal C1DragInertiaStartedEventArgs(RoutedEventArgs originalArgs, C1PointerDeviceType pointerDeviceType, Vector velocity)
            : base(originalArgs, pointerDeviceType)
        {
            Velocity = new Point(velocity.X, velocity.Y);
        }

        /// <summary>
        /// Gets the speed of the pointer at the release, in pixels per second.
        /// </summary>
        public Point Velocity { get; private set; }
    }

    /// <summary>
    /// Data of <see cref="C1DragHelper.DragCompleted"/>.
    /// </summary>
    public class C1DragCompletedEventArgs : C1DragEventArgs
    {
        internal C1DragCompletedEventArgs(RoutedEventArgs originalArgs, C1PointerDeviceType pointerDeviceType, Vector cumulativeTranslation)
            : base(originalArgs, pointerDeviceType)
        {
            CumulativeTranslation = new Point(cumulativeTranslation.X, cumulativeTranslation.Y);
        }

        /// <summary>
        /// Gets the translation of the whole drag.
        /// </summary>
        public Point CumulativeTranslation { get; private set; }
    }
}
