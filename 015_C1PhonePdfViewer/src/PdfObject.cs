using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using C1.C1Zip;
using System.Windows.Media;
#if NETFX_CORE
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
#else
using System.Windows;
using System.Windows.Media;
#endif

namespace C1.Phone.PdfViewer
{

    internal class PdfObject
    {
        #region Private fields

        private PdfParser _parser;
        private object _content;
        internal byte[]  _streamData;

        private static Action<object, ParsingErrorEventArgs> _parsingErrorAction;
        #endregion
        #region Public Internal Methods

        #region Constructors

        internal PdfObject(PdfParser parser, int id, int generation)
        {
            _parser = parser;
            ID = id;
            Generation = generation;
            Offset = -1; // not specified
            _parsingErrorAction = parser.ParsingErrorAction;
        }

        #endregion
        #region Internal Properties

        public int ID { get; set; }

        public int Generation { get; set; }

        public int Offset { get; set; }

        internal bool Decrypted { get; set; }

        public object Content
        {
            get
            {
                Load();
                return _content;
            }
            set { _content = value; }
        }

        public Dictionary<string, object> Dictionary
        {
            get { return Content as Dictionary<string, object>; }
        }

        internal ImageSource ImageSource;

        internal PdfObject PageParentForXObject;

        public object GetValue(string key)
        {
            object value = null;
            Dictionary<string, object> dict = Dictionary;
            if (dict != null)
                dict.TryGetValue(key, out value);
            return value;
        }

        public PdfObject GetPdfObject(string key)
        {
            object value = GetValue(key);
            return value as PdfObject;
        }

        public Dictionary<string, object> GetDictionary(string key)
        {
            object obj = GetValue(key);
            return AsDict(obj);
        }

        /// <summary>
        /// Special handling for /Resources that honors the hierarchy defined in the spec (e.g. for XObjects)
        /// </summary>
        public Dictionary<string, object> GetResource(string key)
        {
            PdfObject obj = this;
            while (true)
            {
                // try resources dictionary
                Dictionary<string, object> dict = obj.GetDictionary("/Resources");
                object value;
                if (dict != null && dict.TryGetValue(key, out value))
                {
                    return AsDict(value);
                }
                // look up the parent node if we haven't been found anything
                PdfObject parentObj = obj.GetPdfObject("/Parent");
                if (parentObj == null)
                {
                    // if we are at the root object use the page parent from an xobject if there is any (careful, we could be in an endless loop after that)
                    parentObj = obj.PageParentForXObject;
                }
                if (parentObj != null)
                {
                    // next try parent
                    obj = parentObj;
                }
                else
                    return null; // nothing found at all, return null
            }
        }

        public List<object> GetList(string key)
        {
            object obj = GetValue(key);
            return AsList(obj);
        }

        internal static List<object> AsList(object obj)
        {
            return Dereference(obj) as List<object>;
        }

        internal static object Dereference(object obj)
        {
            PdfObject pdfObj = obj as PdfObject;
            if (pdfObj == null)
                return obj;
            return pdfObj.Content;
        }

        internal static Dictionary<string, object> AsDict(object obj)
        {
            return Dereference(obj) as Dictionary<string, object>;
        }

        public string GetString(string key)
        {
            object obj = Dereference(GetValue(key));
            string s = obj is byte[] ? PdfEncoding.GetString((byte[])obj) : obj as string;
            s = PdfParser.UnquoteString(s);
            return s;
        }

        public int GetInt(string key)
        {
            string s = GetString(key);
            return int.Parse(s);
        }

        public byte[] GetStreamData()
        {
            Load();
            byte[] data = _streamData;
            if (data == null || data.Length == 0)
                return new byte[0];
            if (Decrypted)
                return data;
            data = _parser.Encrypt(data, ID, Generation);
            object parms = GetValue("/DecodeParms") ?? GetValue("/DP");
            string filter = GetString("/Filter");
            if (filter != null)
            {
                data = Decode(filter, Dereference(parms) as Dictionary<string, object>, data);
            }
            else
            {
                // multiple filters
                object filters = GetValue("/Filter");
                List<object> filterArray = null;
                if (filters is PdfObject)
                {
                    if ((filters as PdfObject).Content is List<object>)
                    {
                        filterArray = (filters as PdfObject).Content as List<object>;
                    }
                }
                else
                {
                    filterArray = filters as List<object>;
                }
                if (filterArray != null)
                {
                    List<object> decodeParmArray = parms as List<object>;
                    if (decodeParmArray == null)
                    {
                        // no dict or null entries
                        for (int k = 0; k < filterArray.Count; ++k)
                            data = Decode(filterArray[k] as string, null, data);
                    }
                    else
                    {
                        for (int k = 0; k < filterArray.Count; ++k)
                        {
                            Dictionary<string, object> decodeParms = k < decodeParmArray.Count ? Dereference(decodeParmArray[k]) as Dictionary<string, object> : null;
                            data = Decode(filterArray[k] as string, decodeParms, data);
                        }
                    }
                }
            }

            return data;
        }


