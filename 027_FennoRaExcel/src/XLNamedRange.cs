using System;
using System.Collections.Generic;
using System.Collections;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
    /// <summary>
    /// A single defined name with one or more cell ranges. Built-in names store a code in place of
    /// text.
    /// </summary>
    public class XLNamedRange : ICloneable
    {
        #region ** fields

        internal C1XLBook _book;
        List<XLCellRange> _cellRanges;
        NamedRangeFlags _options;
        string _name, _menu, _description, _helpTopic, _status, _comment;
        int _tabSheet;
        internal byte _builtInName;
        internal byte[] _rawDefinition;

        #endregion

        #region ** ctor, Clone
        internal XLNamedRange(C1XLBook book, string name, XLCellRange[] crs)
        {
            _book = book;
            this.Name = name;
            _cellRanges = new List<XLCellRange>();
            foreach (XLCellRange cr in crs)
            {
                // Zero ranges keep their reference types. Every other range becomes fully
                // absolute, whatever type the caller passed.
                if (!cr.IsZero)
                {
                    cr.RowFromRef = XLReferenceType.Absolute;
                    cr.RowToRef = XLReferenceType.Absolute;
                    cr.ColumnFromRef = XLReferenceType.Absolute;
                    cr.ColumnToRef = XLReferenceType.Absolute;
                }
                cr.Book = book;
                _cellRanges.Add(cr);
            }
        }
        object ICloneable.Clone()
        {
            return Clone();
        }
        public XLNamedRange Clone()
        {
            return Clone(null);
        }
        internal XLNamedRange Clone(C1XLBook book)
        {
            // MemberwiseClone shares the raw definition bytes and the flags with the source. Only
            // the cell ranges are deep-copied.
            XLNamedRange c = (XLNamedRange)MemberwiseClone();
            c._cellRanges = new List<XLCellRange>();
            foreach (XLCellRange cr in _cellRanges)
            {
                c._cellRanges.Add(cr.Clone(book));
            }
            c._book = book;
            return c;
        }
        #endregion

        #region ** object model

        /// <summary>
        /// Gets a value indicating if this <see cref="XLNamedRange"/> is null.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // True when the name is blank, or when every range is empty. A name with no ranges
                // at all also counts as empty.
                return this.Name == string.Empty || IsEmptyRanges();
            }
        }
        public bool IsNameOnly
        {
            get
            {
                // Unlike IsEmptyRanges, IsZeroRanges is false when there are no ranges, so a name
                // needs at least one zero range to be name-only.
                return this.Name != string.Empty && IsZeroRanges();
            }
        }
        public bool IsBuiltInName
        {
            get
            {
                return (_options & NamedRangeFlags.BuiltInName) != 0;
            }
        }
        public C1XLBook Book
        {
            get
            {
                return _book;
            }
            internal set
            {
                _book = value;
            }
        }
        /// <summary>
        /// Gets the first referenced cell range or null if this range doesn't reference any cell.
        /// </summary>
        public XLCellRange CellRange
        {
            get
            {
                return (_cellRanges.Count > 0) ? this.CellRanges[0] : null;
            }
        }
        public XLCellRange[] CellRanges
        {
            get
            {
                foreach (XLCellRange cr in _cellRanges)
                {
                    cr.Book = _book;
                }
                return _cellRanges.ToArray();
            }
        }
        /// <summary>
        /// Name should be string without any spaces or '.' or could be str representation of build in name (XLNames)
        /// </summary>
        public string Name
        {
            get
            {
                // A built-in name reports generated text, not the stored _name, so the Name getter
                // never returns what was assigned for Print_Area or Print_Titles.
                return (IsBuiltInName) ? GetBuiltInName() : (_name == null) ? string.Empty : _name;
            }
            set
            {
                // Setting null leaves _name unchanged. Only codes 6 and 7 switch the flag on, and
                // nothing in this setter clears it again.
                if (_name != value && value != null)
                {
                    // For a built-in name, _name stays null; only the flag and the code are kept.
                    _name = null;
                    int code = GetBuiltInCode(value);
                    if (code > 0)
                    {
                        _options |= NamedRangeFlags.BuiltInName;
                        _builtInName = (byte)code;
                        return;
                    }
                }
                _name = value;
            }
        }
        internal string MenuText
        {
            get
            {
                return (_menu == null) ? string.Empty : _menu;
            }
            set
            {
                _menu = value;
            }
        }
        internal string Description
        {
            get
            {
                return (_description == null) ? string.Empty : _description;
            }
            set
            {
                _description = value;
            }
        }
        internal string HelpTopic
        {
            get
            {
                return (_helpTopic == null) ? string.Empty : _helpTopic;
            }
            set
            {
                _helpTopic = value;
            }
        }
        internal string StatusText
        {
            get
            {
                return (_status == null) ? string.Empty : _status;
            }
            set
            {
                _status = value;
            }
        }
        /// <summary>
        /// Gets or Sets a comment associated with a defined name.
        /// </summary>
        public string Comment
        {
            get
            {
                return (_comment == null) ? string.Empty : _comment;
            }
            set
            {
                _comment = value;
            }
        }
        public bool Contains(XLSheet sheet, int row, int col)
        {
            foreach (XLCellRange cr in _cellRanges)
            {
                if (cr.Contains(sheet, row, col))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region ** internal members
        internal NamedRangeFlags Options
        {
            get
            {
                return _options;
            }
            set
            {
                _options = value;
            }
        }
        internal int TabSheet
        {
            get
            {
                // Scope is recalculated from the ranges only when a positive tab index was set.
                // The loop keeps just the value from the last range, as SheetFrom+1 floored at 0.
                if (_tabSheet > 0 && _cellRanges.Count > 0)
                {
                    int max = 0;
                    foreach (XLCellRange cr in _cellRanges)
                    {
                        max = Math.Max(0, cr.SheetFrom + 1);
                    }
                    return max;
                }
                return _tabSheet;
            }
            set
            {
                _tabSheet = value;
            }
        }
        /// <summary>
        /// Decides whether a name survives RemoveUncorrected: it must have text, and every range's
        /// sheets must lie within the book's current sheet count.
        /// </summary>
        internal bool Corrected
        {
            get
            {
                if (this.Name == string.Empty)
                {
                    return false;
                }
                // Names flagged Animated are kept whenever they have at least one range, without
                // checking sheet bounds.
                if (_cellRanges.Count > 0 && (Options & NamedRangeFlags.Animated) != 0)
                {
                    return true;
                }
                if (this.IsNameOnly)
                {
                    return true;
                }
                if (IsEmptyRanges())
                {
                    return false;
                }

                foreach (XLCellRange cr in _cellRanges)
                {
                    // _book is dereferenced here, so names reaching this point must be attached to
                    // a book.
                    if (cr.SheetFrom < 0 || cr.SheetFrom >= _book.Sheets.Count)
                    {
                        return false;
                    }
                    if (cr.SheetTo < 0 || cr.SheetTo >= _book.Sheets.Count)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        internal bool IsEmptyRanges()
        {
            foreach (XLCellRange cr in _cellRanges)
            {
                if (!cr.IsEmpty)
                {
                    return false;
                }
            }
            return true;
        }
        internal bool IsZeroRanges()
        {
            if (_cellRanges.Count == 0)
            {
                return false;
            }
            foreach (XLCellRange cr in _cellRanges)
            {
                if (!cr.IsZero)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Called before sheet removal. Returns true only when the name must be dropped, which
        /// happens when a range covers just that sheet. Ranges after the removed sheet shift down;
        /// spans that include it shrink by one.
        /// </summary>
        internal bool OnRemovingSheet(XLSheet sheet)
        {
            if (sheet == null || sheet.Book != _book)
            {
                return false;
            }
            int i = _book.Sheets.IndexOf(sheet);
            foreach (XLCellRange cr in _cellRanges)
            {
                if (i > cr.SheetTo)
                {
                    // A range that lies wholly before the sheet needs no adjustment.
                    continue;
                }
                if (i < cr.SheetFrom)
                {
                    cr.SheetFrom--;
                    cr.SheetTo--;
                    continue;
                }
                if (cr.SheetCount == 1)
                {
                    return true;
                }
                cr.SheetTo--;
            }
            return false;
        }
        internal string GetBuiltInName()
        {
            string sheet = string.Empty;
            foreach (XLCellRange cr in _cellRanges)
            {
                if (cr != null && cr.SheetCount == 1)
                {
                    // Appends the sheet index of the first single-sheet range. For example, code 6
                    // on sheet 2 gives "Print_Area2".
                    sheet = cr.SheetFrom.ToString();
                    break;
                }
            }
            return GetBuiltInName((int)_builtInName) + sheet;
        }
        internal static XLCellRange[] ParseDefinition(Stack<Tokens.Token> definition)
        {
            List<XLCellRange> cellRanges = new List<XLCellRange>();
            XLRangeType rangeType = XLRangeType.Formula;
            List<int> _params = new List<int>();
            // Tokens are visited from the top of the stack down, and each range is inserted at the
            // front, which restores formula order.
            foreach (Tokens.Token t in definition.ToArray())
            {
                if (t is Tokens.StringToken)
                {
                    rangeType = XLRangeType.Text;
                    // A string literal definition yields no ranges at all.
                    return new XLCellRange[0];
                }
                if (t is Tokens.IntergerToken)
                {
                    // Integer arguments collected so far are attached to the next 3D range. The
                    // list is not reset after use, so they also carry over to later ranges.
                    _params.Insert(0, ((Tokens.IntergerToken)t).Value);
                    continue;
                }
                if (t is Tokens.FunctionVariableToken && ((Tokens.FunctionVariableToken)t).Name.Equals("INDIRECT"))
                {
                    rangeType = XLRangeType.Indirect;
                    continue;
                }
                if (t is Tokens.FunctionVariableToken && ((Tokens.FunctionVariableToken)t).Name.Equals("OFFSET"))
                {
                    rangeType = XLRangeType.Offset;
                    continue;
                }
                if (t is Tokens.Area3DToken)
                {
                    int index = ((Tokens.Area3DToken)t).SheetIndex;
                    int lastIndex = ((Tokens.Area3DToken)t).SheetIndexLast;
                    int row = ((Tokens.Area3DToken)t).Row;
                    int col = ((Tokens.Area3DToken)t).Column;
                    int lastRow = ((Tokens.Area3DToken)t).RowLast;
                    int lastCol = ((Tokens.Area3DToken)t).ColumnLast;
                    XLCellRange cr = new XLCellRange(index, lastIndex, row, lastRow, col, lastCol, XLReferenceType.Relative, XLReferenceType.Relative, XLReferenceType.Relative, XLReferenceType.Relative);
                    cr.Parameters = _params.ToArray();
                    cr.RangeType = rangeType;
                    cr.Book = t.Book;
                    cellRanges.Insert(0, cr);
                    // INDIRECT or OFFSET applies only to the range that directly follows it. Later
                    // ranges get Default, while the first falls back to Formula.
                    rangeType = XLRangeType.Default;
                    continue;
                }
                if (t is Tokens.Reference3DToken)
                {
                    int index = ((Tokens.Reference3DToken)t).SheetIndex;
                    int row = ((Tokens.Reference3DToken)t).Row;
                    int col = ((Tokens.Reference3DToken)t).Column;
                    XLCellRange cr = new XLCellRange(index, index, row, row, col, col, XLReferenceType.Relative, XLReferenceType.Relative, XLReferenceType.Relative, XLReferenceType.Relative);
                    cr.Parameters = _params.ToArray();
                    cr.RangeType = rangeType;
                    cr.Book = t.Book;
                    cellRanges.Insert(0, cr);
                    rangeType = XLRangeType.Default;
                }
            }
            return cellRanges.ToArray();
        }
        internal static string GetBuiltInName(int builtInName)
        {
            switch (builtInName)
            {
                case 1:
                    return "Consolidate_Area";
                case 2:
                    return "Auto_Open";
                case 3:
                    return "Auto_Close";
                case 4:
                    return "Database";
                case 5:
                    return "Criteria";
                case 6:
                    return "Print_Area";
                case 7:
                    return "Print_Titles";
                case 8:
                    return "Recorder";
                case 9:
                    return "Data_Form";
                case 10:
                    return "Auto_Activate";
                case 11:
                    return "Auto_Deactivate";
                case 12:
                    return "Sheet_Title";
                case 13:
                    return "_FilterDatabase";
            }
            return "Unknown";
        }
        internal static int GetBuiltInCode(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                // The text after the first '.' is treated as the name and the sheet prefix is
                // ignored.
                string[] splitName = name.Split(new char[] { '.' }); // sheet-name.name
                string truectName = (splitName.Length > 1) ? splitName[1] : splitName[0];
                if (!string.IsNullOrEmpty(truectName))
                {
                    for (int i = 1; i <= 13; i++)
                    {
                        // Matching is a case-sensitive prefix test, so "Print_Area3" matches code
                        // 6.
                        if (truectName.StartsWith(GetBuiltInName(i)))
                        {
                            // Returns a code above 0 only for Print_Area (6) and Print_Titles (7).
                            // Other built-in names return 0 and stay plain names. Blank input
                            // returns -1.
                            if (i == 6 || i == 7)
                            {
                                return i;
                            }
                            return 0;
                        }
                    }
                }
            }
            return -1;
        }
        #endregion
    }
}
