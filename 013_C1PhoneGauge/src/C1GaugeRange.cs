/*
 * Draws one filled band along the gauge scale between CalculatedFrom and CalculatedTo, and raises
 * ValueEnter and ValueLeave when the gauge value moves into or out of that span. Every property
 * change goes through a private handler to UpdateLayout. UpdateCalculatedValues resolves the width
 * and location properties, where NaN means unset, and, when ValueBinding is From or To, replaces
 * that end with the gauge's current value. UpdateLayout keeps one Path per range in the drawing
 * context and rebuilds its geometry from the clamped span. OnContextChanged moves the ValueChanged
 * subscription and the Path to the new context, and the ValueChanged handler keeps the
 * inside/outside state.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System;

namespace C1.Phone.Gauge
{
    /// <summary>
    /// Represents ranges for a gauge.
    /// </summary>
    public class C1GaugeRange : C1GaugeDecorator
    {
        #region Events

        /// <summary>
        /// Occurs when a gauge value startes being inside selected range.
        /// </summary>
        public event EventHandler ValueEnter;

        /// <summary>
        /// Occurs when a gauge value leaves selected range.
        /// </summary>
        public event EventHandler ValueLeave;

        #endregion

        #region Public Dependency Properties

        /// <summary>
        /// Identifies the <see cref="C1GaugeRange.ValueBinding"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueBindingProperty =
            DependencyProperty.Register(
                "ValueBinding",
                typeof(RangeValueBinding),
                typeof(C1GaugeRange),
                new PropertyMetadata(
                    RangeValueBinding.None,
                    new PropertyChangedCallback(OnValueBindingPropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="C1GaugeRange.Width"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register(
                "Width",
                typeof(double),
                typeof(C1GaugeRange),
                new PropertyMetadata(
                    0.1,
                    new PropertyChangedCallback(OnWidthPropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="C1GaugeRange.StartWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StartWidthProperty =
            DependencyProperty.Register(
                "StartWidth",
                typeof(double),
                typeof(C1GaugeRange),
                new PropertyMetadata(
                    double.NaN,
                    new PropertyChangedCallback(OnStartWidthPropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="C1GaugeRange.EndWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EndWidthProperty =
            DependencyProperty.Register(
                "EndWidth",
                typeof(double),
                typeof(C1GaugeRange),
                new PropertyMetadata(
                    double.NaN,
                    new PropertyChangedCallback(OnEndWidthPropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="C1GaugeRange.Fill"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register(
                "Fill",
                typeof(Brush),
                typeof(C1GaugeRange),
                new PropertyMetadata(
                    new SolidColorBrush(Colors.Transparent),
                    new PropertyChangedCallback(OnFillPropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="C1GaugeRange.Stroke"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register(
                "Stroke",
                typeof(Brush),
                typeof(C1GaugeRange),
                new PropertyMetadata(
                    new SolidColorBrush(Colors.Transparent),
                    new PropertyChangedCallback(OnStrokePropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="C1GaugeRange.StrokeThickness"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register(
                "StrokeThickness",
                typeof(double),
                typeof(C1GaugeRange),
                new PropertyMetadata(
                    0.0,
                    new PropertyChangedCallback(OnStrokeThicknessPropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="C1GaugeRange.StartLocation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StartLocationProperty =
            DependencyProperty.Register(
                "StartLocation",
                typeof(double),
                typeof(C1GaugeRange),
                new PropertyMetadata(
                    double.NaN,
                    new PropertyChangedCallback(OnStartLocationPropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="C1GaugeRange.EndLocation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EndLocationProperty =
            DependencyProperty.Register(
                "EndLocation",
                typeof(double),
                typeof(C1GaugeRange),
                new PropertyMetadata(
                    double.NaN,
                    new PropertyChangedCallback(OnEndLocationPropertyChanged)));

        #endregion
        
        #region Public Properties

        /// <summary>
        /// Gets or sets value parameter to bind range.
        /// </summary>
        public RangeValueBinding ValueBinding
        {
            // None, the default, leaves both ends of the span as the base calculation sets them;
            // From or To makes that end follow the gauge's Value in UpdateCalculatedValues.
            get { return (RangeValueBinding)GetValue(ValueBindingProperty); }
            set { SetValue(ValueBindingProperty, value); }
        }

        /// <summary>
        /// Each static change callback here casts the sender to C1GaugeRange and passes the old
        /// value to a private instance handler; those handlers ignore the old value and only call
        /// UpdateLayout with a reason.
        /// </summary>
        private static void OnValueBindingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1GaugeRange thisInstance = d as C1GaugeRange;
            RangeValueBinding oldValue = (RangeValueBinding)e.OldValue;
            thisInstance.OnValueBindingChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets range width.
        /// </summary>
        public double Width
        {
            // Width is only the fallback for StartWidth and has no effect while StartWidth is set;
            // its default is 0.1.
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        private static void OnWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1GaugeRange thisInstance = d as C1GaugeRange;
            double oldValue = (double)e.OldValue;
            thisInstance.OnWidthChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets range start width.
        /// </summary>
        public double StartWidth
        {
            // NaN, the default, means unset, and the start width is then taken from Width in
            // UpdateCalculatedValues.
            get { return (double)GetValue(StartWidthProperty); }
            set { SetValue(StartWidthProperty, value); }
        }

        private static void OnStartWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1GaugeRange thisInstance = d as C1GaugeRange;
            double oldValue = (double)e.OldValue;
            thisInstance.OnStartWidthChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets range end width.
        /// </summary>
        public double EndWidth
        {
            // NaN, the default, makes CalculatedEndWidth equal CalculatedStartWidth; any other
            // value sets the end width on its own.
            get { return (double)GetValue(EndWidthProperty); }
            set { SetValue(EndWidthProperty, value); }
        }

        private static void OnEndWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1GaugeRange thisInstance = d as C1GaugeRange;
            double oldValue = (double)e.OldValue;
            thisInstance.OnEndWidthChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets range fill brush.
        /// </summary>
        public Brush Fill
        {
            // Fill and Stroke both default to transparent brushes and StrokeThickness to 0, so a
            // range shows nothing until Fill or a stroke is set.
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        private static void OnFillPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1GaugeRange thisInstance = d as C1GaugeRange;
            Brush oldValue = (Brush)e.OldValue;
            thisInstance.OnFillChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets range stroke brush.
        /// </summary>
        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        private static void OnStrokePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1GaugeRange thisInstance = d as C1GaugeRange;
            Brush oldValue = (Brush)e.OldValue;
            thisInstance.OnStrokeChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets range stroke thickness.
        /// </summary>
        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        private static void OnStrokeThicknessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1GaugeRange thisInstance = d as C1GaugeRange;
            double oldValue = (double)e.OldValue;
            thisInstance.OnStrokeThicknessChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets range start location.
        /// </summary>
        public double StartLocation
        {
            // NaN, the default, puts the start at the base CalculatedLocation; any other value
            // goes through ToSafeLocation first.
            get { return (double)GetValue(StartLocationProperty); }
            set { SetValue(StartLocationProperty, value); }
        }

        private static void OnStartLocationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1GaugeRange thisInstance = d as C1GaugeRange;
            double oldValue = (double)e.OldValue;
            thisInstance.OnStartLocationChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets range end location.
        /// </summary>
        public double EndLocation
        {
            // NaN, the default, makes the end location equal the resolved start location.
            get { return (double)GetValue(EndLocationProperty); }
            set { SetValue(EndLocationProperty, value); }
        }

        private static void OnEndLocationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1GaugeRange thisInstance = d as C1GaugeRange;
            double oldValue = (double)e.OldValue;
            thisInstance.OnEndLocationChanged(oldValue);
        }

        #endregion
        
        #region C1GaugeDecorator overrides

       /// <summary>
        /// Updates the calculated values. This method is called before the UpdateLayout method.
        /// </summary>
        protected override void UpdateCalculatedValues()
        {
            // The base call runs first, and the assignments below then take precedence over
            // whatever it set for these values.
            base.UpdateCalculatedValues();

            // handle bindings to value
            if (this.ValueBinding == RangeValueBinding.From)
            {
                // A NaN gauge value counts as 0, so a bound end never becomes NaN.
                CalculatedFrom = double.IsNaN(Context.Gauge.Value) ? 0 : Context.Gauge.Value;
            }

            // The two checks are independent, but ValueBinding holds a single value, so at most
            // one end follows the gauge.
            if (this.ValueBinding == RangeValueBinding.To)
            {
                CalculatedTo = double.IsNaN(Context.Gauge.Value) ? 0 : Context.Gauge.Value;
            }

            // The start width is StartWidth, or else Width, or else 0, with negative values
            // clamped to 0. For example, StartWidth NaN and Width -0.2 give 0, and StartWidth NaN
            // with the default Width gives 0.1.
            this.CalculatedStartWidth = double.IsNaN(this.StartWidth) ?
                (double.IsNaN(this.Width) ? 0 : Math.Max(this.Width, 0)) : Math.Max(this.StartWidth, 0);
            // This runs after the start width because an unset EndWidth copies it. EndWidth 0.3
            // with the default Width gives a start of 0.1 and an end of 0.3.
            this.CalculatedEndWidth = double.IsNaN(this.EndWidth) ?
                this.CalculatedStartWidth : Math.Max(this.EndWidth, 0);
            // Locations follow the same pattern: the start falls back to the base
            // CalculatedLocation, and the end, computed afterwards, falls back to the resolved
            // start.
            this.CalculatedStartLocation = double.IsNaN(this.StartLocation) ?
                this.CalculatedLocation : this.ToSafeLocation(this.StartLocation);
            this.CalculatedEndLocation = double.IsNaN(this.EndLocation) ?
                this.CalculatedStartLocation : this.ToSafeLocation(this.EndLocation);
        }

        /// <summary>
        /// Updates the layout of this <see cref="C1GaugeRange"/>. This method is called when
        /// property values change.
        /// </summary>
        /// <param name="reason">A reason of the layout update.</param>
       protected internal override void UpdateLayout(UpdateLayoutReason reason)
        {
            // While IsInternalSetting is true, the whole update is skipped, including the base
            // step.
            if (this.IsInternalSetting)
            {
                return;
            }

            base.UpdateLayout(reason);

            // Without a drawing context there is nowhere to place the Path, so only the base
            // update runs.
            if (this.Context == null)
            {
                return;
            }

            // The Path is created once per context and tagged with this range. OnContextChanged
            // removes it and clears the field, so the next layout creates a new one in the new
            // context.
            if (this._drawing == null)
            {
                this._drawing = new Path();
                this._drawing.Tag = this;
                this.Context.AddElement(this._drawing);
            }

            // All visual properties are copied on every layout, so any reason refreshes all of
            // them.
            this._drawing.Opacity = this.Opacity;
            this._drawing.OpacityMask = this.OpacityMask;
            this._drawing.Visibility = this.Visibility;
            this._drawing.Fill = this.Fill;
            this._drawing.Stroke = this.Stroke;
            this._drawing.StrokeThickness = this.StrokeThickness;
            // The geometry is cleared first, so an empty span (From equal to To) leaves the Path
            // with no data rather than an old shape.
            this._drawing.Data = null;
            if (CalculatedFrom != CalculatedTo)
            {
                double max, min;
                // A reversed span is swapped so that min is the smaller end, and both ends are
                // clamped to the gauge's Minimum and Maximum. With Minimum 0 and Maximum 100, From
                // 80 and To 120 give min 80 and max 100, and so do From 120 and To 80.
                if (this.CalculatedTo > this.CalculatedFrom)
                {
                    min = Math.Max(this.Context.Gauge.Minimum, this.CalculatedFrom);
                    max = Math.Min(this.Context.Gauge.Maximum, this.CalculatedTo);

                }
                else
                {
                    min = Math.Max(this.Context.Gauge.Minimum, this.CalculatedTo);
                    max = Math.Min(this.Context.Gauge.Maximum, this.CalculatedFrom);
                }

                // The gauge builds the shape from the clamped value span and the resolved start
                // and end locations and widths.
                this._drawing.Data = this.Context.Gauge.GetGeometry(
                    min, max, this.CalculatedStartLocation, this.CalculatedEndLocation, this.CalculatedStartWidth, this.CalculatedEndWidth);
            }
        }

        /// <summary>
        /// Called before the <see cref="C1GaugeDecorator.Context"/> property value changes.
        /// </summary>
        /// <param name="oldValue">The old value of the <see cref="C1GaugeDecorator.Context"/> property.</param>
        protected override void OnContextChanged(GaugeDrawingContext oldValue)
        {
            base.OnContextChanged(oldValue);

            // The ValueChanged subscription and the Path both belong to the previous context, so
            // both are released there. Without this, the range would keep reacting to the old
            // gauge and drawing in it.
            if (oldValue != null)
            {
                oldValue.Gauge.ValueChanged -= Gauge_ValueChanged;

                if (this._drawing != null)
                {
                    oldValue.RemoveElement(this._drawing);
                    this._drawing = null;
                }
            }

            // The handler is attached only while a context exists, so Gauge_ValueChanged can read
            // Context.Gauge without a null check.
            if (this.Context != null)
                this.Context.Gauge.ValueChanged += Gauge_ValueChanged;
        }

        #endregion
        
        #region Events handling

        /// <summary>
        /// The handler keeps inside/outside state in _in and raises an event only when that state
        /// flips, not on every value change. Entry bounds are inclusive: with From 20 and To 40,
        /// moving from 10 to 30 raises ValueEnter, and moving on to 45 raises ValueLeave. When From
        /// equals To, neither test matches, so no event is raised. _in starts false, so a value
        /// that is already inside raises ValueEnter on the first change.
        /// </summary>
        private void Gauge_ValueChanged(object sender, PropertyChangedEventArgs<double> e)
        {
            // find if value is in range now
            if (this.ValueBinding != RangeValueBinding.None)
            {
                // A bound range moves with the value, so its layout is refreshed on each change.
                this.UpdateLayout(UpdateLayoutReason.AppearanceChanged);
            }

            // The span may run either way, so each test below has one branch for From below To and
            // one for From above To.
            double to = CalculatedTo;
            double from = CalculatedFrom;
            if (_in)
            {
                // leaving range
                if ((to > from && (Context.Gauge.Value < from || to < Context.Gauge.Value)) ||
                    (from > to && (Context.Gauge.Value > from || to > Context.Gauge.Value)))
                {
                    // Leaving means the value has gone past either bound; landing exactly on a
                    // bound still counts as inside.
                    _in = false;
                    if (ValueLeave != null)
                        ValueLeave(this, new EventArgs());
                }
            }
            else
            {
                // entering range
                if ((to > from && (from <= Context.Gauge.Value && Context.Gauge.Value <= to)) ||
                    (from > to && (from >= Context.Gauge.Value && Context.Gauge.Value >= to)))
                {
                    _in = true;
                    if (ValueEnter != null)
                        ValueEnter(this, new EventArgs());
                }
            }
        }

        #endregion

        #region Internal members

        /// <summary>
        /// This is the single Path the range draws into. It is null until the first layout with a
        /// context, and null again after a context change.
        /// </summary>
        private Path _drawing;
         
        // tracking state of being inside the range
        private bool _in = false;

        #region Protected properties

        /// <summary>
        /// Gets calculated start width.
        /// </summary>
        protected double CalculatedStartWidth { get; set; }
        
        /// <summary>
        /// Gets calculated end width.
        /// </summary>
        protected double CalculatedEndWidth { get; set; }

        /// <summary>
        /// Gets calculated start location.
        /// </summary>
        protected double CalculatedStartLocation { get; set; }

        /// <summary>
        /// Gets calculated end location.
        /// </summary>
        protected double CalculatedEndLocation { get; set; }

        #endregion

        #region Notification handlers
        
        /// <summary>
        /// Changes to start/end width and start/end location pass DefinitionChanged, while Width,
        /// Fill, Stroke and StrokeThickness pass AppearanceChanged. UpdateLayout here does the same
        /// work for every reason and only forwards the reason to the base update.
        /// </summary>
        private void OnStartWidthChanged(double oldValue)
        {
            this.UpdateLayout(UpdateLayoutReason.DefinitionChanged);
        }

        private void OnEndWidthChanged(double oldValue)
        {
            this.UpdateLayout(UpdateLayoutReason.DefinitionChanged);
        }

        private void OnWidthChanged(double oldValue)
        {
            this.UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }

        private void OnStrokeChanged(Brush oldValue)
        {
            this.UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }

        private void OnStrokeThicknessChanged(double oldValue)
        {
            this.UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }

        private void OnFillChanged(Brush oldValue)
        {
            this.UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }

        /// <summary>
        /// Changing which end is bound changes the span, so it is reported as a definition change.
        /// </summary>
        private void OnValueBindingChanged(RangeValueBinding oldValue)
        {
            this.UpdateLayout(UpdateLayoutReason.DefinitionChanged);
        }

        private void OnEndLocationChanged(double oldValue)
        {
            this.UpdateLayout(UpdateLayoutReason.DefinitionChanged);
        }
        
        private void OnStartLocationChanged(double oldValue)
        {
            this.UpdateLayout(UpdateLayoutReason.DefinitionChanged);
        }

        #endregion
        #endregion
    }
    
    /// <summary>
    /// Contains information about the <see cref="C1GaugeRange"/> decorator.
    /// </summary>
    public class C1GaugeRangeInfo : C1GaugeDecoratorInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1GaugeRangeInfo"/> class.
        /// </summary>
        /// <param name="range">The range that is a base for the information.</param>
        public C1GaugeRangeInfo(C1GaugeRange range) : base(range)
        {
            this.Decorator = range;
        }

        /// <summary>
        /// Gets the range decorator linked with the range info.
        /// </summary>
        public C1GaugeRange GaugeRange
        {
            // Returns null if Decorator has since been set to something that is not a
            // C1GaugeRange.
            get { return this.Decorator as C1GaugeRange; }
        }
    }
}
