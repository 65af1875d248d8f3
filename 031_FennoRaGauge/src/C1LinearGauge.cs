using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;

#if FENNORA
namespace FennoRa.Gauge
#else
namespace C1.Phone.Gauge
#endif
{
    /// <summary>
    /// Represents a gauge with linear scale displayed from left to right or from top to bottom.
    /// </summary>
    public class C1LinearGauge : C1Gauge
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="XAxisLocation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty XAxisLocationProperty = DependencyProperty.Register(
            "XAxisLocation", typeof(double), typeof(C1LinearGauge), new PropertyMetadata(default(double), OnXAxisLocationPropertyChanged));

        /// <summary>
        /// When CAPS is turned ON, returns the location of X axis on OY axis on the layout root.
        /// Ranges from 0 to 1, for values less than 0 or more than 1 result is undefined.
        /// </summary>
        /// <remarks>
        /// XAxisLocation property is ignored if CAPS is OFF.
        /// </remarks>
        public double XAxisLocation
        {
            get
            {
                return (double)GetValue(XAxisLocationProperty);
            }
            set
            {
                SetValue(XAxisLocationProperty, value);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnXAxisLocationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The property is registered for this type only, so d is always a C1LinearGauge here.
            var gauge = d as C1LinearGauge;
            var oldValue = (double)e.OldValue;
            gauge.OnXAxisLocationChanged(oldValue);
        }

        /// <summary>
        /// Identifies the <see cref="XAxisLength"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty XAxisLengthProperty = DependencyProperty.Register(
            "XAxisLength", typeof(double), typeof(C1LinearGauge), new PropertyMetadata(1.0, OnXAxisLengthPropertyChanged));

        /// <summary>
        /// When CAPS is turned ON, returns the length of X axis on OY axis.
        /// </summary>
        /// <remarks>
        /// XAxisLength property is ignored if CAPS is OFF.
        /// </remarks>
        public double XAxisLength
        {
            get
            {
                return (double)GetValue(XAxisLengthProperty);
            }
            set
            {
                SetValue(XAxisLengthProperty, value);
            }
        }
        
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnXAxisLengthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gauge = d as C1LinearGauge;
            var oldValue = (double)e.OldValue;
            gauge.OnXAxisLengthChanged(oldValue);
        }

        /// <summary>
        /// Identifies the <see cref="Orientation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(Orientation), typeof(C1LinearGauge), new PropertyMetadata(Orientation.Horizontal, OnOrientationPropertyChanged));

        /// <summary>
        /// Gets or set the orientation of the linear gauge.
        /// </summary>
        /// <remarks>
        /// If Orientation is set to Horizontal, the scale is arranged horizontally, with OX axis displayed from left to right. 
        /// If Orientation is set to Vertical, the scale is arranged vertically, with OX axis displayed from top to bottom.
        /// The default value is Horizontal.
        /// </remarks>
        public Orientation Orientation
        {
            get
            {
                return (Orientation)GetValue(OrientationProperty);
            }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gauge = d as C1LinearGauge;
            var oldValue = (Orientation)e.OldValue;
            gauge.OnOrientationChanged(oldValue);
        }

        /// <summary>
        /// Identifies the <see cref="YAxisLocation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty YAxisLocationProperty = DependencyProperty.Register(
            "YAxisLocation", typeof(double), typeof(C1LinearGauge), new PropertyMetadata(0.0, OnYAxisLocationPropertyChanged));

        /// <summary>
        /// When CAPS is turned ON, returns the location of OX axis on OY axis.
        /// </summary>
        /// <remarks>
        /// YAxisLocation property is ignored if CAPS is OFF.
        /// </remarks>
        public double YAxisLocation
        {
            get
            {
                return (double)GetValue(YAxisLocationProperty);
            }
            set
            {
                SetValue(YAxisLocationProperty, value);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnYAxisLocationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gauge = d as C1LinearGauge;
            var oldValue = (double)e.OldValue;
            gauge.OnYAxisLocationChanged(oldValue);
        }

        /// <summary>
        /// Identifies the <see cref="OffLocation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OffLocationProperty = DependencyProperty.Register(
            "OffLocation", typeof (double), typeof (C1LinearGauge), new PropertyMetadata(1.0));

        /// <summary>
        /// The value of the pointer when the gauge is switched to C1Gauge.OffMode.
        /// The value can be set in range [0..1]; the default value is 1.
        /// If Double.NaN, the pointer becomes invisible when the gauge switches to OffMode.
        /// </summary>
        public double OffLocation
        {
            get
            {
                return (double)GetValue(OffLocationProperty);
            }
            set
            {
                SetValue(OffLocationProperty, value);
            }
        }
        #endregion

