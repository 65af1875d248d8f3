using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Media;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
    /// <summary>
    /// Text with font runs, as a cell keeps it: the cell value is the text in RTF, and the book's
    /// shared strings hold the runs. Runs maps the offset where a run starts to the index of its
    /// font in the book's font list; setting Rtf adds the fonts it uses to that list.
    /// </summary>
    internal class XLRichText
    {
        #region ** fields
        C1XLBook _book;
        string _text = string.Empty;
        SortedDictionary<int, int> _runs = new SortedDictionary<int, int>();
        #endregion

        public XLRichText(C1XLBook book)
        {
            _book = book;
        }

        #region ** object model
        public string Text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }
        public SortedDictionary<int, int> Runs
        {
            get { return _runs; }
        }
        /// <summary>
        /// The text and its runs in RTF: a font table, a colour table, then each run's character
        /// formatting (\f, \fs, \b, \i, \strike, \ul or \uldb, \super or \sub, \cf) before its text.
        /// </summary>
        public string Rtf
        {
            get { return ToRtf(); }
            set { FromRtf(value); }
        }
        #endregion

        #region ** writing
        string ToRtf()
        {
            var fonts = new List<string>();
            var colors = new List<Color>();
            var body = new StringBuilder();
            int pos = 0;
            foreach (var run in _runs)
            {
                int start = Math.Min(run.Key, _text.Length);
                Escape(body, _text.Substring(pos, Math.Max(0, start - pos)));
                pos = Math.Max(pos, start);
                if (run.Value < 0 || run.Value >= _book._fonts.Count) continue;
                XLFont font = _book._fonts[run.Value];
                body.Append(@"\plain\f").Append(IndexOf(fonts, font.FontName));
                body.Append(@"\fs").Append((int)Math.Round(font.FontSize * 2));
                if (font.Bold) body.Append(@"\b");
                if (font.Italic) body.Append(@"\i");
                if (font.Strikeout) body.Append(@"\strike");
                switch (font.Underline)
                {
                    case XLUnderlineStyle.Single:
                    case XLUnderlineStyle.SingleAccounting:
                        body.Append(@"\ul");
                        break;
                    case XLUnderlineStyle.Double:
                    case XLUnderlineStyle.DoubleAccounting:
                        body.Append(@"\uldb");
                        break;
                }
                if (font.Script == XLFontScript.Superscript) body.Append(@"\super");
                if (font.Script == XLFontScript.Subscript) body.Append(@"\sub");
                body.Append(@"\cf").Append(IndexOf(colors, font.Color) + 1).Append(' ');
            }
            Escape(body, _text.Substring(Math.Min(pos, _text.Length)));

            var sb = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl");
            for (int i = 0; i < fonts.Count; i++)
            {
                sb.Append(@"{\f").Append(i).Append(' ').Append(fonts[i]).Append(";}");
            }
            sb.Append(@"}{\colortbl;");
            foreach (Color c in colors)
            {
                sb.AppendFormat(@"\red{0}\green{1}\blue{2};", c.R, c.G, c.B);
            }
            return sb.Append('}').Append(body).Append('}').ToString();
        }

        static int IndexOf<T>(List<T> list, T item)
        {
            int i = list.IndexOf(item);
            if (i < 0)
            {
                list.Add(item);
                i = list.Count - 1;
            }
            return i;
        }

        /// <summary>
        /// Backslash and braces are escaped; other characters outside printable ASCII are written
        /// as \uN? (N the signed 16-bit code).
        /// </summary>
        static void Escape(StringBuilder sb, string text)
        {
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                    sb.Append('\\').Append(c);
                else if (c < 0x20 || c > 0x7E)
                    sb.Append(@"\u").Append((short)c).Append('?');
                else
                    sb.Append(c);
            }
        }
        #endregion

        #region ** reading
        enum Destination
        {
            Body,
            FontTable,
            ColorTable,
            Skip
        }

        class State
        {
            internal Destination Dest;
            internal int Font, Size = 24, Color;
            internal bool Bold, Italic, Strike;
            internal XLUnderlineStyle Underline;
            internal XLFontScript Script;

            internal State Copy()
            {
                return (State)MemberwiseClone();
            }
        }

        void FromRtf(string rtf)
        {
            _runs.Clear();
            var text = new StringBuilder();
            var fontNames = new Dictionary<int, string>();
            var colors = new List<Color>();
            var name = new StringBuilder();
            int red = 0, green = 0, blue = 0, lastFont = -1;
            var stack = new Stack<State>();
            var state = new State();
            bool groupStart = false;

            for (int i = 0; i < rtf.Length; i++)
            {
                char c = rtf[i];
                if (c == '{')
                {
                    stack.Push(state);
                    state = state.Copy();
                    groupStart = true;
                    continue;
                }
                if (c == '}')
                {
                    if (stack.Count > 0) state = stack.Pop();
                    continue;
                }
                bool first = groupStart;
                groupStart = false;
                if (c == '\r' || c == '\n') continue;

                if (c == '\\' && i + 1 < rtf.Length)
                {
                    char next = rtf[i + 1];
                    if (!IsAsciiLetter(next))
                    {
                        i++;
                        if (next == '\'' && i + 2 < rtf.Length)
                        {
                            c = (char)int.Parse(rtf.Substring(i + 1, 2), NumberStyles.HexNumber);
                            i += 2;
                        }
                        else if (next == '*')
                        {
                            state.Dest = Destination.Skip;
                            continue;
                        }
                        else if (next == '\\' || next == '{' || next == '}')
                        {
                            c = next;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // control word with an optional signed number and one delimiting space
                        int start = ++i;
                        while (i < rtf.Length && IsAsciiLetter(rtf[i])) i++;
                        string word = rtf.Substring(start, i - start);
                        int numStart = i;
                        if (i < rtf.Length && rtf[i] == '-') i++;
                        while (i < rtf.Length && char.IsDigit(rtf[i])) i++;
                        bool hasNumber = i > numStart;
                        int number = hasNumber ? int.Parse(rtf.Substring(numStart, i - numStart), CultureInfo.InvariantCulture) : 1;
                        if (i >= rtf.Length || rtf[i] != ' ') i--;

                        if (first && (word == "fonttbl" || word == "colortbl"))
                        {
                            state.Dest = word == "fonttbl" ? Destination.FontTable : Destination.ColorTable;
                            continue;
                        }
                        if (first && (word == "stylesheet" || word == "info" || word == "pict"))
                        {
                            state.Dest = Destination.Skip;
                            continue;
                        }
                        if (word == "u" && hasNumber)
                        {
                            c = (char)(short)number;
                            // the '?' written for readers without Unicode
                            if (i + 1 < rtf.Length && rtf[i + 1] == '?') i++;
                        }
                        else if (word == "par" || word == "line")
                        {
                            c = '\n';
                        }
                        else if (word == "tab")
                        {
                            c = '\t';
                        }
                        else
                        {
                            ApplyWord(state, word, number, hasNumber, ref red, ref green, ref blue);
                            continue;
                        }
                    }
                }

                switch (state.Dest)
                {
                    case Destination.FontTable:
                        if (c == ';')
                        {
                            fontNames[state.Font] = name.ToString().Trim();
                            name.Length = 0;
                        }
                        else
                        {
                            name.Append(c);
                        }
                        break;
                    case Destination.ColorTable:
                        if (c == ';')
                        {
                            colors.Add(Color.FromArgb(255, (byte)red, (byte)green, (byte)blue));
                            red = green = blue = 0;
                        }
                        break;
                    case Destination.Body:
                        int font = FontIndex(state, fontNames, colors);
                        if (font != lastFont)
                        {
                            _runs[text.Length] = font;
                            lastFont = font;
                        }
                        text.Append(c);
                        break;
                }
            }
            _text = text.ToString();
        }

        static void ApplyWord(State state, string word, int number, bool hasNumber, ref int red, ref int green, ref int blue)
        {
            bool on = !hasNumber || number != 0;
            switch (word)
            {
                case "plain":
                    state.Size = 24;
                    state.Bold = state.Italic = state.Strike = false;
                    state.Underline = XLUnderlineStyle.None;
                    state.Script = XLFontScript.None;
                    state.Color = 0;
                    break;
                case "f": state.Font = number; break;
                case "fs": state.Size = number; break;
                case "b": state.Bold = on; break;
                case "i": state.Italic = on; break;
                case "strike": state.Strike = on; break;
                case "ul": state.Underline = on ? XLUnderlineStyle.Single : XLUnderlineStyle.None; break;
                case "uldb": state.Underline = XLUnderlineStyle.Double; break;
                case "ulnone": state.Underline = XLUnderlineStyle.None; break;
                case "super": state.Script = XLFontScript.Superscript; break;
                case "sub": state.Script = XLFontScript.Subscript; break;
                case "nosupersub": state.Script = XLFontScript.None; break;
                case "cf": state.Color = number; break;
                case "red": red = number; break;
                case "green": green = number; break;
                case "blue": blue = number; break;
            }
        }

        /// <summary>
        /// The index in the book's font list of the font the state describes, added when the list
        /// lacks it.
        /// </summary>
        int FontIndex(State state, Dictionary<int, string> fontNames, List<Color> colors)
        {
            string name;
            if (!fontNames.TryGetValue(state.Font, out name)) name = _book.DefaultFont.FontName;
            Color color = state.Color > 0 && state.Color < colors.Count ? colors[state.Color] : Color.FromArgb(255, 0, 0, 0);
            var font = new XLFont(name, state.Size / 2f, state.Bold, state.Italic, state.Strike, state.Script, state.Underline, color);
            int index = _book._fonts.IndexOf(font);
            if (index < 0)
            {
                _book._fonts.Add(font);
                index = _book._fonts.Count - 1;
            }
            return index;
        }

        static bool IsAsciiLetter(char c)
        {
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
        }
        #endregion
    }
}
