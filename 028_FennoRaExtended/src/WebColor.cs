using System;
using System.Globalization;
using System.Windows.Media;

namespace FennoRa.Extended
{
    public static class WebColor
    {
        /// <summary>
        /// Converts hex string to color
        /// </summary>
        /// <param name="hexColor">Hex string of type '#FF1122' | 'FF1122' | 'FFF' | '#FFF' </param>
        /// <returns>Color</returns>
        public static Color ToColor(string hexColor)
        {
            // Six-digit input is opaque by default, with an alpha of 255.
            return ToColor(hexColor, 255);
        }

        /// <summary>
        /// Converts hex string to color
        /// </summary>
        /// <param name="hexColor">Hex string of type '#FF1122' | 'FF1122' | 'FFF' | '#FFF'</param>
        /// <param name="alpha">Alpha</param>
        /// <returns>Color</returns>
        public static Color ToColor(string hexColor, byte alpha)
        {
            // Null or empty text gives a default Color instead of throwing.
            if (string.IsNullOrEmpty(hexColor))
                return new Color();

            bool hasPrefix = hexColor.StartsWith("#");
            if (hasPrefix) hexColor = hexColor.Substring(1);

            //support full color only
            if (hexColor.Length != 6 && hexColor.Length != 8) return new Color();

            string strA;
            // Eight digits are read as AARRGGBB. The leading pair overrides the alpha argument.
            if (hexColor.Length == 8)
            {
                strA = hexColor.Substring(0, 2);
                hexColor = hexColor.Substring(2);
            }
            else
            {
                // Alpha is formatted as two hex digits so that all four channels are parsed the
                // same way, e.g. 128 becomes "80".
                strA = string.Format("{0:X2}", alpha);
            }
            string strR = hexColor.Substring(0, 2);
            string strG = hexColor.Substring(2, 2);
            string strB = hexColor.Substring(4, 2);


            Color color = new Color();
            // Two hex digits always parse to 0..255, so the byte conversions fit. Text that is not
            // hex throws and falls through to the default Color below.
            try
            {
                int a = int.Parse(strA, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                int r = int.Parse(strR, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                int g = int.Parse(strG, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                int b = int.Parse(strB, NumberStyles.HexNumber, CultureInfo.InvariantCulture);

                //need to convert, look like Color works strange when assign byte value.
                color = Color.FromArgb(
                    byte.Parse(a.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture),
                    byte.Parse(r.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture),
                    byte.Parse(g.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture),
                    byte.Parse(b.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
            }
            catch
            {
                // for safe
                return new Color();

            }
            return color;
        }
    }
}