        /// <returns>The array of bytes of the decoded stream (or the original data in case of unknown filter)</returns>
        internal byte[] Decode(string filter, Dictionary<string, object> decodeParms, byte[] data)
        {
            if (filter == "/FlateDecode")
            {
                using (MemoryStream ms = new MemoryStream(data, 2, data.Length - 2))
                {
                    using (C1ZStreamReader zip = new C1ZStreamReader(ms, false, false))
                    {
                        using (MemoryStream output = new MemoryStream())
                        {
                            Util.CopyTo(zip, output);
                            data = output.ToArray();
                        }
                    }
                }
                if (decodeParms != null)
                {
                    data = DecodePredictor(data, decodeParms);
                }
            }
            if (filter == "/LZWDecode")
            {
                using (MemoryStream output = new MemoryStream())
                {
                    LZWDecoder lzw = new LZWDecoder(this.Parser.ParsingErrorAction);
                    lzw.Decode(data, output);
                    data = output.ToArray();
                }
                if (decodeParms != null)
                {
                    data = DecodePredictor(data, decodeParms);
                }
            }
            else if (filter == "/A85" || filter == "/ASCII85Decode")
            {
                using (MemoryStream ms = new MemoryStream(data))
                {
                    data = ASCII85Decode(ms);
                }
            }
            else if (filter == "/CCITTFaxDecode")
            {
                int width = this.GetInt("/Width");
                int height = this.GetInt("/Height");
                if (width <= 0 || height <= 0 || (((long)width + 7) / 8) * height > int.MaxValue)
                {
                    return data;
                }
                int k = 0;
                bool blackIs1 = false;
                bool byteAlign = false;
                if (decodeParms != null)
                {
                    object obj;
                    if (decodeParms.TryGetValue("/K", out obj))
                    {
                        int.TryParse(obj.ToString(), out k);
                    }
                    if (decodeParms.TryGetValue("/BlackIs1", out obj))
                    {
                        bool.TryParse(obj.ToString(), out blackIs1);
                    }
                    if (decodeParms.TryGetValue("/EncodedByteAlign", out obj))
                    {
                        bool.TryParse(obj.ToString(), out byteAlign);
                    }
                }
                var outputData = new byte[((width + 7) / 8) * height];
                TIFFFaxDecompressor decompressor = new TIFFFaxDecompressor(this.Parser.ParsingErrorAction);
                if (k >= 0)
                {
                    // Group 3 Fax
                    int optionsT = 0;
                    optionsT |= (k > 0) ? 1 : 0;
                    optionsT |= (byteAlign) ? 4 : 0;
                    decompressor.SetOptions(1, 3, optionsT, 0);
                    decompressor.DecodeRaw(outputData, data, width, height);
                    if (decompressor.fails > 0)
                    {
                        byte[] deflateOutputData = new byte[((width + 7) / 8) * height];
                        int oldFails = decompressor.fails;
                        decompressor.SetOptions(1, 2, optionsT, 0);      // retry with the other compression mode
                        decompressor.DecodeRaw(deflateOutputData, data, width, height);
                        if (decompressor.fails < oldFails)
                            outputData = deflateOutputData;
                    }
                }
                else
                {
                    // Group 4 Fax
                    TIFFFaxDecoder dec2 = new TIFFFaxDecoder(1, width, height);
                    dec2.DecodeT6(outputData, data, 0, height, 0);
                }
                data = outputData;
            }
            return data;
        }

