/*
 * Extracts a PDF page's geometry and readable text. The constructor reads the page dictionary
 * once, fixing the media box, the offsets and the rotation. Text is extracted lazily on first read
 * of PageText. GetContent joins the /Contents stream(s) into one reader, GetPageText walks its
 * objects through the parser, tracking the current font, and HandleStringToken decodes each shown
 * string with that font. Inline images are consumed by ReadInlineImage so that their raw bytes are
 * not read as content tokens.
 */
namespace C1.Phone.PdfViewer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Windows;
    using C1.C1Zip;

    // represents a page in a PDF document, containing a content stream and resources.
    internal class PdfPage : PdfObjectWrapper
    {
        /// <summary>
        /// Page size in points; its width and height are swapped in the constructor when the page
        /// is rotated by 90 or 270 degrees.
        /// </summary>
        private Rect _mediaBox;
        private string _pageText;
        /// <summary>
        /// Rotation in degrees, normalised by the constructor to the range 0..360.
        /// </summary>
        private double _rotate;
        private int _pageIndex;
        /// <summary>
        /// These three fields carry text-extraction state between operators: whether a BT block is
        /// open, and the font and operand of the last text-showing operator. All three are reset at
        /// each ET.
        /// </summary>
        private bool _isStartText;
        private PdfObject _prePdfObject;
        private object _preToken;

        public int PageIndex 
        {
            get 
            {
                return this._pageIndex;
            }
        }
        public Rect PageRectangle
        {
            get
            {
                return this._mediaBox;
            }
        }
        public double Rotate 
        {
            get
            {
                return this._rotate;
            }
        }
        public string PageText
        {
            get
            {
                // Extracted once and cached, so later reads do not parse the content stream again.
                if (this._pageText == null)
                    this._pageText = GetPageText();
                return this._pageText;
            }
        }

        internal double XOffset
        {
            get;
            private set;
        }
        internal double YOffset
        {
            get;
            private set;
        }

        internal PdfPage(PdfObject page, List<object> defaultMediaBox, int index)
        {
            PdfObject = page;
            this._pageIndex = index;

            // The box holds four numbers parsed as x, y, width and height; a page without its own
            // box uses the one passed in by the caller.
            List<object> box = page.GetList("/MediaBox");
            if (box == null)
            {
                // inherit from parent which should have a media box
                box = defaultMediaBox;
            }

            try
            {
                // Any failure here, from parsing a value or from building the rectangle, leaves an
                // empty rectangle, which the next block replaces.
                _mediaBox = new Rect(Util.ParseDouble(box[0]), Util.ParseDouble(box[1]), Util.ParseDouble(box[2]), Util.ParseDouble(box[3]));
            }
            catch
            {
                _mediaBox = Rect.Empty;
            }

            if (_mediaBox.IsEmpty)
            {
                // default to A4
                _mediaBox = new Rect(0, 0, 595.3, 841.9);
                // The offsets move the page origin to the box's first corner, e.g. a box starting
                // at 10 20 gives XOffset -10 and YOffset -20. If the values can't be parsed, both
                // stay 0.
                try
                {
                    double x = -Util.ParseDouble(box[0]);
                    YOffset = -Util.ParseDouble(box[1]);
                    XOffset = x;
                }
                catch
                {
                }
            }
            object value = page.GetValue("/Rotate");
            // Rotation is applied only when /Rotate is a parsable number string; otherwise _rotate
            // stays 0.
            if (value is string && double.TryParse((string)value, out _rotate))
            {
                // Brings the angle into 0..360, e.g. -90 becomes 270 and 450 becomes 90; 360 is
                // left as it is.
                while (_rotate < 0)
                    _rotate += 360;
                while (_rotate > 360)
                    _rotate -= 360;

                // Only odd multiples of 90 swap the sides: 90/90 is 1 and 270/90 is 3, so both
                // swap, while 180 gives 2 and 45 gives 0.5, so neither does.
                if (_rotate / 90 % 2 == 1)
                    _mediaBox = new Rect(_mediaBox.Y, _mediaBox.X, _mediaBox.Height, _mediaBox.Width);
            }
        }

        internal BinaryReader GetContent()
        {
            object content = PdfObject.GetValue("/Contents");
            byte[] bytes;
            // A content stream that can't be read is reported through the parser's error callback
            // if one is set, and the page then yields an empty reader instead of throwing.
            try
            {
                bytes = GetContentData(content);
            }
            catch (Exception exception)
            {
                if (null != Parser && null != Parser.ParsingErrorAction)
                    Parser.ParsingErrorAction(this, new ParsingErrorEventArgs(exception));

                bytes = new byte[0];
            }
            MemoryStream ms = new MemoryStream(bytes);
            return new BinaryReader(ms, Encoding.Default);
        }

        internal PdfObject GetFont(string fontKey)
        {
            // Font keys are looked up in the page's /Font resource dictionary; null is returned
            // when there is no such dictionary, no such key, or the entry is not a PdfObject.
            var fonts = PdfObject.GetResource("/Font");
            if (null == fonts)
                return null;
            object objFont;
            fonts.TryGetValue(fontKey, out objFont);
            return objFont as PdfObject;
        }

        private string GetPageText()
        {
            StringBuilder sb = new StringBuilder();
            bool isCharsAdjustment = false;
            using (BinaryReader br = GetContent())
            {
                // token is the object read just before the current one, and preToken the one
                // before that. When an operator arrives, token is its last operand. For "/F1 12
                // Tf", preToken is "/F1", and that is why Tf looks up the font from preToken.
                object token = null;
                object preToken = null;
                Stack<PdfObject> fontObjectStack = new Stack<PdfObject>();
                PdfObject fontObject = null;
                object o;

                // Operators are checked before the shift at the end of the loop, so the operator
                // itself becomes token only after it has been handled.
                while ((o = this.Parser.GetObject(br)) != null)
                {
                    if (o is string && PdfParser.Operators.ContainsKey(o.ToString()))
                    {
                        switch (o.ToString())
                        {
                            case "TD":
                                isCharsAdjustment = true;
                                break;
                            // The current font is saved on q and restored on Q. Font changes
                            // inside a q/Q pair are undone on exit, and a Q with nothing saved
                            // keeps the current font.
                            case "q":
                                if (null != fontObject)
                                    fontObjectStack.Push(fontObject);
                                break;
                            case "Q":
                                if (fontObjectStack.Count > 0)
                                    fontObject = fontObjectStack.Pop();
                                break;
                            case "Tf":
                                if (null != preToken)
                                    fontObject = GetFont(preToken.ToString());
                                break;
                            case "BT":
                                _isStartText = true;
                                break;
                            case "ET":
                                // A space marks the end of each text block, so words from
                                // neighbouring blocks don't run together.
                                sb.Append(' ');
                                _isStartText = false;
                                isCharsAdjustment = false;
                                _prePdfObject = null;
                                _preToken = null;
                                break;
                            case "Tj": // show text, like TextShow
                            case "TJ": // show text allowing individual glyph positioning
                            case "'": // move to next line and show text
                            case "\"": // set word and character spacing, move to next line and show text
                                {
                                    // Because some PDF begin text twice,
                                    // so should avoid the issue of the same text was repeated.
                                    if (_isStartText && null != _prePdfObject && null != _preToken
                                        && null != fontObject && _prePdfObject == fontObject
                                        && _preToken is byte[] && token is byte[]
                                        && IsEqualBytes(_preToken as byte[], token as byte[]))
                                    {
                                        // A repeat is skipped only after a TD in the same text
                                        // block. Without a TD, or when the operand is a TJ array
                                        // rather than a byte string, the text is appended again.
                                        if (isCharsAdjustment)
                                            break;
                                    }

                                    HandleStringToken(sb, fontObject, token);

                                    _prePdfObject = fontObject;
                                    _preToken = token;

                                }
                                break;
                            case "BI":
                                // Reading the image here moves the reader past the binary image
                                // data, which would otherwise be tokenised as content. The
                                // returned object is not kept.
                                ReadInlineImage(br);
                                break;
                            default:
                                break;
                        }
                    }
                    preToken = token;
                    token = o;
                }
            }
            return sb.ToString();
        }

        internal bool IsEqualBytes(byte[] bytes1, byte[] bytes2)
        {
            if (bytes1 == null || bytes2 == null)
                return true;
            if (bytes1.Length != bytes2.Length)
                return false;
            for (int x = 0; x < bytes1.Length; x++)
            {
                if (bytes1[x] != bytes2[x])
                    return false;
            }
            return true;
        }

        public PdfObject ReadInlineImage(BinaryReader br)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            string key;
            // Key/value pairs are read until a token that doesn't start with "/", the image-data
            // marker, which is consumed by this check.
            while ((key = Parser.GetToken(br)).StartsWith("/"))
            {
                object value = Parser.GetObject(br);
                dict[key] = value;
            }

            object val;
            byte[] buffer = null;

            // Both the full key names and their abbreviated inline forms (/W, /H, /BPC, /CS and
            // others) are accepted.
            if (!(dict.TryGetValue("/Filter", out val) || dict.TryGetValue("/F", out val)))
            {
                // simple case - no filters and uncompressed
                if (!(dict.TryGetValue("/Width", out val)))
                    dict.TryGetValue("/W", out val);
                // Width and height must be present; if both forms of a key are missing, val is
                // null and int.Parse throws.
                int width = int.Parse((string)val);

                if (!(dict.TryGetValue("/Height", out val)))
                    dict.TryGetValue("/H", out val);
                int height = int.Parse((string)val);

                int bpc = 8;
                if (dict.TryGetValue("/BitsPerComponent", out val) || dict.TryGetValue("/BPC", out val))
                {
                    bpc = int.Parse((string)val);
                }

                int samplesPerPixel = 1;
                if (dict.TryGetValue("/ColorSpace", out val) || dict.TryGetValue("/CS", out val))
                {
                    // Colour spaces ending in RGB count as three samples and CMYK as four. Every
                    // other colour space, an indexed array too, is read as one.
                    string cs = val as string;
                    if (cs != null && cs.EndsWith("RGB"))
                        samplesPerPixel = 3;
                    else if (cs != null && cs.EndsWith("CMYK"))
                        samplesPerPixel = 4;
                }

                if (width < 0 || height < 0 || bpc < 0)
                    PdfParser.Throw("Invalid inline image size");

                // the image data is part of the content stream, so it cannot be longer than what is left of it
                long available = Math.Max(0L, br.BaseStream.Length - br.BaseStream.Position);
                // Bytes per row are rounded up per component and then multiplied by the sample
                // count. For example, width 10 at 1 bit with RGB gives ((10+7)/8)*3 = 6 bytes, so
                // a height of 4 needs 24 bytes, limited to what remains in the stream.
                long lineBytes = (((long)width * bpc + 7) / 8) * samplesPerPixel;
                long size = lineBytes > available ? available : Math.Min(lineBytes * height, available);

                buffer = new byte[size];
                br.BaseStream.Read(buffer, 0, buffer.Length);
                // Reads the token that follows the image data.
                Parser.GetToken(br);
            }
            else
            {
                // /Filter may be a single name or an array of names, applied in array order.
                IEnumerable<object> filters = (val is string)
                    ? new string[] { val as string }
                    : (val as IEnumerable<object>);

                // With filters the length can't be computed, so the raw data is read up to the EI
                // marker.
                buffer = Parser.GetBuffer(br, "EI");
                Dictionary<string, object> dictDecode = null;
                if (dict.TryGetValue("/DecodeParms", out val) || dict.TryGetValue("/DP", out val))
                    dictDecode = val as Dictionary<string, object>;

                foreach (object oFilter in filters)
                {
                    switch ((string)oFilter)
                    {
                        case "/FlateDecode":
                        case "/Fl":
                            using (MemoryStream msf = new MemoryStream(buffer))
                            {
                                using (C1ZStreamReader sr = new C1ZStreamReader(msf))
                                {
                                    using (MemoryStream msSrc = new MemoryStream())
                                    {
                                        Util.CopyTo(sr, msSrc);
                                        buffer = msSrc.ToArray();
                                    }
                                }
                            }
                            // Decode parameters act here as a predictor, applied after
                            // decompression for Flate and LZW data.
                            if (null != dictDecode)
                                buffer = PdfObject.DecodePredictor(buffer, dictDecode);
                            break;
                        case "/ASCII85Decode":
                        case "/A85":
                            using (MemoryStream mse = new MemoryStream(buffer))
                            {
                                buffer = PdfObject.ASCII85Decode(mse);
                            }
                            break;
                        case "/LZW":
                        case "/LZWDecode":
                            LZWDecoder lzwDecoder = new LZWDecoder(Parser.ParsingErrorAction);
                            using (MemoryStream mso = new MemoryStream())
                            {
                                lzwDecoder.Decode(buffer, mso);
                                buffer = mso.ToArray();
                            }
                            if (null != dictDecode)
                                buffer = PdfObject.DecodePredictor(buffer, dictDecode);
                            break;
                        case "/CCF":
                            buffer = PdfObject.Decode((string)oFilter, dictDecode, buffer);
                            break;
                        case "/DCT":
                        // JPEG data stays encoded, as the comment below says; any filter not
                        // listed throws.
                        case "/DCTDecode":
                            // returning native data, so do nothing.
                            break;
                        default:
                            PdfParser.Throw("Unsupported filter in inline image");
                            break;
                    }
                }
            }

            if (null == buffer)
                return null;

            // The result is a stand-alone object with -1 numbers, holding the already-decoded
            // data. /Filter is removed so the data is not treated as needing that filter again,
            // and the object is marked as decrypted.
            PdfObject io = new PdfObject(Parser, -1, -1);
            dict.Remove("/Filter");
            io.Decrypted = true;
            io.Content = dict;
            io._streamData = buffer;
            return io;
        }

        void HandleStringToken(StringBuilder sb, PdfObject fontObject, object args)
        {
            string str = args as string;
            if (null != str)
            {
                // A stray closing delimiter passed as an operand adds no text.
                if (str.Equals(")") || str.Equals("]"))
                    return;
            }

            byte[] buff = args as byte[];
            if (null != buff)
            {
                sb.Append(Parser.DecodeString(buff, fontObject));
                return;
            }
            // A TJ operand is a list. Its byte strings are decoded with the current font,
            // parenthesised strings are unquoted, and other entries, such as spacing adjustments,
            // are skipped.
            List<object> list = args as List<object>;
            if (list == null)
                return;
            foreach (object arg in list)
            {
                buff = arg as byte[];
                if (null != buff)
                {
                    sb.Append(Parser.DecodeString(buff, fontObject));
                }
                else if (arg is string)
                {
                    str = arg as string;
                    if (str.StartsWith("("))
                        sb.Append(PdfParser.UnquoteString(str));
                }
            }
        }

        /// <summary>
        /// /Contents may be an array of stream references, a single stream, or an object whose
        /// content is such an array. Anything else yields an empty array.
        /// </summary>
        internal static byte[] GetContentData(object obj)
        {
            List<object> refs = obj as List<object>;
            if (null != refs)
                return GetContentDataFromList(refs);

            PdfObject pdfObject = obj as PdfObject;
            if (null != pdfObject)
            {
                var data = pdfObject.GetStreamData();
                if ((null != data) && (data.Length > 0))
                    return data;
                refs = pdfObject.Content as List<object>;
                if (null != refs)
                    return GetContentDataFromList(refs);
            }
            return new byte[0];
        }

        static byte[] GetContentDataFromList(List<object> refs)
        {
            // When streams are joined, a single space is placed between them, so that a token
            // ending one stream doesn't merge with the first token of the next. Streams with no
            // data are skipped and add no separator.
            byte[] blank = new byte[] { 32 };
            MemoryStream ms = new MemoryStream(); // don't need disposal for this class

            foreach (PdfObject io in refs)
            {
                byte[] bytes = io.GetStreamData();
                if (null != bytes)
                {
                    if (0 < ms.Position) // insert space between stream data
                        ms.Write(blank, 0, blank.Length);
                    ms.Write(bytes, 0, bytes.Length);
                }
            }
            return ms.ToArray();
        }
    }
}
