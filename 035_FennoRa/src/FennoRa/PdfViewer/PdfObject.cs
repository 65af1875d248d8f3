/*
 * Represents one PDF object that is parsed lazily from the parser's document stream. Reading
 * Content seeks to Offset, parses the object once and caches it, and the typed getters read its
 * dictionary entries, resolving indirect references one level through Dereference. GetStreamData
 * takes the raw stream bytes captured while loading, decrypts them through the parser and runs
 * them through each /Filter via Decode, which hands Flate and LZW output to the nested Predictor.
 * Parse errors of the handled kinds go to the parser's error callback rather than propagating. The
 * nested RC4Encryption class keeps RC4 cipher state across calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using C1.C1Zip;
using FluxJpeg.Core;
using FluxJpeg.Core.Decoder;
using System.Windows.Media.Imaging;
using org.jpedal.jbig2;

namespace FennoRa.PdfViewer
{
    class PdfObject
    {
        PdfParser _parser;
        /// <summary>
        /// Parsed value cached by Load. While it is null, every Content read seeks back and tries
        /// to parse again, and that includes after a parse that failed before assigning it.
        /// </summary>
        Object _content;
        /// <summary>
        /// Stream bytes exactly as read from the file, still encrypted and filtered. GetStreamData
        /// decrypts and decodes them on every call and does not store the result here.
        /// </summary>
        internal byte[] _streamData;
        /// <summary>
        /// Passed to the parser's Decrypt; it is set only through Load(bool?).
        /// </summary>
        bool _isXRefObject;
        /// <summary>
        /// Static, so it is shared by every PdfObject and holds the callback of whichever parser
        /// constructed an object most recently.
        /// </summary>
        static System.Action<object, ParsingErrorEventArgs> _parsingErrorAction;
        internal ImageSource ImageSource;
        internal WriteableBitmap[][] CompositeImageSource;
        /// <summary>
        /// Fallback parent for GetResource when the object has no /Parent entry, so resources can
        /// be looked up through the page given here.
        /// </summary>
        internal PdfObject PageParentForXObject;
        /// <summary>
        /// Creates an unloaded object. Offset must be set to a file position before Content or
        /// GetStreamData can read anything.
        /// </summary>
        internal PdfObject(PdfParser parser, int id, int generation)
        {
            _parser = parser;
            ID = id;
            Generation = generation;
            // A value of -1 makes Load return immediately, so an object that never gets an offset
            // keeps whatever Content is assigned to it.
            Offset = -1;
            _parsingErrorAction = parser.ParsingErrorAction;
        }

        /// <summary>
        /// Drops the cached value and stream bytes, so the next Content access parses the object
        /// again from Offset as long as Offset is still valid.
        /// </summary>
        public void ClearContent()
        {
            _streamData = null;
            _content = null;
        }
        public int ID { get; set; }
        public int Generation { get; set; }
        public int Offset { get; set; }
        internal bool Decrypted { get; set; }
        /// <summary>
        /// Reading triggers Load. Assigning a non-null value stops any later Load from reading the
        /// file.
        /// </summary>
        public Object Content
        {
            get
            {
                Load();
                return _content;
            }

            set
            {
                _content = value;
            }
        }

        /// <summary>
        /// Null when the content is not a dictionary, for example a number or an array.
        /// </summary>
        public Dictionary<string, Object> Dictionary
        {
            get { return Content as Dictionary<string, Object>; }
        }

        /// <summary>
        /// Returns the raw entry, which may be an indirect PdfObject reference. Returns null when
        /// the content is not a dictionary or the key is missing.
        /// </summary>
        public Object GetValue(string key)
        {
            var val = (Object)(null);
            var dict = this.Dictionary;
            dict?.TryGetValue(key, out val);
            return val;
        }

        /// <summary>
        /// Non-null only when the entry is an indirect reference; direct values give null.
        /// </summary>
        public PdfObject GetPdfObject(string key)
        {
            return GetValue(key) as PdfObject;
        }

        public Dictionary<string, Object> GetDictionary(string key)
        {
            var obj = GetValue(key);
            return AsDict(obj);
        }

        /// <summary>
        /// Searches /Resources on this object and then on each ancestor reached through /Parent (or
        /// PageParentForXObject) for key, and returns the first one found. For example, a page
        /// without its own /Font entry gets it from its page tree node. Returns null when no
        /// ancestor has the key, or when the found entry is not a dictionary; the search does not
        /// continue upward in that case.
        /// </summary>
        public Dictionary<string, Object> GetResource(string key)
        {
            var pdfObj = this;
            while (pdfObj != null)
            {
                var dict = pdfObj.GetDictionary("/Resources");
                if (dict != null && dict.TryGetValue(key, out var obj))
                {
                    return AsDict(obj);
                }
                var p = pdfObj.GetPdfObject("/Parent");
                if (p == null) p = pdfObj.PageParentForXObject;
                if (p != null) pdfObj = p;
                else break;
            }
            return null;
        }

        public List<Object> GetList(string key)
        {
            var obj = GetValue(key);
            return AsList(obj);
        }

        /// <summary>
        /// Dereferences once, then returns the value only if it is a list.
        /// </summary>
        internal static List<Object> AsList(Object obj)
        {
            return Dereference(obj) as List<Object>;
        }

        /// <summary>
        /// Resolves a single level. An indirect PdfObject becomes its loaded Content; any other
        /// value, including null, is returned as is.
        /// </summary>
        internal static Object Dereference(Object obj)
        {
            var pdfObj = obj as PdfObject;
            if (pdfObj == null)
            {
                return obj;
            }
            else
            {
                return pdfObj.Content;
            }
        }

        internal static Dictionary<string, Object> AsDict(Object obj)
        {
            return Dereference(obj) as Dictionary<string, Object>;
        }

        /// <summary>
        /// Byte-string values are turned into text with PdfEncoding before unquoting. Strings go
        /// straight to UnquoteString, and any other type reaches it as null.
        /// </summary>
        public string GetString(string key)
        {
            var value = Dereference(GetValue(key));
            var s = (value is byte[])
                ? PdfEncoding.GetString((byte[])value)
                : value as string;
            return PdfParser.UnquoteString(s);
        }

        /// <summary>
        /// No default is applied: the text from GetString goes straight to int.Parse, which throws
        /// when it is not an integer.
        /// </summary>
        public int GetInt(string key)
        {
            var s = GetString(key);
            return int.Parse(s);
        }


        /// <summary>
        /// Data stream (may do decryption and decoding), 
        /// see section 3.3 Data Representation
        /// </summary>
        public byte[] GetStreamData()
        {
            Load();
            var data = _streamData;
            if (data == null || data.Length == 0)
            {
                return new byte[0];
            }

            // An object already marked decrypted returns its stored bytes with no decryption and
            // also no filter decoding.
            if (Decrypted)
            {
                return data;
            }
            // decryption
            data = _parser.Decrypt(data, ID, Generation, _isXRefObject);
            //decoding
            Object decodeParams = GetValue("/DecodeParms") ?? GetValue("/DP");
            // A single filter name is applied with the parameter dictionary. It gets null instead
            // when /DecodeParms is an array or is missing.
            var filter = GetString("/Filter");
            if (filter != null)
            {
                data = Decode(filter, Dereference(decodeParams) as Dictionary<string, Object>, data);
            }
            else
            {
                // Otherwise /Filter is an array, given directly or through an indirect object, and
                // its filters run in order, each on the previous one's output.
                var obj = GetValue("/Filter");
                List<object> filters = null;
                if (obj is PdfObject)
                {
                    if ((obj as PdfObject).Content is List<object>)
                    {
                        filters = (obj as PdfObject).Content as List<object>;
                    }
                }
                else
                {
                    filters = obj as List<object>;
                }
                if (filters != null)
                {
                    // Parameters given as a direct array are paired with filters by index, so
                    // entry i must exist for every filter. In any other case every filter decodes
                    // without parameters.
                    var decodeParamList = decodeParams as List<object>;
                    if (decodeParamList == null)
                    {
                        for (int i = 0; i < filters.Count; i++)
                        {
                            data = Decode(filters[i] as string, null, data);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < filters.Count; i++)
                        {
                            data = Decode(filters[i] as string, Dereference(decodeParamList[i]) as Dictionary<string, Object>, data);
                        }
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Applies one named filter to data and returns the result; unrecognised filter names
        /// return data unchanged. When contentDic is given, it replaces this object's dictionary as
        /// the source of CCITT fax parameters.
        /// </summary>
        internal byte[] Decode(string filter, Dictionary<string, object> decodeParms, byte[] data, Dictionary<string, object> contentDic = null)
        {
            if (filter == "/FlateDecode")
            {
                // Skips the two-byte zlib header before inflating. Data must therefore hold at
                // least two bytes, or the MemoryStream constructor throws.
                using (MemoryStream ms = new MemoryStream(data, 2, data.Length - 2))
                {
                    using (var s = new C1ZStreamReader(ms, false, false))
                    {
                        using (var m = new MemoryStream())
                        {
                            Util.CopyTo(s, m);
                            data = m.ToArray();
                        }
                    }
                }
                // /Predictor and the related parameters undo PNG or TIFF prediction on the
                // inflated bytes.
                if (decodeParms != null)
                {
                    data = DecodePredictor(data, decodeParms);
                }
            }

            // This is a plain if, not else-if. After Flate, none of the following branches match,
            // so the inflated data is returned.
            if (filter == "/LZWDecode")
            {
                using (var ms = new MemoryStream())
                {
                    var lzw = new LZWDecoder(Parser.ParsingErrorAction);
                    lzw.Decode(data, ms);
                    data = ms.ToArray();
                }
                if (decodeParms != null)
                {
                    data = DecodePredictor(data, decodeParms);
                }
            }
            else if (filter == "/A85" || filter == "/ASCII85Decode")
            {
                using (var ms = new MemoryStream(data))
                {
                    data = ASCII85Decode(ms);
                }
            }
            else if (filter == "/AHx" || filter == "/ASCIIHexDecode")
                data = ASCIIHexDecode(data);
            else if (filter == "/CCITTFaxDecode" || filter == "/CCF")
            {
                // Fax parameters come from the image dictionary, and contentDic takes precedence
                // over this object's own content.
                if (contentDic != null)
                    data = CCITTFaxDecode(contentDic, data);
                else data = CCITTFaxDecode(Content as Dictionary<string, object>, data);
            }
            else if (filter == "/DCTDecode")
            {
                // A color space given by name is looked up in the inherited /ColorSpace resources
                // to reach its array definition.
                var cs = GetValue("/ColorSpace") ?? GetValue("/CS");
                var csDic = GetResource("/ColorSpace");
                if (cs is string && csDic != null)
                {
                    csDic.TryGetValue(cs as string, out cs);
                }
                var csList = AsList(cs);
                // && binds tighter than ||. JPEG pixels are decoded only for a /Separation array
                // with at least four entries or for a /DeviceCMYK color space; any other JPEG is
                // returned still compressed.
                if (csList != null && csList.Count >= 4 && csList[0].ToString() == "/Separation" ||
                    GetString("/ColorSpace") == "/DeviceCMYK")
                {
                    var decoder = new JpegDecoder(new MemoryStream(data));
                    var adobeColorSpace = ColorSpace.Undefined;
                    // The callback records the color space the decoder reports. It stays Undefined
                    // if the callback never runs.
                    var jpeg = decoder.Decode(colorSpace => adobeColorSpace = (ColorSpace)colorSpace);
                    data = GetDCTDecodeData(adobeColorSpace, jpeg);
                }
            }
            else if (filter == "/JBIG2Decode")
            {
                data = JBIG2Decode(decodeParms, data);
            }
            return data;
        }

        /// <summary>
        /// Decodes a JBIG2 stream. /JBIG2Globals, taken from an indirect stream object or from raw
        /// bytes, supplies the shared global data. Any exception returns the input bytes unchanged.
        /// </summary>
        internal static byte[] JBIG2Decode(Dictionary<string, object> decodeParms, byte[] data)
        {
            try
            {
                var decoder = new JBIG2Decoder();
                if (decodeParms != null)
                {
                    object jbig2Globals = null;
                    decodeParms.TryGetValue("/JBIG2Globals", out jbig2Globals);
                    if (jbig2Globals != null)
                    {
                        if (jbig2Globals is PdfObject)
                        {
                            decoder.GlobalData = (jbig2Globals as PdfObject).GetStreamData();
                        }
                        else if (jbig2Globals is byte[])
                        {
                            decoder.GlobalData = jbig2Globals as byte[];
                        }
                    }
                }
                return decoder.decodeJBIG2(data);
            }
            catch (Exception)
            {
                // if we can't parse image, return raw data.
                return data;
            }
        }

        /// <summary>
        /// Turns a decoded JPEG into interleaved pixel bytes. YCbCr gives 3-byte RGB, YCbCrK gives
        /// 4-byte CMYK, Unknown copies the components as is, and Undefined chooses by component
        /// count. Other cases throw PdfParserException.
        /// </summary>
        private byte[] GetDCTDecodeData(ColorSpace adobeColorSpace, DecodedJpeg jpeg)
        {
            var width = jpeg.Image.Width;
            var height = jpeg.Image.Height;
            var raster = jpeg.Image.Raster;
            switch (adobeColorSpace)
            {
                case ColorSpace.YCbCr:
                    return GetRGBData(raster, width, height);
                case ColorSpace.YCbCrK:
                    return GetCMYKData(raster, width, height);
                case ColorSpace.Undefined:
                    // With no reported color space, 1 component is copied, 3 are treated as YCbCr
                    // and 4 as YCbCrK.
                    switch (jpeg.Image.Raster.Length)
                    {
                        case 1:
                            return GetDefaultData(raster, width, height);
                        case 3:
                            return GetRGBData(raster, width, height);
                        case 4:
                            return GetCMYKData(raster, width, height);
                        default:
                            throw new PdfParserException("Color space is not supported.");
                    }
                case ColorSpace.Unknown:
                    return GetDefaultData(raster, width, height);
                default:
                    throw new PdfParserException("Color space is not supported.");
            }
        }

        /// <summary>
        /// Interleaves all components pixel by pixel in row order; raster is indexed
        /// [component][column, row]. A 2x1 image with 3 components gives 6 bytes: c0, c1 and c2 of
        /// pixel (0,0), then the same for pixel (1,0).
        /// </summary>
        private byte[] GetDefaultData(byte[][,] raster, int width, int height)
        {
            var data = new byte[width * height * raster.Length];
            var index = 0;
            for (var j = 0; j < height; j++)
            {
                for (var i = 0; i < width; i++)
                {
                    for (var x = 0; x < raster.Length; x++)
                    {
                        data[index++] = raster[x][i, j];
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Converts the first three components from YCbCr with YCbCr.toRGB, then inverts them,
        /// while the fourth component is copied unchanged. The output is 4 bytes per pixel.
        /// </summary>
        private byte[] GetCMYKData(byte[][,] raster, int width, int height)
        {
            var data = new byte[width * height * 4];
            var index = 0;
            for (var j = 0; j < height; j++)
            {
                for (var i = 0; i < width; i++)
                {
                    
                    byte y = raster[0][i, j];
                    byte cb = raster[1][i, j];
                    byte cr = raster[2][i, j];
                    byte k = raster[3][i, j];
                    YCbCr.toRGB(ref y, ref cb, ref cr);
                    // Each converted channel v becomes 255 - v, so 255 becomes 0 and 0 becomes
                    // 255.
                    y = (byte)(255 - y);
                    cb = (byte)(255 - cb);
                    cr = (byte)(255 - cr);
                    data[index++] = y;
                    data[index++] = cb;
                    data[index++] = cr;
                    data[index++] = k;
                }
            }
            return data;
        }

        /// <summary>
        /// Produces 3 bytes per pixel by converting each pixel's first three components in place
        /// with YCbCr.toRGB. Any fourth component is ignored.
        /// </summary>
        private byte[] GetRGBData(byte[][,] raster, int width, int height)
        {
            var data = new byte[width * height * 3];
            var index = 0;
            for (var j = 0; j < height; j++)
            {
                for (var i = 0; i < width; i++)
                {
                    byte y = raster[0][i, j];
                    byte cb = raster[1][i, j];
                    byte cr = raster[2][i, j];
                    YCbCr.toRGB(ref y, ref cb, ref cr);
                    data[index++] = y;
                    data[index++] = cb;
                    data[index++] = cr;
                }
            }
            return data;
        }

        /// <summary>
        /// Decodes ASCII85 from inp until the end of the stream or the first '~', ignoring NUL and
        /// whitespace. Each group of five digits '!'..'u' (values 0 to 84) forms a base-85 number
        /// that is written as four big-endian bytes. For example, "!!!!#" is 2 and is written as 00
        /// 00 00 02.
        /// </summary>
        public static byte[] ASCII85Decode(Stream inp)
        {
            using (var outp = new MemoryStream())
            {
                int state = 0;
                int[] chn = new int[5];
                while (true)
                {
                    int ch = inp.ReadByte();
                    if (ch == -1 || ch == '~')
                        break;
                    if (ch == 0) continue;
                    if (char.IsWhiteSpace((char)ch)) continue;
                    // 'z' stands for four zero bytes, but only between groups. Inside a group it
                    // reaches the range check below and throws, because it lies above 'u'.
                    if (ch == 'z' && state == 0)
                    {
                        outp.WriteByte(0);
                        outp.WriteByte(0);
                        outp.WriteByte(0);
                        outp.WriteByte(0);
                        continue;
                    }
                    if (ch < '!' || ch > 'u') throw new ArgumentException("Illegal character in ASCII85decode");
                    chn[state] = ch - '!';
                    ++state;
                    if (state == 5)
                    {
                        state = 0;
                        int r = 0;
                        for (int j = 0; j < 5; ++j)
                            r = r * 85 + chn[j];
                        outp.WriteByte((byte)(r >> 24));
                        outp.WriteByte((byte)(r >> 16));
                        outp.WriteByte((byte)(r >> 8));
                        outp.WriteByte((byte)(r));
                    }
                }
                int c = 0;
                // A final partial group of n digits (2 to 4) yields n-1 bytes, with the missing
                // digits filled in by the constant terms. A single leftover digit writes nothing.
                if (state == 2)
                {
                    c = chn[0] * 85 * 85 * 85 * 85 + chn[1] * 85 * 85 * 85 + (85 * 85 * 85) + (85 * 85) + 85;
                    outp.WriteByte((byte)(c >> 24));
                }
                else if (state == 3)
                {
                    c = chn[0] * 85 * 85 * 85 * 85 + chn[1] * 85 * 85 * 85 + chn[2] * 85 * 85 + (85 * 85) + 85;
                    outp.WriteByte((byte)(c >> 24));
                    outp.WriteByte((byte)(c >> 16));
                }
                else if (state == 4)
                {
                    c = chn[0] * 85 * 85 * 85 * 85 + chn[1] * 85 * 85 * 85 + chn[2] * 85 * 85 + chn[3] * 85 + 85;
                    outp.WriteByte((byte)(c >> 24));
                    outp.WriteByte((byte)(c >> 16));
                    outp.WriteByte((byte)(c >> 8));
                }
                return outp.ToArray();
            }
        }

        /// <summary>
        /// Decodes pairs of hex digits into bytes until '&gt;' or the end of data, skipping
        /// whitespace; any other non-hex character throws. "48 6&gt;" gives 0x48 and 0x60, because
        /// a lone final digit is padded with zero.
        /// </summary>
        public static byte[] ASCIIHexDecode(byte[] data)
        {
            var outp = new MemoryStream();
            bool first = true;
            int b = 0;
            for (int i = 0; i < data.Length; ++i)
            {
                int c = data[i] & 0xff;
                if (c == '>')
                    break;
                if (isWhitespace(c))
                    continue;
                int d = getHex(c);
                if (d == -1)
                    throw new Exception("Illegal character in ASCIIHexDecode.");
                if (first)
                    b = d;
                else
                    outp.WriteByte((byte)((b << 4) + d));
                first = !first;
            }
            if (!first)
                outp.WriteByte((byte)(b << 4));
            return outp.ToArray();
        }

        /// <summary>
        /// Accepts NUL, tab, line feed, form feed, carriage return and space, which are the PDF
        /// white-space characters.
        /// </summary>
        public static bool isWhitespace(int ch)
        {
            return ch == 0 || ch == 9 || ch == 10 || ch == 12 || ch == 13 || ch == 32;
        }

        /// <summary>
        /// Maps an ASCII hex digit in either case to 0..15, and anything else to -1.
        /// </summary>
        public static int getHex(int v)
        {
            if (v >= '0' && v <= '9')
                return v - '0';
            if (v >= 'A' && v <= 'F')
                return v - 'A' + 10;
            if (v >= 'a' && v <= 'f')
                return v - 'a' + 10;
            return -1;
        }

        /// <summary>
        /// Decodes run-length data. A length byte n from 0 to 127 copies the next n+1 bytes, 129 to
        /// 255 repeats the next byte 257-n times, and 128 ends the data. For example, FE 41 gives
        /// three 0x41 bytes. Truncated input stops at the end without throwing.
        /// </summary>
        public static byte[] RunLengthDecode(byte[] data)
        {
            var bos = new MemoryStream();
            int dupCount;
            var b = -1;
            for (int i = 0; i < data.Length; i++)
            {
                b = data[i];
                if (b == -1 || b == 128) break;
                if (b <= 127)
                {
                    dupCount = b + 1;
                    for (int j = 0; j < dupCount; j++)
                    {
                        if (++i >= data.Length) break;
                        bos.WriteByte(data[i]);
                    }
                }
                else
                {
                    if (++i >= data.Length) break;
                    var dup = data[i];
                    dupCount = 257 - (b & 0xff);
                    for (var k = 0; k < dupCount; ++k)
                        bos.WriteByte(dup);
                }
            }
            return bos.ToArray();
        }

        /// <summary>
        /// Decodes a CCITT fax image into rows packed at 1 bit per pixel; dict is the image
        /// dictionary and must not be null. /Width or /W and /Height or /H give the size (default
        /// 1728 columns, 0 rows). /DecodeParms or /DP supply /K, /BlackIs1 and /EncodedByteAlign,
        /// plus optional /Columns and /Rows that override the size.
        /// </summary>
        public static byte[] CCITTFaxDecode(Dictionary<string, Object> dict, byte[] data)
        {
            int Columns = 1728;
            int Rows = 0;
            int K = 0;
            bool BlackIs1 = false;
            bool ByteAlign = false;
            object obj = null;
            if (dict.TryGetValue("/Width", out obj))
            {
                if (obj is PdfObject)
                {
                    obj = (obj as PdfObject).Content.ToString();
                }
                Columns = int.Parse(obj.ToString());
            }
            else if (dict.TryGetValue("/W", out obj))
            {
                if (obj is PdfObject)
                {
                    obj = (obj as PdfObject).Content.ToString();
                }
                Columns = int.Parse(obj.ToString());
            }
            obj = null;
            if (dict.TryGetValue("/Height", out obj))
            {
                if (obj is PdfObject)
                {
                    obj = (obj as PdfObject).Content.ToString();
                }
                Rows = int.Parse(obj.ToString());
            }

            else if (dict.TryGetValue("/H", out obj))
            {
                if (obj is PdfObject)
                {
                    obj = (obj as PdfObject).Content.ToString();
                }
                Rows = int.Parse(obj.ToString());
            }
            obj = null;
            int imgWidth = -1;
            int imgHeight = -1;
            Dictionary<string, Object> dDict = null;
            if (dict.TryGetValue("/DecodeParms", out obj))
            {
                dDict = Dereference(obj) as Dictionary<string, Object>;
            }
            else if (dict.TryGetValue("/DP", out obj))
            {
                dDict = Dereference(obj) as Dictionary<string, Object>;
            }
            // When the parameters are an array, its first element is used only if it is a direct
            // dictionary.
            if (dDict == null && obj is List<object>)
            {
                var dList = obj as List<Object>;
                dDict = dList[0] as Dictionary<string, Object>;
            }
            if (dDict != null)
            {
                if (dDict.TryGetValue("/K", out obj))
                {
                    // Unparsable values keep the defaults, because TryParse writes 0 or false on
                    // failure and those equal the initial values.
                    int.TryParse(obj.ToString(), out K);
                }
                if (dDict.TryGetValue("/BlackIs1", out obj))
                {
                    bool.TryParse(obj.ToString(), out BlackIs1);
                }
                if (dDict.TryGetValue("/EncodedByteAlign", out obj))
                {
                    bool.TryParse(obj.ToString(), out ByteAlign);
                }

                // A /Columns or /Rows value that fails to parse sets 0 rather than -1, so the
                // dictionary size is not used in that case.
                if (dDict.TryGetValue("/Columns", out obj))
                {
                    if (obj is PdfObject)
                    {
                        int.TryParse((obj as PdfObject).Content.ToString(), out imgWidth);
                    }
                    else
                    {
                        int.TryParse(obj.ToString(), out imgWidth);
                    }
                }

                if (dDict.TryGetValue("/Rows", out obj))
                {
                    if (obj is PdfObject)
                    {
                        int.TryParse((obj as PdfObject).Content.ToString(), out imgHeight);
                    }
                    else
                    {
                        int.TryParse(obj.ToString(), out imgHeight);
                    }
                }
            }
            if (imgWidth == -1) imgWidth = Columns;
            if (imgHeight == -1) imgHeight = Rows;
            if (imgWidth < 0 || imgHeight < 0)
                throw new PdfParserException("Invalid image dimensions.");
            // Each row is padded to whole bytes. Width 1728 gives 216 bytes per row, so 100 rows
            // need 21,600 bytes; totals above int.MaxValue are rejected.
            long byteCount = (long)imgHeight * (((long)imgWidth + 7) >> 3);
            if (byteCount > int.MaxValue)
                throw new PdfParserException("Invalid image dimensions.");
            int byteWidth = (int)byteCount;
            byte[] decodedData = new byte[byteWidth];
            var decoder = new CCITTFaxDecoder(1, imgWidth, imgHeight);
            decoder.setAlign(ByteAlign);
            try
            {
                // /K selects the coding: 0 is Group 3 one-dimensional, a positive value is Group 3
                // two-dimensional, and a negative value is Group 4 (T6).
                if (K == 0) decoder.decodeT41D(decodedData, data, 0, imgHeight);
                else if (K > 0) decoder.decodeT42D(decodedData, data, 0, imgHeight);
                else if(K < 0) decoder.decodeT6(decodedData, data, 0, imgHeight);
            }
            catch(Exception)
            {
                // Any decode failure retries as T6 into a fresh buffer. If that also fails, the
                // partly filled buffer is kept.
                decodedData = new byte[byteWidth];
                try
                {
                    // try to decode again with t6
                    decoder.decodeT6(decodedData, data, 0, imgHeight);
                }
                catch (Exception) { }
            }
            // Unless /BlackIs1 is true, every byte is inverted bit by bit.
            if (!BlackIs1) // invert the data.
            {
                for (int i = 0; i < decodedData.Length; i++)
                {
                    decodedData[i] = (byte)~decodedData[i];
                }
            }
            return decodedData;
        }
        #region private
        internal PdfParser Parser
        {
            get { return _parser; }
        }

        /// <summary>
        /// Entry point used by Content and GetStreamData. It optionally records the flag later
        /// passed to Decrypt, then parses from the parser's shared document stream, expecting the
        /// "id gen obj" header.
        /// </summary>
        internal void Load(bool? isXRefObject = null)
        {
            if (isXRefObject.HasValue)
            {
                _isXRefObject = isXRefObject.Value;
            }
            var br = new BinaryReader(_parser.DocumentStream);
            Load(br, true);
        }

        /// <summary>
        /// Parses the object at Offset once, returning at once if content is already cached or
        /// Offset is negative. The stream position is restored in finally, so a caller reading
        /// sequentially from br is not disturbed.
        /// </summary>
        internal void Load(BinaryReader br, bool readHeader)
        {
            if (_content != null)
                return;
            if (Offset < 0)
                return;
            var stream = br.BaseStream;
            var currentOffset = stream.Position; // stored current offset
            stream.Seek(Offset, SeekOrigin.Begin);
            try
            {
                if (readHeader)
                {
                    // int.Parse throws FormatException on a malformed header; that exception is
                    // caught below and reported.
                    var id = int.Parse(_parser.GetToken(br));
                    var generation = int.Parse(_parser.GetToken(br));
                    var obj = _parser.GetToken(br);
                    // The header must match ID and Generation unless either one is -1, and the
                    // third token must be "obj".
                    if ((ID > -1 && id != ID)
                        || (Generation > -1 && generation != Generation)
                        || obj != "obj")
                        PdfParser.Throw("inconsistent object id/generation info");
                    ID = id;
                    Generation = generation;
                }
                Content = _parser.GetObject(br);
                var result = _parser.GetToken(br);
                if (result == "stream")
                {
                    var dict = Dictionary;
                    // The just-parsed dictionary is handed to GetStream, and the token read after
                    // the stream data becomes the end token checked below.
                    _streamData = _parser.GetStream(br, dict);
                    result = _parser.GetToken(br);
                }
                // "endobj" is required only when the header was read.
                if (readHeader && result != "endobj")
                    PdfParser.Throw("missing 'endobj' token");
            }
            catch (PdfParserException ex)
            {
                // Only these three exception types are reported; any other exception propagates to
                // the caller. Because Content may already have been assigned before a later
                // failure, the retry on next access happens only if the failure came first.
                if (_parsingErrorAction != null)
                {
                    _parsingErrorAction(this, new ParsingErrorEventArgs(ex));
                }
            }
            catch (ArgumentNullException ex)
            {
                if (_parsingErrorAction != null)
                {
                    _parsingErrorAction(this, new ParsingErrorEventArgs(ex));
                }
            }
            catch (FormatException ex)
            {
                if (_parsingErrorAction != null)
                {
                    _parsingErrorAction(this, new ParsingErrorEventArgs(ex));
                }
            }
            finally
            {
                stream.Seek(currentOffset, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Undoes PNG or TIFF prediction by delegating to Predictor.Decode.
        /// </summary>
        internal static byte[] DecodePredictor(byte[] data, Dictionary<string, Object> decodeParameters)
        {
            return Predictor.Decode(data, decodeParameters);
        }


        #endregion


        /// <summary>
        /// Implements the RC4 stream cipher. Prepare4Key runs the key schedule, and each Encrypt4
        /// call continues the same keystream. Encrypting and decrypting are therefore the same XOR,
        /// and the order of calls matters.
        /// </summary>
        internal class RC4Encryption
        {
            int _x;
            int _y;
            byte[] _state = new byte[256];

            public RC4Encryption()
            {
            }

            public void Prepare4Key(byte[] key)
            {
                Prepare4Key(key, 0, key.Length);
            }

            /// <summary>
            /// Runs the key schedule over key[off..off+len), repeating the key cyclically; len must
            /// be positive. It resets the state and both counters, so it can also re-key an
            /// instance.
            /// </summary>
            public void Prepare4Key(byte[] key, int off, int len)
            {
                int keyIndex = 0;
                int j = 0;
                for (int i = 0; i < 256; ++i)
                {
                    _state[i] = (byte)i;
                }
                _x = 0;
                _y = 0;
                for (int i = 0; i < 256; ++i)
                {
                    // + binds tighter than &, so j becomes (key byte + state[i] + j) mod 256.
                    j = key[keyIndex + off] + _state[i] + j & byte.MaxValue;
                    byte swap = _state[i];
                    _state[i] = _state[j];
                    _state[j] = swap;
                    keyIndex = (keyIndex + 1) % len;
                }
            }

            /// <summary>
            /// XORs len bytes from dataIn at off with the next keystream bytes into dataOut at
            /// offOut. In-place use works because each byte is read before it is written.
            /// </summary>
            public void Encrypt4(byte[] dataIn, int off, int len, byte[] dataOut, int offOut)
            {
                int end = len + off;
                for (int index = off; index < end; ++index)
                {
                    _x = _x + 1 & byte.MaxValue;
                    _y = _state[_x] + _y & byte.MaxValue;
                    byte swap = _state[_x];
                    _state[_x] = _state[_y];
                    _state[_y] = swap;
                    dataOut[index - off + offOut] = (byte)(dataIn[index] ^ _state[_state[_x] + _state[_y] & byte.MaxValue]);
                }
            }

            public void Encrypt4(byte[] data, int off, int len)
            {
                Encrypt4(data, off, len, data, off);
            }

            public void Encrypt4(byte[] dataIn, byte[] dataOut)
            {
                Encrypt4(dataIn, 0, dataIn.Length, dataOut, 0);
            }

            public void Encrypt4(byte[] data)
            {
                Encrypt4(data, 0, data.Length, data, 0);
            }

            /// <summary>
            /// Returns a new array and leaves data unchanged.
            /// </summary>
            public byte[] Decrypt4(byte[] data)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    byte[] dataOut = new byte[data.Length];
                    Encrypt4(data, 0, data.Length, dataOut, 0);
                    if (dataOut != null)
                    {
                        ms.Write(dataOut, 0, dataOut.Length);
                    }
                    return ms.ToArray();
                }
            }
        }
        /// <summary>
        /// Reverses the prediction step described by /DecodeParms on Flate or LZW output.
        /// </summary>
        internal static class Predictor
        {
            internal static byte[] Decode(byte[] data, Dictionary<string, Object> decodeParameters)
            {
                object obj;

                // When an entry is missing the defaults are predictor 1, colors 1, 8 bits per
                // component and 1 column. int.Parse throws on a non-integer value.
                int predictor = 1;
                if (decodeParameters.TryGetValue("/Predictor", out obj))
                {
                    predictor = int.Parse(obj.ToString());
                }

                int colors = 1;
                if (decodeParameters.TryGetValue("/Colors", out obj))
                {
                    colors = int.Parse(obj.ToString());
                }

                int bitsPerComponent = 8;
                if (decodeParameters.TryGetValue("/BitsPerComponent", out obj))
                {
                    bitsPerComponent = int.Parse(obj.ToString());
                }

                int columns = 1;
                if (decodeParameters.TryGetValue("/Columns", out obj))
                {
                    columns = int.Parse(obj.ToString());
                }
                // A value of 1 or an unknown value leaves data as is. 2 is the TIFF predictor, and
                // 10 to 15 all use the PNG decoder, where each row's own tag byte picks the
                // filter.
                switch (predictor)
                {
                    case 1:
                        return data;
                    case 2:
                        return TiffPredictor(data, colors, columns);
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                        return PngPretictor(data, columns, colors, bitsPerComponent);
                    default:
                        return data;
                }
            }

            /// <summary>
            /// Undoes TIFF prediction in place by adding to each byte the byte one pixel earlier in
            /// the same row; each component is treated as one byte. With colors 3 and columns 4 a
            /// row is 12 bytes, so row 0 updates offsets 3 through 11.
            /// </summary>
            private static byte[] TiffPredictor(byte[] data, int colors, int columns)
            {
                // Trailing bytes that do not fill a whole row are left as they are.
                int rows = data.Length / (columns * colors);
                int offset = 0;

                for (int row = 0; row < rows; row++)
                {
                    offset = colors * (row * columns + 1);
                    for (int col = colors; col < columns * colors; col++)
                    {
                        data[offset] += data[offset - colors];
                        offset++;
                    }
                }
                return data;
            }


            /// <summary>
            /// Undoes PNG prediction row by row. Each row is a filter-type byte followed by rowSize
            /// data bytes, and the tag bytes are left out of the output.
            /// </summary>
            private static byte[] PngPretictor(byte[] data, int columns, int colors, int bpc)
            {
                List<byte[]> dataList = new List<byte[]>();

                // rowSize rounds bits up to whole bytes: 5 columns x 3 colors x 8 bits gives 15
                // bytes, so each encoded row is 16 bytes.
                var rowSize = columns * colors * bpc;
                rowSize = (int)Math.Ceiling((double)rowSize / 8);
                // bytes to use for prediction
                //( minimum of 1 byte )
                int reach = (int)Math.Ceiling((double)(bpc * colors) / 8);
                byte[] curLine = null;
                byte[] prevLine = null;

                var stream = new MemoryStream(data);

                // Only complete rows are decoded; a shorter remainder at the end is dropped.
                while (stream.Length - stream.Position >= rowSize + 1)
                {
                    int filterType = stream.ReadByte() & 0xff;

                    curLine = new byte[rowSize];
                    for (int i = 0; i < curLine.Length; i++)
                    {
                        curLine[i] = (byte)stream.ReadByte();
                    }

                    switch (filterType)
                    {
                        case 0:
                            // None 
                            break;
                        case 1:
                            // Sub
                            doSubLine(curLine, bpc, colors);
                            break;
                        case 2:
                            // up
                            doUpLine(curLine, prevLine);
                            break;
                        case 3:
                            // average
                            doAverageLine(curLine, prevLine, bpc, colors);
                            break;
                        case 4:
                            // paeth
                            doPaethLine(curLine, prevLine, bpc, colors, rowSize);
                            break;
                        // Unknown filter types keep the row's bytes unchanged.
                        default:
                            break;
                    }

                    // The reconstructed row becomes prevLine, because Up, Average and Paeth work
                    // from decoded values rather than raw ones.
                    dataList.Add(curLine);
                    prevLine = curLine;
                }

                List<byte> ret = new List<byte>();
                foreach (var item in dataList)
                {
                    ret.AddRange(item);
                }
                return ret.ToArray();
            }

            /// <summary>
            /// Implements PNG Sub by adding the byte one pixel to the left. Bytes in the first
            /// pixel have no left neighbour and stay as they are.
            /// </summary>
            internal static void doSubLine(byte[] curLine, int bitsPerComponent, int colors)
            {
                // Bytes per pixel, rounded up with a minimum of 1: 3 colors at 8 bits give 3, and
                // 1 color at 1 bit gives 1.
                int reach = (int)Math.Ceiling((double)(bitsPerComponent * colors) / 8);

                for (int i = 0; i < curLine.Length; i++)
                {
                    var left = i - reach;
                    if (left >= 0)
                    {
                        // The byte += wraps modulo 256, as PNG arithmetic requires. curLine[left]
                        // is already reconstructed because i runs left to right.
                        curLine[i] += curLine[left];
                    }
                }
            }

            internal static void doUpLine(byte[] curLine, byte[] prevLine)
            {
                // The first row has nothing above it, so Up leaves it unchanged.
                if (prevLine == null) return;
                for (int i = 0; i < curLine.Length; i++)
                {
                    curLine[i] += prevLine[i];
                }
            }

            internal static void doAverageLine(byte[] curLine, byte[] prevLine, int bitsPerComponent, int colors)
            {
                int reach = (int)Math.Ceiling((double)(bitsPerComponent * colors) / 8);
                for (int i = 0; i < curLine.Length; i++)
                {
                    var left = 0;
                    var up = 0;
                    var leftIndex = i - reach;
                    if (leftIndex >= 0)
                    {
                        left = curLine[leftIndex] & 0xff;
                    }
                    if (prevLine != null)
                    {
                        up = prevLine[i] & 0xff;
                    }
                    // Adds floor((left + up) / 2) of the reconstructed neighbours, each treated as
                    // 0 when absent. Left 200 and up 101 add 150.
                    curLine[i] += (byte)Math.Floor((double)(left + up) / 2);
                }
            }
            /// <summary>
            /// Implements PNG Paeth, predicting each byte from its left, up and upper-left
            /// neighbours. On the first row the missing previous line is all zeros.
            /// </summary>
            internal static void doPaethLine(byte[] curLine, byte[] prevLine, int bitsPerComponent, int colors, int rowSize)
            {
                if (prevLine == null) prevLine = new byte[curLine.Length];
                // Uses integer division: 3 colors at 8 bits give 3, and anything below 8 bits per
                // pixel gives 0.
                int reach = colors * bitsPerComponent / 8;
                // For the first pixel, left and upper-left are 0, so the predictor reduces to the
                // byte above.
                for (int i = 0; i < reach; i++)
                {
                    curLine[i] += prevLine[i];
                }

                for (int i = reach; i < rowSize; i++)
                {
                    var a = curLine[i - reach] & 0xff;
                    var b = prevLine[i] & 0xff;
                    var c = prevLine[i - reach] & 0xff;
                    var distance = a + b - c;
                    var da = Math.Abs(distance - a);
                    var db = Math.Abs(distance - b);
                    var dc = Math.Abs(distance - c);
                    // Ties go to left, then up, then upper-left. With a=10, b=20 and c=15, p is 15
                    // and the distances are 5, 5 and 0, so c is added.
                    curLine[i] += (byte)(da <= db && da <= dc ? a : db <= dc ? b : c);
                }
            }

            /// <summary>
            /// Standalone form of the same Paeth choice, using the same tie order.
            /// </summary>
            internal static int paeth(int left, int up, int upLeft)
            {
                int p = left + up - upLeft;
                int pLeft = Math.Abs(p - left);
                int pUp = Math.Abs(p - up);
                int pUpLeft = Math.Abs(p - upLeft);


                if (pLeft <= pUp && pLeft <= pUpLeft)
                {
                    return left;
                }
                if (pUp <= pUpLeft)
                {
                    return up;
                }
                return upLeft;
            }
        }
    }
}