#if FENNORA
        // the peers are FennoRa.Automation's; the phone has no automation assembly
        private AutomationPeer _peer;
        #region Overrides
        /// <summary>
        /// Creates AutomationPeer (<see cref="UIElement.OnCreateAutomationPeer"/>)
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The peer is created once and reused. If the factory gives null, the base peer is
            // returned on each call.
            if (_peer == null)
            {
                _peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1LinearGauge));
            }
            return _peer ?? base.OnCreateAutomationPeer();
        }
        #endregion //Overrides
#endif


        #region Initialization
        /// <summary>
        /// Initializes a new instance of the <see cref="C1LinearGauge"/> class.
        /// </summary>
        public C1LinearGauge()
        {
            // This style policy allows us to override dependency properties default values
            // in the derived C1LinearGauge class in Generic.xaml file
            DefaultStyleKey = typeof(C1LinearGauge);            
        }
        #endregion Initialization

        #region Panel Methods
        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnOrientationChanged(Orientation oldValue)
        {
            // Only a pointer of the linear pointer type has its shape switched to match the
            // orientation; other pointer types are left as they are.
            if (_elementPointer is C1LinearGaugePointer)
            {
                var pointer = (C1LinearGaugePointer)Pointer;

                // here we dynamically change the shape of the pointer depending on the linear gauge orientation
                pointer.Orientation = Orientation;
            }

            // Orientation swaps which control size each axis fraction uses, so the layout has to
            // be recomputed.
            OnLayoutChanged();
        }

        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnXAxisLengthChanged(double oldValue)
        {
            // Length, location and orientation all feed the screen-point math, so each change
            // triggers a relayout.
            OnLayoutChanged();
        }

        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnXAxisLocationChanged(double oldValue)
        {
            OnLayoutChanged();
        }

        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnYAxisLocationChanged(double oldValue)
        {
            OnLayoutChanged();
        }
        #endregion

        #region Implementation

        /// <summary>
        /// Linear gauges put no limits on logical locations or widths.
        /// </summary>
        protected internal override C1GaugeDimension LogicalBounds
        {
            get
            {
                return new C1GaugeDimension
                    {
                        MinLocation = double.MinValue,
                        MaxLocation = double.MaxValue,
                        MinWidth = double.MinValue,
                        MaxWidth = double.MaxValue
                    };
            }
        }

        /// <summary>
        /// When overridden gets the location value of default decorator depending on 
        /// the current gauge type.
        /// </summary>
        protected internal override double DefaultDecoratorLocation
        {
            get { return 0; } // Linear gauge
        }

        /// <summary>
        /// When overridden sets the visual state of the control.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The base template is applied first so the template pointer exists before its
            // orientation is set.
            base.OnApplyTemplate();
            // we need to change the shape of the pointer depending on the linear gauge orientation
            OnOrientationChanged(Orientation);
        }

        public override Size DefaultSize
        {
            get
            {
                // The default size is swapped for vertical layout so the long side follows the
                // scale.
                return Orientation == Orientation.Horizontal ? 
                    new Size(200, 80) : new Size(80, 200);
            }
        }

        internal override void SetPointer(double value)
        {
            // Before the control has loaded, the pointer is left where it is.
            if (!_isLoaded) return;

            double minIntersectValue;
            double maxIntersectValue;

            // The scale ends come from the axis line with no offset, taking the screen coordinate
            // that runs along the scale for the current orientation.
            if (Orientation == Orientation.Horizontal)
            {
                minIntersectValue = MinScreenPoint(0).X;
                maxIntersectValue = MaxScreenPoint(0).X;
            }
            else
            {
                minIntersectValue = MinScreenPoint(0).Y;
                maxIntersectValue = MaxScreenPoint(0).Y;
            }

            SetLinearPointer(minIntersectValue, maxIntersectValue, value);
        }

        public override double OffsetToThickness(double offset, C1GaugeAxis axis)
        {
            // Offsets along OY scale with the size across the scale, so the Y axis uses the
            // opposite orientation. On a 200 x 80 horizontal gauge, offset 0.1 on X gives 20 and
            // on Y gives 8.
            var orient = axis == C1GaugeAxis.Y ? Orientation.Opposite() : Orientation;
            // in this case OX is laid horizontally and OY is layed vertically
            if (orient == Orientation.Horizontal)
                return Context.ActualSize.Width * offset;
            
            return Context.ActualSize.Height * offset;
        }

        private static RotateTransform TransformationToVertical
        {
            get { return new RotateTransform {CenterX = 0, CenterY = 0, Angle = 90}; }
        }

        public override Transform GetTransform(double value, double yAxisLocation, bool rotate)
        {
            var translateOrigin = ValueToPoint(value, yAxisLocation);

            var tg = new TransformGroup();
            // The rotation is added before the translation, so the element turns about its own
            // origin first and is then moved to the value point. Reversing the order would swing
            // it about the control origin.
            if (rotate && Orientation == Orientation.Vertical)
                tg.Children.Add(TransformationToVertical);
            tg.Children.Add(new TranslateTransform { X = translateOrigin.X, Y = translateOrigin.Y });
           
            return tg;
        }

        public override Geometry GetGeometry(double startValue, double endValue, double yAxisStartLocation, double yAxisEndLocation, double relativeStartWidth, double relativeEndWidth)
        {
            // The rectangle corners are the start at its base location and the end at its location
            // plus end width. This spans the whole band when both widths are equal.
            var startPoint = ValueToPoint(startValue, yAxisStartLocation);
            var endPoint = ValueToPoint(endValue, yAxisEndLocation + relativeEndWidth);

            // there are 2 cases
            // Right now our range startValue-endValue goes left to right
            if (relativeStartWidth == relativeEndWidth) 
            // widths are equal so this is a regular rectangle
            {
                return new RectangleGeometry { Rect = new Rect(startPoint, endPoint) };
            }

            // we need to draw a trapezium
            var startPoint2 = ValueToPoint(startValue, yAxisStartLocation + relativeStartWidth);
            // For unequal widths the four corners are given start-base, end-base, start-outer and
            // end-outer, in the order the trapezoid helper receives them.
            var endPoint2 = ValueToPoint(endValue, yAxisEndLocation);

            return GeometryHelper.CreateTrapezoid(startPoint, endPoint2, startPoint2, endPoint);
        }

        protected internal override void ApplyAlignment(FrameworkElement fe, C1GaugeAlignment alignment, double alignmentOffset, double value)
        {
            // Margins are built from ActualWidth and ActualHeight, which stay zero until the
            // element has been measured and arranged.
            if (fe == null) return;

            double width = fe.ActualWidth;
            double height = fe.ActualHeight;

            switch (alignment)
            {
                // In places the element on the near side of the axis line, a full height above it
                // (horizontal) or a full width left of it (vertical), plus alignmentOffset,
                // centred along the scale.
                case C1GaugeAlignment.In:
                    if (Orientation == Orientation.Horizontal)
                        fe.Margin = new Thickness {Left = -width/2, Top = -height - alignmentOffset};
                    else
                        fe.Margin = new Thickness { Left = -width - alignmentOffset, Top = -height / 2 };
                    break;

                // Out starts the element alignmentOffset past the axis line on the far side,
                // centred along the scale.
                case C1GaugeAlignment.Out:
                    if (Orientation == Orientation.Horizontal)
                        fe.Margin = new Thickness { Left = -width / 2, Top = alignmentOffset };
                    else
                        fe.Margin = new Thickness { Left = alignmentOffset , Top = -height / 2 };
                    break;

                // Center centres the element on its point, with alignmentOffset moving it across
                // the scale.
                case C1GaugeAlignment.Center:
                    if (Orientation == Orientation.Horizontal)
                        fe.Margin = new Thickness { Left = -width / 2, Top = -height / 2 + alignmentOffset };
                    else
                        fe.Margin = new Thickness { Left = -width / 2 + alignmentOffset, Top = -height / 2 };
                    break;
            }
        }

        protected internal Point ValueToPoint(double value, double offset)
        {
            // A zero-width value range gives the point (0, 0), so no ratio is taken over an empty
            // range.
            if (Maximum == Minimum)
                return new Point();

            // The logical ratio interpolates between the scale start and end points at the same
            // cross offset. With start (20, 40), end (180, 40) and ratio 0.5, the result is (100,
            // 40).
            var valueRatio = ValueToLogical(value);

            var startPoint = MinScreenPoint(offset);
            var endPoint = MaxScreenPoint(offset);

            // linear scale
            return new Point
                {
                    X = startPoint.X * (1 - valueRatio) + endPoint.X * valueRatio,
                    Y = startPoint.Y * (1 - valueRatio) + endPoint.Y * valueRatio
                };
        }

        /// <summary>
        /// Horizontal layout places the scale start at Width * XAxisLocation and Height *
        /// (YAxisLocation + yOffset). Vertical layout swaps which size each fraction multiplies. On
        /// a 200 x 80 control with XAxisLocation 0.1 and YAxisLocation 0.5, the start is (20, 40).
        /// </summary>
        private Point MinScreenPoint(double yOffset)
        {
            // linear gauge
            var yLocation = YAxisLocation + yOffset;

            if (Orientation == Orientation.Horizontal)
                return new Point {X = Context.ActualSize.Width * XAxisLocation, Y = Context.ActualSize.Height * yLocation};
            
            return new Point { X = Context.ActualSize.Width * yLocation, Y = Context.ActualSize.Height * XAxisLocation};
        }

        private Point MaxScreenPoint(double yOffset)
        {
            // linear gauge
            var yLocation = YAxisLocation + yOffset;
            // The scale end lies XAxisLength past its start as a fraction of the control. With 0.1
            // + 0.8 = 0.9 on a 200 wide horizontal gauge, the end is at X = 180.
            var xEndLocation = XAxisLocation + XAxisLength;

            if (Orientation == Orientation.Horizontal)
                return new Point { X = Context.ActualSize.Width * xEndLocation, Y = Context.ActualSize.Height * yLocation };

            return new Point { X = Context.ActualSize.Width * yLocation, Y = Context.ActualSize.Height * xEndLocation };
        }

        private void SetLinearPointer(double fromValue, double toValue, double value)
        {
            // Screen sizes are not meaningful until the control has loaded, so nothing is moved
            // before then.
            if (!_isLoaded) return;

            // The value is clamped to [0, 1] before use, so out-of-range input parks the pointer
            // at an end instead of past it. With fromValue 20, toValue 180 and value 0.25, the
            // pointer is translated to 20 + 160 * 0.25 = 60.
            value = Math.Max(0.0, Math.Min(value, 1.0));
            var point = fromValue + (toValue - fromValue) * value;

            var transform = new TranslateTransform();
            if (Orientation == Orientation.Horizontal)
                transform.X = point;
            else
                transform.Y = point;

            // Each call replaces the whole RenderTransform with a fresh translation along one
            // screen axis only, so any earlier transform on the pointer element is dropped.
            _elementPointer.RenderTransform = transform;
        }

        protected override void GoToOffMode()
        {
            // turn the pointer off or to the specified OffLocation
            if (double.IsNaN(OffLocation))
            {
                // turn the pointer off
                if (Pointer != null)
                    Pointer.Visibility = Visibility.Collapsed;
            }
            else
            {
                // The off position runs across the whole control (0 to ActualWidth or
                // ActualHeight), not between the scale ends. For example, a 200 wide horizontal
                // gauge with OffLocation 0.5 puts the pointer at 100, whatever XAxisLocation and
                // XAxisLength are.
                var offset = Orientation == Orientation.Horizontal ? ActualWidth : ActualHeight;

                // put the pointer to the specified location
                SetLinearPointer(0, offset, OffLocation);
            }
        }
        #endregion
    }
}
