/*
 * Loads a whole PDF into memory and indexes it. Parse copies the input into a MemoryStream and
 * checks the header. ReadXRef then finds the cross-reference data from the end of the file
 * (classic xref tables with /Prev chains, xref streams with object streams, or a byte scan as a
 * last resort) and fills the object map plus the catalog, encryption, ID and info entries. Parse
 * next checks the user password of an encrypted file, walks the page tree into PdfPage entries and
 * collects top-level outline nodes. Encrypt derives a per-object key from the encryption
 * dictionary, the trailer ID and the password, and decrypts with RC4 or AES.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using System.Globalization;
using System.Windows.Controls;

namespace C1.Phone.PdfViewer
{
    internal class PdfParser : IDisposable
    {

        #region Fields

        /// <summary>
        /// Every known object keyed by object number; entries may be created before their offset is
        /// known and filled in later.
        /// </summary>
        private Dictionary<int, PdfObject> _objects = new Dictionary<int, PdfObject>();
        /// <summary>
        /// Pages in page-tree order, rebuilt by each Parse call; PdfPage gets its index from the
        /// count at the moment it is added.
        /// </summary>
        private List<PdfPage> _pages = new List<PdfPage>();
        /// <summary>
        /// First-level outline entries only, in sibling order from /First through each node's Next.
        /// </summary>
        private List<PdfOutlineNode> _outline = new List<PdfOutlineNode>();
        /// <summary>
        /// Holds the entire file for the parser's lifetime; all offsets from the xref data are
        /// positions in this buffer.
        /// </summary>
        private MemoryStream _stream;
        /// <summary>
        /// Keyed by dictionary reference, so lookups need the same dictionary instance rather than
        /// one with equal contents.
        /// </summary>
        internal Dictionary<Dictionary<string, object>, TextBox> _dicFormFieldText = new Dictionary<Dictionary<string, object>, TextBox>();
        private PdfObject _catalog; // catalog (get pages, outline)
        private PdfObject _encrypt; // encryption (to decrypt streams)
        private List<object> _ID; // used for encryption MD5
        private PdfObject _info; // documment metadata (title, author, version...)
        private PdfObject _acroform; // forms
        private string _userPassword; // encryption (password)
        private string _separator; // encryption (separator)
        private bool _fastMode; // improves performance, but may not render some things
        /// <summary>
        /// Receives exceptions that are caught while parsing arrays; never null after construction.
        /// </summary>
        internal Action<object, ParsingErrorEventArgs> ParsingErrorAction;
        /// <summary>
        /// Cache of PdfEncoding per font object, so each font's encoding tables are built only once
        /// per parser.
        /// </summary>
        private Dictionary<object, PdfEncoding> _eMap = new Dictionary<object, PdfEncoding>();
        internal Dictionary<int, TextState.EmbeddedFont> _embeddedFonts = new Dictionary<int, TextState.EmbeddedFont>(); // embedded fonts by object number (text state)
        internal Dictionary<PdfObject, FontWidths> FontWidths = new Dictionary<PdfObject, FontWidths>(); // glyph widths by font (text state)
        private HashSet<int> _xrefOffsets = new HashSet<int>(); // xref sections already read
        private HashSet<PdfObject> _pageNodes = new HashSet<PdfObject>(); // page tree nodes already indexed
        #endregion

        #region ** ctor, Dispose

        /// <summary>
        /// Chains to the main constructor with no password and the default no-op error handler.
        /// </summary>
        public PdfParser()
            : this(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfParser"/> class.
        /// </summary>
        /// <param name="password">Password.</param>
        public PdfParser(string password, Action<object, ParsingErrorEventArgs> action = null)
        {
            // save password
            this._userPassword = password;
            // Substitutes an empty handler so code that reports errors can invoke the delegate
            // without a null check.
            this.ParsingErrorAction = action ?? ((s, e) => { });
        }
        /// <summary>
        /// Releases internal objects.
        /// </summary>
        public void Dispose()
        {
            // Dispose may be called more than once: the stream is cleared after the first call,
            // and DocumentStream returns null afterwards.
            if (_stream != null)
            {
                _stream.Dispose();
                _stream = null;
            }
        }
        #endregion

        #region ** properties and public methods
        /// <summary>
        /// Parses a PDF document into memory.
        /// </summary>
        /// <param name="fileName">Name of the PDF file to parse.</param>
        public void Parse(string fileName)
        {
            // The file is only needed while it is copied into memory, so it is closed as soon as
            // the overload below returns.
            using (var fs = File.Open(fileName, FileMode.Open, FileAccess.Read))
            {
                Parse(fs);
            }
        }
        /// <summary>
        /// Parses a PDF document into memory.
        /// </summary>
        /// <param name="stream">The stream to parse.</param>
        public void Parse(Stream stream)
        {
            // initialize
            _objects.Clear();
            // Trailer-derived references are reset so values from a previous document cannot
            // survive when the new file lacks those entries.
            _catalog = null;
            _encrypt = null;
            _ID = null;
            _info = null;
            _acroform = null;

            // read stream
            _stream = new MemoryStream();
            // Copies the input in 64 KB chunks, so non-seekable streams also work and later random
            // seeks happen in memory.
            byte[] bytes = new byte[0x10000];
            while (true)
            {
                var rdCnt = stream.Read(bytes, 0, bytes.Length);
                if (rdCnt == 0)
                {
                    break;
                }
                _stream.Write(bytes, 0, rdCnt);
            }
            _stream.Flush();
            // Rewinds the buffer so the header check below reads from the first byte.
            _stream.Position = 0;

            // remove padding from the end of the file
            var vector = _stream.GetBuffer();
            // Trailing zero bytes are trimmed. Without this, a file padded with zeros after %%EOF
            // could push the marker outside the 2000-byte tail that ReadXRef searches.
            var writePtr = _stream.Length;
            while (writePtr > 0 && vector[writePtr - 1] == 0)
            {
                writePtr--;
            }
            // For example, a buffer ending in "%%EOF\n" followed by three 0x00 bytes shrinks by
            // three bytes.
            _stream.SetLength(writePtr);

            // open reader
            var br = new BinaryReader(_stream, Encoding.Default);

            // check pdf header
            // save now, we use it to detect encoding when reading encoding tables
            var header = br.ReadBytes(8);
            // check BOM
            if (header[0] == 0xEF && header[1] == 0xBB && header[2] == 0xBF)
            {
                // After a UTF-8 BOM, the eight header bytes are read again starting at offset 3.
                br.BaseStream.Position = 3; // drop the BOM
                header = br.ReadBytes(8);
            }
            // Leading whitespace is trimmed before the match, so a header such as " %PDF-1" inside
            // the eight bytes is still accepted.
            string sheader = Encoding.Default.GetString(header, 0, header.Length);
            if ( !sheader.TrimStart().StartsWith("%PDF-", StringComparison.InvariantCulture) )
            {
                // Throw raises PdfParserException, so nothing after this runs for a non-PDF input.
                Throw("invalid file format (missing pdf header)");
            }

            // get xref
            ReadXRef(br);

            // check we have what we took
            if (_catalog == null)
            {
                // ReadXRef sets the catalog from a trailer /Root, an xref-stream /Root, or the
                // first /Catalog object found by the scan; none of these found means failure here.
                Throw("invalid file format (can't find catalog)");
            }

            // check encryption
            if (_encrypt != null && !IsUserPassword(_userPassword))
            {
                // The stored password is tested only when the trailer had /Encrypt; unencrypted
                // files ignore it.
                throw new PdfPasswordException("incorrect user password");
            }

            // parse pages in catalog
            PdfObject pages = _catalog.GetPdfObject("/Pages");
            if ( pages == null )
            {
                Throw("invalid file format (can't find pages in catalog)");
            }
            // Pages and visited page-tree nodes are cleared together, so a node indexed for the
            // previous document is not skipped now.
            _pages.Clear();
            _pageNodes.Clear();
            // The root node has no inherited media box; GetPages passes down one from any /Pages
            // node that defines /MediaBox.
            GetPages(pages, null);

            // parse outline 
            _outline.Clear();
            PdfObject outlines = _catalog.GetValue("/Outlines") as PdfObject;
            if ( outlines != null )
            {
                // Only the first level of the outline is walked here; children are reached through
                // the nodes themselves.
                PdfObject first = outlines.GetValue("/First") as PdfObject;
                while (first != null)
                {
                    // Each node is built from the object number of the current entry, and its Next
                    // moves the loop to the following sibling until none is left.
                    PdfOutlineNode node = new PdfOutlineNode(this, first.ID);
                    _outline.Add(node);
                    first = node.Next;
                }
            }
        }
        /// <summary>
        /// Gets a reference to the list of <see cref="PdfPage"/> objects in the document.
        /// </summary>
        /// <remarks>
        /// This property returns the live list of pages, so it will be updated automatically 
        /// when the parser is reused to load new documents.
        /// </remarks>
        public List<PdfPage> Pages
        {
            // Returns the same list instance every time; Parse clears and refills it rather than
            // replacing it.
            get { return _pages; }
        }
        /// <summary>
        /// Gets a reference to the collection of <see cref="PdfOutlineNode"/> objects that make up
        /// the document outline.
        /// </summary>
        /// <remarks>
        /// This property returns the live list of nodes, so it will be updated automatically 
        /// when the parser is reused to load new documents.
        /// </remarks>
        public List<PdfOutlineNode> Outline
        {
            // Like Pages, this is the single list instance that every Parse refills.
            get { return this._outline; }
        }
        /// <summary>
        /// Gets or sets whether the parser should optimize for speed instead of quality.
        /// </summary>
        public bool FastMode 
        {
            get { return _fastMode; }
            // Only stored here; the parser's own methods never read it.
            set { _fastMode = value; }
        }

    // events
        /// <summary>
        /// Occurs when a link representing an external URL is clicked.
        /// </summary>
        public event EventHandler<NavigateLinkEventArgs> NavigateLink;
        /// <summary>
        /// Raises the <see cref="NavigateLink"/> event.
        /// </summary>
        /// <param name="e">The <see cref="NavigateLink"/> containing the event data.</param>
        protected virtual void OnNavigateLink(NavigateLinkEventArgs e)
        {
            // The handler is raised on the parser itself as sender.
            if (this.NavigateLink != null)
            {
                this.NavigateLink(this, e);
            }
        }
        /// <summary>
        /// Wraps the link annotation dictionary and the page list into event args and raises
        /// NavigateLink through the virtual method.
        /// </summary>
        internal void OnNavigateLink(Dictionary<string, object> annot, List<PdfPage> pages)
        {
            // The page list is passed along, presumably so a handler can resolve the destination
            // page.
            var args = new NavigateLinkEventArgs(annot, pages);
            // Goes through the virtual overload so a derived class can intercept the event.
            OnNavigateLink(args);
        }
        /// <summary>
        /// Occurs when a text block is added by the parser.
        /// </summary>
        public event EventHandler<TextBlockAddedEventArgs> TextBlockAdded;
        
        /// <summary>
        /// Raises the <see cref="TextBlockAdded"/> event.
        /// </summary>
        /// <param name="t">The text block that was added.</param>
        internal void OnTextBlockAdded(TextBlock t)
        {
            // Raised once for each block reported, with the parser as sender.
            if (this.TextBlockAdded != null)
            {
                this.TextBlockAdded(this, new TextBlockAddedEventArgs { TextBlock = t });
            }
        }
    #endregion

        #region ** implementation
        // get the stream where the pdf is loaded
        internal MemoryStream DocumentStream
        {
            // Null before Parse and after Dispose.
            get { return _stream; }
        }
        // get all document objects
        internal Dictionary<int, PdfObject> Objects
        {
            // Exposes the live map, which LoadObjStm and ScanObjects also change through this
            // property.
            get { return _objects; }
        }
        // get the document-level info
        internal PdfObject Info
        {
            // Null when the trailer or xref stream had no /Info entry.
            get { return _info; }
        }
        /// <summary>
        /// Built on first access and shared by all parser instances.
        /// </summary>
        private static Dictionary<string, bool> _ops;
        /// <summary>
        /// A lookup of content-stream operator names; only key presence matters, every value is
        /// true.
        /// </summary>
        public static Dictionary<string, bool> Operators
        {
            get 
            {
                // Lazily filled on first read; later reads return the same dictionary.
                if (_ops == null)
                {
                    _ops = new Dictionary<string, bool>();
                    // http://www.adobe.com/content/dam/Adobe/en/devnet/acrobat/pdfs/pdf_reference_1-7.pdf (Appendix A.1 Operator Summary: p. 985 in 1.7)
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
                    // The two quote operators are also listed, so text-showing operators written
                    // as ' and " are recognized too.
                    _ops.Add("'", true);
                    _ops.Add("\"", true);
                }
                return _ops;
            }
        }
        // get the next token in the stream
        internal string GetToken(BinaryReader br)
        {
            // skip white space
            int rdChar;
            while (true)
            {
                // Peeks before reading, so the first non-space character stays in the stream for
                // the token loop.
                rdChar = PeekChar(br);
                if (rdChar < 0)
                {
                    // Null signals end of data; GetDictionary and GetList turn it into a parse
                    // error.
                    return null;
                }

                if (!char.IsWhiteSpace((char)rdChar))
                {
                    break;
                }
                ReadChar(br);
            }

            // skip comments
            char ch;
            // A comment runs to the next line feed; the token read after it starts on the
            // following line.
            if (PeekChar(br) == '%')
            {
                while (true)
                {
                    if (PeekChar(br) == -1)
                    {
                        break;
                    }
                    ch = ReadChar(br);
                    if (ch == '\n')
                    {
                        break;
                    }
                }
            }

            // read token
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                int n = PeekChar(br);
                if (n < 0)
                {
                    break;
                }

                // check special characters
                switch (n)
                {
                    // Brackets and parentheses are always tokens of their own, so "[1 2]" yields
                    // "[", "1", "2", "]".
                    case '[':
                    case ']':
                    case '(':
                    case ')':
                        if (sb.Length > 0)
                        {
                            // The delimiter is left unread, so it becomes the next token.
                            return sb.ToString(); // return partial
                        }
                        else
                        {
                            return ReadChar(br).ToString(); // return special
                        }
                }

                // check <<, >>
                if (n == '<' || n == '>')
                {
                    // A < or > following other characters ends the current token; a matching
                    // second character joins a lone first one, so "<<" is a single token.
                    if (sb.Length > 0)
                    {
                        ch = sb.ToString()[0];
                        if (ch != n)
                        {
                            return sb.ToString(); // return partial
                        }
                        else if (sb.Length == 1)
                        {
                            sb.Append(ReadChar(br)); // return <<, >> or <>
                            return sb.ToString();
                        }
                    }
                }

                // check for start of new name
                if (n == '/')
                {
                    // A slash starts a new name, so "/Type/Page" is split into "/Type" and
                    // "/Page".
                    if (sb.Length > 0)
                    {
                        return sb.ToString(); // return partial
                    }
                }

                // read character
                ch = ReadChar(br);

                // check white space
                if (char.IsWhiteSpace(ch))
                {
                    // The whitespace that ends a token is consumed, not returned.
                    break;
                }

                // not special, add to buffer, keep going
                sb.Append(ch);
                if (sb.Length == 1)
                {
                    // A single < not followed by another < is returned alone, which GetObject
                    // treats as the start of a hex string.
                    if (ch == '<' || ch == '>')
                    {
                        n = PeekChar(br); // check repeat, keep reading << or >>
                        if (n != ch)
                        {
                            break; // single < or >
                        }
                    }
                }
            } // while

            return sb.ToString();
        }
        // get bytes in the stream until a string is found
        internal byte[] GetBuffer(BinaryReader br, string end)
        {
            // The end marker is converted to UTF-8 bytes, then matched byte by byte against the
            // data.
            return GetBuffer(br, -1, Encoding.UTF8.GetBytes(end));
        }
        /// <summary>
        /// Reads bytes until the end sequence has been fully seen or count bytes are collected;
        /// count of zero or less means no limit. The end sequence is consumed but not returned.
        /// </summary>
        internal byte[] GetBuffer(BinaryReader br, int count, byte[] end = null)
        {
            List<byte> lst = new List<byte>();
            int endCnt = 0;
            while (PeekChar(br) > -1)
            {
                char ch = ReadChar(br);
                if (end != null && end.Length > endCnt)
                {
                    // endCnt counts how many bytes of the end marker have matched in a row; a
                    // mismatch resets it to zero.
                    if (ch == end[endCnt])
                    {
                        if (endCnt == end.Length - 1)
                        {
                            // On the final matching byte, the earlier matched marker bytes already
                            // in the list are removed and the last one is never added. For
                            // "endstream" the list loses its trailing "endstrea".
                            lst.RemoveRange(lst.Count - endCnt, endCnt);
                            break;
                        }
                        endCnt++;
                    }
                    else
                    {
                        endCnt = 0;
                    }
                }
                lst.Add((byte)ch);
                // With a positive count the read stops at exactly count bytes, even if the marker
                // was not reached.
                if (count > 0 && lst.Count >= count)
                {
                    break;
                }
            }
            return lst.ToArray();
        }
        // get string (match closing paren)
        internal byte[] GetString(BinaryReader br)
        {
            List<byte> lst = new List<byte>();
            // Starts at one because the opening parenthesis is already consumed.
            int level = 1;
            while (level > 0 && PeekChar(br) > -1)
            {
                char ch = ReadChar(br);
                switch (ch)
                {
                    case '(':
                        level++;
                        break;
                    case ')':
                        level--;
                        break;
                    case '\\':
                        // The character after a backslash is decoded here; escaped parentheses
                        // become plain bytes without changing the nesting level.
                        ch = ReadChar(br);
                        switch (ch)
                        {
                            case '0':
                            case '1':
                            case '2':
                            case '3':
                            case '4':
                            case '5':
                            case '6':
                            case '7':
                            case '8':
                            case '9':
                                // Up to three digits are taken as an octal code: "\101" gives 1,
                                // then 1*8+0=8, then 8*8+1=65, the byte 'A'.
                                int n = (int)ch - '0';
                                for (int j = 0; j < 2; j++)
                                {
                                    int c = PeekChar(br);
                                    if (c < '0' || c > '9')
                                    {
                                        break;
                                    }

                                    ch = ReadChar(br);
                                    n = (n * 8) + ((int)ch - '0');
                                }
                                // Values above 255 lose their high bits when cast to a byte below.
                                ch = (char)n;
                                break;
                            case 't':
                                ch = '\t';
                                break;
                            case 'n':
                                ch = '\n';
                                break;
                            case 'r':
                                ch = '\r';
                                break;
                            case 'b':
                                ch = '\b';
                                break;
                            case 'f':
                                ch = '\f';
                                break;
                            case '(':
                                ch = '(';
                                break;
                            case ')':
                                ch = ')';
                                break;
                            case '\\':
                                ch = '\\';
                                break;
                            case '\r':
                            case '\n':
                                // A backslash before a line break drops that break character and
                                // adds nothing for it.
                                continue;
                        }
                        break;
                }
                // The closing parenthesis that brings the level to zero is not added to the
                // result.
                if ( level > 0 && (int) ch > -1)
                {
                    lst.Add((byte)ch);
                }
            }
            return lst.ToArray();
        }
        // get hex string, returns byte array
        internal byte[] GetHexString(BinaryReader br)
        {
            List<byte> lst = new List<byte>();
            int rdChar = -1;
            rdChar = PeekChar(br);
            while ( rdChar > 0 && rdChar != '>' )
            {
                char ch = ReadChar(br);
                if (!char.IsWhiteSpace(ch))
                {
                    string h = ch.ToString();
                    rdChar = PeekChar(br);
                    while (rdChar > 0 && char.IsWhiteSpace((char)rdChar))
                    {
                        ReadChar(br);
                        rdChar = PeekChar(br);
                    }
                    // An odd final digit is padded with zero, so "4E6>" gives 0x4E, 0x60.
                    h += rdChar > 0 && rdChar != '>' ? ReadChar(br).ToString() : "0";
                    int n;
                    // Pairs that fail to parse as hex are skipped and produce no byte.
                    if (h != Environment.NewLine &&
                        int.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out n))
                    {
                        lst.Add((byte)n);
                    }
                }
                rdChar = PeekChar(br);
            }
            // The closing ">" is consumed so the next token starts after the string.
            if ( rdChar == '>' )
            {
                ReadChar(br);
            }
            return lst.ToArray();
        }
        // get next object in stream
        internal object GetObject(BinaryReader br)
        {
            // get token
            string token = GetToken(br);

            // handle dictionaries
            if (token == "<<") // open dictionary
            {
                // The "<<" token has been consumed; GetDictionary reads entries up to and
                // including ">>".
                return GetDictionary(br);
            }

            // handle arrays
            if (token == "[") // open array
            {
                try
                {
                    // A malformed array is reported through ParsingErrorAction and becomes a null
                    // value, so one bad array does not end the whole parse.
                    return GetList(br);
                }
                catch( Exception ex )
                {
                    if ( ParsingErrorAction != null )
                        ParsingErrorAction(this, new ParsingErrorEventArgs(ex));
                    return null;
                }
            }

            // return strings (don't remove, will cause infinite loop)
            if (token == "(")
            {
                // Strings and hex strings must be read here, because GetToken does not consume
                // their contents and returning the delimiter would make callers loop on the same
                // input.
                return GetString(br);
            }

            // return hex strings (don't remove, will cause infinite loop)
            if (token == "<")
            {
                return GetHexString(br);
            }

            // handle object references
            int objId;
            // An integer may start an indirect reference "id gen R"; the position is saved so the
            // two lookahead tokens can be undone.
            if (token != null && int.TryParse(token, out objId))
            {
                long pos = br.BaseStream.Position;
                string generation = GetToken(br);
                string statement = GetToken(br);
                int id;
                // For "12 0 R" this returns the shared PdfObject for 12, creating a placeholder
                // with no offset yet when it was not seen before.
                if( int.TryParse( generation, out id) && statement == "R") // object reference
                {
                    // return reference
                    PdfObject obj;
                    if (!_objects.TryGetValue(objId, out obj))
                    {
                        obj = new PdfObject(this, objId, 0);
                        _objects[objId] = obj;
                    }
                    return obj;
                }
                else // not a reference, restore position and treat as object id
                {
                    // For input such as "12 0 obj" or a plain number, the lookahead is undone and
                    // the number is returned as its string token.
                    br.BaseStream.Seek(pos, SeekOrigin.Begin);
                }
            }

            // return value
            return token;
        }
        // get dictionary (<< ... >>)
        internal Dictionary<string, object> GetDictionary(BinaryReader br)
        {
            // parse the dictionary
            Dictionary<string, object> dct = new Dictionary<string, object>();
            while (true)
            {
                // get key
                string key = GetToken(br);
                if (key == null)
                {
                    // Throw never returns, so a null key never reaches the checks below.
                    Throw("can't find dictionary end");
                }

                // check for end of dictionary
                if (key == ">>")
                {
                    break;
                }

                // check it's a name
                if (!key.StartsWith("/"))
                {
                    // Keys must be names; any other token here means the data is out of step.
                    Throw("invalid dictionary key");
                }

                // get value, add to dictionary
                object value = GetObject(br);
                // A repeated key keeps its last value.
                dct[key] = value;
            }
            return dct;
        }
        // get array ([ ... ])
        internal List<object> GetList(BinaryReader br)
        {
            // parse list
            List<object> lst = new List<object>();
            while (true)
            {
                // get next object
                object obj = GetObject(br);
                // Running out of data inside an array is an error; GetObject catches it and
                // reports it.
                if (obj == null)
                {
                    Throw("can't find list end");
                }
                // check for list end
                if (obj.ToString() == "]")
                {
                    break;
                }

                // add to list
                lst.Add(obj);
            }
            return lst;
        }
        // get stream
        internal byte[] GetStream(BinaryReader br, Dictionary<string, object> dct)
        {
            // read until the 'stream' keyword
            for (int i = 0; i < _separator.Length; i++)
            {
                char ch = (char)PeekChar(br);
                if (ch != '\n' && ch != _separator[i])
                {
                    break;
                }

                // read the character
                ReadChar(br);
            }

            // check length in dictionary
            int n = -1;
            object l;
            // /Length may be an indirect object, in which case its loaded content holds the
            // number.
            if (dct != null && dct.TryGetValue("/Length", out l))
            {
                PdfObject pdfObj = l as PdfObject;
                if (pdfObj != null)
                {
                    l = pdfObj.Content;
                }
                // A /Length that is not an integer makes int.Parse throw.
                n = int.Parse(l.ToString());
            }

            // read stream
            byte[] bytes = n > -1 ? br.ReadBytes((int)Math.Min(n, Math.Max(0, br.BaseStream.Length - br.BaseStream.Position))) : null;

            // skip endstream
            GetToken(br);

            // that's it
            return bytes;
        }

        #region ** utilities
        /// <summary>
        /// Returns the next byte without moving, or -1 at the end of the data.
        /// </summary>
        internal static int PeekChar(BinaryReader br)
        {
            return GetChar(br, true);
        }
        internal static char ReadChar(BinaryReader br)
        {
            // At the end of data this yields (char)-1, which is 0xFFFF; callers check PeekChar
            // first.
            return (char)GetChar(br, false);
        }
        /// <summary>
        /// Works on raw bytes, not encoded characters, so each char here is one byte value from 0
        /// to 255.
        /// </summary>
        private static int GetChar(BinaryReader br, bool keepPosition)
        {
            // move to next byte
            long ptr = br.BaseStream.Position;
            if (ptr >= br.BaseStream.Length)
            {
                return -1;
            }

            // read 1 byte
            int ch = br.ReadByte();

            // keep or move forward?
            if (keepPosition)
            {
                // Restores the saved position so a peek leaves the stream where it was.
                br.BaseStream.Position = ptr;
            }

            // done
            return ch;
        }
        internal static string UnquoteString(string s)
        {
            // Strips one pair of enclosing parentheses; "()" and shorter strings come back
            // unchanged.
            if (s != null && s.Length > 2 && s[0] == '(' && s[s.Length - 1] == ')')
            {
                s = s.Substring(1, s.Length - 2);
            }
            return s;
        }
        internal static void Throw(string msg)
        {
            // All parse failures go through this helper, so callers see a PdfParserException.
            throw new PdfParserException(msg);
        }
        #endregion

        #region ** encoding
        /// <summary>
        /// Fixed 32 bytes used to fill short passwords to 32 bytes and, in the 128-bit check, as
        /// input to the hash of the document ID.
        /// </summary>
        private static byte[] _padding = new byte[] {
            0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
            0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A
        };

        public string DecodeString(byte[] bytes, PdfObject font)
        {
            // With a font, decoding uses that font's encoding, built once and cached in _eMap;
            // without one it falls back to PdfEncoding's default.
            if (font != null)
            {
                PdfEncoding pdfEncoding;
                if (!_eMap.TryGetValue(font, out pdfEncoding))
                {
                    pdfEncoding = new PdfEncoding(font);
                    _eMap.Add(font, pdfEncoding);
                }
                return pdfEncoding.ToString(bytes);
            }
            else
                return PdfEncoding.GetString(bytes);
        }
        /// <summary>
        /// Gets or sets the user password for encrypted documents.
        /// </summary>
        /// <remarks>
        /// Set the <see cref="UserPassword"/> property to a valid password before calling the <see cref="Parse(Stream)"/>
        /// method to load an encrypted document.
        /// </remarks>
        public string UserPassword
        { 
            get
            {
                // Returns an empty string when the document is not encrypted or no password was
                // supplied.
                if ( _encrypt == null || string.IsNullOrEmpty( _userPassword ))
                    return string.Empty;

                // check for empty user password
                if ( IsUserPassword(null))
                    return string.Empty;

                // return actual
                return _userPassword;
            }
            set
            {
                // The setter only stores the value; it is checked on the next Parse.
                _userPassword = value;
            }
        }
        /// <summary>
        /// Decrypt stream bytes using given state, selected 
        /// in PDF parse stage.
        /// </summary>
        /// <param name="data">Data to be decrypted.</param>
        /// <param name="id"> Object identifer obtained from ObjStm.</param>
        /// <param name="generation">Object generation obtained from ObjStm.</param>
        /// <returns> Decrypted data.</returns>
        internal byte[] Encrypt(byte[] data, int id, int generation)
        {
            // Unencrypted documents return the input array itself, unchanged.
            if (_encrypt != null)
            {
                #region Algorithms from specification. Get encryption key for object and generation num

                var md5 = new MD5Managed();
                // Works on a copy, so the caller's buffer is not changed by the in-place RC4
                // below.
                data = (byte[])data.Clone();
                List<byte> hashInput = new List<byte>();

                var vType = _encrypt.GetInt("/V");
                var perms = _encrypt.GetInt("/P");
                var passO = (byte[])_encrypt.GetValue("/O");
                // V=1 fixes the key at 40 bits; other versions read /Length in bits, for example
                // 128.
                var length = vType == 1 ? 40 : _encrypt.GetInt("/Length");

                // The document key is the hash of: padded password, /O value, /P as four
                // little-endian bytes, and the first trailer ID element when present.
                // IsUserPassword builds the same input.
                foreach (byte b in GetPswd(UserPassword))
                    hashInput.Add(b);

                foreach (byte b in passO)
                    hashInput.Add(b);

                hashInput.Add((byte)(perms));
                hashInput.Add((byte)(perms >> (byte)8));
                hashInput.Add((byte)(perms >> (byte)16));
                hashInput.Add((byte)(perms >> (byte)24));

                if (_ID != null && _ID.Count > 0)
                {
                    foreach (byte b in (byte[])_ID[0])
                        hashInput.Add(b);
                }
                md5.ComputeHash(hashInput.ToArray());
                byte[] hash = md5.Hash;

                if (length == 128)
                {
                    // For 128-bit keys the hash is rehashed 50 times over its 16 bytes.
                    for (int i = 0; i < 50; i++)
                    {
                        md5.Initialize();
                        hash = md5.ComputeHash(hash, 0, Math.Min(length, hash.Length));
                    }
                }

                // Key length in bytes: 40 bits gives 5, 128 bits gives 16.
                int clen = length / 8;

                md5.Initialize();
                md5.TransformBlock(hash, 0, clen, hash, 0);
                // The object number contributes its low three bytes and the generation its low two
                // bytes, both little-endian.
                byte[] ids = new byte[] {
                    (byte)(id),
                    (byte)(id >> 8),
                    (byte)(id >> 16),
                    (byte)(generation),
                    (byte)(generation >> 8),
                    };
                md5.TransformBlock(ids, 0, ids.Length, ids, 0);

                #endregion

                // V=4 takes the AES path: the first block of the data is the IV and the rest is
                // decrypted with the 16-byte hash as key.
                if (vType == 4)
                {
                    // Extra bytes appended to the hash input on the AES path only.
                    var salt = new byte[] { 0x73, 0x41, 0x6C, 0x54 };
                    md5.TransformFinalBlock(salt, 0, salt.Length);
                    var aes = new System.Security.Cryptography.AesManaged();
                    aes.Key = md5.Hash;
                    aes.IV = data.Take(aes.BlockSize / 8).ToArray();
                    var dec = aes.CreateDecryptor();
                    using (dec)
                    {
                        // The result is shorter than the input by the IV block and by the padding
                        // the decryptor removes.
                        data = dec.TransformFinalBlock(data, aes.BlockSize / 8, data.Length - aes.BlockSize / 8);
                    }
                }
                else
                {
                    // Finishes the hash with no extra input, ending the key derivation for the RC4
                    // path.
                    md5.TransformFinalBlock(ids, 0, 0);
                    hash = md5.Hash;
                    // The RC4 key is the key length plus 5 bytes, capped at 16: 40 bits gives
                    // 5+5=10 bytes, 128 bits gives min(21,16)=16.
                    byte[] passEx = new byte[Math.Min(clen + 5, 16)];

                    Array.Copy(hash, 0, passEx, 0, passEx.Length);
                    // RC4 decryption is the same operation as encryption, so this decrypts the
                    // data in place.
                    RC4(ref data, passEx);
                }
            }
            return data;
        }
        private byte[] GetPswd(string password)
        {
            // Null is treated as the empty password, which becomes the 32 fill bytes alone.
            if (password == null)
                password = string.Empty;
            // Always returns 32 bytes: the UTF-8 password truncated to 32, followed by the first
            // 32-len fill bytes. "abc" gives 3 password bytes and 29 fill bytes.
            byte[] passArr = new byte[32];
            byte[] passEx = Encoding.UTF8.GetBytes(password);
            int len = passEx.Length;
            if (len > 0)
                Array.Copy(passEx, 0, passArr, 0, Math.Min(len, 32));

            if (len < 32)
                Array.Copy(_padding, 0, passArr, len, 32 - len);

            return passArr;
        }
        /// <summary>
        /// Checks user password validity for encrypted documents.
        /// </summary>
        /// <param name="userPassword">Candidate for user password.</param>
        /// <returns> True if password is correct.</returns>
        internal bool IsUserPassword(string userPassword)
        {
            var md5 = new MD5Managed();
            byte[] passData;

            List<byte> hashInput = new List<byte>();

            var vType = _encrypt.GetInt("/V");
            var perms = _encrypt.GetInt("/P");
            var passU = (byte[])_encrypt.GetValue("/U");
            var passO = (byte[])_encrypt.GetValue("/O");
            var length = vType == 1 ? 40 : _encrypt.GetInt("/Length");

            foreach (byte b in GetPswd(userPassword))
                hashInput.Add(b);

            foreach (byte b in passO)
                hashInput.Add(b);


            hashInput.Add((byte)(perms));
            hashInput.Add((byte)(perms >> (byte)8));
            hashInput.Add((byte)(perms >> (byte)16));
            hashInput.Add((byte)(perms >> (byte)24));

            if (_ID != null && _ID.Count > 0)
            {
                foreach (byte b in (byte[])_ID[0])
                    hashInput.Add(b);
            }
            md5.ComputeHash(hashInput.ToArray());

            // The key keeps the first length/8 bytes of the hash: 5 for 40-bit, 16 for 128-bit.
            byte[] hash = new byte[length / 8];
            byte[] md5Mem = new byte[hash.Length];
            Array.Copy(md5.Hash, 0, md5Mem, 0, hash.Length);

            // The 50 rehashes each take the full 16-byte buffer and keep its first 16 bytes.
            if (length == 128)
            {
                md5.Initialize();
                for (int i = 0; i < 50; i++)
                {
                    Array.Copy(md5.ComputeHash(md5Mem), 0, md5Mem, 0, hash.Length);
                    md5.Initialize();
                }
            }
            Array.Copy(md5Mem, 0, hash, 0, hash.Length);

            // The 128-bit check hashes the fill bytes plus the first ID element, which assumes the
            // trailer has /ID.
            if (length == 128)
            {
                md5.Initialize();
                passData = new byte[32];
                byte[] arr = (byte[])_ID[0];
                md5.TransformBlock(_padding, 0, _padding.Length, _padding, 0);
                md5.TransformFinalBlock(arr, 0, arr.Length);
                md5Mem = md5.Hash;

                md5.Initialize();
                Array.Copy(md5Mem, 0, passData, 0, 16);
                for (int i = 16; i < 32; i++)
                    passData[i] = 0;

                // Twenty RC4 passes in sequence, each keyed with the document key XORed byte-wise
                // with the pass number 0 through 19.
                for (int i = 0; i <= 19; i++)
                {
                    for (int j = 0; j < hash.Length; j++)
                        md5Mem[j] = (byte) (hash[j] ^ i);

                    RC4(ref passData, md5Mem);
                }
            }
            else
            {
                // For 40-bit keys the expected value is simply the 32 fill bytes encrypted with
                // the key.
                passData = GetPswd(null);
                RC4(ref passData, hash);
            }

            // /U must be 32 bytes like passData, but only its first 16 bytes are compared, because
            // in the 128-bit case the last 16 are not defined.
            if (passU.Length == passData.Length)
            {
                for (int i = 0; i < 16; i++)
                    if (passU[i] != passData[i])
                        return false;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Applies the RC4 keystream to the array in place; running it twice with the same key
        /// restores the input.
        /// </summary>
        private void RC4(ref byte[] bytes, byte[] key)
        {
            byte[] s = new byte[256];
            byte[] k = new byte[256];
            byte temp;
            int i, j;

            for (i = 0; i < 256; ++i)
            {
                s[i] = (byte)i;
                // The key is repeated to fill 256 bytes, so a 5-byte key fills k as key[0..4],
                // key[0..4], and so on.
                k[i] = key[i % key.GetLength(0)];
            }
            for (i = j = 0; i < 256; ++i)
            {
                // Key scheduling: each step swaps s[i] with an index driven by the key.
                j = (j + s[i] + k[i]) % 256;
                temp = s[i];
                s[i] = s[j];
                s[j] = temp;
            }
            i = j = 0;
            for (int x = 0; x < bytes.GetLength(0); ++x)
            {
                i = (i + 1) % 256;
                j = (j + s[i]) % 256;
                temp = s[i];
                s[i] = s[j];
                s[j] = temp;
                int t = (s[i] + s[j]) % 256;
                // Each output byte is XORed with the next keystream byte.
                bytes[x] ^= s[t];

            }
        }
        #endregion

        #region ** _readXRef

        // parse XRef, store objects
        private void ReadXRef(BinaryReader br)
        {
            // find startxref marker
            long start = Math.Min(2000, _stream.Length);
            // Only the last 2000 bytes or fewer are searched, so startxref and %%EOF must lie
            // within that tail.
            _stream.Seek(_stream.Length - start, SeekOrigin.Begin);
            byte[] bytes = br.ReadBytes((int)start);
            var block = Encoding.Default.GetString(bytes, 0, bytes.Length);
            // The last %%EOF is taken, so the newest incremental update decides where reading
            // starts.
            var pos = block.LastIndexOf("%%EOF" );
            if ( pos == -1 )
                Throw( "invalid file format (missing PDF eof marker, is this an encrypted pdf?)");

            // Searches backwards from the %%EOF position for the startxref keyword belonging to
            // it.
            pos = block.LastIndexOf("startxref", pos);
            if (pos < 0)
            {
                Throw("invalid file format (cannot find startxref info)");
            }

            // get encoding of the xref 
            block = block.Substring(pos + 9);
            string tempStr = block.TrimStart();
            // The whitespace between startxref and its number is kept as _separator; GetStream
            // later uses it to skip a stream's line ending. For "startxref\r\n1234", _separator is
            // "\r\n" and n becomes 1234.
            _separator = block.Substring(0, block.Length - tempStr.Length);

            int n = 0;
            int i;
            // Reads leading digits only; an absent number leaves n at 0.
            for (i = 0; i < tempStr.Length; i++)
            {
                char c = tempStr[i];
                if (!char.IsDigit(tempStr, i))
                {
                    break;
                }
                n = (10 * n) + ((int)c - '0');
            }

            // Get to the XRef initial position
            _xrefOffsets.Clear();
            // Each xref offset is recorded so a /Prev chain that points back to an already-read
            // section is not followed again.
            _xrefOffsets.Add(n);
            _stream.Seek(n, SeekOrigin.Begin);

            // read the xref table
            string ptr = GetToken(br);
            if ( ptr != "xref")
            {
                int startxref;
                // When the offset does not hold "xref" but a number, it is taken as the object
                // number of an xref stream at that offset.
                if (int.TryParse(ptr, out startxref))
                {
                    if (LoadXRefObject(n, startxref))
                        return;
                }
                // not an xref? try to scan all objects...
                if (ScanObjects(br))
                    return;

                Throw("invalid file format (cannot find xref section)");
            }
            while (true)
            {
                // read start of object list
                int firstObjectNumber;
                string token = GetToken(br);
                // A trailer ends one section; its dictionary supplies the document entries and may
                // point to an older section through /Prev.
                if (token == "trailer")
                {
                    // continue reading the trailer
                    var dict = GetObject(br) as Dictionary<string, object>;
                    if (dict != null)
                    {
                        // save catalog, encryption, etc
                        object value;
                        if (dict.TryGetValue("/Root", out value))
                        {
                            // Each trailer with /Root replaces the catalog, so with several
                            // sections the last trailer read decides.
                            _catalog = value as PdfObject;
                            if (_catalog.Dictionary != null && _catalog.Dictionary.TryGetValue("/AcroForm", out value))
                            {
                                _acroform = value as PdfObject;
                            }
                        }
                        if (dict.TryGetValue("/Encrypt", out value))
                        {
                            _encrypt = value as PdfObject;
                        }
                        if (dict.TryGetValue("/ID", out value))
                        {
                            _ID = value as List<object>;
                        }
                        if (dict.TryGetValue("/Info", out value))
                        {
                            // The info reference is resolved through the object map built from the
                            // sections read so far.
                            _info = Objects[(value as PdfObject).ID];
                        }

                        // check for previous xref section
                        if (dict.TryGetValue("/Prev", out value) &&
                            int.TryParse(value.ToString(), out n) &&
                            _xrefOffsets.Add(n))
                        {
                            _stream.Seek(n, SeekOrigin.Begin);
                            token = GetToken(br);
                            if (token != "xref")
                            {
                                Throw("invalid file format (broken xref chain)");
                            }

                            // Reads the first object number of the older section, so the
                            // subsection code below continues there.
                            token = GetToken(br);
                        }
                    }
                }
                // Any token that is not a number, such as "startxref" after the final trailer,
                // ends the table read.
                if( !int.TryParse( token, out firstObjectNumber)) 
                    return;
                // read xref section
                int count = int.Parse(GetToken(br));
                for (int entryIndex = 0; entryIndex < count; entryIndex++)
                {
                    // Each entry is three tokens: a ten-digit offset, a generation, and "n" for in
                    // use or "f" for free.
                    int offset = int.Parse(GetToken(br));
                    int generation = int.Parse(GetToken(br));
                    string f = GetToken(br);
                    if (f != "f") // in-use entry
                    {
                        // save object info
                        PdfObject info;
                        // Objects inside a subsection are numbered from its first number:
                        // subsection "10 3" covers objects 10, 11 and 12.
                        if (!_objects.TryGetValue(firstObjectNumber + entryIndex, out info))
                        {
                            info = new PdfObject(this, firstObjectNumber + entryIndex, generation);
                            _objects.Add(firstObjectNumber + entryIndex, info);
                        }
                        // An offset already set is kept. The newest section is read first, so its
                        // entry wins over older ones with the same number.
                        if (info.Offset < 0)
                        {
                            info.Offset = offset;
                        }
                    }
                }
            }
        }
        // stream object (PDF 1.5)
        private bool LoadXRefObject(int startxref, int xrefStreamID)
        {
            // load xref object
            PdfObject xrefStream = new PdfObject(this, xrefStreamID, 0); // generation is always 0 in an xref stream
            xrefStream.Offset = startxref;
            xrefStream.Load();
            if (xrefStream.GetString("/Type") != "/XRef")
            {
                return false;
            }

            // load index
            List<object> lst = xrefStream.GetList("/Index");
            // Without /Index the stream covers objects 0 through /Size - 1.
            if (lst == null) // default [0 Size]
            {
                lst = new List<object>();
                lst.Add(0);
                lst.Add(xrefStream.GetString("/Size"));
            }

            // check width
            List<object> lstWidth = xrefStream.GetList("/W");
            if (lstWidth == null)
            {
                return false;
            }
            int[] width = new int[lstWidth.Count];
            for (int i = 0; i < width.Length; i++)
            {
                // /W gives the byte width of each field. With [1 2 1], entry bytes 01 00 1A 00
                // decode as type 1, offset 26, generation 0.
                width[i] = int.Parse(lstWidth[i].ToString());
            }

            // parse xref stream
            List<int> prevList = new List<int>();
            using (BinaryReader xrefReader = new BinaryReader(new MemoryStream(xrefStream.GetStreamData())))
            {
                for (int i = 0; i < lst.Count / 2; i++) // Index contains pairs of [start, count]
                {
                    int start = int.Parse(lst[i * 2].ToString());
                    int count = int.Parse(lst[(i * 2) + 1].ToString());
                    for (int j = 0; j < count; j++)
                    {
                        // read one entry
                        int[] fields = new int[width.Length];
                        for (int k = 0; k < width.Length; k++)
                        {
                            for (int w = 0; w < width[k]; w++)
                            {
                                // Fields are big-endian: each byte shifts the previous value left
                                // by eight bits.
                                fields[k] = (fields[k] << 8) + xrefReader.ReadByte();
                            }
                        }

                        // decode
                        // we only care when 0 <= type <= 2
                        // http://www.adobe.com/content/dam/Adobe/en/devnet/acrobat/pdfs/pdf_reference_1-7.pdf (3.4.3 Cross-Reference Stream Data, p. 99-100)
                        int type = width[0] > 0 ? fields[0] : 1; // 'If the first element is zero, the type field shall not be present, and shall default to type 1'.
                        switch (type)
                        {
                            case 0: // free
                                break;
                            case 1: // normal
                                int offset = fields[1]; // assume Index = 0 0 (the PDF is linearized?)
                                int generation = fields[2];
                                PdfObject info;
                                // As with classic tables, an offset already set by a newer section
                                // is kept.
                                if (!_objects.TryGetValue(start + j, out info))
                                {
                                    info = new PdfObject(this, start + j, generation);
                                    _objects.Add(start + j, info);
                                }
                                if (info.Offset < 0)
                                {
                                    info.Offset = offset;
                                }
                                break;
                            case 2: // in object streams
                                // Type 2 entries name the object stream holding the object; each
                                // stream is collected once and loaded after all entries are read.
                                int prevStmId = fields[1];
                                if (!prevList.Contains(prevStmId))
                                {
                                    prevList.Add(prevStmId); // bring them all 'till the very end!
                                }
                                break;
                        }
                    }
                }
            }
            // load ObjStm objects. we preserve the order from the xref stream here to make sure whether 
            // we override values correctly in _objects hashtable
            foreach (int objStmId in prevList)
            {
                // An object stream missing from the map aborts with false, which sends the caller
                // to the full scan.
                if (!Objects.ContainsKey(objStmId))
                {
                    return false;
                }
                LoadObjStm(Objects[objStmId]); // pass the object stream
            }

            // Is there an Prev of this cross-reference stream? If so, recurse into
            string prev = xrefStream.GetString("/Prev");
            if (prev != null)
            {
                int prv = int.Parse(prev);
                if (_xrefOffsets.Add(prv))
                {
                    LoadXRefObject(prv, -1);
                }
            }

            // try to get required objects (root and info)
            object value;
            PdfObject objRoot = xrefStream.GetValue("/Root") as PdfObject;
            // The root counts as the catalog only when its /Type is /Catalog; otherwise a catalog
            // from an earlier step stays.
            if (objRoot != null && objRoot.GetString("/Type") == "/Catalog")
            {
                _catalog = objRoot;
                if (_catalog.Dictionary.TryGetValue("/AcroForm", out value))
                {
                    _acroform = value as PdfObject;
                }
            }
            PdfObject objInfo = xrefStream.GetValue("/Info") as PdfObject;
            if (objInfo != null)
            {
                _info = objInfo;
            }

            // True means the xref stream was recognized, even when no catalog was found; Parse
            // checks for the catalog afterwards.
            return true;
        }
        /// <summary>
        /// PDF Version 1.5 Compressed object streams.
        /// </summary>
        /// <param name="objStm">Object stream</param>
        private void LoadObjStm(PdfObject objStm)
        {
            // objStm Dictionary                     
            int first = objStm.GetInt("/First");
            int n = objStm.GetInt("/N");
            int generation = objStm.Generation;

            using (BinaryReader br = new BinaryReader(new MemoryStream(objStm.GetStreamData())))
            {
                int nPairsRead = 0;
                List<int[]> lstPairs = new List<int[]>();
                // Tokens alternate: the first of a pair creates an entry with the object number,
                // the second stores the offset (read into objId as well) and completes the pair.
                // For N=2, four numbers are read.
                while (nPairsRead < n)
                {
                    // get the object's id
                    int objId;
                    if (!int.TryParse(GetToken(br), out objId))
                    {
                        Throw("Error reading ObjStm.");
                    }

                    // add to list of pairs
                    if (nPairsRead < lstPairs.Count)
                    {
                        // update second value of the pair
                        lstPairs[nPairsRead][1] = objId;
                        nPairsRead++;
                    }
                    else
                    {
                        // or add a new pair
                        lstPairs.Add(new int[] { objId, -1 });
                    }
                }

                // get_object stream
                for (int i = 0; i < lstPairs.Count; i++) // due to some PDFs got an unwanted pair of objects
                {
                    PdfObject pdfObj;
                    if (!Objects.TryGetValue(lstPairs[i][0], out pdfObj))
                    {
                        // The generation of the containing stream is used for objects created
                        // here.
                        pdfObj = new PdfObject(this, lstPairs[i][0], generation);
                        Objects.Add(lstPairs[i][0], pdfObj);
                    }
                    // Offsets become positions in the decoded data by adding /First; an object
                    // whose offset is already set keeps it.
                    if (pdfObj.Offset < 0)
                    {
                        pdfObj.Offset = (lstPairs[i][1] + first);
                    }

                    // Each object is loaded from the stream's own reader, not from the document
                    // buffer.
                    pdfObj.Load(br, false);
                }
            }
            // remove objStm from table of objects
            Objects.Remove(objStm.ID);
        }
        /// <summary>
        /// Scan PDF for objects. Used for repair files with broken XREF.
        /// </summary>
        private bool ScanObjects(BinaryReader br)
        {
            // scan file for "obj" delimiters
            _stream.Position = 0;
            // Looks for the byte sequence "obj" anywhere in the file; "endobj" matches too and is
            // filtered out below.
            while (_stream.Position < _stream.Length - 3)
            {
                if (ReadChar(br) == 'o' &&
                    ReadChar(br) == 'b' &&
                    ReadChar(br) == 'j')
                {
                    // found 'obj' token, get object id and generation
                    var save = _stream.Position;
                    _stream.Position -= 3;
                    // Moves back from "obj" while the bytes are printable (32 or above), which
                    // reaches the start of the line holding "id gen obj".
                    while (_stream.Position > 0 && PeekChar(br) >= 32)
                    {
                        _stream.Position -= 1;
                    }

                    // offset of the object = pos of id token
                    int offset = (int)_stream.Position;
                    var h = GetToken(br);
                    // A match inside "endobj" yields the token "endobj" and is skipped.
                    if (h == "endobj") 
                    {
                        // continue search
                        continue;
                    }

                    var w = GetToken(br);
                    int objId, generation;
                    // ensure tokens are valid
                    if (int.TryParse(h, out objId) && int.TryParse(w, out generation))
                    {
                        PdfObject info = new PdfObject(this, objId, generation);
                        info.Offset = offset;
                        // Indexing by assignment lets a later definition of the same object number
                        // replace an earlier one.
                        Objects[objId] = info;
                    }

                    // continue search
                    _stream.Position = save;
                }
            }

            // parse object streams
            List<PdfObject> lstObjects = new List<PdfObject>();
            // The values are copied to a list first, because loading object streams adds entries
            // to the map while it is being walked.
            foreach (PdfObject objStm in Objects.Values)
            {
                lstObjects.Add(objStm);
            }
            foreach (PdfObject objStm in lstObjects)
            {
                // Objects packed in each object stream are indexed with offsets relative to /First
                // and loaded from that stream's data.
                if (objStm.GetString("/Type") == "/ObjStm")
                {
                    int n = objStm.GetInt("/N");
                    int first = objStm.GetInt("/First");
                    byte[] bytes = objStm.GetStreamData();
                    using (BinaryReader br2 = new BinaryReader(new MemoryStream(bytes)))
                    {
                        for (int i = 0; i < n; i++)
                        {
                            int oid = int.Parse(GetToken(br2));
                            int pos = int.Parse(GetToken(br2));
                            PdfObject obj;
                            if (!Objects.TryGetValue(oid, out obj))
                            {
                                obj = new PdfObject(this, oid, 0);
                                Objects[oid] = obj;
                            }
                            if (obj.Offset < 0)
                            {
                                obj.Offset = (first + pos);
                            }
                            obj.Load(br2, false);
                        }
                    }
                }
            }
            // find catalog
            foreach (PdfObject obj in Objects.Values)
            {
                if (obj.GetString("/Type") == "/Catalog")
                {
                    _catalog = obj;
                    break;
                }
            }
            // Always reports success; a missing catalog is caught later by Parse.
            return true;
        }
        #endregion
        #region ** pages and outlines
        // recursively index pages
        private void GetPages(PdfObject pages, List<object> mediaBox)
        {
            // each node of the page tree is indexed once
            if (!_pageNodes.Add(pages))
            {
                // A node already visited is ignored, so a tree that refers to the same node twice
                // does not add its pages twice or recurse forever.
                return;
            }

            // get list of kids
            var tp = pages.GetValue("/Type");
            string type = tp != null ? tp.ToString() : "/Pages";
            switch (type)
            {
                // pages (look into kids)
                case "/Pages":

                    // get media box, set default to inherit
                    List<object> inheritedMediaBox = pages.GetList("/MediaBox");
                    if (inheritedMediaBox != null)
                    {
                        // A /MediaBox on an intermediate node overrides the inherited one for all
                        // of its descendants.
                        mediaBox = inheritedMediaBox;
                    }

                    // and index kids
                    var kids = pages.GetList("/Kids");
                    if (kids != null)
                    {
                        // Each kid is expected to be an indirect reference, which GetObject
                        // returns as a PdfObject.
                        foreach (PdfObject kid in kids)
                        {
                            GetPages(kid, mediaBox);
                        }
                    }
                    break;

                // single page, add to list
                case "/Page":
                    // A leaf page gets the nearest ancestor's media box, which may be null, and
                    // its zero-based position in the list.
                    _pages.Add(new PdfPage(pages, mediaBox, _pages.Count));
                    break;
            }
        }
        #endregion

        #endregion

    }
}
