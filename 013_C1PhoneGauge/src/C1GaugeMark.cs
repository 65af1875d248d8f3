using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Media;
using System.Windows.Shapes;

namespace C1.Phone.Gauge
{
    /// <summary>
    /// Represents marks for a gauge.
    /// </summary>
    public class C1GaugeMark : C1GaugeDecorator
    {
        #region Public Dependency Properties

        /// <summary>
        /// Identifies the <see cref="C1GaugeMark.Template"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TemplateProperty =
            DependencyProperty.Register(
                "Template",
                typeof(DataTemplate),
                typeof(C1GaugeMark),
                new PropertyMetadata(
                    new PropertyChangedCallback(OnTemplatePropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="C1GaugeMark.Interval"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register(
                "Interval",
                typeof(double),
                typeof(C1GaugeMark),
                new PropertyMetadata(
                    0.0,
                    new PropertyChangedCallback(OnIntervalPropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="C1GaugeMark.Alignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AlignmentProperty =
            DependencyProperty.Register(
                "Alignment",
                typeof(C1GaugeAlignment),
                typeof(C1GaugeMark),
                new PropertyMetadata(
                    C1GaugeAlignment.Center,
                    new PropertyChangedCallback(OnAlignmentPropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="C1GaugeMark.AlignmentOffset"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AlignmentOffsetProperty =
            DependencyProperty.Register(
                "AlignmentOffset",
                typeof(double),
                typeof(C1GaugeMark),
                new PropertyMetadata(
                    0.0,
                    new PropertyChangedCallback(OnAlignmentOffsetPropertyChanged)));

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the template to use to present mark of a gauge.
        /// </summary>
        public DataTemplate Template
        {
            get { return (DataTemplate)GetValue(TemplateProperty); }
            set { SetValue(TemplateProperty, value); }
        }

        private static void OnTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1GaugeMark thisInstance = d as C1GaugeMark;
            DataTemplate oldValue = (DataTemplate)e.OldValue;
            thisInstance.OnTemplateChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the interval beetween marks.
        /// </summary>
        /// <remarks>
        /// <see cref="Interval"/> value of <see langword="0"/> means that only
        /// one mark is shown in the origin value of this <see cref="C1GaugeMark"/>.
        /// </remarks>
        public double Interval
        {
            get { return (double)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        private static void OnIntervalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1GaugeMark thisInstance = d as C1GaugeMark;
            double oldValue = (double)e.OldValue;
            thisInstance.OnIntervalChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets mark relative alignment.
        /// </summary>
        public C1GaugeAlignment Alignment
        {
            get { return (C1GaugeAlignment)GetValue(AlignmentProperty); }
            set { SetValue(AlignmentProperty, value); }
        }

        private static void OnAlignmentPropertyChanged(DependencyObject d,
           DependencyPropertyChangedEventArgs e)
        {
            C1GaugeMark thisInstance = d as C1GaugeMark;
            C1GaugeAlignment oldValue = (C1GaugeAlignment)e.OldValue;
            thisInstance.OnAlignmentChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets offset of mark relative alignment.
        /// </summary>
        public double AlignmentOffset
        {
            get { return (double)GetValue(AlignmentOffsetProperty); }
            set { SetValue(AlignmentOffsetProperty, value); }
        }

        private static void OnAlignmentOffsetPropertyChanged(DependencyObject d,
           DependencyPropertyChangedEventArgs e)
        {
            C1GaugeMark thisInstance = d as C1GaugeMark;
            double oldValue = (double)e.OldValue;
            thisInstance.OnAlignmentOffsetChanged(oldValue);
        }

        /// <summary>
        /// Gets the arrange values of this <see cref="C1GaugeMark"/>.
        /// </summary>
        protected internal override System.Collections.Generic.IList<double> RepeaterValues
        {
            get
            {
                // Marks are generated from CalculatedFrom at every Interval step up to
                // CalculatedTo; an Interval of zero yields a single mark at CalculatedFrom, and a
                // range that does not rise yields no marks unless Interval is zero.
                return DecoratorUtils.GenerateValues(this.CalculatedFrom, this.CalculatedTo, this.Interval);
            }
        }

        #endregion

        #region C1GaugeDecorator overrides

        /// <summary>
        /// Updates the layout of this <see cref="C1GaugeMark"/>.
        /// </summary>
        /// <param name="reason">The reason.</param>
        protected internal override void UpdateLayout(UpdateLayoutReason reason)
        {
            base.UpdateLayout(reason);
        }

        /// <summary>
        /// Determines that the mark is visible for the value.
        /// </summary>
        /// <param name="value">The gauge's value.</param>
        /// <returns>
        /// Returns <see langword="true"/> or <see langword="false"/>.
        /// </returns>
        protected internal override bool IsVisible(double value)
        {
            // A mark not attached to a gauge is never visible; once attached, it is visible only
            // for values between the gauge's Minimum and Maximum in either order.
            if (this.Context == null)
            {
                return false;
            }

            return DecoratorUtils.IsInRange(value, this.Context.Gauge.Minimum, this.Context.Gauge.Maximum);
        }

       /// <summary>
        /// Shows visual element for specified value.
        /// </summary>
        /// <param name="context">A drawing context.</param>
        /// <param name="value">A gauge's value.</param>
        protected internal override void ShowVisual(GaugeDrawingContext context, double value)
        {
            base.ShowVisual(context, value);
            ContentPresenter presenter = GetPresenter(context, value);

            // Content is rebuilt only when the template was reset or nothing is loaded yet, so
            // ordinary value or appearance updates reuse the existing visual.
            if (IsResetting || presenter.Content == null)
            {
                // Templates are not loaded while the drawing context has zero width or height; the
                // presenter stays empty and a later pass loads it.
                if (context.ActualSize.Width != 0d && context.ActualSize.Height != 0d)
                {
                    DataTemplate fallbackTemplate = null;

                    if (context.Gauge.AutoDetectMarkTemplates)
                    {
                        fallbackTemplate = this.OnDetectMarkTemplate();
                    }

                    presenter.Content = DecoratorUtils.LoadTemplate(this.Template, fallbackTemplate);
                }
            }

            presenter.Opacity = Opacity;
            presenter.OpacityMask = OpacityMask;
            presenter.Visibility = Visibility;

            FrameworkElement visual = presenter.Content as FrameworkElement;
            if (visual != null)
            {
                visual.DataContext = value;

                // The presenter's transform group holds two slots: slot 0 for the radial resizing
                // transform and slot 1 for the placement at the value; the slot order sets the
                // order in which they apply.
                TransformGroup groupTransform = DecoratorUtils.TransformGroup(presenter, 2);
                if (this.Context.Gauge is C1RadialGauge)
                {
                    groupTransform.Children[0] = context.ResizingTransform;
                }

                Size controlSize;
                // A Shape is moved into a separate Border for measuring and then put back, and the
                // presenter's content is cleared first because an element can have only one parent
                // at a time.
                if (visual is Shape)
                {
                    presenter.Content = null;
                    this._measureBorder.Child = visual;
                    this._measureBorder.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    controlSize = visual.DesiredSize;
                    this._measureBorder.Child = null;
                    presenter.Content = visual;
                }
                else
                {
                    visual.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    controlSize = visual.DesiredSize;
                }

                // The offset uses the measured height, so the visual must be measured before the
                // transform at the value is built.
                double offset = this.Context.Gauge.GetAlignedOffset(
                    CalculatedLocation, controlSize.Height, Alignment, AlignmentOffset);
                groupTransform.Children[1] = context.Gauge.GetTransform(value, offset, true);

                // Negative margins of half the size centre the visual on its anchor point; for
                // example a 10 by 4 mark gets margins of -5, -2, 5, 2.
                visual.Margin = new Thickness(
                    -controlSize.Width / 2, -controlSize.Height / 2, controlSize.Width / 2, controlSize.Height / 2);
            }
        }

        #endregion

        #region Internal members

        private Border _measureBorder = new Border();

        /// <summary>
        /// IsRepeater makes the mark draw one visual for each value in RepeaterValues.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            IsRepeater = true;
        }

        /// <summary>
        /// Called before the <see cref="C1GaugeMark.Template"/> dependency property
        /// value changes.
        /// </summary>
        /// <param name="oldValue">The old value of the <see cref="C1GaugeMark.Template"/> property.</param>
        private void OnTemplateChanged(DataTemplate oldValue)
        {
            // IsResetting forces ShowVisual to reload content from the new template for every mark
            // value during this update; it is cleared afterwards so that later updates keep the
            // loaded visuals.
            IsResetting = true;
            this.UpdateLayout(UpdateLayoutReason.TemplateChanged);
            IsResetting = false;
        }

        /// <summary>
        /// Called before the <see cref="C1GaugeMark.Alignment"/> dependency property
        /// value changes.
        /// </summary>
        /// <param name="oldValue">The old value of the <see cref="C1GaugeMark.Alignment"/> property.</param>
        private void OnAlignmentChanged(C1GaugeAlignment oldValue)
        {
            this.UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }

        /// <summary>
        /// Called before the <see cref="C1GaugeMark.AlignmentOffset"/> dependency property
        /// value changes.
        /// </summary>
        /// <param name="oldValue">The old value of the <see cref="C1GaugeMark.AlignmentOffset"/> property.</param>
        private void OnAlignmentOffsetChanged(double oldValue)
        {
            this.UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }

        /// <summary>
        /// Called before the <see cref="C1GaugeMark.Interval"/> dependency property
        /// value changes.
        /// </summary>
        /// <param name="oldValue">The old value of the <see cref="C1GaugeMark.Interval"/> property.</param>
        private void OnIntervalChanged(double oldValue)
        {
            // A negative interval is clamped to zero, so it behaves as the single-mark case; the
            // assignment re-enters this handler once with zero, which passes the check and updates
            // layout, so the layout is updated twice.
            if (this.Interval < 0.0)
            {
                this.Interval = 0.0;
            }

            // DefinitionChanged makes the repeater manager regenerate the set of mark values
            // instead of only redrawing the existing visuals.
            this.UpdateLayout(UpdateLayoutReason.DefinitionChanged);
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

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="C1GaugeMark"/>
        /// class.
        /// </summary>
        public C1GaugeMark()
        {
            SetCustomDefaultValues();
        }

        /// <summary>
        /// Detects and returns mark's default template.
        /// </summary>
        /// <returns></returns>
        protected virtual DataTemplate OnDetectMarkTemplate()
        {
            DataTemplate result = null;

            // Only marks without an explicit Template take part in default selection, ordered as
            // they appear in the gauge's Decorators collection: the first gets the big template,
            // the second the middle one, and every later one the small one.
            var markList = (from item in this.Context.Gauge.Decorators.OfType<C1GaugeMark>()
                            where item.Template == null
                            select item).ToList();

            // A mark with its own Template is not in the list, so it gets no fallback and null is
            // returned.
            if (markList.Contains(this))
            {
                if (markList.Count > 0 && markList[0] == this)
                {
                    result = this.Context.Gauge.DefaultBigMarkTemplate;
                }
                else if (markList.Count > 1 && markList[1] == this)
                {
                    result = this.Context.Gauge.DefaultMiddleMarkTemplate;
                }
                else
                {
                    result = this.Context.Gauge.DefaultSmallMarkTemplate;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Contains information about the <see cref="C1GaugeMark"/> decorator.
    /// </summary>
    public class C1GaugeMarkInfo : C1GaugeDecoratorInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1GaugeMarkInfo"/> class.
        /// </summary>
        /// <param name="mark">The mark that is a base for the information.</param>
        public C1GaugeMarkInfo(C1GaugeMark mark) : base(mark)
        {
            this.Decorator = mark;
        }

        /// <summary>
        /// Gets or sets the gauge's value.
        /// </summary>
        public double Value { get; set; }
 
        /// <summary>
        /// Gets the mark decorator linked with the mark info.
        /// </summary>
        public C1GaugeMark GaugeMark
        {
            get { return this.Decorator as C1GaugeMark; }
        }
    }
}
