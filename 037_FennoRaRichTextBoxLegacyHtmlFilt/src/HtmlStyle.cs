/*
 * Converts between CSS inline style text, the styling properties of rich-text elements, and CSS
 * text again, using this dictionary keyed by style attribute as the shared form. Parse(string)
 * splits a declaration list into name/value pairs and hands each to ParseStyleAttribute, which
 * turns lengths into pixels through TryParseLength and stores typed values. Parse(C1TextElement)
 * fills the same keys from an element's explicitly set properties. Apply pushes the stored values
 * onto an element, and ToString writes them back as CSS with sizes in points. Each key's value
 * must have the type that Apply and ToString cast it to, such as Color, bool, double or Thickness.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FennoRa.RichTextBox.Documents;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Browser;
using System.Windows.Resources;

namespace FennoRa.RichTextBox.LegacyHtmlFilter
{
	/// <summary>
	/// Represents the set of Html styles.
	/// </summary>
	internal class HtmlStyle : Dictionary<HtmlStyleAttribute, object>
	{
		/// <summary>
		/// Pixels per point at 96 dpi, 96/72 ≈ 1.333: 12 pt is stored as 16 px, and 16 px is
		/// written back as 12pt.
		/// </summary>
		internal const double POINT_TO_PIXEL = 96.0 / 72.0;

		/// <summary>
		/// Token separators for multi-part values such as margin and padding shorthands, border and
		/// border-spacing.
		/// </summary>
		internal static readonly char[] WHITESPACE = new char[] { ' ', '\t', '\r', '\n' };

		/// <summary>
		/// Default paragraph space after value.
		/// </summary>
		internal const int DEFAULT_SPACE_AFTER = 10;

		#region ctors
		/// <summary>Initialize a new instance of <see cref="HtmlStyle"/> class.</summary>
		public HtmlStyle() 
		{ 
		}
		/// <summary>Initialize a new <see cref="HtmlStyle"/> instance from the given style string.</summary>
		public HtmlStyle(string styleDef) 
		{
			Parse(styleDef);
		}
		/// <summary>Initialize a new <see cref="HtmlStyle"/> instance from the <see cref="Style"/> property of an <see cref="C1TextElement"/>.</summary>
		public HtmlStyle(C1TextElement e)
		{
			Parse(e);
		}
		#endregion

		#region public
		public void Parse(string styleDef)
		{
			// Matches one declaration at the start of the text: a name up to the first colon, then
			// a value made of characters other than semicolons and quotes, or whole quoted runs,
			// so a semicolon inside quotes does not end the value. The declaration ends at a
			// semicolon or at the end of the text.
			var styleRe = new Regex(@"^
                (?<name>[^:]*) :
                (?<value>([^;'""] | ""[^""]*"" | '[^']*')*)
                (;|$)",
					RegexOptions.IgnorePatternWhitespace);

			// On the first text that does not match, parsing stops, and the entries already stored
			// are kept.
			while (!String.IsNullOrEmpty(styleDef))
			{
				Match m = styleRe.Match(styleDef);
				if (!m.Success)
					return; // Unparseable.

				var name = m.Groups["name"].Value.Trim().ToLower();
				// Only the outer quotes are removed. "'Arial', sans-serif" becomes "Arial',
				// sans-serif", and ParseFontFamily later reduces that to "Arial".
				var value = m.Groups["value"].Value.Trim().Trim(new char[] { '\'', '"' }).Trim();
				ParseStyleAttribute(name, value);

				// Every match includes the colon, so m.Length is at least 1 and the remaining text
				// always gets shorter.
				styleDef = styleDef.Substring(m.Length);
			}
		}
		public void Parse(C1TextElement e)
		{
			// Only properties present in the element's Style are read, so inherited or default
			// values are not captured.
			foreach (var p in e.Style.Keys)
			{
				if (p == C1TextElement.BackgroundProperty)
				{
					// Only solid brushes can be shown as a single color. Any other brush type adds
					// no entry.
					var b = e.Background as SolidColorBrush;
					if (b != null)
					{
						this[HtmlStyleAttribute.BackgroundColor] = b.Color;
					}
				}
				else if (p == C1TextElement.ForegroundProperty)
				{
					var b = e.Foreground as SolidColorBrush;
					if (b != null)
					{
						this[HtmlStyleAttribute.Color] = b.Color;
					}
				}
				else if (p == C1TextElement.FontFamilyProperty)
				{
					this[HtmlStyleAttribute.FontFamily] = e.FontFamily.ToString();
				}
				else if (p == C1TextElement.FontSizeProperty)
				{
					this[HtmlStyleAttribute.FontSize] = e.FontSize;
				}
				else if (p == C1TextElement.FontWeightProperty)
				{
					// Reduced to a flag, so any non-normal weight, such as semibold, comes back as
					// Bold when Apply is called.
					this[HtmlStyleAttribute.FontWeight] = e.FontWeight != FontWeights.Normal;
				}
				else if (p == C1TextElement.FontStyleProperty)
				{
					this[HtmlStyleAttribute.FontStyle] = e.FontStyle != FontStyles.Normal;
				}
				else if (p == C1TextElement.TextDecorationsProperty)
				{
					this[HtmlStyleAttribute.TextDecoration] = e.TextDecorations;
				}
				else if (p == C1TextElement.MarginProperty)
				{
					this[HtmlStyleAttribute.Margin] = e.Margin;
				}
				else if (p == C1TextElement.PaddingProperty)
				{
					this[HtmlStyleAttribute.Padding] = e.Padding;
				}
				else if (p == C1TextElement.BorderThicknessProperty)
				{
					this[HtmlStyleAttribute.Border] = e.BorderThickness;
				}
				else if (p == C1TextElement.BorderBrushProperty)
				{
					var b = e.BorderBrush as SolidColorBrush;
					if (b != null)
					{
						this[HtmlStyleAttribute.BorderColor] = b.Color;
					}
				}
				else if (p == C1Block.TextIndentProperty)
				{
					// Stored untyped. Apply later casts it to double.
					this[HtmlStyleAttribute.TextIndent] = e.GetValue<object>(p);
				}
				else if (p == C1TextElement.VisibilityProperty)
				{
					this[HtmlStyleAttribute.Visibility] = e.Visibility;
				}
				else if (p == C1TextElement.VerticalAlignmentProperty)
				{
					this[HtmlStyleAttribute.VerticalAlign] = e.VerticalAlignment;
				}
				else if (p == C1Block.TextAlignmentProperty)
				{
					var tb = e as C1Block;
					if (tb != null)
					{
						this[HtmlStyleAttribute.TextAlignment] = tb.TextAlignment;
					}
				}
				else if (p == C1TextElement.CursorProperty)
				{
					this[HtmlStyleAttribute.Cursor] = e.Cursor;
				}
				else if (p == C1List.MarkerStyleProperty)
				{
					var list = e as C1List;
					if (list != null)
					{
						this[HtmlStyleAttribute.MarkerStyle] = list.MarkerStyle;
					}
				}
				else if (p == C1List.MarkerImageProperty)
				{
					// Only a BitmapImage with a non-empty UriSource is kept, and its URI is stored
					// as text.
					var image = e.GetValue<BitmapSource>(p) as BitmapImage;
					if (image != null && image.UriSource != null && !string.IsNullOrEmpty(image.UriSource.ToString()))
					{
						this[HtmlStyleAttribute.ListStyleImage] = image.UriSource.ToString();
					}
				}
				else if (p == C1Table.BorderCollapseProperty)
				{
					this[HtmlStyleAttribute.BorderCollapse] = e.GetValue<object>(p);
				}
				else if (p == C1Table.BorderSpacingProperty)
				{
					this[HtmlStyleAttribute.BorderSpacing] = e.GetValue<object>(p);
				}
			}
		}
		public void MergeWith(HtmlStyle style)
		{
			if (style != null)
			{
				foreach (var k in style.Keys)
				{
					// Keys in the incoming style overwrite existing ones. Keys it lacks are left
					// as they are.
					this[k] = style[k];
				}
			}
		}
		public void Apply(C1TextElement e)
		{
			// Each case casts the stored object to the type the parser put under that key. A value
			// of another type makes the cast throw. The exception is ListStyleImage, which is
			// guarded below.
			foreach (var k in this.Keys)
			{
				switch (k)
				{
					case HtmlStyleAttribute.TextAlignment:
						var tb = e as C1Block;
						if (tb != null)
						{
							tb.TextAlignment = (C1TextAlignment)this[k];
						}
						break;
					case HtmlStyleAttribute.MarkerStyle:
						var list = e as C1List;
						if (list != null)
						{
							list.MarkerStyle = (TextMarkerStyle)this[k];
						}
						break;
					case HtmlStyleAttribute.VerticalAlign:
						e.VerticalAlignment = (C1VerticalAlignment)this[k];
						break;
					case HtmlStyleAttribute.Margin:
						e.Margin = (Thickness)this[k];
						break;
					case HtmlStyleAttribute.Padding:
						e.Padding = (Thickness)this[k];
						break;
					case HtmlStyleAttribute.TextIndent:
						e.SetValue<double>(C1Block.TextIndentProperty, (double)this[k]);
						break;
					case HtmlStyleAttribute.Visibility:
						e.Visibility = (C1Visibility)this[k];
						break;
					case HtmlStyleAttribute.FontFamily:
						e.FontFamily = new FontFamily((string)this[k]);
						break;
					case HtmlStyleAttribute.FontSize:
						e.FontSize = (double)this[k];
						break;
					case HtmlStyleAttribute.FontStyle:
						e.FontStyle = (bool)this[k] ? FontStyles.Italic : FontStyles.Normal;
						break;
					case HtmlStyleAttribute.FontWeight:
						e.FontWeight = (bool)this[k] ? FontWeights.Bold : FontWeights.Normal;
						break;
					case HtmlStyleAttribute.TextDecoration:
						e.TextDecorations = (C1TextDecorationCollection)this[k];
						break;
					case HtmlStyleAttribute.Color:
						e.Foreground = new SolidColorBrush((Color)this[k]);
						break;
					case HtmlStyleAttribute.BackgroundColor:
						e.Background = new SolidColorBrush((Color)this[k]);
						break;
					case HtmlStyleAttribute.Border:
						e.BorderThickness = (Thickness)this[k];
						break;
					case HtmlStyleAttribute.BorderColor:
						e.BorderBrush = new SolidColorBrush((Color)this[k]);
						break;
					case HtmlStyleAttribute.Cursor:
						e.Cursor = (Cursor)this[k];
						break;
					case HtmlStyleAttribute.BorderSpacing:
						e.SetValue<object>(C1Table.BorderSpacingProperty, this[k]);
						break;
					case HtmlStyleAttribute.BorderCollapse:
						e.SetValue<object>(C1Table.BorderCollapseProperty, this[k]);
						break;
					case HtmlStyleAttribute.ListStyleImage:
						// Any failure while casting, building or assigning the image is swallowed,
						// and the marker image stays unchanged.
						try
						{
							e.SetValue<BitmapImage>(
								C1List.MarkerImageProperty,
								new BitmapImage((Uri)this[k]));
						}
						catch 
						{ 
						}
						break;
				}
			}

			// Special handling for line-height and border
			object lineHeight;
			// Runs after the loop so that a font size set in the loop is already in place. For
			// example, line-height 24 px with a 16 px font gives a ratio of 1.5.
			if (this.TryGetValue(HtmlStyleAttribute.LineHeight, out lineHeight))
			{
				// Convert absolute line height to percentage.
				e.LineHeight = (double)lineHeight / e.FontSize;
			}

			// When any side has a width but no visible solid border color is set, the border takes
			// the text brush, so it is not drawn transparent.
			var border = e.BorderThickness;
			if (border.Left != 0 || border.Top != 0 || border.Right != 0 || border.Bottom != 0)
			{
				var cb = e.BorderBrush as SolidColorBrush;
				if (cb == null || cb.Color == Colors.Transparent)
					e.BorderBrush = e.Foreground;
			}
		}
		public override string ToString()
		{
			// Appends one or more "name:value;" declarations per key, in dictionary order. Keys
			// without a case, such as Width, Height, LineHeight and Display, write nothing.
			var sb = new StringBuilder();

			foreach (var k in this.Keys)
			{
				switch (k)
				{
					case HtmlStyleAttribute.BackgroundColor:
						sb.AppendFormat("background-color:{0};", ColorTranslator.ToHtml((Color)this[k]));
						break;
					case HtmlStyleAttribute.Color:
						sb.AppendFormat("color:{0};", ColorTranslator.ToHtml((Color)this[k]));
						break;
					case HtmlStyleAttribute.FontFamily:
						sb.AppendFormat("font-family:'{0}';", this[k]);
						break;
					case HtmlStyleAttribute.FontSize:
						// Pixels back to points, with at most two decimals: 16 px gives "12pt",
						// and 18.67 px gives "14pt".
						var size = (double)this[k] / POINT_TO_PIXEL;
						sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "font-size:{0:0.##}pt;", size);
						break;
					case HtmlStyleAttribute.FontWeight:
						sb.Append("font-weight:" + ((bool)this[k] ? "bold" : "normal") + ";");
						break;
					case HtmlStyleAttribute.FontStyle:
						sb.Append("font-style:" + ((bool)this[k] ? "italic" : "normal") + ";");
						break;
					case HtmlStyleAttribute.TextDecoration:
						// A null decoration, which the parser stores for unrecognized values,
						// becomes "none". A value whose text matches none of the three names
						// writes nothing.
						if (this[k] == null)
							sb.Append("text-decoration:none;");
						else
							switch (this[k].ToString())
							{
								case "Underline":
									sb.Append("text-decoration:underline;");
									break;
								case "Strikethrough":
									sb.Append("text-decoration:line-through;");
									break;
								case "OverLine":
									sb.Append("text-decoration:overline;");
									break;
							}
						break;
					case HtmlStyleAttribute.Margin:
						WriteThickness(sb, "margin", (Thickness)this[k]);
						break;
					case HtmlStyleAttribute.Padding:
						WriteThickness(sb, "padding", (Thickness)this[k]);
						break;
					case HtmlStyleAttribute.Border:
						// The border color is the explicit border color if one is set, else the
						// text color, else black.
						Color c = this.ContainsKey(HtmlStyleAttribute.BorderColor) ? (Color)this[HtmlStyleAttribute.BorderColor] :
							this.ContainsKey(HtmlStyleAttribute.Color) ? (Color)this[HtmlStyleAttribute.Color] : Colors.Black;
						WriteBorder(sb, (Thickness)this[k], c);
						break;
					case HtmlStyleAttribute.TextIndent:
						// Text indent stays in pixels, rounded to a whole number: 12.6 gives
						// "text-indent:13px;".
						sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "text-indent:{0}px;", Math.Round((double)this[k]));
						break;
					case HtmlStyleAttribute.Visibility:
						// Hidden and Collapsed map to different CSS properties. Visible writes
						// nothing.
						switch ((C1Visibility)this[k])
						{
							case C1Visibility.Hidden:
								sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "visibility:hidden;");
								break;
							case C1Visibility.Collapsed:
								sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "display:none;");
								break;
						}
						break;
					case HtmlStyleAttribute.VerticalAlign:
						var va = (C1VerticalAlignment)this[k];
						// Center, Subscript and Superscript need CSS names. Every other value is
						// its enum name in lower case, such as "top" or "baseline".
						sb.AppendFormat("vertical-align:{0};",
							va == C1VerticalAlignment.Center ? "middle" :
							va == C1VerticalAlignment.Subscript ? "sub" :
							va == C1VerticalAlignment.Superscript ? "super" : va.ToString().ToLower());
						break;
					case HtmlStyleAttribute.TextAlignment:
						sb.AppendFormat("text-align:{0};", this[k].ToString().ToLower());
						break;
					case HtmlStyleAttribute.Cursor:
						sb.AppendFormat("cursor:{0};", CursorTranslator.ToHtml((Cursor)this[k]));
						break;
					case HtmlStyleAttribute.MarkerStyle:
						sb.AppendFormat("list-style-type:{0};", MarkerStyleTranslator.ToHtml((TextMarkerStyle)this[k]));
						break;
					case HtmlStyleAttribute.ListStyleImage:
						sb.AppendFormat("list-style-image:url({0});", this[k]);
						break;
					case HtmlStyleAttribute.BorderCollapse:
						sb.AppendFormat("border-collapse:{0};", (bool)this[k] ? "collapse" : "separate");
						break;
					case HtmlStyleAttribute.BorderSpacing:
						sb.AppendFormat("border-spacing:{0} {1};", ((Size)this[k]).Width + "px", ((Size)this[k]).Height + "px");
						break;
				}
			}
			return sb.ToString();
		}
		#endregion

		#region internal
		/// <summary>
		/// Maps the legacy 1–7 scale to 8, 10, 12, 14, 18, 24 and 36. For example, "3" gives "12"
		/// and "007" gives "36". A number outside the scale, such as "9", comes back as its integer
		/// text. Text that is empty, not a whole number, or not starting with a digit, such as
		/// "+1", is returned unchanged.
		/// </summary>
		public static string ConvertOldFontSize(string size)
		{
			// Old-style <FONT SIZE=n>, where N is an integer between 1 and 7 where 3 is normal
			int n;
			if (!string.IsNullOrEmpty(size))
				if (Char.IsDigit(size, 0))
					if (int.TryParse(size, out n))
					{
						switch (Math.Abs(n))
						{
							case 1:
								n = 8;
								break;
							case 2:
								n = 10;
								break;
							case 3:
								n = 12;
								break;
							case 4:
								n = 14;
								break;
							case 5:
								n = 18;
								break;
							case 6:
								n = 24;
								break;
							case 7:
								n = 36;
								break;
						}
						size = n.ToString();
					}
			return size;
		}
		#endregion

		#region private
		private static void WriteThickness(StringBuilder sb, string name, Thickness t)
		{
			// With equal sides a single property is written. Otherwise each side gets its own
			// "-left", "-top", "-right" and "-bottom" declaration.
			if (t.Left == t.Top && t.Left == t.Right && t.Left == t.Bottom)
			{
				// Use shortcut. Write same thickness for all sides.
				WriteThicknessSide(sb, name, t.Left);
			}
			else
			{
				WriteThicknessSide(sb, name + "-left", t.Left);
				WriteThicknessSide(sb, name + "-top", t.Top);
				WriteThicknessSide(sb, name + "-right", t.Right);
				WriteThicknessSide(sb, name + "-bottom", t.Bottom);
			}
		}
		private static void WriteThicknessSide(StringBuilder sb, string name, double width)
		{
			// Negative widths are left out. 16 px is written as "margin:12pt;".
			if (width >= 0)
			{
				var pt = width / POINT_TO_PIXEL;
				sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}:{1:0.##}pt;", name, pt);
			}
		}
		private static void WriteBorder(StringBuilder sb, Thickness t, Color color)
		{
			// Use shortcut if all sides are the same.
			if (t.Left == t.Top && t.Left == t.Right && t.Left == t.Bottom)
			{
				WriteBorderSide(sb, "border", t.Left, color);
			}
			else
			{
				WriteBorderSide(sb, "border-left", t.Left, color);
				WriteBorderSide(sb, "border-top", t.Top, color);
				WriteBorderSide(sb, "border-right", t.Right, color);
				WriteBorderSide(sb, "border-bottom", t.Bottom, color);
			}
		}
		private static void WriteBorderSide(StringBuilder sb, string name, double width, Color color)
		{
			// Zero-width sides are left out, so a border with only a top width writes just
			// "border-top". A 2 px width is written as "solid 1.5pt" followed by the HTML color.
			if (width != 0)
			{
				var pt = width / POINT_TO_PIXEL;
				sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,"{0}:solid {1:0.##}pt {2};", name, pt, ColorTranslator.ToHtml(color));
			}
		}
		/// <summary>
		/// The name arrives lowercased and the value trimmed. Names without a case, and values that
		/// fail to parse, leave the dictionary untouched. A later declaration for the same key
		/// overwrites an earlier one.
		/// </summary>
		private void ParseStyleAttribute(string name, string value)
		{
			double size; // Length
			Color color;
			TextMarkerStyle lms;
			Uri uri;
			switch (name)
			{
				// Colors
				case "background-color":
				// The value must be a color on its own. A shorthand with several tokens is stored
				// only if ColorTranslator accepts the whole text.
				case "background":
					if (ColorTranslator.TryParse(value, out color))
						this[HtmlStyleAttribute.BackgroundColor] = color;
					break;
				case "color":
					if (ColorTranslator.TryParse(value, out color))
						this[HtmlStyleAttribute.Color] = color;
					break;

				// Fonts
				case "font-family":
					this[HtmlStyleAttribute.FontFamily] = ParseFontFamily(value);
					break;
				case "font-size":
					this[HtmlStyleAttribute.FontSize] = ParseFontSize(value);
					break;
				case "font-style":
					this[HtmlStyleAttribute.FontStyle] = ParseFontStyle(value);
					break;
				case "font-weight":
					this[HtmlStyleAttribute.FontWeight] = ParseFontWeight(value);
					break;
				case "text-decoration":
					this[HtmlStyleAttribute.TextDecoration] = ParseTextDecoration(value);
					break;

				case "text-align":
					this[HtmlStyleAttribute.TextAlignment] = ParseTextAlignment(value);
					break;
				case "vertical-align":
					this[HtmlStyleAttribute.VerticalAlign] = ParseInlineAlignment(value);
					break;
				case "width":
					if (TryParseLength(value, out size))
						this[HtmlStyleAttribute.Width] = size;
					break;
				case "height":
					if (TryParseLength(value, out size))
						this[HtmlStyleAttribute.Height] = size;
					break;
				case "line-height":
					if (TryParseLength(value, out size))
						this[HtmlStyleAttribute.LineHeight] = size;
					break;
				case "cursor":
					var c = CursorTranslator.FromHtml(value);
					if (c != null)
						this[HtmlStyleAttribute.Cursor] = c;
					break;
				case "list-style-type":
					if (MarkerStyleTranslator.TryParse(value, out lms))
						this[HtmlStyleAttribute.MarkerStyle] = lms;
					break;
				case "list-style-image":
					if (TryParseUrl(value, out uri))
						this[HtmlStyleAttribute.ListStyleImage] = uri;
					break;
				case "border-collapse":
					// Exact, case-sensitive comparison: any value other than "collapse" is stored
					// as false and is written back as "separate".
					this[HtmlStyleAttribute.BorderCollapse] = value == "collapse";
					break;
				case "border-spacing":
					this[HtmlStyleAttribute.BorderSpacing] = ParseBorderSpacing(value);
					break;
				case "text-indent":
					if (TryParseLength(value, out size))
						this[HtmlStyleAttribute.TextIndent] = size;
					break;
				case "display":
					// The raw display text is always kept. Only "none" also sets Visibility to
					// Collapsed.
					this[HtmlStyleAttribute.Display] = value;
					if (value == "none")
						this[HtmlStyleAttribute.Visibility] = C1Visibility.Collapsed;
					break;
				case "visibility":
					// Any value other than "visible", including "collapse", is stored as Hidden.
					if (value != "visible")
						this[HtmlStyleAttribute.Visibility] = C1Visibility.Hidden;
					break;

				default:
					// Prefix tests cover the side forms, such as margin-left. "border-color" is
					// tested before "border" because the broader prefix would also match it.
					// border-collapse and border-spacing never get here, since their own cases
					// come first.
					if (name.StartsWith("margin"))
					{
						this[HtmlStyleAttribute.Margin] = ParseThickness(HtmlStyleAttribute.Margin, name, value);
					}
					else if (name.StartsWith("padding"))
					{
						this[HtmlStyleAttribute.Padding] = ParseThickness(HtmlStyleAttribute.Padding, name, value);
					}
					else if (name.StartsWith("border-color"))
					{
						if (ColorTranslator.TryParse(value, out color))
							this[HtmlStyleAttribute.BorderColor] = color;
					}
					else if (name.StartsWith("border"))
					{
						ParseBorder(name, value);
					}
					break;
			}
		}
		private bool TryParseUrl(string value, out Uri uri)
		{
			uri = null;
			try
			{
				// Accepts url(...) with optional single or double quotes and inner spaces.
				// url('a.png') yields "a.png". The lazy group leaves the closing quote outside the
				// URL.
				var match = Regex.Match(value.Trim(), @"^url\(\s*('|"")?(?<url>.*?)('|"")?\s*\)$");
				if (match.Success)
				{
					// Malformed URI text throws here. The catch turns that into a false result.
					uri = new Uri(match.Groups["url"].Value, UriKind.RelativeOrAbsolute);
					return true;
				}
			}
			catch
			{

			}
			return false;
		}
		private Thickness ParseThickness(HtmlStyleAttribute att, string name, string value)
		{
			// <thickness> = <size_value> | <size_value> <size_value> 
			//             | <size_value> <size_value> <size_value> <size_value> 
			double size;

			// Thickness is a struct, so edits apply to this copy and take effect only when the
			// caller stores the returned value. Starting from the stored thickness lets
			// "margin-left" after "margin" change only the left side.
			var t = this.ContainsKey(att) ? (Thickness)this[att] : new Thickness();
			var hit = name.IndexOf('-');
			if (hit > -1)
			{
				if (TryParseLength(value, out size))
				{
					// The suffix after the first hyphen picks the side. An unknown suffix returns
					// the thickness unchanged.
					switch (name.Substring(hit + 1))
					{
						case "top": t.Top = size; break;
						case "right": t.Right = size; break;
						case "bottom": t.Bottom = size; break;
						case "left": t.Left = size; break;
					}
				}
			}
			else
			{
				// CSS shorthand order: one value sets all sides. Two values give vertical then
				// horizontal, so "10px 20px" sets top and bottom to 10 and left and right to 20.
				// Three values give top, horizontal, bottom. Four values go clockwise from top.
				// Extra tokens are ignored, and a token that fails to parse leaves its sides as
				// they were.
				var values = value.Split(WHITESPACE, StringSplitOptions.RemoveEmptyEntries);
				if (values.Length == 1)
				{
					if (TryParseLength(value, out size))
					{
						t.Top = t.Right = t.Bottom = t.Left = size;
					}
				}
				else if (values.Length == 2)
				{
					if (TryParseLength(values[0], out size))
					{
						t.Bottom = t.Top = size;
					}
					if (TryParseLength(values[1], out size))
					{
						t.Left = t.Right = size;
					}
				}
				else if (values.Length == 3)
				{
					if (TryParseLength(values[0], out size))
					{
						t.Top = size;
					}
					if (TryParseLength(values[1], out size))
					{
						t.Left = t.Right = size;
					}
					if (TryParseLength(values[2], out size))
					{
						t.Bottom = size;
					}
				}
				else if (values.Length >= 4)
				{
					if (TryParseLength(values[0], out size))
					{
						t.Top = size;
					}
					if (TryParseLength(values[1], out size))
					{
						t.Right = size;
					}
					if (TryParseLength(values[2], out size))
					{
						t.Bottom = size;
					}
					if (TryParseLength(values[3], out size))
					{
						t.Left = size;
					}
				}
			}
			return t;
		}
		private void ParseBorder(string name, string values)
		{
			//<border> = <border_width> || <border_style> || <color>
			// <border_width> = <length> | thin | medium | thick

			double w = double.NaN; // = <border_width>;
			Color c = Colors.Transparent; // = <color>
			bool colorSpecified = false; // > to distinguish between black and transparent

			// Tokens may come in any order. A token that is neither a keyword nor a length is
			// tried as a color, and anything else, such as "solid", is skipped.
			foreach (var value in values.Split(WHITESPACE))
			{
				switch (value)
				{
					// Keyword widths are stored as pixel numbers directly, without going through
					// TryParseLength.
					case "thick": w = 6; continue;
					case "medium": w = 4; continue;
					case "thin": w = 2; continue;
					// "none" ends parsing at once and discards any width or color already read, so
					// nothing is stored.
					case "none": return; // <border_style> --> nothing to do.
				}
				double size;
				if (TryParseLength(value, out size))
				{
					w = size;
				}
				else
				{
					Color color;
					if (ColorTranslator.TryParse(value, out color))
					{
						c = color;
						colorSpecified = true;
					}
				}
			}

			// The flag lets an explicit color be stored even when it equals the Transparent
			// placeholder.
			if (colorSpecified)
				this[HtmlStyleAttribute.BorderColor] = c;

			if (!double.IsNaN(w))
			{
				var i = name.IndexOf('-');
				// Plain "border" sets all four sides. A side name such as "border-top" updates
				// only that side of the stored thickness.
				if (i < 0)
				{
					this[HtmlStyleAttribute.Border] = new Thickness(w);
	}
	else
	{
					var t = this.ContainsKey(HtmlStyleAttribute.Border) ? (Thickness)this[HtmlStyleAttribute.Border] : new Thickness();
					var n = name.Substring(i + 1);
					switch (n)
					{
						case "top": t.Top = w; break;
						case "right": t.Right = w; break;
						case "bottom": t.Bottom = w; break;
						case "left": t.Left = w; break;
					}
				
					this[HtmlStyleAttribute.Border] = t;
				}
			}
		}
		private static Size ParseBorderSpacing(string value)
		{
			// "2px 4px" gives width 2 and height 4. A single token gives equal width and height.
			var values = value.Split(WHITESPACE);
			double w = 0;
			double h = 0;
			if (values.Length >= 1)
			{
				TryParseLength(values[0], out w);
				h = w;
			}
			if (values.Length >= 2)
				TryParseLength(values[1], out h);
			return new Size(w, h);
		}
		private static string ParseFontFamily(string value)
		{
			// Only the first family in the list is kept, without its quotes: "'Times New Roman',
			// serif" gives "Times New Roman".
			string[] families = value.Split(new char[] { ',' });
			return families[0].Trim().Trim(new char[] { '\'', '"' });
		}
		private static double ParseFontSize(string s)
		{

			// Fallback in pixels, used as the base for relative sizes and for text that cannot be
			// parsed.
			double defaultSize = 16;
			switch (s.ToLower())
			{
				// Named sizes are fixed point values converted to pixels, so "medium" is 14 ×
				// 1.333 ≈ 18.67 px.
				case "xx-small": return 8 * POINT_TO_PIXEL;
				case "x-small": return 10 * POINT_TO_PIXEL;
				case "small": return 12 * POINT_TO_PIXEL;
				case "medium": return 14 * POINT_TO_PIXEL;
				case "large": return 18 * POINT_TO_PIXEL;
				case "x-large": return 24 * POINT_TO_PIXEL;
				case "xx-large": return 36 * POINT_TO_PIXEL;
				case "larger": return defaultSize + 2;
				case "smaller": return Math.Max(4, defaultSize - 2);
				default:
					double size;
					if (TryParseLength(s, out size))
					{
						// A leading sign makes the size relative to the 16 px default in 2 px
						// steps. "+2" gives 16 + 2×2 = 20, and "-1" gives 14. Negative results are
						// clamped to at least 4.
						switch (s[0])
						{
							case '+':
								return defaultSize + 2 * size;
							case '-':
								return Math.Max(4, defaultSize + 2 * size);
							default:
								return size; // = <font_size> | <length> | <percentage>
						}
					}
					break;
			}
			return defaultSize;
		}
		internal static bool TryParseLength(string s, out double value) // <length> = <number> (em | ex | px | cm | mm | in | pt | pica | pix | %)
		{
			// Find where number part ends.
			int n = s.Length;
			// Scans back from the end past non-digit characters, so "12px" splits into "12" and
			// "px". Text with no digit leaves an empty number part and fails.
			while (n > 0 && !Char.IsDigit(s[n - 1]))
				n--;

			// Parse number part if found.
			if (Double.TryParse(s.Substring(0, n), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out value))
			{
				// Convert to points and multiply by point/pixel ratio to get pixels.
				string type = s.Substring(n).ToLower();
				// Each unit is first turned into points. No suffix, "px" or any unknown suffix
				// counts as pixels (×0.75). For example, "12px" gives 9 pt and then 12 px. "2cm"
				// gives 2×72/2.54 ≈ 56.7 pt, about 75.6 px. "50%" gives 6 pt, which is 8 px.
				// "1.5em" gives 15 pt, which is 20 px.
				switch (type)
				{
					case "cm":
						value = value * 72f / 2.54f;
						break;
					case "mm":
						value = value * 72f / 25.4f;
						break;
					case "pica":
						value = value * 72f / 12f;
						break;
					case "em": // http://en.wikipedia.org/wiki/Em_%28typography%29
						value = value * 10;
						break;
					case "ex": // http://en.wikipedia.org/wiki/Ex_%28typography%29
						value = value * 10;
						break;
					case "%": // Percentage = <value>% 100% = 12 pt
						value = value * 0.12f;
						break;
					case "in":
						value = value * 72f;
						break;
					case "pt":
						break; // Don't do anything.
					case "pix":
						break; // Don't do anything.
					default:
						value = value * 0.75f; // http://www.w3.org/TR/REC-CSS2/syndata.html#length-units
						break;
				}
				// Every unit ends up in pixels, the unit all stored lengths use.
				value = value * POINT_TO_PIXEL;
				return true;
			}
			return false;
		}
		private static bool ParseFontStyle(string s)
		{
			// Return true if property is italic, otherwise false
			return s == "italic" || s == "oblique";
		}
		private static bool ParseFontWeight(string s)
		{
			// Return true if property is bold, otherwise false
			if (s.StartsWith("bold", StringComparison.OrdinalIgnoreCase))
				return true;
			else if (s.Length > 0 && Char.IsDigit(s, 0) && s[0] >= '7')
				return true;
			else // Anything else is not considered bold.
				return false;
		}
		private static C1TextDecorationCollection ParseTextDecoration(string s)
		{
			// Case-sensitive. Any other value, including "none", yields null, which ToString
			// writes as "none".
			switch (s)
			{
				case "underline": return C1TextDecorations.Underline;
				case "line-through": return C1TextDecorations.Strikethrough;
				case "overline": return C1TextDecorations.OverLine;
				default: return null;
			}
		}
		private static C1TextAlignment ParseTextAlignment(string s)
		{
			// Any unrecognized value falls back to Left.
			switch (s.ToLower())
			{
				case "right": return C1TextAlignment.Right;
				case "center": return C1TextAlignment.Center;
				case "justify": return C1TextAlignment.Justify;
				case "left":
				default:
					return C1TextAlignment.Left;
			}
		}
		private static C1VerticalAlignment ParseInlineAlignment(string s)
		{
			// CSS keywords are reduced to the element's vertical alignment values. Bottom and
			// text-bottom share one value, as do top and text-top, and unknown text falls back to
			// Baseline.
			switch (s.ToLower())
			{
				case "bottom": // Alignment is relative to the bottom of the line
				case "text-bottom":
					return C1VerticalAlignment.Bottom;
				case "middle": // Middle of the text related to middle of the characters
					return C1VerticalAlignment.Center;
				case "sub":
					return C1VerticalAlignment.Subscript;
				case "super":
					return C1VerticalAlignment.Superscript;
				case "baseline": // Aligns baseline of the object with the baseline of the text
				default:
					return C1VerticalAlignment.Baseline;
				case "top": // Aligns top of element with top of the tallest object on line.
				case "text-top": // Aligns top of element with the top of the text on the line.
					return C1VerticalAlignment.Top;
			}
		}
		#endregion
	}
}
