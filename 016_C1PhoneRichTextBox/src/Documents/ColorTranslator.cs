using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Globalization;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    /// Converts colours between their HTML text form and Color values, for writing and for reading
    /// style-sheet tokens.
    /// </summary>
    internal static class ColorTranslator
    {
        /// <summary>
        /// Keys are matched case-insensitively, so style-sheet names resolve regardless of case.
        /// Values are ARGB packed as 0xAARRGGBB.
        /// </summary>
        private static readonly Dictionary<string, Color> ColorTable
            = new Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase)
            {
                { "Transparent",            ToColor(0x00FFFFFF) },
                { "AliceBlue",              ToColor(0xFFF0F8FF) },
                { "AntiqueWhite",           ToColor(0xFFFAEBD7) },
                { "Aqua",                   ToColor(0xFF00FFFF) },
                { "Aquamarine",             ToColor(0xFF7FFFD4) },
                { "Azure",                  ToColor(0xFFF0FFFF) },
                { "Beige",                  ToColor(0xFFF5F5DC) },
                { "Bisque",                 ToColor(0xFFFFE4C4) },
                { "Black",                  ToColor(0xFF000000) },
                { "BlanchedAlmond",         ToColor(0xFFFFEBCD) },
                { "Blue",                   ToColor(0xFF0000FF) },
                { "BlueViolet",             ToColor(0xFF8A2BE2) },
                { "Brown",                  ToColor(0xFFA52A2A) },
                { "BurlyWood",              ToColor(0xFFDEB887) },
                { "CadetBlue",              ToColor(0xFF5F9EA0) },
                { "Chartreuse",             ToColor(0xFF7FFF00) },
                { "Chocolate",              ToColor(0xFFD2691E) },
                { "Coral",                  ToColor(0xFFFF7F50) },
                { "CornflowerBlue",         ToColor(0xFF6495ED) },
                { "Cornsilk",               ToColor(0xFFFFF8DC) },
                { "Crimson",                ToColor(0xFFDC143C) },
                { "Cyan",                   ToColor(0xFF00FFFF) },
                { "DarkBlue",               ToColor(0xFF00008B) },
                { "DarkCyan",               ToColor(0xFF008B8B) },
                { "DarkGoldenrod",          ToColor(0xFFB8860B) },
                { "DarkGray",               ToColor(0xFFA9A9A9) },
                { "DarkGreen",              ToColor(0xFF006400) },
                { "DarkKhaki",              ToColor(0xFFBDB76B) },
                { "DarkMagenta",            ToColor(0xFF8B008B) },
                { "DarkOliveGreen",         ToColor(0xFF556B2F) },
                { "DarkOrange",             ToColor(0xFFFF8C00) },
                { "DarkOrchid",             ToColor(0xFF9932CC) },
                { "DarkRed",                ToColor(0xFF8B0000) },
                { "DarkSalmon",             ToColor(0xFFE9967A) },
                { "DarkSeaGreen",           ToColor(0xFF8FBC8B) },
                { "DarkSlateBlue",          ToColor(0xFF483D8B) },
                { "DarkSlateGray",          ToColor(0xFF2F4F4F) },
                { "DarkTurquoise",          ToColor(0xFF00CED1) },
                { "DarkViolet",             ToColor(0xFF9400D3) },
                { "DeepPink",               ToColor(0xFFFF1493) },
                { "DeepSkyBlue",            ToColor(0xFF00BFFF) },
                { "DimGray",                ToColor(0xFF696969) },
                { "DodgerBlue",             ToColor(0xFF1E90FF) },
                { "Firebrick",              ToColor(0xFFB22222) },
                { "FloralWhite",            ToColor(0xFFFFFAF0) },
                { "ForestGreen",            ToColor(0xFF228B22) },
                { "Fuchsia",                ToColor(0xFFFF00FF) },
                { "Gainsboro",              ToColor(0xFFDCDCDC) },
                { "GhostWhite",             ToColor(0xFFF8F8FF) },
                { "Gold",                   ToColor(0xFFFFD700) },
                { "Goldenrod",              ToColor(0xFFDAA520) },
                { "Gray",                   ToColor(0xFF808080) },
                { "Green",                  ToColor(0xFF008000) },
                { "GreenYellow",            ToColor(0xFFADFF2F) },
                { "Honeydew",               ToColor(0xFFF0FFF0) },
                { "HotPink",                ToColor(0xFFFF69B4) },
                { "IndianRed",              ToColor(0xFFCD5C5C) },
                { "Indigo",                 ToColor(0xFF4B0082) },
                { "Ivory",                  ToColor(0xFFFFFFF0) },
                { "Khaki",                  ToColor(0xFFF0E68C) },
                { "Lavender",               ToColor(0xFFE6E6FA) },
                { "LavenderBlush",          ToColor(0xFFFFF0F5) },
                { "LawnGreen",              ToColor(0xFF7CFC00) },
                { "LemonChiffon",           ToColor(0xFFFFFACD) },
                { "LightBlue",              ToColor(0xFFADD8E6) },
                { "LightCoral",             ToColor(0xFFF08080) },
                { "LightCyan",              ToColor(0xFFE0FFFF) },
                { "LightGoldenrodYellow",   ToColor(0xFFFAFAD2) },
                { "LightGray",              ToColor(0xFFD3D3D3) },
                { "LightGreen",             ToColor(0xFF90EE90) },
                { "LightPink",              ToColor(0xFFFFB6C1) },
                { "LightSalmon",            ToColor(0xFFFFA07A) },
                { "LightSeaGreen",          ToColor(0xFF20B2AA) },
                { "LightSkyBlue",           ToColor(0xFF87CEFA) },
                { "LightSlateGray",         ToColor(0xFF778899) },
                { "LightSteelBlue",         ToColor(0xFFB0C4DE) },
                { "LightYellow",            ToColor(0xFFFFFFE0) },
                { "Lime",                   ToColor(0xFF00FF00) },
                { "LimeGreen",              ToColor(0xFF32CD32) },
                { "Linen",                  ToColor(0xFFFAF0E6) },
                { "Magenta",                ToColor(0xFFFF00FF) },
                { "Maroon",                 ToColor(0xFF800000) },
                { "MediumAquamarine",       ToColor(0xFF66CDAA) },
                { "MediumBlue",             ToColor(0xFF0000CD) },
                { "MediumOrchid",           ToColor(0xFFBA55D3) },
                { "MediumPurple",           ToColor(0xFF9370DB) },
                { "MediumSeaGreen",         ToColor(0xFF3CB371) },
                { "MediumSlateBlue",        ToColor(0xFF7B68EE) },
                { "MediumSpringGreen",      ToColor(0xFF00FA9A) },
                { "MediumTurquoise",        ToColor(0xFF48D1CC) },
                { "MediumVioletRed",        ToColor(0xFFC71585) },
                { "MidnightBlue",           ToColor(0xFF191970) },
                { "MintCream",              ToColor(0xFFF5FFFA) },
                { "MistyRose",              ToColor(0xFFFFE4E1) },
                { "Moccasin",               ToColor(0xFFFFE4B5) },
                { "NavajoWhite",            ToColor(0xFFFFDEAD) },
                { "Navy",                   ToColor(0xFF000080) },
                { "OldLace",                ToColor(0xFFFDF5E6) },
                { "Olive",                  ToColor(0xFF808000) },
                { "OliveDrab",              ToColor(0xFF6B8E23) },
                { "Orange",                 ToColor(0xFFFFA500) },
                { "OrangeRed",              ToColor(0xFFFF4500) },
                { "Orchid",                 ToColor(0xFFDA70D6) },
                { "PaleGoldenrod",          ToColor(0xFFEEE8AA) },
                { "PaleGreen",              ToColor(0xFF98FB98) },
                { "PaleTurquoise",          ToColor(0xFFAFEEEE) },
                { "PaleVioletRed",          ToColor(0xFFDB7093) },
                { "PapayaWhip",             ToColor(0xFFFFEFD5) },
                { "PeachPuff",              ToColor(0xFFFFDAB9) },
                { "Peru",                   ToColor(0xFFCD853F) },
                { "Pink",                   ToColor(0xFFFFC0CB) },
                { "Plum",                   ToColor(0xFFDDA0DD) },
                { "PowderBlue",             ToColor(0xFFB0E0E6) },
                { "Purple",                 ToColor(0xFF800080) },
                { "Red",                    ToColor(0xFFFF0000) },
                { "RosyBrown",              ToColor(0xFFBC8F8F) },
                { "RoyalBlue",              ToColor(0xFF4169E1) },
                { "SaddleBrown",            ToColor(0xFF8B4513) },
                { "Salmon",                 ToColor(0xFFFA8072) },
                { "SandyBrown",             ToColor(0xFFF4A460) },
                { "SeaGreen",               ToColor(0xFF2E8B57) },
                { "SeaShell",               ToColor(0xFFFFF5EE) },
                { "Sienna",                 ToColor(0xFFA0522D) },
                { "Silver",                 ToColor(0xFFC0C0C0) },
                { "SkyBlue",                ToColor(0xFF87CEEB) },
                { "SlateBlue",              ToColor(0xFF6A5ACD) },
                { "SlateGray",              ToColor(0xFF708090) },
                { "Snow",                   ToColor(0xFFFFFAFA) },
                { "SpringGreen",            ToColor(0xFF00FF7F) },
                { "SteelBlue",              ToColor(0xFF4682B4) },
                { "Tan",                    ToColor(0xFFD2B48C) },
                { "Teal",                   ToColor(0xFF008080) },
                { "Thistle",                ToColor(0xFFD8BFD8) },
                { "Tomato",                 ToColor(0xFFFF6347) },
                { "Turquoise",              ToColor(0xFF40E0D0) },
                { "Violet",                 ToColor(0xFFEE82EE) },
                { "Wheat",                  ToColor(0xFFF5DEB3) },
                { "White",                  ToColor(0xFFFFFFFF) },
                { "WhiteSmoke",             ToColor(0xFFF5F5F5) },
                { "Yellow",                 ToColor(0xFFFFFF00) },
                { "YellowGreen",            ToColor(0xFF9ACD32) }
            };

        public static string ToHtml(Color color)
        {
            // The first matching name in dictionary enumeration order wins when two names share a
            // value. Enumeration order is not guaranteed by Dictionary.
            foreach (string colorName in ColorTable.Keys)
            {
                if (ColorTable[colorName] == color)
                    return colorName;
            }

            // Alpha is dropped, so a colour with no named match is written as opaque lowercase
            // #rrggbb. For example, R=255, G=128, B=0 gives "#ff8000".
            return string.Format(CultureInfo.InvariantCulture, "#{0:x2}{1:x2}{2:x2}", color.R, color.G, color.B);
        }

        /// <summary>
        /// Parses a value that is one CSS colour and nothing else ("red", "#ff8000",
        /// "rgb(255, 128, 0)").
        /// </summary>
        public static bool TryParse(string value, out Color color)
        {
            var tokens = CssTokenizer.Tokenize(value == null ? null : value.Trim(), true);
            var i = 0;
            var parsed = Parse(tokens, ref i);
            color = parsed ?? default(Color);
            return parsed != null && i < tokens.Count && tokens[i].Token == CssToken.Eof;
        }

        /// <summary>
        /// i must index the first token of the colour. It is advanced past whatever the parser
        /// consumes. Null means the token was not a recognised colour, but i may still have moved.
        /// </summary>
        public static Color? Parse(TokenList tokens, ref int i)
        {
            Color? value = null;

            var token = tokens[i].Value;
            switch (tokens[i].Token)
            {
                case CssToken.Ident:
                    // The identifier is consumed whether or not it names a known colour.
                    ++i;
                    if (ColorTable.ContainsKey(token))
                        value = ColorTable[token];
                    break;

                case CssToken.Hash:
                    ++i;
                    // The six-digit form is tried first because the three-digit pattern has no end
                    // anchor and would also match it.
                    if (Regex.Match(token, "^#(\\d|[a-fA-F]){6}$").Success)
                    {
                        value = Color.FromArgb(0xff,
                            Convert.ToByte(token.Substring(1, 2), 16),
                            Convert.ToByte(token.Substring(3, 2), 16),
                            Convert.ToByte(token.Substring(5, 2), 16));
                    }
                    else if (Regex.Match(token, "^#(\\d|[a-fA-F]){3}").Success)
                    {
                        // Each short-form digit is doubled into a full byte, e.g. "#f80" gives
                        // 0xFF, 0x88, 0x00.
                        byte r = Convert.ToByte(token.Substring(1, 1), 16);
                        r = (byte)((r << 4) + r);
                        byte g = Convert.ToByte(token.Substring(2, 1), 16);
                        g = (byte)((g << 4) + g);
                        byte b = Convert.ToByte(token.Substring(3, 1), 16);
                        b = (byte)((b << 4) + b);
                        value = Color.FromArgb(0xff, r, g, b);
                    }
                    break;

                case CssToken.Function:
                    ++i;
                    // The function token includes its opening parenthesis, so only a literal
                    // "rgb(" is recognised here.
                    if (token == "rgb(")
                    {
                        var r = ParseComponent(tokens, ref i);
                        // All three components need a comma after them, ending with a closing
                        // parenthesis. Any mismatch returns null with i left partway through the
                        // function.
                        if (r != null && tokens[i].Value == ",")
                        {
                            ++i;
                            var g = ParseComponent(tokens, ref i);
                            if (g != null && tokens[i].Value == ",")
                            {
                                ++i;
                                var b = ParseComponent(tokens, ref i);
                                if (b != null && tokens[i].Value == ")")
                                {
                                    ++i;
                                    value = Color.FromArgb(0xff, r.Value, g.Value, b.Value);
                                }
                            }
                        }
                    }
                    break;
            }

            return value;
        }

        /// <summary>
        /// Reads one integer or percentage rgb component, skipping whitespace on both sides. On
        /// success i points at the next non-space token.
        /// </summary>
        private static byte? ParseComponent(TokenList tokens, ref int i)
        {
            while (tokens[i].Token == CssToken.S)
                ++i;

            if (tokens[i].Token != CssToken.Number)
                return null;
            int val;
            // Fractional or otherwise non-integer numbers make the component fail.
            if (!int.TryParse(tokens[i].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out val))
                return null;

            ++i;
            if (tokens[i].Value == "%")
            {
                ++i;
                // Percentages are clamped to 0..100 and scaled with integer division, e.g. 50%
                // gives 127.
                val = Math.Max(0, Math.Min(val, 100)) * 255 / 100;
            }

            while (tokens[i].Token == CssToken.S)
                ++i;

            // Out-of-range integers are clamped to 0..255 rather than rejected, e.g. 300 becomes
            // 255.
            return (byte)Math.Max(0, Math.Min(255, val));
        }

        private static Color ToColor(uint value)
        {
            // Unpacks 0xAARRGGBB into alpha, red, green and blue bytes.
            return Color.FromArgb((byte)((value >> 24) & 0xFF), (byte)((value >> 16) & 0xFF), (byte)((value >> 8) & 0xFF), (byte)((value >> 0) & 0xFF));
        }

    }
}
