using System;
using System.Windows;
using System.Windows.Media;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Recolors a brush that was designed for one color so that it suits another: a template holds
    /// the builder as a part and binds to its <see cref="Output"/>. Each gradient stop of
    /// <see cref="Design"/> moves in hue, saturation and luminance as far as <see cref="Input"/>
    /// lies from <see cref="DesignColor"/>.
    /// </summary>
    public class C1BrushBuilder : FrameworkElement
    {
        public static readonly DependencyProperty InputProperty = DependencyProperty.Register("Input", typeof(Brush), typeof(C1BrushBuilder), new PropertyMetadata(null, OnChanged));
        public static readonly DependencyProperty DesignProperty = DependencyProperty.Register("Design", typeof(Brush), typeof(C1BrushBuilder), new PropertyMetadata(null, OnChanged));
        public static readonly DependencyProperty DesignColorProperty = DependencyProperty.Register("DesignColor", typeof(Color), typeof(C1BrushBuilder), new PropertyMetadata(Colors.Gray, OnChanged));
        public static readonly DependencyProperty ExtrapolationMethodProperty = DependencyProperty.Register("ExtrapolationMethod", typeof(BrushBuilderExtrapolationMethod), typeof(C1BrushBuilder), new PropertyMetadata(BrushBuilderExtrapolationMethod.Absolute, OnChanged));
        private static readonly DependencyPropertyKey OutputPropertyKey = DependencyProperty.RegisterReadOnly("Output", typeof(Brush), typeof(C1BrushBuilder), new PropertyMetadata(null));
        public static readonly DependencyProperty OutputProperty = OutputPropertyKey.DependencyProperty;

        public C1BrushBuilder()
        {
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Gets or sets the brush whose color the output takes.
        /// </summary>
        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush that was designed for <see cref="DesignColor"/>.
        /// </summary>
        public Brush Design
        {
            get { return (Brush)GetValue(DesignProperty); }
            set { SetValue(DesignProperty, value); }
        }

        public Color DesignColor
        {
            get { return (Color)GetValue(DesignColorProperty); }
            set { SetValue(DesignColorProperty, value); }
        }

        public BrushBuilderExtrapolationMethod ExtrapolationMethod
        {
            get { return (BrushBuilderExtrapolationMethod)GetValue(ExtrapolationMethodProperty); }
            set { SetValue(ExtrapolationMethodProperty, value); }
        }

        /// <summary>
        /// Gets the recolored brush.
        /// </summary>
        public Brush Output
        {
            get { return (Brush)GetValue(OutputProperty); }
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var builder = (C1BrushBuilder)d;
            builder.SetValue(OutputPropertyKey, builder.Build());
        }

        private Brush Build()
        {
            var input = Input as SolidColorBrush;
            var gradient = Design as GradientBrush;
            if (input == null || gradient == null)
            {
                return Input ?? Design;
            }
            var output = gradient.Clone();
            foreach (var stop in output.GradientStops)
            {
                stop.Color = Extrapolate(DesignColor, input.Color, stop.Color);
            }
            return output;
        }

        /// <summary>
        /// Moves a color as far in hue, saturation and luminance as the target lies from the
        /// design color (absolute extrapolation, clamped to the valid range).
        /// </summary>
        internal static Color Extrapolate(Color design, Color target, Color color)
        {
            var d = new C1HslColor(design);
            var t = new C1HslColor(target);
            var c = new C1HslColor(color);
            float hue = c.Hue + t.Hue - d.Hue;
            hue -= (float)Math.Floor(hue);
            var result = new C1HslColor(c.Alpha, hue,
                Math.Max(0, Math.Min(1, c.Saturation + t.Saturation - d.Saturation)),
                Math.Max(0, Math.Min(1, c.Luminance + t.Luminance - d.Luminance)));
            return result.ToColor();
        }
    }
}