        public static byte[] ASCII85Decode(Stream inp)
        {
            using (MemoryStream dataOut = new MemoryStream())
            {
                int state = 0;
                int[] chn = new int[5];
                int ch;
                int r;
                int b;
                while ((ch = inp.ReadByte()) != -1)
                {
                    if (ch == '~')
                        break;
                    if (ch == 0)
                        continue;
                    if (char.IsWhiteSpace((char)ch))
                        continue;
                    if (ch == 'z' && state == 0)
                    {
                        dataOut.WriteByte((byte)0);
                        dataOut.WriteByte((byte)0);
                        dataOut.WriteByte((byte)0);
                        dataOut.WriteByte((byte)0);
                        continue;
                    }
                    if (ch < '!' || ch > 'u')
                        throw new ArgumentException("Illegal character in ASCII85decode");
                    chn[state] = ch - '!';
                    ++state;
                    if (state == 5)
                    {
                        state = 0;
                        r = 0;
                        for (b = 0; b < 5; ++b)
                            r = r * 85 + chn[b];
                        dataOut.WriteByte((byte)(r >> 24));
                        dataOut.WriteByte((byte)(r >> 16));
                        dataOut.WriteByte((byte)(r >> 8));
                        dataOut.WriteByte((byte)r);
                    }
                }
                r = 0;
                if (state == 2)
                {
                    r = chn[0] * 85 * 85 * 85 * 85 + (chn[1] + 1) * 85 * 85 * 85 + 85 * 85 + 85;
                    dataOut.WriteByte((byte)(r >> 24));
                }
                else if (state == 3)
                {
                    r = chn[0] * 85 * 85 * 85 * 85 + chn[1] * 85 * 85 * 85 + (chn[2] + 1) * 85 * 85 + 85;
                    dataOut.WriteByte((byte)(r >> 24));
                    dataOut.WriteByte((byte)(r >> 16));
                }
                else if (state == 4)
                {
                    r = chn[0] * 85 * 85 * 85 * 85 + chn[1] * 85 * 85 * 85 + chn[2] * 85 * 85 + (chn[3] + 1) * 85;
                    dataOut.WriteByte((byte)(r >> 24));
                    dataOut.WriteByte((byte)(r >> 16));
                    dataOut.WriteByte((byte)(r >> 8));
                }
                return dataOut.ToArray();
            }
        }

        #endregion
        #endregion


        #region Private helpers

        internal PdfParser Parser
        {
            get { return _parser; }
        }

        internal void Load()
        {
            BinaryReader br = new BinaryReader(Parser.DocumentStream);
            Load(br, true);
        }

