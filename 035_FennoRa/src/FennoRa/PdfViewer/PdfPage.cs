/*
 * Wraps one PDF page object: works out its media and crop rectangles and its rotation, and
 * extracts its text on demand. Text extraction reads the page's content bytes token by token
 * through Parser, follows the current font through q/Q and Tf, and decodes the operands of the
 * text-showing operators. It steps into Form XObjects and the appearance streams of signature
 * widgets. For each nested stream it temporarily swaps PdfObject, so that font and resource
 * lookups resolve against the nested object, and restores it afterwards. _contentChain records the
 * streams currently being read so that a stream reached again through itself is not re-entered,
 * and inline images are read past so their raw bytes are not tokenized as content.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Resources;
using C1.C1Zip;
using System.Security.Cryptography;
using System.Windows.Printing;
using System.Windows.Controls;

namespace FennoRa.PdfViewer
{
    internal class PdfPage : PdfObjectWrapper
    {
        /// <summary>
        /// Holds the crop box after any quarter-turn axis swap; returned as PageContentRectangle.
        /// </summary>
        private Rect _cropBox;
        private Rect _mediaBox;
        private string _pageText;
        private double _rotate;
        private int _pageIndex;
        /// <summary>
        /// These three fields are instance state shared by every nested stream read during one
        /// extraction, so an ET inside a form resets them for the caller too.
        /// </summary>
        private bool _isStartText;
        private PdfObject _prePdfObject;
        private object _preToken;
        /// <summary>
        /// Stack of form and appearance streams currently being read; a stream already on it is
        /// skipped, which stops self-referencing content from recursing without end.
        /// </summary>
        private readonly List<PdfObject> _contentChain = new List<PdfObject>();
        /// <summary>
        /// Rect(Point, Point) normalizes corner order, so [0 0 612 792] and [612 792 0 0] both give
        /// X=0, Y=0, Width=612, Height=792. A box with fewer than four entries, or with an
        /// unparseable entry, throws, and the catch below empties both boxes.
        /// </summary>
        internal PdfPage(PdfObject page, List<object> defaultMediaBox, int index)
        {
            this.PdfObject = page;
            _pageIndex = index;
            List<object> cropBox = page.GetList("/CropBox");
            List<object> mediaBox = page.GetList("/MediaBox");
            if (mediaBox == null)
                mediaBox = defaultMediaBox;
            if (cropBox == null)
                cropBox = mediaBox;
            // A failure in either box resets both, so a bad crop box also drops a good media box.
            try
            {
                _mediaBox = new Rect(
                    new Point(Util.ParseDouble(mediaBox[0]), Util.ParseDouble(mediaBox[1])),
                    new Point(Util.ParseDouble(mediaBox[2]), Util.ParseDouble(mediaBox[3])));
                _cropBox = new Rect(
                    new Point(Util.ParseDouble(cropBox[0]), Util.ParseDouble(cropBox[1])),
                    new Point(Util.ParseDouble(cropBox[2]), Util.ParseDouble(cropBox[3])));
            }
            catch
            {
                _mediaBox = Rect.Empty;
                _cropBox = Rect.Empty;
            }
            // A rectangle built from two points is never Rect.Empty, so this branch runs only when
            // parsing above threw.
            if (_mediaBox.IsEmpty)
            {
                _mediaBox = new Rect(0, 0, 595.3, 841.9);
                // x is kept in a local so that both offsets are set or neither is; a failure on
                // the second value leaves both at zero.
                try
                {
                    double x = -Util.ParseDouble(mediaBox[0]);
                    YOffset = -Util.ParseDouble(mediaBox[1]);
                    XOffset = x;
                }
                catch
                {
                }
                // The crop box is replaced as well, so both rectangles share the fixed fallback
                // size.
                _cropBox = _mediaBox;
            }
            // Rotate is applied only when the stored value is a string that parses as a double;
            // otherwise _rotate stays 0.
            object r = page.GetValue("/Rotate");
            if (r is string && double.TryParse((string)r, out _rotate))
            {
                // Normalizes into the range 0 to 360, with 360 itself kept; for example -90
                // becomes 270 and 450 becomes 90.
                while (_rotate < 0)
                    _rotate += 360;
                while (_rotate > 360)
                    _rotate -= 360;

                // Only exact odd multiples of 90 swap the axes: 90 gives 1 and 270 gives 3, both
                // odd, while 180 gives 0 and 45 gives 0.5. A 612 by 792 box rotated 90 becomes 792
                // by 612.
                if (((_rotate / 90) % 2) == 1)
                {
                    _mediaBox = new Rect(_mediaBox.Y, _mediaBox.X, _mediaBox.Height, _mediaBox.Width);
                    _cropBox = new Rect(_cropBox.Y, _cropBox.X, _cropBox.Height, _cropBox.Width);
                }
            }
        }

        public int PageIndex
        {
            get
            {
                return _pageIndex;
            }
        }

        public Rect PageContentRectangle
        {
            get
            {
                return _cropBox;
            }
        }

        public Rect PageRectangle
        {
            get
            {
                return _mediaBox;
            }
        }

        public double Rotate
        {
            get
            {
                return _rotate;
            }
        }

        /// <summary>
        /// Extracted once on first access and cached; GetPageText never returns null, so the cache
        /// is not refilled.
        /// </summary>
        public string PageText
        {
            get
            {
                if (_pageText == null)
                    _pageText = GetPageText();

                return _pageText;
            }
        }

        internal double XOffset { get; private set; }

        internal double YOffset { get; private set; }

        /// <summary>
        /// On a read failure the error is passed to Parser.ParsingErrorAction when one is set, and
        /// an empty stream is returned, so extraction then yields only annotation text.
        /// </summary>
        internal BinaryReader GetContent()
        {
            object content = PdfObject.GetValue("/Contents");
            byte[] bytes;
            try
            {
                bytes = GetContentData(content);
            }
            catch (Exception e)
            {
                if (Parser != null && Parser.ParsingErrorAction != null)
                    Parser.ParsingErrorAction(this, new ParsingErrorEventArgs(e));
                bytes = new byte[] { };
            }
            MemoryStream ms = new MemoryStream(bytes);
            return new BinaryReader(ms, Encoding.Default);
        }

        /// <summary>
        /// Looks up the font resource of whatever object PdfObject currently points at, so inside a
        /// form the form's own /Font entries are used. It returns null when there is no font
        /// dictionary, the key is missing or the entry is not a PdfObject.
        /// </summary>
        internal PdfObject GetFont(string fontKey)
        {
            var fonts = PdfObject.GetResource("/Font");
            if (fonts == null)
                return null;

            object font = null;
            fonts.TryGetValue(fontKey, out font);
            return font as PdfObject;
        }

        /// <summary>
        /// A supplied reader belongs to the caller and is not disposed here; without one, the
        /// page's own content reader is opened and disposed.
        /// </summary>
        private string GetPageText(BinaryReader _xObjectBr = null)
        {
            if (_xObjectBr != null)
                return GetPageTextByBr(_xObjectBr).ToString();
            using (var b = GetContent())
            {
                return GetPageTextByBr(b).ToString();
            }

        }

        /// <summary>
        /// Operators are dispatched; every other token is pushed onto stack as an operand, and only
        /// Do pops it. preToken is the token just before the current one and preOp the one before
        /// that. For "/F1 12 Tf", at Tf preToken is 12 and preOp is /F1, the font key. For "(abc)
        /// Tj", preToken is the string operand.
        /// </summary>
        private StringBuilder GetPageTextByBr(BinaryReader br)
        {
            StringBuilder sb = new StringBuilder();
            bool canAddEnd = false;
            Stack<object> stack = new Stack<object>();
            object preOp = null, preToken = null;
            Stack<PdfObject> stackFonts = new Stack<PdfObject>();
            PdfObject font = null;
            for (; ; )
            {
                object op = Parser.GetObject(br);
                if (op == null) break;
                if (op is string && PdfParser.Operators.ContainsKey(op.ToString()))
                {
                    switch (op.ToString())
                    {
                        case "TD":
                            canAddEnd = true;
                            break;
                        // The font is pushed only when one is set, so a q before any Tf saves
                        // nothing and its matching Q leaves font unchanged.
                        case "q":
                            if (font != null)
                                stackFonts.Push(font);
                            break;
                        case "Q":
                            if (stackFonts.Count > 0)
                            {
                                font = stackFonts.Pop();
                            }
                            break;
                        // The font key comes from preOp because the size operand sits between the
                        // key and Tf.
                        case "Tf":
                            if (preOp != null)
                            {
                                font = GetFont(preOp.ToString());
                            }
                            break;
                        case "BT":
                            _isStartText = true;
                            break;
                        case "ET":
                            _isStartText = false;
                            canAddEnd = false;
                            _prePdfObject = null;
                            _preToken = null;
                            break;
                        case "Tj":
                        case "TJ":
                        case "'":
                        case "\"":
                            #region  //解决部分pdf出现的字符重复的问题
                            // Suppresses a repeated show when, inside BT...ET, the previous shown
                            // operand and the current one are byte arrays with equal bytes, the
                            // font is the same instance, and a TD has occurred since the last ET.
                            // The break leaves the switch without decoding or updating
                            // _prePdfObject, but preOp and preToken still advance below.
                            if (_isStartText && _prePdfObject != null && _preToken != null && _prePdfObject == font && _preToken is byte[] && preToken is byte[] && IsEqualBytes(_preToken as byte[], preToken as byte[]))
                            {
                                if (canAddEnd)
                                    break;
                            }
                            #endregion
                            HandleStringToken(sb, font, preToken);
                            _prePdfObject = font;
                            _preToken = preToken;
                            break;
                        // The returned image object is discarded; the call is made to move the
                        // reader past the image data.
                        case "BI":
                            ReadInlineImage(br);
                            break;
                        case "Do":
                            // Each continue below skips the preOp and preToken update at the end
                            // of the loop, so a failed Do leaves them pointing at earlier tokens.
                            var resources = PdfObject.GetResource("/XObject");
                            if (resources == null)
                                continue;
                            if (stack.Count < 1)
                                continue;
                            PdfObject xObject = null;
                            // The name operand pushed just before Do is the XObject key.
                            string key = stack.Pop() as string;
                            object obj = null;
                            if (resources.TryGetValue(key, out obj))
                            {
                                xObject = obj as PdfObject;
                            }
                            if (xObject == null)
                                continue;

                            // Only Form XObjects carry content to read; image and other XObjects
                            // are ignored. The Contains check stops a form that reaches itself,
                            // directly or through other forms, from being read again.
                            if (Equals(xObject.GetValue("/Subtype"), "/Form") && !_contentChain.Contains(xObject))
                            {
                                _contentChain.Add(xObject);
                                try
                                {
                                    byte[] bytes = GetContentData(xObject);
                                    using (MemoryStream memoryStream = new MemoryStream(bytes))
                                    {
                                        using (BinaryReader xObjectReader = new BinaryReader(memoryStream, Encoding.Default))
                                        {
                                            // PdfObject is pointed at the form so GetFont and
                                            // GetResource resolve its resources. The form's
                                            // PageParentForXObject is linked to the caller's
                                            // object for the nested call, and both are restored in
                                            // finally even if parsing throws.
                                            PdfObject tempPdfObject = PdfObject;
                                            PdfObject tempParent = xObject.PageParentForXObject;
                                            this.PdfObject = xObject;
                                            xObject.PageParentForXObject = tempPdfObject;
                                            try
                                            {
                                                // The nested call starts with no font and an empty
                                                // operand stack, and also appends text from any
                                                // /Annots on the form.
                                                sb.Append(GetPageText(xObjectReader));
                                            }
                                            finally
                                            {
                                                this.PdfObject = tempPdfObject;
                                                xObject.PageParentForXObject = tempParent;
                                            }
                                        }
                                    }
                                }
                                finally
                                {
                                    // Removes the entry added above, keeping _contentChain equal
                                    // to the current nesting path.
                                    _contentChain.RemoveAt(_contentChain.Count - 1);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    stack.Push(op);
                }
                preOp = preToken;
                preToken = op;
            }

            // This runs once per pass, after the content. Annotation entries may be indirect
            // PdfObjects or inline dictionaries, so both shapes are handled.
            var annots = PdfObject.Dereference(this.PdfObject.GetValue("/Annots")) as List<object>;
            if (annots != null)
            {
                foreach (var item in annots)
                {
                    var xObj = item as PdfObject;
                    if (xObj != null)
                        sb.Append(TextFromAnnotation(xObj.Dictionary));
                    var dic = item as Dictionary<string, object>;
                    if (dic != null)
                        sb.Append(TextFromAnnotation(dic));
                }
            }

            return sb;
        }

        /// <summary>
        /// Only /Widget annotations yield text; for any other subtype null is returned, which
        /// StringBuilder.Append adds as nothing.
        /// </summary>
        private string TextFromAnnotation(Dictionary<string, object> annot)
        {
            object subtype = null;
            annot.TryGetValue("/Subtype", out subtype);
            switch (subtype as string)
            {
                case "/Widget":
                    return GetTextFromAnnotation(annot);
            }
            return null;
        }

        /// <summary>
        /// Reads the stream held in the /N entry of /AP. When /N is a dictionary of appearance
        /// states rather than a stream, null is returned. The stream's content is read only for
        /// widget annotations whose field type is /Sig. Other widgets give an empty string, and the
        /// object is swapped in and restored just as for Form XObjects.
        /// </summary>
        private string GetTextFromAnnotation(Dictionary<string, object> annot)
        {
            StringBuilder sb = new StringBuilder();
            object ap;
            annot.TryGetValue("/AP", out ap);
            var dicAp = ap as Dictionary<string, object>;
            if (dicAp == null)
                return null;
            dicAp.TryGetValue("/N", out ap);
            var stream = ap as PdfObject;
            if (stream == null)
                return null;

            if (AnnotationHelper.IsWiget(annot) && AnnotationHelper.GetFieldType(annot) == "/Sig" && !_contentChain.Contains(stream))
            {
                _contentChain.Add(stream);
                try
                {
                    byte[] bytes = GetContentData(stream);
                    using (MemoryStream memoryStream = new MemoryStream(bytes))
                    {
                        using (BinaryReader xObjectReader = new BinaryReader(memoryStream, Encoding.Default))
                        {
                            PdfObject tempPdfObject = PdfObject;
                            PdfObject tempParent = stream.PageParentForXObject;
                            this.PdfObject = stream;
                            stream.PageParentForXObject = tempPdfObject;
                            try
                            {
                                sb.Append(GetPageText(xObjectReader));
                            }
                            finally
                            {
                                this.PdfObject = tempPdfObject;
                                stream.PageParentForXObject = tempParent;
                            }
                        }
                    }
                }
                finally
                {
                    _contentChain.RemoveAt(_contentChain.Count - 1);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Two nulls, or just one, count as equal. Otherwise arrays must match in length and in
        /// every byte: {1,2} against {1,2} is true, and {1,2} against {1,2,3} is false.
        /// </summary>
        internal bool IsEqualBytes(byte[] bytes1, byte[] bytes2)
        {
            if (bytes1 == null || bytes2 == null)
            {
                return true;
            }
            if (bytes1.Length != bytes2.Length)
            {
                return false;
            }
            for (int i = 0; i < bytes1.Length; i++)
            {
                if (bytes1[i] != bytes2[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Read an "inline image" from the given BinaryReader.
        /// </summary>
        public PdfObject ReadInlineImage(BinaryReader br)
        {
            // read the dictionary
            // look for EI, accounting for filters

            Dictionary<string, object> pars = new Dictionary<string, object>();
            object p = null;
            string token;
            // Reads key and value pairs until a token does not start with "/"; that token ends the
            // dictionary and is consumed.
            for (; ; )
            {
                token = Parser.GetToken(br);
                if (token.StartsWith("/") == false) break;
                p = Parser.GetObject(br);
                pars[token] = p;
            }

            byte[] buffer = null;

            if (pars.TryGetValue("/Filter", out p) || pars.TryGetValue("/F", out p))
            {
                // /Filter may be a single name or an array of names, applied in the order given.
                IEnumerable<object> filters = p is string ? new[] { (p as string) } : p as IEnumerable<object>;

                // With a filter present, the image data is read up to the EI marker rather than by
                // computed size.
                buffer = Parser.GetBuffer(br, "EI");
                Dictionary<string, object> decodeParms = null;
                if (pars.TryGetValue("/DecodeParms", out p) || pars.TryGetValue("/DP", out p))
                    decodeParms = p as Dictionary<string, object>;

                // A continue skips the shared predictor step after the switch. Only the Flate case
                // reaches it, while LZW applies the predictor itself.
                foreach (string filter in filters)
                {
                    switch (filter)
                    {
                        case "/AHx":
                        case "/ASCIIHexDecode":
                            buffer = PdfObject.ASCIIHexDecode(buffer);
                            continue;
                        case "/RL":
                        case "/RunLengthDecode":
                            buffer = PdfObject.RunLengthDecode(buffer);
                            continue;
                        case "/FlateDecode":
                        case "/Fl":
                            using (MemoryStream ms2 = new MemoryStream(buffer))
                            {
                                using (C1ZStreamReader infl = new C1ZStreamReader(ms2))
                                {
                                    using (MemoryStream ms = new MemoryStream())
                                    {
                                        Util.CopyTo(infl, ms);
                                        buffer = ms.ToArray();
                                    }
                                }
                            }
                            break;
                        case "/ASCII85Decode":
                        case "/A85":
                            using (MemoryStream ms = new MemoryStream(buffer))
                            {
                                buffer = PdfObject.ASCII85Decode(ms);
                                continue;
                            }
                        case "/LZW":
                        case "/LZWDecode":
                            LZWDecoder lzw = new LZWDecoder(Parser.ParsingErrorAction);
                            using (MemoryStream ms = new MemoryStream())
                            {
                                lzw.Decode(buffer, ms);
                                buffer = ms.ToArray();
                                if (decodeParms != null)
                                    buffer = PdfObject.DecodePredictor(buffer, decodeParms);
                                continue;
                            }
                        case "/CCF":
                            buffer = PdfObject.Decode(filter, decodeParms, buffer, pars);
                            continue;
                        // DCT data is left encoded.
                        case "/DCT":
                        case "/DCTDecode":
                            continue;
                        default:
                            // Any filter not listed is reported through PdfParser.Throw.
                            PdfParser.Throw("Unsupported filter in inline image");
                            continue;
                    }
                    if (decodeParms != null)
                        buffer = PdfObject.DecodePredictor(buffer, decodeParms);
                }
            }
            else
            {
                // Without a filter, the data length is computed from the image parameters. Missing
                // /BitsPerComponent means 8 bits, and a color space name that does not end in RGB
                // or CMYK counts as one component.
                int width, height, bpc = 8, ncomps = 1;
                if (!pars.TryGetValue("/Width", out p))
                    pars.TryGetValue("/W", out p);
                width = int.Parse((string)p);
                if (!pars.TryGetValue("/Height", out p))
                    pars.TryGetValue("/H", out p);
                height = int.Parse((string)p);
                if (pars.TryGetValue("/BitsPerComponent", out p) || pars.TryGetValue("/BPC", out p))
                    bpc = int.Parse((string)p);
                if (pars.TryGetValue("/ColorSpace", out p) || pars.TryGetValue("/CS", out p))
                {
                    string cs = p as string;
                    if (cs != null && cs.EndsWith("RGB"))
                        ncomps = 3;
                    else if (cs != null && cs.EndsWith("CMYK"))
                        ncomps = 4;
                }
                if (width < 0 || height < 0 || bpc < 0)
                    PdfParser.Throw("Invalid inline image size");
                // Clamped at zero so a reader already past the end gives an empty buffer.
                long remaining = Math.Max(0L, br.BaseStream.Length - br.BaseStream.Position);
                // Bytes per row are rounded up per component, then multiplied by the component
                // count. Width 10 at 1 bit in RGB gives (10+7)/8 = 2, times 3 = 6 bytes per row;
                // height 5 then gives 30.
                long size = ((long)width * bpc + 7) / 8 * ncomps;
                // Testing against remaining / height avoids overflowing size * height; an image
                // larger than the rest of the stream is cut to what remains.
                if (height > 0 && size > remaining / height)
                    size = remaining;
                else
                    size *= height;
                if (size > remaining)
                    size = remaining;
                buffer = new byte[size];
                br.BaseStream.Read(buffer, 0, buffer.Length);
                // Consumes the EI marker after the raw bytes.
                Parser.GetToken(br);
            }
            if (buffer == null) return null;

            PdfObject obj = new PdfObject(Parser, -1, -1);

            // The returned object carries the parsed dictionary without /Filter, is marked
            // decrypted and holds the bytes read above as its stream data.
            pars.Remove("/Filter");

            obj.Decrypted = true;
            obj.Content = pars;
            obj._streamData = buffer;

            return obj;
        }

        private void HandleStringToken(StringBuilder sb, PdfObject fontObject, object args)
        {
            // A closing delimiter left as preToken is not text and is skipped.
            if (args is string && (args.ToString().Equals(")") || args.ToString().Equals("]")))
                return;
            byte[] bytes = args as byte[];
            if (bytes != null)
            {
                sb.Append(Parser.DecodeString(bytes, fontObject));
                return;
            }

            // A TJ array mixes strings with kerning numbers; numbers and other entries are
            // ignored. Parenthesized strings are unquoted without the font, while byte arrays are
            // decoded with it.
            List<object> a = args as List<object>;
            if (a == null)
                return;
            foreach (var i in a)
            {
                bytes = i as byte[];
                if (bytes != null)
                {
                    sb.Append(Parser.DecodeString(bytes, fontObject));
                }
                else if (i is string)
                {
                    string str = i as string;
                    if (str.StartsWith("("))
                    {
                        sb.Append(PdfParser.UnquoteString(str));
                    }
                }
            }
        }

        /// <summary>
        /// /Contents may be an array of streams or one stream. A stream with no data whose content
        /// is itself a list is treated as that array, and anything else, including null, gives an
        /// empty array.
        /// </summary>
        internal static byte[] GetContentData(object obj)
        {
            List<object> list;
            list = obj as List<object>;
            if (list != null)
                return GetContentDataFromList(list);

            PdfObject pdfObj = obj as PdfObject;
            if (pdfObj != null)
            {
                byte[] data = pdfObj.GetStreamData();
                if (data != null && data.Length > 0)
                    return data;

                list = pdfObj.Content as List<object>;
                if (list != null)
                    return GetContentDataFromList(list);
            }
            return new byte[] { };
        }

        /// <summary>
        /// Parts are joined with a single space so that tokens at stream boundaries do not merge,
        /// for example "ET" ending one stream and "BT" starting the next. Entries whose data is
        /// null are skipped.
        /// </summary>
        private static byte[] GetContentDataFromList(List<object> refs)
        {
            var SPACE = new byte[] { 0x20 };
            MemoryStream contentBytes = new MemoryStream();
            // Each entry is cast to PdfObject; a different type throws here, which GetContent
            // catches and reports.
            foreach (PdfObject o in refs)
            {
                byte[] data = o.GetStreamData();
                if (data == null)
                    continue;
                if (contentBytes.Position > 0)
                    contentBytes.Write(SPACE, 0, SPACE.Length);
                contentBytes.Write(data, 0, data.Length);
            }
            return contentBytes.ToArray();
        }
    }
}
