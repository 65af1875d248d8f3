using System;
namespace FennoRa.SpellChecker
{
    /// <summary>
    /// Represents a range of characters within a string, and includes the string itself.
    /// </summary>
    public class CharRange : ICharRange
    {
        /// <summary>
        /// Straight, reversed and curly apostrophes count as word characters, so contractions and
        /// possessives stay one word.
        /// </summary>
        internal const char QUOTE = '\'';
        internal const char QUOTE_REV = '`';
        internal const char QUOTE_CURLY = '’';
        /// <summary>
        /// When URLs are ignored, a word followed by one of these characters is tested as a URL or
        /// file path.
        /// </summary>
        internal const string URL_FILE_CHARS = ":\\/.?=@";

        int _start;
        string _text;
        bool _duplicate;
        /// <summary>
        /// Initializes a new instance of the <see cref="CharRange"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="start">The start.</param>
        /// <param name="duplicate">if set to <c>true</c> [duplicate].</param>
        public CharRange(string text, int start, bool duplicate)
        {
            _text = text;
            _start = start;
            _duplicate = duplicate;
        }
        /// <summary>
        /// Gets the text of the word.
        /// </summary>
        public string Text
        {
            get { return _text; }
        }
        /// <summary>
        /// Gets the starting character position of the word.
        /// </summary>
        public int Start
        {
            get { return _start; }
        }
        /// <summary>
        /// Gets the length of the word.
        /// </summary>
        public int Length
        {
            get
            {
                // Null or empty text gives length 0, so End equals Start.
                if (!string.IsNullOrEmpty(_text))
                {
                    return _text.Length;
                }
                return 0;
            }
        }
        /// <summary>
        /// Gets the ending character position of the word.
        /// </summary>
        public int End
        {
            // End is exclusive: "cat" at 4 gives End 7.
            get { return Start + Length; }
        }
        /// <summary>
        /// Gets a value indicating whether this instance is a duplicate word.
        /// </summary>
        /// <value>
        ///   <see langword="true"/> if this instance is a duplicate; otherwise, <see langword="false"/>.
        /// </value>
        public bool Duplicate
        {
            get { return _duplicate; }
        }
        /// <summary>
        /// Overridden <see cref="System.Object.Equals"/> to compare <see cref="CharRange"/> objects.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        /// <see langword="true"/> if equal; otherwise, <see langword="false"/>.
        /// </returns>
        public override bool Equals(object obj)
        {
            CharRange other = obj as CharRange;
            // Equality needs the same start, duplicate flag and text.
            return (other != null && other.Start == Start && other.Duplicate == Duplicate && other.Text == Text);
        }
        /// <summary>
        /// See <see cref="System.Object.GetHashCode"/>
        /// </summary>
        /// <returns>
        /// An hash code for the current <see cref="CharRange"/>.
        /// </returns>
        public override int GetHashCode()
        {
            return base.GetHashCode ();
        }
        // expand a bad word range to include following whitespace, or preceding whitespace if none follows
        /// <summary>
        /// Expands the whitespace.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="error">The error.</param>
        /// <returns></returns>
        public static CharRange ExpandOverWhitespace(string text, CharRange error)
        {
            // copy word info
            int start = error.Start, len = error.Text.Length;
            // pos is the index just after the word. For "the bad  word" with "bad" at 4, pos is 7
            // and the range grows to "bad  " (length 5).
            int pos = start + len;
            // At the end of the text nothing follows, so the range keeps its size. Preceding
            // whitespace is taken only when a non-whitespace character follows the word. The error
            // must lie inside text, or Substring throws.
            if (pos >= text.Length || char.IsWhiteSpace(text, pos))
            {
                // advance through following whitespace
                for (; pos < text.Length && char.IsWhiteSpace(text, pos); pos++, len++)
                { }
            }
            else
            {
                // no following whitespace, go back through preceding whitespace
                for (pos = start - 1; pos >= 0 && char.IsWhiteSpace(text, pos); pos--, start--, len++)
                { }
            }

            // done
            return new CharRange(text.Substring(start, len), start, false);
        }
        /// <summary>
        /// Determines whether the specified character is a word character.
        /// </summary>
        /// <param name="c">The character.</param>
        /// <returns>
        ///   <see langword="true"/> if the specified character is a word character; otherwise, <see langword="false"/>.
        /// </returns>
        public static bool IsWordCharacter(char c)
        {
            // A word must begin with a letter or digit. Quotes may appear inside it, and trailing
            // ones are trimmed when it is cut.
            return char.IsLetterOrDigit(c)
                || c == QUOTE
                || c == QUOTE_REV
                || c == QUOTE_CURLY;
        }
        // get the next word starting at the specified position
        /// <summary>
        /// Gets the next word.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="start">The start.</param>
        /// <param name="ignore">The ignore.</param>
        /// <param name="previousWord">The previous word.</param>
        /// <returns></returns>
        public static CharRange GetNextWord(string text, int start, IgnoreOptions ignore, string previousWord)
        {
            // find next start of word
            bool skipHtml = (ignore & IgnoreOptions.HtmlTags) != 0;
            // Each option is a flag tested on its own, so both may be set together.
            bool skipUrls = (ignore & IgnoreOptions.Urls) != 0;
            int textLength = text.Length;
            string originalWord;
 
            // skip until we see the first character that could be part of a word
            for (; start < textLength && char.IsLetterOrDigit(text, start) == false; start++)
            {
                // skip tags
                if (skipHtml)
                {
                    // process tags
                    if (text[start] == '<')
                    {
                        // A result of -1 (no closing '>', or a comment opener) leaves the '<' to
                        // be passed over as an ordinary non-word character.
                        int htmlTagStart = SkipHtmlTag(text, start);
                        if (htmlTagStart > -1)
                        {
                            // Scanning restarts after the tag with no previous word, so a word
                            // repeated across a tag is never marked duplicate.
                            return GetNextWord(text, htmlTagStart + 1, ignore, null);
                        }
                    }
                    // skip HTML entities (&entity;)
                    else if (text[start] == '&')
                    {
                        // An entity such as "&amp;" is skipped whole. If the span up to ';' holds
                        // whitespace, the '&' is treated as ordinary punctuation and the words
                        // inside are checked.
                        int iEnd = text.IndexOf(';', start);
                        if (iEnd > -1)
                        {
                            // but don't skip them if there's any white space between the start and the next white space
                            originalWord = text.Substring(start, iEnd - start + 1);
                            if (!ContainsWhiteSpace(originalWord))
                            {
                                return GetNextWord(text, iEnd + 1, ignore, null);
                            }
                        }
                    }
                }
                // Only a space keeps the previous word. Punctuation, tabs or line breaks clear it,
                // so "the the" is a duplicate but "the, the" is not.
                if (text[start] != ' ')
                    previousWord = null; // non-space character means the user has moved on
            }
            // Null means no letter or digit remains at or after start.
            if (start >= textLength)
                return null;
 
            //  found start, find end
            int end = start;
            // end is the inclusive index of the last word character.
            for (; end < textLength - 1 && IsWordCharacter(text[end + 1]); end++)
            { }
             // word might be part of a URL, or a file path, if extended chars are present.
            if (skipUrls && end < textLength - 1 && URL_FILE_CHARS.IndexOf(text[end + 1]) > -1)
            {
                // For "open readme.txt now", "readme" is followed by '.', and SkipUrlFile returns
                // the index of the final 't', giving "readme.txt". A sentence-ending "end."
                // returns -1, because no word character follows the period.
                int newEnd = SkipUrlFile(text, textLength, end + 1);
                if (newEnd > -1)
                {
                    // it's likely a URL or a file path, no spell check
                    originalWord = text.Substring(start, newEnd - start + 1);
                    // The whole URL or path comes back as one range, never marked duplicate.
                    return new CharRange(originalWord, start, false);
                }
            }
            // found word
            int endOfWord = end;
            // This trims trailing quotes, so "dogs'" yields "dogs". It stops at start, which is
            // always a letter or digit.
            for (; endOfWord > start && char.IsLetterOrDigit(text, endOfWord) == false; endOfWord--)
            { }
            originalWord = text.Substring(start, endOfWord - start + 1);
            // The comparison ignores case under the invariant culture, so "The the" is flagged.
            bool duplicate = previousWord != null && string.Compare(originalWord, previousWord, StringComparison.InvariantCultureIgnoreCase) == 0;

            return new CharRange(originalWord, start, duplicate);
        }
        // find the range that contains a given position
        /// <summary>
        /// Gets the word at.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="pos">The pos.</param>
        /// <param name="ignore">The ignore.</param>
        /// <returns></returns>
        public static CharRange GetWordAt(string text, int pos, IgnoreOptions ignore)
        {
            // pos is out of range
            if (pos < 0 || pos >= text.Length)
                return null;

            // go to the start of the line
            int start = pos;
            // Scanning from the start of the line lets GetNextWord see words in order. A break
            // character found here is skipped as a non-word character.
            for (; start > 0 && text[start] != '\r' && text[start] != '\n'; start--)
            { }

            // find words until we find one that contains the position
            CharRange range;
            // A position just after a word still matches it. In "cat dog", pos 3 returns "cat"
            // because End 3 is not less than 3. In "cat  dog", pos 4 returns null.
            do
            {
                // get next word
                range = GetNextWord(text, start, ignore, null);

                // past pos? we didn't find a word that contains pos
                if (range == null || range.Start > pos)
                    return null;

                // The next search begins at this word's exclusive end.
                start = range.End; // prepare to look for next word
            } while (start < pos); // until we go past the pos

            // found it!
            return range;
        }
        /// <summary>
        /// Determines whether the specified word contains white space.
        /// </summary>
        /// <param name="word">The word.</param>
        /// <returns>
        ///   <see langword="true"/> if the specifed word contains white space; otherwise, <see langword="false"/>.
        /// </returns>
        private static bool ContainsWhiteSpace(string word)
        {
            for (int i = 0; i < word.Length; i++)
            {
                if (char.IsWhiteSpace(word, i))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the index where an HTML tag at index start ends.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="start">The start.</param>
        /// <returns>-1 if tag has no end.</returns>
        private static int SkipHtmlTag(string text, int start)
        {
            // look for special tags: <script>, <!--
            if (string.Compare(text, start, "<script>", 0, 8, StringComparison.OrdinalIgnoreCase) == 0)
                return text.IndexOf("</script>", start, StringComparison.OrdinalIgnoreCase);
            // A comment opener always returns -1, so comment text is checked like ordinary text.
            if (string.Compare(text, start, "<!--", 0, 4, StringComparison.OrdinalIgnoreCase) == 0)
                return -1;

            // no special tag, just return end of tag
            return text.IndexOf(">", start, StringComparison.InvariantCultureIgnoreCase);
        }
        /// <summary>
        /// This returns the index of the last word character in the run of word and URL characters
        /// beginning at start, or -1 if none. Trailing separators are left out, so "readme.txt."
        /// ends at 't'.
        /// </summary>
        private static int SkipUrlFile(string text, int textLength, int start)
        {
            int end = -1;
            for (int i = start; i < textLength; i++)
            {
                char c = text[i];
                if (IsWordCharacter(c))
                {
                    // Remember the last word character and keep scanning through the separators.
                    end = i;
                    continue;
                }
                if (URL_FILE_CHARS.IndexOf(c) > -1)
                {
                    continue;
                }
                // Any other character, such as a space, ends the URL or path.
                break;
            }
            return end;
        }
    }
}
