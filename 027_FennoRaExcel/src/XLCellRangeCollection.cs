using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
    #region ** XLCellRangeCollection

    /// <summary>
    /// Represents a collection of non overlapping cell ranges for a 
    /// <see cref="XLSheet"/> or <see cref="C1XLBook"/>.
    /// </summary>
    public class XLCellRangeCollection : IEnumerable
    {
        #region ** fields

        private object _owner;
        private List<XLCellRange> _list;
        /// <summary>
        /// May hold any number; the getter clamps it into the valid range.
        /// </summary>
        private int _activeIndex; 

        #endregion
        
        #region ** object model

        internal XLCellRangeCollection(XLSheet sheet)
        {
            _list = new List<XLCellRange>();
            this._owner = sheet;
        }
        internal XLCellRangeCollection(C1XLBook book)
        {
            _list = new List<XLCellRange>();
            this._owner = book;
        }

        /// <summary>
        /// Gets the number of ranges in this collection.
        /// </summary>
        public int Count
        {
            get { return _list.Count;}
        }        
        // IEnumerable interface
        IEnumerator IEnumerable.GetEnumerator()
        {
            return (IEnumerator)_list.GetEnumerator();
        }


        /// <summary>
        /// Gets the <see cref="XLSheet"/> this collection belongs to.
        /// </summary>
        public XLSheet Sheet
        {
            get { return _owner as XLSheet; }
        }
        /// <summary>
        /// Gets the <see cref="C1XLBook"/> this collection belongs to.
        /// </summary>
        public C1XLBook Book
        {
            get 
            {  
                C1XLBook b = _owner as C1XLBook;
                // The owner is either a book or a sheet; for a sheet the book comes from the
                // sheet.
                if (b == null)
                {
                    XLSheet sht = _owner as XLSheet;
                    if (sht != null)
                        return sht.Book;
                    return null;
                }
                return b;
            }
        }
        /// <summary>
        /// Gets the index of the current cell range.
        /// </summary>
        public int ActiveIndex
        {
            get
            {
                // Clamped to 0..Count-1, and 0 when the collection is empty, so a stale index
                // never goes out of range.
                return Math.Max(0, Math.Min(_activeIndex, this.Count - 1));
            }
            set
            {
                if (_activeIndex != value)
                {
                    _activeIndex = value;
                }
            }
        }


        /// <summary>
        /// Clears this collection of all cell ranges.
        /// </summary>
        public void Clear()
        {
            _list.Clear();
        }
        /// <summary>
        /// Returns a value indicating whether the given range belongs to this collection.
        /// </summary>
        /// <param name="cr">The cell range to search for.</param>
        /// <returns>True if the cell range exists in this collection.</returns>
        public bool Contains(XLCellRange cr)
        {
            return _list.Contains(cr);
        }
        /// <summary>
        /// Returns the index of a <see cref="XLCellRange"/> within this collection.
        /// If the cell range does not exist then the returned value is -1.
        /// </summary>
        /// <param name="cr">The cell range to search for.</param>
        /// <returns>The zero-based index of the cell range within the collection.</returns>
        public int IndexOf(XLCellRange cr)
        {
            return _list.IndexOf(cr);
        }
        /// <summary>
        /// Removes a cell range from this collection.
        /// </summary>
        /// <param name="cr">The cell range to remove.</param>
        public void Remove(XLCellRange cr)
        {
            _list.Remove(cr);
        }
        /// <summary>
        /// Removes the cell range at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the cell range to remove.</param>
        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
        }
        /// <summary>
        /// Adds a new range to the end of this collection.
        /// </summary>
        /// <param name="cr">The cell range to add.</param>
        /// <returns>The added cell range.</returns>
        public XLCellRange Add(XLCellRange cr)
        {
            return Insert(Count, cr);
        }
        /// <summary>
        /// Gets the cell range at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the cell range to retrieve.</param>
        /// <returns>The cell range at the specified index.</returns>
        public XLCellRange this[int index]
        {
            get{ return _list[index];}
        }
        /// <summary>
        /// Adds a new range to the end of this collection.
        /// </summary>
        /// <param name="rowIndex">Index of the first row.</param>
        /// <param name="colIndex">Index of the first column.</param>
        /// <param name="rowCount">Number of rows.</param>
        /// <param name="colCount">Number of columns</param>
        /// <returns>Returns the added cell range.</returns>
        public XLCellRange Add(int rowIndex, int colIndex, int rowCount, int colCount)
        {
            // Zero or negative sizes add nothing and return null.
            if (rowCount <= 0 || colCount <= 0)
                return null;
            // Row and column counts become inclusive end indices, e.g. row 2 with count 3 covers
            // rows 2 to 4.
            XLCellRange cr = new XLCellRange(rowIndex, rowIndex + rowCount - 1, colIndex, colIndex + colCount - 1);
            // Requires a sheet-owned collection whose sheet belongs to a book; the range is
            // stamped with the sheet's index in that book.
            int index = this.Book.Sheets.IndexOf(this.Sheet);
            cr.SheetFrom = cr.SheetTo = index;
            cr.Book = this.Book;
            return Add(cr);
        }
        /// <summary>
        /// Inserts a cell range at the specified index.
        /// </summary>
        /// <param name="index">The index at which the cell range is added.</param>
        /// <param name="cr">The cell range to insert.</param>
        /// <returns>The added cell range.</returns>
        public XLCellRange Insert(int index, XLCellRange cr)
        {
            // An empty range is never inserted and yields null.
            if (cr.IsEmpty)
                return null;

            //if this is a merged cell range check if it does not overlap any existing range.
            if (this.Sheet != null && this.Sheet.MergedCells == this)
            {
                //check if this new cell range intersects any merged cells.
                List<XLCellRange> intersect = new List<XLCellRange>();
                for (int i = 0; i < this.Sheet.MergedCells.Count; i++)
                {
                    XLCellRange mcr = this.Sheet.MergedCells[i];
                    if (mcr.Intersects(cr))
                    {
                        // A partial overlap rejects the new range; ranges it fully covers are
                        // replaced by it.
                        if (!cr.Contains(mcr))
                            return null;
                        else
                            intersect.Add(mcr);
                    }
                }
                //remove the merged cell ranges if any.
                foreach (XLCellRange mcr in intersect)
                {
                    // Only ranges that sat before the insert point shift it; this keeps Add
                    // appending at the end after removals.
                    if (_list.IndexOf(mcr) < index)
                        index--; //adjust the index.
                    _list.Remove(mcr);
                }
            }

            //insert the cell range
            _list.Insert(index, cr);
            return cr;
        }

        internal XLCellRangeCollection Clone(XLSheet sheet)
        {
            XLCellRangeCollection crc = new XLCellRangeCollection(sheet);
            foreach (XLCellRange cr in this)
            {
                // Each range is copied, so the clone does not share range objects with the source.
                crc._list.Add(cr.Clone());
            }
            return crc;
        } 

        #endregion
    }

    #endregion

}
