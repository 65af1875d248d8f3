using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

#if FENNORA
namespace FennoRa.Gauge
#else
namespace C1.Phone.Gauge
#endif
{
    ///<summary>
    /// Defines a label.
    ///</summary>
    [StyleTypedProperty(Property = "TextStyle", StyleTargetType = typeof(TextBlock))]
    public class C1GaugeLabel : C1GaugeDecorator
    {
        public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register("Interval", typeof(double), typeof(C1GaugeLabel), new PropertyMetadata(OnIntervalPropertyChanged));
        public static readonly DependencyProperty AlignmentProperty = DependencyProperty.Register("Alignment", typeof(C1GaugeAlignment), typeof(C1GaugeLabel), new PropertyMetadata(C1GaugeAlignment.In, OnAlignmentPropertyChanged));
        public static readonly DependencyProperty AlignmentOffsetProperty = DependencyProperty.Register("AlignmentOffset", typeof(double), typeof(C1GaugeLabel), new PropertyMetadata(0d, OnAlignmentOffsetPropertyChanged));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(C1GaugeLabel), new PropertyMetadata(OnFontFamilyPropertyChanged));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(C1GaugeLabel), new PropertyMetadata(10d, OnFontSizePropertyChanged));
        public static readonly DependencyProperty FontStretchProperty = DependencyProperty.Register("FontStretch", typeof(FontStretch), typeof(C1GaugeLabel), new PropertyMetadata(OnFontStretchPropertyChanged));
        public static readonly DependencyProperty FontStyleProperty = DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(C1GaugeLabel), new PropertyMetadata(OnFontStylePropertyChanged));
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(C1GaugeLabel), new PropertyMetadata(OnFontWeightPropertyChanged));
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(C1GaugeLabel), new PropertyMetadata(new SolidColorBrush(Colors.Transparent), OnForegroundPropertyChanged));
        public static readonly DependencyProperty IsRotatedProperty = DependencyProperty.Register("IsRotated", typeof(bool), typeof(C1GaugeLabel), new PropertyMetadata(false, OnIsRotatedPropertyChanged));
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string), typeof(C1GaugeLabel), new PropertyMetadata("n0", OnFormatPropertyChanged));
        public static readonly DependencyProperty TextStyleProperty = DependencyProperty.Register("TextStyle", typeof(Style), typeof(C1GaugeLabel), new PropertyMetadata(OnTextStylePropertyChanged));

        public C1GaugeLabel()
        {
            SetCustomDefaultValues();
        }

        private void SetCustomDefaultValues()
        {
            // Marks the label as a repeater; its values come from RepeaterValues below.
            IsRepeater = true;
        }

        /// <summary>
        /// Keyed by scale value, so each label position holds at most one pending Loaded handler.
        /// </summary>
        private readonly Dictionary<double, RoutedEventHandler> loadedHandlers = new Dictionary<double, RoutedEventHandler>();
        /// <summary>
        /// Records the font and foreground properties changed at least once since construction.
        /// Entries are never removed, so clearing a value later still counts as set.
        /// </summary>
        private readonly List<DependencyProperty> _localProperties = new List<DependencyProperty>();

        private void Set(DependencyProperty property)
        {
            if (!_localProperties.Contains(property))
            {
                _localProperties.Add(property);
            }
        }

        private bool IsSet(DependencyProperty property)
        {
            return _localProperties.Contains(property);
        }
        /// <summary>
        /// Gets or sets the distance between two values where lines will be shown.
        /// </summary>
        public double Interval
        {
            get
            {
                return (double)GetValue(IntervalProperty);
            }

            set
            {
                SetValue(IntervalProperty, value);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnIntervalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dec = d as C1GaugeLabel;
            double newValue = (double)e.NewValue;
            double oldValue = (double)e.OldValue;
            dec.OnIntervalChanged(oldValue);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnIntervalChanged(double oldValue)
        {
            // A negative Interval is clamped to 0, which yields a single label at the start value.
            // Assigning Interval here runs this method again, so the layout update happens twice.
            if (Interval < 0)
            {
                Interval = 0;
            }
            // DefinitionChanged is the reason on which the repeater manager recomputes the set of
            // values. AppearanceChanged only redraws values already shown.
            UpdateLayout(UpdateLayoutReason.DefinitionChanged);
        }
        /// <summary>
        /// Gets or sets how label will be aligned comparing to the ticks.
        /// </summary>
        public C1GaugeAlignment Alignment
        {
            get
            {
                return (C1GaugeAlignment)GetValue(AlignmentProperty);
            }

            set
            {
                SetValue(AlignmentProperty, value);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnAlignmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dec = d as C1GaugeLabel;
            C1GaugeAlignment newValue = (C1GaugeAlignment)e.NewValue;
            C1GaugeAlignment oldValue = (C1GaugeAlignment)e.OldValue;
            dec.OnAlignmentChanged(oldValue);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnAlignmentChanged(C1GaugeAlignment oldValue)
        {
            UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }
        /// <summary>
        /// Gets or sets an offset of the label from the ticks (from <see cref="Location"/> value).
        /// </summary>
        public double AlignmentOffset
        {
            get
            {
                return (double)GetValue(AlignmentOffsetProperty);
            }

            set
            {
                SetValue(AlignmentOffsetProperty, value);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnAlignmentOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dec = d as C1GaugeLabel;
            double newValue = (double)e.NewValue;
            double oldValue = (double)e.OldValue;
            dec.OnAlignmentOffsetChanged(oldValue);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnAlignmentOffsetChanged(double oldValue)
        {
            UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }
        /// <summary>
        /// Gets or sets the font family of the text in the control.
        /// </summary>
        public FontFamily FontFamily
        {
            get
            {
                return (FontFamily)GetValue(FontFamilyProperty);
            }

            set
            {
                SetValue(FontFamilyProperty, value);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnFontFamilyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dec = d as C1GaugeLabel;
            FontFamily newValue = (FontFamily)e.NewValue;
            FontFamily oldValue = (FontFamily)e.OldValue;
            dec.OnFontFamilyChanged(oldValue);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnFontFamilyChanged(FontFamily oldValue)
        {
            Set(FontFamilyProperty);
            UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }
        /// <summary>
        /// Gets or sets the size of the font of the text in the label.
        /// </summary>
        public double FontSize
        {
            get
            {
                return (double)GetValue(FontSizeProperty);
            }

            set
            {
                // Assigning the value the property already holds, such as 10, raises no change
                // callback, so it does not mark FontSize as set.
                SetValue(FontSizeProperty, value);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnFontSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dec = d as C1GaugeLabel;
            double newValue = (double)e.NewValue;
            double oldValue = (double)e.OldValue;
            dec.OnFontSizeChanged(oldValue);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnFontSizeChanged(double? oldValue)
        {
            Set(FontSizeProperty);
            UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }
        /// <summary>
        /// Gets or sets the stretch of the typeface.
        /// </summary>
        public FontStretch FontStretch
        {
            get
            {
                return (FontStretch)GetValue(FontStretchProperty);
            }

            set
            {
                SetValue(FontStretchProperty, value);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnFontStretchPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dec = d as C1GaugeLabel;
            FontStretch newValue = (FontStretch)e.NewValue;
            FontStretch oldValue = (FontStretch)e.OldValue;
            dec.OnFontStretchChanged(oldValue);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnFontStretchChanged(FontStretch? oldValue)
        {
            Set(FontStretchProperty);
            UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }
        /// <summary>
        /// Gets or sets the font style.
        /// </summary>
        public FontStyle FontStyle
        {
            get
            {
                return (FontStyle)GetValue(FontStyleProperty);
            }

            set
            {
                SetValue(FontStyleProperty, value);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnFontStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dec = d as C1GaugeLabel;
            FontStyle newValue = (FontStyle)e.NewValue;
            FontStyle oldValue = (FontStyle)e.OldValue;
            dec.OnFontStyleChanged(oldValue);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnFontStyleChanged(FontStyle? oldValue)
        {
            Set(FontStyleProperty);
            UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }
        /// <summary>
        /// Gets or sets the weight of the font.
        /// </summary>
        public FontWeight FontWeight
        {
            get
            {
                return (FontWeight)GetValue(FontWeightProperty);
            }

            set
            {
                SetValue(FontWeightProperty, value);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnFontWeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dec = d as C1GaugeLabel;
            FontWeight newValue = (FontWeight)e.NewValue;
            FontWeight oldValue = (FontWeight)e.OldValue;
            dec.OnFontWeightChanged(oldValue);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnFontWeightChanged(FontWeight? oldValue)
        {
            Set(FontWeightProperty);
            UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }
        /// <summary>
        /// Gets or sets a brush that paints the text in the control.
        /// </summary>
        public Brush Foreground
        {
            get
            {
                return (Brush)GetValue(ForegroundProperty);
            }

            set
            {
                SetValue(ForegroundProperty, value);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnForegroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dec = d as C1GaugeLabel;
            Brush newValue = (Brush)e.NewValue;
            Brush oldValue = (Brush)e.OldValue;
            dec.OnForegroundChanged(oldValue);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnForegroundChanged(Brush oldValue)
        {
            Set(ForegroundProperty);
            UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }
        /// <summary>
        /// Gets or sets whether the text of the label is rotated relative to the gauge center.
        /// </summary>
        public bool IsRotated
        {
            get
            {
                return (bool)GetValue(IsRotatedProperty);
            }

            set
            {
                SetValue(IsRotatedProperty, value);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnIsRotatedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dec = d as C1GaugeLabel;
            bool newValue = (bool)e.NewValue;
            bool oldValue = (bool)e.OldValue;
            dec.OnIsRotatedChanged(oldValue);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnIsRotatedChanged(bool oldValue)
        {
            // Uses DefinitionChanged rather than AppearanceChanged, so every label value is
            // rebuilt and not only restyled.
            UpdateLayout(UpdateLayoutReason.DefinitionChanged);
        }
        /// <summary>
        /// Gets or sets a format of the labels.
        /// </summary>
        public string Format
        {
            get
            {
                return (string)GetValue(FormatProperty);
            }

            set
            {
                SetValue(FormatProperty, value);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnFormatPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dec = d as C1GaugeLabel;
            string newValue = (string)e.NewValue;
            string oldValue = (string)e.OldValue;
            dec.OnFormatChanged(oldValue);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnFormatChanged(string oldValue)
        {
            UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }
        /// <summary>
        /// Gets or sets a text style of the label.
        /// </summary>
        public Style TextStyle
        {
            get
            {
                return (Style)GetValue(TextStyleProperty);
            }

            set
            {
                SetValue(TextStyleProperty, value);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "newValue")]
        private static void OnTextStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dec = d as C1GaugeLabel;
            var newValue = (Style)e.NewValue;
            var oldValue = (Style)e.OldValue;
            dec.OnTextStyleChanged(oldValue);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801")]
        private void OnTextStyleChanged(Style oldValue)
        {
            UpdateLayout(UpdateLayoutReason.AppearanceChanged);
        }

        /// <summary>
        /// Applies settings to the visual representation.
        /// </summary>
        /// <param name="context">Current <see cref="C1Gauge"/> context.</param>
        /// <param name="value">? value of the visual.</param>
        protected internal override void ShowVisual(GaugeDrawingContext context, double value)
        {
            base.ShowVisual(context, value);

            var presenter = GetPresenter(context, value);

            // Formats with the UI culture and the Format string. For example, with the default
            // "n0" under an en-US UI culture, 1234.5 shows as "1,235".
            var tb = new TextBlock { Text = value.ToString(Format, CultureInfo.CurrentUICulture), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, UseLayoutRounding = false };
            // Only properties whose change callback has run are copied, so the registered defaults
            // (10 for FontSize, a transparent Foreground) never reach the TextBlock. Until then it
            // keeps the values from its style or its own defaults.
            if (IsSet(ForegroundProperty))
            {
                tb.Foreground = Foreground;
            }
            if (IsSet(FontSizeProperty))
            {
                tb.FontSize = FontSize;
            }
            if (IsSet(FontFamilyProperty))
            {
                tb.FontFamily = FontFamily;
            }
            if (IsSet(FontStretchProperty))
            {
                tb.FontStretch = FontStretch;
            }
            if (IsSet(FontStyleProperty))
            {
                tb.FontStyle = FontStyle;
            }
            if (IsSet(FontWeightProperty))
            {
                tb.FontWeight = FontWeight;
            }
            if (TextStyle != null)
            {
                tb.Style = TextStyle;
            }
            else if (Context.Gauge.DefaultTextStyle != null)
            {
                tb.Style = Context.Gauge.DefaultTextStyle;
            }

            presenter.Content = tb;
            presenter.Opacity = Opacity;
            presenter.OpacityMask = OpacityMask;

            // Alignment is applied now and again after the presenter raises Loaded. That second
            // pass is queued on the dispatcher, so it runs after the Loaded handlers return. It
            // reads Alignment and AlignmentOffset at that time, so later changes are picked up.
            Context.Gauge.ApplyAlignment(tb, Alignment, AlignmentOffset, value);

            presenter.Visibility = Visibility;

            // Handlers are kept per scale value, so the one attached by an earlier call for the
            // same value is detached first. Without this, every redraw would add another pending
            // alignment pass.
            RoutedEventHandler handler = loadedHandlers.ContainsKey(value) ? loadedHandlers[value] : null;
            if (handler != null)
            {
                presenter.Loaded -= handler;
            }

            handler = (s, a) => Dispatcher.BeginInvoke(() => Context.Gauge.ApplyAlignment(tb, Alignment, AlignmentOffset, value));
            presenter.Loaded += handler;
            loadedHandlers[value] = handler;

            // Fills an empty RenderTransform group with one placeholder, then replaces slot 0 on
            // each call. The group therefore keeps one transform instead of growing with every
            // redraw.
            var group = presenter.TransformGroup(1);
            group.Children[0] = Context.Gauge.GetTransform(value, CalculatedLocation, IsRotated);
        }
        /// <summary>
        /// Evaluates if the visual should be visible.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>A <see cref="bool"/> value that indicates if the visual should be visible.</returns>
        protected internal override bool IsVisible(double value)
        {
            // Without a context there is no gauge range to test against, so nothing is shown.
            if (Context == null)
            {
                return false;
            }
            // Both ends are inclusive, and a gauge with Minimum greater than Maximum is accepted.
            return DecoratorUtils.IsInRange(value, Context.Gauge.Minimum, Context.Gauge.Maximum);
        }
        /// <summary>
        /// Gets the values used for repeater.
        /// </summary>
        protected internal override IList<double> RepeaterValues
        {
            get
            {
                // Values run from CalculatedFrom in steps of Interval. The last step is kept only
                // when it lands on or before CalculatedTo.
                return DecoratorUtils.GenerateValues(CalculatedFrom, CalculatedTo, Interval);
            }
        }
    }
}
