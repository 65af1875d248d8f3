/*
 * Combines a saturation–luminance pad, a hue slider and an optional alpha slider into one Color.
 * The picker's own state is _hslColor plus _alpha. Each part's change handler writes its piece
 * into that state, rebuilds Color through UpdateColor, then pushes the state back out to every
 * part with Update. An outside change to Color goes the other way, with OnColorChanged rebuilding
 * _hslColor and _alpha from the RGB value. _updatingColor keeps these two paths from feeding into
 * each other.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FennoRa.Extended
{
    [TemplatePart(Name = PadElementName, Type = typeof(C1SpectrumPad))]
    [TemplatePart(Name = HueElementName, Type = typeof(Slider))]
    [TemplatePart(Name = AlphaElementName, Type = typeof(Slider))]
    public class C1SpectrumColorPicker : Control
    {
        internal const String PadElementName = "Pad";
        internal const String HueElementName = "Hue";
        internal const String AlphaElementName = "Alpha";

        internal bool _isLoaded;

        internal C1SpectrumPad _elementPad;
        internal Slider _elementHue;
        internal Slider _elementAlpha;

        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(C1SpectrumColorPicker), new PropertyMetadata(OnColorPropertyChanged));
        public event EventHandler<PropertyChangedEventArgs<Color>> ColorChanged;
        public static readonly DependencyProperty ShowAlphaChannelProperty =
            DependencyProperty.Register("ShowAlphaChannel", typeof(bool), typeof(C1SpectrumColorPicker), new PropertyMetadata(true));

        /// <summary>
        /// True only inside UpdateColor, while the picker itself is writing Color.
        /// </summary>
        private bool _updatingColor = false;
        private bool _throwColorChanged = true;
        private C1HslColor _hslColor = new C1HslColor();
        private byte _alpha = 0xFF;

        private void InitializePadPart()
        {
            _elementPad.ColorChanged += (s, e) =>
            {
                // The pad reports a whole HSL color, so its value replaces _hslColor outright, hue
                // included.
                _hslColor = _elementPad.Color;
                UpdateColor();
                Update();
            };

            Update();
        }

        private void InitializeHuePart()
        {
            _elementHue.ValueChanged += (s, e) =>
            {
                // The slider's raw value becomes the hue, so the Hue slider's range must use the
                // same scale as C1HslColor.Hue.
                _hslColor.Hue = (float)_elementHue.Value;
                UpdateColor();
                Update();
            };

            Update();
        }

        private void InitializeAlphaPart()
        {
            _elementAlpha.ValueChanged += (s, e) =>
            {
                // The alpha slider is read as a 0–1 fraction: 0.5 becomes 127.5, and Math.Round's
                // default round-to-even gives 128.
                _alpha = (byte)(Math.Round(e.NewValue * 0xFF));
                UpdateColor();
                Update();
            };

            Update();
        }

        private void OnColorChanged(Color oldValue)
        {
            // Skipped while UpdateColor is writing, so the HSL state the parts set is kept instead
            // of being rebuilt from the RGB result it produced.
            if (!_updatingColor)
            {
                _hslColor = new C1HslColor(Color);
                _alpha = Color.A;

                Update();
            }
        }

        // Update HUE slider, color pad
        private void Update()
        {
            if (!_updatingColor)
            {
                // A NaN hue leaves the slider where it is.
                if (_elementHue != null && !float.IsNaN(_hslColor.Hue))
                    _elementHue.Value = _hslColor.Hue;

                if (_elementPad != null)
                    _elementPad.Color = _hslColor;

                if (_elementAlpha != null)
                {
                    // The byte goes back out as a fraction, so 128 puts the slider at about 0.502.
                    // The first gradient stop gets the current color made opaque, so the alpha
                    // track fades from it; the template's brush must have at least one stop.
                    _elementAlpha.Value = _alpha / (double)0xFF;
                    if (_elementAlpha.Background is GradientBrush)
                    {
                        ((GradientBrush)(_elementAlpha.Background)).GradientStops[0].Color = Color.FromArgb(0xFF, Color.R, Color.G, Color.B);
                    }
                }
            }
        }

        /// <summary>
        /// The flag is raised around the write so that OnColorChanged and Update skip their work;
        /// callers run Update afterwards, once the flag is lowered again.
        /// </summary>
        private void UpdateColor()
        {
            _updatingColor = true;
            Color = _hslColor.ToColor(_alpha);
            _updatingColor = false;
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// For an outside change, OnColorChanged has already refreshed the parts when ColorChanged
        /// fires; for a change that came from a part, Update runs only after the event.
        /// </summary>
        private static void OnColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1SpectrumColorPicker ctl = d as C1SpectrumColorPicker;
            Color oldValue = (Color)e.OldValue;
            ctl.OnColorChanged(oldValue);
            if (ctl.ColorChanged != null && ctl._throwColorChanged)
            {
                ctl.ColorChanged(ctl, new PropertyChangedEventArgs<Color>() { OldValue = (Color)e.OldValue, NewValue = (Color)e.NewValue });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the alpha channels available.
        /// </summary>
        public bool ShowAlphaChannel
        {
            get { return (bool)GetValue(ShowAlphaChannelProperty); }
            set { SetValue(ShowAlphaChannelProperty, value); }
        }

        public C1SpectrumColorPicker()
        {
            this.DefaultStyleKey = typeof(C1SpectrumColorPicker);
        }

        public override void OnApplyTemplate()
        {
            string errors = string.Empty;

            base.OnApplyTemplate();
            _isLoaded = true;

            // Pad and Hue are passed as required and Alpha is not, so only a missing pad or hue is
            // meant to be reported in errors. Each Initialize call ends with Update so a newly
            // found part shows the current state at once.
            _elementPad = this.GetTemplateChild<C1SpectrumPad>(PadElementName, true, ref errors);
            if (_elementPad != null)
			{
                InitializePadPart();
            }
            _elementHue = this.GetTemplateChild<Slider>(HueElementName, true, ref errors);
            if (_elementHue != null)
			{
                InitializeHuePart();
            }
            _elementAlpha = this.GetTemplateChild<Slider>(AlphaElementName, false, ref errors);
            if (_elementAlpha != null)
			{
                InitializeAlphaPart();
            }

            if (!string.IsNullOrEmpty(errors))
            {
                _isLoaded = false;

                if (this.Template == null)
                {
                    return;
                }

                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture,
                        "Template cannot be applied to {0}.\nDetails: {1}",
                        "C1SpectrumColorPicker", errors));
                }
            }
        }

        // Methods
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            DependencyObject templateChild = base.GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, templateChild, required, ref errors);
            return (templateChild as T);
        }

        // Methods
        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            object resource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
            return (resource as T);
        }

        // Methods
        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }
    }
}
