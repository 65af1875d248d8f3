using System;
using System.Text;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    // Reads and converts RTF to XAML
    internal class RtfParser
    {
        /// <summary>
        /// Raw RTF text; never modified, only read through _index.
        /// </summary>
        private string _rtf;
        private int _index;
        /// <summary>
        /// Group nesting depth: incremented on '{' and decremented on '}'. Unbalanced input can
        /// drive it negative.
        /// </summary>
        private int _level;

        public string Rtf
        {
            get
            {
                return _rtf;
            }
        }

        public int Index
        {
            get
            {
                return _index;
            }
        }

        public RtfParser(string rtf)
        {
            _rtf = rtf;
        }

        // Decipher and give back an RTF token and advance the rtf document index
        public RtfToken GetToken()
        {
            // Skip any new line characters which aren't stored in rtf as newline but just for
            // human readability 
            while (_index < _rtf.Length)
            {
                // Carriage returns, line feeds, tabs and NULs between tokens carry no meaning and
                // are skipped here.
                var ch = _rtf[_index];
                if (ch != '\r' && ch != '\n' && ch != '\t' && ch != '\0')
                {
                    break;
                }
                _index++;
            }

            if (_index >= _rtf.Length)
            {
                return new RtfToken(RtfTokenType.Eof);
            }

            // Determine type of token
            switch (_rtf[_index])
            {
                case '{':
                    // Only braces and keywords move Level; text tokens leave it unchanged.
                    _index++;
                    _level++;
                    return new RtfToken(RtfTokenType.GroupStart);
                case '}':
                    _index++;
                    _level--;
                    return new RtfToken(RtfTokenType.GroupEnd);
                case '\\':
                    return GetKeyword();
                default:
                    return GetText();
            }
        }

        // Peek at next token in document with out changing index
        public RtfToken PeekToken()
        {
            // Saves both cursor and depth so a peeked brace does not shift Level for the caller.
            var index = _index;
            var level = _level;
            var token = GetToken();
            _index = index;
            _level = level;
            return token;
        }

        public int Level
        {
            get
            {
                return _level;
            }
        }

        // Determine the keyword an advace the rtf index
        private RtfToken GetKeyword()
        {
            // Skip escape '\'
            _index++;
            RtfToken token;
            // Assumes a character follows the backslash; a trailing backslash at the end of input
            // throws.
            var ch = _rtf[_index];
            if (char.IsLetter(ch) || ch == '*')
            {
                int start = _index;
                _index++;
                // A keyword is one letter or '*' followed by letters only, so "\b0" yields "b"
                // with parameter 0.
                while (_index < _rtf.Length && char.IsLetter(_rtf, _index))
                {
                    _index++;
                }
                token = new RtfToken(RtfTokenType.Keyword, _rtf.Substring(start, _index - start));
                if (_index < _rtf.Length) // Get parameter if any
                {
                    ch = _rtf[_index];
                    // A leading '-' allows negative parameters such as "\li-360". A lone '-' with
                    // no digits makes int.Parse throw.
                    if (char.IsDigit(ch) || ch == '-')
                    {
                        token.HasParameter = true;
                        start = _index;
                        _index++;
                        while (_index < _rtf.Length && char.IsDigit(_rtf, _index))
                            _index++;
                        token.Parameter = int.Parse(_rtf.Substring(start, _index - start));
                    }
                }
                // One space after a control word is a delimiter, not text. Only a single
                // whitespace character is dropped.
                if (_index < _rtf.Length && char.IsWhiteSpace(_rtf, _index))  // Skip terminating space
                    _index++;

                // Cheat to make sense of uXXX keywords.  Need to skip the next character as well
                if (token.Value == "u" && _index < _rtf.Length)
                {
                    if (_rtf[_index] == '\\')
                    {
                        GetToken();
                    }
                    else
                    {
                        _index++;
                    }
                }
            }
            else // Symbol
            {
                switch (ch)
                {
                    // Escaped backslash and braces become literal text, not group markers.
                    case '\\':
                    case '{':
                    case '}':
                        _index++;
                        token = new RtfToken(RtfTokenType.Text, ch.ToString());    //	escaped character
                        break;
                    default:
                        // Any other symbol, such as "\~" or "\-", becomes a one-character Control
                        // token with no parameter.
                        token = new RtfToken(RtfTokenType.Control, ch.ToString()); //	control character
                        // \'hh is a character given by two hex digits. For example, "\'e9" gives
                        // Parameter 233 and advances past the quote and both digits. Fewer than
                        // two characters left makes Substring throw.
                        if (token.Value == "'")
                        {
                            var hex = _rtf.Substring(_index + 1, 2);
                            token.HasParameter = true;
                            token.Parameter = Convert.ToInt32(hex, 16);
                            _index += 3;
                        }
                        else
                        {
                            _index++;
                        }

                        break;
                }

            }
            return token;
        }

        // Get text from the document until a control token
        private RtfToken GetText()
        {
            // Text runs until the next backslash or brace. Line breaks and tabs inside it are
            // dropped, not turned into spaces.
            StringBuilder sb = new StringBuilder();

            while (_index < _rtf.Length)
            {
                var c = _rtf[_index];
                if (c == '\\' || c == '}' || c == '{')
                {
                    break;
                }

                if (c != '\r' && c != '\n' && c != '\t')
                {
                    sb.Append(c);
                }

                _index++;
            }

            return new RtfToken(RtfTokenType.Text, sb.ToString());
        }
    }
}
