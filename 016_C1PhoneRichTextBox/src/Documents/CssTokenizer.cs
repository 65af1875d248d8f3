using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    internal static class CssTokenizer
    {
        const string ident = @"(-?(((\\[0-9a-fA-F]{1,6}(\r\n|[ \n\r\t\f])?)|\\[\x20-\x7E\x80-\uD7FF\uE000-\uFFFD])|[_a-zA-Z]|[^\0-\177])(((\\[0-9a-fA-F]{1,6}(\r\n|[ \n\r\t\f])?)|\\[\x20-\x7E\x80-\uD7FF\uE000-\uFFFD])|[_a-zA-Z0-9-]|[^\0-\177])*)";
		const string name = @"((((\\[0-9a-fA-F]{1,6}(\r\n|[ \n\r\t\f])?)|\\[\x20-\x7E\x80-\uD7FF\uE000-\uFFFD])|[_a-zA-Z0-9-]|[^\0-\177])+)";
		const string nmstart = @"(((\\[0-9a-fA-F]{1,6}(\r\n|[ \n\r\t\f])?)|\\[\x20-\x7E\x80-\uD7FF\uE000-\uFFFD])|[_a-zA-Z]|[^\0-\177])";
		const string nonascii = @"[^\0-\177]";
		const string unicode = @"(\\[0-9a-fA-F]{1,6}(\r\n|[ \n\r\t\f])?)";
		const string escape = @"((\\[0-9a-fA-F]{1,6}(\r\n|[ \n\r\t\f])?)|\\[\x20-\x7E\x80-\uD7FF\uE000-\uFFFD])";
		const string nmchar = @"(((\\[0-9a-fA-F]{1,6}(\r\n|[ \n\r\t\f])?)|\\[\x20-\x7E\x80-\uD7FF\uE000-\uFFFD])|[_a-zA-Z0-9-]|[^\0-\177])";
        const string num = @"((\+|-)?([0-9]*\.[0-9]+|[0-9]+))";
		const string string_ = @"(""(([^\n\r\f\\""']|\\(\n|\r\n|\r|\f)|((\\[0-9a-fA-F]{1,6}(\r\n|[ \n\r\t\f])?)|\\[\x20-\x7E\x80-\uD7FF\uE000-\uFFFD]))*|')*""|'(([^\n\r\f\\""']|\\(\n|\r\n|\r|\f)|((\\[0-9a-fA-F]{1,6}(\r\n|[ \n\r\t\f])?)|\\[\x20-\x7E\x80-\uD7FF\uE000-\uFFFD]))*|"")*')";
		const string stringchar = @"([^\n\r\f\\""']|\\(\n|\r\n|\r|\f)|((\\[0-9a-fA-F]{1,6}(\r\n|[ \n\r\t\f])?)|\\[\x20-\x7E\x80-\uD7FF\uE000-\uFFFD]))*";
		const string urlchar = @"(((\\[0-9a-fA-F]{1,6}(\r\n|[ \n\r\t\f])?)|\\[\x20-\x7E\x80-\uD7FF\uE000-\uFFFD])|[\x09\x21\x23-\x26\x27-\x7E]|[^\0-\177])";
		const string wc = @"[ \t\r\n\f]";

        /// <summary>
        /// Order matters: the first pattern that matches wins, so url( must come before Function
        /// and Function before Ident, or "url(" and "rgb(" would split into a name and a bracket.
        /// </summary>
        static List<KeyValuePair<CssToken, Regex>> _tokenRecognizers = new List<KeyValuePair<CssToken, Regex>>()
        {
			new KeyValuePair<CssToken,Regex>(CssToken.UnicodeRange, new Regex(@"\GU\+[0-9A-F]{1,6}(-[0-9A-F]{1,6})?")),
			new KeyValuePair<CssToken,Regex>(CssToken.Uri, new Regex("\\Gurl\\(" + wc + @"*(" + string_ + "|" + urlchar + "*)" + wc + @"*\)")),
			new KeyValuePair<CssToken,Regex>(CssToken.Function, new Regex(@"\G" + ident + @"\(")),
			new KeyValuePair<CssToken,Regex>(CssToken.Ident, new Regex(@"\G" + ident)), 
			new KeyValuePair<CssToken,Regex>(CssToken.AtKeyword, new Regex(@"\G@" + ident)),
            new KeyValuePair<CssToken,Regex>(CssToken.String, new Regex(@"\G" + string_)), 
			new KeyValuePair<CssToken,Regex>(CssToken.Hash, new Regex(@"\G#"+name)),
			new KeyValuePair<CssToken,Regex>(CssToken.Number, new Regex(@"\G" + num)),
			new KeyValuePair<CssToken,Regex>(CssToken.Cdo, new Regex(@"\G<!--")),
			new KeyValuePair<CssToken,Regex>(CssToken.Cdc, new Regex(@"\G-->")),
			new KeyValuePair<CssToken,Regex>(CssToken.S, new Regex(@"\G[ \t\r\n\f]+")),
			new KeyValuePair<CssToken,Regex>(CssToken.Comment, new Regex(@"\G/\*.*?\*/",RegexOptions.Singleline)), 
			new KeyValuePair<CssToken,Regex>(CssToken.Includes, new Regex(@"\G~=")), 
			new KeyValuePair<CssToken,Regex>(CssToken.DashMatch, new Regex(@"\G\|=")),
			new KeyValuePair<CssToken,Regex>(CssToken.PrefixMatch, new Regex(@"\G\^=")),
			new KeyValuePair<CssToken,Regex>(CssToken.SuffixMatch, new Regex(@"\G\$=")),
			new KeyValuePair<CssToken,Regex>(CssToken.SubstringMatch, new Regex(@"\G\*=")), 
			new KeyValuePair<CssToken,Regex>(CssToken.Char, new Regex(@"\G[^'""]")), 
        };

		/// <summary>
		/// Backslash before a line break is a line continuation; it is dropped from the decoded
		/// text.
		/// </summary>
		private static Regex newlineEscape = new Regex(@"\G\\(\n|\r\n|\r)");
		/// <summary>
		/// Six hex digits end the escape with no separator; shorter runs may swallow one following
		/// whitespace character (CRLF counts as one).
		/// </summary>
		private static Regex hexaEscape = new Regex(@"\G\\((?<num>[0-9a-fA-F]{6})|(?<num>[0-9a-fA-F]{1,5})(\r\n|\n|\r|\t|\f| )?)");

		/// <summary>
		/// Always ends the list with an Eof token, even for null input; stops early if nothing
		/// matches at the current position.
		/// </summary>
		internal static TokenList Tokenize(string value, bool ignoreComments=false)
        {
			if (value == null)
				return new TokenList() { new CssTokenValue(CssToken.Eof, "") };
			
			TokenList list = new TokenList();
            int index = 0;
			while (index<value.Length)
            {
				CssTokenValue match = Match(value, index);
				// A zero-length match would never advance the index, so it ends tokenizing.
				if (match == null || match.Value.Length == 0)
					break;
				index += match.Value.Length;
				// String tokens are stored with quotes removed and escapes decoded.
				if(match.Token == CssToken.String)
					match.Value = DecodeString(match.Value);
				if (!(match.Token == CssToken.Comment && ignoreComments))
                list.Add(match);
            }
            list.Add(new CssTokenValue(CssToken.Eof, ""));

            return list;
        }
        
        private static CssTokenValue Match(string value, int index)
        {
            foreach (KeyValuePair<CssToken, Regex> kv in _tokenRecognizers)
            {
				// String is only tried when a quote pair appears somewhere ahead, so unterminated
				// quotes fall through to other recognizers.
				if (kv.Key == CssToken.String)
					if (!((new Regex(@""".*""|'.*'")).Match(value, index).Success))
						continue;

				var match = kv.Value.Match(value, index);
                if (match.Success)
                {
					return new CssTokenValue(kv.Key, match.Value);
                }
            }
            return null;
        }

		/// <summary>
		/// Drops the first and last characters, taken to be the quotes, then resolves escapes.
		/// Input shorter than two characters yields an empty string.
		/// </summary>
		internal static string DecodeString(string str)
		{
			if (str == null || str.Length < 2)
				return "";

			str = str.Substring(1, str.Length - 2);

			StringBuilder result = new StringBuilder();

			Match match;
			int i = 0;
			while (i < str.Length)
			{
				match = newlineEscape.Match(str, i);
				if (match.Success)
				{
					i += match.Length;
					continue;
				}
				match = hexaEscape.Match(str,i);
				if (match.Success)
				{
					// For example "\41 " parses hex 41 to 65 and appends 'A', consuming the
					// trailing space.
					uint num = uint.Parse(match.Groups["num"].Value,NumberStyles.HexNumber, CultureInfo.InvariantCulture);
					// Code points of 0xFFFF and above are skipped instead of being cast, which
					// would truncate them.
					if (num < 0xffff)
						result.Append((char)num);
					i += match.Length;
					continue;
				}
				// Any other escaped character stands for itself; a trailing lone backslash is
				// dropped.
				if (str[i] == '\\')
				{
					if (++i >= str.Length)
						break;
				}
				result.Append(str[i]);
				i++;
			}
			return result.ToString();
		}
    }
}
