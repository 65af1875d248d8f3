/*
 * Lets the user pick a range with two thumbs on a Canvas track. LowerValue and UpperValue are
 * coerced into [Minimum, Maximum] and against each other. A change to either value re-coerces the
 * other, moves the thumbs and raises the matching changed event with the old and new values. A
 * change to Minimum or Maximum re-coerces both values. Thumb positions are recomputed after the
 * template is applied, when the track is resized and when Orientation changes. Dragging a thumb
 * turns its pixel movement into a value change through ToValue, and coercion then stops the thumb
 * at the bounds or at the other thumb.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FennoRa
{
    /// <summary>
    /// A slider with two thumbs that choose a range between <see cref="Minimum"/> and
    /// <see cref="Maximum"/>; the lower value never passes the upper one.
    /// </summary>
    [TemplatePart(Name = TrackElementName, Type = typeof(Canvas))]
    [TemplatePart(Name = LowerThumbElementName, Type = typeof(Thumb))]
    [TemplatePart(Name = UpperThumbElementName, Type = typeof(Thumb))]
    [TemplatePart(Name = RangeElementName, Type = typeof(FrameworkElement))]
    public class C1RangeSlider : Control
    {
        /// <summary>
        /// These names must match the part names in the control template; parts that are missing
        /// are left null.
        /// </summary>
        internal const string TrackElementName = "Track";
        internal const string LowerThumbElementName = "LowerThumb";
        internal const string UpperThumbElementName = "UpperThumb";
        internal const string RangeElementName = "Range";

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(C1RangeSlider), new PropertyMetadata(0.0, OnRangeChanged));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(C1RangeSlider), new PropertyMetadata(100.0, OnRangeChanged));
        public static readonly DependencyProperty LowerValueProperty = DependencyProperty.Register("LowerValue", typeof(double), typeof(C1RangeSlider),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((C1RangeSlider)d).OnValueChanged(e, true), (d, v) => ((C1RangeSlider)d).Coerce((double)v, true)));
        public static readonly DependencyProperty UpperValueProperty = DependencyProperty.Register("UpperValue", typeof(double), typeof(C1RangeSlider),
            new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((C1RangeSlider)d).OnValueChanged(e, false), (d, v) => ((C1RangeSlider)d).Coerce((double)v, false)));
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(C1RangeSlider), new PropertyMetadata(Orientation.Horizontal, (d, e) => ((C1RangeSlider)d).UpdateThumbs()));

        /// <summary>
        /// These fields are null until a template supplies the parts, so every use checks them
        /// first.
        /// </summary>
        private Canvas _elementTrack;
        private Thumb _elementLowerThumb;
        private Thumb _elementUpperThumb;
        private FrameworkElement _elementRange;

        public C1RangeSlider()
        {
            DefaultStyleKey = typeof(C1RangeSlider);
        }

        public event EventHandler<PropertyChangedEventArgs<double>> LowerValueChanged;
        public event EventHandler<PropertyChangedEventArgs<double>> UpperValueChanged;

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double LowerValue
        {
            get { return (double)GetValue(LowerValueProperty); }
            set { SetValue(LowerValueProperty, value); }
        }

        public double UpperValue
        {
            get { return (double)GetValue(UpperValueProperty); }
            set { SetValue(UpperValueProperty, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _elementTrack = GetTemplateChild(TrackElementName) as Canvas;
            _elementLowerThumb = GetTemplateChild(LowerThumbElementName) as Thumb;
            _elementUpperThumb = GetTemplateChild(UpperThumbElementName) as Thumb;
            _elementRange = GetTemplateChild(RangeElementName) as FrameworkElement;
            if (_elementLowerThumb != null)
            {
                // The converted delta is added to the current value, and coercion clamps the
                // result, so dragging past the other thumb or the track end leaves the thumb
                // there.
                _elementLowerThumb.DragDelta += (s, e) => LowerValue += ToValue(e);
            }
            if (_elementUpperThumb != null)
            {
                _elementUpperThumb.DragDelta += (s, e) => UpperValue += ToValue(e);
            }
            if (_elementTrack != null)
            {
                _elementTrack.SizeChanged += (s, e) => UpdateThumbs();
            }
            UpdateThumbs();
        }

        /// <summary>
        /// Clamps the value to the bounds first, then against the other value. With 0..100 and
        /// UpperValue 60, a LowerValue of 80 becomes 60 and a LowerValue of -5 becomes 0. If
        /// Minimum is greater than Maximum, the clamp yields Minimum.
        /// </summary>
        private double Coerce(double value, bool lower)
        {
            value = Math.Max(Minimum, Math.Min(Maximum, value));
            return lower ? Math.Min(value, UpperValue) : Math.Max(value, LowerValue);
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Lower is re-coerced before Upper. With Lower 40, Upper 90 and Maximum lowered to 50,
            // Lower stays 40 and Upper becomes max(50, 40) = 50. Each value that changes also goes
            // through OnValueChanged.
            d.CoerceValue(LowerValueProperty);
            d.CoerceValue(UpperValueProperty);
            ((C1RangeSlider)d).UpdateThumbs();
        }

        private void OnValueChanged(DependencyPropertyChangedEventArgs e, bool lower)
        {
            // The other value's bound depends on this one, so it is coerced again from its base
            // value. An Upper that was earlier raised up to Lower can fall back to its own base
            // value once Lower moves down.
            CoerceValue(lower ? UpperValueProperty : LowerValueProperty);
            UpdateThumbs();
            var handler = lower ? LowerValueChanged : UpperValueChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs<double> { OldValue = (double)e.OldValue, NewValue = (double)e.NewValue });
            }
        }

        private double TrackLength
        {
            get
            {
                if (_elementTrack == null)
                {
                    return 0;
                }
                // The usable travel is the track size minus two thumb sizes, because the thumbs
                // sit side by side. Both thumbs are measured by the lower thumb. A 200-pixel track
                // with 20-pixel thumbs gives 160, and the result is never below 0.
                bool horizontal = Orientation == Orientation.Horizontal;
                double thumb = _elementLowerThumb == null ? 0 : horizontal ? _elementLowerThumb.ActualWidth : _elementLowerThumb.ActualHeight;
                return Math.Max(0, (horizontal ? _elementTrack.ActualWidth : _elementTrack.ActualHeight) - 2 * thumb);
            }
        }

        // the change of value that a thumb's move stands for
        private double ToValue(DragDeltaEventArgs e)
        {
            double length = TrackLength;
            double pixels = Orientation == Orientation.Horizontal ? e.HorizontalChange : -e.VerticalChange;
            // With a travel of 160 and a range of 0..100, an 8-pixel drag changes the value by 8 *
            // 100 / 160 = 5. On a vertical slider, moving up (a negative VerticalChange) raises
            // the value. A travel of 0 gives no change.
            return length > 0 ? pixels * (Maximum - Minimum) / length : 0;
        }

        private void UpdateThumbs()
        {
            // Also returns when Maximum <= Minimum, which would otherwise divide by zero or a
            // negative span.
            if (_elementTrack == null || _elementLowerThumb == null || _elementUpperThumb == null || Maximum <= Minimum)
            {
                return;
            }
            bool horizontal = Orientation == Orientation.Horizontal;
            double thumb = horizontal ? _elementLowerThumb.ActualWidth : _elementLowerThumb.ActualHeight;
            double length = TrackLength;
            double lower = (LowerValue - Minimum) / (Maximum - Minimum) * length;
            // The upper thumb is shifted one thumb size further along, so at equal values the two
            // thumbs touch instead of overlapping. With a travel of 160, thumbs of 20, range
            // 0..100, Lower 25 and Upper 75, lower = 40 and upper = 140.
            double upper = (UpperValue - Minimum) / (Maximum - Minimum) * length + thumb;
            if (horizontal)
            {
                Canvas.SetLeft(_elementLowerThumb, lower);
                Canvas.SetLeft(_elementUpperThumb, upper);
            }
            else
            {
                // On a vertical slider, positions are measured from the bottom so that Minimum is
                // at the bottom. With a height of 200, the lower thumb's top is 200 - 40 - 20 =
                // 140 and the upper thumb's top is 200 - 140 - 20 = 40.
                double total = _elementTrack.ActualHeight;
                Canvas.SetTop(_elementLowerThumb, total - lower - thumb);
                Canvas.SetTop(_elementUpperThumb, total - upper - thumb);
            }
            if (_elementRange != null)
            {
                if (horizontal)
                {
                    // The range fills the gap between the thumbs: in the example it starts at 60
                    // and is 140 - 40 - 20 = 80 wide.
                    Canvas.SetLeft(_elementRange, lower + thumb);
                    _elementRange.Width = Math.Max(0, upper - lower - thumb);
                }
                else
                {
                    // Vertically the range's top is 200 - 140 = 60 and its height is 80. It
                    // therefore spans from the upper thumb's bottom edge at 60 to the lower
                    // thumb's top edge at 140.
                    Canvas.SetTop(_elementRange, _elementTrack.ActualHeight - upper);
                    _elementRange.Height = Math.Max(0, upper - lower - thumb);
                }
            }
        }
    }
}
