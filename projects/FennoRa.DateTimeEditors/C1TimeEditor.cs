using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace FennoRa.DateTimeEditors
{
    /// <summary>
    /// Edits a time of day (or a time span): a text box that shows <see cref="Value"/> in
    /// <see cref="Format"/>, and up and down buttons (and keys) that change it by <see cref="Increment"/>
    /// within <see cref="Minimum"/> and <see cref="Maximum"/>.
    /// </summary>
    [TemplatePart(Name = "PART_Text", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_Up", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_Down", Type = typeof(ButtonBase))]
    public class C1TimeEditor : Control
    {
        private TextBox _text;
        private ButtonBase _up;
        private ButtonBase _down;

        static C1TimeEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1TimeEditor), new FrameworkPropertyMetadata(typeof(C1TimeEditor)));
        }

        /// <summary>
        /// Returns the date and time patterns of the current culture.
        /// </summary>
        public static DateTimeFormatInfo GetCurrentDateTimeFormat()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat;
        }

        #region the properties the three editors share
        internal static DependencyProperty Register<T>(string name, Type owner, object defaultValue, PropertyChangedCallback changed = null)
        {
            return DependencyProperty.Register(name, typeof(T), owner, new PropertyMetadata(defaultValue, changed));
        }

        /// <summary>Identifies <see cref="Watermark"/>.</summary>
        public static readonly DependencyProperty WatermarkProperty = Register<object>("Watermark", typeof(C1TimeEditor), null);
        /// <summary>Identifies <see cref="IsReadOnly"/>.</summary>
        public static readonly DependencyProperty IsReadOnlyProperty = Register<bool>("IsReadOnly", typeof(C1TimeEditor), false);
        /// <summary>Identifies <see cref="AllowNull"/>.</summary>
        public static readonly DependencyProperty AllowNullProperty = Register<bool>("AllowNull", typeof(C1TimeEditor), false);
        /// <summary>Identifies <see cref="ValidationDecoratorStyle"/>.</summary>
        public static readonly DependencyProperty ValidationDecoratorStyleProperty = Register<Style>("ValidationDecoratorStyle", typeof(C1TimeEditor), null);
        /// <summary>Identifies <see cref="FocusCuesVisibility"/>.</summary>
        public static readonly DependencyProperty FocusCuesVisibilityProperty = Register<Visibility>("FocusCuesVisibility", typeof(C1TimeEditor), Visibility.Visible);
        /// <summary>Identifies <see cref="DisabledCuesVisibility"/>.</summary>
        public static readonly DependencyProperty DisabledCuesVisibilityProperty = Register<Visibility>("DisabledCuesVisibility", typeof(C1TimeEditor), Visibility.Visible);
        /// <summary>Identifies <see cref="SelectionBackground"/>.</summary>
        public static readonly DependencyProperty SelectionBackgroundProperty = Register<Brush>("SelectionBackground", typeof(C1TimeEditor), null);
        /// <summary>Identifies <see cref="SelectionForeground"/>.</summary>
        public static readonly DependencyProperty SelectionForegroundProperty = Register<Brush>("SelectionForeground", typeof(C1TimeEditor), null);
        /// <summary>Identifies <see cref="CaretBrush"/>.</summary>
        public static readonly DependencyProperty CaretBrushProperty = Register<Brush>("CaretBrush", typeof(C1TimeEditor), null);
        /// <summary>Identifies <see cref="MouseOverBrush"/>.</summary>
        public static readonly DependencyProperty MouseOverBrushProperty = Register<Brush>("MouseOverBrush", typeof(C1TimeEditor), null);
        /// <summary>Identifies <see cref="FocusBrush"/>.</summary>
        public static readonly DependencyProperty FocusBrushProperty = Register<Brush>("FocusBrush", typeof(C1TimeEditor), null);
        /// <summary>Identifies <see cref="PressedBrush"/>.</summary>
        public static readonly DependencyProperty PressedBrushProperty = Register<Brush>("PressedBrush", typeof(C1TimeEditor), null);
        /// <summary>Identifies <see cref="ButtonBackground"/>.</summary>
        public static readonly DependencyProperty ButtonBackgroundProperty = Register<Brush>("ButtonBackground", typeof(C1TimeEditor), null);
        /// <summary>Identifies <see cref="ButtonForeground"/>.</summary>
        public static readonly DependencyProperty ButtonForegroundProperty = Register<Brush>("ButtonForeground", typeof(C1TimeEditor), null);
        /// <summary>Identifies <see cref="Mask"/>.</summary>
        public static readonly DependencyProperty MaskProperty = Register<string>("Mask", typeof(C1TimeEditor), null);
        /// <summary>Identifies <see cref="Prompt"/>.</summary>
        public static readonly DependencyProperty PromptProperty = Register<char>("Prompt", typeof(C1TimeEditor), '_');
        /// <summary>Identifies <see cref="CustomFormat"/>.</summary>
        public static readonly DependencyProperty CustomFormatProperty = Register<string>("CustomFormat", typeof(C1TimeEditor), null, OnFormatChanged);

        /// <summary>Gets or sets what is shown while there is no value.</summary>
        public object Watermark { get { return GetValue(WatermarkProperty); } set { SetValue(WatermarkProperty, value); } }
        /// <summary>Gets or sets whether the value can be changed by the user.</summary>
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        /// <summary>Gets or sets whether the value may be cleared.</summary>
        public bool AllowNull { get { return (bool)GetValue(AllowNullProperty); } set { SetValue(AllowNullProperty, value); } }
        /// <summary>Gets or sets the style of the validation decorator.</summary>
        public Style ValidationDecoratorStyle { get { return (Style)GetValue(ValidationDecoratorStyleProperty); } set { SetValue(ValidationDecoratorStyleProperty, value); } }
        /// <summary>Gets or sets whether the focus cues show.</summary>
        public Visibility FocusCuesVisibility { get { return (Visibility)GetValue(FocusCuesVisibilityProperty); } set { SetValue(FocusCuesVisibilityProperty, value); } }
        /// <summary>Gets or sets whether the disabled cues show.</summary>
        public Visibility DisabledCuesVisibility { get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); } set { SetValue(DisabledCuesVisibilityProperty, value); } }
        /// <summary>Gets or sets the background of selected text.</summary>
        public Brush SelectionBackground { get { return (Brush)GetValue(SelectionBackgroundProperty); } set { SetValue(SelectionBackgroundProperty, value); } }
        /// <summary>Gets or sets the foreground of selected text.</summary>
        public Brush SelectionForeground { get { return (Brush)GetValue(SelectionForegroundProperty); } set { SetValue(SelectionForegroundProperty, value); } }
        /// <summary>Gets or sets the brush of the caret.</summary>
        public Brush CaretBrush { get { return (Brush)GetValue(CaretBrushProperty); } set { SetValue(CaretBrushProperty, value); } }
        /// <summary>Gets or sets the brush shown under the mouse.</summary>
        public Brush MouseOverBrush { get { return (Brush)GetValue(MouseOverBrushProperty); } set { SetValue(MouseOverBrushProperty, value); } }
        /// <summary>Gets or sets the brush of the focus cue.</summary>
        public Brush FocusBrush { get { return (Brush)GetValue(FocusBrushProperty); } set { SetValue(FocusBrushProperty, value); } }
        /// <summary>Gets or sets the brush of a pressed button.</summary>
        public Brush PressedBrush { get { return (Brush)GetValue(PressedBrushProperty); } set { SetValue(PressedBrushProperty, value); } }
        /// <summary>Gets or sets the background of the buttons.</summary>
        public Brush ButtonBackground { get { return (Brush)GetValue(ButtonBackgroundProperty); } set { SetValue(ButtonBackgroundProperty, value); } }
        /// <summary>Gets or sets the foreground of the buttons.</summary>
        public Brush ButtonForeground { get { return (Brush)GetValue(ButtonForegroundProperty); } set { SetValue(ButtonForegroundProperty, value); } }
        /// <summary>Gets or sets the input mask of the text.</summary>
        public string Mask { get { return (string)GetValue(MaskProperty); } set { SetValue(MaskProperty, value); } }
        /// <summary>Gets or sets the character that stands for a missing input of the mask.</summary>
        public char Prompt { get { return (char)GetValue(PromptProperty); } set { SetValue(PromptProperty, value); } }
        /// <summary>Gets or sets the pattern used when the format is Custom.</summary>
        public string CustomFormat { get { return (string)GetValue(CustomFormatProperty); } set { SetValue(CustomFormatProperty, value); } }
        #endregion

        #region value
        /// <summary>Identifies <see cref="Value"/>.</summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(TimeSpan?), typeof(C1TimeEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnFormatChanged, CoerceValue));
        /// <summary>Identifies <see cref="Minimum"/>.</summary>
        public static readonly DependencyProperty MinimumProperty = Register<TimeSpan>("Minimum", typeof(C1TimeEditor), TimeSpan.Zero, OnRangeChanged);
        /// <summary>Identifies <see cref="Maximum"/>.</summary>
        public static readonly DependencyProperty MaximumProperty = Register<TimeSpan>("Maximum", typeof(C1TimeEditor), TimeSpan.FromDays(1) - TimeSpan.FromSeconds(1), OnRangeChanged);
        /// <summary>Identifies <see cref="Increment"/>.</summary>
        public static readonly DependencyProperty IncrementProperty = Register<TimeSpan>("Increment", typeof(C1TimeEditor), TimeSpan.FromMinutes(1));
        /// <summary>Identifies <see cref="Format"/>.</summary>
        public static readonly DependencyProperty FormatProperty = Register<C1TimeEditorFormat>("Format", typeof(C1TimeEditor), C1TimeEditorFormat.ShortTime, OnFormatChanged);
        /// <summary>Identifies <see cref="ShowButtons"/>.</summary>
        public static readonly DependencyProperty ShowButtonsProperty = Register<bool>("ShowButtons", typeof(C1TimeEditor), true);
        /// <summary>Identifies <see cref="HandleUpDownKeys"/>.</summary>
        public static readonly DependencyProperty HandleUpDownKeysProperty = Register<bool>("HandleUpDownKeys", typeof(C1TimeEditor), true);

        /// <summary>Gets or sets the time; null when there is none.</summary>
        public TimeSpan? Value { get { return (TimeSpan?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        /// <summary>Gets or sets the smallest value.</summary>
        public TimeSpan Minimum { get { return (TimeSpan)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        /// <summary>Gets or sets the largest value.</summary>
        public TimeSpan Maximum { get { return (TimeSpan)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        /// <summary>Gets or sets the step of the buttons and the up and down keys.</summary>
        public TimeSpan Increment { get { return (TimeSpan)GetValue(IncrementProperty); } set { SetValue(IncrementProperty, value); } }
        /// <summary>Gets or sets how the value is shown.</summary>
        public C1TimeEditorFormat Format { get { return (C1TimeEditorFormat)GetValue(FormatProperty); } set { SetValue(FormatProperty, value); } }
        /// <summary>Gets or sets whether the up and down buttons show.</summary>
        public bool ShowButtons { get { return (bool)GetValue(ShowButtonsProperty); } set { SetValue(ShowButtonsProperty, value); } }
        /// <summary>Gets or sets whether the up and down keys change the value.</summary>
        public bool HandleUpDownKeys { get { return (bool)GetValue(HandleUpDownKeysProperty); } set { SetValue(HandleUpDownKeysProperty, value); } }

        private static object CoerceValue(DependencyObject d, object value)
        {
            C1TimeEditor editor = (C1TimeEditor)d;
            TimeSpan? time = (TimeSpan?)value;
            if (time == null)
                return editor.AllowNull ? null : (object)editor.Minimum;
            return editor.Clamp(time.Value);
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TimeEditor editor = d as C1TimeEditor;
            if (editor != null)
                editor.UpdateText();
        }

        private TimeSpan Clamp(TimeSpan time)
        {
            if (time < Minimum)
                return Minimum;
            if (time > Maximum)
                return Maximum;
            return time;
        }

        /// <summary>
        /// Returns the text of a value in the editor's format.
        /// </summary>
        public string FormatValue(TimeSpan? value)
        {
            if (value == null)
                return string.Empty;
            DateTimeFormatInfo dtf = GetCurrentDateTimeFormat();
            switch (Format)
            {
                case C1TimeEditorFormat.LongTime:
                    return DateTime.Today.Add(value.Value).ToString(dtf.LongTimePattern, dtf);
                case C1TimeEditorFormat.TimeSpan:
                    return value.Value.ToString();
                case C1TimeEditorFormat.Custom:
                    if (!string.IsNullOrEmpty(CustomFormat))
                        return DateTime.Today.Add(value.Value).ToString(CustomFormat, dtf);
                    break;
            }
            return DateTime.Today.Add(value.Value).ToString(dtf.ShortTimePattern, dtf);
        }

        /// <summary>
        /// Reads a value from text; false when the text is no time.
        /// </summary>
        public bool TryParse(string text, out TimeSpan? value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
                return true;
            TimeSpan span;
            DateTime time;
            DateTimeFormatInfo dtf = GetCurrentDateTimeFormat();
            if (Format == C1TimeEditorFormat.TimeSpan && TimeSpan.TryParse(text, CultureInfo.CurrentCulture, out span))
                value = span;
            else if (Format == C1TimeEditorFormat.Custom && !string.IsNullOrEmpty(CustomFormat)
                && DateTime.TryParseExact(text, CustomFormat, dtf, DateTimeStyles.NoCurrentDateDefault, out time))
                value = time.TimeOfDay;
            else if (DateTime.TryParse(text, dtf, DateTimeStyles.NoCurrentDateDefault, out time))
                value = time.TimeOfDay;
            else if (TimeSpan.TryParse(text, CultureInfo.CurrentCulture, out span))
                value = span;
            else
                return false;
            return true;
        }
        #endregion

        #region template
        /// <summary>
        /// Takes the text box and buttons of the template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (_text != null)
            {
                _text.LostFocus -= Text_LostFocus;
                _text.PreviewKeyDown -= Text_PreviewKeyDown;
            }
            if (_up != null)
                _up.Click -= Up_Click;
            if (_down != null)
                _down.Click -= Down_Click;
            base.OnApplyTemplate();
            _text = GetTemplateChild("PART_Text") as TextBox;
            _up = GetTemplateChild("PART_Up") as ButtonBase;
            _down = GetTemplateChild("PART_Down") as ButtonBase;
            if (_text != null)
            {
                _text.LostFocus += Text_LostFocus;
                _text.PreviewKeyDown += Text_PreviewKeyDown;
            }
            if (_up != null)
                _up.Click += Up_Click;
            if (_down != null)
                _down.Click += Down_Click;
            UpdateText();
        }

        private void UpdateText()
        {
            if (_text != null)
                _text.Text = FormatValue(Value);
        }

        private void Commit()
        {
            TimeSpan? value;
            if (_text != null && !IsReadOnly && TryParse(_text.Text, out value))
                Value = value;
            UpdateText();
        }

        /// <summary>
        /// Changes the value by the specified number of increments.
        /// </summary>
        public void Step(int count)
        {
            if (IsReadOnly)
                return;
            Value = Clamp((Value ?? Minimum) + TimeSpan.FromTicks(Increment.Ticks * count));
        }

        private void Text_LostFocus(object sender, RoutedEventArgs e)
        {
            Commit();
        }

        private void Text_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                Commit();
            else if (HandleUpDownKeys && (e.Key == Key.Up || e.Key == Key.Down))
            {
                Commit();
                Step(e.Key == Key.Up ? 1 : -1);
                e.Handled = true;
            }
        }

        private void Up_Click(object sender, RoutedEventArgs e)
        {
            Commit();
            Step(1);
        }

        private void Down_Click(object sender, RoutedEventArgs e)
        {
            Commit();
            Step(-1);
        }
        #endregion
    }
}
