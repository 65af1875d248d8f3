using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    /// Property identity is by name (see Equals), so two instances with the same name act as one
    /// key in the style dictionaries that the parsers return.
    /// </summary>
    [DebuggerDisplay("{Name}")]
    internal class CssProperty
    {
        /// <summary>
        /// Marks a property set to "inherit". It is compared by reference, so only this instance
        /// counts, and Serialize writes it back as "inherit".
        /// </summary>
        internal static readonly object InheritValue = new object();
        internal static readonly IParser UriValue = new UriParser();
        internal static readonly IParser LengthValue = new LengthParser();
        internal static readonly IParser ColorValue = new ColorParser();
        internal static readonly IParser FontFamilyValue = new FontFamilyParser();
        internal static readonly IParser DoubleValue = new DoubleParser();
        /// <summary>
        /// Static initializers run in textual order, so this and BorderStyleValues must stay above
        /// the border properties that use them, or those properties would get a null parser. Being
        /// private and typed IParser, it is not registered as a property. Example: "medium" gives
        /// 3px.
        /// </summary>
        private static IParser BorderWidthValues =
            new One(
                new NameValue("thin", new C1CssLength(1, C1CssUnit.Px)),
                new NameValue("medium", new C1CssLength(3, C1CssUnit.Px)),
                new NameValue("thick", new C1CssLength(5, C1CssUnit.Px)),
                LengthValue
            );
        private static IParser BorderStyleValues =
            new One(
                new NameValue("none"),
                new NameValue("hidden"),
                new NameValue("dotted"),
                new NameValue("dashed"),
                new NameValue("solid"),
                new NameValue("double"),
                new NameValue("groove"),
                new NameValue("ridge"),
                new NameValue("inset"),
                new NameValue("outset")
            );

        /// <summary>
        /// The width, height, min-width and max-width properties, and the other single-length ones,
        /// accept only a number followed by a unit (see LengthParser); a bare "0" gives no entry.
        /// </summary>
        public static readonly  CssProperty BackgroundColor = new CssProperty("background-color", ColorValue);
        public static readonly  CssProperty BackgroundImage = new CssProperty("background-image", UriValue);
        /// <summary>
        /// The colour and the image may appear in either order, and each at most once (see
        /// Combine).
        /// </summary>
        public static readonly  CssProperty Background = new CssProperty("background", new Combine(BackgroundColor, BackgroundImage));
        public static readonly  CssProperty BorderCollapse = new CssProperty("border-collapse", new One(new NameValue("collapse", true), new NameValue("separate", false)));
        /// <summary>
        /// One or more lengths, stored as a List&lt;object&gt;. Example: "2px 4px" gives a two-item
        /// list.
        /// </summary>
        public static readonly  CssProperty BorderSpacing = new CssProperty("border-spacing", new Many(LengthValue));

        public static readonly  CssProperty BorderLeftColor = new CssProperty("border-left-color", ColorValue);
        public static readonly  CssProperty BorderTopColor = new CssProperty("border-top-color", ColorValue);
        public static readonly  CssProperty BorderRightColor = new CssProperty("border-right-color", ColorValue);
        public static readonly  CssProperty BorderBottomColor = new CssProperty("border-bottom-color", ColorValue);
        public static readonly  CssProperty BorderColor = new CssProperty("border-color", new Sides(BorderLeftColor, BorderTopColor, BorderRightColor, BorderBottomColor));

        public static readonly  CssProperty BorderLeftStyle = new CssProperty("border-left-style", BorderStyleValues);
        public static readonly  CssProperty BorderTopStyle = new CssProperty("border-top-style", BorderStyleValues);
        public static readonly  CssProperty BorderRightStyle = new CssProperty("border-right-style", BorderStyleValues);
        public static readonly  CssProperty BorderBottomStyle = new CssProperty("border-bottom-style", BorderStyleValues);
        public static readonly  CssProperty BorderStyle = new CssProperty("border-style", new Sides(BorderLeftStyle, BorderTopStyle, BorderRightStyle, BorderBottomStyle));

        public static readonly  CssProperty BorderLeftWidth = new CssProperty("border-left-width", BorderWidthValues);
        public static readonly  CssProperty BorderTopWidth = new CssProperty("border-top-width", BorderWidthValues);
        public static readonly  CssProperty BorderRightWidth = new CssProperty("border-right-width", BorderWidthValues);
        public static readonly  CssProperty BorderBottomWidth = new CssProperty("border-bottom-width", BorderWidthValues);
        public static readonly  CssProperty BorderWidth = new CssProperty("border-width", new Sides(BorderLeftWidth, BorderTopWidth, BorderRightWidth, BorderBottomWidth));

        public static readonly  CssProperty BorderTop = new CssProperty("border-top", new BorderParser(BorderTopWidth, BorderTopStyle, BorderTopColor));
        public static readonly  CssProperty BorderRight = new CssProperty("border-right", new BorderParser(BorderRightWidth, BorderRightStyle, BorderRightColor));
        public static readonly  CssProperty BorderLeft = new CssProperty("border-left", new BorderParser(BorderLeftWidth, BorderLeftStyle, BorderLeftColor));
        public static readonly  CssProperty BorderBottom = new CssProperty("border-bottom", new BorderParser(BorderBottomWidth, BorderBottomStyle, BorderBottomColor));

        public static readonly  CssProperty BorderTopRightRadius = new CssProperty("border-top-right-radius", LengthValue);
        public static readonly  CssProperty BorderBottomRightRadius = new CssProperty("border-bottom-right-radius", LengthValue);
        public static readonly  CssProperty BorderBottomLeftRadius = new CssProperty("border-bottom-left-radius", LengthValue);
        public static readonly  CssProperty BorderTopLeftRadius = new CssProperty("border-top-left-radius", LengthValue);
        /// <summary>
        /// The slots are passed so that Sides' top, right, bottom, left order becomes top-left,
        /// top-right, bottom-right, bottom-left. That is the order border-radius lists its corners
        /// in.
        /// </summary>
        public static readonly  CssProperty BorderRadius = new CssProperty("border-radius", new Sides(BorderBottomLeftRadius, BorderTopLeftRadius, BorderTopRightRadius, BorderBottomRightRadius));

        /// <summary>
        /// Each member is a four-sided property, so one value fans out to all four sides. Example:
        /// "2px solid red" gives twelve entries: four widths, four styles and four colours.
        /// </summary>
        public static readonly  CssProperty Border = new CssProperty("border", new BorderParser(BorderWidth, BorderStyle, BorderColor));

        public static readonly  CssProperty Color = new CssProperty("color", ColorValue);

        /// <summary>
        /// "auto" maps to null. When serializing, null matches this entry first and is written as
        /// "auto", not as an empty string.
        /// </summary>
        public static readonly  CssProperty Cursor = new CssProperty("cursor",
                                                        new One(
                                                            new NameValue("auto", null),
                                                            new NameValue("default", Cursors.Arrow),
                                                            new NameValue("pointer", Cursors.Hand),
                                                            new NameValue("e-resize", Cursors.SizeWE),
                                                            new NameValue("n-resize", Cursors.SizeNS),
                                                            new NameValue("ne-resize", Cursors.SizeNESW),
                                                            new NameValue("nw-resize", Cursors.SizeNWSE),
                                                            new NameValue("se-resize", Cursors.SizeNWSE),
                                                            new NameValue("sw-resize", Cursors.SizeNESW)
                                                        )
                                                    );

        public static readonly  CssProperty Display = new CssProperty("display",
                                                        new One(
                                                            new NameValue("inline"),
                                                            new NameValue("block"),
                                                            new NameValue("list-item"),
                                                            new NameValue("run-in"),
                                                            new NameValue("inline-block"),
                                                            new NameValue("table"),
                                                            new NameValue("inline-table"),
                                                            new NameValue("table-row-group"),
                                                            new NameValue("table-header-group"),
                                                            new NameValue("table-footer-group"),
                                                            new NameValue("table-row"),
                                                            new NameValue("table-column-group"),
                                                            new NameValue("table-column"),
                                                            new NameValue("table-cell"),
                                                            new NameValue("table-caption"),
                                                            new NameValue("none")
                                                        )
                                                    );

        public static readonly  CssProperty FontFamily = new CssProperty("font-family", FontFamilyValue);
        
        /// <summary>
        /// The keywords map to fixed point sizes. "larger" and "smaller" are kept as their own
        /// strings. They are tried before LengthValue because One takes the first alternative that
        /// matches.
        /// </summary>
        public static readonly  CssProperty FontSize = new CssProperty("font-size",
                                                        new One(
                                                            new NameValue("xx-small", new C1CssLength(8, C1CssUnit.Pt)),
                                                            new NameValue("x-small", new C1CssLength(10, C1CssUnit.Pt)),
                                                            new NameValue("small", new C1CssLength(12, C1CssUnit.Pt)),
                                                            new NameValue("medium", new C1CssLength(14, C1CssUnit.Pt)),
                                                            new NameValue("large", new C1CssLength(18, C1CssUnit.Pt)),
                                                            new NameValue("x-large", new C1CssLength(24, C1CssUnit.Pt)),
                                                            new NameValue("xx-large", new C1CssLength(36, C1CssUnit.Pt)),
                                                            new NameValue("larger"),
                                                            new NameValue("smaller"),
                                                            LengthValue
                                                        )
                                                    );

        /// <summary>
        /// "oblique" shares Italic with "italic". Serializing returns the first matching name, so
        /// it is written back as "italic".
        /// </summary>
        public static readonly  CssProperty FontStyle = new CssProperty("font-style",
                                                        new One(
                                                            new NameValue("normal", FontStyles.Normal),
                                                            new NameValue("italic", FontStyles.Italic),
                                                            new NameValue("oblique", FontStyles.Italic)
                                                        )
                                                    );

        /// <summary>
        /// "400" and "700" share values with "normal" and "bold". Those names come first, so
        /// serializing writes the names, not the numbers. "bolder" and "lighter" stay as strings.
        /// </summary>
        public static readonly  CssProperty FontWeight = new CssProperty("font-weight",
                                                        new One(
                                                            new NameValue("normal", FontWeights.Normal),
                                                            new NameValue("bold", FontWeights.Bold),
                                                            new NameValue("bolder"),
                                                            new NameValue("lighter"),
                                                            new NameValue("100", FontWeights.Thin),
                                                            new NameValue("200", FontWeights.ExtraLight),
                                                            new NameValue("300", FontWeights.Light),
                                                            new NameValue("400", FontWeights.Normal),
                                                            new NameValue("500", FontWeights.Medium),
                                                            new NameValue("600", FontWeights.SemiBold),
                                                            new NameValue("700", FontWeights.Bold),
                                                            new NameValue("800", FontWeights.ExtraBold),
                                                            new NameValue("900", FontWeights.Black),
                                                            new NameValue("950", FontWeights.ExtraBlack)
                                                        )
                                                    );

        /// <summary>
        /// LengthValue comes before DoubleValue, so "1.5em" is stored as a length and a bare "1.5"
        /// as a double factor.
        /// </summary>
        public static readonly  CssProperty LineHeight = new CssProperty("line-height",
                                                        new One(
                                                            new NameValue("normal", C1TextElement.LineHeightProperty.DefaultValue),
                                                            LengthValue,
                                                            DoubleValue
                                                        )
                                                    );
        
        public static readonly  CssProperty FontVariant = new CssProperty("font-variant", new One(
                                                                new NameValue("normal"),
                                                                new NameValue("small-caps")
                                                            ));

        /// <summary>
        /// The unnamed inner property groups size and optional line height. It is not a static
        /// field, so it is never registered in Properties. FontFamily is listed last because its
        /// parser takes any run of identifiers. Earlier members get the first claim on keywords
        /// such as "bold". Example: "italic bold 12pt/1.5 Arial".
        /// </summary>
        public static readonly  CssProperty Font = new CssProperty("font", new Combine(
                                                        FontStyle, FontWeight, FontVariant,
                                                        new CssProperty(null, new Slash(FontSize, LineHeight)),
                                                        FontFamily
                                                    ));

        public static readonly  CssProperty Height = new CssProperty("height", LengthValue);

        public static readonly  CssProperty ListStyleImage = new CssProperty("list-style-image", UriValue);
        /// <summary>
        /// "lower-alpha" and "upper-alpha" share values with the latin names listed before them, so
        /// they serialize as "lower-latin" and "upper-latin".
        /// </summary>
        public static readonly  CssProperty ListStyleType = new CssProperty("list-style-type",
                                                                new One(
                                                                    new NameValue("disc", TextMarkerStyle.Disc),
                                                                    new NameValue("circle", TextMarkerStyle.Circle),
                                                                    new NameValue("square", TextMarkerStyle.Box),
                                                                    new NameValue("decimal", TextMarkerStyle.Decimal),
                                                                    new NameValue("box", TextMarkerStyle.Square),
                                                                    new NameValue("lower-roman", TextMarkerStyle.LowerRoman),
                                                                    new NameValue("upper-roman", TextMarkerStyle.UpperRoman),
                                                                    new NameValue("lower-latin", TextMarkerStyle.LowerLatin),
                                                                    new NameValue("upper-latin", TextMarkerStyle.UpperLatin),
                                                                    new NameValue("lower-alpha", TextMarkerStyle.LowerLatin),
                                                                    new NameValue("upper-alpha", TextMarkerStyle.UpperLatin),
                                                                    new NameValue("none", TextMarkerStyle.None)
                                                                )
                                                            );
        public static readonly  CssProperty ListStyle = new CssProperty("list-style", new Combine(ListStyleImage, ListStyleType));

        public static readonly  CssProperty MarginLeft = new CssProperty("margin-left", LengthValue);
        public static readonly  CssProperty MarginTop = new CssProperty("margin-top", LengthValue);
        public static readonly  CssProperty MarginRight = new CssProperty("margin-right", LengthValue);
        public static readonly  CssProperty MarginBottom = new CssProperty("margin-bottom", LengthValue);
        public static readonly  CssProperty Margin = new CssProperty("margin", new Sides(MarginLeft, MarginTop, MarginRight, MarginBottom));

        public static readonly  CssProperty PaddingLeft = new CssProperty("padding-left", LengthValue);
        public static readonly  CssProperty PaddingTop = new CssProperty("padding-top", LengthValue);
        public static readonly  CssProperty PaddingRight = new CssProperty("padding-right", LengthValue);
        public static readonly  CssProperty PaddingBottom = new CssProperty("padding-bottom", LengthValue);
        public static readonly  CssProperty Padding = new CssProperty("padding", new Sides(PaddingLeft, PaddingTop, PaddingRight, PaddingBottom));

        public static readonly  CssProperty TextAlign = new CssProperty("text-align",
                                                        new One(
                                                            new NameValue("left", C1TextAlignment.Left),
                                                            new NameValue("right", C1TextAlignment.Right),
                                                            new NameValue("center", C1TextAlignment.Center),
                                                            new NameValue("justify", C1TextAlignment.Justify)
                                                        )
                                                    );

        /// <summary>
        /// "none" maps to null. It still counts as a match, so "none" yields an empty decoration
        /// collection rather than no entry.
        /// </summary>
        public static readonly  CssProperty TextDecoration = new CssProperty("text-decoration",
                                                        new TextDecorationParser(
                                                            new NameValue("none", null),
                                                            new NameValue("underline", C1TextDecorations.Underline),
                                                            new NameValue("overline", C1TextDecorations.OverLine),
                                                            new NameValue("line-through", C1TextDecorations.Strikethrough)
                                                        )
                                                    );
        public static readonly  CssProperty TextIndent = new CssProperty("text-indent", LengthValue);

        /// <summary>
        /// "text-top" and "text-bottom" are aliases. They serialize back as "top" and "bottom".
        /// </summary>
        public static readonly  CssProperty VerticalAlign = new CssProperty("vertical-align",
                                                        new One(
                                                            new NameValue("baseline", C1VerticalAlignment.Baseline),
                                                            new NameValue("sub", C1VerticalAlignment.Sub),
                                                            new NameValue("super", C1VerticalAlignment.Super),
                                                            new NameValue("top", C1VerticalAlignment.Top),
                                                            new NameValue("text-top", C1VerticalAlignment.Top),
                                                            new NameValue("middle", C1VerticalAlignment.Middle),
                                                            new NameValue("bottom", C1VerticalAlignment.Bottom),
                                                            new NameValue("text-bottom", C1VerticalAlignment.Bottom)
                                                        )
                                                    );

        public static readonly  CssProperty Visibility = new CssProperty("visibility",
                                                        new One(
                                                            new NameValue("visible"),
                                                            new NameValue("hidden"),
                                                            new NameValue("collapse")
                                                        )
                                                    );

        public static readonly  CssProperty Whitespace = new CssProperty("white-space",
                                                        new One(
                                                            new NameValue("normal"),
                                                            new NameValue("nowrap"),
                                                            new NameValue("pre-wrap"),
                                                            new NameValue("pre"),
                                                            new NameValue("pre-line")
                                                        )
                                                    );
        public static readonly  CssProperty Width = new CssProperty("width", LengthValue);

        /// <summary>
        /// This must stay above the page-break properties for the same textual-order reason as
        /// BorderWidthValues. "avoid" maps to Auto, and "left"/"right" map to Always, so they
        /// serialize back as "auto" and "always".
        /// </summary>
        static readonly IParser PageBreakParser =
            new One(
                        new NameValue("auto", PageBreak.Auto),
                        new NameValue("always", PageBreak.Always),
                        new NameValue("avoid", PageBreak.Auto),
                        new NameValue("left", PageBreak.Always),
                        new NameValue("right", PageBreak.Always)
                    );

        public static readonly  CssProperty PageBreakBefore = new CssProperty("page-break-before", PageBreakParser);
        public static readonly  CssProperty PageBreakAfter = new CssProperty("page-break-after", PageBreakParser);

        public static readonly  CssProperty C1Editable = new CssProperty("-c1-editable",
                                                            new One(
                                                                new NameValue("true", true),
                                                                new NameValue("false", false)
                                                            )
                                                        );

        public static readonly  CssProperty MaxHeight = new CssProperty("max-height", LengthValue);
        public static readonly  CssProperty MaxWidth = new CssProperty("max-width", LengthValue);
        public static readonly  CssProperty MinHeight = new CssProperty("min-height", LengthValue);
        public static readonly  CssProperty MinWidth = new CssProperty("min-width", LengthValue);
 
        /// <summary>
        /// Lookups ignore case, so "COLOR" finds color. The static constructor body runs after
        /// every field initializer above, so this table is filled only once all properties exist.
        /// </summary>
        private static readonly IDictionary<string, CssProperty> Properties = new Dictionary<string, CssProperty>(StringComparer.OrdinalIgnoreCase);

        static CssProperty()
        {
            // Only public static fields of type CssProperty are registered. The parser fields and
            // nested unnamed properties are left out. Two fields with the same name would make Add
            // throw and fail the type initializer.
            foreach (var field in typeof(CssProperty).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                if (field.FieldType == typeof(CssProperty))
                {
                    var prop = (CssProperty)field.GetValue(null);
                    Properties.Add(prop.Name, prop);
                }
            }
        }

        internal CssProperty(string name, IParser parser)
        {
            Name = name;
            Parser = parser;
        }

        public string Name { get; private set; }

        internal IParser Parser { get; private set; }

        /// <summary>
        /// An unknown name returns an empty dictionary and leaves i where it was.
        /// </summary>
        internal static Dictionary<CssProperty, object> Parse(string name, TokenList tokens, ref int i)
        {
            CssProperty prop = null;
            if (Properties.TryGetValue(name, out prop))
                return prop.Parse(tokens, ref i);
            return new Dictionary<CssProperty, object>();
        }

        internal Dictionary<CssProperty, object> Parse(TokenList tokens, ref int i)
        {
            // Sides handles "inherit" itself so that it reaches all four sides. Combine is
            // excluded so the token is passed to its members. Other shorthands, such as border,
            // take this path and store inherit under the shorthand itself.
            if (tokens[i].Value == "inherit" && !(Parser is Sides) && !(Parser is Combine))
            {
                i = SkipSpaces(tokens, i + 1);
                return new Dictionary<CssProperty, object> { { this, InheritValue } };
            }
            return Parser.Parse(this, tokens, ref i);
        }

        internal static Dictionary<string, string> Serialize(Dictionary<CssProperty, object> computedStyle)
        {
            // The four-sided pass removes entries, so it works on a copy and the caller's
            // dictionary is left as it was.
            computedStyle = new Dictionary<CssProperty, object>(computedStyle);
            var result = new Dictionary<string, string>();
            foreach (var prop in Properties.Values)
            {
                // Only properties parsed by Sides are collapsed: border-color, -style, -width,
                // -radius, margin and padding. When a shorthand is written, its four longhands are
                // removed so they are not also written on their own.
                var sides = prop.Parser as Sides;
                if (sides != null)
                {
                    var text = sides.Serialize(computedStyle);
                    if (!string.IsNullOrEmpty(text))
                    {
                        result[prop.Name] = text;
                        computedStyle.Remove(sides.Left);
                        computedStyle.Remove(sides.Top);
                        computedStyle.Remove(sides.Right);
                        computedStyle.Remove(sides.Bottom);
                    }
                }
            }
            // Whatever remains, including inherit values and sides that could not be collapsed, is
            // written under its own name.
            foreach (var kv in computedStyle)
                result[kv.Key.Name] = Serialize(kv.Key.Parser, kv.Value);
            return result;
        }

        /// <summary>
        /// Turns one parsed value back into its declaration text. Inherit is checked first so the
        /// marker never reaches value.ToString().
        /// </summary>
        internal static string Serialize(IParser parser, object value)
        {
            if (value == InheritValue)
                return "inherit";

            var one = parser as One;
            if (one != null)
            {
                // Reverse lookup over the keyword entries. The first entry with an equal value
                // wins, so the order of aliases in each One decides the name written.
                foreach (var nameValue in one.Parsers.OfType<NameValue>())
                {
                    if (object.Equals(value, nameValue.Value))
                        return nameValue.Name;
                }
            }

            if (value == null)
                return "";

            // Values from Many are written space-separated, each item with the same parser. The
            // trailing space is dropped. Example: [2px, 4px] gives "2px 4px".
            if (value is List<object>)
            {
                var sb = new StringBuilder();
                foreach (var item in (List<object>)value)
                {
                    sb.Append(Serialize(parser, item));
                    sb.Append(" ");
                }
                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);
                return sb.ToString();
            }

            // Single quotes inside the address are escaped because the result is wrapped in single
            // quotes.
            if (value is Uri)
                return "url('" + value.ToString().Replace("'", "\\'") + "')";

            if (value is SolidColorBrush)
                return ColorTranslator.ToHtml(((SolidColorBrush)value).Color);

            // Each comma-separated name is trimmed and quoted. Example: "Arial, Courier New" gives
            // "'Arial','Courier New'".
            if (value is FontFamily)
            {
                var families = value.ToString().Split(',')
                    .Select(f => "'" + f.Trim().Replace("'", "\\'") + "'")
                    .ToList();
                return families.Aggregate((a, s) => a + "," + s);
            }

            // Invariant culture keeps "." as the decimal point whatever the device locale, so 1.5
            // is never written as "1,5".
            if (value is double)
                return ((double)value).ToString(CultureInfo.InvariantCulture);

            return value.ToString();
        }

        /// <summary>
        /// Assumes a non-space token, such as Eof, follows every run of spaces. The loop does not
        /// check the count.
        /// </summary>
        private static int SkipSpaces(TokenList tokens, int i)
        {
            while (tokens[i].Token == CssToken.S)
                i++;
            return i;
        }

        public override bool Equals(object obj)
        {
            var other = obj as CssProperty;
            return other != null && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        private class UriParser : IParser
        {
            /// <summary>
            /// The Uri token still carries its url( ) wrapper. Example: "url(a.png)" has length 10,
            /// and Substring(4, 5) gives "a.png". An empty url() or a malformed address yields no
            /// entry.
            /// </summary>
            public Dictionary<CssProperty, object> Parse(CssProperty prop, TokenList tokens, ref int i)
            {
                if (tokens[i].Token != CssToken.Uri)
                    return new Dictionary<CssProperty, object>();

                var url = tokens[i++].Value;
                url = url.Substring("url(".Length, url.Length - "url()".Length);
                if (url.Length == 0)
                    return new Dictionary<CssProperty, object>();

                if (url[0] == '"' || url[0] == '\'')
                    url = CssTokenizer.DecodeString(url);
                try
                {
                    return new Dictionary<CssProperty, object> { { prop, new Uri(url, UriKind.RelativeOrAbsolute) } };
                }
                catch (UriFormatException)
                {
                }

                return new Dictionary<CssProperty, object>();
            }
        }

        private class LengthParser : IParser
        {
            /// <summary>
            /// Requires a Number token followed directly by a unit. Units match case-insensitively.
            /// Invariant culture keeps "." as the decimal point.
            /// </summary>
            public Dictionary<CssProperty, object> Parse(CssProperty prop, TokenList tokens, ref int i)
            {
                if (tokens[i].Token != CssToken.Number)
                    return new Dictionary<CssProperty, object>();

                double value;
                if (!double.TryParse(tokens[i].Value, NumberStyles.Number, CultureInfo.InvariantCulture, out value))
                    return new Dictionary<CssProperty, object>();
                // i moves past the number before the unit is known. A unitless number therefore
                // returns empty with i already advanced. One and Combine call parsers on a copy of
                // the index, so this only matters to callers that pass their own.
                i++;  // skip number token

                C1CssUnit? unit = default(C1CssUnit?);

                switch (tokens[i].Value.ToLowerInvariant())
                {
                    case "em":
                        unit = C1CssUnit.Em;
                        break;
                    case "ex":
                        unit = C1CssUnit.Ex;
                        break;
                    case "in":
                        unit = C1CssUnit.In;
                        break;
                    case "cm":
                        unit = C1CssUnit.Cm;
                        break;
                    case "mm":
                        unit = C1CssUnit.Mm;
                        break;
                    case "pt":
                        unit = C1CssUnit.Pt;
                        break;
                    case "pc":
                        unit = C1CssUnit.Pc;
                        break;
                    case "px":
                        unit = C1CssUnit.Px;
                        break;
                    case "%":
                        unit = C1CssUnit.Percent;
                        break;
                }

                if (!unit.HasValue)
                    return new Dictionary<CssProperty, object>();

                i = SkipSpaces(tokens, i + 1);

                return new Dictionary<CssProperty, object> { { prop, new C1CssLength(value, unit.Value) } };
            }
        }

        private class ColorParser : IParser
        {
            public Dictionary<CssProperty, object> Parse(CssProperty prop, TokenList tokens, ref int i)
            {
                Color? parsedValue = ColorTranslator.Parse(tokens, ref i);
                if (parsedValue.HasValue)
                {
                    i = SkipSpaces(tokens, i);
                    // Stores a factory rather than a brush, so each call creates a new
                    // SolidColorBrush.
                    return new Dictionary<CssProperty, object> { { prop, new Func<Brush>(() => new SolidColorBrush(parsedValue.Value)) } };
                }
                return new Dictionary<CssProperty, object>();
            }
        }

        private class FontFamilyParser : IParser
        {
            /// <summary>
            /// Collects a comma-separated list. Quoted strings are taken whole. Unquoted names are
            /// built from identifiers and spaces, so Courier New is one name. Any other token ends
            /// the list and flushes the pending name.
            /// </summary>
            public Dictionary<CssProperty, object> Parse(CssProperty prop, TokenList tokens, ref int i)
            {
                var fontFamilies = new List<string>();
                var sb = new StringBuilder();
                while (true)
                {
                    string family;
                    switch (tokens[i].Token)
                    {
                        case CssToken.String:
                            // A quoted name after unquoted text, or one not followed by a comma,
                            // ends the list.
                            if (sb.ToString().Trim().Length > 0)
                                goto default;
                            fontFamilies.Add(tokens[i].Value);
                            i = SkipSpaces(tokens, i + 1);
                            if (tokens[i].Value != ",")
                                goto default;
                            break;
                        case CssToken.S:
                            sb.Append(" ");
                            break;
                        case CssToken.Ident:
                            sb.Append(tokens[i].Value);
                            break;
                        case CssToken.Char:
                            if (tokens[i].Value != ",")
                                goto default;
                            family = sb.ToString().Trim();
                            if (family.Length > 0)
                                fontFamilies.Add(family);
                            sb.Length = 0;
                            break;
                        default:
                            family = sb.ToString().Trim();
                            if (family.Length > 0)
                                fontFamilies.Add(family);
                            goto end;
                    }
                    i++;
                }
            end:
                if (fontFamilies.Count == 0)
                    return new Dictionary<CssProperty, object>();

                // Generic family names are swapped for concrete fonts. The switch is
                // case-sensitive, so "Serif" is kept as written.
                for (int k = 0; k < fontFamilies.Count; k++)
                {
                    switch (fontFamilies[k])
                    {
                        case "serif":
                            fontFamilies[k] = "Times New Roman";
                            break;
                        case "sans-serif":
                            fontFamilies[k] = "Trebuchet MS";
                            break;
                        case "monospace":
                            fontFamilies[k] = "Courier New";
                            break;
                    }
                }

                // The names are joined into one family list. Example: ["Arial","serif"] gives
                // "Arial,Times New Roman".
                var fontFamily = new FontFamily(fontFamilies.Aggregate((a, s) => a + "," + s));
                return new Dictionary<CssProperty, object> { { prop, fontFamily } };
            }
        }

        private class DoubleParser : IParser
        {
            /// <summary>
            /// A bare number with no unit. Unlike LengthParser, it does not skip trailing spaces.
            /// </summary>
            public Dictionary<CssProperty, object> Parse(CssProperty prop, TokenList tokens, ref int i)
            {
                if (tokens[i].Token != CssToken.Number)
                    return new Dictionary<CssProperty, object>();

                double val;
                if (double.TryParse(tokens[i++].Value, NumberStyles.Number, CultureInfo.InvariantCulture, out val))
                    return new Dictionary<CssProperty, object> { { prop, val } };

                return new Dictionary<CssProperty, object>();
            }
        }

        /// <summary>
        /// Tries each alternative in order on a copy of the index, and the first non-empty result
        /// wins. Only a success moves i. A keyword whose value is null still counts as a match.
        /// </summary>
        private class One : IParser
        {
            public IParser[] Parsers;

            public One(params IParser[] parsers)
            {
                Parsers = parsers;
            }

            public Dictionary<CssProperty, object> Parse(CssProperty prop, TokenList tokens, ref int i)
            {
                foreach (var parser in Parsers)
                {
                    int j = i;
                    var result = parser.Parse(prop, tokens, ref j);
                    if (result.Count > 0)
                    {
                        i = j;
                        return result;
                    }
                }

                return new Dictionary<CssProperty, object>();
            }
        }

        private class TextDecorationParser : IParser
        {
            public IParser[] Parsers;

            public TextDecorationParser(params IParser[] parsers)
            {
                Parsers = parsers;
            }

            /// <summary>
            /// Gathers several keywords into one collection, for example "underline line-through".
            /// Parsing runs up to ";", "}" or Eof.
            /// </summary>
            public Dictionary<CssProperty, object> Parse(CssProperty prop, TokenList tokens, ref int i)
            {
                var result = new Dictionary<CssProperty, object>();

                C1TextDecorationCollection collection = null;
                int start = 0;
                while (i < tokens.Count)
                {
                    start = i;

                    foreach (var parser in Parsers)
                    {
                        int j = i;
                        var parsed = parser.Parse(prop, tokens, ref j);
                        if (parsed.Count > 0)
                        {
                            i = j;
                            if (collection == null)
                                collection = new C1TextDecorationCollection();
                            // Only values that are non-empty decoration collections contribute,
                            // and only their first entry is added.
                            var decorations = parsed[prop] as C1TextDecorationCollection;
                            if (decorations != null && decorations.Count > 0)
                                collection.Add(decorations[0]);
                            break;
                        }
                    }

                    i = SkipSpaces(tokens, i);
                    if (tokens[i].Value == ";" || tokens[i].Value == "}" || tokens[i].Token == CssToken.Eof)
                        break;
                    // Nothing was consumed, so one token is skipped. An unknown word is ignored
                    // rather than looping forever.
                    if (start == i) i++;
                }
                if (collection != null)
                    result.Add(prop, collection);
                return result;
            }
        }

        private class Combine : IParser
        {
            private CssProperty[] _properties;

            public Combine(params CssProperty[] properties)
            {
                _properties = properties;
            }

            /// <summary>
            /// Members may appear in any order, and each is consumed at most once. Parsing stops at
            /// the first token no remaining member accepts, and what has been parsed so far is
            /// returned.
            /// </summary>
            public Dictionary<CssProperty, object> Parse(CssProperty prop, TokenList tokens, ref int i)
            {
                var set = new List<CssProperty>(_properties);
                var ret = new Dictionary<CssProperty, object>();
                while (set.Count > 0)
                {
                    CssProperty consumingProperty = null;
                    foreach (var property in set)
                    {
                        int j = i;
                        Dictionary<CssProperty, object> result = property.Parse(tokens, ref j);
                        if (result.Count > 0)
                        {
                            i = j;
                            foreach (var kv in result)
                                ret.Add(kv.Key, kv.Value);
                            consumingProperty = property;
                            break;
                        }
                    }
                    if (consumingProperty == null)
                        break;
                    set.Remove(consumingProperty);
                    i = SkipSpaces(tokens, i);
                }

                return ret;
            }
        }

        private class BorderParser : IParser
        {
            private CssProperty[] _properties;

            public BorderParser(params CssProperty[] properties)
            {
                _properties = properties;
            }

            /// <summary>
            /// Like Combine, but a token that no remaining member accepts is skipped instead of
            /// ending the parse. Parsing stops only at ";", "}" or Eof, or when every member has
            /// been consumed.
            /// </summary>
            public Dictionary<CssProperty, object> Parse(CssProperty prop, TokenList tokens, ref int i)
            {
                var set = new List<CssProperty>(_properties);
                var ret = new Dictionary<CssProperty, object>();
                while (set.Count > 0)
                {
                    CssProperty consumingProperty = null;
                    foreach (var property in set)
                    {
                        int j = i;
                        Dictionary<CssProperty, object> result = property.Parse(tokens, ref j);
                        if (result.Count > 0)
                        {
                            i = j;
                            foreach (var kv in result)
                                ret.Add(kv.Key, kv.Value);
                            consumingProperty = property;
                            break;
                        }
                    }

                    if (consumingProperty == null)
                    {
                        if (tokens[i].Value != ";" && tokens[i].Value != "}" && tokens[i].Token != CssToken.Eof)
                            i = SkipSpaces(tokens, i + 1);
                        else
                            break;
                    }
                    else
                    {
                        set.Remove(consumingProperty);
                        i = SkipSpaces(tokens, i);
                    }
                }

                return ret;
            }
        }

        private class Slash : IParser
        {
            private CssProperty _first;
            private CssProperty _second;

            public Slash(CssProperty first, CssProperty second)
            {
                _first = first;
                _second = second;
            }

            /// <summary>
            /// The second value is tried only when "/" follows the first. No spaces are skipped
            /// after the slash, so the second value must follow it directly. Example: "12pt/1.5"
            /// gives a size of 12pt and a line height of 1.5.
            /// </summary>
            public Dictionary<CssProperty, object> Parse(CssProperty prop, TokenList tokens, ref int i)
            {
                var ret = new Dictionary<CssProperty, object>();
                var result = _first.Parse(tokens, ref i);
                if (result.Count > 0)
                {
                    foreach (var kv in result)
                        ret.Add(kv.Key, kv.Value);

                    if (tokens[i].Value == "/")
                    {
                        i++;  // skip slash token
                        result = _second.Parse(tokens, ref i);
                        foreach (var kv in result)
                            ret.Add(kv.Key, kv.Value);
                    }
                }

                i = SkipSpaces(tokens, i);
                return ret;
            }
        }

        private class Many : IParser
        {
            private IParser _parser;

            public Many(IParser parser)
            {
                _parser = parser;
            }

            /// <summary>
            /// Repeats the parser until it yields nothing. Only the values are kept, under prop.
            /// The parser gets i itself, not a copy, so a failed attempt is not rolled back here.
            /// </summary>
            public Dictionary<CssProperty, object> Parse(CssProperty prop, TokenList tokens, ref int i)
            {
                var collection = new List<object>();
                while (i < tokens.Count)
                {
                    var result = _parser.Parse(prop, tokens, ref i);

                    foreach (var kv in result)
                        collection.Add(kv.Value);
                    if (result.Count == 0)
                        break;

                    i = SkipSpaces(tokens, i);
                }
                if (collection.Count > 0)
                    return new Dictionary<CssProperty, object> { { prop, collection } };
                return new Dictionary<CssProperty, object>();
            }
        }

        /// <summary>
        /// All four sides are parsed with Left's parser, so the four properties must share one
        /// parser.
        /// </summary>
        private class Sides : IParser
        {
            public CssProperty Left, Top, Right, Bottom;

            public Sides(CssProperty left, CssProperty top, CssProperty right, CssProperty bottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
            }

            public Dictionary<CssProperty, object> Parse(CssProperty prop, TokenList tokens, ref int i)
            {
                var result = new Dictionary<CssProperty, object>();

                if (tokens[i].Value == "inherit")
                {
                    i = SkipSpaces(tokens, i + 1);
                    result[Top] = result[Right] = result[Bottom] = result[Left] = InheritValue;
                    return result;
                }

                // Values map in top, right, bottom, left order, with missing sides copied from
                // their opposite. Example: "1px 2px 3px" gives top 1px, left and right 2px, bottom
                // 3px. No values, or five or more, give no entries.
                var dict = new Many(Left.Parser).Parse(prop, tokens, ref i);
                object val;
                if (dict.TryGetValue(prop, out val) && val is System.Collections.IList)
                {
                    var sides = (System.Collections.IList)val;
                    switch (sides.Count)
                    {
                        case 1:
                            result[Top] = result[Right] = result[Bottom] = result[Left] = sides[0];
                            break;
                        case 2:
                            result[Bottom] = result[Top] = sides[0];
                            result[Left] = result[Right] = sides[1];
                            break;
                        case 3:
                            result[Top] = sides[0];
                            result[Left] = result[Right] = sides[1];
                            result[Bottom] = sides[2];
                            break;
                        case 4:
                            result[Top] = sides[0];
                            result[Right] = sides[1];
                            result[Bottom] = sides[2];
                            result[Left] = sides[3];
                            break;
                    }
                }
                return result;
            }

            /// <summary>
            /// Writes the shortest form only when all four sides are present and none is inherit.
            /// Otherwise it returns "" and the sides are written singly. Values are compared with
            /// object.Equals, so values without value equality never collapse. Example: top 1px,
            /// right 2px, bottom 1px, left 2px gives "1px 2px".
            /// </summary>
            public string Serialize(Dictionary<CssProperty, object> style)
            {
                object propLeft, propTop, propRight, propBottom;
                if (style.TryGetValue(Left, out propLeft) && propLeft != InheritValue &&
                    style.TryGetValue(Top, out propTop) && propTop != InheritValue &&
                    style.TryGetValue(Right, out propRight) && propRight != InheritValue &&
                    style.TryGetValue(Bottom, out propBottom) && propBottom != InheritValue)
                {
                    if (Equals(propLeft, propRight))
                    {
                        if (Equals(propTop, propBottom))
                        {
                            if (Equals(propLeft, propTop))
                                return CssProperty.Serialize(Left.Parser, propLeft);
                            return CssProperty.Serialize(Top.Parser, propTop) + " " + CssProperty.Serialize(Left.Parser, propLeft);
                        }
                        return CssProperty.Serialize(Top.Parser, propTop) + " " + CssProperty.Serialize(Left.Parser, propLeft) + " " + CssProperty.Serialize(Bottom.Parser, propBottom);
                    }
                    return CssProperty.Serialize(Top.Parser, propTop) + " " + CssProperty.Serialize(Right.Parser, propRight) + " " + CssProperty.Serialize(Bottom.Parser, propBottom) + " " + CssProperty.Serialize(Left.Parser, propLeft);
                }
                return "";
            }
        }

        private class NameValue : IParser
        {
            public string Name { get; private set; }
            public object Value { get; private set; }

            /// <summary>
            /// A null value is allowed and still counts as a match.
            /// </summary>
            public NameValue(string name, object value)
            {
                Name = name;
                Value = value;
            }

            /// <summary>
            /// The keyword serves as its own value.
            /// </summary>
            public NameValue(string nameValue)
            {
                Name = nameValue;
                Value = nameValue;
            }

            public Dictionary<CssProperty, object> Parse(CssProperty prop, TokenList tokens, ref int i)
            {
                // Keywords match the token text ignoring case. Numeric names such as "400" work
                // because the comparison is on the token's text.
                if (StringComparer.OrdinalIgnoreCase.Compare(Name, tokens[i].Value) == 0)
                {
                    i++;  // skip name token
                    return new Dictionary<CssProperty, object> { { prop, Value } };
                }

                return new Dictionary<CssProperty, object>();
            }
        }

        internal interface IParser
        {
            Dictionary<CssProperty, object> Parse(CssProperty prop, TokenList tokens, ref int i);
        }
    }
}
