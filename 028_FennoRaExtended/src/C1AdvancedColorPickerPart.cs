/*
 * Implements a templated WPF color-picker panel that keeps numeric RGB, HSL and alpha boxes, a
 * spectrum picker and a preview swatch showing the same working color. OnApplyTemplate looks up
 * each named template part, subscribes to its change events and sets its numeric range, then seeds
 * every input from SelectedColor. All edits, from a box, from the spectrum or from a new
 * SelectedColor, go through UpdatePad. UpdatePad writes a color into a chosen subset of targets
 * and uses the _updating flag to stop the resulting change events from feeding back in. The
 * preview's brush holds the uncommitted color, which only becomes SelectedColor when the OK button
 * is clicked or Enter is pressed; ColorPicked is then raised.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FennoRa.Extended

{
    /// <summary>
    /// Represents the advanced color picker.
    /// </summary>
    [TemplatePart(Name = C1AdvancedColorPickerPart.PreviewElementName, Type = typeof(C1CheckeredBorder))]
    [TemplatePart(Name = C1AdvancedColorPickerPart.InputRedElementName, Type = typeof(C1NumericBox))]
    [TemplatePart(Name = C1AdvancedColorPickerPart.InputGreenElementName, Type = typeof(C1NumericBox))]
    [TemplatePart(Name = C1AdvancedColorPickerPart.InputBlueElementName, Type = typeof(C1NumericBox))]
    [TemplatePart(Name = C1AdvancedColorPickerPart.InputLuminanceElementName, Type = typeof(C1NumericBox))]
    [TemplatePart(Name = C1AdvancedColorPickerPart.InputHueElementName, Type = typeof(C1NumericBox))]
    [TemplatePart(Name = C1AdvancedColorPickerPart.InputSaturationElementName, Type = typeof(C1NumericBox))]
    [TemplatePart(Name = C1AdvancedColorPickerPart.InputAlphaElementName, Type = typeof(C1NumericBox))]
    [TemplatePart(Name = C1AdvancedColorPickerPart.InputWebElementName, Type = typeof(C1HexColorBox))]
    [TemplatePart(Name = C1AdvancedColorPickerPart.SpectrumElementName, Type = typeof(C1SpectrumColorPicker))]
    [TemplatePart(Name = C1AdvancedColorPickerPart.OkButtonElementName, Type = typeof(Button))]
    public class C1AdvancedColorPickerPart : Control
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1AdvancedColorPickerPart" /> class.
        /// </summary>
        public C1AdvancedColorPickerPart()
        {
            // Points the default style lookup at this type, so the control's template is taken
            // from the style keyed by C1AdvancedColorPickerPart rather than from the base Control
            // style.
            this.DefaultStyleKey = typeof(C1AdvancedColorPickerPart);
        }
        #endregion

        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="P:FennoRa.Extended.C1AdvancedColorPickerPart.SelectedColor" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register
            ("SelectedColor", typeof(Color), typeof(C1AdvancedColorPickerPart), new System.Windows.PropertyMetadata(Colors.Black, new PropertyChangedCallback(OnSelectedColorPropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="P:FennoRa.Extended.C1AdvancedColorPickerPart.ShowAlphaChannel" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowAlphaChannelProperty = DependencyProperty.Register("ShowAlphaChannel", typeof(bool), typeof(C1AdvancedColorPickerPart),
             new System.Windows.PropertyMetadata(true));

        /// <summary>
        /// Identifies the FennoRa.Extended.C1AdvancedColorPickerPart.MouseOverBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register(
                "MouseOverBrush",
                typeof(Brush),
                typeof(C1AdvancedColorPickerPart),
                new PropertyMetadata(null));

        /// <summary>
        /// Identifies the FennoRa.Extended.C1AdvancedColorPickerPart.PressedBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty PressedBrushProperty =
            DependencyProperty.Register(
                "PressedBrush",
                typeof(Brush),
                typeof(C1AdvancedColorPickerPart),
                new PropertyMetadata(null));

        /// <summary>
        /// Identifies the FennoRa.Extended.C1AdvancedColorPickerPart.FocusBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusBrushProperty =
            DependencyProperty.Register(
                "FocusBrush",
                typeof(Brush),
                typeof(C1AdvancedColorPickerPart),
                new PropertyMetadata(null));

        /// <summary>
        /// Identifies the FennoRa.Extended.C1AdvancedColorPickerPart.InputBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty InputBackgroundProperty =
            DependencyProperty.Register(
                "InputBackground",
                typeof(Brush),
                typeof(C1AdvancedColorPickerPart),
                new PropertyMetadata(null));

        /// <summary>
        /// Identifies the FennoRa.Extended.C1AdvancedColorPickerPart.InputForeground dependency property.
        /// </summary>
        public static readonly DependencyProperty InputForegroundProperty =
            DependencyProperty.Register(
                "InputForeground",
                typeof(Brush),
                typeof(C1AdvancedColorPickerPart),
                new PropertyMetadata(null));

        #endregion

        /// <summary>
        /// These names serve both the TemplatePart attributes and the GetTemplateChild lookups in
        /// OnApplyTemplate, so a template must name its elements exactly this way or the part is
        /// reported as missing.
        /// </summary>
        internal const string PreviewElementName = "Preview";
        internal const string InputRedElementName = "InputRed";
        internal const string InputGreenElementName = "InputGreen";
        internal const string InputBlueElementName = "InputBlue";
        internal const string InputLuminanceElementName = "InputLuminance";
        internal const string InputHueElementName = "InputHue";
        internal const string InputSaturationElementName = "InputSaturation";
        internal const string InputAlphaElementName = "InputAlpha";
        internal const string InputWebElementName = "InputWeb";
        internal const string SpectrumElementName = "Spectrum";
        internal const string OkButtonElementName = "OkButton";

        /// <summary>
        /// OnApplyTemplate the advanced color picker.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Each required-part lookup below passes this string by ref so the helper can add a
            // message; it stays empty only if every part was found.
            string errors = string.Empty;
            base.OnApplyTemplate();

            // Set before the parts are fetched and cleared again further down if any part is
            // missing, so UpdatePad does nothing unless the whole template resolved.
            this._isLoaded = true;
            // The preview gets no event wiring; UpdatePad writes its Background and
            // GetCurrentAdvancedColor reads it back as the working color.
            this._elementPreview = this.GetTemplateChild<C1CheckeredBorder>(C1AdvancedColorPickerPart.PreviewElementName, true,ref errors);
            
            this._elementInputRed = this.GetTemplateChild<C1NumericBox>(C1AdvancedColorPickerPart.InputRedElementName, true,ref errors);
            if (this._elementInputRed != null)
                InitializeInputRedPart();  
            
            this._elementInputGreen = this.GetTemplateChild<C1NumericBox>(C1AdvancedColorPickerPart.InputGreenElementName, true, ref errors);
            if (this._elementInputGreen != null)
                this.InitializeInputGreenPart();
            
            this._elementInputBlue = this.GetTemplateChild<C1NumericBox>(C1AdvancedColorPickerPart.InputBlueElementName, true, ref errors);
            if (this._elementInputBlue != null)
                this.InitializeInputBluePart();
            
            this._elementInputLuminance = this.GetTemplateChild<C1NumericBox>(C1AdvancedColorPickerPart.InputLuminanceElementName, true, ref errors);
            if (this._elementInputLuminance != null)
                this.InitializeInputLuminancePart();
            
            this._elementInputHue = this.GetTemplateChild<C1NumericBox>(C1AdvancedColorPickerPart.InputHueElementName, true, ref errors);
            if (this._elementInputHue != null)
                this.InitializeInputHuePart();
            
            this._elementInputSaturation = this.GetTemplateChild<C1NumericBox>(C1AdvancedColorPickerPart.InputSaturationElementName, true, ref errors);
            if (this._elementInputSaturation != null)
                this.InitializeInputSaturationPart();
            
            this._elementInputAlpha = this.GetTemplateChild<C1NumericBox>(C1AdvancedColorPickerPart.InputAlphaElementName, true, ref errors);
            if (this._elementInputAlpha != null)
                this.InitializeInputAlphaPart();
            
            this._elementInputWeb = this.GetTemplateChild<C1HexColorBox>(C1AdvancedColorPickerPart.InputWebElementName, true, ref errors);
            if (this._elementInputWeb != null)
                this.InitializeInputWebPart();
            
            this._elementSpectrum = this.GetTemplateChild<C1SpectrumColorPicker>(C1AdvancedColorPickerPart.SpectrumElementName, true, ref errors);
            if (this._elementSpectrum != null)
                this.InitializeSpectrumPart();
            
            this._elementOkButton = this.GetTemplateChild<Button>(C1AdvancedColorPickerPart.OkButtonElementName, true, ref errors);
            if (this._elementOkButton != null)
                this.InitializeOkButtonPart();
           
            // On a missing part the control is marked unloaded, and the method returns silently
            // when there is no template at all. In design mode it also returns without error;
            // otherwise it throws with the collected details. The initial sync and keyboard hookup
            // in OnAfterApplyTemplate run only when nothing was missing.
            if (!string.IsNullOrEmpty(errors))
            {
              this._isLoaded = false;
              if (this.Template == null)
                return;  
              else if (!PlatformIndependent.IsInDesignMode(this))
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1AdvancedColorPickerPart.\nDetails: {0}", new object[1]
                {
                  errors
                }));
              
            }
            else
              this.OnAfterApplyTemplate();
        }

        /// <summary>
        /// Fetches a named element from the applied template and hands it to
        /// ApplyTemplateHelper.VerifyTemplateChild with the expected type and the required flag,
        /// sharing the error text by ref. The result is cast with as, so a missing element or one
        /// of the wrong type comes back as null.
        /// </summary>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            DependencyObject templateChild = this.GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, templateChild, required, ref errors);
            return templateChild as T;
        }

        /// <summary>
        /// Same check as the template-part lookup, but it reads a keyed entry from the given
        /// element's Resources and labels it as a resource in any message.
        /// </summary>
        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            object resource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
            return resource as T;
        }

        /// <summary>
        /// Shorthand for the generic resource lookup when the expected resource is a Storyboard.
        /// </summary>
        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return C1AdvancedColorPickerPart.GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }
      
        #region Events

        /// <summary>
        /// Occurs when the color is changed.
        /// </summary>
        public event EventHandler ColorPicked;

        /// <summary>
        /// Occurs when the value of the FennoRa.Extended.C1AdvancedColorPickerPart.SelectedColor property is changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<Color>> SelectedColorChanged;
        #endregion

        #region Properties

        internal C1CheckeredBorder _elementPreview;
        internal C1NumericBox _elementInputRed;
        internal C1NumericBox _elementInputGreen;
        internal C1NumericBox _elementInputBlue;
        internal C1NumericBox _elementInputLuminance;
        internal C1NumericBox _elementInputHue;
        internal C1NumericBox _elementInputSaturation;
        internal C1NumericBox _elementInputAlpha;
        internal C1HexColorBox _elementInputWeb;
        internal C1SpectrumColorPicker _elementSpectrum;
        internal Button _elementOkButton;

        /// <summary>
        /// When false, a change of SelectedColor still refreshes the inputs but
        /// SelectedColorChanged is not raised to subscribers.
        /// </summary>
        private bool _throwSelectedColorChanged = true;

        /// <summary>
        /// Gets or sets the color of the <see cref="T:FennoRa.Extended.C1AdvancedColorPickerPart" />.
        /// </summary>
        public Color SelectedColor
        {
            get
            {
                return (Color)base.GetValue(C1AdvancedColorPickerPart.SelectedColorProperty);
            }
            set
            {
                base.SetValue(C1AdvancedColorPickerPart.SelectedColorProperty, value);
            }
        }

        /// <summary>
        /// Refreshes the inputs before raising SelectedColorChanged, so subscribers already see the
        /// updated boxes and preview. WPF calls this only when the new value differs from the old
        /// one, so assigning the current color again raises nothing.
        /// </summary>
        private static void OnSelectedColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (d as C1AdvancedColorPickerPart);
            System.Windows.Media.Color oldValue = (System.Windows.Media.Color)e.OldValue;
            c.OnSelectedColorChanged(oldValue);
            if (c.SelectedColorChanged != null && c._throwSelectedColorChanged)
            {
                var args = new PropertyChangedEventArgs<System.Windows.Media.Color>();
                args.OldValue = (System.Windows.Media.Color)e.OldValue;
                args.NewValue = (System.Windows.Media.Color)e.NewValue;
                c.SelectedColorChanged(c, args);
            }
        }

        /// <summary>
        /// Gets or sets whether to show the alpha channel input.
        /// </summary>
        public bool ShowAlphaChannel
        {
            get
            {
                return (bool)base.GetValue(C1AdvancedColorPickerPart.ShowAlphaChannelProperty);
            }
            set
            {
                base.SetValue(C1AdvancedColorPickerPart.ShowAlphaChannelProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a brush that describes the border background when the mouse pointer is over the FennoRa.Extended.C1AdvancedColorPickerPart.
        /// </summary>
        /// 
        /// <returns>
        /// The brush to apply to the background when the mouse pointer is over the topmost <see cref="T:FennoRa.Extended.C1AdvancedColorPickerPart" />
        /// element. The default is null.
        /// </returns>
        public Brush MouseOverBrush {
            get
            {
                return (Brush)base.GetValue(C1AdvancedColorPickerPart.MouseOverBrushProperty);
            }
            set
            {
                base.SetValue(C1AdvancedColorPickerPart.MouseOverBrushProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a brush that describes the background of a 
        /// <see cref="T:FennoRa.Extended.C1AdvancedColorPickerPart" />
        /// when it is pressed.
        /// </summary>
        /// 
        /// <returns>
        /// The brush to apply to the background of a <see cref="T:FennoRa.Extended.C1AdvancedColorPickerPart" />
        /// element when it is pressed. The default is null.
        /// </returns>
        public Brush PressedBrush {
            get
            {
                return (Brush)base.GetValue(C1AdvancedColorPickerPart.PressedBrushProperty);
            }
            set
            {
                base.SetValue(C1AdvancedColorPickerPart.PressedBrushProperty, value);

            }
        }

        /// <summary>
        /// Gets or sets a brush that describes the background a 
        /// <see cref="T:FennoRa.Extended.C1AdvancedColorPickerPart" />
        /// element when it has focus (mouse and/or keyboard).
        /// </summary>
        /// 
        /// <returns>
        /// The brush to apply to the background of a <see cref="T:FennoRa.Extended.C1AdvancedColorPickerPart" />
        /// element when it has focus. The default is null.
        /// </returns>
        public Brush FocusBrush {
            get
            {
                return (Brush)base.GetValue(C1AdvancedColorPickerPart.FocusBrushProperty);
            }
            set
            {
                base.SetValue(C1AdvancedColorPickerPart.FocusBrushProperty, value);

            }
        }

        /// <summary>
        /// Gets or sets a brush that describes the background of text inside
        /// an <see cref="T:FennoRa.Extended.C1AdvancedColorPickerPart" />.
        /// </summary>
        /// 
        /// <returns>
        /// The brush to apply to the background of elements inside an 
        /// <see cref="T:FennoRa.Extended.C1AdvancedColorPickerPart" />
        ///  element. The default is null.
        /// </returns>
        public Brush InputBackground {
            get
            {
                return (Brush)base.GetValue(C1AdvancedColorPickerPart.InputBackgroundProperty);
            }
            set
            {
                base.SetValue(C1AdvancedColorPickerPart.InputBackgroundProperty, value);

            }
        }

        /// <summary>
        /// Gets or sets a brush that describes the foreground of a 
        /// <see cref="T:FennoRa.Extended.C1AdvancedColorPickerPart" />.
        /// </summary>
        /// 
        /// <returns>
        /// The brush to apply to the foreground of a <see cref="T:FennoRa.Extended.C1AdvancedColorPickerPart" />.
        ///  The default is null.
        /// </returns>
        public Brush InputForeground {
            get
            {
                return (Brush)base.GetValue(C1AdvancedColorPickerPart.InputForegroundProperty);
            }
            set
            {
                base.SetValue(C1AdvancedColorPickerPart.InputForegroundProperty, value);

            }
        }

        /// <summary>
        /// Pushes SelectedColor into every input, since the property may have been set before the
        /// template existed. The KeyDown handler is registered with handledEventsToo set to true,
        /// so Enter still commits even if a child input box has already marked the key as handled.
        /// </summary>
        private void OnAfterApplyTemplate()
        {
            this.UpdatePad(this.SelectedColor, true, true, true, true);
            this.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(HandleKeyboard), true);
        }

        #endregion

        #region Initialize Part
        
        /// <summary>
        /// Spectrum drags reach UpdatePad through UpdatePadFromHSLVisual; while UpdatePad itself
        /// sets the spectrum color, any ColorChanged it raises is stopped by the _updating guard.
        /// </summary>
        private void InitializeSpectrumPart()
        {
            this._elementSpectrum.ColorChanged += new EventHandler<PropertyChangedEventArgs<Color>>(this.UpdatePadFromHSLVisual);
        }

        /// <summary>
        /// Clicking OK commits the preview color; see _elementOkButton_Click.
        /// </summary>
        private void InitializeOkButtonPart()
        {
            (this._elementOkButton).Click += new RoutedEventHandler(this._elementOkButton_Click);
        }
       
        private void InitializeInputWebPart()
        {
        }

        /// <summary>
        /// Saturation is edited as a percentage from 0 to 100; HslChanged divides it by 100 and
        /// UpdatePad multiplies by 100, so this range must match those factors.
        /// </summary>
        private void InitializeInputSaturationPart()
        {
            this._elementInputSaturation.ValueChanged += new EventHandler<PropertyChangedEventArgs<double>>(this.HslChanged);
            this._elementInputSaturation.Minimum = 0;
            this._elementInputSaturation.Maximum = 100;
            this._elementInputSaturation.RangeValidationMode = RangeValidationMode.PatternMask;
        }

        /// <summary>
        /// Hue is edited in degrees from 0 to 360, matching the division by 360 in HslChanged and
        /// the multiplication by 360 in UpdatePad.
        /// </summary>
        private void InitializeInputHuePart()
        {
            this._elementInputHue.ValueChanged += new EventHandler<PropertyChangedEventArgs<double>>(this.HslChanged);
            this._elementInputHue.Minimum = 0;
            this._elementInputHue.Maximum = 360;
            this._elementInputHue.RangeValidationMode = RangeValidationMode.PatternMask;
        }

        /// <summary>
        /// Luminance uses the same 0 to 100 percentage scale as saturation.
        /// </summary>
        private void InitializeInputLuminancePart()
        {
            this._elementInputLuminance.ValueChanged += new EventHandler<PropertyChangedEventArgs<double>>(this.HslChanged);
            this._elementInputLuminance.Minimum = 0;
            this._elementInputLuminance.Maximum = 100;
            this._elementInputLuminance.RangeValidationMode = RangeValidationMode.PatternMask;
        }

        /// <summary>
        /// Alpha shares the RGB handler, because the color built there takes all four channels from
        /// the boxes at once.
        /// </summary>
        private void InitializeInputAlphaPart()
        {
            this._elementInputAlpha.ValueChanged += new EventHandler<PropertyChangedEventArgs<double>>(this.RgbaChanged);
            this._elementInputAlpha.Minimum = 0;
            this._elementInputAlpha.Maximum = 255;
            this._elementInputAlpha.RangeValidationMode = RangeValidationMode.PatternMask;
        }

        /// <summary>
        /// The 0 to 255 bound keeps each box within byte range. Convert.ToByte in RgbaChanged
        /// throws OverflowException for values outside 0 to 255.
        /// </summary>
        private void InitializeInputBluePart()
        {
            this._elementInputBlue.ValueChanged += new EventHandler<PropertyChangedEventArgs<double>>(this.RgbaChanged);
            this._elementInputBlue.Minimum = 0;
            this._elementInputBlue.Maximum = 255;
            this._elementInputBlue.RangeValidationMode = RangeValidationMode.PatternMask;
        }

        private void InitializeInputGreenPart()
        {
            this._elementInputGreen.ValueChanged += new EventHandler<PropertyChangedEventArgs<double>>(this.RgbaChanged);
            this._elementInputGreen.Minimum = 0;
            this._elementInputGreen.Maximum = 255;
            this._elementInputGreen.RangeValidationMode = RangeValidationMode.PatternMask;
        }

        private void InitializeInputRedPart()
        {
            this._elementInputRed.ValueChanged += new EventHandler<PropertyChangedEventArgs<double>>(this.RgbaChanged);
            this._elementInputRed.Minimum = 0;
            this._elementInputRed.Maximum = 255;
            this._elementInputRed.RangeValidationMode = RangeValidationMode.PatternMask;
        }
        #endregion

        #region Events Handlers

        /// <summary>
        /// Every flag is true, so an externally set color replaces the RGB, HSL and alpha fields,
        /// the spectrum and the preview.
        /// </summary>
        private void OnSelectedColorChanged(Color oldValue)
        {
            UpdatePad(this.SelectedColor, true, true, true, true);
        }

        /// <summary>
        /// Reentrancy guard. UpdatePad sets input values whose ValueChanged handlers would call
        /// RgbaChanged or HslChanged again; while this is true those handlers return immediately,
        /// and so does a nested UpdatePad.
        /// </summary>
        private bool _updating;

        /// <summary>
        /// True only after OnApplyTemplate found every required part; UpdatePad relies on this to
        /// touch the part fields.
        /// </summary>
        internal bool _isLoaded;

        /// <summary>
        /// Builds the color from all four boxes, whichever one changed. Convert.ToByte rounds to
        /// the nearest integer, with ties going to the even value, so 200.5 becomes 200. The RGB
        /// boxes are the source here, so updateRGB is false and they are not rewritten; HSL,
        /// spectrum, alpha and preview follow.
        /// </summary>
        private void RgbaChanged(object sender, PropertyChangedEventArgs<double> e)
        {
            if (_updating)
                return;

            var color = Color.FromArgb(System.Convert.ToByte(_elementInputAlpha.Value), System.Convert.ToByte(_elementInputRed.Value), System.Convert.ToByte(_elementInputGreen.Value),
                System.Convert.ToByte(_elementInputBlue.Value));

            UpdatePad(color, false, true, true, true);
        }

        /// <summary>
        /// Converts the three fields to 0 to 1 fractions; for example hue 180, saturation 50 and
        /// luminance 25 become 0.5, 0.5 and 0.25. The HSL fields are not written back, which leaves
        /// the user's typed values unchanged. With updateAlpha false, UpdatePad replaces the
        /// result's alpha with the alpha box value.
        /// </summary>
        private void HslChanged(object sender, PropertyChangedEventArgs<double> e)
        {
            if (_updating)
                return;

            var color = C1HslColor.ToColor((float)(this._elementInputHue.Value / 360), (float)(this._elementInputSaturation.Value / 100), (float)(_elementInputLuminance.Value / 100));
            UpdatePad(color, true, false, true, false);
        }

        /// <summary>
        /// The spectrum is the source, so every target except the spectrum is refreshed; alpha is
        /// taken from the spectrum's color.
        /// </summary>
        private void UpdatePadFromHSLVisual(object sender, EventArgs e)
        {
            UpdatePad(_elementSpectrum.Color, true, true, false, true);
        }

        /// <summary>
        /// Unlike RgbaChanged, this does not check _updating and passes updateAlpha as false.
        /// UpdatePad therefore reapplies the alpha box value and leaves the box untouched.
        /// </summary>
        private void UpdatePadFromRGBAInputs()
        {
            var color = Color.FromArgb(System.Convert.ToByte(_elementInputAlpha.Value), System.Convert.ToByte(_elementInputRed.Value), System.Convert.ToByte(_elementInputGreen.Value),
               System.Convert.ToByte(_elementInputBlue.Value));

            UpdatePad(color, false, true, true, false);
        }

        /// <summary>
        /// Setting SelectedColor first triggers the property callback, so the inputs are refreshed
        /// and SelectedColorChanged fires before ColorPicked does.
        /// </summary>
        private void _elementOkButton_Click(object sender, RoutedEventArgs e)
        {
            this.SelectedColor = GetCurrentAdvancedColor();
            RaiseColorPicked();
        }

        /// <summary>
        /// Only Enter is acted on and marked handled; every other key passes through untouched to
        /// the inputs.
        /// </summary>
        private void HandleKeyboard(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    this.SelectedColor = GetCurrentAdvancedColor();
                    e.Handled = true;
                    RaiseColorPicked();
                    break;
            }
        }

        /// <summary>
        /// ColorPicked signals a commit through OK or Enter, not every intermediate edit.
        /// </summary>
        private void RaiseColorPicked()
        {
            if (ColorPicked != null)
                ColorPicked(this, new EventArgs());
        }

        /// <summary>
        /// Each UpdatePad call assigns a SolidColorBrush to the preview, and OnAfterApplyTemplate
        /// makes one such call once the template applies, so the cast reads back the last working
        /// color.
        /// </summary>
        private Color GetCurrentAdvancedColor()
        {   
            var c = (SolidColorBrush)_elementPreview.Background;
            return c.Color;
        }
        #endregion

        #region Methods
        /// <summary>
        /// The flags pick which targets get the color: RGB boxes, HSL boxes, spectrum, and alpha
        /// box. The preview is always updated. Does nothing before the template loads or while an
        /// update is already in progress.
        /// </summary>
        private void UpdatePad(Color color, bool updateRGB, bool updateHSLFields, bool updatePad ,bool updateAlpha)
        {
            if (_isLoaded)
            {
                if (_updating)
                    return;
                
                _updating = true;
                // When alpha is not being pushed out, the alpha box is the authority instead. For
                // example, with the box at 128 the color's A becomes 128 before anything is
                // written.
                if (!updateAlpha)
                {
                    // An explicit cast from double to byte truncates toward zero, so 127.6 becomes
                    // 127, unlike the rounding of Convert.ToByte elsewhere.
                    color.A = (byte)this._elementInputAlpha.Value;
                }

                if (updateRGB)
                {
                    _elementInputRed.Value = Convert.ToDouble(color.R);
                    _elementInputGreen.Value = Convert.ToDouble(color.G);
                    _elementInputBlue.Value = Convert.ToDouble(color.B);
                }

                if (updateHSLFields)
                {
                    // Hue is multiplied by 360 and saturation and luminance by 100, the reverse of
                    // the divisions in HslChanged.
                    var hslColor = new C1HslColor(color);
                    _elementInputHue.Value = hslColor.Hue * 360;
                    _elementInputSaturation.Value = hslColor.Saturation * 100;
                    _elementInputLuminance.Value = hslColor.Luminance * 100;
                }

                // Skipped when the spectrum itself is the source, so a drag is not overwritten
                // with its own color.
                if (updatePad)
                    _elementSpectrum.Color = color;

                if (updateAlpha)
                    _elementInputAlpha.Value = color.A;

                // The preview holds the uncommitted working color; SelectedColor changes only when
                // OK or Enter commits it.
                _elementPreview.Background = new SolidColorBrush(color);
                // Cleared only after every target is written, so change events raised during the
                // writes were ignored, and later user edits are handled again.
                _updating = false;
            }
        }
        #endregion
    }
}
