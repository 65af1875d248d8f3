namespace FennoRa.RichTextBox.LegacyHtmlFilter
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Windows.Browser;
    using System.Xml;

    /// <summary>
    /// Provides fast, non-cached, forward-only access to HTML node data.
    /// </summary>
    internal class HtmlReader : HtmlNode
    {
        /// <summary>
        /// _rxTag splits a tag into its name (group 1) and the rest of the tag (group 2).
        /// Singleline lets the attribute text run across line breaks.
        /// </summary>
        static Regex _rxWhiteSpace = new Regex(@"\s+");
        static Regex _rxTag = new Regex(@"(\S+)\s+(.*)$", RegexOptions.Singleline);
        static char[] _whiteSpace = new char[] { ' ', '\t', '\n', '\r' };
        static char[] _whiteSpaceEquals = new char[] { ' ', '\t', '\n', '\r', '=' };
        private const string COMMENT_TAG = "!--";

        string _html;
        int _position;
        bool _preformatted, _rawInput, _trimStart, _closeElement;
        Dictionary<string, string> _namespaces = new Dictionary<string, string>();
        bool _skipWhiteSpace;

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlReader"/> class, drawing HTML text from a stream.
        /// </summary>
        public HtmlReader(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                SetHtml(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlReader"/> class, drawing HTML text from
        /// a given string.
        /// </summary>
        public HtmlReader(string html)
        {
            SetHtml(html);
        }

        /// <summary>
        /// Reads the next node from the HTML text.
        /// </summary>
        public bool Read()
        {
            // Read updates modes that change how later text is read: whether whitespace is kept
            // inside pre, whether raw text is kept undecoded inside script and style, and which
            // namespace prefixes are known.
            if (ReadInternal())
            {
                switch (CompleteName.ToLower())
                {
                    case "pre":
                        _preformatted = this.NodeType == XmlNodeType.Element;
                        break;

                    case "script":
                    case "style":
                        _rawInput = this.NodeType == XmlNodeType.Element;
                        break;

                    case "?xml:namespace":
                        string ns = this.Attributes["prefix"];
                        string link = this.Attributes["ns"];
                        if (!string.IsNullOrEmpty(ns) && !string.IsNullOrEmpty(link))
                        {
                            _namespaces[ns] = link;
                        }
                        break;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether text nodes that contain only whitespace are skipped.
        /// </summary>
        public bool SkipWhiteSpace
        {
            get
            {
                return _skipWhiteSpace;
            }

            set
            {
                _skipWhiteSpace = value;
            }
        }

        private void SetHtml(string html)
        {
            // Line endings are normalized to \n first, so CRLF input and LF input are handled the
            // same way.
            _html = html.Replace("\r\n", "\n");
        }

        bool ReadInternal()
        {
            // is there an element we need to close?
            if (_closeElement)
            {
                // This is the synthetic end element for a self-closing tag, br or hr. It keeps the
                // name and attributes of the element just returned.
                _closeElement = false;
                NodeType = XmlNodeType.EndElement;
                return true;
            }

            // done parsing?
            ParseTag(string.Empty);
            this.Value = string.Empty;
            if (_position >= _html.Length)
            {
                // At the end of input the node is reset to None. Setting _position to int.MaxValue
                // makes every later call return false too.
                ParseTag(string.Empty);
                _position = int.MaxValue;
                return false;
            }

            // found tag
            int pos;
            if (_html[_position] == '<')
            {
                // The end of the tag is the first '>' that is not inside quotes, so a value such
                // as title="a>b" does not cut the tag short.
                // A comment ignores quotes when looking for its '>', since its text is not markup.
                pos = string.CompareOrdinal(_html, _position + 1, COMMENT_TAG, 0, COMMENT_TAG.Length) == 0
                    ? _html.IndexOf('>', _position + 1)
                    : IndexOfUnquoted(_html, '>', _position + 1);
                if (pos > -1)
                {
                    string tag = _html.Substring(_position + 1, pos - _position - 1);
                    if (tag.StartsWith(COMMENT_TAG))
                    {
                        // A comment runs to the next "-->", even if that contains '>'. For
                        // example, in "<!--x-->", Value is "x" and reading continues after "-->".
                        // Without a "-->", the comment ends at the first '>'.
                        int posEndOfComment = _html.IndexOf(COMMENT_TAG.Substring(1) + ">", _position + 1);
                        if (posEndOfComment > -1)
                        {
                            tag = COMMENT_TAG;
                            pos = posEndOfComment + 2;
                            this.Value = _html.Substring(_position + 4, posEndOfComment - _position - 4);
                        }
                    }
                    ParseTag(tag);
                    _position = pos + 1;
                    // Leading whitespace is trimmed from the text that follows a block element, br
                    // or hr.
                    _trimStart = this.IsDiv || this.Name == "br" || this.Name == "hr";
                    return true;
                }
            }

            // found text
            pos = _html.IndexOf('<', _position + 1);
            if (pos < 0)
            {
                pos = _html.Length;
            }
            SetText(_html.Substring(_position, pos - _position));
            _position = pos;
            _trimStart = false;

            // (skip empty text if SkipWhiteSpace=true)
            return (!this.SkipWhiteSpace ||
                this.Value.Trim().Length != 0 ||
                this.Read()); // continue reading
        }

        void SetText(string value)
        {
            // prepare NodeType
            this.NodeType = value.Trim().Length > 0 ? XmlNodeType.Text : XmlNodeType.Whitespace;

            // prepare value
            if (_trimStart)
            {
                value = value.TrimStart();
            }

            if (!_preformatted)
            {
                // Outside pre, each run of whitespace is collapsed to a single space. For example,
                // "a \n\t b" becomes "a b".
                value = _rxWhiteSpace.Replace(value, " ");
            }

            if (!_rawInput)
            {
                // Script and style text is not entity-decoded, so it reaches the style-sheet
                // parser exactly as written.
                value = HttpUtility.HtmlDecode(value);
            }

            this.Value = value;
        }

        //Helper function to return the index of the first occurrance of
        //  a character in a string - while ignoring any instances of that
        //  character inside a quoted string...
        static int IndexOfUnquoted(string str, char chrFind, int start)
        {
            bool inSingleQuotes = false, inDoubleQuotes = false;
            for (int n = start; n < str.Length; n++)
            {
                // Quote tracking is separate for single and double quotes, so an apostrophe inside
                // "…" does not change state.
                if (str[n] == chrFind)
                {
                    if (!inSingleQuotes && !inDoubleQuotes)
                    {
                        return n;
                    }
                }
                else if (str[n] == '\'' && !inDoubleQuotes)
                {
                    inSingleQuotes = !inSingleQuotes;
                }
                else if (str[n] == '"' && !inSingleQuotes)
                {
                    inDoubleQuotes = !inDoubleQuotes;
                }
            }
            return -1;
        }

        void ParseTag(string tag)
        {
            // clear tag
            this.Name = string.Empty;
            this.Namespace = string.Empty;
            this.Attributes.Clear();
            this.NodeType = XmlNodeType.None;
            _closeElement = false;

            // parse tag...
            if (tag.Length > 0)
            {
                // tag name
                Match m = _rxTag.Match(tag);
                // Without attributes, a trailing '/' is removed from the name. For example, "br/"
                // becomes "br".
                this.Name = m.Success ? m.Groups[1].Value.ToLower() : tag.ToLower().TrimEnd('/');
                if (this.Name == COMMENT_TAG)
                {
                    this.Name = string.Empty;
                    this.NodeType = XmlNodeType.Comment;
                }
                else if (this.Name.StartsWith("/"))
                {
                    this.NodeType = XmlNodeType.EndElement;
                    this.Name = this.Name.Substring(1);
                }
                else
                {
                    this.NodeType = XmlNodeType.Element;
                    // Self-closing tags and br/hr get an automatic EndElement on the next
                    // ReadInternal call.
                    _closeElement = tag.TrimEnd().EndsWith("/") || this.Name == "br" || this.Name == "hr";
                }

                // namespace
                int p = this.Name.IndexOf(':');
                if (p >= 0)
                {
                    string ns = this.Name.Substring(0, p);
                    string link;
                    // A prefix is removed only if an earlier ?xml:namespace tag declared it.
                    // Otherwise the name keeps its colon.
                    if (_namespaces.TryGetValue(ns, out link))
                    {
                        this.Namespace = link;
                        this.Name = this.Name.Substring(p + 1);
                    }
                }

                // attributes
                if (m.Success && m.Groups.Count > 2)
                {
                    string atts = m.Groups[2].Value.Trim();
                    ParseAttributes(atts);
                }
            }
        }

        void ParseAttributes(string atts)
        {
            // parse attributes
            for (int i = 0; i < atts.Length; )
            {
                // get index of first special character (or end of attribute name)
                while (i < atts.Length - 1 && char.IsWhiteSpace(atts, i))
                {
                    i++;
                }
                int k = atts.IndexOfAny(_whiteSpaceEquals, i);
                if (k < 0)
                {
                    k = atts.Length;
                }

                // get attribute name
                string name = atts.Substring(i, k - i).TrimEnd('/'); // removing '/' for things like INPUT={type=text/};
                name = name.ToLower();
                i = k;

                // skip whitespaces before '='
                while (i < atts.Length - 1 && char.IsWhiteSpace(atts, i))
                {
                    i++;
                }

                // check for value
                string value = null;
                if (i < atts.Length && atts[i] == '=')
                {
                    // skip '=' and spaces
                    i++;
                    while (i < atts.Length - 1 && char.IsWhiteSpace(atts, i))
                    {
                        i++;
                    }

                    // get attribute value
                    if (i < atts.Length)
                    {
                        // handle quoted strings
                        char quote = atts[i];
                        if (quote == '\'' || quote == '"')
                        {
                            // An unclosed quote takes the value to the end of the attribute text.
                            k = atts.IndexOf(quote, i + 1);
                            if (k < 0)
                            {
                                k = atts.Length;
                            }
                            value = atts.Substring(i + 1, k - i - 1);
                        }

                        // handle unquoted strings (check for '/' for things like <TR align=center/>
                        else
                        {
                            k = atts.IndexOfAny(_whiteSpace, i + 1);
                            if (k < 0)
                            {
                                k = atts.Length;
                            }
                            value = atts.Substring(i, k - i);
                        }

                        // removing '/' for things like IMG src=MyImg.gif/
                        value = value.TrimEnd('/');
                        // This step skips the closing quote or the whitespace that ends the value.
                        i = k + 1;
                    }
                }

                // add to custom dictionary
                this.Attributes[name] = value;
            }
        }
    }
}
