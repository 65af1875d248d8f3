/*
 * Turns the raw bytes of PDF strings into .NET text, using the encoding details of one font
 * object. The constructor reads the font's base name, its /Encoding entry (a named encoding, or a
 * /Differences array of glyph names) and its /ToUnicode CMap stream, and stores the results in
 * per-instance fields. ToString then decodes a byte array in up to three passes: a base decode, a
 * glyph-name substitution through _differences and _lgtMap, and a code lookup in the ToUnicode
 * table. Two static tables, built once in the static constructor, are shared by all instances. The
 * base font name is read before the CMap, so the symbol-font remaps in AddToUnicodeMap can see it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace C1.Phone.PdfViewer
{
    internal class PdfEncoding
    {
        /// <summary>
        /// Byte remap used only by the static GetString: a nonzero byte found here as a key is
        /// replaced by the stored byte, and any other byte is shifted by a fixed offset. The values
        /// are chars cast to byte, so only their low eight bits are kept.
        /// </summary>
        static Dictionary<int, byte> _charMap = new Dictionary<int, byte>();
        /// <summary>
        /// Glyph name (without the leading slash) to character, consulted by ToString when a
        /// /Differences entry names a glyph. It is filled with Add, so a name listed twice would
        /// make the static constructor throw and leave the type unusable; each key must stay unique
        /// when entries are added.
        /// </summary>
        static Dictionary<string, char> _lgtMap = new Dictionary<string, char>();

        /// <summary>
        /// Base decoder chosen by SetEncoding from the font's /Encoding. AddToUnicodeMap may also
        /// set it to big-endian UTF-16 when a CMap code exceeds 255. Null means ToString falls
        /// through to the later branches.
        /// </summary>
        System.Text.Encoding _encoding;
        /// <summary>
        /// Font name with its leading slash removed; IsSymbol and IsWingdings test it by substring.
        /// </summary>
        string _baseFont;
        /// <summary>
        /// Set only for the Identity-H/V encodings. ToString uses it to route two-byte strings
        /// through the static GetString when no ToUnicode table exists.
        /// </summary>
        private bool isIdentity;
        /// <summary>
        /// Character code to the UTF-16 code units it stands for; a single code may map to several
        /// units, as ligatures do. Null when the font has no /ToUnicode stream.
        /// </summary>
        Dictionary<int, ushort[]> _toUnicode;
        /// <summary>
        /// Character code to glyph name, built from the /Differences array. Null when there is no
        /// such array or it is empty.
        /// </summary>
        Dictionary<int, string> _differences;

        /// <summary>
        /// Runs once per application domain, before the first use of PdfEncoding, so both static
        /// tables are complete before any instance decodes text.
        /// </summary>
        static PdfEncoding()
        {
            // initialize special character map

            // Symbol set characters
            _charMap[0x69] = (byte)'á';
            _charMap[0x6b] = (byte)'â';
            _charMap[0x6c] = (byte)'ä';
            _charMap[0x70] = (byte)'é';
            _charMap[0x71] = (byte)'è';
            _charMap[0x7b] = (byte)'ô';
            _charMap[0x7c] = (byte)'ö';

            // other punctuation
            _charMap[0x96] = (byte)'-';
            _charMap[0x80] = (byte)'·';
            _charMap[0x81] = (byte)'ü';
            _charMap[0x89] = (byte)'ß';

            // accented characters
            _charMap[0xa0] = (byte)'æ';
            _charMap[0xa1] = (byte)'ø';

            // others
            _charMap[0xa4] = (byte)'©';

            // Decimal key, unlike the hex keys above; it is the same table.
            _charMap[178] = (byte)'-';

            // The entries below pair each glyph name with the single character it yields; names
            // missing here are handled by the prefix rules in ToString.
            _lgtMap.Add("A", 'A');
            _lgtMap.Add("AE", 'Æ');
            _lgtMap.Add("Aacute", 'Á');
            _lgtMap.Add("Acircumflex", 'Â');
            _lgtMap.Add("Adieresis", 'Ä');
            _lgtMap.Add("Agrave", 'À');
            _lgtMap.Add("Aring", 'Å');
            _lgtMap.Add("Atilde", 'Ã');
            _lgtMap.Add("B", 'B');
            _lgtMap.Add("C", 'C');
            _lgtMap.Add("Ccedilla", 'Ç');
            _lgtMap.Add("D", 'D');
            _lgtMap.Add("E", 'E');
            _lgtMap.Add("Eacute", 'É');
            _lgtMap.Add("Ecircumflex", 'Ê');
            _lgtMap.Add("Edieresis", 'Ë');
            _lgtMap.Add("Egrave", 'È');
            _lgtMap.Add("Eth", 'Ð');
            _lgtMap.Add("Euro", '€');
            _lgtMap.Add("F", 'F');
            _lgtMap.Add("G", 'G');
            _lgtMap.Add("H", 'H');
            _lgtMap.Add("I", 'I');
            _lgtMap.Add("Iacute", 'Í');
            _lgtMap.Add("Icircumflex", 'Î');
            _lgtMap.Add("Idot", 'İ');
            _lgtMap.Add("Idieresis", 'Ï');
            _lgtMap.Add("Igrave", 'Ì');
            _lgtMap.Add("J", 'J');
            _lgtMap.Add("K", 'K');
            _lgtMap.Add("L", 'L');
            _lgtMap.Add("Lslash", 'Ł');
            _lgtMap.Add("M", 'M');
            _lgtMap.Add("N", 'N');
            _lgtMap.Add("Ntilde", 'Ñ');
            _lgtMap.Add("O", 'O');
            _lgtMap.Add("OE", 'Œ');
            _lgtMap.Add("Oacute", 'Ó');
            _lgtMap.Add("Ocircumflex", 'Ô');
            _lgtMap.Add("Odieresis", 'Ö');
            _lgtMap.Add("Ograve", 'Ò');
            _lgtMap.Add("Oslash", 'Ø');
            _lgtMap.Add("Otilde", 'Õ');
            _lgtMap.Add("P", 'P');
            _lgtMap.Add("Q", 'Q');
            _lgtMap.Add("R", 'R');
            _lgtMap.Add("S", 'S');
            _lgtMap.Add("Scaron", 'Š');
            _lgtMap.Add("T", 'T');
            _lgtMap.Add("Thorn", 'Þ');
            _lgtMap.Add("U", 'U');
            _lgtMap.Add("Uacute", 'Ú');
            _lgtMap.Add("Ucircumflex", 'Û');
            _lgtMap.Add("Udieresis", 'Ü');
            _lgtMap.Add("Ugrave", 'Ù');
            _lgtMap.Add("V", 'V');
            _lgtMap.Add("W", 'W');
            _lgtMap.Add("X", 'X');
            _lgtMap.Add("Y", 'Y');
            _lgtMap.Add("Yacute", 'Ý');
            _lgtMap.Add("Ydieresis", 'Ÿ');
            _lgtMap.Add("Z", 'Z');
            _lgtMap.Add("Zcaron", 'Ž');

            _lgtMap.Add("a", 'a');
            _lgtMap.Add("aacute", 'á');
            _lgtMap.Add("acircumflex", 'â');
            _lgtMap.Add("acute", '´');
            _lgtMap.Add("adieresis", 'ä');
            _lgtMap.Add("ae", 'æ');
            _lgtMap.Add("agrave", 'à');
            _lgtMap.Add("ampersand", '&');
            _lgtMap.Add("aring", 'å');
            _lgtMap.Add("asciicircum", '^');
            _lgtMap.Add("asciitilde", '~');
            _lgtMap.Add("asterisk", '*');
            _lgtMap.Add("at", '@');
            _lgtMap.Add("atilde", 'ã');

            _lgtMap.Add("b", 'b');
            _lgtMap.Add("backslash", '\\');
            _lgtMap.Add("bar", '|');
            _lgtMap.Add("braceleft", '{');
            _lgtMap.Add("braceright", '}');
            _lgtMap.Add("bracketleft", '[');
            _lgtMap.Add("bracketright", ']');
            _lgtMap.Add("breve", '˘');
            _lgtMap.Add("brokenbar", '¦');
            _lgtMap.Add("bullet", '•');

            _lgtMap.Add("c", 'c');
            _lgtMap.Add("caron", 'ˇ');
            _lgtMap.Add("ccedilla", 'ç');
            _lgtMap.Add("cedilla", '¸');
            _lgtMap.Add("cent", '¢');
            _lgtMap.Add("circumflex", 'ˆ');
            _lgtMap.Add("colon", ':');
            _lgtMap.Add("comma", ',');
            _lgtMap.Add("copyright", '©');
            _lgtMap.Add("currency", '¤');

            _lgtMap.Add("d", 'd');
            _lgtMap.Add("dagger", '†');
            _lgtMap.Add("daggerdbl", '‡');
            _lgtMap.Add("degree", '°');
            _lgtMap.Add("dieresis", '¨');
            _lgtMap.Add("divide", '÷');
            _lgtMap.Add("dollar", '$');
            _lgtMap.Add("dotaccent", '˙');
            _lgtMap.Add("dotlessi", 'ı');

            _lgtMap.Add("e", 'e');
            _lgtMap.Add("eacute", 'é');
            _lgtMap.Add("ecircumflex", 'ê');
            _lgtMap.Add("edieresis", 'ë');
            _lgtMap.Add("egrave", 'è');
            _lgtMap.Add("eight", '8');
            _lgtMap.Add("ellipsis", '…');
            _lgtMap.Add("emdash", '—');
            _lgtMap.Add("endash", '–');
            _lgtMap.Add("equal", '=');
            _lgtMap.Add("eth", 'ð');
            _lgtMap.Add("exclam", '!');
            _lgtMap.Add("exclamdown", '¡');

            _lgtMap.Add("f", 'f');
            _lgtMap.Add("fi", 'ﬁ');
            _lgtMap.Add("five", '5');
            _lgtMap.Add("fl", 'ﬂ');
            _lgtMap.Add("florin", 'ƒ');
            _lgtMap.Add("four", '4');
            _lgtMap.Add("fraction", '⁄');

            _lgtMap.Add("g", 'g');
            _lgtMap.Add("germandbls", 'ß');
            _lgtMap.Add("grave", '`');
            _lgtMap.Add("greater", '>');
            _lgtMap.Add("guillemotleft", '«');
            _lgtMap.Add("guillemotright", '»');
            _lgtMap.Add("guilsinglleft", '‹');
            _lgtMap.Add("guilsinglright", '›');

            _lgtMap.Add("h", 'h');
            _lgtMap.Add("hungarumlaut", '˝');
            _lgtMap.Add("hyphen", '-');

            _lgtMap.Add("i", 'i');
            _lgtMap.Add("iacute", 'í');
            _lgtMap.Add("icircumflex", 'î');
            _lgtMap.Add("idieresis", 'ï');
            _lgtMap.Add("igrave", 'ì');

            _lgtMap.Add("j", 'j');

            _lgtMap.Add("k", 'k');

            _lgtMap.Add("l", 'l');
            _lgtMap.Add("less", '<');
            _lgtMap.Add("logicalnot", '¬');
            _lgtMap.Add("lslash", 'ł');

            _lgtMap.Add("m", 'm');
            _lgtMap.Add("macron305370257257", '¯');
            _lgtMap.Add("minus", '−');
            _lgtMap.Add("mu", 'µ');
            _lgtMap.Add("multiply", '×');

            _lgtMap.Add("n", 'n');
            _lgtMap.Add("nine", '9');
            _lgtMap.Add("ntilde", 'ñ');
            _lgtMap.Add("numbersign", '#');

            _lgtMap.Add("o", 'o');
            _lgtMap.Add("oacute", 'ó');
            _lgtMap.Add("ocircumflex", 'ô');
            _lgtMap.Add("odieresis", 'ö');
            _lgtMap.Add("oe", 'œ');
            _lgtMap.Add("ogonek", '˛');
            _lgtMap.Add("ograve", 'ò');
            _lgtMap.Add("one", '1');
            _lgtMap.Add("onehalf", '½');
            _lgtMap.Add("onequarter", '¼');
            _lgtMap.Add("onesuperior", '¹');
            _lgtMap.Add("ordfeminine", 'ª');
            _lgtMap.Add("ordmasculine", 'º');
            _lgtMap.Add("oslash", 'ø');
            _lgtMap.Add("otilde", 'õ');

            _lgtMap.Add("p", 'p');
            _lgtMap.Add("paragraph", '¶');
            _lgtMap.Add("parenleft", '(');
            _lgtMap.Add("parenright", ')');
            _lgtMap.Add("percent", '%');
            _lgtMap.Add("period", '.');
            _lgtMap.Add("periodcentered", '·');
            _lgtMap.Add("perthousand", '‰');
            _lgtMap.Add("plus", '+');
            _lgtMap.Add("plusminus", '±');

            _lgtMap.Add("q", 'q');
            _lgtMap.Add("question", '?');
            _lgtMap.Add("questiondown", '¿');
            _lgtMap.Add("quotedbl", '\"');
            _lgtMap.Add("quotedblbase", '„');
            _lgtMap.Add("quotedblleft", '“');
            _lgtMap.Add("quotedblright", '”');
            _lgtMap.Add("quoteleft", '‘');
            _lgtMap.Add("quoteright", '’');
            _lgtMap.Add("quotesinglbase", '‚');
            _lgtMap.Add("quotesingle", '\'');

            _lgtMap.Add("r", 'r');
            _lgtMap.Add("registered", '®');
            _lgtMap.Add("ring", '˚');

            _lgtMap.Add("s", 's');
            _lgtMap.Add("scaron", 'š');
            _lgtMap.Add("scedilla", 'ş');
            _lgtMap.Add("section", '§');
            _lgtMap.Add("semicolon", ';');
            _lgtMap.Add("seven", '7');
            _lgtMap.Add("six", '6');
            _lgtMap.Add("slash", '/');
            _lgtMap.Add("space", ' ');
            _lgtMap.Add("sterling", '£');

            _lgtMap.Add("t", 't');
            _lgtMap.Add("thorn", 'þ');
            _lgtMap.Add("three", '3');
            _lgtMap.Add("threequarters", '¾');
            _lgtMap.Add("threesuperior", '³');
            _lgtMap.Add("tilde", '˜');
            _lgtMap.Add("trademark", '™');
            _lgtMap.Add("two", '2');
            _lgtMap.Add("twosuperior", '²');

            _lgtMap.Add("u", 'u');
            _lgtMap.Add("uacute", 'ú');
            _lgtMap.Add("ucircumflex", 'û');
            _lgtMap.Add("udieresis", 'ü');
            _lgtMap.Add("ugrave", 'ù');
            _lgtMap.Add("underscore", '_');

            _lgtMap.Add("v", 'v');

            _lgtMap.Add("w", 'w');

            _lgtMap.Add("x", 'x');

            _lgtMap.Add("y", 'y');
            _lgtMap.Add("yacute", 'ý');
            _lgtMap.Add("ydieresis", 'ÿ');
            _lgtMap.Add("yen", '¥');

            _lgtMap.Add("z", 'z');
            _lgtMap.Add("zcaron", 'ž');
            _lgtMap.Add("zero", '0');

            _lgtMap.Add("alpha", 'α');
            _lgtMap.Add("arrowdown", '↓');
            _lgtMap.Add("arrowleft", '←');
            _lgtMap.Add("arrowright", '→');
            _lgtMap.Add("arrowup", '↑');
            _lgtMap.Add("beta", 'β');
            _lgtMap.Add("delta", 'δ');
            _lgtMap.Add("eta", 'η');
            _lgtMap.Add("euro", '€');
            _lgtMap.Add("infinity", '∞');
            _lgtMap.Add("integral", '∫');
            _lgtMap.Add("kappa", 'κ');
            _lgtMap.Add("lambda", 'λ');
            _lgtMap.Add("nonbreakingspace", '\x00A0');
            _lgtMap.Add("nu", 'ν');
            _lgtMap.Add("omega", 'ω');
            _lgtMap.Add("omicron", 'ο');
            _lgtMap.Add("peseta", '₧');
            _lgtMap.Add("phi", 'φ');
            _lgtMap.Add("pi", 'π');
            _lgtMap.Add("quotedblmonospace", '＂');
            _lgtMap.Add("quotedblprime", '〞');
            _lgtMap.Add("quotedblprimereversed", '〝');
            _lgtMap.Add("rho", 'ρ');
            _lgtMap.Add("sigma", 'σ');
            _lgtMap.Add("theta", 'θ');
            _lgtMap.Add("xi", 'ξ');
            _lgtMap.Add("zeta", 'ζ');
        }
        /// <summary>
        /// Reads three independent font entries in a fixed order: /BaseFont, then /Encoding, then
        /// /ToUnicode. The order matters, because AddToUnicodeMap reads _baseFont and only sets
        /// _encoding when /Encoding left it null. A font whose /Encoding is a name therefore keeps
        /// that decoder even if the CMap holds codes above 255.
        /// </summary>
        public PdfEncoding(PdfObject fontObject)
        {
            // A missing font leaves every field null, and ToString then decodes with
            // Encoding.Default.
            if (fontObject == null || fontObject.Dictionary == null)
            {
                return;
            }

            var bf = fontObject.GetValue("/BaseFont");
            if (bf != null && bf is string)
            {
                // Substring(1) drops the leading '/' of the PDF name, so "/Helvetica" becomes
                // "Helvetica".
                _baseFont = ((string)bf).Substring(1);
                int i;
                // A name of the form F plus digits, such as "F12", carries no usable font name, so
                // the descendant fonts are searched instead. When several descendants carry
                // /BaseFont, the last one wins.
                if (_baseFont.StartsWith("F") && int.TryParse(_baseFont.Substring(1), out i))
                {
                    var fonts = fontObject.GetValue("/DescendantFonts");
                    if (fonts != null && fonts is IList<object>)
                    {
                        foreach (var f in (IList<object>)fonts)
                        {
                            if (f != null && f is PdfObject)
                            {
                                bf = ((PdfObject)f).GetValue("/BaseFont");
                                if (bf != null && bf is string)
                                {
                                    _baseFont = ((string)bf).Substring(1);
                                }
                            }
                        }
                    }
                }
            }
            var encoding = fontObject.GetValue("/Encoding");
            if (encoding != null)
            {
                // A plain name such as "/WinAnsiEncoding" selects a decoder directly.
                if (encoding is string)
                {
                    this.SetEncoding((string)encoding);
                }
                else
                {
                    // The encoding may arrive as a resolved PdfObject, which can carry both
                    // /BaseEncoding and /Differences, or as a bare dictionary, from which only
                    // /Differences is read.
                    List<object> diff = null;
                    var enc = encoding as PdfObject;
                    if (enc != null && enc.Dictionary != null)
                    {
                        var baseEncoding = enc.GetString("/BaseEncoding");
                        if (baseEncoding != null)
                        {
                            this.SetEncoding(baseEncoding);
                        }
                        diff = enc.GetValue("/Differences") as List<object>;
                    }
                    else if (encoding is Dictionary<string, object>)
                    {
                        var e = (Dictionary<string, object>)encoding;
                        if (e.ContainsKey("/Differences"))
                        {
                            diff = e["/Differences"] as List<object>;
                        }
                    }
                    // The /Differences array mixes numbers and names: a number sets the current
                    // code, and each following name takes that code and then the next ones. For
                    // example, [32 /space /exclam 65 /A] maps 32 to "space", 33 to "exclam" and 65
                    // to "A".
                    if (diff != null && diff.Count > 0)
                    {
                        ushort s = 0;
                        _differences = new Dictionary<int, string>();
                        foreach (var o in diff)
                        {
                            // Each element is compared in text form, so numbers and names are told
                            // apart by the leading slash.
                            var i = o.ToString();
                            if (i.Length > 1 && i[0] == '/')
                            {
                                // Dictionary.Add throws if the same code is named twice in one
                                // array.
                                _differences.Add(s, i.Substring(1));
                                s++;
                            }
                            else
                            {
                                // A token that fails to parse resets the current code to 0, since
                                // TryParse writes 0 on failure. This includes a lone "/".
                                ushort.TryParse(i, out s);
                            }
                        }
                    }
                }
            }
            // Parses the CMap text line by line as a small state machine: the begin/end keywords
            // switch the flags below, and the lines between them are read as code mappings.
            var t = fontObject.GetValue("/ToUnicode") as PdfObject;
            if (t != null)
            {
                // isRange is on inside both bfrange and codespacerange blocks, and isCodeSpace
                // tells the two apart. isToUnicodeMap is on inside bfchar blocks.
                bool isToUnicodeMap = false;
                bool isCodeSpace = false;
                bool isRange = false;
                string line = string.Empty;
                // Holds an end keyword split off a line that also carried data. The data is
                // handled first, and prev is fed back as the next line so the matching end branch
                // can clear its flag.
                string prev = string.Empty;
                _toUnicode = new Dictionary<int, ushort[]>();
                using (var ms = new MemoryStream(t.GetStreamData()))
                {
                    using (var s = new StreamReader(ms, Encoding.Default))
                    {
                        // The loop keeps running while a pushed-back keyword is pending, even
                        // after the reader is exhausted.
                        while (!string.IsNullOrEmpty(prev) || s.Peek() >= 0)
                        {
                            if (!string.IsNullOrEmpty(prev))
                            {
                                line = prev;
                            }
                            else
                            {
                                line = s.ReadLine().Trim();
                            }
                            prev = string.Empty;
                            // A lone "]" closes a multi-line bfrange array that was consumed by
                            // the inner reader below, so it is skipped.
                            if (line.Equals("]"))
                            {
                                continue;
                            }
                            // The text after a begin keyword is kept and parsed on the same pass;
                            // if nothing follows it, the line is done. The same pattern repeats
                            // for each block type below.
                            int t0 = line.IndexOf("begincmap");
                            if (t0 >= 0)
                            {
                                line = line.Substring(t0 + 9).Trim();
                                if (line.Length == 0)
                                {
                                    continue;
                                }
                            }
                            // For "<01> <0041> endcmap", the data part "<01> <0041>" is processed
                            // now and "endcmap" alone comes back next iteration.
                            t0 = line.IndexOf("endcmap");
                            if (t0 >= 0)
                            {
                                line = line.Substring(0, t0).Trim();
                                if (line.Length > 0)
                                {
                                    prev = "endcmap";
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            // The count before the keyword must be numeric, or Convert.ToInt32
                            // throws; the parsed value is not used further.
                            t0 = line.IndexOf("begincodespacerange");
                            if (t0 >= 0)
                            {
                                int codeLen = Convert.ToInt32(line.Substring(0, t0));
                                line = line.Substring(t0 + 19).Trim();
                                isCodeSpace = isRange = true;
                                if (line.Length == 0)
                                {
                                    continue;
                                }
                            }
                            t0 = line.IndexOf("endcodespacerange");
                            if (t0 >= 0)
                            {
                                line = line.Substring(0, t0).Trim();
                                if (line.Length > 0)
                                {
                                    prev = "endcodespacerange";
                                }
                                else
                                {
                                    // Both flags are cleared because the codespace block set both.
                                    isCodeSpace = isRange = false;
                                    continue;
                                }
                            }
                            t0 = line.IndexOf("beginbfrange");
                            if (t0 >= 0)
                            {
                                int rangeLen = Convert.ToInt32(line.Substring(0, t0));
                                line = line.Substring(t0 + 12).Trim();
                                isRange = true;
                                if (line.Length == 0)
                                {
                                    continue;
                                }
                            }
                            t0 = line.IndexOf("endbfrange");
                            if (t0 >= 0)
                            {
                                line = line.Substring(0, t0).Trim();
                                if (line.Length > 0)
                                {
                                    prev = "endbfrange";
                                }
                                else
                                {
                                    isRange = false;
                                    continue;
                                }
                            }
                            t0 = line.IndexOf("beginbfchar");
                            if (t0 >= 0)
                            {
                                int charLen = Convert.ToInt32(line.Substring(0, t0));
                                line = line.Substring(t0 + 11).Trim();
                                isToUnicodeMap = true;
                                if (line.Length == 0)
                                {
                                    continue;
                                }
                            }
                            t0 = line.IndexOf("endbfchar");
                            if (t0 >= 0)
                            {
                                line = line.Substring(0, t0).Trim();
                                if (line.Length > 0)
                                {
                                    prev = "endbfchar";
                                }
                                else
                                {
                                    isToUnicodeMap = false;
                                    continue;
                                }
                            }
                            // Range lines take three forms: start and end codes with an inline
                            // array, start and end codes with an array continued on later lines,
                            // or start, end and a base value.
                            if (isRange)
                            {
                                // Splitting on the brackets separates the two bounds from the
                                // array contents. For "<01> <03> [<0041> <0042> <0043>]", the
                                // pieces are "<01> <03> " and "<0041> <0042> <0043>".
                                var split = line.Split(new string[] { "[", "]" }, StringSplitOptions.RemoveEmptyEntries);
                                if (line.Contains('['))
                                {
                                    // Bounds may be written with or without a space between them;
                                    // the Trim calls then strip the angle brackets before the hex
                                    // parse.
                                    var bounds = split[0].Split(new string[] { "><", "> <" }, StringSplitOptions.RemoveEmptyEntries);
                                    if (bounds.Length == 2)
                                    {
                                        int from = int.Parse(bounds[0].Trim(' ', '<', '>'), System.Globalization.NumberStyles.HexNumber);
                                        int to = int.Parse(bounds[1].Trim(' ', '<', '>'), System.Globalization.NumberStyles.HexNumber);
                                        if (split.Length == 2)
                                        {
                                            var codes = split[1].Split(new string[] { "><", "> <" }, StringSplitOptions.RemoveEmptyEntries);
                                            // Each array element maps to exactly one code, from
                                            // the start code upward. Extra elements are ignored,
                                            // and missing ones leave the rest of the range
                                            // unmapped.
                                            for (int j = from; j <= to && j - from < codes.Length; j++)
                                            {
                                                AddToUnicodeMap(j, j, codes[j - from].Trim(' ', '<', '>'));
                                            }
                                        }
                                        else if (!line.Contains(']'))
                                        {
                                            // The array opened on this line but does not close
                                            // here, so its elements are read straight from the
                                            // reader, one per line. These lines never pass through
                                            // the keyword checks above.
                                            for (int j = from; j <= to; j++)
                                            {
                                                var next = s.ReadLine();
                                                if (next == null)
                                                {
                                                    break;
                                                }
                                                // After the brackets are trimmed, a leftover '[' at
                                                // an edge marks the end of this array's lines. An
                                                // empty line also stops the loop, as does running
                                                // past the range.
                                                var y = next.Trim(' ', '<', '>');
                                                var k = y.Trim('[');
                                                if (k.Length > 0)
                                                {
                                                    AddToUnicodeMap(j, j, k);
                                                }
                                                if (k.Length != y.Length || y.Length == 0)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A range without an array: codes[0] and codes[1] are the
                                    // bounds, and codes[2], when present, is the value for the
                                    // first code.
                                    var codes = line.Split(new string[] { "><", "> <" }, StringSplitOptions.RemoveEmptyEntries);
                                    if (codes.Length >= 2)
                                    {
                                        ushort key1 = ushort.Parse(codes[0].Trim(' ', '<', '>'), System.Globalization.NumberStyles.HexNumber);
                                        ushort key2 = ushort.Parse(codes[1].Trim(' ', '<', '>'), System.Globalization.NumberStyles.HexNumber);
                                        // Inside a codespace range, every code in the range is
                                        // preset to a space. AddToUnicodeMap treats a single space
                                        // as a placeholder and lets a later bfchar or bfrange
                                        // entry overwrite it.
                                        if (isCodeSpace && codes.Length == 2)
                                        {
                                            for (int j = key1; j <= key2; j++)
                                            {
                                                AddToUnicodeMap(j, j, "0020");
                                            }
                                        }
                                        else if (codes.Length == 3)
                                        {
                                            // For "<0020> <0022> <0041>", AddToUnicodeMap assigns
                                            // 0x20 to 0x41, 0x21 to 0x42 and 0x22 to 0x43.
                                            AddToUnicodeMap(key1, key2, codes[2].Trim(' ', '<', '>', '[', ']'));
                                        }
                                    }
                                }
                            }
                            else if (isToUnicodeMap)
                            {
                                // A bfchar line pairs one source code with one destination, such
                                // as "<03> <0041>". A destination with several units, such as
                                // "<0066006C>", becomes a multi-unit entry.
                                var codes = line.Split(new string[] { "><", "> <" }, StringSplitOptions.RemoveEmptyEntries);
                                if (codes.Length == 2)
                                {
                                    int key = int.Parse(codes[0].Trim(' ', '<', '>'), System.Globalization.NumberStyles.HexNumber);
                                    AddToUnicodeMap(key, key, codes[1].Trim(' ', '<', '>'));
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Part of the public surface; it also gates one code remap in AddToUnicodeMap.
        /// </summary>
        public bool IsSymbol
        {
            get
            {
                return _baseFont != null && _baseFont.Contains("Symbol");
            }
        }
        bool IsWingdings
        {
            get
            {
                return _baseFont != null && _baseFont.Contains("Wingdings");
            }
        }
        /// <summary>
        /// Decoding first picks one base decoder by checking, in order: a UTF-16 byte-order mark, a
        /// leading zero byte on an even-length array, a known encoding, a /Differences table, and
        /// finally Encoding.Default. Glyph names from /Differences are then applied, and last the
        /// ToUnicode table, if it is enabled.
        /// </summary>
        public string ToString(byte[] bytes)
        {
            string result;
            bool tryFromUnicodeMap = true;
            // A FE FF mark means the text is already UTF-16, so the ToUnicode pass is turned off
            // for this string. A /Differences pass can switch it back on.
            if (bytes.Length > 1 && bytes.Length % 2 == 0 && bytes[0] == 0xFE && bytes[1] == 0xFF)
            {
                result = Encoding.BigEndianUnicode.GetString(bytes, 0, bytes.Length).Trim('\0');
                tryFromUnicodeMap = false;
            }
            else if ((bytes.Length > 1 && bytes.Length % 2 == 0 && bytes[0] == 0) && _toUnicode == null && isIdentity)
            {
                // An Identity font without a CMap goes through the static byte-remap path instead
                // of a plain UTF-16 decode.
                result = PdfEncoding.GetString(bytes);
            }
            else if (bytes.Length > 1 && bytes.Length % 2 == 0 && bytes[0] == 0)
            {
                // An even-length array that starts with a zero byte is read as two-byte codes; for
                // example, 00 41 gives char 0x41.
                result = Encoding.BigEndianUnicode.GetString(bytes, 0, bytes.Length).Trim('\0');
            }
            else if (_encoding != null)
            {
                result = _encoding.GetString(bytes, 0, bytes.Length).Trim('\0');
            }
            else if (_differences != null)
            {
                // Each byte becomes the char with the same number, so the result has exactly one
                // char per byte. The substitution pass below relies on that alignment.
                StringBuilder sb = new StringBuilder(bytes.Length);
                for (int i = 0; i < bytes.Length; i++)
                {
                    sb.Append((char)bytes[i]);
                }
                result = sb.ToString();
            }
            else
            {
                result = Encoding.Default.GetString(bytes, 0, bytes.Length).Trim('\0');
            }
            // When the decoded length differs from the byte count, the substitution key is the
            // decoded char's code. Otherwise it is the raw byte at the same index, so a multi-byte
            // decoder does not break the lookup.
            if (_differences != null)
            {
                string v;
                char ch, replacement;
                StringBuilder sb = new StringBuilder(result.Length);
                // The ToUnicode pass is disabled here and re-enabled only if a name in the next
                // branch defers to it.
                tryFromUnicodeMap = false;
                for (int i = 0; i < result.Length; i++)
                {
                    ch = result[i];
                    if (_differences.TryGetValue(result.Length != bytes.Length ? (int)ch : bytes[i], out v))
                    {
                        // A name starting with "g" that is longer than one char is left unchanged
                        // and handed to the ToUnicode pass. This happens only when the CMap has at
                        // least as many entries as /Differences.
                        if (v.Length > 1 && v.StartsWith("g") && _toUnicode != null && _toUnicode.Count >= _differences.Count)
                        {
                            tryFromUnicodeMap = true;
                        }
                        else if (_lgtMap.TryGetValue(v, out replacement))
                        {
                            ch = replacement;
                        }
                        else if (v.Length > 1 && v.StartsWith("C"))
                        {
                            // A "C" name carries a decimal code, so "C65" becomes char 65. Names
                            // whose tail does not parse keep the original char.
                            int code;
                            if (int.TryParse(v.Substring(1), out code))
                            {
                                ch = (char)code;
                            }
                        }
                        else if (v.StartsWith("afii"))
                        {
                            // "afii" names are mapped by fixed offsets within six number bands;
                            // for example, afii10017 becomes char 10017 - 8977 = 1040, and
                            // afii10065 becomes 1072. Numbers outside the bands keep the original
                            // char.
                            int code;
                            if (int.TryParse(v.Substring(4), out code))
                            {
                                if (code >= 10017 && code <= 10022)
                                {
                                    ch = (char)(code - 8977);
                                }
                                else if (code == 10023)
                                {
                                    ch = 'Ё';
                                }
                                else if (code >= 10024 && code <= 10049)
                                {
                                    ch = (char)(code - 8978);
                                }
                                else if (code >= 10065 && code <= 10070)
                                {
                                    ch = (char)(code - 8993);
                                }
                                else if (code == 10071)
                                {
                                    ch = 'ё';
                                }
                                else if (code >= 10072 && code <= 10097)
                                {
                                    ch = (char)(code - 8994);
                                }
                            }
                        }
                        else if (v.StartsWith("EX"))
                        {
                            // Only the three characters after "EX" are parsed as a decimal code,
                            // so the name needs at least five characters.
                            int code;
                            if (int.TryParse(v.Substring(2, 3), out code))
                            {
                                ch = (char)code;
                            }
                        }
                        else if (v.StartsWith("SF"))
                        {
                            int code;
                            // Two digits after "SF" select one of eleven box-drawing characters.
                            // Other numbers keep the original char, and the name needs at least
                            // four characters.
                            if (int.TryParse(v.Substring(2, 2), out code))
                            {
                                switch (code)
                                {
                                    case 1: ch = '┌'; break;
                                    case 2: ch = '└'; break;
                                    case 3: ch = '┐'; break;
                                    case 4: ch = '┘'; break;
                                    case 5: ch = '┼'; break;
                                    case 6: ch = '┬'; break;
                                    case 7: ch = '┴'; break;
                                    case 8: ch = '├'; break;
                                    case 9: ch = '┤'; break;
                                    case 10: ch = '─'; break;
                                    case 11: ch = '│'; break;
                                }
                            }
                        }
                    }
                    sb.Append(ch);
                }
                result = sb.ToString();
            }
            // Each char is replaced by its whole mapped sequence, which may be longer than one
            // char; chars with no entry pass through unchanged.
            if (tryFromUnicodeMap && _toUnicode != null)
            {
                ushort[] mapped;
                StringBuilder sb = new StringBuilder(result.Length);
                for (int i = 0; i < result.Length; i++)
                {
                    _toUnicode.TryGetValue(result[i], out mapped);
                    if (mapped != null)
                    {
                        for (int j = 0; j < mapped.Length; j++)
                        {
                            char c = (char)mapped[j];
                            // A mapped unit of 0xFFFF is written as a space.
                            if (c == 0xffff)
                            {
                                c = ' ';
                            }
                            sb.Append(c);
                        }
                    }
                    else
                    {
                        sb.Append(result[i]);
                    }
                }
                result = sb.ToString();
            }
            return result;
        }

        /// <summary>
        /// Folds a code above 0xFFFF from a styled alphabet back to its plain letter or digit. For
        /// example, 0x1D434 + 3 falls in the second capital block and yields 'A' + 3 = 'D'. Codes
        /// in no block are returned as they are, and the caller then truncates them to 16 bits.
        /// </summary>
        static int GetMathSymbol(int code)
        {
            // Each entry is the first code of a 26-letter capital block; the next loop does the
            // same for lowercase blocks.
            foreach (int b in new int[]
            {
                0x1D400, 0x1D434, 0x1D468, 0x1D49C, 0x1D4D0, 0x1D504, 0x1D538, 0x1D56C, 0x1D5A0, 0x1D5D4, 0x1D608, 0x1D63C, 0x1D670
            })
            {
                if (code >= b && code - b < 26)
                {
                    return (int)'A' + code - b;
                }
            }
            foreach (int b in new int[]
            {
                0x1D41A, 0x1D44E, 0x1D482, 0x1D4B6, 0x1D4EA, 0x1D51E, 0x1D552, 0x1D586, 0x1D5BA, 0x1D5EE, 0x1D622, 0x1D656, 0x1D68A
            })
            {
                if (code >= b && code - b < 26)
                {
                    return (int)'a' + code - b;
                }
            }
            // Greek blocks span 24 codes, counted from capital alpha, and lowercase alpha in the
            // loop after.
            foreach (int b in new int[]
            {
                0x1D6A8, 0x1D6E2, 0x1D71C, 0x1D756, 0x1D790
            })
            {
                if (code >= b && code - b < 24)
                {
                    return (int)'Α' + code - b;
                }
            }
            foreach (int b in new int[]
            {
                0x1D6C2, 0x1D6FC, 0x1D736, 0x1D770, 0x1D7AA
            })
            {
                if (code >= b && code - b < 24)
                {
                    return (int)'α' + code - b;
                }
            }
            // Digit blocks span 10 codes, counted from '0'.
            foreach (int b in new int[]
            {
                0x1d7ce, 0x1d7d8, 0x1d7e2, 0x1d7ec, 0x1d7f6
            })
            {
                if (code >= b && code - b < 10)
                {
                    return (int)'0' + code - b;
                }
            }
            return code;
        }

        /// <summary>
        /// Stores value as the mapping for every code from first to second, inclusive. The value is
        /// a hex string: either one five-digit code starting with '1', or groups of four hex
        /// digits. Any existing entry is kept unless it is the single-space placeholder from a
        /// codespace range.
        /// </summary>
        void AddToUnicodeMap(int first, int second, string value)
        {
            var bytes = new List<ushort>();
            // Five hex digits such as "1D434" form one code above 0xFFFF, which GetMathSymbol
            // reduces to a plain character.
            if (value.StartsWith("1") && value.Length == 5)
            {
                int code = int.Parse(value, System.Globalization.NumberStyles.HexNumber);
                bytes.Add((ushort)GetMathSymbol(code));
            }
            else
            {
                // Four digits make one unit, so "00660069" gives 0x0066 and 0x0069. A single space
                // before a group is skipped. The string must split into whole four-digit groups,
                // or Substring throws.
                for (int k = 0; k < value.Length; k += 4)
                {
                    if (value[k] == ' ') { k++; }
                    ushort c = ushort.Parse(value.Substring(k, 4), System.Globalization.NumberStyles.HexNumber);
                    // Two symbol-font codes are replaced by fixed codes. This depends on
                    // _baseFont, which the constructor sets before parsing the CMap.
                    if (c == 61623 && this.IsSymbol)
                    {
                        c = 8226;
                    }
                    if (c == 61520 && this.IsWingdings)
                    {
                        c = 8730;
                    }
                    bytes.Add(c);
                }
            }
            if (bytes.Count > 0)
            {
                for (int j = first; j <= second; j++)
                {
                    // A code above 255 means the strings need two-byte decoding, so big-endian
                    // UTF-16 becomes the base decoder unless /Encoding already chose one.
                    if (j > 255 && _encoding == null)
                    {
                        _encoding = Encoding.BigEndianUnicode;
                    }
                    // The placeholder test compares a ushort with the char ' ', which is 0x20, the
                    // value written for codespace entries.
                    if (!_toUnicode.ContainsKey(j) || (_toUnicode[j].Length == 1 && _toUnicode[j][0] == ' '))
                    {
                        if (_toUnicode.ContainsKey(j))
                        {
                            _toUnicode[j] = bytes.ToArray();
                        }
                        else
                        {
                            _toUnicode.Add(j, bytes.ToArray());
                        }
                        // The last unit is raised by one for each code written, so a range gives
                        // consecutive values. A two-unit value raises only its second unit. A key
                        // that is skipped here does not advance the value.
                        bytes[bytes.Count - 1]++;
                    }
                }
            }
        }
        /// <summary>
        /// Maps an encoding name to a .NET decoder. Names that match no case and contain none of
        /// the listed substrings leave _encoding as it was.
        /// </summary>
        void SetEncoding(string code)
        {
            switch (code)
            {
                // Both Identity variants decode as two-byte big-endian codes and set isIdentity,
                // which ToString checks.
                case "/Identity-H":
                case "/Identity-V":
                    _encoding = Encoding.BigEndianUnicode;
                    isIdentity = true;
                    break;
                case "/WinAnsiEncoding":
                    _encoding = Encoding.Default;
                    break;
                // Both Mac names share one decoder here.
                case "/MacRomanEncoding":
                case "/MacExpertEncoding":
                    _encoding = Encoding.Macintosh;
                    break;
                default:
                    // CMap names that carry a UCS2 or UTF16 suffix decode as big-endian UTF-16; a
                    // UTF8 suffix selects UTF-8.
                    if (code.Contains("-UCS2") || code.Contains("-UTF16"))
                    {
                        _encoding = Encoding.BigEndianUnicode;
                        return;
                    }
                    if (code.Contains("-UTF8"))
                    {
                        _encoding = Encoding.UTF8;
                        return;
                    }
                    break;
            }
        }
        /// <summary>
        /// Decodes bytes without any font data. It is used for strings from Identity fonts that
        /// have no CMap, and it is public and static.
        /// </summary>
        public static string GetString(byte[] bytes)
        {
            // A FE FF mark decodes the whole array as UTF-16, mark included, and only trailing or
            // leading NULs are trimmed.
            if (bytes.Length > 1 && bytes[0] == 0xFE && bytes[1] == 0xFF)
            {
                return Encoding.BigEndianUnicode.GetString(bytes, 0, bytes.Length).Trim('\0');
            }
            // A leading zero byte is taken as two-byte codes with a zero high byte: all zero bytes
            // are dropped, and each remaining byte is remapped to a single byte.
            if (bytes.Length > 0 && bytes[0] == 0)
            {
                int c = 0x1d;
                var mappedBytes = new List<byte>();
                foreach (var b in bytes)
                {
                    if (b == 0)
                    {
                        continue;
                    }
                    byte mapped = b;
                    // TryGetValue resets mapped on a miss, so the shift below always supplies the
                    // value for unlisted bytes.
                    if (!_charMap.TryGetValue(b, out mapped))
                    {
                        // The sum is cast to byte, so 0x24 becomes 0x41, while values past 0xFF
                        // wrap; for example, 0xF0 becomes 0x0D.
                        mapped = (byte)(b + c);
                    }
                    mappedBytes.Add(mapped);
                }
                bytes = mappedBytes.ToArray();
                return Encoding.Default.GetString(bytes, 0, bytes.Length).Trim('\0');
            }
            // Other arrays, including empty ones, decode directly with Encoding.Default.
            return Encoding.Default.GetString(bytes, 0, bytes.Length).Trim('\0');
        }
    }
}
