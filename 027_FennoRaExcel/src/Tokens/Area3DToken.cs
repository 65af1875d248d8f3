using System;
using System.IO;
using System.Text;

#if PHONE
namespace C1.Phone.Excel.Tokens
#else
namespace FennoRa.Excel.Tokens
#endif
{
    /// <summary>
    /// Token for a reference to a rectangular area that spans one sheet or a range of sheets, such
    /// as Sheet1:Sheet3!A1:B2; the sheet indexes are positions in Book.Sheets.
    /// </summary>
    internal class Area3DToken : Reference3DToken
    {
        #region ** fields
        int _rowLast;
        int _colLast;
        int _idxLastSheet;
        XLReferenceType _refRowLast;
        XLReferenceType _refColumnLast;
        #endregion

        #region ** ctor
        /// <summary>
        /// Leaves the area unset, with -1 for the row, the column and the last sheet, so Read is
        /// expected to fill it in.
        /// </summary>
        public Area3DToken(C1XLBook book)
            : base(book)
        {
            Row = -1;
            Column = -1;
            SheetIndexLast = -1;
            RowRef = XLReferenceType.Relative;
            ColumnRef = XLReferenceType.Relative;
        }
        public Area3DToken(C1XLBook book, string sheetName, string areaRef)
            : base(book)
        {
            // A sheet name holding a colon names a range of sheets; otherwise the first and last
            // sheet are the same, and IndexOf on an unknown name is stored as given.
            var arn = sheetName.Split(':');
            if (arn.Length == 1)
            {
                SheetIndex = SheetIndexLast = book.Sheets.IndexOf(arn[0]);
            }
            else
            {
                SheetIndex = book.Sheets.IndexOf(arn[0]);
                SheetIndexLast = book.Sheets.IndexOf(arn[1]);
            }
            // The first cell reference of the area gives the top-left corner and the second gives
            // the bottom-right corner with its own absolute or relative flags.
            var area = new AreaReference(areaRef);
            Row = area.CellReferences[0].Row;
            Column = area.CellReferences[0].Column;
            RowRef = area.CellReferences[0].RowRef;
            ColumnRef = area.CellReferences[0].ColumnRef;
            RowLast = area.CellReferences[1].Row;
            ColumnLast = area.CellReferences[1].Column;
            RowLastRef = area.CellReferences[1].RowRef;
            ColumnLastRef = area.CellReferences[1].ColumnRef;
        }
        #endregion

        #region ** object model
        public int SheetIndexLast
        {
            get { return _idxLastSheet; }
            set { _idxLastSheet = value; }
        }
        public int RowLast
        {
            get { return _rowLast; }
            set { _rowLast = value; }
        }
        public int ColumnLast
        {
            get { return _colLast; }
            set { _colLast = value; }
        }
        public XLReferenceType RowLastRef
        {
            get { return _refRowLast; }
            set { _refRowLast = value; }
        }
        public XLReferenceType ColumnLastRef
        {
            get { return _refColumnLast; }
            set { _refColumnLast = value; }
        }
        #endregion

        #region ** base members over-ride
        /// <summary>
        /// Eleven bytes in all: one for the identifier, two for the sheet index, then four 16-bit
        /// words for the first and last row and the first and last column.
        /// </summary>
        public override int Length
        {
            get { return 11; }
        }
        public override TokenType Identifier
        {
            get { return TokenType.Area3d; }
        }
        /// <summary>
        /// The sheet is stored as an index that BiffExtSheet resolves to a first and a last sheet,
        /// so one value can cover a range of sheets.
        /// </summary>
        public override void Read(BinaryReader br)
        {
            ReadIdentifier(br.ReadByte());
            var sheet = BiffExtSheet.GetExtSheet(Book, br.ReadUInt16());
            SheetIndex = sheet.FirstIndex; SheetIndexLast = sheet.LastIndex;
            Row = br.ReadUInt16();
            RowLast = br.ReadUInt16();
            var colFirst = br.ReadUInt16();
            var colLast = br.ReadUInt16();
            // Only the low 14 bits of each column word hold the column number; bit 15 marks the
            // row as relative and bit 14 marks the column as relative.
            Column = colFirst & 0x3FFF;
            ColumnLast = colLast & 0x3FFF;
            RowRef = (XLReferenceType)((colFirst & 0x8000) >> 15);
            ColumnRef = (XLReferenceType)((colFirst & 0x4000) >> 14);
            RowLastRef = (XLReferenceType)((colLast & 0x8000) >> 15);
            ColumnLastRef = (XLReferenceType)((colLast & 0x4000) >> 14);
        }
        public override void Write(BinaryWriter bw)
        {
            // The parameter class has to be set before RealIdentifier is written, since that
            // identifier byte is written out first.
            SetParamClass();
            bw.Write(RealIdentifier);
            bw.Write((UInt16)ExtSheetIndex);
            ushort nFirFlag = 0;
            ushort nLastFlag = 0;
            // The flags are built the same way Read decodes them, so a read followed by a write
            // keeps the flags unchanged.
            if (RowRef == XLReferenceType.Relative) nFirFlag |= 0x8000;
            if (ColumnRef == XLReferenceType.Relative) nFirFlag |= 0x4000;
            if (RowLastRef == XLReferenceType.Relative) nLastFlag |= 0x8000;
            if (ColumnLastRef == XLReferenceType.Relative) nLastFlag |= 0x4000;
            bw.Write((UInt16)Row);
            bw.Write((UInt16)RowLast);
            // The column is ORed into the flag word unmasked, so it has to fit within 14 bits or
            // it will overwrite the flag bits.
            nFirFlag |= (ushort)Column;
            nLastFlag |= (ushort)ColumnLast;
            bw.Write(nFirFlag);
            bw.Write(nLastFlag);
        }
        public override string ToString()
        {
            var sb = new StringBuilder();
            // A sheet index of -1 leaves out the sheet prefix; a second name is added only when
            // the area spans more than one sheet.
            if (SheetIndex != -1)
            {
                sb.Append(XLCellRange.GetName(Book.Sheets[SheetIndex].Name));
                if (SheetIndexLast != SheetIndex)
                {
                    sb.Append(':');
                    sb.Append(XLCellRange.GetName(Book.Sheets[SheetIndexLast].Name));
                }
                sb.Append('!');
            }
            var cellRef = new CellReference(Row, Column, RowRef, ColumnRef);
            sb.Append(cellRef.ToString());
            sb.Append(":");
            cellRef = new CellReference(RowLast, ColumnLast, RowLastRef, ColumnLastRef);
            sb.Append(cellRef.ToString());
            return sb.ToString();
        }
        /// <summary>
        /// Shifts the last sheet index when a sheet is inserted or removed at or before it; the
        /// base class adjusts the first sheet index.
        /// </summary>
        internal override void SheetCorrect(XLSheet sheet, int delta)
        {
            if (sheet == null || delta == 0) return;
            int idx = Book.Sheets.IndexOf(sheet);
            if (idx <= SheetIndexLast)
                SheetIndexLast += delta;
            base.SheetCorrect(sheet, delta);
        }
        internal override void RowCorrect(XLSheet sheet, int row, int delta)
        {
            // Row and column shifts apply only when the changed sheet lies within
            // SheetIndex..SheetIndexLast; the base class moves the first row, and here the last
            // row moves when the change is at or above it.
            if (sheet == null || row < 0 || delta == 0) return;
            int idx = Book.Sheets.IndexOf(sheet);
            if (idx < SheetIndex || idx > SheetIndexLast) return;
            base.RowCorrect(sheet, row, delta);
            if (row <= _rowLast)
                _rowLast += delta;
        }
        internal override  void ColumnCorrect(XLSheet sheet, int col, int delta)
        {
            if (sheet == null || col < 0 || delta == 0) return;
            int idx = Book.Sheets.IndexOf(sheet);
            if (idx < SheetIndex || idx > SheetIndexLast) return;
            base.ColumnCorrect(sheet, col, delta);
            if (col <= _colLast)
                _colLast += delta;
        }
        #endregion
    }
}
