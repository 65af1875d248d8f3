using System;
using System.Collections;
using System.Collections.Generic;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
    /// <summary>
    /// Represents a collection of rows in an <see cref="XLSheet"/>; each row holds its cells.
    /// </summary>
    public class XLRowCollection : IEnumerable<XLRow>
    {
        private XLSheet _sheet;
        private List<XLRow> _list;
        private int _frozen;

        internal XLRowCollection(XLSheet sheet)
        {
            _sheet = sheet;
            _list = new List<XLRow>();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
        /// <summary>
        /// Returns an enumerator over the rows.
        /// </summary>
        public IEnumerator<XLRow> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        /// <summary>
        /// Gets the number of rows in the collection.
        /// </summary>
        public int Count
        {
            get { return _list.Count; }
        }
        /// <summary>
        /// Gets the <see cref="C1XLBook"/> that owns the parent <see cref="XLSheet"/>.
        /// </summary>
        public C1XLBook Book
        {
            get { return _sheet.Book; }
        }
        /// <summary>
        /// Gets the <see cref="XLSheet"/> that owns the collection.
        /// </summary>
        public XLSheet Sheet
        {
            get { return _sheet; }
        }
        /// <summary>
        /// Removes all rows and their cells.
        /// </summary>
        public void Clear()
        {
            _list.Clear();
            _frozen = 0;
        }
        /// <summary>
        /// Adds a new <see cref="XLRow"/>.
        /// </summary>
        public XLRow Add()
        {
            return Insert(Count);
        }
        /// <summary>
        /// Adds an existing <see cref="XLRow"/>.
        /// </summary>
        public XLRow Add(XLRow row)
        {
            return Insert(Count, row);
        }
        /// <summary>
        /// Inserts a new <see cref="XLRow"/> at the specified position.
        /// </summary>
        public XLRow Insert(int index)
        {
            return Insert(index, new XLRow());
        }
        /// <summary>
        /// Determines whether a <see cref="XLRow"/> is in the collection.
        /// </summary>
        public bool Contains(XLRow row)
        {
            return _list.Contains(row);
        }
        /// <summary>
        /// Returns the zero-based index of the row, or -1.
        /// </summary>
        public int IndexOf(XLRow row)
        {
            return _list.IndexOf(row);
        }
        /// <summary>
        /// Removes the row at the specified index.
        /// </summary>
        public XLRow RemoveAt(int index)
        {
            // as for columns: an index out of range throws the list's exception instead of growing
            // the collection through the indexer
            if (index < 0 || index >= Count)
                _list.RemoveAt(index);
            return Remove(this[index]);
        }
        /// <summary>
        /// Inserts an existing <see cref="XLRow"/> at the specified position; named ranges, merged
        /// cells and formulas below it move down.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// The sheet would exceed the book's row limit, or the row belongs to a sheet.
        /// </exception>
        public XLRow Insert(int index, XLRow row)
        {
            var book = Book;
            int max = (book != null) ? book.MaxRows : 65536;
            if (Count >= max)
            {
                throw new ArgumentException(string.Format(Strings.TooManyRowsFmt, max));
            }
            if (row._sheet != null && row._sheet.Rows.Contains(row))
            {
                throw new ArgumentException(Strings.RowFromOtherSheet);
            }
            if (book != null && !book._loading)
            {
                book.NamedRanges.RowCorrect(_sheet, index, +1);
                foreach (XLCellRange rng in _sheet.MergedCells)
                {
                    rng.RowCorrect(_sheet, index, +1);
                }
                book._formulas.RowCorrect(_sheet, index, +1);
            }
            row._sheet = _sheet;
            _list.Insert(index, row);
            return row;
        }
        /// <summary>
        /// Removes a row and its cells; named ranges, merged cells and formulas below it move up.
        /// </summary>
        public XLRow Remove(XLRow row)
        {
            var book = Book;
            int index = IndexOf(row);
            if (book != null)
            {
                book.NamedRanges.RowCorrect(_sheet, index + 1, -1);
            }
            var remove = new List<XLCellRange>();
            foreach (XLCellRange rng in _sheet.MergedCells)
            {
                // a merge lying only in the removed row is dropped
                if (rng.SheetCount == 1 && rng.RowFrom == index && rng.RowTo == index)
                {
                    remove.Add(rng);
                }
                else
                {
                    rng.RowCorrect(_sheet, index + 1, -1);
                }
            }
            foreach (var rng in remove)
            {
                _sheet.MergedCells.Remove(rng);
            }
            if (book != null)
            {
                book._formulas.RowCorrect(_sheet, index + 1, -1);
            }
            _list.Remove(row);
            return row;
        }
        /// <summary>
        /// Gets the row at the specified index, adding rows as needed.
        /// </summary>
        public XLRow this[int index]
        {
            get
            {
                while (Count <= index)
                {
                    Add();
                }
                return _list[index];
            }
        }
        /// <summary>
        /// Gets or sets the number of rows that remain fixed when the worksheet is scrolled.
        /// </summary>
        public int Frozen
        {
            get { return _frozen; }
            set { _frozen = Math.Max(0, value); }
        }

        internal XLRowCollection Clone(XLSheet sheet)
        {
            // rows go straight to the list, as columns do, so nothing is checked or moved
            var rc = new XLRowCollection(sheet);
            rc.Frozen = this.Frozen;
            for (int i = 0; i < this.Count; i++)
            {
                rc._list.Add(_list[i].Clone(sheet));
            }
            return rc;
        }
    }
}
