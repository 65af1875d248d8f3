using System.IO;
using System.Text;

#if PHONE
namespace C1.Phone.Excel.Tokens
#else
namespace FennoRa.Excel.Tokens
#endif
{
    /// <summary>
    /// A reference to one cell of the formula's own sheet, such as A1 or $B$2. In the stream the
    /// column word carries the relative flags: bit 15 for the row, bit 14 for the column.
    /// </summary>
    internal class ReferenceToken : Token
    {
        #region ** ctor
        /// <summary>
        /// A reference starts in the value class; the parser moves it to the reference or array
        /// class where its function or formula wants one.
        /// </summary>
        public ReferenceToken(C1XLBook book)
            : base(book)
        {
            ParamClass = ParamClassType.Value;
            RowRef = XLReferenceType.Relative;
            ColumnRef = XLReferenceType.Relative;
        }
        public ReferenceToken(C1XLBook book, string cellRef)
            : this(book)
        {
            var cr = new CellReference(cellRef);
            Row = cr.Row;
            Column = cr.Column;
            RowRef = cr.RowRef;
            ColumnRef = cr.ColumnRef;
        }
        #endregion

        #region ** object model
        public int Row { get; set; }
        public int Column { get; set; }
        public XLReferenceType RowRef { get; set; }
        public XLReferenceType ColumnRef { get; set; }
        #endregion

        #region ** shared formulas
        /// <summary>
        /// The same reference in the relative form of a shared formula anchored at row, col:
        /// relative parts become offsets from the anchor.
        /// </summary>
        public virtual ReferenceToken GetSharedReference(int row, int col)
        {
            var token = new ReferenceNToken(Book);
            CopyTo(token, row, col, -1);
            return token;
        }
        /// <summary>
        /// Copies the reference to token, moving its relative parts by sign * (row, col).
        /// </summary>
        protected void CopyTo(ReferenceToken token, int row, int col, int sign)
        {
            token.ParamClass = ParamClass;
            token.RowRef = RowRef;
            token.ColumnRef = ColumnRef;
            token.Row = Row + (RowRef == XLReferenceType.Relative ? sign * row : 0);
            token.Column = Column + (ColumnRef == XLReferenceType.Relative ? sign * col : 0);
        }
        /// <summary>
        /// False for the relative parts of a shared formula's reference, which are offsets and
        /// do not move when rows or columns are inserted.
        /// </summary>
        protected virtual bool Moves(XLReferenceType type)
        {
            return true;
        }
        #endregion

        #region ** overrides
        public override TokenType Identifier
        {
            get { return TokenType.Ref; }
        }
        public override int Length
        {
            get { return 5; }
        }
        public override void Read(BinaryReader br)
        {
            base.Read(br);
            int row = br.ReadUInt16();
            int col = br.ReadUInt16();
            RowRef = Flag(col, 0x8000);
            ColumnRef = Flag(col, 0x4000);
            Row = ReadRow(row, RowRef);
            Column = ReadColumn(col, ColumnRef);
        }
        public override void Write(BinaryWriter bw)
        {
            base.Write(bw);
            bw.Write((ushort)Row);
            bw.Write(ColumnWord(Column, RowRef, ColumnRef));
        }
        public override string ToString()
        {
            return new CellReference(Row, Column, RowRef, ColumnRef).ToString();
        }
        internal override void RowCorrect(XLSheet sheet, int row, int delta)
        {
            if (sheet == null || row < 0 || delta == 0) return;
            if (row <= Row && Moves(RowRef)) Row += delta;
        }
        internal override void ColumnCorrect(XLSheet sheet, int col, int delta)
        {
            if (sheet == null || col < 0 || delta == 0) return;
            if (col <= Column && Moves(ColumnRef)) Column += delta;
        }
        #endregion

        #region ** stream helpers
        /// <summary>
        /// The relative flag of a column word: mask 0x8000 for the row, 0x4000 for the column.
        /// </summary>
        internal static XLReferenceType Flag(int word, int mask)
        {
            return (word & mask) != 0 ? XLReferenceType.Relative : XLReferenceType.Absolute;
        }
        protected virtual int ReadRow(int word, XLReferenceType type)
        {
            return word;
        }
        protected virtual int ReadColumn(int word, XLReferenceType type)
        {
            return word & 0x3FFF;
        }
        internal static ushort ColumnWord(int column, XLReferenceType rowRef, XLReferenceType colRef)
        {
            int word = column & 0x3FFF;
            if (rowRef == XLReferenceType.Relative) word |= 0x8000;
            if (colRef == XLReferenceType.Relative) word |= 0x4000;
            return (ushort)word;
        }
        #endregion
    }

    /// <summary>
    /// A reference to a rectangle of the formula's own sheet, such as A1:B3.
    /// </summary>
    internal class AreaToken : ReferenceToken
    {
        #region ** ctor
        public AreaToken(C1XLBook book)
            : base(book)
        {
            RowLastRef = XLReferenceType.Relative;
            ColumnLastRef = XLReferenceType.Relative;
        }
        public AreaToken(C1XLBook book, string areaRef)
            : this(book)
        {
            var refs = new AreaReference(areaRef).CellReferences;
            var last = refs[refs.Length - 1];
            Row = refs[0].Row;
            Column = refs[0].Column;
            RowRef = refs[0].RowRef;
            ColumnRef = refs[0].ColumnRef;
            RowLast = last.Row;
            ColumnLast = last.Column;
            RowLastRef = last.RowRef;
            ColumnLastRef = last.ColumnRef;
        }
        #endregion

        #region ** object model
        public int RowLast { get; set; }
        public int ColumnLast { get; set; }
        public XLReferenceType RowLastRef { get; set; }
        public XLReferenceType ColumnLastRef { get; set; }
        #endregion

        #region ** shared formulas
        public virtual AreaToken GetSharedArea(int row, int col)
        {
            var token = new AreaNToken(Book);
            CopyTo(token, row, col, -1);
            return token;
        }
        protected void CopyTo(AreaToken token, int row, int col, int sign)
        {
            base.CopyTo(token, row, col, sign);
            token.RowLastRef = RowLastRef;
            token.ColumnLastRef = ColumnLastRef;
            token.RowLast = RowLast + (RowLastRef == XLReferenceType.Relative ? sign * row : 0);
            token.ColumnLast = ColumnLast + (ColumnLastRef == XLReferenceType.Relative ? sign * col : 0);
        }
        #endregion

        #region ** overrides
        public override TokenType Identifier
        {
            get { return TokenType.Area; }
        }
        public override int Length
        {
            get { return 9; }
        }
        public override void Read(BinaryReader br)
        {
            ReadIdentifier(br.ReadByte());
            int row = br.ReadUInt16();
            int rowLast = br.ReadUInt16();
            int col = br.ReadUInt16();
            int colLast = br.ReadUInt16();
            RowRef = Flag(col, 0x8000);
            ColumnRef = Flag(col, 0x4000);
            RowLastRef = Flag(colLast, 0x8000);
            ColumnLastRef = Flag(colLast, 0x4000);
            Row = ReadRow(row, RowRef);
            RowLast = ReadRow(rowLast, RowLastRef);
            Column = ReadColumn(col, ColumnRef);
            ColumnLast = ReadColumn(colLast, ColumnLastRef);
        }
        public override void Write(BinaryWriter bw)
        {
            SetParamClass();
            bw.Write(RealIdentifier);
            bw.Write((ushort)Row);
            bw.Write((ushort)RowLast);
            bw.Write(ColumnWord(Column, RowRef, ColumnRef));
            bw.Write(ColumnWord(ColumnLast, RowLastRef, ColumnLastRef));
        }
        public override string ToString()
        {
            return new CellReference(Row, Column, RowRef, ColumnRef) + ":" +
                new CellReference(RowLast, ColumnLast, RowLastRef, ColumnLastRef);
        }
        internal override void RowCorrect(XLSheet sheet, int row, int delta)
        {
            if (sheet == null || row < 0 || delta == 0) return;
            base.RowCorrect(sheet, row, delta);
            if (row <= RowLast && Moves(RowLastRef)) RowLast += delta;
        }
        internal override void ColumnCorrect(XLSheet sheet, int col, int delta)
        {
            if (sheet == null || col < 0 || delta == 0) return;
            base.ColumnCorrect(sheet, col, delta);
            if (col <= ColumnLast && Moves(ColumnLastRef)) ColumnLast += delta;
        }
        #endregion
    }

    /// <summary>
    /// A cell reference of a shared formula: relative parts are offsets from the formula's cell
    /// (the row a signed word, the column a signed byte).
    /// </summary>
    internal class ReferenceNToken : ReferenceToken
    {
        public ReferenceNToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.RefN; }
        }
        public override ReferenceToken GetSharedReference(int row, int col)
        {
            return this;
        }
        /// <summary>
        /// The absolute reference this token stands for in the cell at row, col.
        /// </summary>
        public ReferenceToken GetRealReference(int row, int col)
        {
            var token = new ReferenceToken(Book);
            CopyTo(token, row, col, 1);
            return token;
        }
        protected override bool Moves(XLReferenceType type)
        {
            return type == XLReferenceType.Absolute;
        }
        protected override int ReadRow(int word, XLReferenceType type)
        {
            return type == XLReferenceType.Relative ? (short)word : word;
        }
        protected override int ReadColumn(int word, XLReferenceType type)
        {
            return type == XLReferenceType.Relative ? (sbyte)(word & 0xFF) : word & 0x3FFF;
        }
    }

    /// <summary>
    /// An area of a shared formula, relative parts being offsets as in <see cref="ReferenceNToken"/>.
    /// </summary>
    internal class AreaNToken : AreaToken
    {
        public AreaNToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.AreaN; }
        }
        public override AreaToken GetSharedArea(int row, int col)
        {
            return this;
        }
        public AreaToken GetRealArea(int row, int col)
        {
            var token = new AreaToken(Book);
            CopyTo(token, row, col, 1);
            return token;
        }
        protected override bool Moves(XLReferenceType type)
        {
            return type == XLReferenceType.Absolute;
        }
        protected override int ReadRow(int word, XLReferenceType type)
        {
            return type == XLReferenceType.Relative ? (short)word : word;
        }
        protected override int ReadColumn(int word, XLReferenceType type)
        {
            return type == XLReferenceType.Relative ? (sbyte)(word & 0xFF) : word & 0x3FFF;
        }
    }

    /// <summary>
    /// A cell reference that has become invalid; it keeps the size of a reference and prints as
    /// #REF!.
    /// </summary>
    internal class ReferenceErrorToken : Token
    {
        public ReferenceErrorToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.RefErr; }
        }
        public override int Length
        {
            get { return 5; }
        }
        public override void Read(BinaryReader br)
        {
            base.Read(br);
            br.ReadBytes(Length - 1);
        }
        public override void Write(BinaryWriter bw)
        {
            base.Write(bw);
            bw.Write(new byte[Length - 1]);
        }
        public override string ToString()
        {
            return "#REF!";
        }
    }

    internal class AreaErrorToken : ReferenceErrorToken
    {
        public AreaErrorToken(C1XLBook book)
            : base(book)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.AreaErr; }
        }
        public override int Length
        {
            get { return 9; }
        }
    }

    /// <summary>
    /// A reference to one cell of another sheet, such as Sheet2!A1. The stream holds an index
    /// into the book's external sheet list (<see cref="BiffExtSheet"/>); the token keeps the
    /// sheet's position in Book.Sheets.
    /// </summary>
    internal class Reference3DToken : Token
    {
        #region ** fields
        int _extSheetIndex = -1;
        #endregion

        #region ** ctor
        public Reference3DToken(C1XLBook book)
            : base(book)
        {
            ParamClass = ParamClassType.Value;
            SheetIndex = -1;
            RowRef = XLReferenceType.Relative;
            ColumnRef = XLReferenceType.Relative;
        }
        public Reference3DToken(C1XLBook book, string sheetName, string cellRef)
            : this(book)
        {
            SheetIndex = book.Sheets.IndexOf(sheetName);
            var cr = new CellReference(cellRef);
            Row = cr.Row;
            Column = cr.Column;
            RowRef = cr.RowRef;
            ColumnRef = cr.ColumnRef;
        }
        #endregion

        #region ** object model
        public int SheetIndex { get; set; }
        public int Row { get; set; }
        public int Column { get; set; }
        public XLReferenceType RowRef { get; set; }
        public XLReferenceType ColumnRef { get; set; }
        int LastSheetIndex
        {
            get
            {
                var area = this as Area3DToken;
                return area != null ? area.SheetIndexLast : SheetIndex;
            }
        }
        /// <summary>
        /// The index written to the stream; unless a save assigned one, the sheets are entered
        /// in the book's external sheet list on first use.
        /// </summary>
        public int ExtSheetIndex
        {
            get
            {
                if (_extSheetIndex < 0)
                    _extSheetIndex = BiffExtSheet.Add(Book, SheetIndex, LastSheetIndex);
                return _extSheetIndex;
            }
            set { _extSheetIndex = value; }
        }
        #endregion

        #region ** overrides
        public override TokenType Identifier
        {
            get { return TokenType.Ref3d; }
        }
        public override int Length
        {
            get { return 7; }
        }
        public override Token Clone(C1XLBook book)
        {
            var token = (Reference3DToken)base.Clone(book);
            token._extSheetIndex = -1;
            return token;
        }
        public override void Read(BinaryReader br)
        {
            base.Read(br);
            _extSheetIndex = br.ReadUInt16();
            SheetIndex = BiffExtSheet.GetExtSheet(Book, _extSheetIndex).FirstIndex;
            Row = br.ReadUInt16();
            int col = br.ReadUInt16();
            Column = col & 0x3FFF;
            RowRef = ReferenceToken.Flag(col, 0x8000);
            ColumnRef = ReferenceToken.Flag(col, 0x4000);
        }
        public override void Write(BinaryWriter bw)
        {
            base.Write(bw);
            bw.Write((ushort)ExtSheetIndex);
            bw.Write((ushort)Row);
            bw.Write(ReferenceToken.ColumnWord(Column, RowRef, ColumnRef));
        }
        public override string ToString()
        {
            var sb = new StringBuilder();
            if (SheetIndex != -1)
                sb.Append(XLCellRange.GetName(Book.Sheets[SheetIndex].Name)).Append('!');
            sb.Append(new CellReference(Row, Column, RowRef, ColumnRef));
            return sb.ToString();
        }
        /// <summary>
        /// Moves the sheet index when a sheet is inserted or removed at or before it.
        /// </summary>
        internal override void SheetCorrect(XLSheet sheet, int delta)
        {
            if (sheet == null || delta == 0) return;
            if (Book.Sheets.IndexOf(sheet) <= SheetIndex)
                SheetIndex += delta;
            _extSheetIndex = -1;
        }
        internal override void RowCorrect(XLSheet sheet, int row, int delta)
        {
            if (sheet == null || row < 0 || delta == 0 || !OnSheet(sheet)) return;
            if (row <= Row) Row += delta;
        }
        internal override void ColumnCorrect(XLSheet sheet, int col, int delta)
        {
            if (sheet == null || col < 0 || delta == 0 || !OnSheet(sheet)) return;
            if (col <= Column) Column += delta;
        }
        bool OnSheet(XLSheet sheet)
        {
            int idx = Book.Sheets.IndexOf(sheet);
            return idx >= SheetIndex && idx <= LastSheetIndex;
        }
        #endregion
    }

    /// <summary>
    /// A defined name of the book; Index is its 1-based position in Book.NamedRanges.
    /// </summary>
    internal class NameToken : Token
    {
        public NameToken(C1XLBook book, int index)
            : base(book)
        {
            Index = index;
        }
        public NameToken(C1XLBook book, int index, ParamClassType paramClass)
            : this(book, index)
        {
            ParamClass = paramClass;
        }
        public int Index { get; set; }
        public override TokenType Identifier
        {
            get { return TokenType.Name; }
        }
        public override int Length
        {
            get { return 5; }
        }
        public override void Read(BinaryReader br)
        {
            base.Read(br);
            Index = br.ReadUInt16();
            br.ReadUInt16();
        }
        public override void Write(BinaryWriter bw)
        {
            base.Write(bw);
            bw.Write((ushort)Index);
            bw.Write((ushort)0);
        }
        public override string ToString()
        {
            if (Index < 1 || Index > Book.NamedRanges.Count) return "#NAME?";
            return Book.NamedRanges[Index - 1].Name;
        }
    }

    /// <summary>
    /// A name outside the book's own list, here the name of a function the function table does
    /// not hold; NameIndex is its position in the book's external names.
    /// </summary>
    internal class ExternalNameToken : Token
    {
        public ExternalNameToken(C1XLBook book, int sheetIndex, int nameIndex)
            : base(book)
        {
            SheetIndex = sheetIndex;
            NameIndex = nameIndex;
        }
        public int SheetIndex { get; set; }
        public int NameIndex { get; set; }
        public override TokenType Identifier
        {
            get { return TokenType.NameX; }
        }
        public override int Length
        {
            get { return 7; }
        }
        public override void Read(BinaryReader br)
        {
            base.Read(br);
            SheetIndex = br.ReadUInt16();
            NameIndex = br.ReadUInt16() - 1;
            br.ReadUInt16();
        }
        public override void Write(BinaryWriter bw)
        {
            base.Write(bw);
            bw.Write((ushort)SheetIndex);
            bw.Write((ushort)(NameIndex + 1));
            bw.Write((ushort)0);
        }
        public override string ToString()
        {
            if (NameIndex < 0 || NameIndex >= Book._extNames.Count) return "#NAME?";
            return Book._extNames[NameIndex].Name;
        }
    }

    /// <summary>
    /// Marks the tokens that follow, ExpressionLength bytes of them, as one sub-expression; when
    /// the formula is printed they are printed together in its place.
    /// </summary>
    internal class MemoryFunctionToken : Token
    {
        TokenType _type;

        public MemoryFunctionToken(C1XLBook book, int length)
            : this(book, TokenType.MemFunc)
        {
            ExpressionLength = length;
        }
        public MemoryFunctionToken(C1XLBook book, TokenType type)
            : base(book)
        {
            _type = type;
        }
        public int ExpressionLength { get; set; }
        public override TokenType Identifier
        {
            get { return _type; }
        }
        public override int Length
        {
            get { return 3; }
        }
        public override void Read(BinaryReader br)
        {
            base.Read(br);
            br.ReadBytes(Length - 3);
            ExpressionLength = br.ReadUInt16();
        }
        public override void Write(BinaryWriter bw)
        {
            base.Write(bw);
            bw.Write(new byte[Length - 3]);
            bw.Write((ushort)ExpressionLength);
        }
        public override string ToString()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// A memory token of an area expression (MemArea, MemErr, MemNoMem): four unused bytes come
    /// before the length.
    /// </summary>
    internal class MemoryAreaToken : MemoryFunctionToken
    {
        public MemoryAreaToken(C1XLBook book, TokenType type)
            : base(book, type)
        {
        }
        public override int Length
        {
            get { return 7; }
        }
    }
}
