/*
 * Canvas on which an indicator's horizontal place stands for saturation and its height stands for
 * a brightness derived from luminance, with the hue carried along unchanged. Pointer drags, taps
 * and arrow keys all go through SetLumSatFromPoint, which clamps the point, moves the indicator
 * there and writes a new Color. An outside change to Color goes through Update, which moves the
 * indicator to match. _updatingColor stops Update during SetLumSatFromPoint's own write, so the
 * indicator stays on the exact pixel chosen instead of a place rebuilt from the stored values.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FennoRa.Extended
{
    [TemplatePart(Name = PadCanvasElementName, Type = typeof(Canvas))]
    [TemplatePart(Name = IndicatorElementName, Type = typeof(FrameworkElement))]
    public class C1SpectrumPad : Control
    {
        internal const string PadCanvasElementName = "PadCanvas";
        internal const string IndicatorElementName = "Indicator";

        internal bool _isLoaded;

        internal Canvas _elementPadCanvas;
        internal FrameworkElement _elementIndicator;
        private bool _updatingColor = false;

        // Property
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(C1HslColor), typeof(C1SpectrumPad), new PropertyMetadata(OnColorPropertyChanged));
        private bool _throwColorChanged = true;
        public event EventHandler<PropertyChangedEventArgs<C1HslColor>> ColorChanged;

        private void InitializePadCanvasPart()
        {
            // A transparent brush, unlike a null background, makes the whole canvas take hit
            // tests, so presses on empty areas reach the tap and drag helpers.
            _elementPadCanvas.Background = new SolidColorBrush(Colors.Transparent);
            _elementPadCanvas.Cursor = System.Windows.Input.Cursors.Hand;
            _elementPadCanvas.SizeChanged += (s, e) =>
            {
                // The clip keeps the indicator from drawing outside the canvas. Update places it
                // again because its position scales with ActualWidth and ActualHeight.
                _elementPadCanvas.Clip = new RectangleGeometry() { Rect = new Rect(0, 0, e.NewSize.Width, e.NewSize.Height) };
                Update();
            };

            C1TapHelper tap = new C1TapHelper(_elementPadCanvas, false);
            C1DragHelper drag = new C1DragHelper(_elementPadCanvas, C1DragHelperMode.TouchOrMouse, 1.0, true, false, false, false);
            // Focus() after each drag or tap moves keyboard focus here, so the arrow-key handler
            // below receives later key presses.
            drag.DragDelta += (s, e) => { SetLumSatFromPoint(e.GetPosition(this)); Focus(); };
            tap.Tapped += (s, e) => { SetLumSatFromPoint(e.GetPosition(_elementPadCanvas)); Focus(); };

            // Each arrow press moves the indicator one pixel, clamped to the canvas edges; any
            // other key returns early and is left unhandled.
            this.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Right)
                {
                    double left = Canvas.GetLeft(_elementIndicator) + 1;
                    left = Math.Min(left, _elementPadCanvas.ActualWidth);
                    Canvas.SetLeft(_elementIndicator, left);
                }
                else if (e.Key == Key.Left)
                {
                    double left = Canvas.GetLeft(_elementIndicator) - 1;
                    left = Math.Max(left, 0);
                    Canvas.SetLeft(_elementIndicator, left);
                }
                else if (e.Key == Key.Down)
                {
                    double top = Canvas.GetTop(_elementIndicator) + 1;
                    top = Math.Min(top, _elementPadCanvas.ActualHeight);
                    Canvas.SetTop(_elementIndicator, top);
                }
                else if (e.Key == Key.Up)
                {
                    double top = Canvas.GetTop(_elementIndicator) - 1;
                    top = Math.Max(top, 0);
                    Canvas.SetTop(_elementIndicator, top);
                }
                else
                {
                    return;
                }

                // An arrow key recomputes the colour from the indicator's place and is
                // marked handled.
                Point p = new Point(Canvas.GetLeft(_elementIndicator), Canvas.GetTop(_elementIndicator));

                SetLumSatFromPoint(p);
                e.Handled = true;
            };

            Update();
        }

        private void InitializeIndicatorPart()
        {
            // Hit tests pass through the indicator, so presses on it fall through to whatever lies
            // underneath.
            _elementIndicator.IsHitTestVisible = false;
            Update();
        }

        private void OnColorChanged(C1HslColor oldValue)
        {
            Update();
        }

        private void Update()
        {
            if (!_updatingColor)
            {
                if (_elementPadCanvas != null && _elementIndicator != null)
                {
                    var hsl = Color;

                    // Saturation maps straight to x, and brightness maps to y measured up from the
                    // bottom. Example on a 200×100 canvas: saturation 0.25 and luminance 0.65625
                    // give brightness 0.65625/0.875 = 0.75, so the indicator sits at (50, 25).
                    double indicatorLeft = hsl.Saturation * _elementPadCanvas.ActualWidth;
                    float brightness = GetBrightness(hsl.Saturation, hsl.Luminance);
                    double indicatorTop = _elementPadCanvas.ActualHeight - _elementPadCanvas.ActualHeight * brightness;

                    Canvas.SetLeft(_elementIndicator, indicatorLeft);
                    Canvas.SetTop(_elementIndicator, indicatorTop);
                }
            }
        }

        private void SetLumSatFromPoint(Point newPoint)
        {
            // Clamping keeps the point on the canvas, so saturation and brightness stay within
            // 0–1.
            newPoint.X = newPoint.X < 0 ? 0 : newPoint.X > _elementPadCanvas.ActualWidth ? _elementPadCanvas.ActualWidth : newPoint.X;
            newPoint.Y = newPoint.Y < 0 ? 0 : newPoint.Y > _elementPadCanvas.ActualHeight ? _elementPadCanvas.ActualHeight : newPoint.Y;

            Canvas.SetLeft(_elementIndicator, newPoint.X);
            Canvas.SetTop(_elementIndicator, newPoint.Y);

            // The current hue is read first so that the new color keeps it; only saturation and
            // luminance come from the point.
            var hsl = Color;

            // Example on a 200×100 canvas: a point at (50, 25) gives saturation 0.25 and
            // brightness 0.75, so luminance is 0.75 × (1 − 0.125) = 0.65625, the reverse of the
            // mapping in Update.
            var saturation = (float)(newPoint.X / _elementPadCanvas.ActualWidth);
            var luminance = GetLuminance((float)((_elementPadCanvas.ActualHeight - newPoint.Y) / _elementPadCanvas.ActualHeight), saturation);

            // The flag suppresses only Update; ColorChanged is still raised for the new value.
            _updatingColor = true;
            Color = new C1HslColor(hsl.Hue, saturation, luminance);
            _updatingColor = false;
        }

        /// <summary>
        /// GetBrightness and GetLuminance undo each other: luminance is brightness scaled by 1 −
        /// saturation/2. For saturation in 0–1 that factor lies between 0.5 and 1, so the division
        /// here never meets zero in that range.
        /// </summary>
        private float GetBrightness(float saturation, float luminance)
        {
            return luminance / (1F - saturation * .5F);
        }

        private float GetLuminance(float brightness, float saturation)
        {
            return brightness * (1F - saturation * .5F);
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        public C1HslColor Color
        {
            get { return (C1HslColor)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// Update runs before ColorChanged is raised, so after an outside change the indicator has
        /// already moved when handlers run.
        /// </summary>
        private static void OnColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1SpectrumPad ctl = d as C1SpectrumPad;
            C1HslColor oldValue = (C1HslColor)e.OldValue;
            ctl.OnColorChanged(oldValue);
            if (ctl.ColorChanged != null && ctl._throwColorChanged)
            {
                ctl.ColorChanged(ctl, new PropertyChangedEventArgs<C1HslColor>() { OldValue = (C1HslColor)e.OldValue, NewValue = (C1HslColor)e.NewValue });
            }
        }

        public C1SpectrumPad()
        {
            this.DefaultStyleKey = typeof(C1SpectrumPad);
        }

        public override void OnApplyTemplate()
        {
            string errors = string.Empty;

            base.OnApplyTemplate();
            _isLoaded = true;

            // Both parts are passed as required. The canvas is set up before the indicator, and
            // each setup calls Update, which does nothing until both are present.
            _elementPadCanvas = this.GetTemplateChild<Canvas>(PadCanvasElementName, true, ref errors);
            if (_elementPadCanvas != null)
            {
                InitializePadCanvasPart();
            }
            _elementIndicator = this.GetTemplateChild<FrameworkElement>(IndicatorElementName, true, ref errors);
            if (_elementIndicator != null)
            {
                InitializeIndicatorPart();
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
                        "C1SpectrumPad", errors));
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
