using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Text.RegularExpressions;
#if FENNORA
using FennoRa.RichTextBox.Documents;
#else
using C1.Phone.RichTextBox.Documents;
#endif

#if FENNORA
namespace FennoRa.RichTextBox
#else
namespace C1.Phone.RichTextBox
#endif
{
	/// <summary>
	/// Represents additional information about font family, as measurment data.
	/// </summary>
	internal class FontFamilyInfo
	{
		public FontFamilyInfo(FontFamily fontFamily)
		{
			this.FontFamily = fontFamily;
		}

		private double _baseline = double.NaN;
		public double XHeight = 0.5;

		public FontFamily FontFamily
		{
			get;
			private set;
		}

		public double Baseline
		{
			get
			{
				if (double.IsNaN(_baseline))
				{
					// Measured at size 100 with an empty family name, so CreateTextBlock keeps the
					// TextBlock's default family; the result is a ratio of baseline offset to line
					// height and does not depend on this instance's family.
					TextBlock tb = TextHelper.CreateTextBlock(" ", new FontFamily(""), FontWeights.Normal, FontStyles.Normal, 100, LineStackingStrategy.MaxHeight, null);
					_baseline = tb.BaselineOffset / tb.ActualHeight;
				}
				return _baseline;
			}
		}
	}

	/// <summary>
	/// Helper class with text manipulation and measurement methods. It's a placeholder collecting global static utility functions.
	/// </summary>
	internal static class TextHelper
	{
		#region Font specification coding/packing/unpacking

		/// <summary>
		/// Bit layout of a font pack, low to high: 16 bits for the character, 4 for the weight, 1
		/// for the style, then the family code.
		/// </summary>
		internal const int weightBits = 4;
		internal const int styleBits = 1;
		internal const int charBits = 16;

		public static List<FontFamilyInfo> Families
		{
			get
			{
				return _families;
			}
		}

		/// <summary>
		/// Example: family 2, weight 6, style 1 gives (6 ^ 16 ^ 128) &lt;&lt; 16 = 150 &lt;&lt; 16.
		/// The XORs act as ORs only while weight stays below 16 and style below 2.
		/// </summary>
		public static uint PackFont(uint family, uint weight, uint style)
		{
			return ((weight ^ (style << weightBits) ^ (family << (styleBits + weightBits))) << charBits);
		}

		public static void UnpackFont(uint fontpack, out uint family, out uint weight, out uint style)
		{
			// Shift binds tighter than nothing here: + is evaluated before >>, so this shifts by
			// 21 bits.
			family = (fontpack >> charBits + weightBits + styleBits);
			style = ((fontpack >> charBits + weightBits) & 1u);
			weight = ((fontpack >> charBits) & 0xFu);
		}

		#endregion

		#region Index for arabic characters

		/// <summary>
		/// Letters that join to the following letter; a previous character from this set makes the
		/// current letter take a joined-from-the-right form.
		/// </summary>
		internal static char[] _prevArabicSet = new char[]{
			'ج', 'ح', 'خ', 'ه', 'ع', 'غ', 'ف', 'ق', 'ث', 'ص', 'ض', 'ط', 'ك', 'م', 'ن', 'ت', 'ل', 'ب', 'ي', 'س', 'ش', 'ظ', 'ئ'
		};

		/// <summary>
		/// Letters that accept a join from the preceding letter; the extra entries here join on one
		/// side only.
		/// </summary>
		internal static char[] _nextArabicSet = new char[]{
			'ج', 'ح', 'خ', 'ه', 'ع', 'غ', 'ف', 'ق', 'ث', 'ص', 'ض', 'ط', 'ك', 'م', 'ن', 'ت', 'ل', 'ب', 'ي', 'س', 'ش', 'ظ', 'ئ',
			'ا', 'أ', 'إ', 'آ', 'د', 'ذ', 'ر', 'ز', 'و', 'ؤ', 'ة', 'ى'
		};

		/// <summary>
		/// Row order here must match the rows of _resultArabicSet, which is indexed by the position
		/// found in this array.
		/// </summary>
		internal static char[] _mappingArabicSet = new char[]{
			'ء', 'آ', 'أ', 'ؤ', 'إ', 'ئ', 'ا', 'ب', 'ة', 'ت', 'ث', 'ج', 'ح', 'خ', 'د', 'ذ', 'ر', 'ز', 'س', 'ش', 'ص', 'ض', 'ط', 'ظ', 'ع', 'غ', 'ف', 'ق', 'ك', 'ل', 'م', 'ن', 'ه', 'و', 'ى', 'ي'
		};

		/// <summary>
		/// Each row holds four presentation forms, indexed as 0 joined to previous only, 1 joined
		/// to next only, 2 joined on both sides, 3 isolated.
		/// </summary>
		internal static char[][] _resultArabicSet = new char[][]{
			new char[]{'ﺀ','ﺀ','ﺀ','ﺀ'},
			new char[]{'ﺂ','ﺁ','ﺂ','ﺁ'},
			new char[]{'ﺄ','ﺃ','ﺄ','ﺃ'},
			new char[]{'ﺆ','ﺅ','ﺆ','ﺅ'},
			new char[]{'ﺈ','ﺇ','ﺈ','ﺇ'},
			new char[]{'ﺊ','ﺋ','ﺌ','ﺉ'},
			new char[]{'ﺎ','ﺍ','ﺎ','ﺍ'},
			new char[]{'ﺐ','ﺑ','ﺒ','ﺏ'},
			new char[]{'ﺔ','ﺓ','ﺓ','ﺓ'},
			new char[]{'ﺖ','ﺗ','ﺘ','ﺕ'},
			new char[]{'ﺚ','ﺛ','ﺜ','ﺙ'},
			new char[]{'ﺞ','ﺟ','ﺠ','ﺝ'},
			new char[]{'ﺢ','ﺣ','ﺤ','ﺡ'},
			new char[]{'ﺦ','ﺧ','ﺨ','ﺥ'},
			new char[]{'ﺪ','ﺩ','ﺪ','ﺩ'},
			new char[]{'ﺬ','ﺫ','ﺬ','ﺫ'},
			new char[]{'ﺮ','ﺭ','ﺮ','ﺭ'},
			new char[]{'ﺰ','ﺯ','ﺰ','ﺯ'},
			new char[]{'ﺲ','ﺳ','ﺴ','ﺱ'},
			new char[]{'ﺶ','ﺷ','ﺸ','ﺵ'},
			new char[]{'ﺺ','ﺻ','ﺼ','ﺹ'},
			new char[]{'ﺾ','ﺿ','ﻀ','ﺽ'},
			new char[]{'ﻂ','ﻃ','ﻄ','ﻁ'},
			new char[]{'ﻆ','ﻇ','ﻈ','ﻅ'},
			new char[]{'ﻊ','ﻋ','ﻌ','ﻉ'},
			new char[]{'ﻎ','ﻏ','ﻐ','ﻍ'},
			new char[]{'ﻒ','ﻓ','ﻔ','ﻑ'},
			new char[]{'ﻖ','ﻗ','ﻘ','ﻕ'},
			new char[]{'ﻚ','ﻛ','ﻜ','ﻙ'},
			new char[]{'ﻞ','ﻟ','ﻠ','ﻝ'},
			new char[]{'ﻢ','ﻣ','ﻤ','ﻡ'},
			new char[]{'ﻦ','ﻧ','ﻨ','ﻥ'},
			new char[]{'ﻪ','ﻫ','ﻬ','ﻩ'},
			new char[]{'ﻮ','ﻭ','ﻮ','ﻭ'},
			new char[]{'ﻰ','ﻯ','ﻰ','ﻯ'},
			new char[]{'ﻲ','ﻳ','ﻴ','ﻱ'}
		};

		#endregion

		#region Measurement functions for characters

		/// <summary>
		/// Measurement cache for single characters
		/// </summary>
		private static Dictionary<uint, double> _charWidth = new Dictionary<uint, double>();

		/// <summary>
		/// Measurement cache for strings, keyed by font pack and text
		/// </summary>
		private static Dictionary<string, double> _strWidth = new Dictionary<string, double>();

		/// <summary>
		/// Main method to measure character width depending of font specification and character itself
		/// </summary>
		/// <param name="c">Character to measure</param>
		/// <param name="prev">Previous character</param>
		/// <param name="next">Next character</param>
		/// <param name="fontpack">Packed data for font-family, font-weight and font-style</param>
		/// <param name="fontsize">Font size</param>
		/// <returns>Width of the character</returns>
		public static double Measure(char c, char prev, char next, uint fontpack, double fontsize)
		{
			// Shaping first means the width is cached per contextual form, not per base letter.
			c = ConvertArabicCharacter(c, prev, next);
			double result;
			// The character occupies the low 16 bits, which the font pack leaves zero, so the XOR
			// combines them without collision.
			uint key = fontpack ^ c;
			if (_charWidth.TryGetValue(key, out result))
				return result * fontsize;
			else
			{
				TextBlock tb = CreateTextBlock(c, fontpack, fontsize);
				result = tb.ActualWidth;
				// Stored per unit of font size so one entry serves every size; a hit is scaled
				// back by fontsize.
				_charWidth.Add(key, result / fontsize);
			}
			return result;
		}

		/// <summary>
		/// Creates a text block using font information encoded/packed into a single number.
		/// </summary>
		/// <param name="c">Character to measure</param>
		/// <param name="fontpack">Packed data for font-family, font-weight and font-style</param>
		/// <param name="fontsize">Font size</param>
		/// <returns>TextBlock element for measurement</returns>
		private static TextBlock CreateTextBlock(char c, uint fontpack, double fontsize)
		{
			uint family, weight, style;
			UnpackFont(fontpack, out family, out weight, out style);
			var tb = CreateTextBlock(
				c.ToString(),
				DecodeFamily(family),
				DecodeWeight(weight),
				(style == 1u ? FontStyles.Italic : FontStyles.Normal),
				fontsize,
				LineStackingStrategy.BlockLineHeight,
				fontsize);
			return tb;
		}

		/// <summary>
		/// Measures width of a runs' segment, calculates per character
		/// </summary>
		/// <param name="run">Run owner for text</param>
		/// <param name="fragment">Line fragment defining font parameters</param>
		/// <param name="start">Start offset in text</param>
		/// <param name="end">End offset in text</param>
		/// <returns>Measured width in pixels</returns>
		internal static double Measure(C1Run run, C1LineFragment fragment, int start, int end)
		{
			uint fontpack = PackFont(fragment.FontFamilyCode, fragment.FontWeightCode, fragment.FontStyleCode);
			double fontSize = fragment.FontSize;
			double width = 0;
			for (int j = start; j < end; j++)
			{
				char c = run.Text[j];
				// Newlines are measured as spaces; neighbours outside the run are passed as '\0',
				// which ConvertArabicCharacter treats as no neighbour.
				width += Measure(c == '\n' ? ' ' : c, j - 1 >= 0 ? run.Text[j - 1] : '\0', j + 1 < run.Text.Length ? run.Text[j + 1] : '\0', fontpack, fontSize);
			}
			return width;
		}

		#endregion

		#region Font family codes

		/// <summary>
		/// Add new font family to main collection with caching
		/// </summary>
		/// <param name="family">Font family</param>
		/// <returns></returns>
		public static uint EncodeFamily(FontFamily family)
		{
			family = family ?? DefaultFontFamily;
			// Linear search; a family not yet known is appended, so codes are list indices and
			// stay stable for the life of the process.
			for (uint i = 0; i < _families.Count; i++)
			{
				FontFamilyInfo info = _families[(int)i];
				if (info.FontFamily.Equals(family))
				{
					return i;
				}
			}
			_families.Add(new FontFamilyInfo(family));
			return (uint)(_families.Count - 1);
		}

		/// <summary>
		/// Compile font family from cache collection
		/// </summary>
		/// <param name="familyCode">Code of previously requested font family</param>
		/// <returns>font family</returns>
		public static FontFamily DecodeFamily(uint familyCode)
		{
			// The code must come from EncodeFamily or the built-in list, otherwise the index
			// throws.
			return _families[(int)familyCode].FontFamily;
		}

		/// <summary>
		/// Returns additional information for font family using font family code
		/// </summary>
		/// <param name="familyCode">Code of previously requested font family</param>
		/// <returns>Additional information for font family</returns>
		public static FontFamilyInfo GetFontFamilyInfo(uint familyCode)
		{
			return _families[(int)familyCode];
		}

		#endregion

		#region Font weight codes

		/// <summary>
		/// Index font weight from cache collection
		/// </summary>
		/// <param name="weight">Weight previously added into cache</param>
		/// <returns>integer code for requested font weight</returns>
		public static uint EncodeWeight(FontWeight weight)
		{
			// Returns uint.MaxValue (-1 cast) for a weight not in _fontWeights; packing such a
			// value would overflow the 4 weight bits.
			return (uint)_fontWeights.IndexOf(weight);
		}

		/// <summary>
		/// Compile font weight from cache collection
		/// </summary>
		/// <param name="code">Integer code for requested font weight</param>
		/// <returns>font weight</returns>
		public static FontWeight DecodeWeight(uint code)
		{
			return _fontWeights[(int)code];
		}

		#endregion

		#region Font style codes
		/// <summary>
		/// Encode font style
		/// </summary>
		/// <param name="value">font style</param>
		/// <returns>integer code for requested font style</returns>
		public static uint EncodeStyle(FontStyle value)
		{
			return (uint)(value == FontStyles.Italic ? 1 : 0);
		}

		/// <summary>
		/// Compile font style from cache collection
		/// </summary>
		/// <param name="code">integer code for requested font style</param>
		/// <returns>font style</returns>
		public static FontStyle DecodeStyle(uint code)
		{
			return (FontStyle)(code == 1 ? FontStyles.Italic : FontStyles.Normal);
		}
		#endregion

		#region Common information

		/// <summary>
		/// Defined font family.
		/// </summary>
		public static FontFamily DefaultFontFamily
		{
			get
			{
				return new TextBlock().FontFamily;
			}
		}

		/// <summary>
		/// Unify line endings to '\n'
		/// </summary>
		/// <param name="input">Source text to unify</param>
		/// <returns>Unified text</returns>
		public static string NormalizeNewlines(string input)
		{
			return input == null ? "" : input.Replace("\r\n", "\n").Replace('\r', '\n');
		}

		#endregion

		#region Text control

		/// <summary>
		/// Steps three places up the weight list, clamped at the heaviest; for example Normal
		/// becomes Bold. Unknown weights fall back to Normal.
		/// </summary>
		public static FontWeight Bolder(FontWeight weight)
		{
			int index = _fontWeights.IndexOf(weight);
			return index < 0
				? FontWeights.Normal
				: _fontWeights[Math.Min(index + 3, _fontWeights.Count - 1)];
		}

		/// <summary>
		/// Steps three places down, clamped at Thin; for example Bold becomes Normal.
		/// </summary>
		public static FontWeight Lighter(FontWeight weight)
		{
			int index = _fontWeights.IndexOf(weight);
			return index < 0
				? FontWeights.Normal
				: _fontWeights[Math.Max(index - 3, 0)];
		}
		#endregion

		#region Script recognition
		internal static bool IsKoreanCharacter(char c)
		{
			return (c >= '\u1100' && c <= '\u11F9') ||
					(c >= '\u3130' && c <= '\u318E') ||
					(c >= '\uAC00' && c <= '\uD7A3');
		}

		internal static bool IsThaiBaseLevel(char c)
		{
			if (IsThaiCharacter(c))
			{
				if ((c >= '\u0E01' && c <= '\u0E30') ||
					(c == '\u0E32') || (c == '\u0E33') || (c == '\u0E45') ||
					(c >= '\u0E40' && c <= '\u0E44') ||
					(c >= '\u0E50' && c <= '\u0E59') ||
					(c == '\u0E46') || (c == '\u0E4F') || (c == '\u0E5A') || (c == '\u0E5B'))
					return true;
			}
			return false;
		}

		internal static bool IsThaiAlphabetical(char c)
		{
			if (IsThaiCharacter(c))
			{
				if ((c >= '\u0E01' && c <= '\u0E2E' && c != '\u0E24' && c != '\u0E26') ||
					(c >= '\u0E50' && c <= '\u0E59') ||
					(c == '\u0E2F') || (c == '\u0E46') || (c == '\u0E4F') || (c == '\u0E5A') || (c == '\u0E5B'))
					return true;
			}
			return false;
		}

		internal static bool IsThaiCharacter(char c)
		{
			return c >= '\u0E00' && c <= '\u0E7F';
		}

		internal static bool IsThaiVowel(char c)
		{
			if (IsThaiCharacter(c))
			{
				if ((c >= '\u0E40' && c <= '\u0E44') ||
					(c >= '\u0E30' && c <= '\u0E39') || (c == '\u0E24') || (c == '\u0E26'))
					return true;
			}
			return false;
		}

		internal static bool IsThaiIntonation(char c)
		{
			return IsThaiCharacter(c) && (c == '\u0E48' || c == '\u0E49' || c == '\u0E4A' || c == '\u0E4B');
		}
		internal static bool IsThaiLeadingVowel(char c)
		{
			return IsThaiCharacter(c) && ('\u0E40' <= c && c <= '\u0E44');
		}
		#endregion

		#region String measurement

		/// <summary>
		/// Measures total width of a string of text till offset using with fixed font specification and character size.
		/// </summary>
		/// <param name="text">String to measure</param>
		/// <param name="fontpack">Packed data for font-family, font-weight and font-style</param>
		/// <param name="fontsize">Character size</param>
		/// <param name="offset">End offset for measuring inside string</param>
		/// <param name="width">Width to add to measured width</param>
		/// <returns>Measured width in pixels</returns>
		internal static double Measure(string text, uint fontpack, double fontsize, int offset, double width)
		{
			// Sara Am (U+0E33) is measured together with the text back to the nearest Thai letter,
			// so the combined cluster width replaces that letter's single width.
			if (text[offset] == '\u0E33') 
			{
				// If no Thai letter is found, width is returned unchanged.
				for (int t = offset; t >= 0; t--)
				{
					if (IsThaiAlphabetical(text[t]))
					{
						width-= Measure(text[t], '\0', '\0', fontpack, fontsize);
						width += Measure(new string(text.ToCharArray(), t, offset - t + 1), fontpack, fontsize);
						break;
					}
				}
			}
			else if (char.IsHighSurrogate(text[offset]))
			{
				// A high surrogate is measured with the following char as one pair; this reads
				// past the end if the pair is cut off.
				width += Measure(text.Substring(offset, 2), fontpack, fontsize);
			}
			else
			{
				width += Measure(text[offset], offset - 1 >= 0 ? text[offset - 1] : '\0', offset + 1 < text.Length ? text[offset + 1] : '\0', fontpack, fontsize);
			}

			return width;
		}
		#endregion

		#region Measurement functions for strings
		/// <summary>
		/// Measures a string with font parameters packed into single number
		/// </summary>
		/// <param name="str">String to measure</param>
		/// <param name="fontpack">Packed font family, weight and style</param>
		/// <param name="fontsize">Size of character in written font</param>
		/// <returns>Width of the string in piexels</returns>
		internal static double Measure(string str, uint fontpack, double fontsize)
		{
			double result;
			// The key holds the font pack and the whole string, so both the font and the character
			// order are kept.
			string key = fontpack.ToString() + ":" + str;
			if (_strWidth.TryGetValue(key, out result))
				return result * fontsize;
			else
			{
				var tb = CreateTextBlock(str, fontpack, fontsize);
				result = tb.ActualWidth;
				// Kept apart from the per-character cache, so string and character entries do not
				// mix.
				_strWidth.Add(key, result / fontsize);
			}
			return result;
		}

		private static TextBlock CreateTextBlock(string str, uint fontpack, double fontsize)
		{
			uint family, weight, style;
			UnpackFont(fontpack, out family, out weight, out style);
			var tb = CreateTextBlock(
				str,
				DecodeFamily(family),
				DecodeWeight(weight),
				(style == 1u ? FontStyles.Italic : FontStyles.Normal),
				fontsize,
				LineStackingStrategy.BlockLineHeight,
				fontsize);
			return tb;
		}

		internal static double Measure(string str, FontFamily fontFamily, FontWeight fontWeight, FontStyle fontStyle, double fontSize)
		{
			var tb = CreateTextBlock(str, fontFamily, fontWeight, fontStyle, fontSize, LineStackingStrategy.BlockLineHeight, null);
			return tb.ActualWidth;
		}

		#endregion

		internal static bool IsArabicCharacter(char c)
		{
			// Builds a regex per call; this runs for every measured character.
			string reg = @"[\p{IsArabic}]";
			Match match = Regex.Match(c.ToString(), reg);
			return match.Success;
		}

		public static char ConvertArabicCharacter(char c, char prev, char next)
		{
			int offset = -1;

			if (IsArabicCharacter(c))
			{
				if ((offset = Array.IndexOf(_mappingArabicSet, c)) != -1)
				{
					bool isPrevArab = false;
					bool isNextArab = false;

					// '\0' marks a missing neighbour at a text boundary.
					if (prev != '\0' && (Array.IndexOf(_prevArabicSet, prev)) != -1)
					{
						isPrevArab = true;
					}
					if (next != '\0' && (Array.IndexOf(_nextArabicSet, next)) != -1)
					{
						isNextArab = true;
					}

					if (isPrevArab)
					{
						if (isNextArab)
						{
							c = _resultArabicSet[offset][2];
						}
						else
						{
							c = _resultArabicSet[offset][0];
						}
					}
					else if (isNextArab)
					{
						c = _resultArabicSet[offset][1];
					}
					else
					{
						c = _resultArabicSet[offset][3];
					}
				}
			}

			return c;
		}

		internal static TextBlock CreateTextBlock(string text, FontFamily fontFamily, FontWeight fontWeight, FontStyle fontStyle, double? fontSize, LineStackingStrategy lineStackingStrategy, double? lineHeight)
		{
			TextBlock res = new TextBlock();
			if (text != null)
				res.Text = text;
			// An empty family source leaves the TextBlock's default family in place.
			if (!string.IsNullOrEmpty(fontFamily.Source))
				res.FontFamily = fontFamily;
			res.FontWeight = fontWeight;
			res.FontStyle = fontStyle;
			if (fontSize.HasValue)
				res.FontSize = fontSize.Value;
			res.LineStackingStrategy = lineStackingStrategy;
			if (lineHeight.HasValue)
				res.LineHeight = lineHeight.Value;
			return res;
		}

		/// <summary>
		/// Order defines the family codes; index 0 is the first family and new ones are appended by
		/// EncodeFamily.
		/// </summary>
		private static List<FontFamilyInfo> _families = new List<FontFamilyInfo>()
		{
			new FontFamilyInfo(new FontFamily("Portable User Interface")){ XHeight = 0.53f},
			new FontFamilyInfo(new FontFamily("Arial")){ XHeight = 0.52f},
			new FontFamilyInfo(new FontFamily("Arial Black")){ XHeight = 0.519f},
			new FontFamilyInfo(new FontFamily("Comic Sans MS")){ XHeight = 0.532f},
			new FontFamilyInfo(new FontFamily("Courier New")){ XHeight = 0.424f},
			new FontFamilyInfo(new FontFamily("Lucida Grande")){ XHeight = 0.53f},
			new FontFamilyInfo(new FontFamily("Lucida Sans Unicode")){ XHeight = 0.53f},
			new FontFamilyInfo(new FontFamily("Times New Roman")){ XHeight = 0.448f},
			new FontFamilyInfo(new FontFamily("Trebuchet MS")){ XHeight = 0.522f},
			new FontFamilyInfo(new FontFamily("Verdana")){ XHeight = 0.545f}
		};
		/// <summary>
		/// Ten entries, ordered light to heavy, so indices fit the 4 weight bits and Bolder and
		/// Lighter can step by position.
		/// </summary>
		private static List<FontWeight> _fontWeights = new List<FontWeight>() 
		{ 
			FontWeights.Thin, 
			FontWeights.ExtraLight, 
			FontWeights.Light, 
			FontWeights.Normal, 
			FontWeights.Medium,
			FontWeights.SemiBold, 
			FontWeights.Bold, 
			FontWeights.ExtraBold, 
			FontWeights.Black, 
			FontWeights.ExtraBlack 
		};

		/// <summary>
		/// Static fields initialise in textual order, so this must stay after _families and
		/// _fontWeights.
		/// </summary>
		public static readonly uint DefaultFontPack = PackFont(EncodeFamily(DefaultFontFamily), EncodeWeight(FontWeights.Normal), EncodeStyle(FontStyles.Normal));
	}

	#region Helper struct for command shortcuts

	/// <summary>
	/// Defines a composite key for registering different types of objects in one dictionary:
	/// KeyDown and TextInput
	/// </summary>
	internal struct Shortcut
	{
		public System.Windows.Input.ModifierKeys Modifier;
		public System.Windows.Input.Key Key;

		public Shortcut(System.Windows.Input.ModifierKeys modifier, System.Windows.Input.Key key)
		{
			this.Modifier = modifier;
			this.Key = key;
		}

		public override int GetHashCode()
		{
			// Key is shifted left by 2 so it mixes with the low modifier flag bits.
			return (int)Modifier ^ ((int)Key << 2);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			try
			{
				// Unboxing a non-Shortcut object throws InvalidCastException, which is caught and
				// treated as not equal.
				Shortcut sc = (Shortcut)obj;
				return this == sc;
			}
			catch (InvalidCastException)
			{ }
			return false;
		}

		public static bool operator ==(Shortcut s1, Shortcut s2)
		{
			return s1.Modifier == s2.Modifier && s1.Key == s2.Key;
		}

		public static bool operator !=(Shortcut s1, Shortcut s2)
		{
			return !(s1 == s2);
		}
	}
	#endregion
}
