using System;
using System.Text;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
    /// <summary>
    /// One cell address in A1 form, such as B3 or $B$3, zero-based. A missing column or row part
    /// ("B" or "3", as in B:B or 3:3) is held as -1.
    /// </summary>
    internal class CellReference
    {
        public CellReference(int row, int column)
            : this(row, column, XLReferenceType.Relative, XLReferenceType.Relative)
        {
        }
        public CellReference(int row, int column, XLReferenceType rowRef, XLReferenceType columnRef)
        {
            Row = row;
            Column = column;
            RowRef = rowRef;
            ColumnRef = columnRef;
        }
        /// <summary>
        /// Parses an address; '$' makes the part after it absolute.
        /// </summary>
        public CellReference(string text)
        {
            Row = Column = -1;
            text = text.Trim();
            int i = 0;
            bool absolute = Dollar(text, ref i);
            int column = 0, start = i;
            while (i < text.Length && IsLetter(text[i]))
            {
                column = column * 26 + char.ToUpperInvariant(text[i]) - 'A' + 1;
                i++;
            }
            if (i > start)
            {
                Column = column - 1;
                ColumnRef = absolute ? XLReferenceType.Absolute : XLReferenceType.Relative;
                absolute = Dollar(text, ref i);
            }
            int row = 0;
            start = i;
            while (i < text.Length && char.IsDigit(text[i]))
            {
                row = row * 10 + text[i] - '0';
                i++;
            }
            if (i > start)
            {
                Row = row - 1;
                RowRef = absolute ? XLReferenceType.Absolute : XLReferenceType.Relative;
            }
            if (i != text.Length || (Row < 0 && Column < 0) || (i > start && row == 0))
            {
                throw new ArgumentException(text);
            }
        }

        public int Row { get; private set; }
        public int Column { get; private set; }
        public XLReferenceType RowRef { get; private set; }
        public XLReferenceType ColumnRef { get; private set; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            if (Column >= 0)
            {
                if (ColumnRef == XLReferenceType.Absolute) sb.Append('$');
                sb.Append(ColumnToString(Column));
            }
            if (Row >= 0)
            {
                if (RowRef == XLReferenceType.Absolute) sb.Append('$');
                sb.Append(Row + 1);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The letters of a zero-based column: 0 gives A, 25 Z, 26 AA.
        /// </summary>
        public static string ColumnToString(int column)
        {
            var sb = new StringBuilder();
            for (int n = column + 1; n > 0; n = (n - 1) / 26)
            {
                sb.Insert(0, (char)('A' + (n - 1) % 26));
            }
            return sb.ToString();
        }

        static bool Dollar(string text, ref int i)
        {
            if (i < text.Length && text[i] == '$')
            {
                i++;
                return true;
            }
            return false;
        }
        static bool IsLetter(char c)
        {
            return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');
        }
    }

    /// <summary>
    /// A cell address or a rectangle in A1 form: "B2" holds one reference, "B2:C4" two.
    /// </summary>
    internal class AreaReference
    {
        CellReference[] _refs;

        public AreaReference(string text)
        {
            string[] parts = text.Split(':');
            if (parts.Length > 2)
            {
                throw new ArgumentException(text);
            }
            _refs = new CellReference[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                _refs[i] = new CellReference(parts[i]);
            }
        }

        public CellReference[] CellReferences
        {
            get { return _refs; }
        }

        /// <summary>
        /// True when the cell lies in the area; adv is then its distance in rows and columns from
        /// the area's first cell.
        /// </summary>
        public bool Contains(int row, int col, out int adv)
        {
            CellReference first = _refs[0], last = _refs[_refs.Length - 1];
            adv = (row - first.Row) + (col - first.Column);
            return row >= first.Row && row <= last.Row && col >= first.Column && col <= last.Column;
        }

        public override string ToString()
        {
            return _refs.Length > 1 ? _refs[0] + ":" + _refs[1] : _refs[0].ToString();
        }
    }
}
