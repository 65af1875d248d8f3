using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

#if FENNORA
namespace FennoRa.Gauge
#else
namespace C1.Phone.Gauge
#endif
{
    /// <summary>
    /// A gauge whose scale is an arc around the pointer's origin: the minimum at the start angle,
    /// the maximum a sweep further (angles in degrees, clockwise from twelve o'clock). Locations
    /// across the scale are fractions of the radius (half the smaller side).
    /// </summary>
    [TemplatePart(Name = PointerCapElementName, Type = typeof(C1RadialGaugePointerCap))]
    public class C1RadialGauge : C1Gauge
    {
        internal const string PointerCapElementName = "PointerCap";

        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register("StartAngle", typeof(double), typeof(C1RadialGauge), new PropertyMetadata(-140.0, OnScaleChanged));
        public static readonly DependencyProperty SweepAngleProperty = DependencyProperty.Register("SweepAngle", typeof(double), typeof(C1RadialGauge), new PropertyMetadata(280.0, OnScaleChanged));
        public static readonly DependencyProperty PointerOriginProperty = DependencyProperty.Register("PointerOrigin", typeof(Point), typeof(C1RadialGauge), new PropertyMetadata(new Point(0.5, 0.5), OnScaleChanged));
        public static readonly DependencyProperty PointerCapStyleProperty = DependencyProperty.Register("PointerCapStyle", typeof(Style), typeof(C1RadialGauge), null);

        public C1RadialGauge()
        {
            DefaultStyleKey = typeof(C1RadialGauge);
        }

        /// <summary>Gets or sets the angle of the minimum.</summary>
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        /// <summary>Gets or sets the angle from the minimum to the maximum.</summary>
        public double SweepAngle
        {
            get { return (double)GetValue(SweepAngleProperty); }
            set { SetValue(SweepAngleProperty, value); }
        }

        /// <summary>Gets or sets the center of the arc, as fractions of the gauge's width and height.</summary>
        public Point PointerOrigin
        {
            get { return (Point)GetValue(PointerOriginProperty); }
            set { SetValue(PointerOriginProperty, value); }
        }

        /// <summary>Gets or sets the style of the cap over the pointer's origin.</summary>
        public Style PointerCapStyle
        {
            get { return (Style)GetValue(PointerCapStyleProperty); }
            set { SetValue(PointerCapStyleProperty, value); }
        }

#if !FENNORA
        // the phone gauge sets its pointer cap's looks on the gauge (its template binds them)
        public static readonly DependencyProperty PointerCapFillProperty = DependencyProperty.Register("PointerCapFill", typeof(Brush), typeof(C1RadialGauge), null);
        public static readonly DependencyProperty PointerCapSizeProperty = DependencyProperty.Register("PointerCapSize", typeof(Size), typeof(C1RadialGauge), new PropertyMetadata(new Size(0.12, 0.12)));
        public static readonly DependencyProperty PointerCapStrokeProperty = DependencyProperty.Register("PointerCapStroke", typeof(Brush), typeof(C1RadialGauge), null);
        public static readonly DependencyProperty PointerCapStrokeThicknessProperty = DependencyProperty.Register("PointerCapStrokeThickness", typeof(double), typeof(C1RadialGauge), new PropertyMetadata(1.0));

        /// <summary>Gets or sets the brush that fills the pointer cap.</summary>
        public Brush PointerCapFill
        {
            get { return (Brush)GetValue(PointerCapFillProperty); }
            set { SetValue(PointerCapFillProperty, value); }
        }

        /// <summary>Gets or sets the size of the pointer cap, as fractions of the gauge's smaller side.</summary>
        public Size PointerCapSize
        {
            get { return (Size)GetValue(PointerCapSizeProperty); }
            set { SetValue(PointerCapSizeProperty, value); }
        }

        /// <summary>Gets or sets the brush of the pointer cap's outline.</summary>
        public Brush PointerCapStroke
        {
            get { return (Brush)GetValue(PointerCapStrokeProperty); }
            set { SetValue(PointerCapStrokeProperty, value); }
        }

        /// <summary>Gets or sets the width of the pointer cap's outline.</summary>
        public double PointerCapStrokeThickness
        {
            get { return (double)GetValue(PointerCapStrokeThicknessProperty); }
            set { SetValue(PointerCapStrokeThicknessProperty, value); }
        }
#endif

        protected internal override C1GaugeDimension LogicalBounds
        {
            get { return new C1GaugeDimension { MinLocation = 0, MaxLocation = 1, MinWidth = 0, MaxWidth = 1 }; }
        }

        protected internal override double DefaultDecoratorLocation
        {
            get { return 0.8; }
        }

        private Point Center
        {
            get { return new Point(Context.ActualSize.Width * PointerOrigin.X, Context.ActualSize.Height * PointerOrigin.Y); }
        }

        private double Radius
        {
            get { return Math.Min(Context.ActualSize.Width, Context.ActualSize.Height) / 2; }
        }

        /// <summary>The angle of a value.</summary>
        protected double ValueToAngle(double value)
        {
            return StartAngle + SweepAngle * ValueToLogical(value);
        }

        // the point at an angle and a location (a fraction of the radius)
        private Point PointAt(double angle, double location)
        {
            double radians = angle * Math.PI / 180;
            Point center = Center;
            double r = Radius * location;
            return new Point(center.X + Math.Sin(radians) * r, center.Y - Math.Cos(radians) * r);
        }

        internal override void SetPointer(double value)
        {
            value = Math.Max(0.0, Math.Min(value, 1.0));
            double width = _elementPointer.ActualWidth > 0 ? _elementPointer.ActualWidth : Context.ActualSize.Width;
            double height = _elementPointer.ActualHeight > 0 ? _elementPointer.ActualHeight : Context.ActualSize.Height;
            _elementPointer.RenderTransform = new RotateTransform(StartAngle + SweepAngle * value, width * PointerOrigin.X, height * PointerOrigin.Y);
        }

        public override double OffsetToThickness(double offset, C1GaugeAxis axis)
        {
            return Radius * offset;
        }

        public override Transform GetTransform(double value, double yAxisLocation, bool rotate)
        {
            double angle = ValueToAngle(value);
            Point point = PointAt(angle, yAxisLocation);
            var tg = new TransformGroup();
            if (rotate)
            {
                tg.Children.Add(new RotateTransform { Angle = angle });
            }
            tg.Children.Add(new TranslateTransform { X = point.X, Y = point.Y });
            return tg;
        }

        public override Geometry GetGeometry(double startValue, double endValue, double yAxisStartLocation, double yAxisEndLocation, double relativeStartWidth, double relativeEndWidth)
        {
            // the arc is drawn through points two degrees (at most) apart
            double startAngle = ValueToAngle(startValue);
            double endAngle = ValueToAngle(endValue);
            int steps = Math.Max(3, (int)Math.Ceiling(Math.Abs(endAngle - startAngle) / 2) + 1);
            var inner = new PointCollection();
            var outer = new PointCollection();
            for (int i = 0; i < steps; i++)
            {
                double t = (double)i / (steps - 1);
                double angle = startAngle + (endAngle - startAngle) * t;
                double location = yAxisStartLocation + (yAxisEndLocation - yAxisStartLocation) * t;
                double width = relativeStartWidth + (relativeEndWidth - relativeStartWidth) * t;
                inner.Add(PointAt(angle, location));
                outer.Add(PointAt(angle, location + width));
            }
            return GeometryHelper.CreatePartialRing(inner, outer);
        }

        protected internal override void ApplyAlignment(FrameworkElement fe, C1GaugeAlignment alignment, double alignmentOffset, double value)
        {
            if (fe == null) return;
            double width = fe.ActualWidth;
            double height = fe.ActualHeight;
            // the element's center moves along the radius: toward the center (In), away from it (Out)
            double radians = ValueToAngle(value) * Math.PI / 180;
            double dx = Math.Sin(radians);
            double dy = -Math.Cos(radians);
            double extent = Math.Abs(dx) * width / 2 + Math.Abs(dy) * height / 2;
            double shift = alignmentOffset;
            if (alignment == C1GaugeAlignment.In)
            {
                shift = -(extent + alignmentOffset);
            }
            else if (alignment == C1GaugeAlignment.Out)
            {
                shift = extent + alignmentOffset;
            }
            fe.Margin = new Thickness { Left = -width / 2 + dx * shift, Top = -height / 2 + dy * shift };
        }

        protected override void GoToOffMode()
        {
            // the pointer rests at the minimum
            if (_elementPointer != null)
            {
                SetPointer(0);
            }
        }

        private static void OnScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1RadialGauge)d).OnLayoutChanged();
        }
    }
}
