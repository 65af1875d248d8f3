using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

#if FENNORA
namespace FennoRa.Gauge
#else
namespace C1.Phone.Gauge
#endif
{
    /// <summary>
    /// The base of the gauges: a value between a minimum and a maximum shown by a pointer, and the
    /// decorators (marks, labels) laid out along the scale in the decorators layer of the template.
    /// Subclasses map values to points of their scale (a line, an arc).
    /// </summary>
    [TemplatePart(Name = DecoratorsLayerElementName, Type = typeof(Canvas))]
    [TemplatePart(Name = PointerElementName, Type = typeof(FrameworkElement))]
    [ContentProperty("Decorators")]
    public abstract class C1Gauge : Control
    {
        internal const string DecoratorsLayerElementName = "DecoratorsLayer";
        internal const string PointerElementName = "Pointer";

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(C1Gauge), new PropertyMetadata(0.0, OnValuePropertyChanged));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(C1Gauge), new PropertyMetadata(0.0, (d, e) => ((C1Gauge)d).OnLayoutChanged()));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(C1Gauge), new PropertyMetadata(100.0, (d, e) => ((C1Gauge)d).OnLayoutChanged()));
        public static readonly DependencyProperty OffModeProperty = DependencyProperty.Register("OffMode", typeof(bool), typeof(C1Gauge), new PropertyMetadata(false, (d, e) => ((C1Gauge)d).UpdatePointer()));
        public static readonly DependencyProperty AutoDetectMarkTemplatesProperty = DependencyProperty.Register("AutoDetectMarkTemplates", typeof(bool), typeof(C1Gauge), new PropertyMetadata(true));
        public static readonly DependencyProperty DefaultBigMarkTemplateProperty = DependencyProperty.Register("DefaultBigMarkTemplate", typeof(DataTemplate), typeof(C1Gauge), null);
        public static readonly DependencyProperty DefaultMiddleMarkTemplateProperty = DependencyProperty.Register("DefaultMiddleMarkTemplate", typeof(DataTemplate), typeof(C1Gauge), null);
        public static readonly DependencyProperty DefaultSmallMarkTemplateProperty = DependencyProperty.Register("DefaultSmallMarkTemplate", typeof(DataTemplate), typeof(C1Gauge), null);
        public static readonly DependencyProperty DefaultTextStyleProperty = DependencyProperty.Register("DefaultTextStyle", typeof(Style), typeof(C1Gauge), null);

        internal Canvas _elementDecoratorsLayer;
        internal FrameworkElement _elementPointer;
        internal bool _isLoaded;

        protected C1Gauge()
        {
            Context = new GaugeDrawingContext { Gauge = this };
            Decorators = new C1GaugeDecoratorCollection(this);
        }

#if FENNORA
        /// <summary>The gauge's peer of the automation assembly (the linear gauge and the knob ask for their own).</summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1Gauge)) ?? base.OnCreateAutomationPeer();
        }
