using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// An input box for numbers: the text is parsed with the culture when the user commits it,
    /// shown with the format otherwise, kept within the range, and stepped by the increment with
    /// the arrow keys and the repeat buttons.
    /// </summary>
    [TemplatePart(Name = TextElementName, Type = typeof(TextBox))]
    [TemplatePart(Name = UpButtonElementName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = DownButtonElementName, Type = typeof(ButtonBase))]
    public class C1NumericBox : Control
    {
        internal const string TextElementName = "Text";
        internal const string UpButtonElementName = "UpButton";
        internal const string DownButtonElementName = "DownButton";

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(C1NumericBox),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(C1NumericBox), new PropertyMetadata(double.MinValue, OnRangeChanged));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(C1NumericBox), new PropertyMetadata(double.MaxValue, OnRangeChanged));
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register("Increment", typeof(double), typeof(C1NumericBox), new PropertyMetadata(1.0));
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string), typeof(C1NumericBox), new PropertyMetadata(string.Empty, OnDisplayChanged), IsValidFormat);
        public static readonly DependencyProperty CultureProperty = DependencyProperty.Register("Culture", typeof(CultureInfo), typeof(C1NumericBox), new PropertyMetadata(null, OnDisplayChanged));
        public static readonly DependencyProperty AllowNullProperty = DependencyProperty.Register("AllowNull", typeof(bool), typeof(C1NumericBox), new PropertyMetadata(false, OnRangeChanged));
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(object), typeof(C1NumericBox), new PropertyMetadata(null));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(C1NumericBox), new PropertyMetadata(false));
        public static readonly DependencyProperty RangeValidationModeProperty = DependencyProperty.Register("RangeValidationMode", typeof(RangeValidationMode), typeof(C1NumericBox), new PropertyMetadata(RangeValidationMode.Always, OnRangeChanged));
        public static readonly DependencyProperty ShowButtonsProperty = DependencyProperty.Register("ShowButtons", typeof(bool), typeof(C1NumericBox), new PropertyMetadata(true));
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(C1NumericBox), new PropertyMetadata(TextAlignment.Left));
        public static readonly DependencyProperty DelayProperty = DependencyProperty.Register("Delay", typeof(int), typeof(C1NumericBox), new PropertyMetadata(500));
        public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register("Interval", typeof(int), typeof(C1NumericBox), new PropertyMetadata(33));

        private TextBox _elementText;

        public C1NumericBox()
        {
            DefaultStyleKey = typeof(C1NumericBox);
        }

        /// <summary>
        /// Occurs when the value has changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<double>> ValueChanged;

        #region properties

        /// <summary>
        /// Gets or sets the value; NaN stands for no value when <see cref="AllowNull"/> is set.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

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

        /// <summary>
        /// Gets or sets the step of the arrow keys and the buttons.
        /// </summary>
        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        /// <summary>
        /// Gets or sets the numeric format string of the value; a format that does not format a
        /// number is refused.
        /// </summary>
        public string Format
        {
            get { return (string)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        /// <summary>
        /// Gets or sets the culture that parses and formats the value (the current culture when null).
        /// </summary>
        public CultureInfo Culture
        {
            get { return (CultureInfo)GetValue(CultureProperty); }
            set { SetValue(CultureProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the box may be empty (its value then is NaN).
        /// </summary>
        public bool AllowNull
        {
            get { return (bool)GetValue(AllowNullProperty); }
            set { SetValue(AllowNullProperty, value); }
        }

        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Gets or sets when the value is brought into the range.
        /// </summary>
        public RangeValidationMode RangeValidationMode
        {
            get { return (RangeValidationMode)GetValue(RangeValidationModeProperty); }
            set { SetValue(RangeValidationModeProperty, value); }
        }

        public bool ShowButtons
        {
            get { return (bool)GetValue(ShowButtonsProperty); }
            set { SetValue(ShowButtonsProperty, value); }
        }

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the milliseconds that a held button waits before it repeats.
        /// </summary>
        public int Delay
        {
            get { return (int)GetValue(DelayProperty); }
            set { SetValue(DelayProperty, value); }
        }

        /// <summary>
        /// Gets or sets the milliseconds between the repeats of a held button.
        /// </summary>
        public int Interval
        {
            get { return (int)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        private CultureInfo ActualCulture
        {
            get { return Culture ?? CultureInfo.CurrentCulture; }
        }

        #endregion

        #region value logic

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var box = (C1NumericBox)d;
            double value = (double)baseValue;
            if (double.IsNaN(value))
            {
                return box.AllowNull ? value : Math.Max(box.Minimum, Math.Min(box.Maximum, 0));
            }
            return box.RangeValidationMode == RangeValidationMode.OnLostFocus && box.IsKeyboardFocusWithin
                ? value : Clamp(value, box.Minimum, box.Maximum);
        }

        /// <summary>
        /// Brings a value into a range.
        /// </summary>
        internal static double Clamp(double value, double minimum, double maximum)
        {
            return Math.Max(minimum, Math.Min(maximum, value));
        }

        /// <summary>
        /// Parses the text of the box: an empty text is NaN when the box may be empty; a text that
        /// is no number gives false.
        /// </summary>
        internal static bool TryParse(string text, bool allowNull, CultureInfo culture, out double value)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                value = double.NaN;
                return allowNull;
            }
            return double.TryParse(text.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, culture, out value);
        }

        /// <summary>
        /// The text that shows a value.
        /// </summary>
        internal static string FormatValue(double value, string format, CultureInfo culture)
        {
            return double.IsNaN(value) ? string.Empty : value.ToString(format, culture);
        }

        private static bool IsValidFormat(object value)
        {
            try
            {
                1.0.ToString((string)value, CultureInfo.InvariantCulture);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (C1NumericBox)d;
            box.UpdateText();
            if (box.ValueChanged != null)
            {
                box.ValueChanged(box, new PropertyChangedEventArgs<double> { OldValue = (double)e.OldValue, NewValue = (double)e.NewValue });
            }
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1NumericBox)d).UpdateText();
        }

        /// <summary>
        /// Sets the value from the text of the box, or shows the value again when the text is no
        /// number.
        /// </summary>
        private void CommitText()
        {
            double value;
            if (_elementText != null && !IsReadOnly && TryParse(_elementText.Text, AllowNull, ActualCulture, out value))
            {
                Value = double.IsNaN(value) ? value : Clamp(value, Minimum, Maximum);
            }
            CoerceValue(ValueProperty);
            UpdateText();
        }

        private void Step(double direction)
        {
            if (IsReadOnly)
            {
                return;
            }
            CommitText();
            double start = double.IsNaN(Value) ? Clamp(0, Minimum, Maximum) : Value;
            Value = Clamp(start + direction * Increment, Minimum, Maximum);
        }

        private void UpdateText()
        {
            if (_elementText != null)
            {
                _elementText.Text = FormatValue(Value, Format, ActualCulture);
            }
        }

        #endregion

        #region template and input

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _elementText = GetTemplateChild(TextElementName) as TextBox;
            var up = GetTemplateChild(UpButtonElementName) as ButtonBase;
            var down = GetTemplateChild(DownButtonElementName) as ButtonBase;
            if (_elementText != null)
            {
                _elementText.LostFocus += (s, e) => CommitText();
            }
            if (up != null)
            {
                up.Click += (s, e) => Step(1);
            }
            if (down != null)
            {
                down.Click += (s, e) => Step(-1);
            }
            UpdateText();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            switch (e.Key)
            {
                case Key.Up:
                    Step(1);
                    e.Handled = true;
                    break;
                case Key.Down:
                    Step(-1);
                    e.Handled = true;
                    break;
                case Key.Enter:
                    CommitText();
                    break;
            }
        }

        #endregion
    }
}
