using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
    /// <summary>
    /// A rectangular block of cells spanning one or more sheets, with a relative or absolute flag
    /// for each edge. It can also be wrapped as an INDIRECT or OFFSET reference. Sheet indexes of
    /// -1 mean no sheet is bound, and a negative "to" row or column gives a count of 0 on that
    /// axis.
    /// </summary>
    public class XLCellRange : ICloneable
    {
        private C1XLBook _book;
        private XLReferenceType _rowFromRef;
        private XLReferenceType _colFromRef;
        private XLReferenceType _rowToRef;
        private XLReferenceType _colToRef;
        private int _sheetFrom;
        private int _sheetTo;
        private int _rowFrom;
        private int _colFrom;
        private int _rowTo;
        private int _colTo;
        private XLRangeType _rangeType;
        private int[] _parameters;
        private short _extSheetIndex = -1;

        /// <summary>
        /// These defaults are exactly the state that IsZero recognises. Changing any of them here
        /// means changing IsZero as well.
        /// </summary>
        public XLCellRange()
        {
            _rowFromRef = XLReferenceType.Relative;
            _colFromRef = XLReferenceType.Relative;
            _rowToRef = XLReferenceType.Relative;
            _colToRef = XLReferenceType.Relative;
            _sheetFrom = -1;
            _sheetTo = -1;
            _rowFrom = 0;
            _rowTo = -1;
            _colFrom = 0;
            _colTo = -1;
        }

        public XLCellRange(int rowFrom, int rowTo, int colFrom, int colTo)
                            : this(0, -1, rowFrom, rowTo, colFrom, colTo, XLReferenceType.Relative, XLReferenceType.Relative,
                            XLReferenceType.Relative, XLReferenceType.Relative)
        { }

        public XLCellRange(XLSheet sheet, int rowFrom, int rowTo, int colFrom, int colTo)
            : this(sheet, rowFrom, rowTo, colFrom, colTo, XLReferenceType.Relative, XLReferenceType.Relative,
                   XLReferenceType.Relative, XLReferenceType.Relative)
        { }

        public XLCellRange(XLSheet sheet, int rowFrom, int rowTo, int colFrom, int colTo, XLReferenceType rowFromRef, XLReferenceType rowToRef,
                             XLReferenceType colFromRef, XLReferenceType colToRef)
            : this(0, -1, rowFrom, rowTo, colFrom, colTo, rowFromRef, rowToRef, colFromRef, colToRef)
        {
            // A sheet that is not yet in a book is stored as sheet 0. Its row and column limits
            // cannot be checked until there is a book.
            if (sheet != null)
            {
                if (sheet.Book != null)
                {
                    this._book = sheet.Book;
                    this._sheetFrom = this._sheetTo = _book.Sheets.IndexOf(sheet);

                    // Only the end row and column are checked against the book limits, because
                    // Adjust in the chained constructor has already ordered the edges.
                    if (this._rowTo >= this._book.MaxRows)
                    {
                        string str = Strings.TooManyRowsFmt;
                        throw new ArgumentException(string.Format(str, this._book.MaxRows - 1));
                    }
                    if (this._colTo >= this._book.MaxColumns)
                    {
                        string str = Strings.TooManyColsFmt;
                        throw new ArgumentException(string.Format(str, this._book.MaxColumns - 1));
                    }
                }
                else
                {
                    this._sheetFrom = this._sheetTo = 0;
                }
            }
        }

        public XLCellRange(XLSheet ws, int row, int col, XLReferenceType rowRef, XLReferenceType colRef)
            : this(ws, row, row, col, col, rowRef, colRef, rowRef, colRef)
        {
        }

        public XLCellRange(int sheetFrom, int sheetTo, int rowFrom, int rowTo, int colFrom, int colTo, XLReferenceType rowFromRef, XLReferenceType rowToRef,
                            XLReferenceType colFromRef, XLReferenceType colToRef)
        {
            // This throws only when both starts are negative. A single negative start is later
            // replaced by Adjust with the matching end, or with 0.
            if (rowFrom < 0 && colFrom < 0)
            {
                throw new ArgumentException(Strings.NegativeStartIndexOfCellRange);
            }

            // Sheet indexes are capped at 32767, the largest value a short can hold.
            if (sheetFrom > 32767 || sheetTo > 32767)
            {
                throw new ArgumentException(Strings.MaxNoOfSheetsExceeded);
            }

            this._rowFromRef = rowFromRef;
            this._colFromRef = rowToRef;
            this._rowToRef = colFromRef;
            this._colToRef = colToRef;
            this._sheetFrom = sheetFrom;
            this._sheetTo = sheetTo;
            this._rowFrom = rowFrom;
            this._rowTo = rowTo;
            this._colFrom = colFrom;
            this._colTo = colTo;
            // Adjust runs last so that the stored edges are ordered and non-negative before the
            // range is used.
            Adjust();
        }
        /// <summary>
        /// A reference without a '!' is qualified with this sheet's name, so the book-level parser
        /// always sees a sheet part.
        /// </summary>
        public XLCellRange(XLSheet sheet, string reference)
            : this(sheet.Book, reference.IndexOf('!') != -1 ? reference : string.Format("{0}!{1}", sheet.Name, reference))
        {
        }

        public XLCellRange(C1XLBook book, string reference)
            : this()
        {
            _book = book;
            string r = reference.Trim();

            // "INDIRECT(" is 9 characters. Substring(9, Length - 10) removes that prefix and the
            // closing parenthesis, so "INDIRECT(A1)" becomes "A1".
            if (r.StartsWith("INDIRECT(") && r.EndsWith(")"))
            {
                r = r.Substring(9, r.Length - 10);
                _rangeType = XLRangeType.Indirect;
            }
            else if (r.StartsWith("OFFSET(") && r.EndsWith(")"))
            {
                // "OFFSET(" is 7 characters, so the prefix and the final ')' are removed. The text
                // before the first comma is the range. Every later piece that parses as an integer
                // becomes a parameter, and other pieces are dropped without notice.
                r = r.Substring(7, r.Length - 8);
                _rangeType = XLRangeType.Offset;
                List<int> list = new List<int>();
                string[] p = r.Split(new char[] { ',' });
                int i;
                for (i = 1; i < p.Length; i++)
                {
                    int v;
                    if (Int32.TryParse(p[i], out v))
                    {
                        list.Add(v);
                    }
                }
                _parameters = list.ToArray();
                r = p[0];
            }

            // The text is split on '!', and parts[1] is read below as the cell part. For OFFSET,
            // only the text before the first comma is kept.
            string[] parts = r.Split(new char[] { '!' });

            if (parts.Length == 1)
            {
                r = parts[0];
            }
            else
            {
                string[] sheets = parts[0].Split(new char[] { ':' });

                if (sheets.Length == 1)
                {
                    // Quote characters around a sheet name are trimmed before the lookup, so 'My
                    // Sheet' and My Sheet find the same sheet.
                    this._sheetFrom = this._sheetTo = book.Sheets.IndexOf(sheets[0].Trim(new char[] { '\'' }));
                }
                else
                {
                    this._sheetFrom = book.Sheets.IndexOf(sheets[0].Trim(new char[] { '\'' }));
                    // The setter is used here, so Adjust runs and swaps the sheet bounds if they
                    // were given in reverse order.
                    this.SheetTo = book.Sheets.IndexOf(sheets[1].Trim(new char[] { '\'' }));
                }

                r = parts[1];
            }

            string[] part = r.Trim().Split(new char[] { ':' });

            // A single token is tried as a named range first. It is parsed as a cell address only
            // when no name matches.
            if (part.Length == 1)
            {
                XLCellRange result = GetByNamedRange(part);
                if (result != null)
                {
                    Copy(result);
                }
                else
                {
                    CellReference cr1 = new CellReference(part[0].Trim());
                    this._colFromRef = this._colToRef = cr1.ColumnRef;
                    this._rowFromRef = this._rowToRef = cr1.RowRef;
                    this._colFrom = this._colTo = cr1.Column;
                    this._rowFrom = this._rowTo = cr1.Row;
                }
                return;
            }

            // Each end of "a:b" may be a name or an address. A name on the left replaces the whole
            // range; a name on the right is merged in with Union.
            XLCellRange result1 = GetByNamedRange(part[0]);
            if (result1 != null)
            {
                Copy(result1);
            }
            else
            {
                CellReference cr1 = new CellReference(part[0].Trim());

                this._colFromRef = this._colToRef = cr1.ColumnRef;
                this._rowFromRef = this._rowToRef = cr1.RowRef;
                this._colFrom = this._colTo = cr1.Column;
                this._rowFrom = this._rowTo = cr1.Row;
            }

            result1 = GetByNamedRange(part[1]);
            if (result1 != null)
            {
                Union(result1);
            }
            else
            {
                CellReference cr2 = new CellReference(part[1].Trim());

                // Only the "to" edge is overwritten, so the "from" edge and its reference flags
                // come from the left token.
                this._colToRef = cr2.ColumnRef;
                this._rowToRef = cr2.RowRef;
                this._colTo = cr2.Column;
                this._rowTo = cr2.Row;
            }

            Adjust();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public XLCellRange Clone()
        {
            return Clone(null);
        }

        internal XLCellRange Clone(C1XLBook book)
        {
            // MemberwiseClone is a shallow copy, so the clone and the original share the same
            // Parameters array.
            XLCellRange cr = (XLCellRange)this.MemberwiseClone();
            // The clone is bound to the given book, or to no book. Callers must rebind it before
            // reading Value, Style or Sheets.
            cr._book = book;
            return cr;
        }

        public override string ToString()
        {
            // An empty range prints as an empty string, with no sheet prefix and no wrapper.
            if (this.RowCount < 1 && this.ColumnCount < 1)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            if (this.Book != null && this.SheetCount > 0)
            {
                if (this._sheetFrom >= 0)
                {
                    XLSheetCollection sc = this.Book.Sheets;
                    if (this._sheetFrom < sc.Count)
                    {
                        if (this.SheetFrom != this.SheetTo)
                        {
                            // Sheet names are quoted through GetName when needed, and a span of
                            // sheets is written as "First:Last".
                            sb.Append(GetName(sc[_sheetFrom].Name)).Append(':').Append(GetName(sc[this._sheetTo].Name));
                        }
                        else
                        {
                            sb.Append(GetName(sc[this._sheetFrom].Name));
                        }

                        if (sb.Length > 0) sb.Append('!');
                    }
                }
            }

            sb.Append(this.ToCellString(false));

            switch (this._rangeType)
            {
                case XLRangeType.Indirect:
                    sb.Insert(0, "INDIRECT(");
                    sb.Append(')');
                    break;
                case XLRangeType.Offset:
                    sb.Insert(0, "OFFSET(");
                    // The OFFSET parameters are written back after the range, each preceded by a
                    // comma. This mirrors the parsing done in the constructor.
                    for (int i = 0; i < this.Parameters.Length; i++)
                    {
                        sb.Append(',');
                        sb.Append(this.Parameters[i]);
                    }
                    sb.Append(')');
                    break;
            }


            return sb.ToString();
        }

        internal string ToCellString()
        {
            return ToCellString(true);
        }

        /// <summary>
        /// When show is false, a span that covers every row or every column of the book passes -1
        /// for that axis. This writes a whole-column or whole-row form. For example, rows
        /// 0..MaxRows-1 of columns B..C print as a column span, not as B1:C&lt;MaxRows&gt;.
        /// </summary>
        private string ToCellString(bool show)
        {
            CellReference cr;
            StringBuilder result = new StringBuilder();

            if (this.RowFrom != this.RowTo || this.ColumnFrom != this.ColumnTo)
            {
                int row = this.RowCount > 0 && (this.Book == null || this.RowCount != this.Book.MaxRows) ? this.RowFrom : -1;
                int col = this.ColumnCount > 0 && (this.Book == null || this.ColumnCount != this.Book.MaxColumns) ? this.ColumnFrom : -1;

                cr = GetReference(show, row, col, this.RowFromRef, this.ColumnFromRef);
                result.Append(cr.ToString()).Append(':');

                // For the "to" end, the -1 is used only when the full axis is spanned. When show
                // is true, the real end value is always kept.
                row = show || this.Book == null || this.RowCount != this.Book.MaxRows ? this.RowTo : -1;
                col = show || this.Book == null || this.ColumnCount != this.Book.MaxColumns ? this.ColumnTo : -1;
                cr = GetReference(show, row, col, this.RowToRef, this.ColumnToRef);
                result.Append(cr.ToString());
            }
            else
            {
                // A single cell keeps its row unless the row count is 0. The column still switches
                // to -1 when the count equals MaxColumns.
                int row = this.RowCount > 0 ? this.RowFrom : -1;
                int col = this.ColumnCount > 0 && (this.Book == null || this.ColumnCount != this.Book.MaxColumns) ? this.ColumnFrom : -1;
                cr = GetReference(show, row, col, this.RowFromRef, this.ColumnFromRef);
                result.Append(cr.ToString());
            }

            return result.ToString();
        }

        /// <summary>
        /// When show is true, the row and column are clamped into 0..Max-1, so the -1 whole-axis
        /// markers become concrete edge cells.
        /// </summary>
        private CellReference GetReference(bool show, int row, int col, XLReferenceType rowRef, XLReferenceType colRef)
        {
            if (show)
            {
                row = Math.Min(Math.Max(0, row), this.Book.MaxRows - 1);
                col = Math.Min(Math.Max(0, col), this.Book.MaxColumns - 1);
            }
            return new CellReference(row, col, rowRef, colRef);
        }

        public bool IsEmpty
        {
            get
            {
                return RowCount < 1 && ColumnCount < 1;
            }
        }

        public int RowFrom
        {
            get { return _rowFrom; }
        }

        public int ColumnFrom
        {
            get { return _colFrom; }
        }

        /// <summary>
        /// The count is 0 when either edge is negative. Otherwise it is inclusive: rows 2..5 give
        /// 4.
        /// </summary>
        public int RowCount
        {
            get
            {
                if (_rowTo < 0 || _rowFrom < 0) return 0;
                return _rowTo - _rowFrom + 1;
            }
        }

        public int ColumnCount
        {
            get
            {
                if (_colTo < 0 || _colFrom < 0) return 0;
                return _colTo - _colFrom + 1;
            }
        }

        public int SheetCount
        {
            get
            {
                if (_sheetTo < 0 || _sheetFrom < 0) return 0;
                return _sheetTo - _sheetFrom + 1;
            }
        }

        public int RowTo
        {
            get { return _rowTo; }
            // Setting an end calls Adjust, which may swap it with the start when the start is now
            // larger.
            set { _rowTo = value; Adjust(); }
        }

        public int ColumnTo
        {
            get { return _colTo; }
            set { _colTo = value; Adjust(); }
        }

        public XLReferenceType RowFromRef
        {
            get { return _rowFromRef; }
            internal set { _rowFromRef = value; }
        }

        public XLReferenceType ColumnFromRef
        {
            get { return _colFromRef; }
            internal set { _colFromRef = value; }
        }

        public XLReferenceType RowToRef
        {
            get { return _rowToRef; }
            internal set { _rowToRef = value; }
        }

        public XLReferenceType ColumnToRef
        {
            get { return _colToRef; }
            internal set { _colToRef = value; }
        }

        public C1XLBook Book
        {
            get { return _book; }
            internal set { _book = value; }
        }

        public XLRangeType RangeType
        {
            get { return _rangeType; }
            set { _rangeType = value; }
        }

        internal int[] Parameters
        {
            // This returns a new empty array instead of null, so callers can loop over it without
            // a null check.
            get { if (_parameters == null) return new int[0]; return _parameters; }
            set { _parameters = value; }
        }

        public int SheetFrom
        {
            get { return _sheetFrom; }
            internal set { _sheetFrom = value; }
        }

        public int SheetTo
        {
            get { return _sheetTo; }
            set { _sheetTo = value; Adjust(); }
        }

        /// <summary>
        /// The sheets are listed by index from SheetFrom to SheetTo, both inclusive. Without a book
        /// or a sheet binding, the list is empty.
        /// </summary>
        public XLSheet[] Sheets
        {
            get
            {
                List<XLSheet> result = new List<XLSheet>();
                if (Book != null && _sheetFrom >= 0 && _sheetTo >= 0)
                {
                    for (int i = _sheetFrom; i <= _sheetTo; i++)
                    {
                        result.Add(Book.Sheets[i]);
                    }
                }
                return result.ToArray();
            }
        }

        /// <summary>
        /// A single cell returns its raw value. A merged area returns the value of its top-left
        /// cell. Any other range returns the text of every existing cell, sheet by sheet and row by
        /// row, joined with "\n".
        /// </summary>
        public object Value
        {
            get
            {
                if (Book == null) return null;

                XLSheet[] wss = Sheets;
                if (wss.Length == 0) return null;

                if (wss.Length == 1 && RowCount == 1 && ColumnCount == 1)
                {
                    XLCell xc = wss[0].GetCell(this._rowFrom, this._colFrom);
                    if (xc == null) return null;
                    return xc.Value;
                }
                else if (wss.Length == 1 && (wss[0].MergedCells.Contains(this)))
                {
                    return wss[0][this._rowFrom, this._colFrom].Value;
                }

                StringBuilder sb = new StringBuilder();

                foreach (XLSheet ws in wss)
                {
                    for (int row = this._rowFrom; row <= this._rowTo; row++)
                    {
                        for (int col = this._colFrom; col <= this._colTo; col++)
                        {
                            XLCell xc = ws.GetCell(row, col);
                            if (xc != null)
                            {
                                if (sb.Length > 0) sb.Append("\n");
                                XLStyle style = xc.Style;
                                object obj = xc.Value;

                                // Bitmap values are left out of the joined text. Their cells still
                                // add a separator, because the separator is appended before this
                                // check.
                                if (obj != null && (!(obj is WriteableBitmap)))
                                {
                                    if (obj is string)
                                    {
                                        // Line breaks inside text are changed to "\n", so they
                                        // match the separator used between cells.
                                        sb.Append(((string)obj).Replace(Environment.NewLine, "\n"));
                                    }
                                    else if (obj is double || obj is float)
                                    {
                                        // A "$" in the format gives invariant currency formatting.
                                        // Otherwise the current culture's symbol, then the UI
                                        // culture's symbol, is looked for. If none is found, the
                                        // number is written as fixed-point with "f".
                                        if (style != null && style.Format.IndexOf("$") > -1)
                                        {
                                            sb.Append(Convert.ToDouble(obj).ToString("c", CultureInfo.InvariantCulture));
                                        }
                                        else if (style != null && style.Format.IndexOf(CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol) > -1)
                                        {
                                            sb.Append(Convert.ToDouble(obj).ToString("c", CultureInfo.CurrentCulture));
                                        }
                                        else if (style != null && style.Format.IndexOf(CultureInfo.CurrentUICulture.NumberFormat.CurrencySymbol) > -1)
                                        {
                                            sb.Append(Convert.ToDouble(obj).ToString("c", CultureInfo.CurrentUICulture));
                                        }
                                        else
                                        {
                                            sb.Append(Convert.ToDouble(obj).ToString("f"));
                                        }
                                    }
                                    else
                                    {
                                        sb.Append(obj.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
                return sb.ToString();
            }
            set
            {
                if (this.Book == null)
                {
                    return;
                }

                // _loading is raised while many cells are written and lowered after the loop.
                Book._loading = true;
                XLSheet[] wss = Sheets;

                if (wss.Length == 0)
                {
                    Book._loading = false;
                    return;
                }

                // A merged area is written through its top-left cell only.
                if (wss.Length == 1 && (wss[0].MergedCells.Contains(this)))
                {
                    wss[0][this._rowFrom, this._colFrom].Value = value;
                    Book._loading = false;
                    return;
                }

                foreach (XLSheet ws in wss)
                {
                    for (int row = this._rowFrom; row <= this._rowTo; row++)
                    {
                        for (int col = this._colFrom; col <= this._colTo; col++)
                        {
                            // The indexer is used here, not GetCell, so a cell is created for
                            // every position in the range.
                            ws[row, col].Value = value;
                        }
                    }
                }

                Book._loading = false;
            }
        }

        public XLStyle Style
        {
            get
            {
                if (Book == null)
                {
                    return null;
                }

                XLSheet[] wss = Sheets;
                if (wss.Length == 0)
                {
                    return null;
                }

                if (wss.Length == 1 && (wss[0].MergedCells.Contains(this)))
                {
                    return wss[0][this._rowFrom, this._colFrom].Style;
                }

                // The styles of the existing cells are folded together with Merge, starting from
                // the first one found. The result is null when the range has no cells.
                XLStyle result = null;

                foreach (XLSheet ws in wss)
                {
                    for (int row = this._rowFrom; row <= this._rowTo; row++)
                    {
                        for (int col = this._colFrom; col <= this._colTo; col++)
                        {
                            XLCell xc = ws.GetCell(row, col);
                            if (xc != null)
                            {
                                if (result == null)
                                {
                                    result = xc.Style;
                                }
                                else
                                {
                                    XLStyle xs = xc.Style;
                                    if (xs != null)
                                    {
                                        result = xs.Merge(result, false);
                                    }
                                }
                            }
                        }
                    }
                }

                return result;
            }
            set
            {
                if (Book == null) return;

                Book._loading = true;

                XLSheet[] wss = Sheets;
                if (wss.Length == 0)
                {
                    Book._loading = false;
                    return;
                }

                foreach (XLSheet ws in wss)
                {
                    for (int row = this._rowFrom; row <= this._rowTo; row++)
                    {
                        for (int col = this._colFrom; col <= this._colTo; col++)
                        {
                            // The same style object is given to every cell in the range, on every
                            // sheet.
                            ws[row, col].Style = value;
                        }
                    }
                }

                Book._loading = false;
            }
        }

        /// <summary>
        /// The sheet check applies only when the sheet belongs to a book. It fails when the sheet
        /// is from another book or lies outside SheetFrom..SheetTo. Otherwise only the rows and
        /// columns are compared.
        /// </summary>
        public bool Contains(XLSheet sheet, int row, int col)
        {
            if (sheet != null && sheet.Book != null)
            {
                if (sheet.Book != Book) return false;
                int index = sheet.Book.Sheets.IndexOf(sheet);
                if (this._sheetFrom > index || index > this._sheetTo) return false;
            }

            if (this._rowFrom <= row && this._rowTo >= row &&
                this._colFrom <= col && this._colTo >= col)
            {
                return true;
            }

            return false;
        }

        public bool Contains(XLCellRange cr)
        {
            // Sheet bounds are compared only when both ranges are bound to a book. Unbound ranges
            // are compared by rows and columns alone.
            if (Book != null && cr.Book != null)
            {
                if (cr.Book != Book) return false;
                if (this._sheetFrom > cr.SheetFrom || this._sheetTo < cr.SheetTo) return false;
            }

            if (this._rowFrom <= cr.RowFrom && this._rowTo >= cr.RowTo &&
                this._colFrom <= cr.ColumnFrom && this._colTo >= cr.ColumnTo)
            {
                return true;
            }

            return false;
        }

        public bool Intersects(XLCellRange cr)
        {
            if (Book != null && cr.Book != null)
            {
                if (Book != cr.Book) return false;
                // Two sheet spans overlap unless one ends before the other begins. The same test
                // is used for rows and columns below.
                if (this._sheetFrom > cr.SheetTo || this._sheetTo < cr.SheetFrom) return false;
            }

            if (this._rowFrom > cr.RowTo || this._rowTo < cr.RowFrom) return false;
            if (this._colFrom > cr.ColumnTo || this._colTo < cr.ColumnFrom) return false;

            return true;
        }

        /// <summary>
        /// This is true only for the exact state left by the default constructor, before any edge
        /// or sheet has been set.
        /// </summary>
        internal bool IsZero
        {
            get
            {
                if (this._rowFromRef != XLReferenceType.Relative) return false;
                if (this._colFromRef != XLReferenceType.Relative) return false;
                if (this._rowToRef != XLReferenceType.Relative) return false;
                if (this._colToRef != XLReferenceType.Relative) return false;
                if (this._sheetFrom != -1) return false;
                if (this._sheetTo != -1) return false;
                if (this._rowFrom != 0) return false;
                if (this._rowTo != -1) return false;
                if (this._colFrom != 0) return false;
                if (this._colTo != -1) return false;
                return true;
            }
        }

        internal short ExtSheetIndex
        {
            get { return _extSheetIndex; }
            set { _extSheetIndex = value; }
        }

        /// <summary>
        /// This shifts the rows when rows are inserted (delta &gt; 0) or removed (delta &lt; 0) at
        /// a given row. Only ranges confined to that one sheet move. An edge at or below the given
        /// row moves by delta. For example, inserting 2 rows at row 5 turns 5..9 into 7..11 and
        /// turns 3..9 into 3..11.
        /// </summary>
        internal void RowCorrect(XLSheet sheet, int row, int delta)
        {
            if (sheet == null || row < 0 || delta == 0) return;

            C1XLBook book = this._book != null ? this._book : sheet.Book;
            // When no book is bound, the sheet is matched by this range's own SheetFrom, so the
            // check always passes.
            int index = this._book != null ? book.Sheets.IndexOf(sheet) : this._sheetFrom;

            if (index == this._sheetFrom && index == this._sheetTo)
            {
                if (row <= this._rowFrom)
                {
                    this._rowFrom += delta;
                }

                if (row <= this._rowTo)
                {
                    this._rowTo += delta;
                }
            }
        }

        /// <summary>
        /// This is the same rule as RowCorrect, applied to columns. Deleting 1 column at column 2
        /// turns 4..6 into 3..5.
        /// </summary>
        internal void ColumnCorrect(XLSheet sheet, int col, int delta)
        {
            if (sheet == null || col < 0 || delta == 0) return;

            C1XLBook book = this._book != null ? this._book : sheet.Book;
            int index = this._book != null ? book.Sheets.IndexOf(sheet) : this._sheetFrom;

            if (index == this._sheetFrom && index == this._sheetTo)
            {
                if (col <= this._colFrom)
                {
                    this._colFrom += delta;
                }

                if (col <= this._colTo)
                {
                    this._colTo += delta;
                }
            }
        }

        internal void Union(XLCellRange cr)
        {
            if (Book != null && cr.Book != null && Book == cr.Book)
            {
                this._sheetFrom = Math.Min(this._sheetFrom, cr.SheetFrom);
                this._sheetTo = Math.Max(this._sheetTo, cr.SheetTo);
            }

            // Rows and columns grow to the smallest bounding rectangle. For example, A1:B2
            // combined with C5 gives A1:C5.
            this._rowFrom = Math.Min(this._rowFrom, cr.RowFrom);
            this._rowTo = Math.Max(this._rowTo, cr.RowTo);
            this._colFrom = Math.Min(this._colFrom, cr.ColumnFrom);
            this._colTo = Math.Max(this._colTo, cr.ColumnTo);
        }

        /// <summary>
        /// Negative ends are treated as 0. A negative start takes the end value, and a SheetFrom
        /// below -1 takes SheetTo. Reversed bounds are swapped only when both edges have the same
        /// reference flag, so a mixed relative/absolute pair keeps its order. For example, rows
        /// 7..3 with equal flags become 3..7.
        /// </summary>
        internal void Adjust()
        {
            int col = this._colTo;
            int row = this._rowTo;
            int sheet = this._sheetTo;

            // -1 is allowed for sheets, because it means the range is not bound to a sheet.
            if (sheet < -1) sheet = 0;
            if (row < 0) row = 0;
            if (col < 0) col = 0;

            if (this._sheetFrom < -1) this._sheetFrom = sheet;
            if (this._rowFrom < 0) this._rowFrom = row;
            if (this._colFrom < 0) this._colFrom = col;

            if (this._sheetFrom > sheet)
            {
                this._sheetTo = this._sheetFrom;
                this._sheetFrom = sheet;
            }

            if (this._rowFrom > row && this._rowFromRef == this._rowToRef)
            {
                this._rowTo = this._rowFrom;
                this._rowFrom = row;
            }

            if (this._colFrom > col && this._colFromRef == this._colToRef)
            {
                this._colTo = this._colFrom;
                this._colFrom = col;
            }
        }

        /// <summary>
        /// Names that contain a space or a hyphen are wrapped in single quotes, so they can be read
        /// back as one sheet name.
        /// </summary>
        internal static string GetName(string name)
        {
            if (name.IndexOf(' ') != -1 || name.IndexOf('-') != -1)
                return "'" + name + "'";

            return name;
        }

        /// <summary>
        /// Every field is copied except the book, range type and parameters.
        /// </summary>
        private void Copy(XLCellRange result)
        {
            this._sheetFrom = result.SheetFrom;
            this._sheetTo = result.SheetTo;
            this._colFromRef = result.ColumnFromRef;
            this._colToRef = result.ColumnToRef;
            this._rowFromRef = result.RowFromRef;
            this._rowToRef = result.RowToRef;
            this._colFrom = result.ColumnFrom;
            this._colTo = result.ColumnTo;
            this._rowFrom = result.RowFrom;
            this._rowTo = result.RowTo;
        }

        /// <summary>
        /// This collects the named ranges whose name exactly matches one of the parts, after
        /// trimming. The search stops once there are as many matches as parts. All of their cell
        /// ranges are combined into one bounding range. The first one is cloned into this book, so
        /// the named range itself is not changed. The result is null when nothing matches.
        /// </summary>
        private XLCellRange GetByNamedRange(params string[] parts)
        {
            XLCellRange result = null;
            List<XLNamedRange> list = new List<XLNamedRange>();
            foreach (XLNamedRange nr in _book.NamedRanges)
            {
                foreach (string s in parts)
                {
                    if (nr.Name.Equals(s.Trim()))
                    {
                        list.Add(nr);
                    }
                }
                if (list.Count == parts.Length)
                    break;
            }

            if (list.Count > 0)
            {
                List<XLCellRange> crList = new List<XLCellRange>();
                foreach (XLNamedRange nr1 in list)
                {
                    crList.AddRange(nr1.CellRanges);
                }

                foreach (XLCellRange cr in crList)
                {
                    if (result != null)
                    {
                        result.Union(cr);
                    }
                    else
                    {
                        result = cr.Clone(_book);
                    }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// These are the font settings for cell text. Once built, only Color can change, and only
    /// inside this assembly.
    /// </summary>
    public class XLFont
    {
        string _name;
        float _size;
        Color _clr;
        XLFontFlags _ff;
        XLFontScript _fs;
        XLUnderlineStyle _us;

        #region Constructors

        /// <summary>
        /// The default color is opaque black.
        /// </summary>
        public XLFont(string fontName, float fontSize)
            : this(fontName, fontSize, false, false, false, XLFontScript.Normal, XLUnderlineStyle.None, Color.FromArgb(255, 0, 0, 0))
        {
        }

        public XLFont(string fontName, float fontSize, Color color)
            : this(fontName, fontSize, false, false, false, XLFontScript.Normal, XLUnderlineStyle.None, color)
        {
        }

        public XLFont(string fontName, float fontSize, bool bold, bool italic)
            : this(fontName, fontSize, bold, italic, false, XLFontScript.Normal, XLUnderlineStyle.None, Color.FromArgb(255, 0, 0, 0))
        {
        }

        public XLFont(string fontName, float fontSize, bool bold, bool italic, Color color)
            : this(fontName, fontSize, bold, italic, false, XLFontScript.Normal, XLUnderlineStyle.None, color)
        {
        }

        public XLFont(string fontName, float fontSize, bool bold, bool italic, bool strikeout, XLFontScript fs, XLUnderlineStyle us, Color color)
        {
            this._name = fontName;
            this._size = fontSize;
            // Bold, italic and strikeout are kept as bits in a single flags value.
            if (bold) this._ff |= XLFontFlags.Bold;
            if (italic) this._ff |= XLFontFlags.Italic;
            if (strikeout) this._ff |= XLFontFlags.Strikeout;
            this._fs = fs;
            this._us = us;
            this._clr = color;
        }

        #endregion

        #region Propeties

        public string FontName
        {
            get { return _name; }
        }

        public float FontSize
        {
            get { return _size; }
        }

        public bool Bold
        {
            get { return (_ff & XLFontFlags.Bold) != 0; }
        }

        public bool Italic
        {
            get { return (_ff & XLFontFlags.Italic) != 0; }
        }

        public bool Strikeout
        {
            get { return (_ff & XLFontFlags.Strikeout) != 0; }
        }

        public XLUnderlineStyle Underline
        {
            get { return _us; }
        }

        public XLFontScript Script
        {
            get { return _fs; }
        }

        public Color Color
        {
            get { return _clr; }
            internal set { _clr = value; }
        }

        public float SizeInPoints
        {
            get { return this._size; }
        }

        #endregion

        #region Overrides

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Two fonts are equal only when the name, size, every flag, underline, script and color
        /// all match. The name comparison is case-sensitive.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is XLFont)) return false;
            if (!FontName.Equals(((XLFont)obj).FontName)) return false;
            if (FontSize != ((XLFont)obj).FontSize) return false;
            if (Bold != ((XLFont)obj).Bold) return false;
            if (Italic != ((XLFont)obj).Italic) return false;
            if (Strikeout != ((XLFont)obj).Strikeout) return false;
            if (Underline != ((XLFont)obj).Underline) return false;
            if (Script != ((XLFont)obj).Script) return false;
            if (Color != ((XLFont)obj).Color) return false;

            return true;
        }

        #endregion

        internal XLFont Clone()
        {
            return (XLFont)this.MemberwiseClone();
        }

        /// <summary>
        /// This returns a copy with only the color replaced. The original font is left unchanged.
        /// </summary>
        internal XLFont Clone(Color clr)
        {
            XLFont result = Clone();
            result._clr = clr;
            return result;
        }
    }

    /// <summary>
    /// A link attached to a rectangle of cells, with inclusive first and last rows and columns.
    /// </summary>
    internal class XLHyperlink
    {
        internal int _rowFirst;
        internal int _colFirst;
        internal int _rowLast;
        internal int _colLast;
        internal string _link;

        internal XLHyperlink(int row, int col, string link)
        {
            _rowFirst = _rowLast = row;
            _colFirst = _colLast = col;
            _link = link;
        }

        internal XLHyperlink(int row, int col, int rows, int cols, string link)
        {
            _rowFirst = row;
            // A span below 1 is treated as 1. Row 4 with 0 rows ends at row 4; row 4 with 3 rows
            // ends at row 6.
            _rowLast = row + Math.Max(1, rows) - 1;
            _colFirst = col;
            _colLast = col + Math.Max(1, cols) - 1;
            _link = link;
        }

        public string Link
        {
            get { return _link; }
        }

        #region Utils
        /// <summary>
        /// Both arrays must hold exactly 16 bytes. Any other length makes the comparison fail, even
        /// if the two arrays are identical.
        /// </summary>
        private static bool IsEqualGuid(byte[] g1, byte[] g2)
        {
            if (g1.Length != 16 || g2.Length != 16) return false;

            for (int i = 0; i < 16; i++)
            {
                if (g1[i] != g2[i]) return false;
            }

            return true;
        }

        /// <summary>
        /// A link counts as a URL if, ignoring case, it starts with a known scheme or ends with "/"
        /// or a common web page extension.
        /// </summary>
        private static bool IsUrl(string link)
        {
            if (link == null || link.Length == 0) return false;
            string s = link.ToLower();

            if (s.StartsWith("http:") || s.StartsWith("https:") || s.StartsWith("mailto:") ||
                s.StartsWith("ftp:") || s.StartsWith("file:")) return true;

            if (s.EndsWith("/") || s.EndsWith(".htm") ||
                s.EndsWith(".html") || s.EndsWith(".asp") || s.EndsWith(".aspx")) return true;

            return false;
        }

        /// <summary>
        /// These are the option bits recorded for a link. A null link is treated as empty.
        /// </summary>
        private static Options GetOptions(string link, string description, string targetFrame)
        {
            if (link == null) link = string.Empty;

            Options options = 0;
            // A link that starts with "#" points to a location in the workbook, so it does not get
            // the Link bit.
            if (!link.StartsWith("#")) options |= Options.Link;

            // A path starting with "\\" is marked as both absolute and UNC.
            if (link.StartsWith(@"\\")) options |= Options.Absolute | Options.UncPath;

            if (link != null && link.IndexOf("#") > -1) options |= Options.TextMark;

            if (IsUrl(link)) options |= Options.Absolute;

            // A drive path such as "C:\" or "C:/" is marked as absolute.
            if (link.Length >= 3 && link[1] == ':')
            {
                if (link[2] == '\\' || link[2] == '/') options |= Options.Absolute;
            }

            // A path starting with "..\" or "../" is also marked as absolute.
            if (link.Length >= 3 && link[0] == '.' && link[1] == '.')
            {
                if (link[2] == '\\' || link[2] == '/') options |= Options.Absolute;
            }

            if (!string.IsNullOrEmpty(description)) options |= Options.Description;
            if (!string.IsNullOrEmpty(targetFrame)) options |= Options.TargetFrame;

            return options;
        }

        private static byte[] _guidLinkRecord = new byte[] { 0xD0, 0xC9, 0xEA, 0x79, 0xF9, 0xBA, 0xCE, 0x11, 0x8C, 0x82, 0x00, 0xAA, 0x00, 0x4B, 0xA9, 0x0B };
        private static byte[] _guidLinkUrl = new byte[] { 0xE0, 0xC9, 0xEA, 0x79, 0xF9, 0xBA, 0xCE, 0x11, 0x8C, 0x82, 0x00, 0xAA, 0x00, 0x4B, 0xA9, 0x0B };
        private static byte[] _guidLinkFile = new byte[] { 0x03, 0x03, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46 };

        [Flags]
        private enum Options
        {
            Link = 0x01,
            Absolute = 0x02,
            /// <summary>
            /// These values are combined with bitwise OR, so they are kept as bit patterns.
            /// </summary>
            Description = 0x14,
            TextMark = 0x8,
            TargetFrame = 0x0080,
            UncPath = 0x0100
        }
        #endregion
    }
}
