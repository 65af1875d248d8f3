using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Text;

#if FENNORA
namespace FennoRa.PdfViewer
#else
namespace C1.Phone.PdfViewer
#endif
{
    /// <summary>
    /// Text state for one run, holding the current character, word, scale, leading, size, render
    /// mode and rise values plus the text and line matrices, and the font object used to decode and
    /// measure glyphs.
    /// </summary>
    internal class TextState
    {
        /// <summary>
        /// Text blocks are laid out at this size and scaled back down by the render transform, so a
        /// 12-unit font ends up with a scale factor of 12/1000.
        /// </summary>
        public const double FontFactor = 1000;
        private static Dictionary<string, string> _fonts;

        public TextState()
        {
            // Horizontal scaling is a percentage, and 100 leaves glyph widths unscaled.
            this.Th = 100;
        }

        public double Tc { get; set; }
        public double Tw { get; set; }
        public double Th { get; set; }
        public double Tl { get; set; }
        public double Tfs { get; set; }
        public int Tr { get; set; }
        public double Trise { get; set; }
        public Matrix Tm { get; set; }
        public Matrix Tlm { get; set; }
        public double Offset { get; set; }

        public PdfObject FontObject { get; set; }

        public string GetString(byte[] bytes)
        {
            if (this.FontObject == null)
            {
                return PdfEncoding.GetString(bytes);
            }

            return this.FontObject.Parser.DecodeString(bytes, this.FontObject);
        }

        public TextBlock GetTextBlock()
        {
            TextBlock textBlock = new TextBlock();
            textBlock.Style = null;
            textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            textBlock.VerticalAlignment = System.Windows.VerticalAlignment.Top;

            if (this.FontObject != null)
            {
                // 1. Create text block.
                string baseFont = this.FontObject.GetString("/BaseFont");
                if (baseFont != null)
                {
                    // Drops the leading name marker character and turns the escaped space sequence
                    // back into a space.
                    baseFont = baseFont.Substring(1).Replace("#20", " ");
                    string fullBaseFont = baseFont;

                    // Weight and style are guessed from substrings of the full name, so
                    // "Arial-BoldItalic" comes out bold and italic. A "Demi" name is checked
                    // second, so it overrides Bold.
                    if (baseFont.Contains("Bold") || baseFont.Contains("-Bd") || baseFont.Contains("Gras"))
                    {
                        textBlock.FontWeight = System.Windows.FontWeights.Bold;
                    }

                    if (baseFont.Contains("Demi"))
                    {
                        textBlock.FontWeight = System.Windows.FontWeights.SemiBold;
                    }

                    if (baseFont.Contains("Italic") || baseFont.Contains("-It") || baseFont.Contains("Oblique") || baseFont.Contains("-Ob") || baseFont.Contains("Italique"))
                    {
                        textBlock.FontStyle = System.Windows.FontStyles.Italic;
                    }

                    // Drops a subset prefix ending in '+', so "ABCDEF+Arial" becomes "Arial".
                    int index = baseFont.IndexOf('+');
                    if (index > -1)
                    {
                        baseFont = baseFont.Substring(index + 1);
                    }

                    string[] list = baseFont.Split(new char[] { ',' });
                    string fontName = list[0].Trim();
                    string fontFamily = this.GetFontFamily(fontName);

                    if (fontFamily != null)
                    {
                        fontFamily = fontFamily + ",";
                    }
                    else
                    {
                        fontFamily = "";
                    }

                    // Builds a comma-separated fallback list: the bare name, the full base font
                    // name, any matched system family, then the part before the first '-'.
                    GetEmbeddedFont(fontName + "," + fullBaseFont + "," + fontFamily + fontName.Split(new char[] { '-' })[0], textBlock, FontObject.Parser);
                    // Reading BaselineOffset forces the font to load, so a bad embedded font fails
                    // here. If it does, FontSource is cleared so the fallback family names are
                    // used, and the error is reported if a handler is set.
                    try
                    {
                        var v = textBlock.BaselineOffset;
                    }
                    catch (Exception e)
                    {
                        textBlock.SetFontSource(null);
                        if (this.FontObject != null && this.FontObject.Parser != null && this.FontObject.Parser.ParsingErrorAction != null)
                        {
                            this.FontObject.Parser.ParsingErrorAction(this, new ParsingErrorEventArgs(e));
                        }
                    }
                }
            }

            // 2. Adjust text position and font size.
            textBlock.FontSize = FontFactor;
            // Left unscaled by defaultFontSize, so the transform divides by FontFactor to match
            // FontSize.
            textBlock.RenderTransform = GetRenderTransform();

            // 3. Return TextBlock object.
            return textBlock;
        }

        /// <summary>
        /// Returns the first entry when /DescendantFonts is an array, otherwise the value itself
        /// when it is an object reference. Returns null if neither applies.
        /// </summary>
        internal static PdfObject GetDescendantFonts (PdfObject FontObject)
        {
            PdfObject FontDescriptor = null;
            List<object> DescendantFonts = FontObject.GetValue("/DescendantFonts") as List<object>;
            if (DescendantFonts != null && DescendantFonts.Count > 0)
            {
                FontDescriptor = DescendantFonts[0] as PdfObject;
            }
            else
	        {
                FontDescriptor = FontObject.GetValue("/DescendantFonts") as PdfObject;
	        }
            return FontDescriptor;
        }

        internal static Dictionary<string, object> GetCIDSystemInfo(PdfObject FontObject)
        {
            Dictionary<string, object> CIDSystemInfo = FontObject.GetValue("/CIDSystemInfo") as Dictionary<string, object>;
            // Falls back to the first element of the font's content list when /CIDSystemInfo is
            // not set directly.
            if (CIDSystemInfo == null && FontObject.Content is List<object> && (FontObject.Content as List<object>)[0] is PdfObject)
            {
                object cidinfo = ((FontObject.Content as List<object>)[0] as PdfObject).GetValue("/CIDSystemInfo");
                if (cidinfo != null && cidinfo is PdfObject)
                {
                    CIDSystemInfo = ((PdfObject)cidinfo).Content as Dictionary<string, object>;
                }
            }
            return CIDSystemInfo;
        }

        /// <summary>
        /// Results are cached in the parser per font object, so each font is parsed only once.
        /// Returns null, and caches nothing, when there is neither /Widths nor a descendant font.
        /// </summary>
        internal FontWidths CreateFontWidths(PdfObject FontObject)
        {
            if (this.FontObject.Parser.FontWidths.ContainsKey(FontObject))
            {
                return this.FontObject.Parser.FontWidths[FontObject];
            }

            int FirstIndex = -1;
            int DefaultWidth = -1;
            Dictionary<int, double> DicCharIndexWidth = null;
            var Widths = FontObject.GetValue("/Widths") as List<object>;
            if (Widths == null)
            {
                PdfObject WidthFont = FontObject.GetValue("/Widths") as PdfObject;
                if (WidthFont != null)
                {
                    Widths = WidthFont.Content as List<object>;
                }
            }

            if (Widths == null)
            {
                PdfObject DescendantFont = GetDescendantFonts(FontObject);

                if (DescendantFont == null)
                {
                    return null;
                }

                List<object> W = null;
                object DW = null;
                if (DescendantFont.Content is List<object>)
                {
                    List<object> DescendantFonts = DescendantFont.Content as List<object>;
                    if (DescendantFonts.Count > 0)
                    {
                        PdfObject font = DescendantFonts[0] as PdfObject;
                        W = font.GetList("/W");
                        if (W == null)
                        {
                            PdfObject FWIDTH = font.GetValue("/W") as PdfObject;
                            if (FWIDTH != null)
                            {
                                W = FWIDTH.Content as List<object>;
                            }
                        }

                        DW = font.GetValue("/DW");
                    }
                }
                else
                {
                    W = DescendantFont.GetValue("/W") as List<object>;
                    DW = DescendantFont.GetValue("/DW");
                }

                if (DW != null)
                {
                    DefaultWidth = int.Parse(DW.ToString());
                }

                if (W != null)
                {
                    FirstIndex = int.Parse(W[0].ToString());
                    // A three-number /W array is treated as one range: the last value fills every
                    // code from 0 to the second number, capped at 65535. For example, "0 2 500"
                    // gives codes 0, 1 and 2 a width of 500.
                    if (W.Count == 3 && W[0] is string && W[1] is string && W[2] is string)
                    {
                        int first = 0;
                        int second = Math.Min(int.Parse(W[1].ToString()), ushort.MaxValue);
                        List<object> widths = new List<object>();
                        widths.Add(first.ToString());
                        List<object> wdths = new List<object>();
                        widths.Add(wdths);
                        for (int i = 0; i <= second; i++)
                        {
                            wdths.Add(W[2].ToString());
                        }
                        Widths = widths;
                    }
                    else
                    {
                        List<object> lst = new List<object>();

                        for (int i = 0; i < W.Count; i++)
                        {
                            // /W entries come in two forms: "start [w1 w2 ...]" or "first last w".
                            // Each form is rewritten into the start-plus-list shape that
                            // GetDicWidth expects.
                            if (i + 1 < W.Count && W[i] is string && W[i + 1] is List<object>)
                            {
                                lst.Add(W[i]);
                                lst.Add(W[i + 1]);
                                i = i + 1;
                            }
                            else if (i + 2 < W.Count && W[i] is string && W[i + 1] is string && W[i + 2] is string)
                            {
                                int rangeFirst = int.Parse(W[i].ToString());
                                int rangeLast = int.Parse(W[i + 1].ToString());
                                // Ranges outside 0..65535 are skipped, but the three tokens are
                                // still consumed.
                                if (rangeFirst >= 0 && rangeLast <= ushort.MaxValue)
                                {
                                    List<object> wdth = new List<object>();
                                    lst.Add(W[i]);
                                    for (int j = rangeFirst; j <= rangeLast; j++)
                                    {
                                        wdth.Add(W[i + 2]);
                                    }
                                    lst.Add(wdth);
                                }
                                i = i + 2;
                            }
                        }
                        Widths = lst;
                    }
                }
            }
            else
            {
                FirstIndex = int.Parse(FontObject.GetValue("/FirstChar").ToString());
                // A simple font's /Widths list starts at /FirstChar, so it is wrapped in the same
                // start-plus-list shape as the CID form.
                Widths = new List<object> { FirstIndex.ToString(), Widths };

                object mw = FontObject.GetValue("/MissingWidth");
                if (mw != null)
                {
                    DefaultWidth = int.Parse(mw.ToString());
                }
            }

            if (Widths != null)
            {
                DicCharIndexWidth = GetDicWidth(Widths);
            }

            FontWidths fw = new FontWidths();
            fw.DicCharIndexWidth = DicCharIndexWidth;
            fw.Widths = Widths;
            fw.FirstIndex = FirstIndex;
            fw.DefaultWidth = DefaultWidth;

            this.FontObject.Parser.FontWidths.Add(FontObject, fw);
            return fw;
        }

        /// <summary>
        /// Walks the alternating start/list shape, numbering the widths in each list from the start
        /// value that comes before it. For example, "32" followed by [250 333] maps 32 to 250 and
        /// 33 to 333. A repeated code throws, because Dictionary.Add rejects duplicate keys.
        /// </summary>
        private Dictionary<int, double> GetDicWidth(List<object> widths)
        {
            Dictionary<int, double> dicIndexWidth = new Dictionary<int, double>();
            int firstIndex = -1;
            for (int i = 0; i < widths.Count; i++)
            {
                object obj = widths[i];
                if (obj is string)
                {
                    firstIndex = int.Parse(obj.ToString());
                }
                else if (obj is List<object>)
                {
                    List<object> lstWidth = obj as List<object>;
                    foreach (object width in lstWidth)
                    {
                        double doubWidth = double.Parse(width.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                        dicIndexWidth.Add(firstIndex, doubWidth);
                        firstIndex++;
                    }
                }
            }
            return dicIndexWidth;
        }

        public TextBox GetTextBox()
        {
            TextBox textBox = new TextBox();
            textBox.Style = null;
            textBox.Margin = new Thickness(0);
            textBox.Padding = new Thickness(0);
            textBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;

            // Without a positive size the text box keeps its default font size.
            if (this.Tfs > 0)
            {
                textBox.FontSize = this.Tfs;
            }

            return textBox;
        }

        public TextState Clone()
        {
            // Shallow copy. The Tm and Tlm matrices are value types and are copied, while
            // FontObject stays shared with the source.
            TextState ret = (TextState)this.MemberwiseClone();

            return ret;
        }

        internal bool IsVerticalEncoding()
        {
            if (this.FontObject == null)
            {
                return false;
            }

            var o = this.FontObject.GetValue("/Encoding");
            if (o == null)
            {
                return false;
            }

            var s = o as string;
            if (s == null)
            {
                return false;
            }

            // Vertical CMap names end in "V", for example Identity-V.
            return s.EndsWith("V");
        }

        /// <summary>
        /// Builds the glyph space to page transform: horizontal scale times size, y flipped,
        /// baseline moved down by the size plus rise, and the run offset applied along the writing
        /// direction. Then the result is divided by the layout font size and multiplied by Tm.
        /// </summary>
        internal Transform GetRenderTransform(double defaultFontSize = 0)
        {
            Matrix tm;
            tm = new Matrix();
            tm.M11 = this.Tfs * (this.Th / 100);
            tm.M22 = -this.Tfs;
            tm.OffsetY = this.Tfs + this.Trise;
            if (IsVerticalEncoding())
            {
                // In vertical writing the offset moves the glyph along y and replaces the baseline
                // shift, instead of moving it along x.
                tm.OffsetY = Offset * tm.M22;
            }
            else
            {
                tm.OffsetX += Offset * tm.M11;
            }

            if (defaultFontSize > 0)
            {
                tm.M11 /= defaultFontSize;
                tm.M22 /= defaultFontSize;
            }
            else
            {
                tm.M11 /= FontFactor;
                tm.M22 /= FontFactor;
            }

            // Order matters: the glyph matrix is applied first and Tm second.
            tm = Util.AppendMatrix(tm, this.Tm);

            return new MatrixTransform() { Matrix = tm };
        }

        /// <summary>
        /// Strips the style suffixes from a hyphenated name and maps it to a known family name. The
        /// longer suffixes are removed first so that "-Bold" does not leave "Italic" behind. The
        /// lookup tries an exact key, then a key whose compacted form matches, then a substring
        /// match either way. Returns null if nothing matches.
        /// </summary>
        private string GetFontFamily(string ff)
        {
            if (ff.IndexOf('-') > -1)
            {
                ff = ff.Replace("-BoldItalic", string.Empty);
                ff = ff.Replace("-BoldOblique", string.Empty);
                ff = ff.Replace("-Bold", string.Empty);
                ff = ff.Replace("-Bd", string.Empty);
                ff = ff.Replace("-Gras", string.Empty);
                ff = ff.Replace("-Demi", string.Empty);
                ff = ff.Replace("-Italic", string.Empty);
                ff = ff.Replace("-Italique", string.Empty);
                ff = ff.Replace("-It", string.Empty);
                ff = ff.Replace("-Oblique", string.Empty);
                ff = ff.Replace("-Ob", string.Empty);
                ff = ff.Replace('-', ' ');
            }

            if (ff.Contains("Times"))
            {
                return "Times New Roman";
            }

            if (ff.Contains("Helvetica"))
            {
                return ff.Replace("Helvetica", "Arial");
            }

            var fonts = this.GetFonts();
            if (fonts.ContainsKey(ff))
            {
                return ff;
            }

            foreach (var key in fonts.Keys)
            {
                if (fonts[key] == ff)
                {
                    return key;
                }
            }

            foreach (var key in fonts.Keys)
            {
                if (ff.Contains(fonts[key]) || fonts[key].Contains(ff))
                {
                    return key;
                }
            }

            return null;
        }

        /// <summary>
        /// Known family names, matched case-insensitively, each mapped to its name with spaces
        /// removed, so a PDF name like "TimesNewRoman" can find its family. The table is built once
        /// and held in a static field.
        /// </summary>
        private Dictionary<string, string> GetFonts()
        {
            if (_fonts == null)
            {
                _fonts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                string fonts = "Arial,Arial Black,Comic Sans MS,Courier New,Georgia,Lucida Grande,Lucida Grande Unicode,Times New Roman,Trebuchet MS,Verdana,Batang,BatangChe,DFKai-SB,Dotum,DutumChe,FangSong,GulimChe,Gungsuh,GungsuhChe,KaiTi,Malgun Gothic,Meiryo,Microsoft JhengHei,Microsoft YaHei,MingLiU,MingLiu_HKSCS,MingLiu_HKSCS-ExtB,MingLiu-ExtB,MS Gothic,MS Mincho,MS PGothic,MS PMincho,MS UI Gothic,NSimSun,NSimSun-18030,PMingLiU,PMingLiu-ExtB,SimHei,SimSun,SimSun-18030,SimSun-ExtB,Wingdings";
                foreach (var f in fonts.Split(new char[] { ',' }))
                {
                    _fonts[f] = f.Replace(" ", string.Empty);
                }
            }

            return _fonts;
        }

        /// <summary>
        /// Wraps an embedded font program and the family name used to select it. If the stream
        /// cannot be read, only the family name is used.
        /// </summary>
        internal class EmbeddedFont
        {
            private FontSource _fontSource;
            private FontFamily _fontFamily;

            public EmbeddedFont(string fontName, int fontID, PdfObject fontFile)
            {
                if (fontFile != null)
                {
                    try
                    {
                        var bytes = fontFile.GetStreamData();
                        _fontSource = new FontSource(new MemoryStream(bytes));
                        // Puts the font's own English family name in front of the candidates, so
                        // the FontSource lookup can find the family inside the stream.
                        fontName = AddFontSourceName(fontName, bytes);
                    }
                    catch (Exception e)
                    {
                        if (fontFile != null && fontFile.Parser != null && fontFile.Parser.ParsingErrorAction != null)
                        {
                            fontFile.Parser.ParsingErrorAction(this, new ParsingErrorEventArgs(e));
                        }
                    }
                }

                _fontFamily = new FontFamily(fontName);
            }

            private static string[] _excludeFontType = new string[] { "GIFJLM+Webdings" };
            private static string[] _excludeForDefaultFont = new string[] { "PalatinoLinotype" };

            /// <summary>
            /// Names in the first list get the Segoe UI family with no font source. Names in the
            /// second list keep their family but skip the embedded font source.
            /// </summary>
            public void Apply(TextBlock tb)
            {
                for (int i = 0; i < _excludeForDefaultFont.Length; i++)
                {
                    if (_fontFamily.Source.Contains(_excludeForDefaultFont[i]))
                    {
                        tb.FontFamily = new FontFamily("Segoe UI");
                        return;
                    }
                }
                tb.FontFamily = _fontFamily;

                for (int i = 0; i < _excludeFontType.Length; i++)
                {
                    if (_fontFamily.Source.Contains(_excludeFontType[i]))
                    {
                        return;
                    }
                }
                tb.SetFontSource(_fontSource);
            }
        }

        private bool GetEmbeddedFont(string fontName, TextBlock tb, PdfParser parser)
        {
            // The cache key is the hash of the name list together with the weight and style, so
            // the same name in bold and in regular gets separate entries.
            int fontID = string.Format("{0}:{1}:{2}", fontName, tb.FontWeight, tb.FontStyle).GetHashCode();
            EmbeddedFont embeddedFont = null;
            if (!parser._embeddedFonts.TryGetValue(fontID, out embeddedFont))
            {
                embeddedFont = GetEmbeddedFont(fontName, fontID);
                if (embeddedFont != null)
                {
                    parser._embeddedFonts[fontID] = embeddedFont;
                }
            }

            if (embeddedFont != null)
            {
                embeddedFont.Apply(tb);
            }

            return embeddedFont != null;
        }

        /// <summary>
        /// Big-endian reads, because the values in font files are stored in big-endian order.
        /// </summary>
        private static int Read16(byte[] data, int offset)
        {
            return ((int)data[offset] << 8) |
                    (int)data[offset + 1];
        }

        private static int Read32(byte[] data, int offset)
        {
            return (Read16(data, offset) << 16) |
                    Read16(data, offset + 2);
        }

        private static string ReadTag(byte[] data, int offset, int count)
        {
            var buf = new StringBuilder(count);

            for (int i = 0; i < count; i++)
            {
                buf.Append((char)data[offset + i]);
            }

            return buf.ToString();
        }

        /// <summary>
        /// Reads the TrueType table directory, whose 16-byte records start at offset 12, finds the
        /// "name" table, and puts the first Unicode or Windows en-US family name (nameID 1) in
        /// front of fontName. Any other data, or an out-of-range offset, returns fontName
        /// unchanged.
        /// </summary>
        public static string AddFontSourceName(string fontName, byte[] data)
        {
            if (data == null || data.Length < 6)
            {
                return fontName;
            }

            var version = Read32(data, 0);
            if (version == 0x00010000)
            {
                var numberTables = Read16(data, 4);

                for (int i = 0; i < numberTables; i++)
                {
                    if (i * 16 + 12 + 16 > data.Length)
                    {
                        break;
                    }

                    var tag = ReadTag(data, i * 16 + 12, 4);
                    if (tag.Equals("name"))
                    {
                        var offset = Read32(data, i * 16 + 12 /* table records */ + 4 /* tag */ + 4 /* checkSum */);

                        if (offset < 0 || offset > data.Length - 6)
                        {
                            break;
                        }

                        // reference from https://www.microsoft.com/typography/otspec/name.htm
                        var numberRecords = Read16(data, offset + 2);
                        var stringOffset = Read16(data, offset + 4);

                        for (int j = 0; j < numberRecords; j++)
                        {
                            // Name records are 12 bytes each, after the 6-byte table header.
                            var entryOffset = offset + 12 * j + 6;
                            if (entryOffset + 12 > data.Length)
                            {
                                break;
                            }

                            var platformID = Read16(data, entryOffset);
                            var j_encodingID = Read16(data, entryOffset + 2);
                            var languageID = Read16(data, entryOffset + 4);
                            var nameID = Read16(data, entryOffset + 6);
                            var length = Read16(data, entryOffset + 8);
                            var stringOffsetForName = Read16(data, entryOffset + 10);

                            if (nameID == 1 && (platformID == 0 || platformID == 3) && languageID == 0x0409 /* 'en-US' */)
                            {
                                if (offset + stringOffset + stringOffsetForName + length > data.Length)
                                {
                                    break;
                                }
                                // Names on the Unicode and Windows platforms are stored as
                                // UTF-16BE.
                                var value = Encoding.BigEndianUnicode.GetString(data, offset + stringOffset + stringOffsetForName, length);

                                fontName = value.Trim(' ', '\0').Split(new char[] { '\n', '\r' })[0] + "," + fontName;

                                break;
                            }
                        }

                        break;
                    }
                }
            }

            return fontName;
        }

        /// <summary>
        /// The font descriptor is taken from the font itself or from its first descendant font that
        /// has one. The font program is taken from FontFile, then FontFile2, then FontFile3.
        /// </summary>
        private EmbeddedFont GetEmbeddedFont(string fontName, int fontID)
        {
            var FontDescriptor = this.FontObject.GetPdfObject("/FontDescriptor");
            if (FontDescriptor == null)
            {
                var DescendantFonts = (PdfObject.Dereference(this.FontObject.GetValue("/DescendantFonts")) as List<object>);
                if (DescendantFonts != null)
                {
                    foreach (var DescendantFont in DescendantFonts)
                    {
                        if (DescendantFont is PdfObject)
                        {
                            FontDescriptor = ((PdfObject)DescendantFont).GetPdfObject("/FontDescriptor");
                            if (FontDescriptor != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            var fontFile = (PdfObject)null;
            if (FontDescriptor != null)
            {
                fontFile = FontDescriptor.GetPdfObject("/FontFile") ??
                           FontDescriptor.GetPdfObject("/FontFile2") ??
                           FontDescriptor.GetPdfObject("/FontFile3");
            }

            return new EmbeddedFont(fontName, fontID, fontFile);
        }
    }
}
