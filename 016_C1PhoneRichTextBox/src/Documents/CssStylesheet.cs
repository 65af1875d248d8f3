#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A ruleset applies to an element when any one of its comma-separated selectors matches; an
    /// empty selector list never matches.
    /// </summary>
    internal class CssRuleset
    {
        public List<CssSelector> Selectors { get; private set; }
        public Dictionary<CssProperty, object> Declarations { get; private set; }

        public CssRuleset(List<CssSelector> selectors, Dictionary<CssProperty, object> declarations)
        {
            Selectors = selectors;
            Declarations = declarations;
        }

        public bool Match(C1HtmlElement element)
        {
            foreach (CssSelector s in Selectors)
            {
                if (s.Match(element))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// A compound selector stored right to left: this node holds the rightmost simple selector, and
    /// CombinationLeft chains back to the selectors before it, joined by Combinator.
    /// </summary>
    internal class CssSelector
    {
        internal string Type { get; private set; }
        internal IEnumerable<CssSpecifier> Specifiers { get { return _specifiers; } }
        internal CssSelectorCombinator Combinator { get; private set; }
        internal CssSelector CombinationLeft { get; private set; }

        private List<CssSpecifier> _specifiers = new List<CssSpecifier>();

        private CssSelector()
        {
            Type = "";
        }

        /// <summary>
        /// Deep copy of the left chain, so Combine on the copy cannot relink the source selector;
        /// the specifier objects themselves are shared.
        /// </summary>
        internal CssSelector(CssSelector selector)
        {
            Type = selector.Type;
            _specifiers.AddRange(selector.Specifiers);
            if (selector.CombinationLeft != null)
            {
                Combinator = selector.Combinator;
                CombinationLeft = new CssSelector(selector.CombinationLeft);
            }
        }

        internal CssSelector(string type, IEnumerable<CssSpecifier> specifiers)
        {
            Type = type;
            _specifiers.AddRange(specifiers);
        }

        /// <summary>
        /// Mutates and returns the right-hand selector, so the newest simple selector becomes the
        /// head and the current one becomes its left side. For "div &gt; p" the result is p with
        /// Child pointing to div.
        /// </summary>
        internal CssSelector Combine(CssSelectorCombinator combinator, CssSelector combinationRight)
        {
            combinationRight.Combinator = combinator;
            combinationRight.CombinationLeft = this;
            return combinationRight;
        }

        #region Parsing

        /// <summary>
        /// Reads simple selectors joined by whitespace or &gt; + ~ until a token that cannot
        /// continue the selector. Returns null when nothing was read, or the selector built so far
        /// when a later part is empty or invalid; i is left at the stopping token.
        /// </summary>
        internal static CssSelector Parse(TokenList tokens, ref int i)
        {
            CssSelector selector = null;
            var combinator = CssSelectorCombinator.Descendant;
            while (true)
            {
                var simple = ParseSimpleSelector(tokens, ref i);
                if (simple == null || string.IsNullOrEmpty(simple.Type) && simple._specifiers.Count == 0)
                {
                    return selector;
                }
                // The combinator used here was read after the previous simple selector; the first
                // pass uses the Descendant default but does not combine.
                selector = selector == null ? simple : selector.Combine(combinator, simple);

                if (tokens[i].Token != CssToken.S &&
                    tokens[i].Value != ">" &&
                    tokens[i].Value != "+" &&
                    tokens[i].Value != "~")
                {
                    return selector;
                }
                // Whitespace alone means Descendant; whitespace around an explicit > + ~ is
                // absorbed, so "a > b" and "a>b" parse the same.
                i = SkipSpaces(tokens, i);
                combinator = ParseCombinator(tokens[i]);
                if (combinator != CssSelectorCombinator.Descendant)
                {
                    i = SkipSpaces(tokens, i + 1);
                }
            }
        }

        private static CssSelectorCombinator ParseCombinator(CssTokenValue token)
        {
            switch (token.Value)
            {
                case ">": return CssSelectorCombinator.Child;
                case "+": return CssSelectorCombinator.Sibling;
                case "~": return CssSelectorCombinator.GeneralSibling;
                default: return CssSelectorCombinator.Descendant;
            }
        }

        /// <summary>
        /// Parses an optional type or "*" followed by any number of #id, .class and [attr op value]
        /// parts. Returns null on a malformed class or attribute part; otherwise stops at the first
        /// token it does not recognise without consuming it.
        /// </summary>
        private static CssSelector ParseSimpleSelector(TokenList tokens, ref int i)
        {
            var selector = new CssSelector();
            if (tokens[i].Token == CssToken.Ident ||
                tokens[i].Token == CssToken.Char && tokens[i].Value == "*")
            {
                selector.Type = tokens[i].Value;
                i++;
            }
            while (true)
            {
                switch (tokens[i].Token)
                {
                    case CssToken.Hash:
                        // The Hash token includes the leading '#', which is stripped to get the id
                        // value.
                        selector._specifiers.Add(new CssSpecifier("id", CssSpecifierOperator.Equals,
                            tokens[i].Value.Substring(1)));
                        i++;
                        break;
                    case CssToken.Char:
                        switch (tokens[i].Value)
                        {
                            case ".":
                                i++;
                                if (tokens[i].Token != CssToken.Ident)
                                {
                                    return null;
                                }
                                // A class selector is an Includes test on the space-separated
                                // "class" attribute.
                                selector._specifiers.Add(new CssSpecifier("class", CssSpecifierOperator.Includes,
                                    tokens[i].Value));
                                i++;
                                break;
                            case "[":
                                i = SkipSpaces(tokens, i + 1);
                                if (tokens[i].Token != CssToken.Ident)
                                {
                                    return null;
                                }
                                var attribute = tokens[i].Value;
                                i = SkipSpaces(tokens, i + 1);
                                var op = ParseOperator(tokens[i]);
                                var value = "";
                                // For [attr] with no operator, the value stays empty and the
                                // closing bracket is checked at the current token.
                                if (op != CssSpecifierOperator.Exists)
                                {
                                    i = SkipSpaces(tokens, i + 1);
                                    if (tokens[i].Token != CssToken.Ident && tokens[i].Token != CssToken.String && tokens[i].Token != CssToken.Number)
                                    {
                                        return null;
                                    }
                                    value = tokens[i].Value;
                                    i = SkipSpaces(tokens, i + 1);
                                }
                                if (tokens[i].Value != "]")
                                {
                                    return null;
                                }
                                i++;
                                selector._specifiers.Add(new CssSpecifier(attribute, op, value));
                                break;
                            default:
                                return selector;
                        }
                        break;
                    default:
                        return selector;
                }
            }
        }

        /// <summary>
        /// Any token that is not a known operator, including "]", yields Exists, which is how
        /// [attr] is recognised.
        /// </summary>
        private static CssSpecifierOperator ParseOperator(CssTokenValue token)
        {
            switch (token.Token)
            {
                case CssToken.PrefixMatch: return CssSpecifierOperator.PrefixMatch;
                case CssToken.SuffixMatch: return CssSpecifierOperator.SuffixMatch;
                case CssToken.SubstringMatch: return CssSpecifierOperator.SubstringMatch;
                case CssToken.Includes: return CssSpecifierOperator.Includes;
                case CssToken.DashMatch: return CssSpecifierOperator.DashMatch;
                case CssToken.Char: if (token.Value == "=") return CssSpecifierOperator.Equals; break;
            }
            return CssSpecifierOperator.Exists;
        }

        private static int SkipSpaces(TokenList tokens, int i)
        {
            while (tokens[i].Token == CssToken.S) i++;
            return i;
        }

        #endregion

        #region Matching

        /// <summary>
        /// Checks this simple selector against the element, then walks the combinator chain through
        /// parents or earlier siblings. Type and attribute values are compared case-insensitively,
        /// except that Dash, Prefix, Suffix and Substring use ordinal comparison against the
        /// lowercased selector value.
        /// </summary>
        public bool Match(C1HtmlElement element)
        {
            if (element == null)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(Type) && Type != "*" && 
                !string.Equals(element.Name, Type, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            string actual;
            foreach (var specifier in _specifiers)
            {
                // Every specifier requires the attribute to be present; Exists needs nothing more.
                if (!element.Attributes.TryGetValue(specifier.Attribute, out actual))
                {
                    return false;
                }
                switch (specifier.Operator)
                {
                    case CssSpecifierOperator.Equals:
                        if (!string.Equals(actual, specifier.Value, StringComparison.OrdinalIgnoreCase))
                            return false;
                        break;
                    case CssSpecifierOperator.Includes:
                        if (!Includes(actual, specifier.Value))
                            return false;
                        break;
                    case CssSpecifierOperator.DashMatch:
                        // Matches the value exactly or followed by '-': "en" matches "en" and
                        // "en-us" but not "english".
                        if (!actual.StartsWith(specifier.Value, StringComparison.Ordinal) ||
                            actual.Length > specifier.Value.Length && actual[specifier.Value.Length] != '-')
                        {
                            return false;
                        }
                        break;
                    case CssSpecifierOperator.PrefixMatch:
                        if (!actual.StartsWith(specifier.Value, StringComparison.Ordinal))
                            return false;
                        break;
                    case CssSpecifierOperator.SuffixMatch:
                        if (!actual.EndsWith(specifier.Value, StringComparison.Ordinal))
                            return false;
                        break;
                    case CssSpecifierOperator.SubstringMatch:
                        if (!actual.Contains(specifier.Value))
                            return false;
                        break;
                }
            }

            if (CombinationLeft == null)
            {
                return true;
            }

            switch (Combinator)
            {
                case CssSelectorCombinator.Child:
                    // Match returns false on a null parent, so a root element never satisfies a
                    // child combinator.
                    return CombinationLeft.Match(element.Parent);

                case CssSelectorCombinator.Sibling:
                    if (element.Parent == null)
                    {
                        return false;
                    }
                    // Only element siblings count; text nodes between two elements are skipped
                    // when finding the previous one.
                    C1HtmlElement previous = null;
                    foreach (var n in element.Parent.Children.OfType<C1HtmlElement>())
                    {
                        if (n == element)
                        {
                            return previous != null && CombinationLeft.Match(previous);
                        }
                        previous = n;
                    }
                    return false;

                case CssSelectorCombinator.Descendant:
                    for (var ancestor = element.Parent; ancestor != null; ancestor = ancestor.Parent)
                    {
                        if (CombinationLeft.Match(ancestor))
                        {
                            return true;
                        }
                    }
                    return false;

                case CssSelectorCombinator.GeneralSibling:
                    if (element.Parent == null)
                    {
                        return false;
                    }
                    // Tests every element sibling that comes before this one, stopping at the
                    // element itself.
                    foreach (var n in element.Parent.Children.OfType<C1HtmlElement>())
                    {
                        if (n == element)
                        {
                            break;
                        }
                        if (CombinationLeft.Match(n))
                        {
                            return true;
                        }
                    }
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Case-insensitive test for whether value is one of the space-separated words in list.
        /// value must already be lowercase. plen counts matched characters of the current word and
        /// is -1 once that word cannot match. Example: list "Foo bar", value "bar" gives true.
        /// </summary>
        private static bool Includes(string list, string value)
        {
            int plen = 0;
            for (int j = 0; j < list.Length; j++)
            {
                char ch = list[j];
                if (ch == ' ')
                {
                    if (plen == value.Length)
                    {
                        return true;
                    }
                    plen = 0;
                    continue;
                }

                if (plen < 0)
                {
                    continue;
                }

                if (plen >= value.Length || char.ToLowerInvariant(ch) != value[plen])
                {
                    plen = -1;
                    continue;
                }

                plen++;
            }

            // Checks the last word, which has no trailing space; an empty value matches an empty
            // list or a run of consecutive spaces.
            return plen == value.Length;
        }

        #endregion
    }

    internal class CssSpecifier
    {
        public string Attribute { get; private set; }
        public string Value { get; private set; }
        public CssSpecifierOperator Operator { get; private set; }

        public CssSpecifier(string attribute, CssSpecifierOperator op, string value)
        {
            Attribute = attribute;
            Operator = op;
            // Values are stored lowercased; matching code relies on this, for example Includes
            // compares against lowercased list characters.
            Value = value.ToLowerInvariant();
        }
    }

    internal class CssStylesheet
    {
        public List<CssRuleset> Rulesets { get; private set; }

        public CssStylesheet()
        {
            Rulesets = new List<CssRuleset>();
        }

        /// <summary>
        /// Shallow copy: the list is new but the rulesets are shared with the source.
        /// </summary>
        public CssStylesheet(CssStylesheet stylesheet)
        {
            Rulesets = new List<CssRuleset>(stylesheet.Rulesets);
        }

        #region Parsing

        /// <summary>
        /// Builds a stylesheet from CSS text, skipping at-rules, comment markers and stray
        /// semicolons. A null or empty input gives an empty stylesheet.
        /// </summary>
        public static CssStylesheet Parse(string value)
        {
            var stylesheet = new CssStylesheet();
            if (string.IsNullOrEmpty(value))
            {
                return stylesheet;
            }

            // Token scans below stop at the Eof token, so the list is expected to end with one.
            var tokens = CssTokenizer.Tokenize(value, true);
            var i = 0;
            while (i < tokens.Count && tokens[i].Token != CssToken.Eof)
            {
                var j = i;
                switch (tokens[i].Token)
                {
                    case CssToken.Cdo:
                    case CssToken.Cdc:
                    case CssToken.S:
                        i++;
                        continue;
                    case CssToken.AtKeyword:
                        i = SkipAtRule(tokens, i);
                        continue;
                    case CssToken.Char:
                        if (tokens[i].Value == ";")
                        {
                            i++;
                            continue;
                        }
                        break;
                }

                i = ParseRuleset(stylesheet, tokens, i);

                // No progress means the text cannot be parsed any further; stopping here prevents
                // an endless loop.
                if (j == i)
                {
                    break;
                }
            }

            return stylesheet;
        }

        public static Dictionary<CssProperty, object> ParseDeclarations(string value)
        {
            var i = 0;
            return ParseDeclarations(CssTokenizer.Tokenize(value, false), ref i);
        }

        /// <summary>
        /// Rulesets with no usable selector are skipped past their block; rulesets with no
        /// declarations are not added.
        /// </summary>
        private static int ParseRuleset(CssStylesheet stylesheet, TokenList tokens, int i)
        {
            var selectors = ParseSelectors(tokens, ref i);
            if (selectors.Count == 0 || tokens[i].Value != "{")
            {
                return SkipBlock(tokens, SkipAny(tokens, i));
            }
            i++;

            var declarations = ParseDeclarations(tokens, ref i);
            if (declarations.Count > 0)
            {
                stylesheet.Rulesets.Add(new CssRuleset(selectors, declarations));
            }
            return i;
        }

        /// <summary>
        /// Collects comma-separated selectors up to "{". An invalid selector ends the list early,
        /// and the caller then treats the list as empty.
        /// </summary>
        private static List<CssSelector> ParseSelectors(TokenList tokens, ref int i)
        {
            var selectors = new List<CssSelector>();
            while (i < tokens.Count)
            {
                var selector = CssSelector.Parse(tokens, ref i);
                if (selector == null || tokens[i].Value != "," && tokens[i].Value != "{")
                {
                    break;
                }
                selectors.Add(selector);
                if (tokens[i].Value == "{")
                {
                    break;
                }
                i = SkipSpaces(tokens, i + 1);
            }
            return selectors;
        }

        /// <summary>
        /// Reads "name: value" pairs until "}" or Eof. Later declarations overwrite earlier ones,
        /// and nested blocks are skipped. A trailing "}" and the whitespace after it are consumed.
        /// </summary>
        private static Dictionary<CssProperty, object> ParseDeclarations(TokenList tokens, ref int i)
        {
            var declarations = new Dictionary<CssProperty, object>();
            while (tokens[i].Token != CssToken.Eof && tokens[i].Value != "}")
            {
                var j = i;
                switch (tokens[i].Token)
                {
                    case CssToken.Ident:
                        var property = tokens[i].Value;
                        i = SkipSpaces(tokens, i + 1);
                        if (tokens[i].Value != ":")
                        {
                            break;
                        }
                        i = SkipSpaces(tokens, i + 1);
                        // A single declaration can set several properties.
                        var pvalue = CssProperty.Parse(property, tokens, ref i);
                        i = SkipSpaces(tokens, i);
                        foreach (var pair in pvalue)
                        {
                            declarations[pair.Key] = pair.Value;
                        }
                        if (tokens[i].Value == ";" || tokens[i].Value == "}" || 
                            tokens[i].Token == CssToken.Eof)
                        {
                            continue;
                        }
                        break;
                    case CssToken.Char:
                        if (tokens[i].Value == "{")
                        {
                            i = SkipBlock(tokens, i);
                            continue;
                        }
                        else if (tokens[i].Value == ";")
                        {
                            i = SkipSpaces(tokens, i + 1);
                            continue;
                        }
                        break;
                    case CssToken.S:
                        i = SkipSpaces(tokens, i);
                        continue;
                }

                i = SkipAny(tokens, i);

                // No progress means this token cannot be skipped; stopping here prevents an
                // endless loop.
                if (j == i)
                {
                    break;
                }
            }
            if (tokens[i].Value == "}")
            {
                i = SkipSpaces(tokens, i + 1);
            }
            return declarations;
        }

        /// <summary>
        /// Skips the at-rule's prelude, then either its ";" or its whole {...} block.
        /// </summary>
        private static int SkipAtRule(TokenList tokens, int i)
        {
            if (tokens[i].Token != CssToken.AtKeyword)
            {
                return i;
            }
            i = SkipAny(tokens, i + 1);
            if (tokens[i].Value == ";")
            {
                i++;
            }
            else
            {
                i = SkipBlock(tokens, i);
            }
            return SkipSpaces(tokens, i);
        }

        /// <summary>
        /// Skips a balanced {...} block, counting nested braces; an unclosed block runs to Eof.
        /// </summary>
        private static int SkipBlock(TokenList tokens, int i)
        {
            if (tokens[i].Value != "{")
            {
                return i;
            }
            i++;
            for (int depth = 1; tokens[i].Token != CssToken.Eof && depth > 0; i++)
            {
                if (tokens[i].Value == "{")
                    depth++;
                if (tokens[i].Value == "}")
                    depth--;
            }
            return SkipSpaces(tokens, i);
        }

        private static int SkipAny(TokenList tokens, int i)
        {
            while (IsAny(tokens[i]))
            {
                i = i + 1;
            }
            return i;
        }

        private static int SkipSpaces(TokenList tokens, int i)
        {
            while (tokens[i].Token == CssToken.S)
            {
                i++;
            }
            return i;
        }

        /// <summary>
        /// Tokens allowed inside a selector or rule prelude; SkipAny steps over them while looking
        /// for "{", ";" or "}".
        /// </summary>
        private static bool IsAny(CssTokenValue value)
        {
            switch (value.Token)
            {
                case CssToken.Ident:
                case CssToken.AtKeyword:
                case CssToken.String:
                case CssToken.Hash:
                case CssToken.Number:
                case CssToken.Uri:
                case CssToken.UnicodeRange:
                case CssToken.S:
                case CssToken.Function:
                case CssToken.Includes:
                case CssToken.DashMatch:
                    return true;
                case CssToken.Char:
                    switch (value.Value[0])
                    {
                        case '!':
                        case '%':
                        case '(':
                        case ')':
                        case '*':
                        case '+':
                        case ',':
                        case '.':
                        case '/':
                        case ':':
                        case '=':
                        case '>':
                        case '[':
                        case ']':
                        case '~':
                            return true;
                    }
                    break;
            }
            return false;
        }
        #endregion
    }
}
