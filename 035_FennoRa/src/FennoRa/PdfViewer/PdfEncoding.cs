/*
 * Builds the data needed to turn a PDF font's byte codes into characters. A static constructor
 * fills two tables shared by every instance once, before the class is first used: one maps integer
 * codes to byte values, the other maps glyph names to Unicode characters. The instance constructor
 * takes a font object and reads three entries in order: its /BaseFont name, its /Encoding, and its
 * /ToUnicode stream. The /Encoding is given either as a name or as a dictionary with /BaseEncoding
 * and /Differences. Fields for absent entries stay null, except the base font name, which falls
 * back to an empty string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Resources;

namespace FennoRa.PdfViewer
{
    //class used to store data how to translate byte to character in the document
    internal partial class PdfEncoding
    {
        //map of char's in the document
        private static Dictionary<int, byte> _charMap = new Dictionary<int, byte>();
        //map of lgt's that exist in the document 
        private static Dictionary<string, char> _lgtMap = new Dictionary<string, char>();
        //encoding used in TT files
        private Encoding _encoding;

        /// <summary>
        /// Runs once, before the first instance is built or a static member is used, so both tables
        /// are filled before any decoding. Add throws on a key already present, so repeating a
        /// glyph name below would make this constructor throw. The type would then be unusable, and
        /// every later use would raise TypeInitializationException.
        /// </summary>
        static PdfEncoding()
        {
            // Indexer assignment replaces rather than throws, so a repeated code keeps its last
            // value. The table is many-to-one: codes 150 and 178 both give 0x2d, so a byte cannot
            // be mapped back to a single code.
            _charMap[105] = 0xe1;
            _charMap[107] = 0xe2;
            _charMap[108] = 0xe4;
            _charMap[112] = 0xe9;
            _charMap[113] = 0xe8;
            _charMap[123] = 0xf4;
            _charMap[124] = 0xf6;
            _charMap[150] = 0x2d;
            _charMap[128] = 0xb7;
            _charMap[129] = 0xfc;
            _charMap[137] = 0xdf;
            _charMap[160] = 0xe6;
            _charMap[161] = 0xf8;
            _charMap[164] = 0xa9;
            _charMap[178] = 0x2d;

            // Keys use the default case-sensitive comparer, so 'A' and 'a', or 'AE' and 'ae', are
            // separate entries with separate characters. A name not listed here is simply absent,
            // and reading it through the indexer would throw KeyNotFoundException, so lookups need
            // TryGetValue or ContainsKey.
            _lgtMap.Add("A", 'A');
            _lgtMap.Add("AE", '\u00C6');
            _lgtMap.Add("Aacute", '\u00C1');
            _lgtMap.Add("Acircumflex", '\u00C2');
            _lgtMap.Add("Adieresis", '\u00C4');
            _lgtMap.Add("Agrave", '\u00C0');
            _lgtMap.Add("Aring", '\u00C5');
            _lgtMap.Add("Atilde", '\u00C3');
            _lgtMap.Add("B", 'B');
            _lgtMap.Add("C", 'C');
            _lgtMap.Add("Ccedilla", '\u00C7');
            _lgtMap.Add("D", 'D');
            _lgtMap.Add("E", 'E');
            _lgtMap.Add("Eacute", '\u00C9');
            _lgtMap.Add("Ecircumflex", '\u00CA');
            _lgtMap.Add("Edieresis", '\u00CB');
            _lgtMap.Add("Egrave", '\u00C8');
            _lgtMap.Add("Eth", '\u00D0');
            // 'Euro' here and 'euro' further down both yield U+20AC; both can be added only
            // because the keys differ in case.
            _lgtMap.Add("Euro", '\u20AC');
            _lgtMap.Add("F", 'F');
            _lgtMap.Add("G", 'G');
            _lgtMap.Add("H", 'H');
            _lgtMap.Add("I", 'I');
            _lgtMap.Add("Iacute", '\u00CD');
            _lgtMap.Add("Icircumflex", '\u00CE');
            _lgtMap.Add("Idot", '\u0130');
            _lgtMap.Add("Idieresis", '\u00CF');
            _lgtMap.Add("Igrave", '\u00CC');
            _lgtMap.Add("J", 'J');
            _lgtMap.Add("K", 'K');
            _lgtMap.Add("L", 'L');
            _lgtMap.Add("Lslash", '\u0141');
            _lgtMap.Add("M", 'M');
            _lgtMap.Add("N", 'N');
            _lgtMap.Add("Ntilde", '\u00D1');
            _lgtMap.Add("O", 'O');
            _lgtMap.Add("OE", '\u0152');
            _lgtMap.Add("Oacute", '\u00D3');
            _lgtMap.Add("Ocircumflex", '\u00D4');
            _lgtMap.Add("Odieresis", '\u00D6');
            _lgtMap.Add("Ograve", '\u00D2');
            _lgtMap.Add("Oslash", '\u00D8');
            _lgtMap.Add("Otilde", '\u00D5');
            _lgtMap.Add("P", 'P');
            _lgtMap.Add("Q", 'Q');
            _lgtMap.Add("R", 'R');
            _lgtMap.Add("S", 'S');
            _lgtMap.Add("Scaron", '\u0160');
            _lgtMap.Add("T", 'T');
            _lgtMap.Add("Thorn", '\u00DE');
            _lgtMap.Add("U", 'U');
            _lgtMap.Add("Uacute", '\u00DA');
            _lgtMap.Add("Ucircumflex", '\u00DB');
            _lgtMap.Add("Udieresis", '\u00DC');
            _lgtMap.Add("Ugrave", '\u00D9');
            _lgtMap.Add("V", 'V');
            _lgtMap.Add("W", 'W');
            _lgtMap.Add("X", 'X');
            _lgtMap.Add("Y", 'Y');
            _lgtMap.Add("Yacute", '\u00DD');
            _lgtMap.Add("Ydieresis", '\u0178');
            _lgtMap.Add("Z", 'Z');
            _lgtMap.Add("Zcaron", '\u017D');
            // A single-letter name maps to that same letter, so a glyph named 'q' decodes to 'q'.
            _lgtMap.Add("a", 'a');
            _lgtMap.Add("aacute", '\u00E1');
            _lgtMap.Add("acircumflex", '\u00E2');
            _lgtMap.Add("acute", '\u00B4');
            _lgtMap.Add("adieresis", '\u00E4');
            _lgtMap.Add("ae", '\u00E6');
            _lgtMap.Add("agrave", '\u00E0');
            _lgtMap.Add("ampersand", '&');
            _lgtMap.Add("aring", '\u00E5');
            _lgtMap.Add("asciicircum", '^');
            _lgtMap.Add("asciitilde", '~');
            _lgtMap.Add("asterisk", '*');
            _lgtMap.Add("at", '@');
            _lgtMap.Add("atilde", '\u00E3');
            _lgtMap.Add("b", 'b');
            _lgtMap.Add("backslash", '\\');
            _lgtMap.Add("bar", '|');
            _lgtMap.Add("braceleft", '{');
            _lgtMap.Add("braceright", '}');
            _lgtMap.Add("bracketleft", '[');
            _lgtMap.Add("bracketright", ']');
            _lgtMap.Add("breve", '\u02D8');
            _lgtMap.Add("brokenbar", '\u00A6');
            _lgtMap.Add("bullet", '\u2022');
            _lgtMap.Add("c", 'c');
            _lgtMap.Add("caron", '\u02C7');
            _lgtMap.Add("ccedilla", '\u00E7');
            _lgtMap.Add("cedilla", '\u00B8');
            _lgtMap.Add("cent", '\u00A2');
            _lgtMap.Add("circumflex", '\u02C6');
            _lgtMap.Add("colon", ':');
            _lgtMap.Add("comma", ',');
            _lgtMap.Add("copyright", '\u00A9');
            _lgtMap.Add("currency", '\u00A4');
            _lgtMap.Add("d", 'd');
            _lgtMap.Add("dagger", '†');
            _lgtMap.Add("daggerdbl", '\u2021');
            _lgtMap.Add("degree", '\u00B0');
            _lgtMap.Add("dieresis", '\u00A8');
            _lgtMap.Add("divide", '\u00F7');
            _lgtMap.Add("dollar", '$');
            _lgtMap.Add("dotaccent", '\u02D9');
            _lgtMap.Add("dotlessi", 'ı');
            _lgtMap.Add("e", 'e');
            _lgtMap.Add("eacute", '\u00E9');
            _lgtMap.Add("ecircumflex", '\u00EA');
            _lgtMap.Add("edieresis", '\u00EB');
            _lgtMap.Add("egrave", '\u00E8');
            // Digits are spelled out as words: 'eight' gives '8' and 'zero' gives '0'.
            _lgtMap.Add("eight", '8');
            _lgtMap.Add("ellipsis", '\u2026');
            _lgtMap.Add("emdash", '\u2014');
            _lgtMap.Add("endash", '\u2013');
            _lgtMap.Add("equal", '=');
            _lgtMap.Add("eth", '\u00F0');
            _lgtMap.Add("exclam", '!');
            _lgtMap.Add("exclamdown", '\u00A1');
            _lgtMap.Add("f", 'f');
            // 'fi' and 'fl' each become one ligature char (U+FB01, U+FB02), not two letters, so
            // decoded text can be shorter than the letters it stands for.
            _lgtMap.Add("fi", '\uFB01');
            _lgtMap.Add("five", '5');
            _lgtMap.Add("fl", '\uFB02');
            _lgtMap.Add("florin", 'ƒ');
            _lgtMap.Add("four", '4');
            _lgtMap.Add("fraction", '\u2044');
            _lgtMap.Add("g", 'g');
            _lgtMap.Add("germandbls", '\u00DF');
            _lgtMap.Add("grave", '`');
            _lgtMap.Add("greater", '>');
            _lgtMap.Add("guillemotleft", '\u00AB');
            _lgtMap.Add("guillemotright", '\u00BB');
            _lgtMap.Add("guilsinglleft", '\u2039');
            _lgtMap.Add("guilsinglright", '\u203A');
            _lgtMap.Add("h", 'h');
            _lgtMap.Add("hungarumlaut", '\u02DD');
            _lgtMap.Add("hyphen", '-');
            _lgtMap.Add("i", 'i');
            _lgtMap.Add("iacute", '\u00ED');
            _lgtMap.Add("icircumflex", '\u00EE');
            _lgtMap.Add("idieresis", '\u00EF');
            _lgtMap.Add("igrave", '\u00EC');
            _lgtMap.Add("j", 'j');
            _lgtMap.Add("k", 'k');
            _lgtMap.Add("l", 'l');
            _lgtMap.Add("less", '<');
            _lgtMap.Add("logicalnot", '\u00AC');
            _lgtMap.Add("lslash", '\u0142');
            _lgtMap.Add("m", 'm');
            _lgtMap.Add("macron305370257257", '\u00AF');
            _lgtMap.Add("minus", '\u2212');
            _lgtMap.Add("mu", '\u00B5');
            _lgtMap.Add("multiply", '\u00D7');
            _lgtMap.Add("n", 'n');
            _lgtMap.Add("nine", '9');
            _lgtMap.Add("ntilde", '\u00F1');
            _lgtMap.Add("numbersign", '#');
            _lgtMap.Add("o", 'o');
            _lgtMap.Add("oacute", '\u00F3');
            _lgtMap.Add("ocircumflex", '\u00F4');
            _lgtMap.Add("odieresis", '\u00F6');
            _lgtMap.Add("oe", '\u0153');
            _lgtMap.Add("ogonek", '\u02DB');
            _lgtMap.Add("ograve", '\u00F2');
            _lgtMap.Add("ohungarumlaut", '\u0151');
            _lgtMap.Add("one", '1');
            _lgtMap.Add("onehalf", '\u00BD');
            _lgtMap.Add("onequarter", '\u00BC');
            _lgtMap.Add("onesuperior", '\u00B9');
            _lgtMap.Add("ordfeminine", '\u00AA');
            _lgtMap.Add("ordmasculine", '\u00BA');
            _lgtMap.Add("oslash", '\u00F8');
            _lgtMap.Add("otilde", '\u00F5');
            _lgtMap.Add("p", 'p');
            _lgtMap.Add("paragraph", '\u00B6');
            _lgtMap.Add("parenleft", '(');
            _lgtMap.Add("parenright", ')');
            _lgtMap.Add("percent", '%');
            _lgtMap.Add("period", '.');
            _lgtMap.Add("periodcentered", '\u00B7');
            _lgtMap.Add("perthousand", '\u2030');
            _lgtMap.Add("plus", '+');
            _lgtMap.Add("plusminus", '\u00B1');
            _lgtMap.Add("q", 'q');
            _lgtMap.Add("question", '?');
            _lgtMap.Add("questiondown", '\u00BF');
            _lgtMap.Add("quotedbl", '"');
            _lgtMap.Add("quotedblbase", '\u201E');
            _lgtMap.Add("quotedblleft", '\u201C');
            _lgtMap.Add("quotedblright", '\u201D');
            _lgtMap.Add("quoteleft", '\u2018');
            _lgtMap.Add("quoteright", '\u2019');
            _lgtMap.Add("quotesinglbase", '\u201A');
            _lgtMap.Add("quotesingle", '\'');
            _lgtMap.Add("r", 'r');
            _lgtMap.Add("registered", '\u00AE');
            _lgtMap.Add("ring", '\u02DA');
            _lgtMap.Add("s", 's');
            _lgtMap.Add("scaron", '\u0161');
            _lgtMap.Add("scedilla", '\u015F');
            _lgtMap.Add("section", '\u00A7');
            _lgtMap.Add("semicolon", ';');
            _lgtMap.Add("seven", '7');
            _lgtMap.Add("six", '6');
            _lgtMap.Add("slash", '/');
            // 'space' gives an ordinary space, while 'nonbreakingspace' below gives U+00A0, so the
            // two stay distinct in decoded text.
            _lgtMap.Add("space", ' ');
            _lgtMap.Add("sterling", '\u00A3');
            _lgtMap.Add("t", 't');
            _lgtMap.Add("thorn", '\u00FE');
            _lgtMap.Add("three", '3');
            _lgtMap.Add("threequarters", '\u00BE');
            _lgtMap.Add("threesuperior", '\u00B3');
            _lgtMap.Add("tilde", '\u02DC');
            _lgtMap.Add("trademark", '\u2122');
            _lgtMap.Add("two", '2');
            _lgtMap.Add("twosuperior", '\u00B2');
            _lgtMap.Add("u", 'u');
            _lgtMap.Add("uacute", '\u00FA');
            _lgtMap.Add("ucircumflex", '\u00FB');
            _lgtMap.Add("udieresis", '\u00FC');
            _lgtMap.Add("ugrave", '\u00F9');
            _lgtMap.Add("underscore", '_');
            _lgtMap.Add("v", 'v');
            _lgtMap.Add("w", 'w');
            _lgtMap.Add("x", 'x');
            _lgtMap.Add("y", 'y');
            _lgtMap.Add("yacute", '\u00FD');
            _lgtMap.Add("ydieresis", '\u00FF');
            _lgtMap.Add("yen", '\u00A5');
            _lgtMap.Add("z", 'z');
            _lgtMap.Add("zcaron", '\u017E');
            _lgtMap.Add("zero", '0');

            // The names from here on extend the list above; each must still be new, since a clash
            // with any earlier key makes Add throw.
            _lgtMap.Add("alpha", '\u03B1');
            _lgtMap.Add("arrowdown", '\u2193');
            _lgtMap.Add("arrowleft", '\u2190');
            _lgtMap.Add("arrowright", '\u2192');
            _lgtMap.Add("arrowup", '\u2191');
            _lgtMap.Add("beta", '\u03B2');
            _lgtMap.Add("delta", '\u03B4');
            _lgtMap.Add("eta", '\u03B7');
            _lgtMap.Add("euro", '\u20AC');
            _lgtMap.Add("infinity", '\u221E');
            _lgtMap.Add("integral", '\u222B');
            _lgtMap.Add("kappa", '\u03BA');
            _lgtMap.Add("lambda", '\u03BB');
            _lgtMap.Add("nonbreakingspace", '\u00A0');
            _lgtMap.Add("nu", '\u03BD');
            _lgtMap.Add("omega", '\u03C9');
            _lgtMap.Add("omicron", 'ο');
            _lgtMap.Add("peseta", '\u20A7');
            _lgtMap.Add("phi", '\u03C6');
            _lgtMap.Add("pi", '\u03C0');
            _lgtMap.Add("quotedblmonospace", '\uFF02');
            _lgtMap.Add("quotedblprime", '\u301E');
            _lgtMap.Add("quotedblprimereversed", '\u301D');
            _lgtMap.Add("rho", '\u03C1');
            _lgtMap.Add("sigma", '\u03C3');
            _lgtMap.Add("theta", '\u03B8');
            _lgtMap.Add("xi", 'ξ');
            _lgtMap.Add("zeta", '\u03B6');
        }

        /// <summary>
        /// The encoding of a font: its base font name, its named encoding or base encoding with
        /// /Differences, and its /ToUnicode map (ported from the phone viewer's twin).
        /// </summary>
        public PdfEncoding(PdfObject fontObject)
        {
            // Set before the null check, so even a missing font object or one without a dictionary
            // leaves the base font as an empty string, never null.
            _baseFont = string.Empty;
            if (fontObject == null || fontObject.Dictionary == null)
            {
                // Returning here leaves _fontEncoding, _differences and _toUnicodes null, so this
                // instance carries no encoding data at all.
                return;
            }

            // The as cast gives null for any value that is not a string, so a missing or
            // non-string /BaseFont leaves the name empty.
            var bf = fontObject.GetValue("/BaseFont") as string;
            if (bf != null)
            {
                // Substring(1) drops the first character, the leading slash of the PDF name, so
                // '/Helvetica' is stored as 'Helvetica'.
                _baseFont = bf.Substring(1);
                int i;
                // a generated name such as F12 stands for the descendant font's
                if (_baseFont.StartsWith("F") && int.TryParse(_baseFont.Substring(1), out i))
                {
                    // Reached only when the stripped name is 'F' followed by text that
                    // int.TryParse accepts. 'F12' qualifies, while 'F' alone (empty rest) or 'Foo'
                    // does not, and those keep their own name.
                    var fonts = PdfObject.AsList(fontObject.GetValue("/DescendantFonts"));
                    if (fonts != null)
                    {
                        // Every descendant with a string /BaseFont overwrites _baseFont, so with
                        // several descendants the last one wins. Entries that are not PdfObject
                        // are skipped, and if none qualifies, the generated name such as 'F12'
                        // stays.
                        foreach (var f in fonts)
                        {
                            var descendant = f as PdfObject;
                            bf = descendant != null ? descendant.GetValue("/BaseFont") as string : null;
                            if (bf != null)
                            {
                                _baseFont = bf.Substring(1);
                            }
                        }
                    }
                }
            }

            var encoding = fontObject.GetValue("/Encoding");
            // A name given directly is stored as is, slash included, unlike the base font name,
            // and is handed to SetEncoding at once.
            if (encoding is string)
            {
                _fontEncoding = (string)encoding;
                SetEncoding(_fontEncoding);
            }
            else if (encoding != null)
            {
                // Any non-string value is tried as a dictionary; if AsDict returns null, the entry
                // is ignored and no encoding fields are set.
                var dict = PdfObject.AsDict(encoding);
                if (dict != null)
                {
                    object value;
                    // /BaseEncoding counts only when it is a string; otherwise _fontEncoding stays
                    // null and SetEncoding is not called, though /Differences below is still read.
                    if (dict.TryGetValue("/BaseEncoding", out value) && value is string)
                    {
                        _fontEncoding = (string)value;
                        SetEncoding(_fontEncoding);
                    }
                    var diff = dict.TryGetValue("/Differences", out value) ? PdfObject.AsList(value) : null;
                    // A missing or empty /Differences array leaves _differences null rather than
                    // an empty map.
                    if (diff != null && diff.Count > 0)
                    {
                        // a number gives the code of the next name; each name takes the next code
                        int code = 0;
                        _differences = new Dictionary<int, string>();
                        // Worked example: [32 /space /exclam 65 /A] maps 32 to 'space', 33 to
                        // 'exclam' and 65 to 'A'. Since code starts at 0, names before the first
                        // number take codes 0, 1 and so on.
                        foreach (var o in diff)
                        {
                            var item = o.ToString();
                            // A name must be longer than the slash alone; a bare '/' falls to the
                            // number branch.
                            if (item.Length > 1 && item[0] == '/')
                            {
                                // Post-increment stores the name under the current code and then
                                // advances it; a code reached twice keeps the later name.
                                _differences[code++] = item.Substring(1);
                            }
                            else
                            {
                                // int.TryParse sets code to 0 when the text is not an integer, so
                                // any entry that is neither a name nor a number restarts numbering
                                // at 0.
                                int.TryParse(item, out code);
                            }
                        }
                    }
                }
            }

            // Only a /ToUnicode value that is a PdfObject is read. _toUnicodes is created just
            // before its stream bytes reach InitUnicodeMap through a MemoryStream, so it stays
            // null for fonts without such a stream.
            var toUnicode = fontObject.GetValue("/ToUnicode") as PdfObject;
            if (toUnicode != null)
            {
                _toUnicodes = new List<ToUnicode>();
                InitUnicodeMap(new System.IO.MemoryStream(toUnicode.GetStreamData()));
            }
        }

        //toUnicodes: tables of characters from external file
        private List<ToUnicode> _toUnicodes;
        //differences: differences from the encoding font, mapping from char im document to internal names
        private Dictionary<int, string> _differences;
        //font encoding: name of encoding: macroman, etc
        private string _fontEncoding;
        //base font: font used in the document
        private string _baseFont;

        //Flag if document encoding is Identity
        private bool isIdentity;
    }
}