        internal void Load(BinaryReader br, bool readHeader)
       {
            if (_content != null)
                return;
            if (Offset < 0)
                return; // no content available
            Stream s = br.BaseStream;
            long originalPosition = s.Position;
            s.Seek(Offset, SeekOrigin.Begin);
            try
            {
                if (readHeader)
                {
                    int id = int.Parse(Parser.GetToken(br));
                    int gen = int.Parse(Parser.GetToken(br));
                    string token = Parser.GetToken(br);
                    if ((ID > -1 && id != ID) || (Generation > -1 && gen != Generation) || token != "obj")
                        PdfParser.Throw("inconsistent object id/generation info");
                    ID = id;
                    Generation = gen;
                }
                _content = Parser.GetObject(br);
                string next = Parser.GetToken(br);
                if (next == "stream")
                {
                    Dictionary<string, object> dict = Dictionary;
                    _streamData = Parser.GetStream(br, dict);
                    next = Parser.GetToken(br);
                }
                if (readHeader && next != "endobj")
                {
                    PdfParser.Throw("missing 'endobj' token");
                }

            }
            catch(PdfParserException ex)
            {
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
                s.Seek(originalPosition, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Respects decode predictors (if defined in parameters)
        /// </summary>
        internal static byte[] DecodePredictor(byte[] data, Dictionary<string, object> decodeParameters)
        {
            object test;
            if (!decodeParameters.TryGetValue("/Predictor", out test))
            {
                return data;
            }
            int predictor;
            if (!int.TryParse(test.ToString(), out predictor))
            {
                return data;
            }
            int colors = 1;
            if (decodeParameters.TryGetValue("/Colors", out test))
            {
                int.TryParse(test.ToString(), out colors);
            }
            int columns = 1;
            if (decodeParameters.TryGetValue("/Columns", out test))
            {
                int.TryParse(test.ToString(), out columns);
            }
            int bpc = 8;
            if (decodeParameters.TryGetValue("/BitsPerComponent", out test))
            {
                int.TryParse(test.ToString(), out bpc);
            }
            if (colors <= 0 || columns <= 0 || bpc <= 0 || (long)colors * bpc > int.MaxValue)
            {
                return data;
            }
            long rowBits = (long)colors * columns * bpc;
            if ((rowBits + 7) / 8 > int.MaxValue)
            {
                return data;
            }
            int bytesPerPixel;
            int rows;
            int i, k;
            int p, q;
            if (predictor == 2)
            {
                rows = (int)(data.Length / ((long)columns * colors));
                bytesPerPixel = columns;
                for (i = 0; i < rows; i++)
                {
                    for (k = 1; k < bytesPerPixel; k++)
                    {
                        p = i * columns + k;
                        p *= colors;
                        for (q = 0; q < colors; q++)
                            data[p + q] += data[q + p - colors];
                    }
                }
            }
            if (predictor <= 10)
            {
                // No optimum support as we never use this in LZW or Flate.
                return data;
            }
            int bpp = (int)(((long)colors * bpc) / 8);
            int rowSize = (int)((rowBits + 7) / 8);
            byte[] curr = new byte[rowSize];
            byte[] prior = new byte[rowSize];
            using (MemoryStream inpStream = new MemoryStream(data))
            {
                using (BinaryReader inp = new BinaryReader(inpStream))
                {
                    using (MemoryStream outpstr = new MemoryStream())
                    {
                        while (true)
                        {
                            int filterMethod = 0;
                            try
                            {
                                if (inp.PeekChar() < 0)
                                {
                                    return outpstr.ToArray();
                                }
                                filterMethod = inp.ReadByte();
                                for (int i2 = 0; i2 < rowSize; )
                                {
                                    int rd = inp.Read(curr, i2, rowSize - i2);
                                    if (rd <= 0)
                                    {
                                        return outpstr.ToArray();
                                    }
                                    i2 += rd;
                                }
                            }
                            catch(Exception ex)
                            {
                                if (_parsingErrorAction != null)
                                {
                                    _parsingErrorAction(null, new ParsingErrorEventArgs(ex));
                                }
                                return outpstr.ToArray();
                            }
                            switch (filterMethod)
                            {
                                case 0:
                                    break;
                                case 1:
                                    for (int i2 = bpp; i2 < rowSize; i2++)
                                    {
                                        curr[i2] += curr[i2 - bpp];
                                    }
                                    break;
                                case 2:
                                    for (int i2 = 0; i2 < rowSize; i2++)
                                    {
                                        curr[i2] += prior[i2];
                                    }
                                    break;
                                case 3:
                                    for (int i2 = 0; i2 < bpp; i2++)
                                    {
                                        curr[i2] += (byte)(prior[i2] / 2);
                                    }
                                    for (int i2 = bpp; i2 < rowSize; i2++)
                                    {
                                        curr[i2] += (byte)(((curr[i2 - bpp] & 0xff) + (prior[i2] & 0xff)) / 2);
                                    }
                                    break;
                                case 4:
                                    for (int i2 = 0; i2 < bpp; i2++)
                                    {
                                        curr[i2] += prior[i2];
                                    }
                                    for (int i2 = bpp; i2 < rowSize; i2++)
                                    {
                                        int a = curr[i2 - bpp] & 0xff;
                                        int b = prior[i2] & 0xff;
                                        int c = prior[i2 - bpp] & 0xff;

                                        int p2 = a + b - c;
                                        int pa = System.Math.Abs(p2 - a);
                                        int pb = System.Math.Abs(p2 - b);
                                        int pc = System.Math.Abs(p2 - c);
                                        if (pa <= pb && pa <= pc)
                                            curr[i2] += (byte)a;
                                        else if (pb <= pc)
                                            curr[i2] += (byte)b;
                                        else
                                            curr[i2] += (byte)c;
                                    }
                                    break;
                                default:
                                    // Error -> return data as is
                                    return data;
                            }
                            outpstr.Write(curr, 0, curr.Length);
                            // swap curr and prior
                            byte[] tmp = prior;
                            prior = curr;
                            curr = tmp;
                        }
                    }
                }
            }
        }

        #endregion
        #region Private classes

        internal class RC4Encryption
        {
            private int _x;
            private int _y;
            private byte[] _state = new byte[256];

            public RC4Encryption()
            {
            }

            public void Prepare4Key(byte[] key)
            {
                Prepare4Key(key, 0, key.Length);
            }

            public void Prepare4Key(byte[] key, int off, int len)
            {
                int keyIndex = 0;
                int j = 0;
                for (int i = 0; i < 256; ++i)
                    _state[i] = (byte)i;
                _x = 0;
                _y = 0;
                byte swap;
                for (int i = 0; i < 256; ++i)
                {
                    j = (int)key[keyIndex + off] + _state[i] + j & (int)byte.MaxValue;
                    swap = _state[i];
                    _state[i] = _state[j];
                    _state[j] = swap;
                    keyIndex = (keyIndex + 1) % len;
                }
            }

            public void Encrypt4(byte[] dataIn, int off, int len, byte[] dataOut, int offOut)
            {
                int end = len + off;
                byte swap;
                for (int i = off; i < end; ++i)
                {
                    _x = _x + 1 & byte.MaxValue;
                    _y = (int)_state[_x] + _y & (int)byte.MaxValue;
                    swap = _state[_x];
                    _state[_x] = _state[_y];
                    _state[_y] = swap;
                    dataOut[i - off + offOut] = (byte)((uint)dataIn[i] ^ (uint)_state[(int)_state[_x] + (int)_state[_y] & (int)byte.MaxValue]);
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

            public byte[] Decrypt4(byte[] data)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    byte[] TempData = new byte[data.Length];
                    Encrypt4(data, 0, data.Length, TempData, 0);
                    if (TempData != null)
                        ms.Write(TempData, 0, TempData.Length);
                    return ms.ToArray();
                }
            }
        }
        #endregion
    }
}