#endif

        #region properties

        /// <summary>Gets or sets the value that the pointer shows.</summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>Occurs when <see cref="Value"/> changes (the ranges bound to the value follow it).</summary>
        public event EventHandler<PropertyChangedEventArgs<double>> ValueChanged;

        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gauge = (C1Gauge)d;
            gauge.UpdatePointer();
            if (gauge.ValueChanged != null)
            {
                gauge.ValueChanged(gauge, new PropertyChangedEventArgs<double> { OldValue = (double)e.OldValue, NewValue = (double)e.NewValue });
            }
        }

        /// <summary>Gets or sets the value at the start of the scale.</summary>
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>Gets or sets the value at the end of the scale.</summary>
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>Gets or sets whether the gauge is off: the pointer then goes to its off position (see <see cref="GoToOffMode"/>).</summary>
        public bool OffMode
        {
            get { return (bool)GetValue(OffModeProperty); }
            set { SetValue(OffModeProperty, value); }
        }

        /// <summary>Gets or sets whether marks without a template take the gauge's default big, middle or small mark template.</summary>
        public bool AutoDetectMarkTemplates
        {
            get { return (bool)GetValue(AutoDetectMarkTemplatesProperty); }
            set { SetValue(AutoDetectMarkTemplatesProperty, value); }
        }

        public DataTemplate DefaultBigMarkTemplate
        {
            get { return (DataTemplate)GetValue(DefaultBigMarkTemplateProperty); }
            set { SetValue(DefaultBigMarkTemplateProperty, value); }
        }

        public DataTemplate DefaultMiddleMarkTemplate
        {
            get { return (DataTemplate)GetValue(DefaultMiddleMarkTemplateProperty); }
            set { SetValue(DefaultMiddleMarkTemplateProperty, value); }
        }

        public DataTemplate DefaultSmallMarkTemplate
        {
            get { return (DataTemplate)GetValue(DefaultSmallMarkTemplateProperty); }
            set { SetValue(DefaultSmallMarkTemplateProperty, value); }
        }

        /// <summary>Gets or sets the style of the labels that have no text style of their own.</summary>
        public Style DefaultTextStyle
        {
            get { return (Style)GetValue(DefaultTextStyleProperty); }
            set { SetValue(DefaultTextStyleProperty, value); }
        }

        /// <summary>Gets the marks, labels and other decorators of the scale.</summary>
        public C1GaugeDecoratorCollection Decorators { get; private set; }

        /// <summary>Gets the pointer of the template.</summary>
        public C1GaugePointer Pointer
        {
            get { return _elementPointer as C1GaugePointer; }
        }

        /// <summary>Gets the layout state that the decorators share.</summary>
        protected internal GaugeDrawingContext Context { get; private set; }

        /// <summary>Gets the size that the gauge takes when nothing limits it.</summary>
        public virtual Size DefaultSize
        {
            get { return new Size(200, 200); }
        }

        #endregion

        #region scale

        /// <summary>Gets the bounds of decorator locations and widths.</summary>
        protected internal abstract C1GaugeDimension LogicalBounds { get; }

        /// <summary>Gets the location of decorators that give none.</summary>
        protected internal abstract double DefaultDecoratorLocation { get; }

        /// <summary>Moves the pointer to a value given as its fraction of the scale (0 at the minimum, 1 at the maximum).</summary>
        internal abstract void SetPointer(double value);

        /// <summary>The transform that places an element at a value and a location across the scale.</summary>
        public abstract Transform GetTransform(double value, double yAxisLocation, bool rotate);

        /// <summary>The shape of the band between two values, from a location and a width at each end.</summary>
        public abstract Geometry GetGeometry(double startValue, double endValue, double yAxisStartLocation, double yAxisEndLocation, double relativeStartWidth, double relativeEndWidth);

        /// <summary>Sets the margin that aligns an element (already placed at its value) in, out of or on the scale.</summary>
        protected internal abstract void ApplyAlignment(FrameworkElement fe, C1GaugeAlignment alignment, double alignmentOffset, double value);

        /// <summary>The length in pixels of a location offset along an axis.</summary>
        public abstract double OffsetToThickness(double offset, C1GaugeAxis axis);

        /// <summary>The fraction of the scale at a value: 0 at the minimum, 1 at the maximum.</summary>
        protected internal double ValueToLogical(double value)
        {
            return Maximum == Minimum ? 0 : (value - Minimum) / (Maximum - Minimum);
        }

        /// <summary>
        /// The location at which an element of a size (in pixels) stands in, out of or on the
        /// location given, moved by the alignment offset (in pixels) away from it.
        /// </summary>
        public double GetAlignedOffset(double location, double size, C1GaugeAlignment alignment, double alignmentOffset)
        {
            double unit = OffsetToThickness(1, C1GaugeAxis.Y);
            if (unit == 0)
            {
                return location;
            }
            double shift = alignmentOffset;
            if (alignment == C1GaugeAlignment.In)
            {
                shift = -(size / 2 + alignmentOffset);
            }
            else if (alignment == C1GaugeAlignment.Out)
            {
                shift = size / 2 + alignmentOffset;
            }
            return location + shift / unit;
        }

        #endregion

        #region layout

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_elementDecoratorsLayer != null)
            {
                _elementDecoratorsLayer.SizeChanged -= OnLayerSizeChanged;
            }
            _elementDecoratorsLayer = GetTemplateChild(DecoratorsLayerElementName) as Canvas;
            _elementPointer = GetTemplateChild(PointerElementName) as FrameworkElement;
            _isLoaded = true;
            if (_elementDecoratorsLayer != null)
            {
                _elementDecoratorsLayer.SizeChanged += OnLayerSizeChanged;
            }
            // the decorators' elements move into the new layer
            Context.Reset();
            OnLayoutChanged();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            Size size = DefaultSize;
            return new Size(double.IsInfinity(constraint.Width) ? size.Width : constraint.Width,
                double.IsInfinity(constraint.Height) ? size.Height : constraint.Height);
        }

        private void OnLayerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnLayoutChanged();
        }

        /// <summary>Lays the decorators out again for the current size and scale, and moves the pointer.</summary>
        protected void OnLayoutChanged()
        {
            Context.DesignSize = DefaultSize;
            if (_elementDecoratorsLayer != null)
            {
                var size = new Size(_elementDecoratorsLayer.ActualWidth, _elementDecoratorsLayer.ActualHeight);
                if (Context.ActualSize == size)
                {
                    Context.OnLayoutChanged();
                }
                else
                {
                    Context.ActualSize = size;
                }
            }
            UpdatePointer();
        }

        /// <summary>Moves the pointer to the value, or to its off position in off mode.</summary>
        internal void UpdatePointer()
        {
            if (!_isLoaded || _elementPointer == null)
            {
                return;
            }
            if (OffMode)
            {
                GoToOffMode();
                return;
            }
            _elementPointer.Visibility = Visibility.Visible;
            SetPointer(ValueToLogical(Value));
        }

        /// <summary>Shows the gauge switched off: the pointer hides.</summary>
        protected virtual void GoToOffMode()
        {
            if (Pointer != null)
            {
                Pointer.Visibility = Visibility.Collapsed;
            }
        }

        #endregion
    }
}
