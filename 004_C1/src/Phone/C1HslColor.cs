using System;

using System.Windows.Media;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Represents a color using the HSL (Hue, Saturation, Luminance) 
    /// color model. This color model provides consistent results when 
    /// varying the luminance or saturation.
    /// </summary>
    public struct C1HslColor
    {
        #region private data

        /// <summary>
        /// These constants are precomputed so conversion multiplies instead of dividing; one255th
        /// maps a byte 0..255 onto 0.0..1.0, e.g. 128 gives about 0.502.
        /// </summary>
        private const float half = 0.5f;
        private const float oneThird = 0.33333334f;
        private const float twoThirds = 0.6666667f;
        private const float oneSixth = 0.16666667f;
        private const float one255th = 0.003921569f;
        /// <summary>
        /// Hue, saturation and luminance are all kept in 0..1; hue is a fraction of the full circle
        /// rather than degrees.
        /// </summary>
        private float _h;
        private float _s;
        private float _l;
        private byte _a;

        #endregion

        #region constructors


        /// <summary>
        /// Creates a new instance of the C1HslColor structure.
        /// </summary>
        /// <param name="h">Color hue component.</param>
        /// <param name="s">Color saturation component.  Must be between 0.0 and 1.0.</param>
        /// <param name="l">Color luminance component.  Must be between 0.0 and 1.0.</param>
        public C1HslColor(float h, float s, float l)
        {
            // The constructors store h, s and l without clamping, so out-of-range values pass
            // through unchanged unless they are set through the properties.
            _h = h;
            _s = s;
            _l = l;
            // This overload always produces a fully opaque color.
            _a = 255;
        }

        /// <summary>
        /// Creates a new instance of the C1HslColor structure.
        /// </summary>
        /// <param name="a">Alpha component.</param>
        /// <param name="h">Color hue component.</param>
        /// <param name="s">Color saturation component.  Must be between 0.0 and 1.0.</param>
        /// <param name="l">Color luminance component.  Must be between 0.0 and 1.0.</param>
        public C1HslColor(byte a, float h, float s, float l)
        {
            _h = h;
            _s = s;
            _l = l;
            _a = a;
        }

        /// <summary>
        /// Creates a new instance of the C1HslColor structure from the specified
        /// RGB color.
        /// </summary>
        /// <param name="rgbColor">RGB color.</param>
        public C1HslColor(Color rgbColor)
        {
            byte r = rgbColor.R;
            byte g = rgbColor.G;
            byte b = rgbColor.B;

            float fred = r * C1HslColor.one255th;
            float fgreen = g * C1HslColor.one255th;
            float fblue = b * C1HslColor.one255th;
            _a = rgbColor.A;

            // Min and max are compared as bytes so the equality tests below match a channel
            // exactly, with no float rounding.
            byte min = (r < g) ? (r < b) ? r : b : (g < b) ? g : b;
            byte max = (r > g) ? (r > b) ? r : b : (g > b) ? g : b;

            float fmin = min * C1HslColor.one255th;
            float fmax = max * C1HslColor.one255th;

            _h = 0.0f;
            // A gray (max == min) would divide by zero below, so its hue stays 0.
            if (max != min)
            {
                if (max == r)
                {
                    // The hue comes out in sixths of the circle: red-dominant gives -1..1, green
                    // 1..3 and blue 3..5, e.g. pure green gives 2.
                    _h = (fgreen - fblue) / (fmax - fmin);
                }
                else if (max == g)
                {
                    _h = 2.0f + (fblue - fred) / (fmax - fmin);
                }
                else if (max == b)
                {
                    _h = 4.0f + (fred - fgreen) / (fmax - fmin);
                }
            }

            // Negative red-sector values wrap to 5..6; scaling by one sixth then maps 0..6 onto
            // 0..1, so pure green ends at about 0.333.
            if (_h < 0) _h += 6.0f;
            _h *= C1HslColor.oneSixth;

            // Luminance is the midpoint of the brightest and darkest channels, e.g. 255 and 0 give
            // 0.5.
            _l = (fmin + fmax) * C1HslColor.half;

            if (max == min)
            {
                _s = 0;
            }
            else
            {
                // The divisor depends on which half of the luminance range the color is in, which
                // keeps saturation within 0..1; pure red (l = 0.5) gives 1.
                if (_l <= C1HslColor.half)
                    _s = (fmax - fmin) / (fmax + fmin);
                else
                    _s = (fmax - fmin) / (2 - fmax - fmin);
            }
        }

        #endregion

        #region public methods and properties

        /// <summary>
        /// Gets or sets the color hue.
        /// </summary>
        public float Hue
        {
            get
            {
                return _h;
            }
            set
            {
                // Assigning through the properties clamps to 0..1, e.g. 1.5 becomes 1 and -0.2
                // becomes 0.
                _h = Math.Max(0, (Math.Min(1, value)));
            }
        }

        /// <summary>
        /// Gets or sets the color saturation.
        /// </summary>
        public float Saturation
        {
            get
            {
                return _s;
            }
            set
            {
                _s = Math.Max(0, (Math.Min(1, value)));
            }
        }

        /// <summary>
        /// Gets or sets the color luminance.
        /// </summary>
        public float Luminance
        {
            get
            {
                return _l;
            }
            set
            {
                _l = Math.Max(0, (Math.Min(1, value)));
            }
        }

        /// <summary>
        /// Gets or sets the alpha used in the color.
        /// </summary>
        public byte Alpha
        {
            get
            {
                return _a;
            }
            set
            {
                _a = value;
            }
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Returns a new C1HslColor equal to this color, but lightened by 
        /// the specified percent.
        /// </summary>
        /// <param name="percent">% lighter or darker.</param>
        /// <returns>A new C1HslColor which is either lighter or darker.</returns>
        /// <remarks>Positive percent values lighten the color, negative percent values
        /// darken the color.</remarks>
        internal C1HslColor Lighter(int percent)
        {
            // Percent is whole units: 50 on l = 0.4 gives 0.4 + 0.6 * 0.5 = 0.7. Values beyond
            // ±100 can push luminance outside 0..1, since the constructor does not clamp.
            float lum = this._l;

            if (percent < 0)
            {
                lum = lum + lum * percent * .01f;
            }
            else
            {
                lum = lum + (1 - lum) * percent * .01f;
            }

            // Alpha is not passed on, so the result is always opaque.
            return new C1HslColor(this._h, this._s, lum);
        }

        /// <summary>
        /// Returns a new C1HslColor equal to this color, but darkened by 
        /// the specified percent.
        /// </summary>
        /// <param name="percent">% lighter or darker.</param>
        /// <returns>A new C1HslColor which is either lighter or darker.</returns>
        /// <remarks>Positive percent values darken the color, negative percent values
        /// lighten the color.</remarks>
        internal C1HslColor Darker(int percent)
        {
            // The mirror of Lighter: 50 on l = 0.4 gives 0.4 - 0.4 * 0.5 = 0.2, and a negative
            // percent moves luminance toward 1.
            float lum = this._l;

            if (percent < 0)
            {
                lum = lum - (1 - lum) * percent * .01f;
            }
            else
            {
                lum = lum - lum * percent * .01f;
            }

            // The result is always opaque here as well, whatever this color's alpha is.
            return new C1HslColor(this._h, this._s, lum);
        }

        /// <summary>
        /// Returns a new C1HslColor which is this color lightened or darkened
        /// by the specified percent.
        /// </summary>
        /// <param name="percent">% lighter or darker.</param>
        /// <returns>A new C1HslColor which is either lighter or darker.</returns>
        /// <remarks>Positive percent values lighten the color, negative percent values
        /// darken the color.</remarks>
        internal C1HslColor ModifyLuminance(float percent)
        {
            // Percent is a fraction here, not whole units; the range check keeps the result within
            // 0..1 whenever the starting luminance is within that range.
            if (percent < -1 || percent > 1)
                throw new ArgumentException("The percent parameter must be between -1 and 1");

            float lum = this._l;

            // Positive values move a fraction of the way toward 1, others toward 0: 0.5 on l = 0.4
            // gives 0.7, and -0.5 gives 0.2.
            if (percent > 0)
            {
                lum = lum + (1 - lum) * percent;
            }
            else
            {
                lum = lum + lum * percent;
            }

            // Unlike Lighter and Darker, this keeps the original alpha.
            return new C1HslColor(this._a, this._h, this._s, lum);
        }

        /// <summary>
        /// Returns a new C1HslColor which is this color with its saturation
        /// increased or decreased by the specified percent.
        /// </summary>
        /// <param name="percent">% more or less saturated.</param>
        /// <returns>A new C1HslColor with the modified saturation.</returns>
        /// <remarks>Positive percent values increase the saturation, negative percent values
        /// decrease it.</remarks>
        internal C1HslColor ModifySaturation(float percent)
        {
            if (percent < -1 || percent > 1)
                throw new ArgumentException("The percent parameter must be between -1 and 1");

            float sat = this._s;

            if (percent > 0)
            {
                // Saturation is scaled the same way as luminance: 0.5 on s = 0.2 gives 0.6.
                sat = sat + (1 - sat) * percent;
            }
            else
            {
                sat = sat + sat * percent;
            }

            return new C1HslColor(this._a, this._h, sat, this._l);
        }

        /// <summary>
        /// Returns a new C1HslColor which is this color with its hue
        /// increased or decreased by the specified percent.
        /// </summary>
        /// <param name="percent">% hue change.</param>
        /// <returns>A new C1HslColor with the modified hue.</returns>
        /// <remarks>Positive percent values increase the hue, negative percent values
        /// decrease it.</remarks>
        internal C1HslColor ModifyHue(float percent)
        {
            if (percent < -1 || percent > 1)
                throw new ArgumentException("The percent parameter must be between -1 and 1");

            float hue = this._h;

            if (percent > 0)
            {
                // Hue is pushed toward 1 or 0 like the other components rather than rotated around
                // the circle: 0.5 on h = 0.6 gives 0.8.
                hue = hue + (1 - hue) * percent;
            }
            else
            {
                hue = hue + hue * percent;
            }

            return new C1HslColor(this._a, hue, this._s, this._l);
        }

        /// <summary>
        /// Converts this color to RGB color semgent.
        /// </summary>
        /// <returns>A <see cref="System.Windows.Media.Color"/> that represents the color.</returns>
        internal Color ToColor()
        {
            return this.ToColor(this.Alpha);
        }

        /// <summary>
        /// Converts this color to RGB color semgent.
        /// </summary>
        /// <param name="alpha">Alpha component to use for the color.</param>
        /// <returns>A <see cref="System.Windows.Media.Color"/> that represents the color.</returns>
        internal Color ToColor(byte alpha)
        {
            // temp1 is the upper channel level and temp2 the lower one, mirrored around l; with s
            // = 0 both equal l, giving a gray.
            float temp1 = this._l < .5 ? this._l * (_s + 1) : this._l + _s - this._l * _s;
            float temp2 = this._l + this._l - temp1;
            // Red is offset by one third and blue by minus one third; each is wrapped back into
            // 0..1 before the piecewise ramp below.
            float r = this._h + C1HslColor.oneThird;
            if (r > 1) r--;

            float g = this._h;
            float b = this._h - C1HslColor.oneThird;
            if (b < 0) b++;

            // Each channel rises from temp2 to temp1 over 0..1/6, holds until 1/2, falls until
            // 2/3, then stays at temp2.
            if (r < C1HslColor.oneSixth)
                r = (temp1 - temp2) * r * 6 + temp2;
            else if (r < .5)
                r = temp1;
            else if (r < C1HslColor.twoThirds)
                r = (temp1 - temp2) * (C1HslColor.twoThirds - r) * 6 + temp2;
            else
                r = temp2;

            if (g < C1HslColor.oneSixth)
                g = (temp1 - temp2) * g * 6 + temp2;
            else if (g < .5)
                g = temp1;
            else if (g < C1HslColor.twoThirds)
                g = (temp1 - temp2) * (C1HslColor.twoThirds - g) * 6 + temp2;
            else
                g = temp2;

            if (b < C1HslColor.oneSixth)
                b = (temp1 - temp2) * b * 6 + temp2;
            else if (b < .5)
                b = temp1;
            else if (b < C1HslColor.twoThirds)
                b = (temp1 - temp2) * (C1HslColor.twoThirds - b) * 6 + temp2;
            else
                b = temp2;

            // The IConvertible byte conversion rounds rather than truncates, and values outside
            // 0..255 throw OverflowException.
            return Color.FromArgb(
                alpha,
                ((IConvertible)(r * 255)).ToByte(null),
                ((IConvertible)(g * 255)).ToByte(null),
                ((IConvertible)(b * 255)).ToByte(null));
        }

        /// <summary>
        /// Converts the color based on input hue, saturation and luminance
        /// values to RGB color.
        /// </summary>
        internal static Color ToColor(float h, float s, float l)
        {
            C1HslColor color = new C1HslColor(h, s, l);
            // This static helper always produces an opaque color.
            return color.ToColor(255);
        }

        #endregion

    }
}
