/*
 * Draws a series of marks along a gauge scale, one visual per value generated from the calculated
 * range and the Interval. Changes to the Template, Interval, Alignment, AlignmentOffset, stroke
 * and fill properties all lead to UpdateLayout with a reason. The base decorator then calls
 * ShowVisual for each value. ShowVisual loads the template content when needed, binds the value to
 * it, and measures it. It then places the mark through a two-slot transform group, using the
 * gauge's alignment offset and its per-value transform.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FennoRa.Gauge
{
    /// <summary>
    /// Represents marks along the gauge scale.
    /// </summary>
    public class C1GaugeMark : C1GaugeDecorator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1GaugeMark"/> class.
        /// </summary>
        public C1GaugeMark()
        {
            this.SetCustomDefaultValues();
        }

        private void SetCustomDefaultValues()
        {
            // As a repeater, the mark is drawn once for each value returned by RepeaterValues
            // rather than as a single visual.
            this.IsRepeater = true;
        }

        #region Template

        /// <summary>
        /// Identifies the Template dependency property.
        /// </summary>
        public static readonly DependencyProperty TemplateProperty =
            DependencyProperty.Register("Template", typeof(DataTemplate),
                typeof(C1GaugeMark), new PropertyMetadata(new PropertyChangedCallback(OnTemplatePropertyChanged)));


        /// <summary>
        /// Gets or sets the logPoint template.
        /// </summary>
        /// <value>The logPoint template.</value>
        public DataTemplate Template
        {
            get { return (DataTemplate)GetValue(TemplateProperty); }
            set { SetValue(TemplateProperty, value); }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1GaugeMark mark = d as C1GaugeMark;
                            DataTemplate oldValue = (DataTemplate)e.OldValue;
                mark.OnTemplateChanged(oldValue);
        }
        
        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnTemplateChanged(DataTemplate oldValue)
        {
            // IsResetting is true only for the duration of this UpdateLayout, so ShowVisual
            // reloads template content even for presenters that already have some, then normal
            // updates resume.
            this.IsResetting = true;
            this.UpdateLayout(UpdateLayoutReason.TemplateChanged);
            this.IsResetting = false;
        }

        #endregion Template

        #region Interval

        /// <summary>
        /// Identifies the Interval dependency property.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register("Interval", typeof(double),
                typeof(C1GaugeMark), new PropertyMetadata(0.0, new PropertyChangedCallback(OnIntervalPropertyChanged)));


        /// <summary>
        /// Gets or sets the logPoint interval.
        /// </summary>
        /// <value>The logPoint interval.</value>
        public double Interval
        {
            get { return (double)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnIntervalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1GaugeMark mark = d as C1GaugeMark;
                            double oldValue = (double)e.OldValue;
                mark.OnIntervalChanged(oldValue);
        }
        
        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnIntervalChanged(double oldValue)
        {
            // A negative Interval is clamped to 0. The assignment re-enters this handler through
            // the property callback, which runs UpdateLayout for 0, and then this outer call runs
            // UpdateLayout a second time.
            if (this.Interval < 0)
            {
                this.Interval = 0;
            }
            
            this.UpdateLayout(UpdateLayoutReason.DefinitionChanged);
        }

        #endregion Interval

        #region Alignment

        /// <summary>
        /// Identifies the Alignment dependency property.
        /// </summary>
        public static readonly DependencyProperty AlignmentProperty =
            DependencyProperty.Register("Alignment", typeof(C1GaugeAlignment),
                typeof(C1GaugeMark), new PropertyMetadata(C1GaugeAlignment.Center, new PropertyChangedCallback(OnAlignmentPropertyChanged)));

        /// <summary>
        /// Gets or sets the logPoint alignment.
        /// </summary>
        /// <value>The logPoint alignment.</value>
        public C1GaugeAlignment Alignment
        {
            get { return (C1GaugeAlignment)GetValue(AlignmentProperty); }
            set { SetValue(AlignmentProperty, value); }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnAlignmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1GaugeMark mark = d as C1GaugeMark;
                            C1GaugeAlignment oldValue = (C1GaugeAlignment)e.OldValue;
                mark.OnAlignmentChanged(oldValue);
        }
        
        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnAlignmentChanged(C1GaugeAlignment oldValue)
        {
            // Uses AppearanceChanged, whereas Interval, which alters the values produced by
            // RepeaterValues, uses DefinitionChanged.
            this.UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }

        #endregion Alignment

        #region AlignmentOffset

        /// <summary>
        /// Identifies the AlignmentOffset dependency property.
        /// </summary>
        public static readonly DependencyProperty AlignmentOffsetProperty =
            DependencyProperty.Register("AlignmentOffset", typeof(double),
                typeof(C1GaugeMark), new PropertyMetadata(0.0, new PropertyChangedCallback(OnAlignmentOffsetPropertyChanged)));


        /// <summary>
        /// Gets or sets the logPoint alignment offset.
        /// </summary>
        /// <value>The logPoint alignment offset.</value>
        public double AlignmentOffset
        {
            get { return (double)GetValue(AlignmentOffsetProperty); }
            set { SetValue(AlignmentOffsetProperty, value); }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnAlignmentOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1GaugeMark mark = d as C1GaugeMark;
                            double oldValue = (double)e.OldValue;
                mark.OnAlignmentOffsetChanged(oldValue);
        }
        
        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnAlignmentOffsetChanged(double oldValue)
        {
            this.UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }

        #endregion AlignmentOffset

        #region Stroke

        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnStrokeChanged(Brush oldValue)
        {
            this.UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }

        #endregion Stroke

        #region StrokeThickness

        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnStrokeThicknessChanged(double oldValue)
        {
            this.UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }

        #endregion StrokeThickness

        #region Fill

        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnFillChanged(Brush oldValue)
        {
            this.UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }

        #endregion Fill

        #region Methods

        /// <summary>
        /// Updates the layout.
        /// </summary>
        /// <param name="reason">The reason.</param>
        protected internal override void UpdateLayout(UpdateLayoutReason reason)
        {
            // call base
            base.UpdateLayout(reason);
        }

        #endregion Methods

        #region Implementation

        /// <summary>
        /// Gets the values of the repeater.
        /// </summary>
        /// <value>The values of the repeater.</value>
        protected internal override IList<double> RepeaterValues
        {
            // Regenerated on every read from CalculatedFrom, CalculatedTo and the current
            // Interval, so a change to any of them shows up on the next layout pass.
            get { return DecoratorUtils.GenerateValues(this.CalculatedFrom, this.CalculatedTo, this.Interval); }
        }

        /// <summary>
        /// Determines whether visual shoud be presented for specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// <c>true</c> if visual shoud be presented for specified value; otherwise, <c>false</c>.
        /// </returns>
        protected internal override bool IsVisible(double value)
        {
            // A mark not yet attached to a gauge has no context, and no value is drawn for it.
            if (this.Context == null)
            {
                return false;
            }

            // Values outside the gauge's Minimum and Maximum get no visual, as decided by
            // DecoratorUtils.IsInRange.
            return DecoratorUtils.IsInRange(value, this.Context.Gauge.Minimum, this.Context.Gauge.Maximum);
        }
        
        /// <summary>
        /// Shows the visual.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="value">The value.</param>
        protected internal override void ShowVisual(GaugeDrawingContext context, double value)
        {
            // call base to add visual.
            base.ShowVisual(context, value);
            
            // get content control.
            ContentPresenter presenter = this.GetPresenter(context, value);

            // check if we need to reinit template for resetting.
            if (this.IsResetting || presenter.Content == null)
            {
                // Content is not loaded while either gauge dimension is zero. The presenter then
                // stays empty, and a later ShowVisual retries because its Content is still null.
                if (context.ActualSize.Width != 0 && context.ActualSize.Height != 0)
                {
                    DataTemplate template = null;

                    // The detected template stays null when auto-detection is off, and also for a
                    // mark that has its own Template (see OnDetectMarkTemplate).
                    if (context.Gauge.AutoDetectMarkTemplates)
                    {
                        template = OnDetectMarkTemplate();
                    }

                    // Both the mark's own Template and the detected one are passed to
                    // DecoratorUtils.LoadTemplate, which produces the content object.
                    presenter.Content = DecoratorUtils.LoadTemplate(this.Template, template);
                }
            }
            


            // update logPoint appearance.
            presenter.Opacity = this.Opacity;
            // Opacity, OpacityMask and Visibility are copied from the mark on every call, so
            // changes to them reach existing marks without reloading the template.
            presenter.OpacityMask = this.OpacityMask;
            presenter.Visibility = this.Visibility;

            // update content.
            FrameworkElement content = presenter.Content as FrameworkElement;
            // Content that is null or not a FrameworkElement gets no data context, measurement or
            // positioning.
            if (content != null)
            {
                // set value to the presenter.
                content.DataContext = value;

                // update transforms.
                var transform = presenter.TransformGroup(2);
                // Only radial gauges put the resizing scale in slot 0 of the transform group. For
                // other gauges, slot 0 is left as the group holds it.
                if (this.Context.Gauge is C1RadialGauge)
                {
                    transform.Children[0] = context.ResizingTransform;
                }

                // The measured size feeds both the aligned offset, through its height, and the
                // centering margin below, so it must be known before either is computed.
                Size logPointSize;

                // to avoid exception when Shape element is included in VisualTree and Parent==null
                if (content is Shape)
                {
                    // The content is detached from the presenter first because an element can have
                    // only one parent. It is hosted in the spare border just long enough to
                    // measure, then returned to the presenter.
                    presenter.Content = null;
                    _measureBorder.Child = content;
                    _measureBorder.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    logPointSize = content.DesiredSize;
                    _measureBorder.Child = null;
                    presenter.Content = content;
                }
                else
                {
                    // Measuring with unlimited space yields the content's natural size,
                    // independent of the gauge size.
                    content.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    logPointSize = content.DesiredSize;
                }

                // get aligned offset.
                double offset = this.Context.Gauge.GetAlignedOffset(this.CalculatedLocation, logPointSize.Height, this.Alignment, this.AlignmentOffset);
                
                // Slot 1 takes the gauge's transform for this value and the aligned offset,
                // replacing whatever the previous call put there.
                transform.Children[1] = context.Gauge.GetTransform(value, offset, true);
                
                // setup offset using the force.
                content.Margin = new Thickness(
                    -logPointSize.Width / 2,
                    -logPointSize.Height / 2,
                    logPointSize.Width / 2,
                    logPointSize.Height / 2);
            }
        }

        /// <summary>
        /// One reusable border per mark, used only as a temporary parent while measuring Shape
        /// content; it holds no child between calls.
        /// </summary>
        private Border _measureBorder = new Border();

        // detect which template we should use to draw the mark.
        protected virtual DataTemplate OnDetectMarkTemplate()
        {
            // Picks a default template by the mark's position among the gauge's marks that have no
            // Template of their own, in decorator order. With three such marks, the first gets the
            // big template, the second the middle one, and the third the small one. A fourth or
            // later mark also gets the small template.
            DataTemplate template = null;

            // iterate through all markers.
            List<C1GaugeMark> list = this.Context.Gauge.Decorators.OfType<C1GaugeMark>().Where(m => m.Template == null).ToList();
            // A mark with its own Template is not in the list, so it keeps the null template here.
            if (list.Contains(this))
            {
                // get the appropriate template.
                if (list.Count > 0 && list[0] == this)
                {
                    template = this.Context.Gauge.DefaultBigMarkTemplate;
                }
                else if (list.Count > 1 && list[1] == this)
                {
                    template = this.Context.Gauge.DefaultMiddleMarkTemplate;
                }
                else
                {
                    template = this.Context.Gauge.DefaultSmallMarkTemplate;
                }
            }

            // Null unless this mark was found in the untemplated list; otherwise one of the
            // gauge's three default mark templates.
            return template;
        }
        #endregion Implementation
    }
}
