/*
 * Reads a whole PDF into memory, finds the cross-reference data from the end of the file and
 * builds a map from object numbers to PdfObject entries. It then walks the catalog's page tree and
 * top-level outline. Tokenizing helpers (GetToken, GetObject, GetDictionary, GetList, GetString,
 * GetHexString, GetStream) all read byte by byte from a BinaryReader, either over the in-memory
 * file or over an object stream's decoded buffer. When the trailer or an xref stream names an
 * encryption dictionary, the password is checked as soon as both that dictionary and the ID array
 * are known. Decrypt later derives a per-object RC4 or AES key from the key bytes kept by that
 * check. Font encodings are cached per font object by DecodeString, and the CID helpers only find
 * fonts already cached there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using System.Windows.Controls;

namespace FennoRa.PdfViewer
{
    /// <summary>
    /// Holds the parse state for one document at a time; each Parse call clears the object map,
    /// catalog, encryption, ID, info and form state before reading, so one instance can be reused
    /// for several files.
    /// </summary>
    internal class PdfParser : IDisposable
    {
        /// <summary>
        /// Names are kept with their leading slash because GetToken returns names that way and
        /// GetDictionary stores keys exactly as tokenized.
        /// </summary>
        internal const string PARENT = "/Parent";
        internal const string SUBTYPE = "/Subtype";
        internal const string MK = "/MK";
        internal const string BC = "/BC";
        internal const string BG = "/BG";
        internal const string WIDGET = "/Widget";
        internal const string HIGHLIGHT = "/Highlight";
        internal const string CARET = "/Caret";
        internal const string TEXT = "/Text";
        internal const string FF = "/Ff";
        internal const string SIGNATURE = "/Sig";

        internal const string DescendantFonts = "/DescendantFonts";
        internal const string CIDSystemInfo = "/CIDSystemInfo";
        internal const string Registry = "/Registry";
        internal const string Ordering = "/Ordering";

        /// <summary>
        /// Only Identity_H carries a slash; the other two are plain strings, and UniJIS_UCS2_HW_H
        /// is passed as is to the encoding's IsAdobeEncoding check in ParseCIDAndUnicode.
        /// </summary>
        internal const string Identity_H = "/Identity-H";
        internal const string _90ms_RKSJ_UCS2 = "90ms-RKSJ";
        internal const string UniJIS_UCS2_HW_H = "UniJIS-UCS2-HW-H";

        /// <summary>
        /// Maps object number to its PdfObject. Entries are created as placeholders when a
        /// reference is tokenized, by classic xref rows, by xref stream rows, by object stream
        /// headers or by the fallback scan, and all of them share the same instance per number.
        /// </summary>
        private Dictionary<int, PdfObject> _objects;
        private List<PdfPage> _pages;
        private List<PdfOutlineNode> _outline;
        /// <summary>
        /// In-memory copy of the whole input with trailing zero bytes cut off; every offset read
        /// from xref data is a position in this stream.
        /// </summary>
        private MemoryStream _stream;
        private PdfObject _catalog;
        /// <summary>
        /// Key bytes returned by StandardEncryption when a password check succeeds; Decrypt hashes
        /// them first, so Decrypt needs a successful IsPassword beforehand.
        /// </summary>
        private byte[] userPassword;
        private PdfObject _encrypt;
        private List<object> _ID;
        /// <summary>
        /// Object numbers named by an xref stream's /Encrypt and /Root entries, -1 when none;
        /// LoadXRefObject compares each table row against them to set Encrypt and the catalog as
        /// soon as their offsets are known.
        /// </summary>
        private int _encryptID = -1;
        private int _catalogID = -1;
        private PdfObject _info;
        private PdfObject _acroform;
        private string _password;
        /// <summary>
        /// Whitespace found between "startxref" and its number at the file end, such as "\r\n";
        /// GetStream treats it as the line ending that follows a "stream" keyword.
        /// </summary>
        private string _separator;
        private bool _fastMode;
        /// <summary>
        /// Receives exceptions from broken arrays in GetObject; the constructor makes it a no-op
        /// when no handler is given, so it is never null after construction.
        /// </summary>
        internal Action<object, ParsingErrorEventArgs> ParsingErrorAction;
        internal Dictionary<int, TextState.EmbeddedFont> _embeddedFonts = new Dictionary<int, TextState.EmbeddedFont>();
        internal Dictionary<PdfObject, FontWidths> FontWidths = new Dictionary<PdfObject, FontWidths>();

        /// <summary>
        /// The setter runs the password check only once the ID array is also known; the ID setter
        /// runs the same test, so the check happens whichever of /Encrypt or /ID is seen first. A
        /// wrong password throws PdfPasswordException out of Parse.
        /// </summary>
        public PdfObject Encrypt
        {
            get { return _encrypt; }
            private set
            {
                _encrypt = value;
                if (_encrypt != null && _ID != null && !IsPassword(this.Password))
                {
                    throw new PdfPasswordException("incorrect  password");
                }
            }
        }

        public List<object> ID
        {
            get { return _ID; }
            private set
            {
                _ID = value;
                if (_encrypt != null && _ID != null && !IsPassword(this.Password))
                {
                    throw new PdfPasswordException("incorrect  password");
                }
            }
        }

        public PdfParser() : this(null, null) { }
        /// <summary>
        /// A null password is treated as the empty string by IsPassword; it must be set here or
        /// through Password before Parse, because the check runs during Parse.
        /// </summary>
        public PdfParser(string password, Action<object, ParsingErrorEventArgs> action = null)
        {
            this._objects = new Dictionary<int, PdfObject>();
            this._pages = new List<PdfPage>();
            this._outline = new List<PdfOutlineNode>();
            this.Password = password;
            ParsingErrorAction = action ?? ((s, e) => { });
        }

        /// <summary>
        /// After Dispose DocumentStream returns null; a later Parse creates a fresh memory stream.
        /// </summary>
        public void Dispose()
        {
            if (_stream != null)
            {
                _stream.Dispose();
                _stream = null;
            }
        }

        /// <summary>
        /// The file is only held open while Parse copies it into memory.
        /// </summary>
        public void Parse(string fileName)
        {
            using (var fs = File.Open(fileName, FileMode.Open, FileAccess.Read))
            {
                this.Parse(fs);
            }
        }

        /// <summary>
        /// Resets the per-document state; pages and outline are cleared further down, after the
        /// cross-reference data and catalog have been found.
        /// </summary>
        public void Parse(Stream stream)
        {
            this._objects.Clear();
            this._catalog = null;
            this._encrypt = null;
            this._ID = null;
            this._info = null;
            this._acroform = null;
            this._encryptID = this._catalogID = -1;
            // Copies the input in 64 KB chunks so that later seeking works even when the source
            // stream cannot seek.
            this._stream = new MemoryStream();
            var buf = new byte[65536];
            int cnt;
            while (true)
            {
                cnt = stream.Read(buf, 0, buf.Length);
                if (cnt == 0) break;
                this._stream.Write(buf, 0, cnt);
            }
            this._stream.Flush();
            this._stream.Position = 0;

            // GetBuffer returns the backing array, which may be longer than Length, so the scan
            // starts at Length. Dropping trailing zero bytes keeps "%%EOF" inside the last 2000
            // bytes that ReadXRef searches; a file ending in "%%EOF\n" plus 10 zero bytes loses
            // those 10 bytes.
            byte[] bytes = this._stream.GetBuffer();
            long i = this._stream.Length;
            while (i > 0 && bytes[i - 1] == 0) i--;
            this._stream.SetLength(i);

            // The reader's encoding has no effect on tokenizing, because GetChar reads single raw
            // bytes and maps them to chars 0 to 255.
            var br = new BinaryReader(this._stream, Encoding.Default);

            byte[] abyte = br.ReadBytes(8);
            // An empty input returns quietly, leaving Pages and Outline empty rather than
            // throwing.
            if (abyte.Length == 0)
            {
                return;
            }

            // Skips a UTF-8 byte order mark and reads the header again from byte 3.
            if (abyte[0] == 0xEF && abyte[1] == 0xBB && abyte[2] == 0xBF)
            {
                br.BaseStream.Position = 3;
                abyte = br.ReadBytes(8);
            }

            string hdr = Encoding.Default.GetString(abyte, 0, abyte.Length);
            // Leading whitespace before "%PDF-" is allowed; anything else throws
            // PdfParserException.
            if (!hdr.TrimStart().StartsWith("%PDF-", StringComparison.InvariantCulture))
            {
                Throw("invalid file format (missing pdf header)");
            }

            // Fills _objects and sets _catalog, Encrypt, ID, _info and _acroform from classic xref
            // tables, xref streams or, failing both, a full scan.
            ReadXRef(br);

            if (this._catalog == null)
            {
                Throw("invalid file format (can't find catalog)");
            }

            var pages = this._catalog.GetPdfObject("/Pages");
            if (pages == null)
            {
                Throw("invalid file format (can't find pages in catalog)");
            }

            this._pages.Clear();
            // The root has no inherited media box, so null is passed and each /Pages node may
            // supply one for its descendants.
            GetPages(pages, null);

            this._outline.Clear();
            // Only top-level outline entries are added, following /First and then each node's Next
            // until it is null.
            var outline = _catalog.GetValue("/Outlines") as PdfObject;
            if (outline != null)
            {
                var item = outline.GetValue("/First") as PdfObject;
                while (item != null)
                {
                    var node = new PdfOutlineNode(this, item.ID);
                    this._outline.Add(node);
                    item = node.Next;
                }
            }
        }

        public List<PdfPage> Pages
        {
            get { return this._pages; }
        }

        public List<PdfOutlineNode> Outline
        {
            get { return this._outline; }
        }

        public bool FastMode
        {
            get { return this._fastMode; }
            set
            {
                this._fastMode = value;
            }
        }

        public event EventHandler<NavigateLinkEventArgs> NavigateLink;
        protected virtual void OnNavigateLink(NavigateLinkEventArgs e)
        {
            if (this.NavigateLink != null)
            {
                this.NavigateLink(this, e);
            }
        }

        /// <summary>
        /// For encrypted files the matching PdfObject is found by comparing its Dictionary with
        /// annot by reference and passed along with the parser; if nothing matches, First throws,
        /// the exception is swallowed and null is passed. Unencrypted files pass null for both.
        /// </summary>
        internal void OnNavigateLink(Dictionary<string, object> annot, List<PdfPage> pages)
        {
            NavigateLinkEventArgs e;
            if (this._encrypt != null)
            {
                PdfObject an = null;
                try
                {
                    an = this.Objects.First(p => p.Value.Dictionary == annot).Value;
                }
                catch (Exception)
                {
                }
                e = new NavigateLinkEventArgs(annot, pages, an, this);
            }
            else
            {
                e = new NavigateLinkEventArgs(annot, pages, null, null);
            }
            OnNavigateLink(e);
        }

        public event EventHandler<TextBlockAddedEventArgs> TextBlockAdded;

        /// <summary>
        /// The event args carry only the block; nothing is raised when no handler is attached.
        /// </summary>
        internal void OnTextBlockAdded(TextBlock t)
        {
            if (TextBlockAdded != null)
            {
                TextBlockAdded(this, new TextBlockAddedEventArgs() { TextBlock = t });
            }
        }

        internal MemoryStream DocumentStream
        {
            get { return this._stream; }
        }

        internal Dictionary<int, PdfObject> Objects
        {
            get { return this._objects; }
        }

        internal PdfObject Info
        {
            get { return _info; }
        }

        /// <summary>
        /// Splits PDF syntax into tokens. Leading whitespace is skipped and null is returned at end
        /// of data. '[', ']', '(' and ')' are single-character tokens that also end a pending
        /// token. '&lt;' and '&gt;' give "&lt;", "&lt;&lt;", "&gt;" or "&gt;&gt;", and '/' starts a
        /// new token. For "&lt;&lt;/Type/Page&gt;&gt;" the calls return "&lt;&lt;", "/Type",
        /// "/Page", "&gt;&gt;". The whitespace that ends a token is consumed.
        /// </summary>
        internal string GetToken(BinaryReader br)
        {
            int ch;

            while (true)
            {
                ch = PeekChar(br);
                if (ch < 0)
                {
                    return null;
                }
                else if (!char.IsWhiteSpace((char)ch))
                {
                    break;
                };
                ReadChar(br);
            }

            // One comment is skipped by reading up to and including its '\n', or to the end of
            // data.
            if (PeekChar(br) == '%')
            {
                char c;

                do
                {
                    if (PeekChar(br) == -1)
                    {
                        break;
                    }
                    c = ReadChar(br);
                }
                while (c != '\n');
            }

            StringBuilder sb = new StringBuilder();

            while (true)
            {
                int c = PeekChar(br);
                if (c < 0) break;

                switch ((char)c)
                {
                    case '[':
                    case ']':
                    case '(':
                    case ')':
                        if (sb.Length > 0)
                        {
                            return sb.ToString();
                        }
                        return ReadChar(br).ToString();

                    case '<':
                    case '>':
                        if (sb.Length > 0)
                        {
                            // A pending "<" or ">" only joins with the same character, so "<"
                            // followed by '<' becomes "<<", while a different character ends the
                            // pending token first.
                            var cc = sb.ToString()[0];
                            if (cc != c)
                            {
                                return sb.ToString();
                            }
                            if (sb.Length == 1)
                            {
                                sb.Append(ReadChar(br));
                                return sb.ToString();
                            }
                        }
                        break;

                    case '/':
                        if (sb.Length > 0)
                        {
                            return sb.ToString();
                        }
                        break;
                }

                // Whitespace ends the token and is consumed rather than left for the next call.
                var chr = ReadChar(br);
                if (char.IsWhiteSpace(chr))
                {
                    break;
                }
                sb.Append(chr);
                // A single '<' or '>' not followed by the same character is returned at once, so
                // hex string digits after "<" are left for GetHexString.
                if (sb.Length == 1)
                {
                    if (chr == '<' || chr == '>')
                    {
                        c = PeekChar(br);
                        if (c != chr)
                        {
                            break;
                        }
                    }
                }
            }
            return sb.ToString();
        }

        internal byte[] GetBuffer(BinaryReader br, string end)
        {
            // The end marker is matched as its UTF-8 bytes against raw bytes of the stream.
            return this.GetBuffer(br, -1, Encoding.UTF8.GetBytes(end));
        }

        // read bytes from stream (same as Stream.Read() but it ensures that
        // all bytes are read or there are no more bytes to read)
        internal byte[] GetBuffer(BinaryReader br, int count, byte[] end = null)
        {
            // match counts how many leading bytes of end have matched so far; on the last byte the
            // earlier matched bytes are removed from buffer and the final one is never added, so
            // the result excludes the marker and the reader sits just after it. With end "EI",
            // reading 'E' then 'I' removes the 'E' and stops. count of zero or less means no size
            // limit.
            var buffer = new List<byte>();
            int match = 0;
            while (PeekChar(br) > -1)
            {
                var c = ReadChar(br);
                if (end != null && end.Length > match && (byte)c == end[match])
                {
                    if (match == end.Length - 1)
                    {
                        buffer.RemoveRange(buffer.Count - match, match);
                        break;
                    }
                    match++;
                }
                else
                {
                    match = 0;
                }
                buffer.Add((byte)c);
                if (count > 0 && buffer.Count >= count) break;
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// Called after the "(" token, hence open starts at 1. Unescaped nested parentheses are
        /// counted and kept as bytes; the ')' that brings open to 0 is dropped and ends the string.
        /// Each char is stored as one byte.
        /// </summary>
        internal byte[] GetString(BinaryReader br)
        {
            int open = 1;
            List<byte> bytes = new List<byte>();
            while (open > 0 && PeekChar(br) > -1)
            {
                var ch = ReadChar(br);
                switch (ch)
                {
                    case '(':
                        open++;
                        break;
                    case ')':
                        open--;
                        break;
                    case '\\':
                        ch = ReadChar(br);
                        if (ch == 't')
                        {
                            ch = '\t';
                            break;
                        }
                        else if (ch == 'n')
                        {
                            ch = '\n';
                            break;
                        }
                        else if (ch == 'r')
                        {
                            ch = '\r';
                            break;
                        }
                        else if (ch == 'b')
                        {
                            ch = '\b';
                            break;
                        }
                        else if (ch == 'f')
                        {
                            ch = '\f';
                            break;
                        }
                        else if (ch == '(')
                        {
                            ch = '(';
                            break;
                        }
                        else if (ch == ')')
                        {
                            ch = ')';
                            break;
                        }
                        else if (ch == '\\')
                        {
                            ch = '\\';
                            break;
                        }
                        else if (ch == '\r' || ch == '\n')
                        {
                            // continue skips the add, so a backslash directly before a line break
                            // produces no byte.
                            continue;
                        }
                        else if (ch >= '0' && ch <= '9')
                        {
                            // Up to three digits are combined in base 8; "\101" gives 1*64 + 0*8 +
                            // 1 = 65.
                            int v = ch - '0';
                            for (int i = 0; i < 2; i++)
                            {
                                var c = PeekChar(br);
                                if (c < '0' || c > '9') break;
                                ch = ReadChar(br);
                                v = v * 8 + (ch - '0');
                            }
                            ch = (char)v;
                        }
                        break;
                }
                if (open > 0 && ch >= 0)
                {
                    bytes.Add((byte)ch);
                }
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// Called after the "&lt;" token. Digit pairs are read with whitespace between them
        /// ignored, and a lone last digit is padded with '0', so "&lt;ABC&gt;" gives 0xAB, 0xC0. A
        /// pair that does not parse as hex adds nothing. The closing '&gt;' is consumed.
        /// </summary>
        internal byte[] GetHexString(BinaryReader br)
        {
            List<byte> list = new List<byte>();
            int c = -1;
            while ((c = PeekChar(br)) > 0 && c != '>')
            {
                var xc = ReadChar(br);
                if (char.IsWhiteSpace(xc)) continue;
                var hexStr = xc.ToString();
                c = PeekChar(br);
                while (c > 0 && char.IsWhiteSpace((char)c))
                {
                    ReadChar(br);
                    c = PeekChar(br);
                }
                hexStr += (c > 0 && c != '>') ? ReadChar(br).ToString() : "0";
                int ivalue;
                if (hexStr != Environment.NewLine && int.TryParse(hexStr, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out ivalue))
                {
                    list.Add((byte)ivalue);
                }
            }
            if (c == '>')
            {
                ReadChar(br);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Returns a Dictionary for "&lt;&lt;", a List for "[", a byte array for literal and hex
        /// strings, a PdfObject for an "n g R" reference, and otherwise the raw token string, which
        /// covers numbers, names, keywords, "]" and "&gt;&gt;".
        /// </summary>
        internal object GetObject(BinaryReader br)
        {
            var t = GetToken(br);
            if (t == "<<")
            {
                return GetDictionary(br);
            }
            if (t == "[")
            {
                // A broken array is reported through ParsingErrorAction and becomes null instead
                // of aborting the caller.
                try
                {
                    return GetList(br);
                }
                catch (Exception ex)
                {
                    if (ParsingErrorAction != null)
                    {
                        ParsingErrorAction(this, new ParsingErrorEventArgs(ex));
                    }
                    return null;
                }
            }
            if (t == "(")
            {
                return GetString(br);
            }
            if (t == "<")
            {
                return GetHexString(br);
            }

            int id, gen;
            long pt;
            string sId, sGen;
            // After an integer the next two tokens are read ahead; if they are an integer and "R"
            // the three form a reference, otherwise the position is rewound so "12 0 obj" returns
            // just "12". A reference creates a placeholder with generation 0 the first time its
            // number is seen, and later references return the same instance.
            if (t != null && int.TryParse(t, out id))
            {
                pt = br.BaseStream.Position;
                sId = GetToken(br);
                sGen = GetToken(br);
                if (int.TryParse(sId, out gen) && sGen == "R")
                {
                    PdfObject obj;
                    if (!_objects.TryGetValue(id, out obj))
                    {
                        obj = new PdfObject(this, id, 0);
                        _objects[id] = obj;
                    }
                    return obj;
                }
                br.BaseStream.Seek(pt, SeekOrigin.Begin);
            }
            return t;
        }

        /// <summary>
        /// Called after "&lt;&lt;". Every key must be a name token; a repeated key keeps the last
        /// value, and running out of data throws.
        /// </summary>
        internal Dictionary<string, object> GetDictionary(BinaryReader br)
        {
            var dict = new Dictionary<string, object>();
            while (true)
            {
                var k = GetToken(br);
                if (k == null)
                {
                    Throw("can't find dictionary end");
                }
                if (k == ">>")
                {
                    break;
                }
                if (!k.StartsWith("/"))
                {
                    Throw("invalid dictionary key");
                }
                var v = this.GetObject(br);
                dict[k] = v;
            }
            return dict;
        }

        /// <summary>
        /// Called after "["; only the token "]" ends the list. A null element, from end of data or
        /// a broken nested array, throws, which GetObject then reports and turns into null.
        /// </summary>
        internal List<object> GetList(BinaryReader br)
        {
            var list = new List<object>();
            while (true)
            {
                var o = this.GetObject(br);
                if (o == null)
                {
                    Throw("can't find list end");
                }
                if (o.ToString() == "]")
                {
                    break;
                }
                list.Add(o);
            }
            return list;
        }

        /// <summary>
        /// Called after the "stream" keyword. Up to _separator.Length line-ending bytes are skipped
        /// when each is '\n' or the matching separator character. /Length may be a direct number or
        /// an indirect object whose Content holds it; exactly that many bytes are read, or null is
        /// returned without /Length. The trailing GetToken consumes the token after the data.
        /// </summary>
        internal byte[] GetStream(BinaryReader br, Dictionary<string, object> dct)
        {
            for (int i = 0; i < this._separator.Length; i++)
            {
                char ic = (char)PeekChar(br);
                if (ic != '\n' && ic != this._separator[i])
                    break;
                ReadChar(br);
            }
            int length = -1;
            object len;
            if (dct != null && dct.TryGetValue("/Length", out len))
            {
                var pLen = len as PdfObject;
                if (pLen != null) len = pLen.Content;
                length = int.Parse(len.ToString());
            }
            var bytes = length > -1 ? br.ReadBytes(length) : null;
            GetToken(br);
            return bytes;
        }

        internal static int PeekChar(BinaryReader br)
        {
            return GetChar(br, true);
        }

        internal static char ReadChar(BinaryReader br)
        {
            return (char)GetChar(br, false);
        }

        /// <summary>
        /// Reads one raw byte from the base stream and returns -1 at the end; PeekChar restores the
        /// position afterwards. ReadChar casts -1 to a char, so callers check PeekChar before
        /// reading.
        /// </summary>
        private static int GetChar(BinaryReader br, bool keepPosition)
        {
            var pos = br.BaseStream.Position;
            if (pos >= br.BaseStream.Length)
            {
                return -1;
            }
            int result = br.ReadByte();
            if (keepPosition) br.BaseStream.Position = pos;
            return result;
        }

        /// <summary>
        /// Strips one outer pair of parentheses only when something lies between them, so "(abc)"
        /// becomes "abc" and "()" stays as it is; null passes through.
        /// </summary>
        internal static string UnquoteString(string s)
        {
            if (s != null && s.Length > 2 && s[0] == '(' && s[s.Length - 1] == ')')
            {
                s = s.Substring(1, s.Length - 2);
            }
            return s;
        }

        /// <summary>
        /// Structural errors all surface as PdfParserException.
        /// </summary>
        internal static void Throw(string msg)
        {
            throw new PdfParserException(msg);
        }

        /// <summary>
        /// Finds the encoding only after DecodeString has cached one for this font, otherwise
        /// returns null. The flag passed is false exactly when the encoding matches
        /// UniJIS_UCS2_HW_H.
        /// </summary>
        internal List<CharIndexbase> ParseCIDAndUnicode(byte[] bytes, PdfObject font)
        {
            PdfEncoding enc;
            if (_eMap.TryGetValue(font, out enc))
            {
                return enc.ParseUnicodefromCID(bytes, !enc.IsAdobeEncoding(UniJIS_UCS2_HW_H));
            }

            return null;
        }

        /// <summary>
        /// Both checks return false for a font that DecodeString has not yet cached.
        /// </summary>
        internal bool HasToUnicode(PdfObject font)
        {
            PdfEncoding enc;
            return _eMap.TryGetValue(font, out enc) && enc.HasToUnicode();
        }

        internal bool IsAdobeEncoding(string adobeEncoding, PdfObject font)
        {
            PdfEncoding enc;
            return _eMap.TryGetValue(font, out enc) && enc.IsAdobeEncoding(adobeEncoding);
        }

        /// <summary>
        /// Encodings keyed by font object instance, created on first use by DecodeString.
        /// </summary>
        private Dictionary<object, PdfEncoding> _eMap = new Dictionary<object, PdfEncoding>();
        /// <summary>
        /// The first call for a font builds and caches its PdfEncoding; a null font falls back to
        /// the static PdfEncoding.GetString.
        /// </summary>
        public string DecodeString(byte[] bytes, PdfObject font)
        {
            if (font != null)
            {
                PdfEncoding enc;
                if (!_eMap.TryGetValue(font, out enc))
                {
                    enc = new PdfEncoding(font);
                    _eMap.Add(font, enc);
                }

                return enc.ToString(bytes);
            }
            else
            {
                return PdfEncoding.GetString(bytes);
            }
        }

        /// <summary>
        /// Only stored; the Encrypt and ID setters read it during Parse.
        /// </summary>
        public string Password
        {
            get
            {
                return this._password;
            }
            set
            {
                this._password = value;
            }
        }

        /// <summary>
        /// Padding used to bring password bytes up to 32 bytes in GetPswd and hashed directly in
        /// IsUserPassword.
        /// </summary>
        private static byte[] _padding = new byte[] {
            0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E,
            0x56, 0xFF, 0xFA, 0x01, 0x08, 0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68,
            0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A
        };

        /// <summary>
        /// Returns data unchanged when the file is not encrypted or the data comes from an xref
        /// object; otherwise works on a clone so the caller's array is not changed. A document key
        /// is hashed from the stored key bytes, /O, /P, the first ID entry and, when metadata is
        /// not encrypted, four 0xFF bytes. That key, shortened and combined with the object number
        /// and generation, gives the per-object key.
        /// </summary>
        internal byte[] Decrypt(byte[] data, int id, int generation, bool isXRefObject)
        {
            if (this._encrypt != null && !isXRefObject)
            {
                var md5 = new MD5Managed();

                data = (byte[])data.Clone();
                List<byte> objRec = new List<byte>();
                int v = _encrypt.GetInt("/V");
                int r = _encrypt.GetInt("/R");
                int p = _encrypt.GetInt("/P");
                byte[] o = (byte[])_encrypt.GetValue("/O");
                int n = 40;
                var nValue = _encrypt.GetValue("/Length");
                if (nValue != null)
                {
                    n = int.Parse(nValue.ToString());
                }
                bool encryptMetadata = true;
                if (v == 4)
                {
                    var encryptMeta = _encrypt.GetValue("/EncryptMetadata");
                    if (encryptMeta != null)
                    {
                        encryptMetadata = bool.Parse(encryptMeta.ToString());
                    }
                }
                // Throws when no password check has succeeded, because userPassword is still null.
                foreach (var c in userPassword)
                {
                    objRec.Add(c);
                }
                foreach (var c in o)
                {
                    objRec.Add(c);
                }
                // /P is appended as four little-endian bytes; P = -4 gives FC FF FF FF.
                objRec.Add((byte)p);
                objRec.Add((byte)(p >> 8));
                objRec.Add((byte)(p >> 16));
                objRec.Add((byte)(p >> 24));
                if (_ID != null && _ID.Count > 0)
                {
                    foreach (var c in (byte[])_ID[0])
                    {
                        objRec.Add(c);
                    }
                };
                if (!encryptMetadata)
                {
                    objRec.Add(0xFF);
                    objRec.Add(0xFF);
                    objRec.Add(0xFF);
                    objRec.Add(0xFF);
                }
                md5.ComputeHash(objRec.ToArray());
                byte[] rc4Key = md5.Hash;

                // With 128-bit keys the hash is rehashed 50 times, each time over min(128, 16) =
                // 16 bytes.
                if (n == 128)
                {
                    for (int i = 0; i < 50; i++)
                    {
                        md5.Initialize();
                        rc4Key = md5.ComputeHash(rc4Key, 0, Math.Min(n, rc4Key.Length));
                    }
                }

                // The key length in bytes: 40 bits gives 5 bytes and 128 bits gives 16.
                var kn = n / 8;
                md5.Initialize();
                md5.TransformBlock(rc4Key, 0, kn, rc4Key, 0);

                // The low three bytes of the object number and low two bytes of the generation;
                // object 12 generation 0 gives 0C 00 00 00 00.
                byte[] uid = new byte[] { 
                    (byte)id, (byte)(id >> 8), 
                    (byte)(id >> 16), (byte)generation, (byte)(generation >> 8) };

                md5.TransformBlock(uid, 0, uid.Length, uid, 0);

                // Revision 4 appends four extra bytes to the hash and decrypts with AES.
                if (r == 4)
                {
                    var sAlTbytes = new byte[] { 0x73, 0x41, 0x6C, 0x54 };
                    md5.TransformFinalBlock(sAlTbytes, 0, sAlTbytes.Length);

                    var aes = new System.Security.Cryptography.AesManaged();
                    aes.Key = md5.Hash;
                    // The first block of data, 16 bytes for AES, is the IV, and only the bytes
                    // after it are decrypted.
                    aes.IV = data.Take(aes.BlockSize / 8).ToArray();
                    using (var dec = aes.CreateDecryptor())
                    {
                        data = dec.TransformFinalBlock(data, aes.BlockSize / 8, data.Length - (aes.BlockSize / 8));
                    }
                }
                else
                {
                    // A zero-length final block completes the hash without adding bytes.
                    md5.TransformFinalBlock(uid, 0, 0);
                    rc4Key = md5.Hash;
                    // RC4 uses n/8 + 5 bytes, at most 16: 40-bit keys give 10 bytes and 128-bit
                    // keys give min(21, 16) = 16.
                    var rc4Key2 = new byte[Math.Min(kn + 5, 16)];
                    Array.Copy(rc4Key, 0, rc4Key2, 0, rc4Key2.Length);
                    RC4(ref data, rc4Key2);
                }
            }
            return data;
        }

        /// <summary>
        /// Produces exactly 32 bytes: the password's UTF-8 bytes cut to 32, then as many leading
        /// padding bytes as are needed. "abc" gives 3 password bytes followed by the first 29
        /// padding bytes, and null or empty gives the padding alone.
        /// </summary>
        private byte[] GetPswd(string password)
        {
            if (password == null) password = string.Empty;

            var key = new byte[32];
            var bytes = Encoding.UTF8.GetBytes(password);
            var k = bytes.Length;
            if (k > 0)
            {
                Array.Copy(bytes, 0, key, 0, Math.Min(k, 32));
            }
            if (k < 32)
            {
                Array.Copy(_padding, 0, key, k, 32 - k);
            }
            return key;
        }

        /// <summary>
        /// Recomputes the /U value for the given password and compares it with the stored one. The
        /// key is an MD5 of the padded password, /O, /P and the first ID entry, cut to /Length bits
        /// (40 when /V is 1).
        /// </summary>
        internal bool IsUserPassword(string userPassword)
        {
            var md5 = new MD5Managed();
            
            byte[] rc4Key;
            List<byte> objRec = new List<byte>();
            int v = _encrypt.GetInt("/V");
            int p = _encrypt.GetInt("/P");
            byte[] U = (byte[])_encrypt.GetValue("/U");
            byte[] O = (byte[])_encrypt.GetValue("/O");
            int n = v == 1 ? 40 : _encrypt.GetInt("/Length");
            foreach (var c in GetPswd(userPassword))
            {
                objRec.Add(c);
            }
            foreach (var c in O)
            {
                objRec.Add(c);
            }
            objRec.Add((byte)p);
            objRec.Add((byte)(p >> 8));
            objRec.Add((byte)(p >> 16));
            objRec.Add((byte)(p >> 24));
            if (_ID != null && _ID.Count > 0)
            {
                foreach (var c in (byte[])_ID[0])
                {
                    objRec.Add(c);
                }
            };
            md5.ComputeHash(objRec.ToArray());
            var key = new byte[n / 8];

            rc4Key = new byte[key.Length];
            Array.Copy(md5.Hash, 0, rc4Key, 0, key.Length);

            // For 128-bit keys the key bytes are hashed 50 more times, each round keeping only the
            // first key.Length bytes.
            if (n == 128)
            {
                md5.Initialize();
                for (int i = 0; i < 50; i++)
                {
                    Array.Copy(md5.ComputeHash(rc4Key), 0, rc4Key, 0, key.Length);
                    md5.Initialize();
                }
            };
            Array.Copy(rc4Key, 0, key, 0, key.Length);

            byte[] userPswBytes;

            // 128-bit keys hash the padding with the first ID entry and run RC4 over the result 20
            // times, pass i using every key byte XORed with i, so pass 0 uses the key unchanged.
            // Shorter keys run RC4 once over the padding.
            if (n == 128)
            {
                md5.Initialize();

                userPswBytes = new byte[32];
                var id0 = (byte[])_ID[0];
                md5.TransformBlock(_padding, 0, _padding.Length, _padding, 0);
                md5.TransformFinalBlock(id0, 0, id0.Length);
                rc4Key = md5.Hash;
                md5.Initialize();

                Array.Copy(rc4Key, 0, userPswBytes, 0, 16);
                for (int i = 16; i < 32; i++)
                {
                    userPswBytes[i] = 0;
                }

                for (int i = 0; i < 20; i++)
                {
                    for (int j = 0; j < key.Length; j++)
                    {
                        rc4Key[j] = (byte)(key[j] ^ i);
                    }
                    RC4(ref userPswBytes, rc4Key);
                }
            }
            else
            {
                userPswBytes = GetPswd(null);
                RC4(ref userPswBytes, key);
            }

            // U must be as long as the 32-byte result, but only the first 16 bytes are compared.
            if (U.Length == userPswBytes.Length)
            {
                for (int i = 0; i < 16; i++)
                {
                    if (U[i] != userPswBytes[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tries the password as user password, then as owner password, through StandardEncryption;
        /// on success keeps the returned key bytes for Decrypt. The first ID entry is required,
        /// which the Encrypt and ID setters ensure by only calling once _ID is set.
        /// </summary>
        internal bool IsPassword(string password)
        {
            var ec = new StandardEncryption();
            int r = _encrypt.GetInt("/R"),
                v = _encrypt.GetInt("/V"),
                p = _encrypt.GetInt("/P");
            byte[] U = (byte[])_encrypt.GetValue("/U");
            byte[] O = (byte[])_encrypt.GetValue("/O");
            int keyLength = 40;
            var nValue = this._encrypt.GetValue("/Length");
            if (nValue != null)
            {
                keyLength = int.Parse(nValue.ToString());
            }
            bool encryptMetadata = true;
            if (v == 4)
            {
                var encriptValue = _encrypt.GetValue("/EncryptMetadata");
                if (encriptValue != null)
                {
                    encryptMetadata = bool.Parse(encriptValue.ToString());
                }
            }
            if (password == null) password = string.Empty;
            byte[] passBytes = Encoding.UTF8.GetBytes(password);

            UserPassword up = ec.CheckUserPassword(passBytes, (byte[])_ID[0], keyLength, r, O, U, p, encryptMetadata);
            if (up.IsPassword)
            {
                this.userPassword = up.Value;
                return true;
            }

            OwnerPassword op = ec.CheckOwnerPassword(passBytes, (byte[])_ID[0], keyLength, r, O, U, p, encryptMetadata);
            if (op.IsPassword)
            {
                this.userPassword = op.Value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// RC4 applied in place: the key schedule permutes s using the key repeated over 256 bytes,
        /// then each byte of data is XORed with the next keystream byte. The same call both
        /// encrypts and decrypts, and the key must not be empty.
        /// </summary>
        private void RC4(ref byte[] bytes, byte[] key)
        {
            byte[] s = new byte[256];
            byte[] k = new byte[256];

            byte temp;

            for (int i = 0; i < 256; i++)
            {
                s[i] = (byte)i;
                k[i] = key[i % key.GetLength(0)];
            }

            int j = 0;
            for (int i = 0; i < 256; i++)
            {
                j = (j + s[i] + k[i]) % 256;
                temp = s[i];
                s[i] = s[j];
                s[j] = temp;
            }

            int a = j = 0;
            for (int i = 0; i < bytes.GetLength(0); i++)
            {
                a = (a + 1) % 256;
                j = (j + s[a]) % 256;
                temp = s[a];
                s[a] = s[j];
                s[j] = temp;
                int t = (s[a] + s[j]) % 256;
                bytes[i] ^= s[t];
            }
        }

        /// <summary>
        /// A lazily built set of content-stream operator names; membership carries the meaning and
        /// every value is true.
        /// </summary>
        static Dictionary<string, bool> _ops;
        public static Dictionary<string, bool> Operators
        {
            get
            {
                if (_ops == null)
                {
                    _ops = new Dictionary<string, bool>();
                    _ops.Add("b", true);
                    _ops.Add("B", true);
                    _ops.Add("b*", true);
                    _ops.Add("B*", true);
                    _ops.Add("BDC", true);
                    _ops.Add("BI", true);
                    _ops.Add("BMC", true);
                    _ops.Add("BT", true);
                    _ops.Add("BX", true);
                    _ops.Add("c", true);
                    _ops.Add("cm", true);
                    _ops.Add("CS", true);
                    _ops.Add("cs", true);
                    _ops.Add("d", true);
                    _ops.Add("d0", true);
                    _ops.Add("d1", true);
                    _ops.Add("Do", true);
                    _ops.Add("DP", true);
                    _ops.Add("EI", true);
                    _ops.Add("EMC", true);
                    _ops.Add("ET", true);
                    _ops.Add("EX", true);
                    _ops.Add("f", true);
                    _ops.Add("F", true);
                    _ops.Add("f*", true);
                    _ops.Add("G", true);
                    _ops.Add("g", true);
                    _ops.Add("gs", true);
                    _ops.Add("h", true);
                    _ops.Add("i", true);
                    _ops.Add("ID", true);
                    _ops.Add("j", true);
                    _ops.Add("J", true);
                    _ops.Add("K", true);
                    _ops.Add("k", true);
                    _ops.Add("l", true);
                    _ops.Add("m", true);
                    _ops.Add("M", true);
                    _ops.Add("MP", true);
                    _ops.Add("n", true);
                    _ops.Add("q", true);
                    _ops.Add("Q", true);
                    _ops.Add("re", true);
                    _ops.Add("RG", true);
                    _ops.Add("rg", true);
                    _ops.Add("ri", true);
                    _ops.Add("s", true);
                    _ops.Add("S", true);
                    _ops.Add("SC", true);
                    _ops.Add("sc", true);
                    _ops.Add("SCN", true);
                    _ops.Add("scn", true);
                    _ops.Add("sh", true);
                    _ops.Add("T*", true);
                    _ops.Add("Tc", true);
                    _ops.Add("Td", true);
                    _ops.Add("TD", true);
                    _ops.Add("Tf", true);
                    _ops.Add("Tj", true);
                    _ops.Add("TJ", true);
                    _ops.Add("TL", true);
                    _ops.Add("Tm", true);
                    _ops.Add("Tr", true);
                    _ops.Add("Ts", true);
                    _ops.Add("Tw", true);
                    _ops.Add("Tz", true);
                    _ops.Add("v", true);
                    _ops.Add("w", true);
                    _ops.Add("W", true);
                    _ops.Add("W*", true);
                    _ops.Add("y", true);
                    _ops.Add("'", true);
                    _ops.Add("\"", true);
                }
                return _ops;
            }
        }

        /// <summary>
        /// Reads the last 2000 bytes, finds the last "%%EOF" and the last "startxref" before it,
        /// and jumps to the address after it. A classic "xref" table is read in the loop below; an
        /// integer token there means an xref stream, and when that fails the whole file is scanned
        /// for objects.
        /// </summary>
        private void ReadXRef(BinaryReader br)
        {
            // init position
            long offset = Math.Min(2000, _stream.Length);
            // A 500-byte file gives offset 500 and a seek to position 0, so the whole file is
            // searched.
            _stream.Seek(_stream.Length - offset, SeekOrigin.Begin);

            // read end of file
            var buf = br.ReadBytes((int)offset);
            var eof = Encoding.Default.GetString(buf, 0, buf.Length);
            int i = eof.LastIndexOf("%%EOF");
            if (i == -1)
            {
                Throw("invalid file format (missing PDF eof marker, is this an encrypted pdf?)");
            }

            // find xref address
            int p = eof.LastIndexOf("startxref", i);
            if (p < 0)
            {
                Throw("invalid file format (cannot find startxref info)");
            }

            // goto xref address
            eof = eof.Substring(p + 9);
            string eof2 = eof.TrimStart();
            // With "startxref\r\n1234" the separator becomes "\r\n".
            _separator = eof.Substring(0, eof.Length - eof2.Length);

            int addr = 0;
            // Digits are read until the first non-digit; "1234\r\n%%EOF" gives 1234.
            for (i = 0; i < eof2.Length && Char.IsDigit(eof2, i); i++)
            {
                addr = addr * 10 + (eof2[i] - '0');
            }
            _stream.Seek(addr, SeekOrigin.Begin);
            // Offsets already read, so a /Prev chain pointing back to a visited table stops
            // instead of looping.
            var xrefOffsets = new Dictionary<int, bool>();
            xrefOffsets[addr] = true;

            // check for xref
            var xref = GetToken(br);
            if (xref != "xref")
            {
                int objId;
                // Text like "5 0 obj" at the address means an xref stream, which is loaded as
                // object 5; any failure there leads to the full scan.
                if (int.TryParse(xref, out objId) && this.LoadXRefObject(addr, objId))
                {
                    return;
                }
                else if (this.ScanObjects(br))
                {
                    return;
                }
                else
                {
                    Throw("invalid file format (cannot find xref section)");
                }
            }

            // skip xref object addresses
            while (true)
            {
                string t = GetToken(br);

                if (t == "trailer")
                {
                    // xref done, read trailer
                    var obj = GetObject(br) as Dictionary<string, object>;
                    // Every trailer in the chain that has a key overwrites the value taken from a
                    // newer one, so the oldest trailer carrying /Root, /Encrypt, /ID or /Info
                    // decides it.
                    if (obj != null)
                    {
                        object root;
                        if (obj.TryGetValue("/Root", out root))
                        {
                            this._catalog = root as PdfObject;
                            if (this._catalog.Dictionary != null && this._catalog.Dictionary.TryGetValue("/AcroForm", out root))
                            {
                                this._acroform = root as PdfObject;
                            }
                        }

                        if (obj.TryGetValue("/Encrypt", out root))
                        {
                            // The Encrypt setter checks the password when ID is already known; the
                            // ID setter below covers the reverse order.
                            this.Encrypt = root as PdfObject;
                        }
                        if (obj.TryGetValue("/ID", out root))
                        {
                            this.ID = root as List<object>;
                        }
                        if (obj.TryGetValue("/Info", out root))
                        {
                            // The /Info reference was already registered by GetObject while the
                            // trailer was read, so this lookup finds that instance.
                            _info = this.Objects[(root as PdfObject).ID];
                        }

                        // check for previous xref addr
                        if (obj.TryGetValue("/Prev", out root) && int.TryParse(root.ToString(), out addr) && !xrefOffsets.ContainsKey(addr))
                        {
                            xrefOffsets[addr] = true;
                            this._stream.Seek(addr, SeekOrigin.Begin);
                            xref = GetToken(br);
                            if (xref != "xref")
                            {
                                Throw("invalid file format (broken xref chain)");
                            }
                            t = GetToken(br);
                        }
                    }
                }

                int id;
                if (!int.TryParse(t, out id))
                {
                    break;
                }
                var cnt = int.Parse(GetToken(br));
                for (i = 0; i < cnt; i++)
                {
                    var offset2 = int.Parse(GetToken(br));
                    var gen = int.Parse(GetToken(br));
                    var f = GetToken(br);
                    // In-use rows create or reuse the object, and an offset already set is kept;
                    // since newer tables are read before the ones they point to with /Prev, the
                    // newest offset wins.
                    if (f != "f")
                    {
                        PdfObject o;
                        if (!this.Objects.TryGetValue(id + i, out o))
                        {
                            o = new PdfObject(this, id + i, gen);
                            this._objects.Add(id + i, o);
                        }
                        if (o.Offset < 0)
                        {
                            o.Offset = offset2;
                        }
                    }
                    else if (offset2 == 0 && gen == 65535 && id == 1)
                    {
                        id--;
                    }
                }
            }
        }

        private bool LoadXRefObject(int startxref, int xrefStreamID)
        {
            return this.LoadXRefObject(startxref, xrefStreamID, new Dictionary<int, bool>());
        }

        /// <summary>
        /// Reads one xref stream at startxref without registering it in Objects. Rows are decoded
        /// with /W and /Index, type 1 rows give file offsets, type 2 rows name object streams that
        /// are expanded afterwards, and older tables are followed through /Prev. Returns false when
        /// the object is not /XRef, has no /W, or names an object stream it cannot find.
        /// </summary>
        private bool LoadXRefObject(int startxref, int xrefStreamID, Dictionary<int, bool> visited)
        {
            visited[startxref] = true;
            var prevObject = new PdfObject(this, xrefStreamID, 0);
            prevObject.Offset = startxref;
            prevObject.Load(true);

            if (prevObject.GetString("/Type") != "/XRef")
            {
                return false;
            }

            var enc = prevObject.GetValue("/Encrypt");
            if (enc != null)
            {
                this._encryptID = (enc as PdfObject).ID;
            }

            var root = prevObject.GetValue("/Root");
            if (root != null)
            {
                this._catalogID = (root as PdfObject).ID;
            }

            var ids = prevObject.GetList("/ID");
            if (ids != null)
            {
                this.ID = ids;
            }

            // Without /Index the table is one run from object 0 for /Size rows; /Size 20 gives the
            // pair 0 and "20".
            var indexes = prevObject.GetList("/Index");
            if (indexes == null)
            {
                indexes = new List<object>();
                indexes.Add(0);
                indexes.Add(prevObject.GetString("/Size"));
            }

            var cw = prevObject.GetList("/W");
            if (cw == null)
            {
                return false;
            }

            // Field widths in bytes; each field is read big-endian, so with /W [1 2 1] the row 01
            // 00 0F 00 is type 1, offset 15, generation 0.
            var w = new int[cw.Count];
            for (int wi = 0; wi < w.Length; wi++)
            {
                w[wi] = int.Parse(cw[wi].ToString());
            }

            var stmObjects = new List<int>();
            var xbuf = prevObject.GetStreamData();

            using (var xbr = new BinaryReader(new MemoryStream(xbuf)))
            {
                for (int j = 0; j < indexes.Count / 2; j++)
                {
                    var xobjid = int.Parse(indexes[j * 2].ToString());
                    var xocnt = int.Parse(indexes[j * 2 + 1].ToString());
                    for (int i = 0; i < xocnt; i++)
                    {
                        var fields = new int[w.Length];
                        for (int k = 0; k < w.Length; k++)
                        {
                            for (int l = 0; l < w[k]; l++)
                            {
                                fields[k] = (fields[k] << 8) + xbr.ReadByte();
                            }
                        }

                        // A zero-width type column means every row is type 1.
                        var type = w[0] > 0 ? fields[0] : 1;
                        switch (type)
                        {
                            case 0: // a free object
                                continue;
                            case 1: // a non-compressed object
                                int pos = fields[1];
                                var gen = fields[2];
                                PdfObject xo;
                                if (!this.Objects.TryGetValue(xobjid + i, out xo))
                                {
                                    xo = new PdfObject(this, xobjid + i, gen);
                                    this.Objects.Add(xobjid + i, xo);
                                }
                                // An offset already known from a newer table is kept.
                                if (xo.Offset >= 0)
                                {
                                    continue;
                                }
                                xo.Offset = pos;
                                // Setting Encrypt here runs the password check if ID was already
                                // found.
                                if (xobjid + i == this._encryptID)
                                {
                                    this.Encrypt = xo;
                                    continue;
                                }
                                if (xobjid + i == this._catalogID)
                                {
                                    this._catalog = xo;
                                    object value;
                                    if (_catalog.Dictionary != null && this._catalog.Dictionary.TryGetValue("/AcroForm", out value))
                                    {
                                        this._acroform = value as PdfObject;
                                    }
                                }
                                continue;
                            // Only the containing stream's number is used, collected once per
                            // stream.
                            case 2: // a compressed object
                                var sid = fields[1];
                                if (!stmObjects.Contains(sid))
                                {
                                    stmObjects.Add(sid);
                                }
                                continue;
                        }
                    }
                }
            }

            // Object streams are expanded after all rows are read, because the streams' own
            // offsets come from type 1 rows of the same table.
            foreach (var sid in stmObjects)
            {
                if (!this.Objects.ContainsKey(sid))
                {
                    return false;
                }
                this.LoadObjStm(this.Objects[sid]);
            }

            // The older table is read after this one, so the offsets this one recorded take
            // precedence.
            var prev = prevObject.GetString("/Prev");
            if (prev != null)
            {
                var prevXrefAddr = int.Parse(prev);
                if (!visited.ContainsKey(prevXrefAddr))
                {
                    this.LoadXRefObject(prevXrefAddr, -1, visited);
                }
            }

            // Runs after the /Prev recursion, so this table's /Root replaces one set from older
            // tables, provided it is typed /Catalog.
            var rootCatalog = prevObject.GetValue("/Root") as PdfObject;
            if (rootCatalog != null && rootCatalog.GetString("/Type") == "/Catalog")
            {
                this._catalog = rootCatalog;
                object value;
                if (this._catalog.Dictionary.TryGetValue("/AcroForm", out value))
                {
                    this._acroform = value as PdfObject;
                }
            }

            var info = prevObject.GetValue("/Info") as PdfObject;
            if (info != null)
            {
                this._info = info;
            }

            return true;
        }

        /// <summary>
        /// The stream starts with /N pairs "number offset" whose offsets count from /First within
        /// the decoded data; header "10 0 11 25" with /First 40 puts object 10 at 40 and object 11
        /// at 65. All pairs are read before any object is loaded, each object takes the stream's
        /// generation, and the stream object is removed from Objects afterwards.
        /// </summary>
        private void LoadObjStm(PdfObject objStm)
        {
            var first = objStm.GetInt("/First");
            var n = objStm.GetInt("/N");
            var gen = objStm.Generation;
            var buf = objStm.GetStreamData();
            using (var br = new BinaryReader(new MemoryStream(buf)))
            {
                int i = 0;
                var heads = new List<int[]>();
                while (i < n)
                {
                    int pos;
                    if (!int.TryParse(this.GetToken(br), out pos))
                    {
                        Throw("Error reading ObjStm.");
                    }
                    // Tokens alternate: the first of a pair adds a head with offset -1, the second
                    // fills in the offset and moves on to the next pair.
                    if (i < heads.Count)
                    {
                        heads[i][1] = pos;
                        i++;
                    }
                    else
                    {
                        heads.Add(new int[] { pos, -1 });
                    }
                }

                for (i = 0; i < heads.Count; i++)
                {
                    PdfObject o;
                    if (!this.Objects.TryGetValue(heads[i][0], out o))
                    {
                        o = new PdfObject(this, heads[i][0], gen);
                        this.Objects.Add(heads[i][0], o);
                    }
                    if (o.Offset < 0)
                    {
                        o.Offset = heads[i][1] + first;
                    }
                    o.Load(br, false);
                }
            }

            this.Objects.Remove(objStm.ID);
        }

        /// <summary>
        /// Fallback when no usable xref exists: every "obj" in the file marks an object header,
        /// object streams are then expanded, and the first object typed /Catalog becomes the
        /// catalog.
        /// </summary>
        private bool ScanObjects(BinaryReader br)
        {
            // find all objects in file
            this._stream.Position = 0;
            while (this._stream.Position < this._stream.Length - 3)
            {
                char ch1 = ReadChar(br);
                if (ch1 == 'o')
                { // obj or endobj
                    if (ReadChar(br) == 'b' && ReadChar(br) == 'j')
                    {
                        // find start of object header (skip spaces)
                        var pos = this._stream.Position;
                        // Stepping back 3 bytes lands on 'o'; the loop then moves back over every
                        // byte of 32 or more, spaces included, stopping at a line break or other
                        // control byte. For "\n12 0 obj" it stops at the '\n', and the two
                        // GetToken calls return "12" and "0".
                        this._stream.Position -= 3;
                        while (this._stream.Position > 0 && PeekChar(br) >= 32) // not whitespace?
                        {
                            this._stream.Position--;
                        }

                        // read header
                        var begin = (int)this._stream.Position;
                        var sId = this.GetToken(br);
                        // The "obj" inside "endobj" backs up to the keyword itself, which is
                        // skipped.
                        if (sId == "endobj")
                        {
                            continue;
                        }

                        var sGen = this.GetToken(br);
                        int id, gen;
                        if (int.TryParse(sId, out id) && int.TryParse(sGen, out gen))
                        {
                            var obj = new PdfObject(this, id, gen);
                            obj.Offset = begin;
                            // A later header with the same number replaces the earlier object, so
                            // the last one in the file wins.
                            this.Objects[id] = obj;
                        }
                        // Resumes the scan right after the "obj" just found.
                        this._stream.Position = pos;
                    }
                }
            }

            // expand embedded streams
            var allObjects = new List<PdfObject>();
            foreach (var obj in this.Objects.Values)
            {
                allObjects.Add(obj);
            }
            foreach (var obj in allObjects)
            {
                if (obj.GetString("/Type") == "/ObjStm")
                {
                    var count = obj.GetInt("/N");
                    var baseOffset = obj.GetInt("/First");
                    var buf = obj.GetStreamData();
                    using (var xbr = new BinaryReader(new MemoryStream(buf)))
                    {
                        // Here each pair is read and its object loaded right away, keeping any
                        // offset already set.
                        for (int i = 0; i < count; i++)
                        {
                            var id = int.Parse(this.GetToken(xbr));
                            var offset = int.Parse(this.GetToken(xbr));
                            PdfObject eo;
                            if (!this.Objects.TryGetValue(id, out eo))
                            {
                                eo = new PdfObject(this, id, 0);
                                this.Objects[id] = eo;
                            }
                            if (eo.Offset < 0)
                            {
                                eo.Offset = baseOffset + offset;
                            }
                            eo.Load(xbr, false);
                        }
                    }
                }
            }

            // find root catalog
            foreach (var obj in this.Objects.Values)
            {
                if (obj.GetString("/Type") == "/Catalog")
                {
                    this._catalog = obj;
                    break;
                }
            }
            return true;
        }

        private void GetPages(PdfObject pages, List<object> mediaBox)
        {
            this.GetPages(pages, mediaBox, new Dictionary<PdfObject, bool>());
        }

        /// <summary>
        /// Depth-first walk: a /Page is appended with its index as the current page count, and a
        /// /Pages node passes its /MediaBox, or the inherited one, down to its /Kids in order. A
        /// node without /Type counts as /Pages, other types are ignored, and visited keeps a node
        /// reached twice from being added twice or looping.
        /// </summary>
        private void GetPages(PdfObject pages, List<object> mediaBox, Dictionary<PdfObject, bool> visited)
        {
            if (pages == null || visited.ContainsKey(pages))
            {
                return;
            }
            visited[pages] = true;
            object t = pages.GetValue("/Type");
            string s = t != null ? t.ToString() : "/Pages";
            switch (s)
            {
                case "/Page":
                    this._pages.Add(new PdfPage(pages, mediaBox, this._pages.Count));
                    break;
                case "/Pages":
                    var mb = pages.GetList("/MediaBox");
                    if (mb != null)
                    {
                        mediaBox = mb;
                    }
                    var kids = pages.GetList("/Kids");
                    if (kids != null)
                    {
                        foreach (PdfObject kid in kids)
                        {
                            this.GetPages(kid, mediaBox, visited);
                        }
                    }
                    break;
            }
        }
    }
}
